/*
 * Describes one result column: its name, alias, type, size, precision, nullability, key flags and
 * enum options. The FieldInfo constructor copies a field's metadata, uses the field name as the
 * alias too, and derives read-only and uniqueness from several field flags. The parameterless
 * constructor leaves every value at its default, for assembly code to fill in through the internal
 * setters.
 */
namespace Devart.Data {
    using System;
    using System.Data;
    using System.Linq;

    internal class ColumnSchema2 {
        public ColumnSchema2() {
        }

        public ColumnSchema2(FieldInfo field) {
            this.Name = field.Name;
            this.Alias = field.Name;
            this.DbType = field.DbType;
            this.AllowDBNull = field.Nullable;
            this.IsExpression = false;
            // A column is read-only when it is computed or cannot be set on create, so a
            // createable computed field is still read-only.
            this.IsReadOnly = field.Computed || !field.Createable;
            this.IsKey = field.Primary;
            // A primary field counts as unique without its own Unique flag only when it is the
            // parent's single primary field. With a composite key of two primary fields, neither
            // is unique on its own. With no parent, only field.Unique decides.
            this.IsUnique = field.Unique || (field.Primary && field.Parent != null && field.Parent.Fields.Count((f) => f.Primary) == 1);
            // Precision and scale are narrowed to short to match the property types.
            this.NumericPrecision = (short)field.Precision;
            this.NumericScale = (short)field.Scale;
            this.Size = field.Length;
            // Table stays null for a field with no parent.
            this.Table = field.Parent != null ? field.Parent.Name : null;
            this.EnumValues = field.EnumValues;
        }

        string name;

        public string Name {
            get { return this.name; }
            internal set { this.name = value; }
        }

        string alias;

        public string Alias {
            get { return this.alias; }
            internal set { this.alias = value; }
        }

        /// <summary>
        /// IsConstant and Value are never set by the FieldInfo constructor, so field-based columns
        /// keep false and null here.
        /// </summary>
        bool isConstant;

        internal bool IsConstant {
            get { return this.isConstant; }
            set { this.isConstant = value; }
        }

        object value;

        internal object Value {
            get { return this.value; }
            set { this.value = value; }
        }

        string table;

        internal string Table {
            get { return this.table; }
            set { this.table = value; }
        }

        DbType dbType;

        public DbType DbType {
            get { return this.dbType; }
            internal set { this.dbType = value; }
        }

        int size;

        public int Size {
            get { return this.size; }
            internal set { this.size = value; }
        }

        short numericPrecision;

        public short NumericPrecision {
            get { return this.numericPrecision; }
            internal set { this.numericPrecision = value; }
        }

        short numericScale;

        public short NumericScale {
            get { return this.numericScale; }
            internal set { this.numericScale = value; }
        }

        bool allowDBNull;

        public bool AllowDBNull {
            get { return this.allowDBNull; }
            internal set { this.allowDBNull = value; }
        }

        bool isExpression;

        public bool IsExpression {
            get { return this.isExpression; }
            internal set { this.isExpression = value; }
        }

        bool isReadOnly;

        public bool IsReadOnly {
            get { return this.isReadOnly; }
            internal set { this.isReadOnly = value; }
        }

        bool isKey;

        public bool IsKey {
            get { return this.isKey; }
            internal set { this.isKey = value; }
        }

        bool isUnique;

        public bool IsUnique {
            get { return this.isUnique; }
            internal set { this.isUnique = value; }
        }

        ColumnOptionBase[] enumValues;

        public ColumnOptionBase[] EnumValues {
            get { return this.enumValues; }
            internal set { this.enumValues = value; }
        }
    }
}
