namespace Devart.Data.ExactTarget
{
  /// <summary>
  /// An ExactTarget column, as MetadataLoader fills it: the property's name in the service (ApiName)
  /// and the objects that hold a nested one (ParentFields). Its flags are set under the loader's
  /// names on the ColumnDefinition properties that ColumnMetadata reads for the same meaning
  /// (ColumnDefinition.Metadata.cs). The request builder's getters follow ColumnDefinition's
  /// declaration order: bpd IsReadOnly (Custom), bpg IsPrimaryKey, bpy DbType.
  /// </summary>
  internal sealed class ExactTargetColumn : ColumnDefinition
  {
    internal string ApiName { get; set; }

    internal string[] ParentFields { get; set; }

    internal bool IsComplexType
    {
      get { return ParentFields != null && ParentFields.Length > 0; }
    }

    internal bool IsKey { get { return IsPrimaryKey; } set { IsPrimaryKey = value; } }

    internal bool IsRequired { get { return IsAutoIncrement; } set { IsAutoIncrement = value; } }

    internal new bool IsNullable { get { return IsIndexed; } set { IsIndexed = value; } }

    internal bool Filterable { get { return IsSearchable; } set { IsSearchable = value; } }

    internal bool Insertable { get { return IsFilterable; } set { IsFilterable = value; } }

    internal bool Updatable { get { return IsUpdatable; } set { IsUpdatable = value; } }

    internal bool IsUserDefinedProperty { get { return IsReadOnly; } set { IsReadOnly = value; } }

    internal bool ReadOnly { get { return IsNotNull; } set { IsNotNull = value; } }

    internal bool IsAlternateKey { get { return IsUnique; } set { IsUnique = value; } }

    internal bool OmitEnumType { get { return IsIdentity; } set { IsIdentity = value; } }

    // The select rewriter's name for the enum flag: IsIdentity is the column's Encoded bit, and the
    // loader sets it (OmitEnumType) on the columns that list their enum values.
    internal bool Encoded { get { return OmitEnumType; } }

    // Read by the select rewriter (ordering comparisons stay local); nothing of the provider sets it.
    internal bool CaseInsensitive { get; set; }

    internal int NativeType { get { return Ordinal; } set { Ordinal = value; } }

    internal EnumValueInfo[] Values { get { return Columns; } set { Columns = value; } }

    internal bool bpd() { return IsReadOnly; }

    internal bool bpg() { return IsPrimaryKey; }
  }
}
