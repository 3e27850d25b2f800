/*
 * Holds the shared constants of one static partial class: object-kind identifiers, feature-flag
 * keys, SQL keywords, format templates, option-page and wizard names, module Guids and ordered
 * server version numbers. Other code in the assembly reads these values by name. The class runs no
 * logic of its own. Each member is either a compile-time const, whose value is copied into every
 * caller when that caller is compiled, or a static field set when the class is initialized.
 * Several members hold exactly the same text, so code that compares strings cannot tell them apart
 * by value.
 */
using System;


namespace Devart.Shell
{
	internal static partial class Constants
	{
		#region constants 2014-03-28

		/// <summary>
		/// Composite format for string.Format with one slot, the table name, which is inserted as
		/// given with no quoting or escaping; for example string.Format(SelectAllFrom, "EMP")
		/// yields "SELECT * FROM EMP".
		/// </summary>
		public const string SelectAllFrom = "SELECT * FROM {0}";
		/// <summary>
		/// Slot {0} takes an already joined column list and slot {1} the table, in that order; for
		/// example "A, B" and "EMP" give "SELECT A, B FROM EMP".
		/// </summary>
		public const string SelectFromWithColumnList = "SELECT {0} FROM {1}";

		/// <summary>
		/// Format with one slot for the offending action type; for example a value of 7 gives
		/// "Invalid action type 7".
		/// </summary>
		public const string InvalidActionType = "Invalid action type {0}";
		/// <summary>
		/// Object-kind identifiers start here. Most values equal their member names, so a member
		/// can be found from a stored value by its name. The exceptions noted below must be matched
		/// by their value instead.
		/// </summary>
		public const string Folder = "Folder";
		public const string Constraint = "Constraint";
		public const string Key = "Key";
		public const string CheckConstraint = "CheckConstraint";
		public const string Column = "Column";
		public const string TableOptions = "TableOptions";
		public const string Database = "Database";
		public const string DefaultConstraint = "DefaultConstraint";
		public const string ForeignKey = "ForeignKey";
		public const string Function = "Function";
		public const string Index = "Index";
		public const string Parameter = "Parameter";
		/// <summary>
		/// The value is "Primary", not "PrimaryKey", so a lookup that builds the text from the
		/// member name will not find it.
		/// </summary>
		public const string PrimaryKey = "Primary";
		public const string Procedure = "Procedure";
		public const string Table = "Table";
		/// <summary>
		/// The only kind identifier in this run whose value has a space, "Table Data", so it must
		/// be matched with the space included.
		/// </summary>
		public const string TableData = "Table Data";
		public const string Trigger = "Trigger";
		public const string Udf = "Udf";
		public const string UdfFull = "UdfFull";
		public const string UniqueKey = "UniqueKey";
		public const string View = "View";
		public const string User = "User";
		public const string PrincipalGroup = "PrincipalGroup";
		public const string Role = "Role";
		public const string ApplicationRole = "ApplicationRole";
		public const string ServerRole = "ServerRole";
		public const string Profile = "Profile";
		public const string Statistics = "Statistics";
		public const string InputParameter = "InputParameter";
		public const string OutputParameter = "OutputParameter";
		/// <summary>
		/// The stored text is "InputOuputParameter" and differs from the member name. Any value
		/// persisted or compared elsewhere must use this exact spelling.
		/// </summary>
		public const string InputOutputParameter = "InputOuputParameter";
		public const string ReturnValue = "ReturnValue";
		public const string ExtendedProperties = "ExtendedProperties";
		public const string ExtendedProperty = "ExtendedProperty";
		public const string Order = "Order";
		public const string TriggerOrder = "TriggerOrder";
		public const string DatabasePrivilege = "DatabasePrivilege";
		public const string DatabasePrivilegeColumns = "DatabasePrivilegeColumns";
		public const string PartitionSchemeFileGroup = "PartitionSchemeFileGroup";
		public const string Signature = "Signature";
		public const string Signatures = "Signatures";
		public const string CustomQuery = "CustomQuery";
		public const string TriggerEvents = "TriggerEvents";
		public const string ObjectGeneralInfo = "ObjectGeneralInfo";
		public const string Cursor = "Cursor";
		public const string ForeignKeyColumn = "ForeignKeyColumn";
		public const string TriggerSource = "TriggerSource";
		public const string IndexConstraint = "IndexConstraint";
		public const string TablePartition = "TablePartition";
		public const string RoleMembers = "RoleMembers";
		public const string StopWords = "StopWords";

