/*
 * Gathers the literal values the rest of the program refers to by name: setting and property keys,
 * database-object and collection keys, wizard and page names, file extensions, folder paths,
 * clipboard format names, SQL text templates, version numbers and service GUIDs. Nothing here
 * holds state that changes; callers read every member through the class name. The const members
 * are fixed when the code compiles, while the Guid fields, the string fields marked static
 * readonly and the character array are built once, when the type is first initialized. A malformed
 * GUID string in any of those fields would therefore make every later access to the class's static
 * fields and its method fail, not just that one field. Many constants share their text with
 * others, so two differently named constants can address the same stored entry.
 */
using System;

/// <summary>
/// Declared static, so it can never be created or derived from. Declared internal, so only this
/// assembly can read it, and each const value is copied into the calling code when that code
/// compiles.
/// </summary>
internal static class StudioConstants
{
	/// <summary>
	/// The Guid(string) constructor accepts a GUID with or without braces and in any letter case,
	/// and throws FormatException on any other shape. This field parses the same text that
	/// AddinGuidEditor holds as a plain string, so the two express one identifier in two forms;
	/// editing one does not update the other.
	/// </summary>
	public static readonly Guid DataEditorServiceGuid = new Guid("EE080012-CD49-43C9-8C94-A8FAFAA1525E");
	/// <summary>
	/// Held as a string constant, while AddinGuidPrimaryRef parses the identical text into a Guid.
	/// The string form can appear wherever a constant expression is needed, such as an attribute
	/// argument; the Guid form cannot, because static readonly values are not constant expressions.
	/// </summary>
	public const string AddinGuidPrimary = "AA8AFE9C-7D62-4564-B477-C12E62E0F440";
	public const string AddinGuidEditor = "EE080012-CD49-43C9-8C94-A8FAFAA1525E";
	/// <summary>
	/// The braced form is accepted by the Guid constructor just as the bare form is, so the braces
	/// make no difference to the resulting value.
	/// </summary>
	public static readonly Guid ProjectServiceGuid = new Guid("{2991ACCE-39DD-4AD4-825A-30FFE1445E16}");
	public static readonly Guid ProjectSettingsGuid = new Guid("{EDBF3794-EB06-4A96-BBED-0C5E40D51D38}");
	/// <summary>
	/// These string GUIDs mix upper- and lower-case hex digits. As strings they only match the
	/// exact same text, whereas Guid.ToString() yields lower-case digits without braces, so
	/// comparing such output with these constants only succeeds with a case-insensitive comparison
	/// or after parsing both sides into Guid values.
	/// </summary>
	public const string AddinGuidExplorer = "305B01ED-5C46-4d9f-8C2A-D06638C966EF";
	public const string AddinGuidDataEditor = "3E02AA62-F0E5-43bf-AE87-C70419725A15";
	public const string AddinGuidSessionManager = "7713B88A-DB8E-48b3-B3D1-B88E68C3AD7F";
	public const string AddinGuidSecurityManager = "57D9A6F4-C4A9-4E16-8089-BD53B118026A";
	public const string AddinGuidSchemaExport = "54D29E63-FAD2-43FB-9B31-C40D068D9F9B";
	public static readonly Guid AddinGuidPrimaryRef = new Guid("AA8AFE9C-7D62-4564-B477-C12E62E0F440");
	/// <summary>
	/// Holds the same identifier as the AddinGuidDataEditor string, even though this text has
	/// braces and different letter case, because Guid parsing ignores both. After parsing, the two
	/// compare equal with Guid equality.
	/// </summary>
	public static readonly Guid AddinGuidSecondaryRef = new Guid("{3E02AA62-F0E5-43bf-AE87-C70419725A15}");
	public static readonly Guid SolutionServiceGuid = new Guid("{DCD37A10-0BC0-4470-A0E4-E88FF5B7C8B8}");
	public static readonly Guid EditorServiceGuid = new Guid("DAD0F0E2-4C5E-416e-94E4-BC5FD3EFB662");
	/// <summary>
	/// The provider name contains a space, while ProviderKeySql is a short single word; these are
	/// two separate texts, and one cannot be looked up with the other.
	/// </summary>
	public const string ProviderNameSqlServer = "SQL Server";
	public const string ProviderKeySql = "Sql";
	public const string BackupConnectionSupport = "BackupConnectionSupport";
	public const string CeConnectionSupport = "CeConnectionSupport";
	public const string DatabasesNodeName = "Databases";
	public const string DefaultSchemaKey = "DefaultSchema";
	/// <summary>
	/// DefaultSchemaKey is the lookup name and DefaultSchemaName is the value "dbo", the schema SQL
	/// Server uses by default. The two are separate strings and should not be swapped when reading
	/// or writing the setting.
	/// </summary>
	public const string DefaultSchemaName = "dbo";
	public const string CurrentLoginKey = "CurrentLogin";
	public const string CurrentUserKey = "CurrentUser";
	public const string IsSqlAzureKey = "IsSqlAzure";
	public const string Is2012AndAboveKey = "Is2012AndAbove";
	public const string IsSqlCeKey = "IsSqlCe";
	public const string SupportsSystemViewKey = "SupportsSystemView";
	/// <summary>
	/// Unlike the neighbouring feature keys, this value carries a "SqlConstants." prefix before the
	/// feature name. Any lookup must use this exact text; writing the bare feature name would
	/// address a different entry.
	/// </summary>
	public const string SupportsObjectSchemaNameFunctionKey = "SqlConstants.SupportsObjectSchemaNameFunction";
	public const string SupportsSpChangeDbOwnerFunctionKey = "SupportsSpChangeDbOwnerFunction";
	public const string SupportsSearchPropertyListKey = "SupportsSearchPropertyList";
	/// <summary>
	/// The stored text differs in letter case from the constant's own name (a lower-case "index").
	/// The text, not the identifier, is what is stored and matched, so it has to be used exactly as
	/// written here.
	/// </summary>
	public const string SupportsSpartialIndexDataCompressionKey = "SupportsSpartialindexDataCompression";
	public const string SupportsNotForReplicationKey = "SupportsNotForReplication";
	public const string SupportsRowGuidColKey = "SupportsRowGuidCol";
	public const string SupportsFillFactorKey = "SupportsFillFactor";
	public const string SupportsDefaultLanguageKey = "SupportsDefaultLanguage";
	public const string SupportsFileTableKey = "SupportsFileTable";
	public const string SupportsDirectoryNameKey = "SupportsDirectoryName";
	public const string SupportsContainmentKey = "SupportsContainment";
	public const string SupportsNonTransactedAccessKey = "SupportsNonTransactedAccess";
	public const string SupportsDefaultFulltextLanguageKey = "SupportsDefaultFulltextLanguage";
	public const string SupportsNestedTriggersKey = "SupportsNestedTriggers";
	public const string SupportsTransformNoiseWordsKey = "SupportsTransformNoiseWords";
	public const string SupportsTwoDigitYearCutoffKey = "SupportsTwoDigitYearCutoff";
	public const string SupportsFileGroupKey = "SupportsFileGroup";
	public const string SupportsIsDefaultFileGroupKey = "SupportsIsDefaultFileGroup";
	public const string SupportsFileStreamOptionKey = "SupportsFileStreamOption";
	public const string SupportsBackupDatabaseKey = "SupportsBackupDatabase";
	public const string SupportsCompareClrTypesAsBinaryKey = "SupportsCompareClrTypesAsBinary";
	public const string SupportsUseStatementKey = "SupportsUseStatement";
	public const string SupportsBindingDependenciesKey = "SupportsBindingDependencies";
	public const string SupportsTablesRowsCountKey = "SupportsTablesRowsCount";
	public const string SupportsSnapshotKey = "SupportsSnapshot";
	/// <summary>
	/// The value ends with an underscore, so it can be placed directly before another word to form
	/// a single name: "MSSMS_" + "Options" gives "MSSMS_Options", with no separator to add.
	/// </summary>
	public const string MssmsPrefix = "MSSMS_";
	public const string SourceKey = "Source";
	public const string SqlServerSecurityKey = "SqlServerSecurity";
	public const string SqlDatabaseSecurityKey = "SqlDatabaseSecurity";
	public const string IsFullTextInstalledKey = "IsFullTextInstalled";
	/// <summary>
	/// The six server version numbers rise with each named release: 8000000, 9000000, 9003027,
	/// 10000000, 10500000, 11000000. Each is far below int.MaxValue, so ordinary integer comparison
	/// keeps this order.
	/// </summary>
	public const int SqlServerVersion2000 = 8000000;
	public const int SqlServerVersion2005 = 9000000;
	public const int SqlServerVersion2005Sp3 = 9003027;
	public const int SqlServerVersion2008 = 10000000;
	public const int SqlServerVersion2008R2 = 10500000;
	public const int SqlServerVersion2012 = 11000000;
	/// <summary>
	/// Each Mode constant holds the number in its name, from 1 to 6. They are separate constants
	/// from OneValue and SixValue, so changing one of these leaves those untouched.
	/// </summary>
	public const int ModeOne = 1;
	public const int ModeTwo = 2;
	public const int ModeThree = 3;
	public const int ModeFour = 4;
	public const int ModeFive = 5;
	public const int ModeSix = 6;
	/// <summary>
	/// The major version values go up in steps of ten, from 70 to 110, and stay in that order when
	/// compared as integers.
	/// </summary>
	public const int MajorVersion70 = 70;
	public const int MajorVersion80 = 80;
	public const int MajorVersion90 = 90;
	public const int MajorVersion100 = 100;
	public const int MajorVersion110 = 110;
	public const string HasFulltextReferencesKey = "HasFulltextReferences";
	public const string OwnedSchemasKey = "OwnedSchemas";
	public const string UserMappingKey = "UserMapping";
	public const string ServerPermissionsKey = "ServerPermissions";
	public const string ServerRolesKey = "ServerRoles";
	public const string PageStorageKey = "PageStorage";
	public const string FindObjectKey = "FindObject";
	public const string WpfBasedStudioUiKey = "WpfBasedStudioUI";
	public const string EditionExpress = "Express";
	public const string EditionStandard = "Standard";
	public const string EditionProfessional = "Professional";
	public const string LanguageRussian = "Russian";
	public const string DataKey = "Data";
	public const string SqlLogKey = "SqlLog";
	public const string DbmsOutputKey = "DBMS_OUTPUT";
	public const string GlobalKey = "Global";
	public const string GeneralKey = "General";
	/// <summary>
	/// This key contains a forward slash, one of the nine characters listed in
	/// InvalidFileNameChars, so the text cannot be used unchanged as a file name under that list.
	/// </summary>
	public const string TablesViewsKey = "Tables/Views";
	/// <summary>
	/// "Tables" is also the text of TablesCollectionKey further down; either constant reaches the
	/// same entry, and changing one leaves the other as it is.
	/// </summary>
	public const string TablesKey = "Tables";
	public const string PartitioningKey = "Partitioning";
	public const string UsersKey = "Users";
	public const string DataBackupKey = "DataBackup";
	public const string StructureKey = "Structure";
	public const string CategoryAffectingKey = "CategoryAffecting";
	/// <summary>
	/// Every file extension constant starts with a dot, so it can be appended directly to a base
	/// name: "Script" + ".sql" gives "Script.sql". Path.GetExtension also returns the leading dot,
	/// so its result can be compared with these values without adjustment.
	/// </summary>
	public const string SqlFileExtension = ".sql";
	public const string DesignFileExtension = ".design";
	public const string QueryFileExtension = ".qry";
	public const string DataCompareFileExtension = ".dcomp";
	public const string SchemaCompareFileExtension = ".scomp";
	public const string SnapshotFileExtension = ".snap";
	public const string DatabaseDiagramFileExtension = ".dbd";
	public const string ReportDatabaseFileExtension = ".rdb";
	public const string BackupFileExtension = ".bak";
	public const string ZipFileExtension = ".zip";
	public const string MetadataFileExtension = ".mdet";
	public const string SnippetFileExtension = ".snippet";
	/// <summary>
	/// In a .NET custom date format the single quotes make the space a literal. The result is four
	/// digits of year, two of month and two of day, then a space, then the hour on the 24-hour
	/// clock and the minutes, for example "yyyyMMdd HHmm" gives eight digits, a space and four
	/// digits. No colon appears, and a colon is listed in InvalidFileNameChars.
	/// </summary>
	public const string BackupFileNameDateFormat = "yyyyMMdd' 'HHmm";
	public const string TemplatesFolderName = "Templates";
	public const string SqlFolderName = "SQL";
	/// <summary>
	/// Clipboard format names are matched by their text, so the copying side and the pasting side
	/// must use the same string. These constants give both sides one shared spelling, including the
	/// underscores.
	/// </summary>
	public const string ClipboardMetaDataObjectFormat = "CF_META_DATA_OBJECT";
	public const string ClipboardMetaDataTableFormat = "CF_META_DATA_TABLE";
	public const string ClipboardMetaDataConnectionFormat = "CF_META_DATA_CONNECTION";
	/// <summary>
	/// The text stands exactly as written, with the underscore after "OBJECTI"; it cannot be
	/// rebuilt from the constant's name, because any other spelling would register a different
	/// clipboard format.
	/// </summary>
	public const string ClipboardObjectItemFormat = "CF_OBJECTI_TEM";
	public const string ClipboardProjectItemFormat = "CF_PROJECT_ITEM";
	public const string ClipboardExtendedQueryFormat = "CF_EXTENDED_QUERY";
	public const string FakeNodeKey = "FakeNode";
	public const string SecurityObjectKey = "SecurityObject";
	public const string SchemaTypeKey = "SchemaType";
	public const string GroupByObjectsSupportedKey = "GroupByObjectsSupported";
	public const string CanShowCurrentSchemaKey = "CanShowCurrentSchema";
	public const string CanShowAllSchemasKey = "CanShowAllSchemas";
	public const string OpenObjectEditorKey = "OpenObjectEditor";
	public const string RetrieveDataKey = "RetrieveData";
	public const string ExecuteKey = "Execute";
	public const string PackageDeclarationKey = "PackageDeclaration";
	public const string PackageBodyKey = "PackageBody";
	public const string ConnectionsKey = "Connections";
	public const string OutputKey = "Output";
	public const string DbExportFolderKey = "DbExportFolder";
	public const string DbImportFolderKey = "DbImportFolder";
	public const string DisplayNameKey = "DisplayName";
	public const string DocumentsKey = "Documents";
	public const string ErrorNotifyKey = "ErrorNotify";
	/// <summary>
	/// "Error List" is also the value of ErrorListOptionsName, so both names address the same text.
	/// </summary>
	public const string ErrorListWindowName = "Error List";
	public const string HeightKey = "Height";
	public const string HelpFileKey = "HelpFile";
	public const string HelpPopupKey = "HelpPopup";
	public const string InitialDirectoryKey = "InitialDirectory";
	public const string ActiveConnectionKey = "ActiveConnection";
	/// <summary>
	/// Several of these keys contain spaces ("Last Host", "Recent Hosts"), unlike most keys in this
	/// class, and the spaces are part of the text that must match.
	/// </summary>
	public const string LastHostKey = "Last Host";
	public const string LeftKey = "Left";
	public const string MainFormKey = "MainForm";
	public const string RecentHostsKey = "Recent Hosts";
	public const string RecentEventNamesKey = "Recent Event Names";
	public const string RecentEventMessagesKey = "Recent Event Messages";
	public const string NameKey = "Name";
	public const string OptionsKey = "Options";
	public const string PopupHeightKey = "PopupHeight";
	public const string SavePasswordKey = "SavePassword";
	public const string SecurityObjectsWidthKey = "SecurityObjectsWidth";
	public const string TopKey = "Top";
	public const string WidthKey = "Width";
	public const string FindObjectWindowName = "Find Object";
	public const string FileFilterKey = "FileFilter";
	public const string FindWhatKey = "Find What";
	public const string ReplaceWithKey = "Replace With";
	public const string ObjectNameKey = "ObjectName";
	public const string ObjectFindWhatKey = "ObjectFindWhat";
	public const string MatchCaseKey = "MatchCase";
	public const string MatchWholeWordKey = "MatchWholeWord";
	public const string UseWildCardsKey = "UseWildCards";
	public const string OutputAsTextKey = "OutputAsText";
	public const string GroupObjectsKey = "GroupObjects";
	public const string ShowAllObjectsKey = "ShowAllObjects";
	public const string SmallIconsKey = "SmallIcons";
	public const string StateKey = "State";
	public const string PrintManagerKey = "PrintManager";
	/// <summary>
	/// "Project Folder" here has a space, while ProjectFolderKey2 holds "ProjectFolder" with none.
	/// Despite their similar names, the two constants address different entries.
	/// </summary>
	public const string FileNameKey = "File Name";
	public const string ProjectKey = "Project";
	public const string ProjectFolderKey = "Project Folder";
	public const string DiskFolderKey = "Disk Folder";
	public const string ServicesKey = "Services";
	public const string ModulesKey = "Modules";
	public const string DatabaseProvidersKey = "DatabaseProviders";
	public const string SelectedGroupKey = "SelectedGroup";
	public const string DirectoryNamedSetsKey = "DirectoryNamedSets";
	public const string UserSettingsKey = "UserSettings";
	public const string SecurityInfoKey = "SecurityInfo";
	public const string SnapshotsKey = "Snapshots";
	public const string SnapshotInfoKey = "SnapshotInfo";
	public const string PlanTableNameKey = "PlanTableName";
	/// <summary>
	/// GeneralKey, GeneralSettingsKey, GeneralOptionsKey and GeneralKey2 all hold "General", so any
	/// of them reaches the same entry. Each can still be changed on its own.
	/// </summary>
	public const string GeneralSettingsKey = "General";
	public const string MinimalKey = "Minimal";
	public const string ColumnsKey = "Columns";
	public const string ConstraintsKey = "Constraints";
	public const string IndexesKey = "Indexes";
	public const string TriggersKey = "Triggers";
	public const string PageTriggerOptionsKey = "PageTriggerOptions";
	public const string PageTriggerAdvancedKey = "PageTriggerAdvanced";
	public const string ObjectPrivilegesKey = "ObjectPrivileges";
	public const string PartitionClauseKey = "PartitionClause";
	public const string SystemPrivilegesKey = "SystemPrivileges";
	public const string RolesKey = "Roles";
	public const string PageOptionsKey = "PageOptions";
	public const string BuildOrderKey = "BuildOrder";
	public const string ProviderKey = "Provider";
	public const string IsRunningProcedureKey = "IsRunningProcedure";
	public const string TargetDatabaseNameKey = "TargetDatabaseName";
	public const string ProjectSchemaComparisonKey = "ProjectSchemaComparison";
	/// <summary>
	/// Both deployment script names end in the same ".sql" text that SqlFileExtension holds, so an
	/// extension check using that constant also matches these files.
	/// </summary>
	public const string PreDeploymentScriptName = "PreDeployment.sql";
	public const string PostDeploymentScriptName = "PostDeployment.sql";
	public const string ReferencesKey = "References";
	public const string DataTypeFormatKey = "DataTypeFormat";
	public const string SummaryObjectKey = "SummaryObject";
	public const string OnProgressOutputDbObjectKey = "OnProgressOutputDbObject";
	public const string OnProgressOutputDataKey = "OnProgressOutputData";
	/// <summary>
	/// The two words are separated by a semicolon, so Split(';') on this text yields the array {
	/// "true", "false" }, with "true" first.
	/// </summary>
	public const string BooleanValuesList = "true;false";
	public const string CanRefreshDataKey = "CanRefreshData";
	public const string PoolingKey = "Pooling";
	/// <summary>
	/// Password and Pwd are separate texts, so a value stored under one key is not found when
	/// looking up the other.
	/// </summary>
	public const string PasswordKey = "Password";
	public const string ApplicationNameKey = "Application Name";
	public const string PwdKey = "Pwd";
	public const string ConnectModeKey = "Connect Mode";
	public const string ConnectionTimeoutKey = "Connection Timeout";
	public const string CharacterSetKey = "Character Set";
	public const string UnicodeKey = "Unicode";
	public const string EncodingKey = "Encoding";
	public const string ConnectionLockingModeKey = "ConnectionLockingMode";
	public const string EnListKey = "EnList";
	public const string TransactionScopeLocalKey = "Transaction Scope Local";
	public const string ClientVersionKey = "ClientVersion";
	public const string DeleteOperationName = "Delete";
	public const string InsertOperationName = "Insert";
	public const string SelectOperationName = "Select";
	public const string UpdateOperationName = "Update";
	/// <summary>
	/// The two braced package GUIDs differ only in their last two characters, AA and BB, so a
	/// mistake in those two places swaps one for the other.
	/// </summary>
	public const string FirstPackageGuidBraced = "{5A187EF9-D2FB-4B56-863A-C23A24D086AA}";
	public const string SecondPackageGuidBraced = "{5A187EF9-D2FB-4B56-863A-C23A24D086BB}";
	public const string SytaTorFusionName = "sytaTor Fusion";
	public const int DefaultTimeoutMs = 10000;
	public const string SearchModeKey = "SearchMode";
	public const string LastSearchedObjectKey = "LastSearchedObject";
	public const string LastSearchedDataKey = "LastSearchedData";
	public const string ProfilerKey = "Profiler";
	public const string CompareKey = "Compare";
	public const string TreeKey = "Tree";
	public const string TextResultKey = "TextResult";
	/// <summary>
	/// FifteenValue and ZeroValue hold the numbers in their names. Being const, they are copied
	/// into each caller when it compiles.
	/// </summary>
	public const int FifteenValue = 15;
	public const int ZeroValue = 0;
	public const string ToolWindowGuidBraced = "{33AF1542-2A3D-4687-BD6E-3BD5DAE9066D}";
	/// <summary>
	/// In C#, "\\" in a normal string literal is one backslash, so each of these folder names ends
	/// with a single backslash and can be joined directly to the next name: "Event Monitor\\" +
	/// "Options" gives Event Monitor\Options.
	/// </summary>
	public const string EventMonitorFolderName = "Event Monitor\\";
	public const string SessionManagerFolderName = "Session Manager\\";
	public const string SecurityManagerFolderName = "Security Manager\\";
	public const string SchemaExportWizardFolderName = "Schema Export Wizard\\";
	/// <summary>
	/// Unlike the folder names just above, these two have no trailing backslash, so joining them to
	/// a further name needs a separator added.
	/// </summary>
	public const string RecentHostsFolderName = "Recent Hosts";
	public const string RecentSnapshotsFolderName = "Recent Snapshots";
	public const string CustomTemplatesKey = "CustomTemplates";
	/// <summary>
	/// The escaped backslash gives the two-segment path Profiler\General, with the same layout as
	/// TextEditorGeneralPath and DataEditorGeneralPath further down.
	/// </summary>
	public const string ProfilerGeneralPath = "Profiler\\General";
	public const string AdoNetProviderSupportKey = "AdoNetProviderSupport";
	public const string ComponentBuilderName = "ComponentBuilder";
	public const string ConnectionStringKey = "ConnectionString";
	public const string DataConnectionEditorName = "DataConnectionEditor";
	public const string DataConnectionPromptDialogName = "DataConnectionPromptDialog";
	public const string FilterFormName = "FilterForm";
	public const string DataObjectsViewControlName = "DataObjectsViewControl";
	public const string CustomQueryEditControlName = "CustomQueryEditControl";
	public const string ColumnComparisonObjectName = "ColumnComparisonObject";
	public const string DmlGeneratorName = "DmlGenerator";
	public const string ScriptBuilderName = "ScriptBuilder";
	public const string SqliteScriptBuilderName = "SQLiteScriptBuilder";
	public const string DmlParametersName = "DmlParameters";
	public const string DmlGeneratorHelperName = "DmlGeneratorHelper";
	public const string DataConnectionSupportKey = "DataConnectionSupport";
	public const string ServerInformationKey = "ServerInformation";
	public const string SnapshotServerInformationKey = "SnapshotServerInformation";
	public const string ServerKey = "Server";
	public const string ServerNameKey = "ServerName";
	public const string ObjectComparerName = "ObjectComparer";
	public const string SynchronizationHelperName = "SynchronizationHelper";
	public const string DbObjectPrivilegesHierarchyName = "DbObjectPrivilegesHierarchy";
	public const string DbToolsServiceName = "DbToolsService";
	public const string DependencySorterName = "DependencySorter";
	public const string DirectSupportKey = "DirectSupport";
	public const string FactoryName = "Factory";
	public const string LanguageServiceName = "LanguageService";
	public const string ObjectEditorFactoryName = "ObjectEditorFactory";
	public const string ObjectFindProviderName = "ObjectFindProvider";
	public const string CommandParametersEditorName = "CommandParametersEditor";
	public const string ParametersEditorName = "ParametersEditor";
	public const string ProductInfoName = "ProductInfo";
	public const string SchemaObjectNameConverterName = "SchemaObjectNameConverter";
	public const string ConnectionsGridControlName = "ConnectionsGridControl";
	public const string DbObjectRefactorName = "DbObjectRefactor";
	public const string DataComparisonDescriberName = "DataComparisonDescriber";
	public const string ComparisonName = "Comparison";
	public const string SchemaSynchronizationHelperName = "SchemaSynchronizationHelper";
	public const string SecurityManagerName = "SecurityManager";
	public const string SessionManagerName = "SessionManager";
	public const string DmlObjectHelperName = "DmlObjectHelper";
	public const string TableDestinationControlName = "TableDestinationControl";
	public const string TableDestinationControlBaseName = "TableDestinationControlBase";
	public const string SqlExecutorName = "SqlExecutor";
	public const string WizardFactoryName = "WizardFactory";
	public const string PartitionControlName = "PartitionControl";
	public const string ProcedureExecutorName = "ProcedureExecutor";
	public const string ScriptSeparatorName = "ScriptSeparator";
	public const string SqlScriptGeneratorName = "SqlScriptGenerator";
	public const string MaxAliasLengthKey = "MaxAliasLength";
	public const string ProviderTypesMapKey = "ProviderTypesMap";
	public const string RestoreKey = "Restore";
	public const string BackupKey = "Backup";
	public const string ProfilerFolderKey = "Profiler";
	public const string ProfilerControlName = "ProfilerControl";
	public const string SqlProfilerHistorySerializerName = "SqlProfilerHistorySerializer";
	public const string ServerScopeProviderName = "ServerScopeProvider";
	public const string ScriptScopeProviderName = "ScriptScopeProvider";
	public const string ProjectScopeProviderName = "ProjectScopeProvider";
	public const string BuiltInScopeProviderName = "BuiltInScopeProvider";
	public const string UseSchemaInLocalizationKey = "UseSchemaInLocalization";
	public const string DatabaseObjectBuilderName = "DatabaseObjectBuilder";
	public const string ReadonlyResultKey = "ReadonlyResult";
	public const string ExternalConnectionKey = "ExternalConnection";
	public const string IgnoreAllErrorsKey = "IgnoreAllErrors";
	public const string PropertyStopOnErrorKey = "PropertyStopOnError";
	public const string PutSqlToOutputKey = "PutSqlToOutput";
	public const string ShowErrorMessagesKey = "ShowErrorMessages";
	public const string OutputLevelKey = "OutputLevel";
	public const string ForciblyShowParametersKey = "ForciblyShowParameters";
	public const string PropertyProgressTextKey = "PropertyProgressText";
	public const string DoNotBreakDownQueryKey = "DoNotBreakDownQuery";
	public const string ExecuteNonQueryKey = "ExecuteNonQuery";
	public const string ReturnActualErrorKey = "ReturnActualError";
	public const string EditorKey = "Editor";
	/// <summary>
	/// This key is the only lower-case one in its group; the exact letter case is part of the text.
	/// </summary>
	public const string SizeKey = "size";
	public const string HAlignmentKey = "HAlignment";
	public const string CanServerSortKey = "CanServerSort";
	public const string CanClientSortKey = "CanClientSort";
	public const string CanClientFilterKey = "CanClientFilter";
	public const string TrackAffectedRecordsKey = "TrackAffectedRecords";
	public const string RecordsAffectedKey = "RecordsAffected";
	public const string ScriptCommentGeneralKey = "ScriptCommentGeneral";
	public const string ScriptCommentCreateObjectKey = "ScriptCommentCreateObject";
	public const string ScriptCommentDroppingKey = "ScriptCommentDropping";
	public const string SourceDataConnectionSupportKey = "SourceDataConnectionSupport";
	public const string TargetDataConnectionSupportKey = "TargetDataConnectionSupport";
	public const string SourceSchemaKey = "SourceSchema";
	public const string TargetSchemaKey = "TargetSchema";
	public const string SourceSecurityKey = "SourceSecurity";
	public const string TargetSecurityKey = "TargetSecurity";
	public const string SqlEditorName = "SqlEditor";
	public const string ProjectBuildPropertyPageName = "ProjectBuildPropertyPage";
	public const string ProjectDatabasePropertyPageName = "ProjectDatabasePropertyPage";
	public const string ProjectBuildOrderPropertyPageName = "ProjectBuildOrderPropertyPage";
	public const string ProjectFileKey = "ProjectFile";
	/// <summary>
	/// Holds "ProjectFolder" with no space, unlike ProjectFolderKey's "Project Folder", so the two
	/// are not interchangeable.
	/// </summary>
	public const string ProjectFolderKey2 = "ProjectFolder";
	public const string ConnectionItemKey = "ConnectionItem";
	public const string ServerVersionKey = "ServerVersion";
	public const string ServerEngineNumberKey = "ServerEngineNumber";
	public const string FullNameKey = "FullName";
	public const string DelimiterKey = "Delimiter";
	public const string UseStatementKey = "UseStatement";
	public const string AutocommitKey = "Autocommit";
	public const string SupportsBooleanTypesKey = "SupportsBooleanTypes";
	public const string SchemaSnapshotFormName = "SchemaSnapshotForm";
	public const string BackupControlName = "BackupControl";
	public const string VcManagerFormName = "VCManagerForm";
	public const string VcAliasesFormName = "VCAliasesForm";
	public const string ConnectionSupportKey = "ConnectionSupport";
	public const string WizardPropertyDatabaseKey = "WizardPropertyDatabase";
	public const string InitialObjectKey = "InitialObject";
	public const string SelectedObjectsKey = "SelectedObjects";
	public const string AllowShowAllKey = "AllowShowAll";
	public const string ModifiedKey = "Modified";
	public const string OptionGroupNameKey = "OptionGroupName";
	public const string StructureHierarchyKey = "StructureHierarchy";
	public const string ShowSecurityKey = "ShowSecurity";
	/// <summary>
	/// Holds "SchemaType", the same text as SchemaTypeKey, so both constants reach one entry.
	/// </summary>
	public const string SchemaTypeSettingKey = "SchemaType";
	public const string CaptionKey = "Caption";
	public const string OptionGroupKey = "OptionGroup";
	public const string DefaultDirectoryKey = "DefaultDirectory";
	public const string WizardPropertyShowAllTextKey = "WizardPropertyShowAllText";
	public const string DataOnlyKey = "DataOnly";
	public const string TableDataKey = "TableData";
	public const string QuickExportKey = "QuickExport";
	public const string WizardPropertyAllowAppendTimestampKey = "WizardPropertyAllowAppendTimestamp";
	public const string WizardPropertyOptionWarningsKey = "WizardPropertyOptionWarnings";
	public const string ProjectPathKey = "ProjectPath";
	public const string SourceIsFilesKey = "SourceIsFiles";
	public const string IncludeSubFoldersKey = "IncludeSubFolders";
	public const string SelectedItemsKey = "SelectedItems";
	public const string FileMaskKey = "FileMask";
	/// <summary>
	/// The stored text has a lower-case "f" in "files", unlike the constant's name, and must be
	/// used as written.
	/// </summary>
	public const string KeepModifiedFilesOpenKey = "KeepModifiedfilesOpen";
	public const string DdlGeneratorName = "DdlGenerator";
	public const string OperationRestoreName = "OperationRestore";
	public const string OperationDataBackupName = "OperationDataBackup";
	public const string OperationDataBackupReadDataName = "OperationDataBackupReadData";
	public const string OperationDdlGenerateName = "OperationDdlGenerate";
	public const string DdlWizardName = "DdlWizard";
	public const string SqlFormattingWizardName = "SqlFormattingWizard";
	public const string SchemaExportWizardName = "SchemaExportWizard";
	public const string SchemaImportWizardName = "SchemaImportWizard";
	public const string DataComparisonWizardName = "DataComparisonWizard";
	public const string SchemaComparisonWizardName = "SchemaComparisonWizard";
	public const string DataSynchronizationWizardName = "DataSynchronizationWizard";
	public const string SchemaSynchronizationWizardName = "SchemaSynchronizationWizard";
	public const string ComparisonReportWizardName = "ComparisonReportWizard";
	public const string ProjectWizardName = "ProjectWizard";
	public const string ExecuteScriptWizardName = "ExecuteScriptWizard";
	public const string DebugWizardName = "DebugWizard";
	public const string PageObjectSelectName = "PageObjectSelect";
	public const string PageDdlOptionsName = "PageDdlOptions";
	public const string PageProgressName = "PageProgress";
	public const string PageFinishName = "PageFinish";
	public const string PageErrorsOptionsName = "PageErrorsOptions";
	public const string PageDataComparisonConnectionsName = "PageDataComparisonConnections";
	public const string PageDataComparisonMappingName = "PageDataComparisonMapping";
	public const string PageDataComparisonOptionsName = "PageDataComparisonOptions";
	public const string SelectedObjectKey = "SelectedObject";
	public const string PageComparisonReportFormatName = "PageComparisonReportFormat";
	public const string PageComparisonReportOptionsName = "PageComparisonReportOptions";
	public const string PageSchemaComparisonSourceTargetName = "PageSchemaComparisonSourceTarget";
	public const string PageSchemaComparisonOptionsName = "PageSchemaComparisonOptions";
	public const string PageSchemaComparisonMappingName = "PageSchemaComparisonMapping";
	public const string PageSchemaComparisonObjectsFilterName = "PageSchemaComparisonObjectsFilter";
	public const string PageSchemaSynchronizationOptionsName = "PageSchemaSynchronizationOptions";
	public const string PageDataSynchronizationOptionsName = "PageDataSynchronizationOptions";
	public const string PageDatabaseSynchronizationOutputName = "PageDatabaseSynchronizationOutput";
	public const string PageDatabaseSynchronizationSummaryName = "PageDatabaseSynchronizationSummary";
	public const string PageDatabaseSynchronizationOptionsName = "PageDatabaseSynchronizationOptions";
	public const string PageSchemaSynchronizationDependenciesName = "PageSchemaSynchronizationDependencies";
	public const string PageSchemaSynchronizationIssuesName = "PageSchemaSynchronizationIssues";
	public const string PageProjectNameName = "PageProjectName";
	public const string PageProjectImportName = "PageProjectImport";
	public const string PageProjectOptionsName = "PageProjectOptions";
	public const string PageSchemaConnectionName = "PageSchemaConnection";
	public const string PageSchemaModeName = "PageSchemaMode";
	public const string PageSchemaDataName = "PageSchemaData";
	public const string PageChooseSourceName = "PageChooseSource";
	public const string PageChooseItemsDirectoryName = "PageChooseItemsDirectory";
	public const string PageChooseItemsFileName = "PageChooseItemsFile";
	public const string PageExecuteScriptFileName = "PageExecuteScriptFile";
	public const string DestinationControlKey = "DestinationControl";
	public const string PageObjectDebugName = "PageObjectDebug";
	/// <summary>
	/// The four command names are all lower case. ExecuteKey, BackupKey and RestoreKey hold
	/// capitalized words, so in a case-sensitive comparison "execute" does not equal "Execute".
	/// </summary>
	public const string ExecuteCommandName = "execute";
	public const string DataExportCommandName = "dataexport";
	public const string BackupCommandName = "backup";
	public const string RestoreCommandName = "restore";
	public const int OperationCodeValue = 1125;
	/// <summary>
	/// DefaultKey is "default" in lower case, while DefaultObjectKey below is "Default"; a
	/// case-sensitive lookup treats them as two different keys.
	/// </summary>
	public const string DefaultKey = "default";
	/// <summary>
	/// These templates are meant for string.Format: string.Format(SelectAllFromTemplate, "Orders")
	/// gives "SELECT * FROM Orders", and string.Format(SelectColumnsFromTemplate, "Id, Name",
	/// "Orders") gives "SELECT Id, Name FROM Orders". Each argument is inserted exactly as given,
	/// so any quoting the name needs has to be applied before the call.
	/// </summary>
	public const string SelectAllFromTemplate = "SELECT * FROM {0}";
	public const string SelectColumnsFromTemplate = "SELECT {0} FROM {1}";
	public const string FolderKey = "Folder";
	public const string ConstraintKey = "Constraint";
	public const string KeyKey = "Key";
	public const string CheckConstraintKey = "CheckConstraint";
	public const string ColumnKey = "Column";
	public const string TableOptionsKey = "TableOptions";
	public const string DatabaseKey = "Database";
	public const string DefaultConstraintKey = "DefaultConstraint";
	public const string ForeignKeyKey = "ForeignKey";
	public const string FunctionKey = "Function";
	public const string IndexKey = "Index";
	public const string ParameterKey = "Parameter";
	public const string PrimaryKey = "Primary";
	public const string ProcedureKey = "Procedure";
	public const string TableKey = "Table";
	/// <summary>
	/// "Table Data" here has a space, while TableDataKey holds "TableData" with none, so the two
	/// keys address different entries.
	/// </summary>
	public const string TableDataKey2 = "Table Data";
	public const string TriggerKey = "Trigger";
	public const string UdfKey = "Udf";
	public const string UdfFullKey = "UdfFull";
	public const string UniqueKeyKey = "UniqueKey";
	public const string ViewKey = "View";
	public const string UserKey = "User";
	public const string PrincipalGroupKey = "PrincipalGroup";
	public const string RoleKey = "Role";
	public const string ApplicationRoleKey = "ApplicationRole";
	public const string ServerRoleKey = "ServerRole";
	public const string ProfileKey = "Profile";
	public const string StatisticsKey = "Statistics";
	public const string InputParameterKey = "InputParameter";
	public const string OutputParameterKey = "OutputParameter";
	/// <summary>
	/// The stored text is "InputOuputParameter", which is spelled differently from the constant's
	/// name; lookups must use the text exactly as written.
	/// </summary>
	public const string InputOutputParameterKey = "InputOuputParameter";
	public const string ReturnValueKey = "ReturnValue";
	public const string ExtendedPropertiesKey = "ExtendedProperties";
	public const string ExtendedPropertyKey = "ExtendedProperty";
	public const string OrderKey = "Order";
	public const string TriggerOrderKey = "TriggerOrder";
	public const string DatabasePrivilegeKey = "DatabasePrivilege";
	public const string DatabasePrivilegeColumnsKey = "DatabasePrivilegeColumns";
	public const string PartitionSchemeFileGroupKey = "PartitionSchemeFileGroup";
	public const string SignatureKey = "Signature";
	public const string SignaturesKey = "Signatures";
	public const string CustomQueryKey = "CustomQuery";
	public const string TriggerEventsKey = "TriggerEvents";
	public const string ObjectGeneralInfoKey = "ObjectGeneralInfo";
	public const string CursorKey = "Cursor";
	public const string ForeignKeyColumnKey = "ForeignKeyColumn";
	public const string TriggerSourceKey = "TriggerSource";
	public const string IndexConstraintKey = "IndexConstraint";
	public const string TablePartitionKey = "TablePartition";
	public const string RoleMembersKey = "RoleMembers";
	public const string StopWordsKey = "StopWords";
	public const string ProcMainSourceKey = "ProcMainSource";
	public const string ProcNumberedSourceKey = "ProcNumberedSource";
	public const string ProgrammabilityKey = "Programmability";
	public const string SystemDataTypesKey = "SystemDataTypes";
	public const string SystemDataTypeKey = "SystemDataType";
	public const string ServiceBrokerKey = "ServiceBroker";
	public const string StorageKey = "Storage";
	public const string DefaultObjectKey = "Default";
	public const string FullTextCatalogKey = "FullTextCatalog";
	public const string FullTextIndexKey = "FullTextIndex";
	public const string FullTextIndexColumnsKey = "FullTextIndexColumns";
	public const string UserDefinedTypeKey = "UserDefinedType";
	public const string AggregateKey = "Aggregate";
	public const string AssemblyKey = "Assembly";
	public const string AsymmetricKeyKey = "AsymmetricKey";
	public const string CertificateKey = "Certificate";
	public const string ContractKey = "Contract";
	public const string DdlTriggerKey = "DdlTrigger";
	public const string EventNotificationKey = "EventNotification";
	public const string EventNotificationsKey = "EventNotifications";
	public const string MessageTypeKey = "MessageType";
	public const string PartitionFunctionKey = "PartitionFunction";
	public const string PartitionFunctionRangeKey = "PartitionFunctionRange";
	public const string PartitionSchemeKey = "PartitionScheme";
	public const string QueueKey = "Queue";
	public const string RouteKey = "Route";
	public const string ServiceKey = "Service";
	public const string EndPointKey = "EndPoint";
	public const string RemoteServiceBindingKey = "RemoteServiceBinding";
	public const string SymmetricKeyKey = "SymmetricKey";
	public const string XmlSchemaCollectionKey = "XmlSchemaCollection";
	public const string XmlTypeKey = "XmlType";
	public const string FullTextStoplistKey = "FullTextStoplist";
	public const string BrokerPriorityKey = "BrokerPriority";
	public const string SearchPropertyListKey = "SearchPropertyList";
	public const string SearchPropertyKey = "SearchProperty";
	public const string SequenceKey = "Sequence";
	public const string ArrayTypeKey = "ArrayType";
	public const string UserTypeKey = "UserType";
	public const string ClusterKey = "Cluster";
	public const string JavaSourceKey = "JavaSource";
	public const string DependencyKey = "Dependency";
	public const string DependentKey = "Dependent";
	public const string TableDependencyKey = "TableDependency";
	public const string TableDependentKey = "TableDependent";
	public const string LibraryKey = "Library";
	public const string LoginKey = "Login";
	public const string ContextKey = "Context";
	public const string EvaluationContextKey = "EvaluationContext";
	public const string RuleKey = "Rule";
	public const string RuleSetKey = "RuleSet";
	public const string UnknownKey = "Unknown";
	public const string TableTypeKey = "TableType";
	public const string ObjectTypeKey = "ObjectType";
	public const string TypeBodyKey = "TypeBody";
	public const string PackageKey = "Package";
	/// <summary>
	/// PackageBodyKey2 and PartitionClauseKey2 repeat the texts of PackageBodyKey and
	/// PartitionClauseKey higher up, so each pair reaches the same entry.
	/// </summary>
	public const string PackageBodyKey2 = "PackageBody";
	public const string PartitionKey = "Partition";
	public const string PartitionClauseKey2 = "PartitionClause";
	public const string SchemaKey = "Schema";
	public const string SupplementalLogKey = "SupplementalLog";
	public const string StorageOptionsKey = "StorageOptions";
	public const string SupplementalLogColumnsKey = "SupplementalLogColumns";
	public const string HashExpressionKey = "HashExpression";
	public const string SynonymKey = "Synonym";
	public const string DatabaseLinkKey = "DatabaseLink";
	public const string LinkedServerKey = "LinkedServer";
	public const string TablespaceKey = "Tablespace";
	public const string XmlSchemaKey = "XmlSchema";
	public const string OperatorKey = "Operator";
	public const string MaterializedViewKey = "MaterializedView";
	public const string MaterializedViewLogKey = "MaterializedViewLog";
	public const string JobKey = "Job";
	public const string EventKey = "Event";
	public const string DependenciesKey = "Dependencies";
	public const string FlashbackArchiveKey = "FlashbackArchive";
	public const string TableTypeObjectKey = "TableTypeObject";
	public const string TableTypeXmlKey = "TableTypeXml";
	/// <summary>
	/// Several collection keys repeat texts defined earlier: Tables, Constraints, Columns, Indexes,
	/// Triggers, Users and Roles all match the keys of the same names above.
	/// </summary>
	public const string TablesCollectionKey = "Tables";
	public const string ViewsCollectionKey = "Views";
	public const string ConstraintsCollectionKey = "Constraints";
	public const string ColumnsCollectionKey = "Columns";
	public const string IndexesCollectionKey = "Indexes";
	public const string ProceduresCollectionKey = "Procedures";
	public const string FunctionsCollectionKey = "Functions";
	/// <summary>
	/// "UDFs" is written in capitals here, while UdfKey holds "Udf"; the two differ both in case
	/// and in the plural "s".
	/// </summary>
	public const string UdfsCollectionKey = "UDFs";
	public const string TriggersCollectionKey = "Triggers";
	public const string UsersCollectionKey = "Users";
	public const string RolesCollectionKey = "Roles";
	public const string ProfilesCollectionKey = "Profiles";
	public const string SubTypeKey = "SubType";
	public const string SecurityKey = "Security";
	public const string UserDataTypeKey = "UserDataType";
	public const string UserTableTypeKey = "UserTableType";
	public const string ClrTypeKey = "ClrType";
	/// <summary>
	/// SystemPrivilegesKey2 and ObjectPrivilegesKey2 hold the same texts as SystemPrivilegesKey and
	/// ObjectPrivilegesKey.
	/// </summary>
	public const string SystemPrivilegesKey2 = "SystemPrivileges";
	public const string ServerPrivilegesKey = "ServerPrivileges";
	public const string ObjectPrivilegesKey2 = "ObjectPrivileges";
	public const string ProxyPrivilegesKey = "ProxyPrivileges";
	public const string RolePrivilegesKey = "RolePrivileges";
	public const string XmlIndexKey = "XmlIndex";
	public const string SpatialIndexKey = "SpatialIndex";
	public const string AnsiQuotesKey = "AnsiQuotes";
	public const string SupportsUniqueColumnFlagKey = "SupportsUniqueColumnFlag";
	public const string SelectInsertDisabledTypesKey = "SelectInsertDisabledTypes";
	public const string DomainKey = "Domain";
	public const string ExclusionConstraintKey = "ExclusionConstraint";
	/// <summary>
	/// The seven prefixes are short upper-case texts. IDX and KEY have three letters; the others
	/// have two.
	/// </summary>
	public const string DcPrefix = "DC";
	public const string FkPrefix = "FK";
	public const string IdxPrefix = "IDX";
	public const string UkPrefix = "UK";
	public const string PkPrefix = "PK";
	public const string CkPrefix = "CK";
	public const string KeyPrefix = "KEY";
	/// <summary>
	/// The three values are the upper-case words CALLER, SELF and OWNER, the same words T-SQL uses
	/// as options of EXECUTE AS.
	/// </summary>
	public const string CallerRightsKey = "CALLER";
	public const string SelfRightsKey = "SELF";
	public const string OwnerRightsKey = "OWNER";
	public const string PartitionInfoKey = "PartitionInfo";
	public const string PartitionColumnKey = "PartitionColumn";
	public const string SubPartitionColumnKey = "SubPartitionColumn";
	public const string TemplateKey = "Template";
	public const string IndexOrganizationInfoKey = "IndexOrganizationInfo";
	public const string IndexOrganizationStorageKey = "IndexOrganizationStorage";
	public const string ViewOptionsKey = "ViewOptions";
	public const string CommentKey = "Comment";
	public const string ColumnCommentKey = "ColumnComment";
	public const string ContractMessageUsagesKey = "ContractMessageUsages";
	public const string ServiceContractUsagesKey = "ServiceContractUsages";
	public const string ConstraintColumnsKey = "ConstraintColumns";
	public const string ClusteredColumnsOfTableKey = "ClusteredColumnsOfTable";
	public const string IndexColumnKey = "IndexColumn";
	public const string StatisticsColumnsKey = "StatisticsColumns";
	public const string ProcedureOptionsKey = "ProcedureOptions";
	public const string PackageProcAndFuncKey = "PackageProcAndFunc";
	public const string IndexPartitionInfoKey = "IndexPartitionInfo";
	public const string IndexPartitionColumnKey = "IndexPartitionColumn";
	public const string IndexSubPartitionColumnKey = "IndexSubPartitionColumn";
	public const string IndexPartitionKey = "IndexPartition";
	/// <summary>
	/// This key contains spaces ("Event Notification Events"), while the key after it has none.
	/// </summary>
	public const string EventNotificationEventsKey = "Event Notification Events";
	public const string EventNotificationExtendedPropertiesKey = "EventNotificationExtendedProperties";
	/// <summary>
	/// The two status texts are upper case. "INVALID" contains "VALID" as a substring, so a test
	/// with Contains or EndsWith for "VALID" also matches "INVALID"; only an exact comparison tells
	/// them apart.
	/// </summary>
	public const string ValidStatus = "VALID";
	public const string InvalidStatus = "INVALID";
	public const string ReferencedTableOwnerKey = "ReferencedTableOwner";
	public const string ReferencedTableNameKey = "ReferencedTableName";
	public const string ReferencedColumnKey = "ReferencedColumn";
	public const string SetRefTableDelegateKey = "SetRefTableDelegate";
	/// <summary>
	/// DefaultBatchSize and DefaultRowLimit further down are both 200 but are separate constants;
	/// changing one leaves the other at 200.
	/// </summary>
	public const int DefaultBatchSize = 200;
	public const int DefaultRetryCount = 10;
	public const string SupportsSubPartitioningKey = "SupportsSubPartitioning";
	public const string SupportsPartitioningKey = "SupportsPartitioning";
	public const string SupportsSparseKey = "SupportsSparse";
	public const string SupportsFilestreamKey = "SupportsFilestream";
	public const string SupportsPersistenceKey = "SupportsPersistence";
	public const string SupportsDataCompressionKey = "SupportsDataCompression";
	public const string SupportsDatabaseEncryptionKey = "SupportsDatabaseEncryption";
	public const string SupportsPartitionColumnKey = "SupportsPartitionColumn";
	public const string SupportsComputedColumnsKey = "SupportsComputedColumns";
	public const string SupportsForeignKeyActionsKey = "SupportsForeignKeyActions";
	public const string SupportsDefaultNameKey = "SupportsDefaultName";
	public const string SupportsPartitionShemeKey = "SupportsPartitionSheme";
	public const string SupportsPartitionFunctionKey = "SupportsPartitionFunction";
	public const string SupportsColumnSetKey = "SupportsColumnSet";
	public const string SupportsFilterPredicateKey = "SupportsFilterPredicate";
	public const string SupportsIndexLocksKey = "SupportsIndexLocks";
	public const string SupportsServerPrivilegesKey = "SupportsServerPrivileges";
	public const string SupportsAuthorizationKey = "SupportsAuthorization";
	public const string SupportsTableCommentsKey = "SupportsTableComments";
	public const string SupportsViewCommentsKey = "SupportsViewComments";
	public const string SupportsColumnCommentsKey = "SupportsColumnComments";
	public const string SupportsProcedureCommentsKey = "SupportsProcedureComments";
	public const string SupportsFullTextCatalogOptionKey = "SupportsFullTextCatalogOption";
	public const string SupportsFullTextCatalogFilegroupKey = "SupportsFullTextCatalogFilegroup";
	public const string SupportsFullTextCatalogDefaultKey = "SupportsFullTextCatalogDefault";
	public const string SupportsFullTextCatalogPathKey = "SupportsFullTextCatalogPath";
	public const string SupportsFullTextStopListsKey = "SupportsFullTextStopLists";
	public const string SupportsFullTextIndexFilegroupKey = "SupportsFullTextIndexFilegroup";
	public const string SupportsFulltextIndexOnViewKey = "SupportsFulltextIndexOnView";
	public const string SupportsFulltextIndexOnTableKey = "SupportsFulltextIndexOnTable";
	public const string SupportsAnsiNullsOptionKey = "SupportsAnsiNullsOption";
	public const string SupportsConcatNullYieldsNullOptionKey = "SupportsConcatNullYieldsNullOption";
	public const string SupportsExecutionContextKey = "SupportsExecutionContext";
	public const string SupportsLockEscalationKey = "SupportsLockEscalation";
	public const string SupportsAppendUpdateKey = "SupportsAppendUpdate";
	public const string SupportsBulkInsertKey = "SupportsBulkInsert";
	public const string SupportsSchemaNameKey = "SupportsSchemaName";
	public const string SupportsDependenciesKey = "SupportsDependencies";
	public const string SupportsUniqueIndexesForFkKey = "SupportsUniqueIndexesForFK";
	public const string SupportsSignaturesKey = "SupportsSignatures";
	public const string SupportsDbObjectRefactoringKey = "SupportsDbObjectRefactoring";
	public const string FallbackPassword = "PASSWORD_PLACEHOLDER";
	public const string TriggerSignatureKey = "TriggerSignature";
	public const string ExtendedColumnPropertyKey = "ExtendedColumnProperty";
	public const string ExtendedIndexPropertyKey = "ExtendedIndexProperty";
	public const string ExtendedConstraintPropertyKey = "ExtendedConstraintProperty";
	public const string ExtendedParameterPropertyKey = "ExtendedParameterProperty";
	public const string ExtendedTriggerPropertyKey = "ExtendedTriggerProperty";
	public const string ExtendedDefaultConstraintPropertyKey = "ExtendedDefaultConstraintProperty";
	public const string AvailablePrivilegesKey = "AvailablePrivileges";
	/// <summary>
	/// The angle brackets in "&lt;name&gt;" are both listed in InvalidFileNameChars, so text that
	/// still contains this marker is not a valid file name under that list.
	/// </summary>
	internal const string NamePlaceholder = "<name>";
	/// <summary>
	/// The four error codes are negative and all different: -4010, -4011, -4012 and -4015. Being
	/// internal, they are visible only inside this assembly.
	/// </summary>
	internal const int ErrorCodeDuplicateName = -4010;
	internal const int ErrorCodeNotFound = -4011;
	internal const int ErrorCodeAccessDenied = -4012;
	internal const int ErrorCodeInvalidArgument = -4015;
	internal const string VsCoreEditorName = "VsCoreEditor";
	internal const string VsDocumentName = "VsDocument";
	internal const int OneValue = 1;
	/// <summary>
	/// Parsed from a braced string; the braces do not change the resulting Guid value.
	/// </summary>
	public static readonly Guid ExtensionCommandSetGuid = new Guid("{B412224F-E813-435A-BD94-C19D99DAF1E3}");
	/// <summary>
	/// ProductPackageGuid holds the same text that PackageSettingsGuid parses a few lines below,
	/// once as a string and once as a Guid.
	/// </summary>
	public const string ProductPackageGuid = "87A1D022-9A78-4341-A418-5832CAFB12AD";
	public static readonly Guid PackageFactoryGuid = new Guid("011FC400-086D-48E2-A9C1-C015EA7FD660");
	public static readonly Guid PackageSettingsGuid = new Guid("87A1D022-9A78-4341-A418-5832CAFB12AD");
	/// <summary>
	/// These keys are static readonly rather than const, so their values are set during type
	/// initialization, are not copied into callers, and cannot be used where C# needs a constant
	/// expression, such as a switch case label or an attribute argument.
	/// </summary>
	internal static readonly string ServiceProviderKey = "ServiceProvider";
	internal static readonly string LastDebugDocumentMonikerKey = "LastDebugDocumentMoniker";
	internal static readonly string SelectedProjectItemsCountKey = "SelectedProjectItemsCount";
	internal static readonly string EnvDtePropertyKey = "EnvDTEObject";
	/// <summary>
	/// These internal service Guids are parsed from strings with mixed-case hex digits, and case
	/// does not matter to Guid parsing.
	/// </summary>
	internal static readonly Guid DocumentServiceGuid = new Guid("2A69E870-D835-4d97-9C0E-E45C0F09C863");
	internal static readonly Guid ToolWindowServiceGuid = new Guid("601E39AB-065B-4b6a-8F72-F268BE02BB2A");
	internal static readonly Guid ConnectionServiceGuid = new Guid("C0414359-4197-4f96-B7A4-3BF14B733267");
	internal static readonly Guid ObjectExplorerServiceGuid = new Guid("4D5C3021-D45E-4b66-B754-F8BD71B2E1C6");
	internal static readonly Guid DatabaseServiceGuid = new Guid("1D139553-F40E-4feb-B19D-74778CFCEEAD");
	internal static readonly Guid SchemaServiceGuid = new Guid("CB35EC5A-9FB2-4cb6-BB0B-A21451569A37");
	/// <summary>
	/// This GUID text is all lower case; Guid parsing ignores case, so the value is the same as it
	/// would be in capitals.
	/// </summary>
	internal static readonly Guid DataServiceGuid = new Guid("f6819a78-a205-47b5-be1c-675b3c7f0b8e");
	internal static readonly Guid SettingsServiceGuid = new Guid("115C9714-2545-4144-9D1A-ED01FE7ECCB0");
	/// <summary>
	/// 256 written in hex is 0x100, a uint with a single bit set.
	/// </summary>
	internal static readonly uint DefaultFlagsValue = 256u;
	public const int MaxRecentItems = 560;
	public const string BarManagerName = "BarManager";
	/// <summary>
	/// Holds the text name of the Windows message, not its numeric identifier.
	/// </summary>
	public const string ColorChangeMessageName = "WM_SYSCOLORCHANGE";
	public const string ApplicationConfigFileKey = "ApplicationConfigFile";
	public const string HideNavigationBarOptionsKey = "HideNavigationBarOptions";
	/// <summary>
	/// Each folder path ends with one backslash, so "Options\\" + "General" gives Options\General
	/// without adding a separator.
	/// </summary>
	public const string DialogsFolderPath = "Dialogs\\";
	public const string FoldersFolderPath = "Folders\\";
	public const string MruListsFolderPath = "MRU Lists\\";
	public const string OptionsFolderPath = "Options\\";
	public const string WindowsFolderPath = "Windows\\";
	public const string ToolWindowsFolderPath = "Tool Windows\\";
	/// <summary>
	/// Has no trailing backslash, unlike the folder paths around it, and holds the same text as
	/// UserSettingsKey.
	/// </summary>
	public const string UserSettingsFolderName = "UserSettings";
	public const string WizardsFolderPath = "Wizards\\";
	public const string ErrorListOptionsName = "Error List";
	/// <summary>
	/// OptionsKey2, MainFormKey2, SmallIconsKey2, SelectedGroupKey2, DocumentsKey2,
	/// GroupObjectsKey2 and NameKey2 repeat the texts of the constants of the same base names
	/// defined earlier.
	/// </summary>
	public const string OptionsKey2 = "Options";
	public const string MainFormKey2 = "MainForm";
	public const string SmallIconsKey2 = "SmallIcons";
	public const string SelectedGroupKey2 = "SelectedGroup";
	public const string SelectedItemKey = "SelectedItem";
	public const string SelectedItemGroupKey = "SelectedItemGroup";
	public const string DocumentsKey2 = "Documents";
	public const string GroupObjectsKey2 = "GroupObjects";
	public const string NameKey2 = "Name";
	public const string RecentFilesKey = "Recent Files";
	public const string TextFileExtension = ".txt";
	public const string XmlFileExtension = ".xml";
	public const string GeneralOptionsKey = "General";
	public const string ShortcutsKey = "Shortcuts";
	public const string ToolbarCustomizationKey = "ToolbarCustomization";
	public const string ProjectCustomizationKey = "ProjectCustomization";
	public const string FindAndReplaceKey = "FindAndReplace";
	public const string WindowLayoutsKey = "WindowLayouts";
	public const string WizardsKey = "Wizards";
	public const string GeneralKey2 = "General";
	public const string DebugKey = "Debug";
	public const string TextKey = "Text";
	public const string CodeKey = "Code";
	public const string DesignKey = "Design";
	public const string TextEditorGeneralPath = "TextEditor\\General";
	/// <summary>
	/// The three image names join "Images" and the file name with a dot rather than a path
	/// separator, and the dot is part of the exact text.
	/// </summary>
	public const string ErrorImageName = "Images.error32.png";
	public const string WarningImageName = "Images.warning32.png";
	public const string SuccessImageName = "Images.success32.png";
	public const string DebuggerPathKey = "DebuggerPath";
	public const string IsInitializingKey = "IsInitializing";
	/// <summary>
	/// The text includes a hyphen, "32-bit", and matching it requires that exact form.
	/// </summary>
	public const string ThirtyTwoBitValue = "32-bit";
	public const int DefaultRowLimit = 200;
	public const string DataKey2 = "Data";
	public const string DataExportWizardName = "DataExportWizard";
	public const string WizardPropertyDataSourceKey = "WizardPropertyDataSource";
	public const string WizardPropertyGridViewKey = "WizardPropertyGridView";
	public const string WizardPropertyColumnViewKey = "WizardPropertyColumnView";
	public const string WizardPropertySrcViewKey = "WizardPropertySrcView";
	public const string WizardPropertyStylesKey = "WizardPropertyStyles";
	public const string WizardPropertySqlExportFileNameKey = "WizardPropertySqlExportFileName";
	public const string WizardPropertyTableNameKey = "WizardPropertyTableName";
	public const string WizardPropertyDefaultFileNameKey = "WizardPropertyDefaultFileName";
	public const string WizardPropertySqlTableNameKey = "WizardPropertySqlTableName";
	public const string WizardPropertyDefaultTableNameKey = "WizardPropertyDefaultTableName";
	public const string WizardPropertyCurrentFileFormatExtensionKey = "WizardPropertyCurrentFileFormatExtension";
	public const string PageExportColumnsName = "PageExportColumns";
	public const string PageSqlExportColumnsName = "PageSqlExportColumns";
	public const string PageDataFormatsName = "PageDataFormats";
	public const string PageAccessOptionsName = "PageAccessOptions";
	public const string PageDbfOptionsName = "PageDbfOptions";
	public const string PagePdfOptionsName = "PagePdfOptions";
	public const string PageRtfOptionsName = "PageRtfOptions";
	public const string PageXmlOptionsName = "PageXmlOptions";
	public const string PageSqlOptionsName = "PageSqlOptions";
	public const string PagePrintOptionsName = "PagePrintOptions";
	public const string PageHtmlOptionsName = "PageHtmlOptions";
	public const string PageExcelOptionsName = "PageExcelOptions";
	public const string PageCsvOptionsName = "PageCsvOptions";
	public const string PageTextOptionsName = "PageTextOptions";
	public const string PageExportRangeName = "PageExportRange";
	public const string PageTableSelectName = "PageTableSelect";
	public const string PageExportTargetTableName = "PageExportTargetTable";
	/// <summary>
	/// The comparison formats take two arguments for string.Format: string.Format(NotEqualFormat,
	/// "Id", "5") gives "Id &lt;&gt; 5", and string.Format(LessThanOrEqualFormat, "Qty", "10")
	/// gives "Qty &lt;= 10". Both arguments are inserted exactly as given.
	/// </summary>
	public const string EqualityFormat = "{0} = {1}";
	public const string LessThanFormat = "{0} < {1}";
	public const string LessThanOrEqualFormat = "{0} <= {1}";
	public const string GreaterThanFormat = "{0} > {1}";
	public const string GreaterThanOrEqualFormat = "{0} >= {1}";
	public const string NotEqualFormat = "{0} <> {1}";
	public const string DataEditorGeneralPath = "DataEditor\\General";
	public const string PaginalModeKey = "PaginalMode";
	public const string ReadOnlyModeKey = "ReadOnlyMode";
	public const string IsTechnicalKey = "IsTechnical";
	/// <summary>
	/// The first editor GUID is braced and the second is not; once parsed into a Guid, the braces
	/// make no difference.
	/// </summary>
	public const string FirstEditorGuidBraced = "{17ECA200-FCD7-4e61-8082-C85F16EDCB60}";
	public const string SecondEditorGuid = "F9B3F7CC-8A9E-497C-8672-D3F890F74686";
	/// <summary>
	/// Like the other clipboard format names, these two are matched by their exact text, and the
	/// NODE variant adds a suffix to the first.
	/// </summary>
	public const string CodeSnippetFormat = "CF_CODE_SNIPPET";
	public const string CodeSnippetNodeFormat = "CF_CODE_SNIPPET_NODE";
	public const string NavigableSnippetMarkerKey = "NavigableSnippetMarker";
	public const string DependentSnippetMarkerKey = "DependentSnippetMarker";
	public const string HighlightOccurrencesMarkerKey = "HighlightOccurrencesMarker";
	public const string OperatorsKey = "Operators";
	public const string SqlFunctionsKey = "SqlFunctions";
	public const string SqlGeneratorKey = "SqlGenerator";
	public const string ObjectNameInfoKey = "ObjectNameInfo";
	public const string FromListItemKey = "FromListItem";
	/// <summary>
	/// The array size 9 must equal the number of listed characters, and C# refuses to compile a
	/// mismatch. '\\' is a single backslash character. The list covers the path separators, the
	/// colon, the wildcard characters, the double quote and the angle brackets.
	/// </summary>
	public static readonly char[] InvalidFileNameChars = new char[9]
	{
		'\\',
		'|',
		'/',
		':',
		'*',
		'?',
		'"',
		'<',
		'>'
	};
	public const string DataDiagramKey = "DataDiagram";
	public const int SixValue = 6;
	/// <summary>
	/// DataFormats.GetFormat(string) registers the named clipboard format with Windows the first
	/// time that name is used and reuses the same format on later calls. Its Name is the string
	/// that was passed in, so this method returns the format name while ensuring the format is
	/// registered.
	/// </summary>
	public static string GetDataEditorFormatName()
	{
		// The type is written with its full namespace because the file only imports System; this
		// also means the project must reference the Windows Forms assembly for this line to
		// compile.
		return System.Windows.Forms.DataFormats.GetFormat("sytaTor.DataEditor").Name;
	}
}
