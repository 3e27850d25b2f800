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
    RepositoryInfo,
    IsHistorySupported,

    /// <summary>The id of the provider whose objects a destination control lists.</summary>
    ProviderId,
    RevisionId,
    FileInVersionControlPath,
    HistoryRepositoryInfo,
    ZipReceivedRevision,
    ConnectControlPanel,
    ShowedDestinations,
    UpdateStructureMethod,
    ConnectionPanelHeight,

    /// <summary>The query builder's table choosers: the object chosen (SelectedObject, Table, DestinationTable: second
    /// names of Object) and the chooser form's layout (its connection panel, the destinations it shows, how a changed
    /// structure is updated).</summary>
    Table = Object,
    SelectedObject = Object,
    DestinationTable = Object,

    /// <summary>The connection chosen in a destination control (DataConnection, PredefinedDataConnection: the copy
    /// database and restore wizards' second names of Connection).</summary>
    DataConnection = Connection,
    PredefinedDataConnection = Connection,

    /// <summary>The provider whose connections a destination control lists (a second name of Provider).</summary>
    DataConnectionManager = Provider
  }
}