		public const string ProcMainSource = "ProcMainSource";
		public const string ProcNumberedSource = "ProcNumberedSource";
		public const string Programmability = "Programmability";
		public const string SystemDataTypes = "SystemDataTypes";
		public const string SystemDataType = "SystemDataType";
		public const string ServiceBroker = "ServiceBroker";
		public const string Storage = "Storage";
		public const string Default = "Default";
		public const string FullTextCatalog = "FullTextCatalog";
		public const string FullTextIndex = "FullTextIndex";
		public const string FullTextIndexColumns = "FullTextIndexColumns";
		public const string UserDefinedType = "UserDefinedType";
		public const string Aggregate = "Aggregate";
		public const string Assembly = "Assembly";
		public const string AsymmetricKey = "AsymmetricKey";
		public const string Certificate = "Certificate";
		public const string Contract = "Contract";
		public const string DdlTrigger = "DdlTrigger";
		public const string EventNotification = "EventNotification";
		public const string EventNotifications = "EventNotifications";
		public const string Filegroup = "Filegroup";
		public const string DatabaseFile = "DatabaseFile";
		public const string MessageType = "MessageType";
		public const string PartitionFunction = "PartitionFunction";
		public const string PartitionFunctionRange = "PartitionFunctionRange";
		public const string PartitionScheme = "PartitionScheme";
		public const string Queue = "Queue";
		public const string Route = "Route";
		public const string Service = "Service";
		public const string EndPoint = "EndPoint";
		public const string RemoteServiceBinding = "RemoteServiceBinding";
		public const string SymmetricKey = "SymmetricKey";
		public const string XmlSchemaCollection = "XmlSchemaCollection";
		public const string XmlType = "XmlType";
		public const string FullTextStoplist = "FullTextStoplist";
		public const string BrokerPriority = "BrokerPriority";
		public const string SearchPropertyList = "SearchPropertyList";
		public const string SearchProperty = "SearchProperty";
		public const string Sequence = "Sequence";
		public const string ArrayType = "ArrayType";
		public const string UserType = "UserType";
		public const string Cluster = "Cluster";
		public const string JavaSource = "JavaSource";
		public const string Dependency = "Dependency";
		public const string Dependent = "Dependent";
		public const string TableDependency = "TableDependency";
		public const string TableDependent = "TableDependent";
		public const string Library = "Library";
		public const string Login = "Login";
		public const string Context = "Context";
		public const string EvaluationContext = "EvaluationContext";
		public const string Rule = "Rule";
		public const string RuleSet = "RuleSet";
		public const string Unknown = "Unknown";
		public const string TableType = "TableType";
		public const string ObjectType = "ObjectType";
		/// <summary>
		/// The value "TypeBody" is shorter than the member name. The plural TypeBodies further down
		/// follows this value, not the member name.
		/// </summary>
		public const string ObjectTypeBody = "TypeBody";
		public const string Package = "Package";
		public const string PackageBody = "PackageBody";
		public const string Partition = "Partition";
		public const string PartitionClause = "PartitionClause";
		public const string Schema = "Schema";
		public const string SupplementalLog = "SupplementalLog";
		public const string StorageOptions = "StorageOptions";
		public const string SupplementalLogColumns = "SupplementalLogColumns";
		public const string HashExpression = "HashExpression";
		public const string Synonym = "Synonym";
		/// <summary>
		/// The member is DbLink but the value is "DatabaseLink". DbLinkPrefix further down uses yet
		/// another text, "DB_LINK".
		/// </summary>
		public const string DbLink = "DatabaseLink";
		public const string LinkedServer = "LinkedServer";
		public const string Tablespace = "Tablespace";
		public const string XmlSchema = "XmlSchema";
		public const string Operator = "Operator";
		public const string MaterializedView = "MaterializedView";
		public const string MaterializedViewLog = "MaterializedViewLog";
		public const string Job = "Job";
		public const string Event = "Event";
		public const string Dependencies = "Dependencies";
		public const string FlashbackArchive = "FlashbackArchive";
		public const string TableTypeObject = "TableTypeObject";
		public const string TableTypeXml = "TableTypeXml";
		/// <summary>
		/// Plural collection names begin here. They are distinct strings from the singular kinds
		/// above, for example Tables is "Tables" while Table is "Table".
		/// </summary>
		public const string Tables = "Tables";
		public const string Views = "Views";
		public const string Constraints = "Constraints";
		public const string Columns = "Columns";
		public const string Indexes = "Indexes";
		public const string Procedures = "Procedures";
		public const string Functions = "Functions";
		/// <summary>
		/// The value is "UDFs" in upper case, unlike the singular Udf, which is "Udf". A
		/// case-sensitive comparison treats the two spellings differently.
		/// </summary>
		public const string Udfs = "UDFs";
		public const string Triggers = "Triggers";
		public const string Users = "Users";
		public const string Roles = "Roles";
		public const string Profiles = "Profiles";

		public const string SubType = "SubType";
		public const string Security = "Security";

		public const string UserDataType = "UserDataType";
		public const string UserTableType = "UserTableType";
		public const string ClrType = "ClrType";
		public const string SystemPrivileges = "SystemPrivileges";
		public const string ServerPrivileges = "ServerPrivileges";
		public const string ObjectPrivileges = "ObjectPrivileges";
		public const string ProxyPrivileges = "ProxyPrivileges";
		public const string RolePrivileges = "RolePrivileges";
		public const string XmlIndex = "XmlIndex";
		public const string SpatialIndex = "SpatialIndex";
		public const string ColumnstoreIndex = "ColumnstoreIndex";
		public const string AnsiQuotes = "AnsiQuotes";

		/// <summary>
		/// Keys for settings rather than object kinds. Each value equals its member name.
		/// </summary>
		public const string SupportsUniqueColumnFlag = "SupportsUniqueColumnFlag";
		public const string SelectInsertDisabledTypes = "SelectInsertDisabledTypes";
		public const string DefaultDataPath = "DefaultDataPath";

		#endregion

		public const string Domain = "Domain";
		public const string ExclusionConstraint = "ExclusionConstraint";

