/*
 * Exposes either a data column or a data relation as a bindable property of DbDataRowView
 * components, so binding code can read and write row values through the PropertyDescriptor model.
 * Each constructor wraps one of the two. Column descriptors send GetValue and SetValue to the row
 * view's column accessors. Relation descriptors report IBindingList as their type. Equals and
 * GetHashCode compare the wrapped relation and column by reference.
 */
using System;
using System.ComponentModel;
using System.Data;

namespace Devart.Common
{
   /// <summary>
   /// Summary for DbDataColumnPropertyDescriptor
   /// </summary>
   internal class DbDataColumnPropertyDescriptor : PropertyDescriptor {
      private DataColumn column;
      private DataRelation relation;

      public DbDataColumnPropertyDescriptor (DataColumn column) : base (column.ColumnName, null) {
         this.column = column;
      }

      public DbDataColumnPropertyDescriptor (DataRelation relation) : base (relation.RelationName, null) {
         this.relation = relation;
      }

      public override Type ComponentType { 
         get {
            return typeof (DbDataRowView);
         }
      }

      public override bool IsReadOnly {
         get {
            // Relation descriptors have no column, so they are never read-only.
            return column != null && column.ReadOnly;
         }
      }

      public override Type PropertyType {
         get {
            if (relation != null)
               return typeof (IBindingList);
            // The cast assumes the column's table is a DbDataTable, which maps the column's data
            // type to the type reported to binding.
            return ((DbDataTable) column.Table).GetPropertyType (column.DataType);
         }
      }

      public override bool CanResetValue (object component) {
         return false;
      }

      public override object GetValue (object component) {
         var rowView = component as DbDataRowView;
         if (rowView != null) {
            // If the row now belongs to a different table than the stored column, the column with
            // the same name in that table replaces it, and later calls use that column.
            if ((column != null && rowView.GetRow () != null) && rowView.GetRow ().Table != column.Table) {
               column = rowView.GetRow ().Table.Columns[column.ColumnName];
            }
            return rowView.GetColumnValue (column, this);
         }

         // Components that are not row views get DBNull instead of an exception.
         return DBNull.Value;
      }

      public override void ResetValue (object component) {
      }

      public override void SetValue (object component, object value) {
          var rowView = component as DbDataRowView;
          // Components that are not row views are silently ignored.
          if (rowView != null) rowView.SetColumnValue(GetColumn(), value, this);
      }

      public override bool ShouldSerializeValue (object component) {
         return true;
      }

      [System.Runtime.CompilerServices.SpecialName]
      internal DataRelation GetRelation () {
         return relation;
      }

      [System.Runtime.CompilerServices.SpecialName]
      internal DataColumn GetColumn () {
         return column;
      }

      [System.Runtime.CompilerServices.SpecialName]
      internal void SetColumn (DataColumn column) {
         this.column = column;
      }

      public override bool Equals (object other) {
         if (other is DbDataColumnPropertyDescriptor) {
            var descriptor = (DbDataColumnPropertyDescriptor) other;
            return descriptor.GetRelation () == GetRelation () && descriptor.GetColumn () == GetColumn ();
         }

         return false;
      }

      public override int GetHashCode () {
         // This matches Equals: a column descriptor hashes by its column alone, and a relation
         // descriptor mixes in the column's hash only when one is set.
         if (GetRelation () == null)
            return GetColumn ().GetHashCode ();
         return GetRelation ().GetHashCode () ^ (GetColumn () != null ? GetColumn ().GetHashCode () : 0);
      }

      public override TypeConverter Converter { 
         get { 
            if (column == null)
               return base.Converter;
            var dataType = column.DataType;
            // Only the first TypeConverterAttribute is used, including inherited ones, and each
            // read of this property creates a new converter instance.
            var attributes = dataType.GetCustomAttributes (typeof (TypeConverterAttribute), true);
            if (attributes != null && attributes.Length > 0)
            {
               return (TypeConverter) Activator.CreateInstance (Type.GetType (((TypeConverterAttribute) attributes[0]).ConverterTypeName));
            }

            return base.Converter;
         }
      }


      public override string DisplayName { 
         get { 
            // The column's Caption is shown in place of the property name.
            return column != null ? column.Caption : base.DisplayName;
         }
      }

      public override string ToString () {
         return string.Format ("DbDataColumnPropertyDescriptor '{0}'", this.DisplayName);
      }
   }
}
