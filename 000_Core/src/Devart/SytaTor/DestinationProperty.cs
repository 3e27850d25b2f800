namespace Devart.SytaTor
{
  /// <summary>
  /// A property of an export or copy destination (its connection, database, schema, object ...) whose change a destination reports.
  /// </summary>
  public enum DestinationProperty
  {
    AllowEditConnections,
    AllowSQLConnections,
    Connection,
    ConnectionEnabled,
    ConnectionId,
    ContentBottom,
    Database,
    DatabaseComboboxEnabled,
    DatabaseComboboxVisible,
    DatabaseName,
    DatabaseMetadataProvider,
    Enabled,
    Height,
    IsMetadataActual,
    Object,
    ObjectName,
    Provider,
    ProviderType,
    Schema,
    SchemaName
  }
}