		/// <summary>
		/// Short prefixes for generated constraint and index names. UniqueKeyDefaultName ("UK") and
		/// UniqueConstraintDefaultName ("KEY") are separate values, so the two unique cases produce
		/// different names.
		/// </summary>
		public const string DefaultConstraintDefaultName = "DC";
		public const string ForeignKeyDefaultName = "FK";
		public const string IndexDefaultName = "IDX";
		public const string UniqueKeyDefaultName = "UK";
		public const string PrimaryKeyDefaultName = "PK";
		public const string CheckConstraintDefaultName = "CK";
		public const string UniqueConstraintDefaultName = "KEY";

		/// <summary>
		/// Upper-case SQL keywords, kept apart from the mixed-case identifiers above.
		/// </summary>
		public const string Caller = "CALLER";
		public const string Self = "SELF";
		public const string Owner = "OWNER";

		public const string PartitionInfo = "PartitionInfo";
		public const string PartitionColumn = "PartitionColumn";
		public const string SubPartitionColumn = "SubPartitionColumn";
		public const string Template = "Template";
		public const string IndexOrganizationInfo = "IndexOrganizationInfo";
		public const string IndexOrganizationStorage = "IndexOrganizationStorage";
		public const string ViewOptions = "ViewOptions";
		public const string Comment = "Comment";
		public const string ColumnComment = "ColumnComment";

		public const string ContractMessageUsages = "ContractMessageUsages";
		public const string ServiceContractUsages = "ServiceContractUsages";
		public const string ConstraintColumns = "ConstraintColumns";
		public const string IndexesColumns = "IndexesColumns";
		public const string ClusteredColumnsOfTable = "ClusteredColumnsOfTable";
		public const string IndexColumn = "IndexColumn";
		public const string StatisticsColumns = "StatisticsColumns";
		public const string ProcedureOptions = "ProcedureOptions";
		public const string PackageProcAndFunc = "PackageProcAndFunc";
		public const string IndexPartitionInfo = "IndexPartitionInfo";
		public const string IndexPartitionColumn = "IndexPartitionColumn";
		public const string IndexSubPartitionColumn = "IndexSubPartitionColumn";
		public const string IndexPartition = "IndexPartition";
		public const string EventNotificationEvents = "Event Notification Events";
		public const string EventNotificationExtendedProperties = "EventNotificationExtendedProperties";

		/// <summary>
		/// The two status words are VALID and INVALID. Their member names are not parallel (Valid
		/// against StatusInvalid), so search for both spellings when changing either.
		/// </summary>
		public const string Valid = "VALID";
		public const string StatusInvalid = "INVALID";

		/// <summary>
		/// Keys naming the parts of a foreign-key reference. Each value equals its member name.
		/// </summary>
		public const string ReferencedTableOwner = "ReferencedTableOwner";
		public const string ReferencedTableName = "ReferencedTableName";
		public const string ReferencedColumn = "ReferencedColumn";
		public const string SetRefTableDelegate = "SetRefTableDelegate";

		public const int MaxCriteriaLength = 200;
		public const int MaxUseCriteriaThreshold = 10;

		/// <summary>
		/// Feature-flag keys begin here. Each is the name of a capability, and its value equals the
		/// member name apart from exceptions noted where they occur. The spelling
		/// "SupportsPartitionSheme" is stored as written.
		/// </summary>
		public const string SupportsSubPartitioning = "SupportsSubPartitioning";
		public const string SupportsPartitioning = "SupportsPartitioning";
		public const string SupportsSparse = "SupportsSparse";
		public const string SupportsFilestream = "SupportsFilestream";
		public const string SupportsMemoryOptimizedData = "SupportsMemoryOptimizedData";
		public const string SupportsPersistence = "SupportsPersistence";
		public const string SupportsDataCompression = "SupportsDataCompression";
		public const string SupportsDatabaseEncryption = "SupportsDatabaseEncryption";
		public const string SupportsPartitionColumn = "SupportsPartitionColumn";
		public const string SupportsComputedColumns = "SupportsComputedColumns";
		public const string SupportsForeignKeyActions = "SupportsForeignKeyActions";
		public const string SupportsDefaultName = "SupportsDefaultName";
		public const string SupportsPartitionSheme = "SupportsPartitionSheme";
		public const string SupportsPartitionFunction = "SupportsPartitionFunction";
		public const string SupportsColumnSet = "SupportsColumnSet";
		public const string SupportsFilterPredicate = "SupportsFilterPredicate";
		public const string SupportsIndexLocks = "SupportsIndexLocks";
		public const string SupportsServerPrivileges = "SupportsServerPrivileges";
		public const string SupportsAuthorization = "SupportsAuthorization";
		public const string SupportsTableComments = "SupportsTableComments";
		public const string SupportsViewComments = "SupportsViewComments";
		public const string SupportsColumnComments = "SupportsColumnComments";
		public const string SupportsProcedureComments = "SupportsProcedureComments";
		public const string SupportsFullTextCatalogOption = "SupportsFullTextCatalogOption";
		public const string SupportsFullTextCatalogFilegroup = "SupportsFullTextCatalogFilegroup";
		public const string SupportsFullTextCatalogDefault = "SupportsFullTextCatalogDefault";
		public const string SupportsFullTextCatalogPath = "SupportsFullTextCatalogPath";
		public const string SupportsFullTextEnabledChange = "SupportsFullTextEnabledChange";
		public const string SupportsFullTextStopLists = "SupportsFullTextStopLists";
		public const string SupportsFullTextIndexFilegroup = "SupportsFullTextIndexFilegroup";
		public const string SupportsFulltextIndexOnView = "SupportsFulltextIndexOnView";
		public const string SupportsFulltextIndexOnTable = "SupportsFulltextIndexOnTable";
		public const string SupportsAnsiNullsOption = "SupportsAnsiNullsOption";
		public const string SupportsConcatNullYieldsNullOption = "SupportsConcatNullYieldsNullOption";
		public const string SupportsExecutionContext = "SupportsExecutionContext";
		public const string SupportsLockEscalation = "SupportsLockEscalation";
		public const string SupportsAppendUpdate = "SupportsAppendUpdate";
		public const string SupportsBulkInsert = "SupportsBulkInsert";
		public const string SupportsSchemaName = "SupportsSchemaName";
		public const string SupportsDependencies = "SupportsDependencies";
		public const string SupportsUniqueIndexesForFK = "SupportsUniqueIndexesForFK";
		public const string SupportsSignatures = "SupportsSignatures";
		public const string SupportsDbObjectRefactoring = "SupportsDbObjectRefactoring";
		public const string SupportsChecksumPageVerify = "SupportsChecksumPageVerify";
		public const string SupportsServiceBroker = "SupportsServiceBroker";
		public const string SupportsHonorBrokerPriority = "SupportsHonorBrokerPriority";

