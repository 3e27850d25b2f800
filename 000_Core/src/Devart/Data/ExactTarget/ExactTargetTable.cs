using System;
using System.Collections.Generic;

namespace Devart.Data.ExactTarget
{
  /// <summary>
  /// An ExactTarget object (a WSDL type, or a data extension), as MetadataLoader creates and fills it
  /// and the request builder reads it. The flags stand on EntityDefinition's, read through
  /// ISchemaProvider (EntityDefinition.SchemaProvider.cs): insert is Createable (IsUpdatable),
  /// update is Updateable (IsInsertable), and a data extension is Custom (IsHidden). The request
  /// builder's getters follow EntityDefinition's declaration order: bov Name, bo2 IsHidden, bo5
  /// Fields, bo9 GetTable; a() is the data extension's CustomerKey.
  /// </summary>
  internal sealed class ExactTargetTable : EntityDefinition, IRequestContext
  {
    internal ExactTargetTable(SchemaObjectCache cache)
      : base(cache)
    {
    }

    /// <summary>The object's name in the service (the WSDL type or the data extension name).</summary>
    internal string EnhancedModel { get; set; }

    /// <summary>The key a data extension is retrieved by.</summary>
    internal string CustomerKey { get; set; }

    internal bool HasLazyColumns { get; set; }

    internal bool StrictParsing { get; set; }

    internal bool EnhancedInsert { get { return IsUpdatable; } set { IsUpdatable = value; } }

    internal bool EnhancedUpdate { get { return IsInsertable; } set { IsInsertable = value; } }

    internal bool EnhancedSort { get { return IsSortable; } set { IsSortable = value; } }

    /// <summary>A data extension: its rows are written as fields, not as object properties.</summary>
    internal bool ForceXmlAttributes { get { return IsHidden; } set { IsHidden = value; } }

    internal bool IsSpecialTable() { return IsHidden; }

    internal ColumnDefinition MakeColumn(string name) { return AddField(name); }

    internal bool ColumnExists(string name) { return HasTable(name); }

    internal ColumnMetadata GetColumn(string name) { return GetTable(name); }

    internal ICollection<ColumnMetadata> Columns { get { return Fields; } }

    /// <summary>A reference from this object's column to another object's column.</summary>
    internal void MakeReference(string column, string relatedObject, string relatedColumn, string name)
    {
      ForeignKeyInfo relation = AddUniqueKey(name ?? String.Concat(Name, "_", relatedObject, "_", column));
      relation.ReferencedTable = GetTable(column);
      relation.ParentColumn = relatedObject;
      relation.ReferencedColumn = relatedColumn;
    }

    /// <summary>A reference to this object's column from another object's column.</summary>
    internal void AddReference(string relatedObject, string relatedColumn, string column, string name = null)
    {
      ForeignKeyInfo relation = AddIndex(name ?? String.Concat(Name, "_", relatedObject, "_", relatedColumn));
      relation.ReferencedTable = GetTable(column);
      relation.ParentColumn = relatedObject;
      relation.ReferencedColumn = relatedColumn;
    }

    protected override ColumnDefinition CreateField()
    {
      return new ExactTargetColumn();
    }

    IEnumerable<ColumnMetadata> IRequestContext.GetColumns() { return Fields; }

    string IRequestContext.GetObjectName() { return EnhancedModel; }

    bool IRequestContext.IsDataExtension() { return IsSpecialTable(); }

    internal string bov() { return Name; }

    internal bool bo2() { return IsHidden; }

    internal ICollection<ColumnMetadata> bo5() { return Fields; }

    internal ColumnMetadata bo9(string name) { return GetTable(name); }

    internal string a() { return CustomerKey; }
  }
}
