namespace Devart.SytaTor
{
  /// <summary>The names of the kinds of schema objects, as the object search lists and reports them.</summary>
  public static class SchemaObjectType
  {
    public const string Unknown = "Unknown";
    public const string Table = "Table";
    public const string View = "View";
    public const string Column = "Column";
    public const string Index = "Index";
    public const string Constraint = "Constraint";
    public const string Synonym = "Synonym";
    public const string Procedure = "Procedure";
    public const string Function = "Function";
    public const string AggregateFunction = "AggregateFunction";
    public const string ScalarFunction = "ScalarFunction";
    public const string TableValuedFunction = "TableValuedFunction";
    public const string Trigger = "Trigger";
    public const string Sequence = "Sequence";
    public const string Assembly = "Assembly";
    public const string UserDataType = "UserDataType";
    public const string UserTableType = "UserTableType";
    public const string ClrType = "ClrType";
    public const string XmlSchemaCollection = "XmlSchemaCollection";
    public const string Rule = "Rule";
    public const string Default = "Default";
    public const string MessageType = "MessageType";
    public const string Contract = "Contract";
    public const string Queue = "Queue";
    public const string Service = "Service";
    public const string Route = "Route";
    public const string RemoteServiceBinding = "RemoteServiceBinding";
    public const string BrokerPriority = "BrokerPriority";
    public const string EventNotification = "EventNotification";
    public const string FullTextCatalog = "FullTextCatalog";
    public const string PartitionScheme = "PartitionScheme";
    public const string PartitionFunction = "PartitionFunction";
    public const string FullTextStoplist = "FullTextStoplist";
    public const string SearchPropertyList = "SearchPropertyList";
    public const string User = "User";
    public const string DatabaseRole = "DatabaseRole";
    public const string ApplicationRole = "ApplicationRole";
    public const string Schema = "Schema";
    public const string AsymmetricKey = "AsymmetricKey";
    public const string Certificate = "Certificate";
    public const string SymmetricKey = "SymmetricKey";
  }
}
