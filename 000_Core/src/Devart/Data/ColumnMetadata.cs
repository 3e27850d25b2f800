using System.Data;

namespace Devart.Data
{
  /// <summary>
  /// A table field as the query, DML and metadata code reads it (ColumnDefinition implements it).
  /// The flag members are views on Flags.
  /// </summary>
  internal interface ColumnMetadata : ISerializable
  {
    string Name { get; }

    ISchemaProvider Parent { get; }

    ParameterFlags Flags { get; }

    DbType DbType { get; }

    int NativeType { get; }

    int Length { get; }

    int Precision { get; }

    int Scale { get; }

    string DefaultValue { get; }

    int ProviderFlags { get; }

    EnumValueInfo[] EnumValues { get; }

    string UniqueKeyName { get; }

    bool Required { get; }

    bool Custom { get; }

    bool Computed { get; }

    bool Nullable { get; }

    bool Primary { get; }

    bool Unique { get; }

    bool HasDefault { get; }

    bool Sortable { get; }

    bool Filterable { get; }

    bool Createable { get; }

    bool Updateable { get; }

    bool RequiredDMLKey { get; }

    bool DMLKey { get; }

    bool Unsigned { get; }

    bool MultiEnum { get; }

    bool Hidden { get; }
  }
}
