/*
 * Declares the Data Generator UI context and a large partial Constants class of shared keys. The
 * keys include string and GUID identifiers for modules, providers and services, connection-string
 * keywords, property keys for feature checks, and page and option names. It also holds numeric
 * codes for SQL Server versions, engine editions and compatibility levels. Every value is a const
 * or is parsed once into a static readonly Guid, so the class holds no changing state.
 */
using System;

namespace Devart.Shell {

	internal static partial class UIContexts {
		public const string DataGenerator = "DataGenerator";
		/// <summary>
		/// The Guid is parsed once when the class is first used; a malformed literal would throw a
		/// TypeInitializationException at that point.
		/// </summary>
		public static readonly Guid DataGeneratorID = new Guid("{48705354-308C-4AF3-A666-49ECCDB2551C}");
	}

	internal static partial class Constants {

		#region Consctants

		/// <summary>
		/// SQL connection provider id string.
		/// </summary>
		public const string SqlProviderIdString = "AA8AFE9C-7D62-4564-B477-C12E62E0F440";

		/// <summary>
		/// SQL project provider module id string.
		/// </summary>
		public const string ModuleIdSqlProviderString = "EE080012-CD49-43C9-8C94-A8FAFAA1525E";

		/// <summary>
		/// SQL Compare module string.
		/// </summary>
		public const string ModuleIdSqlCompareString = "305B01ED-5C46-4d9f-8C2A-D06638C966EF";

		/// <summary>
		/// SQL language service id string.
		/// </summary>
		public const string LanguageServiceIdSqlString = "3E02AA62-F0E5-43bf-AE87-C70419725A15";

		/// <summary>
		/// This value differs from SqlServerDebuggerId further down, so the string and the Guid are
		/// not interchangeable.
		/// </summary>
		public const string SqlServerDebugger = "7713B88A-DB8E-48b3-B3D1-B88E68C3AD7F";
		public const string SqlServerCompleteModule = "57D9A6F4-C4A9-4E16-8089-BD53B118026A";

		/// <summary>
		/// SQL language service module id string
		/// </summary>
		public const string SqlLanguageServiceModule = "54D29E63-FAD2-43FB-9B31-C40D068D9F9B";