		public const string SupportsNativeCompilation = "SupportsNativeCompilation";
		public const string SupportsIncremental = "SupportsIncremental";

		public const string DefaultPassword = "passw0rd";

		/// <summary>
		/// Key text equal to the member name.
		/// </summary>
		public const string TriggerSignature = "TriggerSignature";

		/// <summary>
		/// Extended-property keys for individual kinds of child object. Each value equals its
		/// member name.
		/// </summary>
		public const string ExtendedColumnProperty = "ExtendedColumnProperty";
		public const string ExtendedIndexProperty = "ExtendedIndexProperty";
		public const string ExtendedConstraintProperty = "ExtendedConstraintProperty";
		public const string ExtendedParameterProperty = "ExtendedParameterProperty";
		public const string ExtendedTriggerProperty = "ExtendedTriggerProperty";
		public const string ExtendedDefaultConstraintProperty = "ExtendedDefaultConstraintProperty";
		public const string AvailablePrivileges = "AvailablePrivileges";


		#region  constants further 2014-04-03

		/// <summary>
		/// Guid fields are static readonly because C# does not allow a Guid const. Several have a
		/// string twin further down with the same text, for places where the language needs a
		/// constant expression, such as attribute arguments. When one of a pair changes, the other
		/// must change with it.
		/// </summary>
		public static readonly Guid ModuleIdOracleProvider = new Guid("CD333294-0375-40bc-9375-52DAF3F3562A");
		public static readonly Guid OracleProviderId = new Guid("A8C9171F-1F52-4698-85D8-8F58F0B59E75");
		public static readonly Guid DocumentFactoryIdOracle = new Guid("9A7299AC-F5FA-494f-A438-82856EE18F40");
		public static readonly Guid LanguageServiceIdOracle = new Guid("182C39D2-C574-4c5c-B395-5E77BA60B446");
		public static readonly Guid ProjectFactoryIdOracle = new Guid("875FA0D8-5FED-4e25-B02B-53B1AF6F250F");
		public static readonly Guid DocumentFactoryIdOracleCompare = new Guid("DAD0F0E2-4C5E-416e-94E4-BC5FD3EFB662");
		/// <summary>
		/// Only a string form is declared for this id. Unlike the Guid fields above it is a true
		/// const and has no Guid twin.
		/// </summary>
		public const string ModuleIdOracleCompare = "74678499-4552-47ce-9AE8-88BDE89D7E70";

		/// <summary>
		/// Must hold exactly the same text as ModuleIdOracleProvider above. Likewise
		/// LanguageServiceIdOracleString must match LanguageServiceIdOracle, and
		/// OracleProviderIdString must match OracleProviderId.
		/// </summary>
		public const string ModuleIdOracleProviderString = "CD333294-0375-40bc-9375-52DAF3F3562A";
		public const string LanguageServiceIdOracleString = "182C39D2-C574-4c5c-B395-5E77BA60B446";
		public const string OracleProviderIdString = "A8C9171F-1F52-4698-85D8-8F58F0B59E75";

		/// <summary>
		/// The Oracle SQL completion module GUID.
		/// </summary>
		public const string OracleZalbeLiaModule = "404AA999-2B5B-4cd4-85EA-C41C61753913";

		/// <summary>
		/// The Oracle language service module GUID.
		/// </summary>
		public const string OracleLanguageServiceModule = "53334F8D-5522-41bd-B9D3-86DB33F98C7D";
		/// <summary>
		/// Must hold the same text as DocumentFactoryIdOracle.
		/// </summary>
		public const string DocumentFactoryIdOracleString = "9A7299AC-F5FA-494f-A438-82856EE18F40";

		/// <summary>
		/// Declared only as a Guid, so it cannot be used where a constant expression is required.
		/// </summary>
		public static readonly Guid OracleDebugger = new Guid("0D9E5319-4918-444f-9A23-BA43F86AF55F");
		#endregion


