using Devart.Shell.Common;

namespace Devart.SytaTor.DeclarationRepository
{
  /// <summary>
  /// The kinds of declarations of the completion engine, as object type masks (DbObjectType), one bit a kind and
  /// the same bit as the object model's kind of that name; the plural names are unions of kinds that the engine
  /// searches together. None is the empty mask.
  /// </summary>
  public static class DeclarationType
  {
    public static readonly BitSet None = 0UL;
    public static readonly DbObjectType Database = Kind("Database");
    public static readonly DbObjectType Column = Kind("Column");
    public static readonly DbObjectType Variable = Kind("Variable");
    public static readonly DbObjectType Alias = Kind("Alias");
    public static readonly DbObjectType Parameter = Kind("Parameter");
    public static readonly DbObjectType Table = Kind("Table");
    public static readonly DbObjectType Synonym = Kind("Synonym");
    public static readonly DbObjectType ColumnAlias = Kind("ColumnAlias");
    public static readonly DbObjectType SelectListAlias = Kind("SelectListAlias");
    public static readonly DbObjectType CteTable = Kind("CteTable");
    public static readonly DbObjectType BuiltInFunction = Kind("BuiltInFunction");
    public static readonly DbObjectType View = Kind("View");
    public static readonly DbObjectType Schema = Kind("Schema");
    public static readonly DbObjectType TableValuedFunction = Kind("TableValuedFunction");
    public static readonly DbObjectType MultiColumn = Kind("MultiColumn");
    public static readonly DbObjectType Function = Kind("Function");
    public static readonly DbObjectType DmlAlias = Kind("DmlAlias");
    public static readonly DbObjectType ColumnKeyword = Kind("ColumnKeyword");
    public static readonly DbObjectType SystemVariable = Kind("SystemVariable");
    public static readonly DbObjectType SystemDataType = Kind("SystemDataType");
    public static readonly DbObjectType MacrosVariable = Kind("MacrosVariable");
    public static readonly DbObjectType JoinCondition = Kind("JoinCondition");
    public static readonly DbObjectType Index = Kind("Index");
    public static readonly DbObjectType ForeignKey = Kind("ForeignKey");
    public static readonly DbObjectType CursorParameter = Kind("CursorParameter");
    public static readonly DbObjectType Server = Kind("Server");
    public static readonly DbObjectType Sequence = Kind("Sequence");
    public static readonly DbObjectType Constant = Kind("Constant");
    public static readonly DbObjectType BuiltInTableFunction = Kind("BuiltInTableFunction");
    public static readonly DbObjectType UserTableType = Kind("UserTableType");
    public static readonly DbObjectType UserDataType = Kind("UserDataType");
    public static readonly DbObjectType UnnamedQuery = Kind("UnnamedQuery");
    public static readonly DbObjectType TableVariable = Kind("TableVariable");
    public static readonly DbObjectType Procedure = Kind("Procedure");
    public static readonly DbObjectType LinkedServer = Kind("LinkedServer");
    public static readonly DbObjectType JoinClause = Kind("JoinClause");
    public static readonly DbObjectType CursorVariable = Kind("CursorVariable");
    public static readonly DbObjectType Cursor = Kind("Cursor");
    public static readonly DbObjectType ClrDataType = Kind("ClrDataType");
    public static readonly DbObjectType User = Kind("User");
    public static readonly DbObjectType SystemVariablesModifier = Kind("SystemVariablesModifier");
    public static readonly DbObjectType MappedLabel = Kind("MappedLabel");
    public static readonly DbObjectType CollectionType = Kind("CollectionType");
    public static readonly DbObjectType TableSource = Kind("TableSource");
    public static readonly DbObjectType NamedNotation = Kind("NamedNotation");
    public static readonly DbObjectType MappedStoredRoutine = Kind("MappedStoredRoutine");
    public static readonly DbObjectType FromListItem = Kind("FromListItem");
    public static readonly DbObjectType UserVariable = Kind("UserVariable");
    public static readonly DbObjectType Trigger = Kind("Trigger");
    /// <summary>The object model's name of the kinds of a declaration type ("Table", ...), as object paths and traces write it.</summary>
    public static string ToDbObjectConstant(BitSet type)
    {
      return ReferenceEquals(type, null) ? null : DbObjectType.ToString(DbObjectType.FromBits(type), false);
    }
    // Any routine: the completion reads it as a mask (type & StoredRoutine), as parameter and quick info find a function or procedure.
    public static readonly DbObjectType StoredRoutine = Kind("StoredRoutine") | Function | TableValuedFunction | BuiltInFunction | BuiltInTableFunction | Procedure | MappedStoredRoutine;
    public static readonly DbObjectType SpatialReferenceSystem = Kind("SpatialReferenceSystem");
    public static readonly DbObjectType Role = Kind("Role");
    public static readonly DbObjectType Package = Kind("Package");
    public static readonly DbObjectType ObjectType = Kind("ObjectType");
    public static readonly DbObjectType MaterializedView = Kind("MaterializedView");
    public static readonly DbObjectType Label = Kind("Label");
    public static readonly DbObjectType Exception = Kind("Exception");
    public static readonly DbObjectType DdlTrigger = Kind("DdlTrigger");
    public static readonly DbObjectType Transaction = Kind("Transaction");
    public static readonly DbObjectType Sql = Kind("Sql");
    public static readonly DbObjectType Event = Kind("Event");
    public static readonly DbObjectType ApplicationRole = Kind("ApplicationRole");
    public static readonly DbObjectType XmlSchemaCollection = Kind("XmlSchemaCollection");
    public static readonly DbObjectType Window = Kind("Window");
    public static readonly DbObjectType Collation = Kind("Collation");
    public static readonly DbObjectType TriggerFunction = Kind("TriggerFunction");
    public static readonly DbObjectType Tablespace = Kind("Tablespace");
    public static readonly DbObjectType Statistic = Kind("Statistic");
    public static readonly DbObjectType Rule = Kind("Rule");
    public static readonly DbObjectType Record = Kind("Record");
    public static readonly DbObjectType Queue = Kind("Queue");
    public static readonly DbObjectType PropertyValue = Kind("PropertyValue");
    public static readonly DbObjectType OutputParameter = Kind("OutputParameter");
    public static readonly DbObjectType InternalMember = Kind("InternalMember");
    public static readonly DbObjectType FulltextStoplist = Kind("FulltextStoplist");
    public static readonly DbObjectType EventTriggerFunction = Kind("EventTriggerFunction");
    public static readonly DbObjectType DmlTarget = Kind("DmlTarget");
    public static readonly DbObjectType Default = Kind("Default");
    public static readonly DbObjectType Cluster = Kind("Cluster");
    public static readonly DbObjectType ClrMethod = Kind("ClrMethod");
    public static readonly DbObjectType ClrClass = Kind("ClrClass");
    public static readonly DbObjectType ClauseCompleteItem = Kind("ClauseCompleteItem");
    public static readonly DbObjectType Charset = Kind("Charset");
    public static readonly DbObjectType ChangeSourceFunction = Kind("ChangeSourceFunction");
    public static readonly DbObjectType Assembly = Kind("Assembly");
    public static readonly DbObjectType UniqueKey = Kind("UniqueKey");
    public static readonly DbObjectType CheckConstraint = Kind("CheckConstraint");
    public static readonly DbObjectType DefaultConstraint = Kind("DefaultConstraint");
    public static readonly DbObjectType PrimaryKey = Kind("PrimaryKey");
    public static readonly DbObjectType Sql92DataType = Kind("Sql92DataType");
    // SQL Server's server- and database-level kinds that its completion factory (027) offers.
    public static readonly DbObjectType AsymmetricKey = Kind("AsymmetricKey");
    public static readonly DbObjectType AuditSpecification = Kind("AuditSpecification");
    public static readonly DbObjectType AvailabilityGroup = Kind("AvailabilityGroup");
    public static readonly DbObjectType BrokerPriority = Kind("BrokerPriority");
    public static readonly DbObjectType Certificate = Kind("Certificate");
    public static readonly DbObjectType ColumnMasterKey = Kind("ColumnMasterKey");
    public static readonly DbObjectType Contract = Kind("Contract");
    public static readonly DbObjectType Credential = Kind("Credential");
    public static readonly DbObjectType CryptographicProvider = Kind("CryptographicProvider");
    public static readonly DbObjectType Endpoint = Kind("Endpoint");
    public static readonly DbObjectType EventNotification = Kind("EventNotification");
    public static readonly DbObjectType EventSession = Kind("EventSession");
    public static readonly DbObjectType FileGroup = Kind("FileGroup");
    public static readonly DbObjectType FulltextCatalog = Kind("FulltextCatalog");
    public static readonly DbObjectType Login = Kind("Login");
    public static readonly DbObjectType MessageType = Kind("MessageType");
    public static readonly DbObjectType PartitionFunction = Kind("PartitionFunction");
    public static readonly DbObjectType PartitionScheme = Kind("PartitionScheme");
    public static readonly DbObjectType RemoteServiceBinding = Kind("RemoteServiceBinding");
    public static readonly DbObjectType ResourcePool = Kind("ResourcePool");
    public static readonly DbObjectType Route = Kind("Route");
    public static readonly DbObjectType SearchPropertyList = Kind("SearchPropertyList");
    public static readonly DbObjectType ServerAudit = Kind("ServerAudit");
    public static readonly DbObjectType ServerAuditSpecification = Kind("ServerAuditSpecification");
    public static readonly DbObjectType Service = Kind("Service");
    public static readonly DbObjectType SqlServerOleDbProvider = Kind("SqlServerOleDbProvider");
    public static readonly DbObjectType SymmetricKey = Kind("SymmetricKey");
    public static readonly DbObjectType WorkloadGroup = Kind("WorkloadGroup");
    public static readonly DbObjectType Language = Kind("Language");
    public static readonly DbObjectType TablesSourceTypes = Table | View | CteTable | TableValuedFunction | BuiltInTableFunction | TableVariable | Synonym | MaterializedView | UnnamedQuery | LinkedServer;
    public static readonly DbObjectType TableSourceReferences = Alias | DmlAlias | CteTable | UnnamedQuery | FromListItem;
    public static readonly DbObjectType Constraints = ForeignKey | UniqueKey | CheckConstraint | DefaultConstraint | PrimaryKey;
    public static readonly DbObjectType TableSourceMembers = Column | MultiColumn | Index | Trigger | Statistic | Constraints;
    public static readonly DbObjectType Aliases = Alias | ColumnAlias | SelectListAlias | DmlAlias;
    public static readonly DbObjectType Parameters = Parameter | CursorParameter | OutputParameter;
    public static readonly DbObjectType Functions = Function | BuiltInFunction | TableValuedFunction | BuiltInTableFunction | TriggerFunction | EventTriggerFunction;
    public static readonly DbObjectType Procedures = Procedure | StoredRoutine | MappedStoredRoutine;
    public static readonly DbObjectType SystemDataTypes = SystemDataType;
    public static readonly DbObjectType UserDataTypes = UserDataType | UserTableType | ClrDataType | CollectionType;
    public static readonly DbObjectType AllDataTypes = SystemDataTypes | UserDataTypes;
    public static readonly DbObjectType InternalTypes = Record | CollectionType | ObjectType;
    public static readonly DbObjectType CursorTypes = Cursor | CursorVariable;
    public static readonly DbObjectType TypedItems = Column | Variable | Parameters | Constant | SystemVariable | UserVariable | MacrosVariable | TableVariable | CursorVariable;
    public static readonly DbObjectType ObjectLevelMembers = TableSourceMembers | Parameters;
    public static readonly DbObjectType BuiltInMembers = BuiltInFunction | BuiltInTableFunction | SystemVariable | SystemDataType;
    public static readonly DbObjectType SchemaLevelObjects = Table | View | Function | TableValuedFunction | Procedure | Synonym | Sequence | UserDataType | UserTableType | MaterializedView | Package | XmlSchemaCollection | Queue | Rule | Default | Trigger;
    public static readonly DbObjectType DatabaseLevelObjects = Schema | User | Role | ApplicationRole | Assembly | DdlTrigger | FulltextStoplist | Event;
    public static readonly DbObjectType SourceTextObjects = View | Function | TableValuedFunction | Procedure | Trigger | DdlTrigger | Package | MaterializedView;
    public static readonly DbObjectType MappedObjects = MappedLabel | MappedStoredRoutine;
    public static readonly DbObjectType ColumnPrefix = Server | LinkedServer | Database | Schema | TablesSourceTypes | TableSourceReferences;

    /// <summary>The object model's kind of that name, defined when the model has none.</summary>
    /// <summary>The kinds that stand directly on a server (names qualified by a server or linked server).</summary>
    public static readonly DbObjectType ServerLevelObjects = DbObjectType.ServerLevelObjects;

    private static DbObjectType Kind(string name)
    {
      DbObjectType type = DbObjectType.FromString(name);
      return type != DbObjectType.Unknown || name == "Unknown" ? type : DbObjectType.Define(name);
    }
  }
}