		public const string SqlServer = "SQL Server";
		public const string Sql = "Sql";
		/// <summary>
		/// These are standard SQL Server connection-string keywords and must match that syntax
		/// exactly, including the spaces.
		/// </summary>
		public const string DataSource = "Data Source";
		public const string IntegratedSecurity = "Integrated Security";
		public const string UserID = "User ID";
		public const string InitialCatalog = "Initial Catalog";
		public const string Encrypt = "Encrypt";
		public const string CeConnectionSupport = "CeConnectionSupport";
		public const string Databases = "Databases";
		/// <summary>
		/// "dbo" and "guest" are SQL Server's built-in default schema and guest user names.
		/// </summary>
		public const string DefaultSchemaName = "dbo";
		public const string Guest = "guest";
		public const string CurrentLogin = "CurrentLogin";
		public const string CurrentUser = "CurrentUser";
		/// <summary>
		/// Property keys are matched by string value, not by member name, and the two can differ;
		/// SupportsOnOffTriggersForView, for example, holds
		/// "SupportEnablingDisablingTriggersForView".
		/// </summary>
		public const string IsSqlAzure = "IsSqlAzure";
		public const string IsBackup = "IsBackup";
		public const string Is2012AndAbove = "Is2012AndAbove";
		public const string IsSqlCe = "IsSqlCe";
		public const string SupportsSystemView = "SupportsSystemView";
		public const string SupportsObjectSchemaNameFunction = "SqlConstants.SupportsObjectSchemaNameFunction";
		public const string SupportsSpChangeDbOwnerFunction = "SupportsSpChangeDbOwnerFunction";
		public const string SupportsSearchPropertyList = "SupportsSearchPropertyList";
		public const string SupportsSpartialindexDataCompression = "SupportsSpartialindexDataCompression";
		public const string SupportsNotForReplication = "SupportsNotForReplication";
		public const string SupportsRowGuidCol = "SupportsRowGuidCol";
		public const string SupportsFillFactor = "SupportsFillFactor";
		public const string SupportsCheckObjectForExistence = "SupportsCheckObjectForExistence";
		public const string SupportsChangeTracking = "SupportsChangeTracking";
		public const string SupportsSchemaTransfer = "SupportsSchemaTransfer";
		public const string SupportsIncludedIndexColumns = "SupportsIncludedIndexColumns";
		public const string SupportsOnOffTriggersForView = "SupportEnablingDisablingTriggersForView";
		public const string SupportsEnableDisableTriggerStatement = "SupportsEnableDisableTriggerStatement";
		public const string SupportsMaxSpecifier = "SupportsMaxSpecifier";
		public const string SupportExtendedEvents = "SupportExtendedEvents";
		public const string SupportsIndexOnline = "SupportsIndexOnline";
		public const string SupportsSortInTempDb = "SupportsSortInTempDb";
		public const string SupportsMaxDop = "SupportsMaxDop";
		public const string SupportsXmlIndex = "SupportsXmlIndex";
		public const string SupportsDefaultLanguage = "SupportsDefaultLanguage";
		public const string SupportsFileTable = "SupportsFileTable";
		public const string SupportsDirectoryName = "SupportsDirectoryName";
		public const string SupportsContainment = "SupportsContainment";
		public const string SupportsNonTransactedAccess = "SupportsNonTransactedAccess";
		public const string SupportsDefaultFulltextLanguage = "SupportsDefaultFulltextLanguage";
		public const string SupportsNestedTriggers = "SupportsNestedTriggers";
		public const string SupportsTransformNoiseWords = "SupportsTransformNoiseWords";
		public const string SupportsTwoDigitYearCutoff = "SupportsTwoDigitYearCutoff";
		public const string SupportsChangeFilestreamMaxSize = "SupportsChangeFilestreamMaxSize";
		public const string SupportsColumnstoreIndex = "SupportsColumnstoreIndex";
		public const string SupportsClusteredColumnstoreIndex = "SupportsClusteredColumnstoreIndex";
		public const string SupportsIndexManager = "SupportsIndexManager";
		public const string SupportsFileGroup = "SupportsFileGroup";
		public const string SupportsIsDefaultFileGroup = "SupportsIsDefaultFileGroup";
		public const string SupportsFileStreamOption = "SupportsFileStreamOption";
		public const string SupportsBackupDatabase = "SupportsBackupDatabase";
		public const string SupportsCompareClrTypesAsBinary = "SupportsCompareClrTypesAsBinary";
		public const string SupportsUseStatement = "SupportsUseStatement";
		public const string SupportsBindingDependencies = "SupportsBindingDependencies";
		public const string SupportsTablesRowsCount = "SupportsTablesRowsCount";
		public const string SupportsSnapshot = "SupportsSnapshot";

		public const string MSSMSConnectionNamePrefix = "MSSMS_";
		public const string Source = "Source";

		public const string SqlServerSecurity = "SqlServerSecurity";
		public const string SqlDatabaseSecurity = "SqlDatabaseSecurity";
		public const string IsFullTextInstalled = "IsFullTextInstalled";
		public const string IsSqlServer64bit = "IsSqlServer64bit";

		public const string FunctionType = "FunctionType";

		/// <summary>
		/// Version codes rise with each release, so comparing them follows release order. For
		/// example, 2005SP2CTP (9003027) is greater than 2005 (9000000) and less than 2008
		/// (10000000).
		/// </summary>
		public const int SqlServerVersion2000 = 8000000;
		public const int SqlServerVersion2005 = 9000000;
		public const int SqlServerVersion2005SP2CTP = 9003027;
		public const int SqlServerVersion2008 = 10000000;
		public const int SqlServerVersion2008R2 = 10500000;
		public const int SqlServerVersion2012 = 11000000; 
		public const int SqlServerVersion2012CTP3 = 11001440;
		public const int SqlServerVersion2014 = 12000000;