		#region constants further 2014-04-03

		#region quotes constants

		/// <summary>
		/// Apostrof is a single quote followed by a double quote, and ApostrofComa closes with a
		/// double quote, a single quote, a comma and a space. Placed around "X" they give '"X"',
		/// followed by a space. The NewClient variants drop the double quote and give 'X', followed
		/// by a space.
		/// </summary>
		public static readonly string Apostrof = "'\"";
		public static readonly string ApostrofComa = "\"', ";
		public static readonly string ApostrofNewClient = "'";
		public static readonly string ApostrofComaNewClient = "', ";
		/// <summary>
		/// Quote + "X" + QuoteComa yields "X", with a trailing comma and space, ready for another
		/// item to follow.
		/// </summary>
		public static readonly string Quote = "\"";
		public static readonly string QuoteComa = "\", ";

		#endregion

		/// <summary>
		/// These extensions carry no leading dot, so a separator must be added when building a file
		/// name. OracleProjectFileExtension below already includes its dot.
		/// </summary>
		public static readonly string FileParamDefExt = "cfg";
		public static readonly string FileDumpDefExt = "dmp";
		public static readonly string FileLogDefExt = "log";
		public static readonly string FileIndexDefExt = "txt";
		public static readonly string AnimeDLL = "shell32.dll";

		/// <summary>
		/// The value contains a space, "User Id", so it must be matched with that exact spacing.
		/// </summary>
		public const string UserId = "User Id";

		/// <summary>
		/// Provider name of Oracle provider
		/// </summary>
		public const string Oracle = "Oracle";

		/// <summary>
		/// Oracle project file extension
		/// </summary>
		public const string OracleProjectFileExtension = ".oradev";

		#endregion

		#region constants further 2014-04-17
		/// <summary>
		/// SQL keywords used as values. TableTypeValue, TriggerTable and TablePrefix all hold
		/// "TABLE", so comparing strings cannot tell which of them produced a given value.
		/// </summary>
		public const string ArrayTypeValue = "VARYING ARRAY";
		public const string TableTypeValue = "TABLE";
		public const string TriggerTable = "TABLE";
		public const string TriggerView = "VIEW";
		public const string TriggerSchema = "SCHEMA";
		public const string TriggerDatabase = "DATABASE";
		/// <summary>
		/// Schema names held in upper case, so a case-sensitive check only matches names given in
		/// that same case. The list is not in strict alphabetical order (OUTLN follows OWBSYS_AUDIT
		/// and RMAN follows SQ_OS), so it cannot be binary-searched as it stands. The field is
		/// static but not readonly, so code reading it sees whatever array it currently references.
		/// </summary>
		public static string[] ExcludeSchemaList = new string[] {
			"ANONYMOUS",
			"APEX_030200",
			"APPQOSSYS",
			"BI",
			"CTXSYS",
			"DBSNMP",
			"DIP",
			"DMSYS",
			"EXFSYS",
			"FLOWS_020100",
			"FLOWS_FILES",
			"IX",
			"MDDATA",
			"MDSYS",
			"MGMT_VIEW",
			"ODM",
			"ODM_MTR",
			"OE",
			"OLAPSYS",
			"ORACLE_OCM",
			"ORDDATA",
			"ORDPLUGINS",
			"ORDSYS",
			"OWBSYS",
			"OWBSYS_AUDIT",
			"OUTLN",
			"PM",
			"PUBLIC",
			"QS",
			"QS_ADM",
			"QS_CB",
			"QS_CBADM",
			"QS_CS",
			"QS_ES",
			"QS_OS",
			"QS_WS",
			"SH",
			"SQ_ES",
			"SQ_OS",
			"RMAN",
			"SI_INFORMTN_SCHEMA",
			"SYS",
			"SYSMAN",
			"SYSTEM",
			"TSMSYS",
			"WKPROXY",
			"WKSYS",
			"WK_TEST",
			"WMSYS",
			"XDB"
	  };

		// database object types
		public const string Packages = "Packages";
		/// <summary>
		/// Plural forms of the singular kinds such as Cluster, Package and Schema. PackageBodies
		/// and TypeBodies pair with PackageBody and the "TypeBody" value of ObjectTypeBody.
		/// </summary>
		public const string Clusters = "Clusters";
		public const string PackageBodies = "PackageBodies";
		public const string UserTypes = "UserTypes";
		public const string ArrayTypes = "ArrayTypes";
		public const string ObjectTypes = "ObjectTypes";
		public const string TableTypes = "TableTypes";
		public const string TypeBodies = "TypeBodies";
		public const string Synonyms = "Synonyms";
		public const string Sequences = "Sequences";
		public const string Schemas = "Schemas";
		public const string Tablespaces = "Tablespaces";
		#endregion

		#region constants further 2014-04-21

		/// <summary>
		/// Upper-case length-unit keywords. LengthSemantics further down is a separate settings
		/// key, not one of these values.
		/// </summary>
		public const string LengthUnitChar = "CHAR";
		public const string LengthUnitByte = "BYTE";

		#region Profiler

		/// <summary>
		/// Holds the same text as OptionPageDdl further down, so both members refer to one page
		/// name.
		/// </summary>
		public const string OracleDdlOptions = "OracleDdlOptions";

		#endregion

		#region Constraints

