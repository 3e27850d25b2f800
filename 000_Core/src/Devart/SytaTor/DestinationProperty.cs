namespace Devart.SytaTor
{
  /// <summary>
  /// A property of an export or copy destination (its connection, database, schema, object ...) whose change a destination reports.
  /// </summary>
  public enum DestinationProperty
  {
    Connection,
    ConnectionEnabled,
    ConnectionId,
    ContentBottom,
    Database,
    DatabaseMetadataProvider,
    Enabled,
    IsMetadataActual,
    Object,
    ObjectName,
    ProviderType,
    Schema,
    SchemaName
  }
}