		/// <summary>
		/// Engine codes run from 1 to 6 with no zero member, so a value of 0 matches none of them.
		/// </summary>
		public const int SqlServerEngineDesktop = 1;
		public const int SqlServerEngineStandard = 2;
		public const int SqlServerEngineEnterprise = 3;
		public const int SqlServerEngineExpress = 4;
		public const int SqlServerEngineAzure = 5;
		public const int SqlServerEngineParallelDataWarehouse = 6;

		/// <summary>
		/// Compatibility levels step by 10, from 70 for SQL Server 7 to 120 for 2014.
		/// </summary>
		public const int CompatibilityLevelSqlServer7 = 70;
		public const int CompatibilityLevelSqlServer2000 = 80;
		public const int CompatibilityLevelSqlServer2005 = 90;
		public const int CompatibilityLevelSqlServer2008 = 100;
		public const int CompatibilityLevelSqlServer2012 = 110;
		public const int CompatibilityLevelSqlServer2014 = 120;
		#endregion

		/// <summary>
		/// This Guid repeats the text of ModuleIdSqlProviderString as a separate literal, so
		/// changing one does not update the other.
		/// </summary>
		public static readonly Guid ModuleIdSqlProvider = new Guid("EE080012-CD49-43C9-8C94-A8FAFAA1525E");
		public static readonly Guid DocumentFactoryIdSql = new Guid("{2991ACCE-39DD-4AD4-825A-30FFE1445E16}");
		/// <summary>
		/// Built from SqlProviderIdString, so the string and the Guid always stay in step.
		/// </summary>
		public static readonly Guid SqlProviderId = new Guid(SqlProviderIdString);
		/// <summary>
		/// The Guid constructor accepts the braced form, so this parses to the same value as
		/// LanguageServiceIdSqlString.
		/// </summary>
		public static readonly Guid LanguageServiceIdSql = new Guid("{3E02AA62-F0E5-43bf-AE87-C70419725A15}");
		public static readonly Guid SqlServerDebuggerId = new Guid("{DCD37A10-0BC0-4470-A0E4-E88FF5B7C8B8}");
		public static readonly Guid SecurityManagerId = new Guid("{7F1883C8-BB38-429D-BF8A-14694BDE3794}");

		public const string PropertyHasFulltextReferences = "HasFulltextReferences";

		public const string PageOwnedSchemas = "OwnedSchemas";
		public const string PageUserMapping = "UserMapping";
		public const string PageServerPermissions = "ServerPermissions";
		public const string PageServerRoles = "ServerRoles";

		public const string PageStatistics = "Statistics";

		/// <summary>
		/// These two values carry a "Page" prefix while the other page keys do not, so a page value
		/// cannot be derived from its member name.
		/// </summary>
		public const string PageStorage = "PageStorage";
		public const string PageFilegroups = "PageFilegroups";

		public const string PageSelectConnections = "SelectConnections";
		public const string PageSelectDatabases = "SelectDatabases";
		public const string PageTargetDatabases = "TargetDatabases";
		public const string PageTransferSettings = "TransferSettings";
		public const string PageCopyLogins = "CopyLogins";

		public const string OptionNodeQueryExecution = "QueryExecution";

		public const string ProfilerGeneral = "ProfilerGeneral";
		public const string QueryExecutionGeneral = "QueryExecutionGeneral";
		public const string SqlServerDdlOptions = "SqlServerDdlOptions";

		/// <summary>
		/// The names contain spaces and parentheses, so they must be used verbatim wherever they
		/// are stored or read.
		/// </summary>
		public const string RegValueRecentHosts = "Recent Hosts (SQL Server)";
		public const string RegValueRecentUsers = "Recent Users (SQL Server)";

		public const string ScriptArgument = "script";

		public const string NewSqlServerObjectForm = "NewSqlServerObjectForm";
	}
}