		/// <summary>
		/// Enabled, Validated and the rest of this first group are status words, while Enable,
		/// Disable, Validate and NoValidate below are clause words. The two forms differ in
		/// spelling, so a status value will not equal the clause that set it.
		/// </summary>
		public const string Enabled = "ENABLED";
		public const string Deferrable = "DEFERRABLE";
		/// <summary>
		/// The value has a space, "NOT DEFERRABLE", and is not the same text as Deferrable with a
		/// prefix joined on by code.
		/// </summary>
		public const string NotDeferrable = "NOT DEFERRABLE";
		public const string Deferred = "DEFERRED";
		public const string Immediate = "IMMEDIATE";

		public const string Validated = "VALIDATED";
		public const string Rely = "RELY";


		public const string Enable = "ENABLE";
		public const string Disable = "DISABLE";
		public const string Validate = "VALIDATE";
		public const string NoValidate = "NOVALIDATE";

		/// <summary>
		/// A two-word value with a space, "GENERATED NAME".
		/// </summary>
		public const string GeneratedName = "GENERATED NAME";
		#endregion

		#region SnapShot
		/// <summary>
		/// Keywords for refresh modes, methods and types. RefreshMethodNever and RefreshNever both
		/// hold "NEVER", and RefreshTypePK has a space, "PRIMARY KEY".
		/// </summary>
		public const string RefreshModeDemand = "DEMAND";
		public const string RefreshModeCommit = "COMMIT";

		public const string RefreshMethodForce = "FORCE";
		public const string RefreshMethodComplete = "COMPLETE";
		public const string RefreshMethodFast = "FAST";
		public const string RefreshMethodNever = "NEVER";

		public const string RefreshTypePK = "PRIMARY KEY";
		public const string RefreshTypeRowId = "ROWID";
		public const string RefreshTypeComplex = "COMPLEX";
		public const string RefreshNever = "NEVER";

		/// <summary>
		/// BuildMethodImmediate and BuildMethodDeferred hold the same text as Immediate and
		/// Deferred in the constraint group, so value comparisons cannot tell the two groups apart.
		/// </summary>
		public const string BuildMethodImmediate = "IMMEDIATE";
		public const string BuildMethodDeferred = "DEFERRED";
		public const string BuildMethodPrebuilt = "PREBUILT";
		#endregion

		/// <summary>
		/// "PUBLIC" also appears in ExcludeSchemaList.
		/// </summary>
		public const string Public = "PUBLIC";


		#endregion

		#region constants further 2014-05-01

		/// <summary>
		/// Page and settings keys. PageRolePrivileges and PageTablespaceQuota keep the "Page"
		/// prefix in their values, while the pages listed after the existing summary do not.
		/// </summary>
		public const string SqlPlusConnectCommand = "SqlPlusConnectCommand";
		public const string ExternalViewer = "notepad";
		public const string PageRolePrivileges = "PageRolePrivileges";
		public const string PageTablespaceQuota = "PageTablespaceQuota";
		/// <summary>
		/// Page names (PageStorage stands in 055's part of the class).
		/// </summary>
		public const string PageIotProperties = "IotProperties";
		/// <summary>
		/// Like PageIotProperties, the value drops the "Page" prefix, so "MViewOptions" is the text
		/// to match. The same holds for the other page names in this run.
		/// </summary>
		public const string PageMViewOptions = "MViewOptions";
		public const string PageTableClusterOptions = "TableClusterOptions";
		public const string PageClusterOptions = "ClusterOptions";
		public const string PageXmlSchemaOptions = "XmlSchemaOptions";
		public const string PageBody = "Body";
		/// <summary>
		/// Settings keys whose values equal their member names.
		/// </summary>
		public const string DefaultTablespace = "DefaultTablespace";
		public const string SessionDecimalSeparator = "SessionDecimalSeparator";
		public const string DatabaseDecimalSeparator = "DatabaseDecimalSeparator";
		public const string GlobalName = "GlobalName";
		public const string DomainName = "DomainName";
		public const string LengthSemantics = "LengthSemantics";
		public const string LoopControl = "LoopControl";

		/// <summary>
		/// Settings key whose value equals its member name.
		/// </summary>
		public const string OnlyForOracleServerVersion12 = "OnlyForOracleServerVersion12";

		/// <summary>
		/// More feature-flag keys, each valued as its member name unless noted.
		/// </summary>
		public const string SupportsTriggerFollows = "SupportsTriggerFollows";
		public const string SupportsWrapOnFly = "SupportsWrapOnFly";
		public const string SupportsXmlSchemas = "SupportsXmlSchemas";
		public const string SupportsXmlTables = "SupportsXmlTables";
		public const string SupportsObjects = "SupportsObjects";
		public const string SupportsMViews = "SupportsMViews";
		public const string SupportsMViewLogs = "SupportsMViewLogs";
		public const string SupportsMViewLogCreateSequence = "SupportsMViewLogCreateSequence";
		public const string SupportsMViewLogAlterSequence = "SupportsMViewLogAlterSequence";
		public const string SupportsMViewLogAdvancedOptions = "SupportsMViewLogAdvancedOptions";
		public const string SupportsMViewLogAlterNewValues = "SupportsMViewLogAlterNewValues";
		public const string SupportsSubPartitionTemplates = "SupportsSubPartitionTemplates";
		public const string SupportsDefaultValueForXmlType = "SupportsDefaultValueForXmlType";
		public const string SupportsMViewIndex = "SupportsMViewIndex";
		public const string SupportsMViewStaleSince = "SupportsMViewStaleSince";
		public const string SupportsMViewUnknown = "SupportsMViewUnknown";
		public const string SupportsMViewComment = "SupportsMViewComment";
		public const string SupportsGlobalIndexHash = "SupportsGlobalIndexHash";
		public const string SupportsIot = "SupportsIot";
		/// <summary>
		/// The member is SupportsDropColumn but its value is "SupportDropColumn", without the "s"
		/// after Support.
		/// </summary>
		public const string SupportsDropColumn = "SupportDropColumn";
		public const string SupportsAlterTableRename = "SupportsAlterTableRename";

