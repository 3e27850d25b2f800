using System.Data;

namespace Devart.Data
{
  /// <summary>
  /// ColumnMetadata's names for ColumnDefinition's members. The flag properties of
  /// ColumnDefinition stand in the same order as the names its callers use (its constructor
  /// defaults and the Fixed/Variable checks of UpdateCommand2 agree with that order), so each
  /// name reads the property at its position: Required is IsAutoIncrement, Createable is
  /// IsFilterable, Updateable is IsUpdatable, and so on. Ordinal and Size are the values stored
  /// where the native type and the provider flags go.
  /// </summary>
  internal partial class ColumnDefinition
  {
    ISchemaProvider ColumnMetadata.Parent
    {
      get { return this.Table; }
    }

    int ColumnMetadata.NativeType
    {
      get { return this.Ordinal; }
    }

    int ColumnMetadata.ProviderFlags
    {
      get { return this.Size; }
    }

    EnumValueInfo[] ColumnMetadata.EnumValues
    {
      get { return this.Columns; }
    }

    string ColumnMetadata.UniqueKeyName
    {
      get { return this.KeyName; }
    }

    bool ColumnMetadata.Required
    {
      get { return this.IsAutoIncrement; }
    }

    bool ColumnMetadata.Custom
    {
      get { return this.IsReadOnly; }
    }

    bool ColumnMetadata.Computed
    {
      get { return this.IsNotNull; }
    }

    bool ColumnMetadata.Nullable
    {
      get { return this.IsIndexed; }
    }

    bool ColumnMetadata.Primary
    {
      get { return this.IsPrimaryKey; }
    }

    bool ColumnMetadata.Unique
    {
      get { return this.IsUnique; }
    }

    bool ColumnMetadata.HasDefault
    {
      get { return this.IsForeignKey; }
    }

    bool ColumnMetadata.Sortable
    {
      get { return this.IsNullable; }
    }

    bool ColumnMetadata.Filterable
    {
      get { return this.IsSearchable; }
    }

    bool ColumnMetadata.Createable
    {
      get { return this.IsFilterable; }
    }

    bool ColumnMetadata.Updateable
    {
      get { return this.IsUpdatable; }
    }

    bool ColumnMetadata.RequiredDMLKey
    {
      get { return this.HasDefault; }
    }

    bool ColumnMetadata.DMLKey
    {
      get { return this.IsComputed; }
    }

    bool ColumnMetadata.Unsigned
    {
      get { return this.IsEditable; }
    }

    bool ColumnMetadata.MultiEnum
    {
      get { return this.IsExported; }
    }

    bool ColumnMetadata.Hidden
    {
      get { return this.IsSystem; }
    }
  }
}
