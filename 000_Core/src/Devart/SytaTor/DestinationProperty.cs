namespace Devart.SytaTor
{
  /// <summary>
  /// A property of an export or copy destination (its connection, database, schema, object ...) whose change a destination reports.
  /// </summary>
  public enum DestinationProperty
  {
    AllowCreation,
    AllowEditConnections,
    AllowSQLConnections,
    Connection,
    ConnectionEnabled,
    ConnectionId,
    ContentBottom,
    Database,
    DatabaseComboboxEnabled,
    DatabaseComboboxVisible,
    DatabaseMetadataProvider,
    DatabaseName,
    DatabaseSchemaName,
    DbObjectNameToCreate,
    DestinationConnection,
    DestinationConnectionName,
    Enabled,
    ForceLoadObjects,
    Height,
    IsMetadataActual,
    ListContentType,
    Object,
    ObjectName,
    OnDoubleClick,
    Provider,
    ProviderType,
    Schema,
    SchemaName,
    SourceConnection,
    SourceConnectionName,
    TableName,
    DataConnection,
    RepositoryInfo,
    IsHistorySupported
  }
}