		public const string SupportsNcharEscaping = "SupportsNcharEscaping";
		public const string SupportsIotMapping = "SupportsIotMapping";
		public const string SupportsUpdateIndexes = "SupportsUpdateIndexes";
		public const string SupportsIndexCompression = "SupportsIndexCompression";
		public const string SupportsClusterOwner = "SupportsClusterOwner";
		public const string SupportsUserAuthentication = "SupportsUserAuthentication";
		public const string SupportsReadonlyTableProperty = "SupportsReadonlyTableProperty";
		public const string SupportsResultCacheTableProperty = "SupportsResultCacheTableProperty";
		public const string SupportsTableFlashbackArchive = "SupportsTableFlashbackArchive";
		public const string SupportsReferencePartitions = "SupportsReferencePartitions";
		public const string SupportsRangeIntervalPartitions = "SupportsRangeIntervalPartitions";
		public const string SupportsIndexHashPartitions = "SupportsIndexHashPartitions";
		public const string SupportsSystemPartitions = "SupportsSystemPartitions";
		/// <summary>
		/// DatabaseTimeZone and SessionDefaultTimeZone sit among the flags but are settings keys,
		/// not capabilities.
		/// </summary>
		public const string DatabaseTimeZone = "DatabaseTimeZone";
		public const string SessionDefaultTimeZone = "SessionDefaultTimeZone";
		public const string SupportsIndexVisibility = "SupportsIndexVisibility";
		public const string SupportsCompression = "SupportsCompression";
		public const string SupportsRowDependencies = "SupportsRowDependencies";
		public const string SupportsSupplementalLogging = "SupportsSupplementalLogging";
		public const string SupportsSupplementalIdKeys = "SupportsSupplementalIdKeys";
		public const string SupportsTableCompressFor = "SupportsTableCompressFor";
		public const string SupportsTableCompressOltp = "SupportsTableCompressOltp";
		public const string SupportsLogging = "SupportsLogging";

		public const string SupportsEditioning = "SupportsEditioning";
		public const string SupportsBitmapIndexes = "SupportsBitmapIndexes";
		public const string SupportsCompoundTriggers = "SupportsCompoundTriggers";
		/// <summary>
		/// Unlike the Supports flags around it, this key marks a deprecated feature.
		/// </summary>
		public const string DeprecatedMonitoring = "DeprecatedMonitoring";
		public const string SupportsMViewRewrite = "SupportsMViewRewrite";
		public const string SupportsMViewLogPurge = "SupportsMViewLogPurge";
		public const string SupportsDbLinkAlter = "SupportsDbLinkAlter";
		public const string SupportsRecycleBin = "SupportsRecycleBin";
		public const string SupportsHiddenColumns = "SupportsHiddenColumns";
		public const string SupportsJOIN = "SupportsJOIN";
		public const string SupportsDisconnectSession = "SupportsDisconnectSession";
		public const string SupportsSingleSessionSqlPieces = "SupportsSingleSessionSqlPieces";
		public const string SupportsNonTableTriggers = "SupportsNonTableTriggers";
		public const string SupportsCharLengthSemantics = "SupportsCharLengthSemantics";
		public const string SupportsCharLengthSemanticsInObjectTypeMetadata = "SupportsCharLengthSemanticsInObjectTypeMetadata";

		/// <summary>
		/// Settings key, valued as its member name.
		/// </summary>
		public const string ContainerId = "ContainerId";
		#endregion

		#region constants further 2014-05-02

		/// <summary>
		/// Settings keys for session and database information, each valued as its member name.
		/// </summary>
		public const string NlsComp = "NlsComp";
		public const string NlsSort = "NlsSort";
		public const string DatabaseName = "DatabaseName";
		public const string XmlDb = "XmlDb";
		public const string HasDbaPrivileges = "HasDbaPrivileges";

		public const string ExpressVersion = "ExpressVersion";

		/// <summary>
		/// More feature-flag keys, each valued as its member name.
		/// </summary>
		public const string SupportsSessionRestore = "SupportsSessionRestore";
		public const string SupportsDropKeepIndex = "SupportsDropKeepIndex";
		public const string SupportsSequenceKeepAndSession = "SupportsSequenceKeepAndSession";
		public const string SupportsColumnVisible = "SupportsColumnVisible";
		public const string SupportsColumnIdentity = "SupportsColumnIdentity";
		public const string SupportsColumnDefaultOnNull = "SupportsColumnDefaultOnNull";
		public const string SupportsCascadeTruncate = "SupportsCascadeTruncate";
		public const string SupportsExtendedMaxStringSize = "SupportsExtendedMaxStringSize";
		public const string SupportsToClobConvertation = "SupportsToClobConvertation";
		public const string SupportsColumnRenaming = "SupportsColumnRenaming";
		#endregion

