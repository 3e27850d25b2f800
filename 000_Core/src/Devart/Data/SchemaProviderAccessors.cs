namespace Devart.Data
{
  /// <summary>
  /// The obfuscated names TableLoader uses for schema lookups: a table's bo7(name) is its
  /// GetTable(name) (the field by name), a schema's bon(name) its GetColumn(name) (the table by
  /// name).
  /// </summary>
  internal static class SchemaProviderAccessors
  {
    public static ColumnMetadata bo7(this ISchemaProvider table, string fieldName)
    {
      return table.GetTable(fieldName);
    }

    public static ISchemaProvider bon(this IColumnCollection schema, string objectName)
    {
      return schema.GetColumn(objectName);
    }
  }
}