		#region constants further 2014-05-13

		/// <summary>
		/// Upper-case type prefixes. Multi-word kinds use underscores, for example
		/// "MATERIALIZED_VIEW" and "DB_LINK". TablePrefix and ViewPrefix hold the same text as
		/// TriggerTable and TriggerView.
		/// </summary>
		public const string TablePrefix = "TABLE";
		public const string ViewPrefix = "VIEW";
		public const string ProcedurePrefix = "PROCEDURE";
		public const string FunctionPrefix = "FUNCTION";
		public const string TriggerPrefix = "TRIGGER";
		public const string PackagePrefix = "PACKAGE";
		public const string UserTypePrefix = "USER_TYPE";
		public const string SynonymPrefix = "SYNONYM";
		public const string SequencePrefix = "SEQUENCE";
		public const string MaterializedViewPrefix = "MATERIALIZED_VIEW";
		public const string MaterializedViewLogPrefix = "MATERIALIZED_VIEW_LOG";
		public const string XmlSchemaPrefix = "XML_SCHEMA";
		public const string ClusterPrefix = "CLUSTER";
		public const string DbLinkPrefix = "DB_LINK";

		/// <summary>
		/// Versions are encoded as integers, for example 10 is 100000 and 12 is 120000, so versions
		/// are compared numerically. OracleServerVersion11R2 is 112000, which lies between
		/// OracleServerVersion11 and OracleServerVersion12.
		/// </summary>
		public const int OracleServerVersion8i = 81500;
		/// <summary>
		/// Because the numbers only grow, a check such as version &gt;= OracleServerVersion11R2
		/// accepts 120000 but rejects 111000, even though 111000 passes version &gt;=
		/// OracleServerVersion11. OracleServerVersion8i stays below OracleServerVersion9.
		/// </summary>
		public const int OracleServerVersion9 = 90000;
		public const int OracleServerVersion10 = 100000;
		public const int OracleServerVersion11 = 110000;
		public const int OracleServerVersion11R2 = 112000;
		public const int OracleServerVersion12 = 120000;

		/// <summary>
		/// Marker strings in camel case, distinct from the upper-case keyword values.
		/// </summary>
		public const string SystemIndexString = "systemNamedIndex";
		public const string SystemColumnString = "systemNamedColumn";

		#endregion

		#region constants further 2014-05-14

		/// <summary>
		/// OptionPageDdl has the same text as OracleDdlOptions above.
		/// </summary>
		public const string ScriptConnectCommand = "ScriptConnectCommand";
		public const string OptionPageDdl = "OracleDdlOptions";
		public const string OptionPageDbExplorerAdvanced = "OracleDbExplorerAdvanced";
		public const string OptionPageDatabaseProvider = "OracleDatabaseProvider";

		#endregion

		#region constats further 2014-05-15

		/// <summary>
		/// Keys valued as their member names.
		/// </summary>
		public const string Text = "Text";
		public const string DirectMode = "DirectMode";

		#endregion

		#region further constants 2014-05-30
		/// <summary>
		/// Upper-case flag words.
		/// </summary>
		public const string Yes = "YES";
		public const string No = "NO";

		#endregion

		#region further constats 2014-06-06

		/// <summary>
		/// TempTableTemplate is TempTablePrefix followed by a {0} slot. For example
		/// string.Format(TempTableTemplate, "42") gives "devart_tmp_42", which starts with
		/// TempTablePrefix, so a prefix test finds every name built from the template. The two must
		/// change together.
		/// </summary>
		public const string TempTablePrefix = "devart_tmp_";
		public const string TempTableTemplate = "devart_tmp_{0}";
		#endregion

		#region further constants 2014-07-14

		/// <summary>
		/// Wizard and page names for export and import. Each value equals its member name.
		/// </summary>
		public const string UtilityExportWizard = "UtilityExportWizard";
		public const string UtilityImportWizard = "UtilityImportWizard";
		public const string PageModeSelection = "PageModeSelection";
		public const string PageExportTables = "PageExportTables";
		public const string PageExportTablespaces = "PageExportTablespaces";
		public const string PageUsers = "PageUsers";
		public const string PageExportOptions = "PageExportOptions";
		public const string PageUseFile = "PageUseFile";
		public const string PageImportTable = "PageImportTable";
		public const string PageImportTableSelect = "PageImportTableSelect";
		public const string PageImportUsers = "PageImportUsers";
		public const string PageImportFull = "PageImportFull";
		public const string PageImportTablespaces = "PageImportTablespaces";
		public const string PageImportOptions = "PageImportOptions";

		/// <summary>
		/// Lower-case argument words, unlike the mixed-case keys around them.
		/// </summary>
		public const string SchemaImportArgument = "schemaimport";
		public const string SchemaExportArgument = "schemaexport";

		/// <summary>
		/// OCI and direct connections get separate timeout values.
		/// </summary>
		public const int OciConnectionTimeout = 0;
		public const int DirectConnectionTimeout = 15;

		#endregion

		#region further constants 2014-09-18
		/// <summary>
		/// Key valued as its member name.
		/// </summary>
		public const string IgnoreCompilationErrors = "IgnoreCompilationErrors";
		#endregion
	}
}
