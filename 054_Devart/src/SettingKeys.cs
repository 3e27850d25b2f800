/// <summary>
/// Holds the string keys for settings as internal constants, so every use within the assembly
/// compiles to the literal text. All values repeat their identifiers except three:
/// IgnoreCaseInCompare holds "IgnoreCase", and GeneralSection and GeneralCompletionSection both
/// hold "General". Two constants with equal text cannot be told apart by value, so they act as one
/// key. Renaming a constant leaves its text unchanged, while editing a value changes the text at
/// every use that names it.
/// </summary>
internal static class SettingKeys {
	/// <summary>
	/// ShowVScroll and ShowHScroll below differ in a single letter, V against H, and are the only
	/// pair in this run that close.
	/// </summary>
	public const string ShowLineNumbers = "ShowLineNumbers";
	public const string ShowWhiteSpaces = "ShowWhiteSpaces";
	public const string WordWrap = "WordWrap";
	public const string ShowIndicatorMargin = "ShowIndicatorMargin";
	public const string ShowVScroll = "ShowVScroll";
	public const string ShowHScroll = "ShowHScroll";
	/// <summary>
	/// AllowNavigationBar, ShowNavigationBar and HideNavigationBarIfEmpty are three separate keys,
	/// and none is a prefix of another.
	/// </summary>
	public const string AllowNavigationBar = "AllowNavigationBar";
	public const string ShowNavigationBar = "ShowNavigationBar";
	public const string HideNavigationBarIfEmpty = "HideNavigationBarIfEmpty";
	public const string IndentStyle = "IndentStyle";
	/// <summary>
	/// IndentSize and TabSize here have no space, whereas UiResourceNames.IndentSize and
	/// UiResourceNames.TabSize hold "Indent Size" and "Tab Size"; the two sets never compare equal.
	/// </summary>
	public const string IndentSize = "IndentSize";
	public const string TabSize = "TabSize";
	public const string VirtualWhitespace = "VirtualWhitespace";
	/// <summary>
	/// KeepTabs has no text in common with UiResourceNames.InsertTabs, which holds "Insert Tabs"
	/// with a space.
	/// </summary>
	public const string KeepTabs = "KeepTabs";
	public const string FontColorsOptions = "FontColorsOptions";
	public const string BracketMatching = "BracketMatching";
	public const string PrintTextHeader = "PrintTextHeader";
	/// <summary>
	/// The lower-case n gives "PrintLinenumbers". C#'s default string equality is ordinal and
	/// case-sensitive, so this never matches "ShowLineNumbers" or any "LineNumbers" spelling.
	/// </summary>
	public const string PrintLinenumbers = "PrintLinenumbers";
	public const string PrintWhitespace = "PrintWhitespace";
	public const string MruItemsCount = "MruItemsCount";
	public const string ShowSplash = "ShowSplash";
	public const string CheckUpdatesOnStartup = "CheckUpdatesOnStartup";
	public const string LastCheckUpdates = "LastCheckUpdates";
	/// <summary>
	/// These two constants hold only key names; no login or password value appears in this class.
	/// </summary>
	public const string ProductUserLogin = "ProductUserLogin";
	public const string ProductUserPassword = "ProductUserPassword";
	/// <summary>
	/// Seven keys start with Product, from ProductUserLogin to ProductUpdateFolder.
	/// DownloadedProductVersion and IsRegisteredProduct contain the word elsewhere, so a prefix
	/// search on Product finds seven, not nine.
	/// </summary>
	public const string ProductSaveLoginInfo = "ProductSaveLoginInfo";
	public const string ProductSaveInstallation = "ProductSaveInstallation";
	public const string ProductJustDownload = "ProductJustDownload";
	public const string ProductUpdatePath = "ProductUpdatePath";
	public const string DownloadedProductVersion = "DownloadedProductVersion";
	public const string IsRegisteredProduct = "IsRegisteredProduct";
	public const string ProductUpdateFolder = "ProductUpdateFolder";
	public const string CanAutoUpdate = "CanAutoUpdate";
	public const string ShowStatusBar = "ShowStatusBar";
	public const string ActiveShortcutScheme = "ActiveShortcutScheme";
	public const string ShowEventTime = "ShowEventTime";
	/// <summary>
	/// WindowMenuItemsCount and MruItemsCount both end in ItemsCount, so a suffix match would
	/// return both.
	/// </summary>
	public const string WindowMenuItemsCount = "WindowMenuItemsCount";
	public const string UseEncodingFileDialog = "UseEncodingFileDialog";
	public const string DefaultHelpType = "DefaultHelpType";
	public const string VisualStyle = "VisualStyle";
	public const string EnableMainFormSkin = "EnableMainFormSkin";
	public const string TraceLevel = "TraceLevel";
	public const string DeleteAppLogFile = "DeleteAppLogFile";
	public const string HandleThirdPartyExceptions = "HandleThirdPartyExceptions";
	/// <summary>
	/// RestoreOpenDocuments is distinct from DocumentSectionNames.RestoreDocuments, whose text
	/// lacks "Open"; RestorableFileTypes is a third, separate key.
	/// </summary>
	public const string RestoreOpenDocuments = "RestoreOpenDocuments";
	public const string AutoSaveInterval = "AutoSaveInterval";
	public const string ActivateLastActiveWindow = "ActivateLastActiveWindow";
	public const string RestorableFileTypes = "RestorableFileTypes";
	/// <summary>
	/// Of the eight keys from FromAddress to SmtpEnableSsl, seven start with Smtp and FromAddress
	/// does not. DocumentSectionNames.Smtp, holding just "Smtp", equals none of them.
	/// </summary>
	public const string FromAddress = "FromAddress";
	public const string SmtpServer = "SmtpServer";
	public const string SmtpPort = "SmtpPort";
	public const string SmtpTimeout = "SmtpTimeout";
	public const string SmtpRequireAuthentication = "SmtpRequireAuthentication";
	public const string SmtpAuthenticationName = "SmtpAuthenticationName";
	public const string SmtpAuthenticationPassword = "SmtpAuthenticationPassword";
	public const string SmtpEnableSsl = "SmtpEnableSsl";
	public const string StartupAction = "StartupAction";
	public const string ShowProductTourOnStart = "ShowProductTourOnStart";
	/// <summary>
	/// AppendDdlToActiveDocument and ShowDdlOptions contain Ddl, but neither equals
	/// DocumentSectionNames.DdlGlobal.
	/// </summary>
	public const string AppendDdlToActiveDocument = "AppendDdlToActiveDocument";
	public const string ShowDdlOptions = "ShowDdlOptions";
	public const string ShowColumnDetails = "ShowColumnDetails";
	/// <summary>
	/// TableViewDefaultAction and ProcedureFunctionDefaultAction both end in DefaultAction, so only
	/// the full text tells them apart.
	/// </summary>
	public const string TableViewDefaultAction = "TableViewDefaultAction";
	public const string ProcedureFunctionDefaultAction = "ProcedureFunctionDefaultAction";
	public const string ActiveConnection = "ActiveConnection";
	public const string WriteToSqlLog = "WriteToSqlLog";
	public const string IdentifierColor = "IdentifierColor";
	public const string KeywordColor = "KeywordColor";
	/// <summary>
	/// PinDocumentByDefault and PinDocumentDbSourceObject share "PinDocument" and then diverge, so
	/// neither is a prefix of the other.
	/// </summary>
	public const string PinDocumentByDefault = "PinDocumentByDefault";
	public const string PinDocumentDbSourceObject = "PinDocumentDbSourceObject";
	public const string TextDataViewMode = "TextDataViewMode";
	public const string StopOnError = "StopOnError";
	/// <summary>
	/// ShowDataView, ShowTableDataView, RedirectToDataWindow and ActivateDataEditor are four keys.
	/// DataWindow and DataEditor also exist as DocumentSectionNames texts, but without these
	/// prefixes, so none of them is equal.
	/// </summary>
	public const string ShowDataView = "ShowDataView";
	public const string ShowTableDataView = "ShowTableDataView";
	public const string RedirectToDataWindow = "RedirectToDataWindow";
	public const string ActivateDataEditor = "ActivateDataEditor";
	/// <summary>
	/// The two Splitted layout keys differ only by DbObject in the middle.
	/// </summary>
	public const string SplittedDocumentViewLayout = "SplittedDocumentViewLayout";
	public const string SplittedDbObjectDocumentViewLayout = "SplittedDbObjectDocumentViewLayout";
	public const string ShowOutputParams = "ShowOutputParams";
	public const string DbSelectorEnabled = "DbSelectorEnabled";
	public const string OpenedFromDocumentEditor = "OpenedFromDocumentEditor";
	/// <summary>
	/// Six keys here mention Profiler; five start with it. MaxProfilerHistorySize puts Max first,
	/// so a prefix search on "Profiler" finds five of the six.
	/// </summary>
	public const string MaxProfilerHistorySize = "MaxProfilerHistorySize";
	public const string ProfilerDifferenceDelta = "ProfilerDifferenceDelta";
	public const string ProfilerPrintSqlQuery = "ProfilerPrintSqlQuery";
	public const string ProfilerFreeQueryPlanCache = "ProfilerFreeQueryPlanCache";
	public const string ProfilerRemoveCleanBuffers = "ProfilerRemoveCleanBuffers";
	public const string ProfilerShowHint = "ProfilerShowHint";
	/// <summary>
	/// RowCount through AnsiNulls are twenty-one keys, each holding its identifier letter for
	/// letter. NoExec here is separate from IncludeSetNoExec further down.
	/// </summary>
	public const string RowCount = "RowCount";
	public const string TextSize = "TextSize";
	public const string NoCount = "NoCount";
	public const string NoExec = "NoExec";
	public const string ParseOnly = "ParseOnly";
	public const string ConcatNullYieldsNull = "ConcatNullYieldsNull";
	public const string ArithAbort = "ArithAbort";
	public const string ShowPlanText = "ShowPlanText";
	public const string StatisticsTime = "StatisticsTime";
	public const string StatisticsIo = "StatisticsIo";
	public const string TransactionIsolatonLevel = "TransactionIsolatonLevel";
	public const string DeadlockPriority = "DeadlockPriority";
	public const string LockTimeout = "LockTimeout";
	public const string QueryGovernorCostLimit = "QueryGovernorCostLimit";
	public const string QuotedIdentifier = "QuotedIdentifier";
	public const string AnsiNullDfltOn = "AnsiNullDfltOn";
	public const string ImplicitTransactions = "ImplicitTransactions";
	public const string CursorCloseOnCommit = "CursorCloseOnCommit";
	public const string AnsiPadding = "AnsiPadding";
	public const string AnsiWarnings = "AnsiWarnings";
	/// <summary>
	/// AnsiNulls and AnsiNullDfltOn share "AnsiNull", but neither contains the other.
	/// </summary>
	public const string AnsiNulls = "AnsiNulls";
	/// <summary>
	/// The Ask and Can foreign-key index keys differ only in their first word.
	/// </summary>
	public const string AskCreateForeignKeyIndex = "AskCreateForeignKeyIndex";
	public const string CanCreateForeignKeyIndex = "CanCreateForeignKeyIndex";
	public const string UseColumnOldName = "UseColumnOldName";
	public const string UseTransactions = "UseTransactions";
	public const string UseCreateOrReplace = "UseCreateOrReplace";
	/// <summary>
	/// Four keys start with Disable: this one, and DisableForeignKeys, DisableDmlTriggers and
	/// DisableDdlTriggers further down.
	/// </summary>
	public const string DisableConstraints = "DisableConstraints";
	public const string IgnoreColumnDefaultValues = "IgnoreColumnDefaultValues";
	public const string FormatDdlText = "FormatDdlText";
	/// <summary>
	/// This is one of three keys ending in UseDatabase, with IncludeUseDatabase and
	/// RestoreUseDatabase below. Each is its own text, though a suffix match would join all three.
	/// </summary>
	public const string ScriptUseDatabase = "ScriptUseDatabase";
	public const string GenerateComments = "GenerateComments";
	public const string IncludeCascadeConstraints = "IncludeCascadeConstraints";
	public const string IncludeComments = "IncludeComments";
	public const string IncludeConstraints = "IncludeConstraints";
	public const string IncludeDrop = "IncludeDrop";
	public const string IncludeEncryptedPassword = "IncludeEncryptedPassword";
	public const string IncludeGrants = "IncludeGrants";
	public const string IncludeIndexes = "IncludeIndexes";
	/// <summary>
	/// IncludeGrants and IncludeObjectGrants are separate keys, and neither string contains the
	/// other.
	/// </summary>
	public const string IncludeObjectGrants = "IncludeObjectGrants";
	public const string IncludePurge = "IncludePurge";
	public const string IncludeTriggers = "IncludeTriggers";
	/// <summary>
	/// This key uses upper-case DML, whereas DisableDmlTriggers below uses Dml. Under
	/// case-sensitive comparison those letters never match.
	/// </summary>
	public const string IgnoreDMLTriggers = "IgnoreDMLTriggers";
	public const string IncludeCreateReferenceKeys = "IncludeCreateReferenceKeys";
	public const string IncludeUseDatabase = "IncludeUseDatabase";
	public const string IncludeSetNoExec = "IncludeSetNoExec";
	public const string IncludeAllSupportedObjects = "IncludeAllSupportedObjects";
	public const string IncludeSupplementalLogs = "IncludeSupplementalLogs";
	public const string IncludeFlashbackArchives = "IncludeFlashbackArchives";
	public const string RestoreUseDatabase = "RestoreUseDatabase";
	public const string CommitToVersionControl = "CommitToVersionControl";
	public const string CommentString = "CommentString";
	/// <summary>
	/// The four schema-name keys split into plain and Sub variants: UseSchemaNamePrefix and
	/// TargetSchemaName against UseSubSchemaNamePrefix and TargetSubSchemaName.
	/// </summary>
	public const string UseSchemaNamePrefix = "UseSchemaNamePrefix";
	public const string UseSubSchemaNamePrefix = "UseSubSchemaNamePrefix";
	public const string TargetChangeTracking = "TargetChangeTracking";
	public const string TargetSchemaName = "TargetSchemaName";
	public const string TargetSubSchemaName = "TargetSubSchemaName";
	public const string IsTarget = "IsTarget";
	/// <summary>
	/// SortColumns, further down, is a leading part of this text, so only whole-string comparison
	/// keeps the two apart. ComparerSortColumnsDefault is a third, separate key.
	/// </summary>
	public const string SortColumnsAndConstraints = "SortColumnsAndConstraints";
	public const string CompareTextByWords = "CompareTextByWords";
	public const string IncludeConnectCommand = "IncludeConnectCommand";
	public const string IncludeUserInfo = "IncludeUserInfo";
	public const string PlaceDataJustAfterTableDefinition = "PlaceDataJustAfterTableDefinition";
	/// <summary>
	/// InsertCommit is a leading part of InsertCommitAfter, so the two must be compared as whole
	/// strings.
	/// </summary>
	public const string InsertCommit = "InsertCommit";
	public const string InsertCommitAfter = "InsertCommitAfter";
	public const string IncludeColumnNames = "IncludeColumnNames";
	public const string IncludePartitionClause = "IncludePartitionClause";
	public const string ListIndividualHashPartitions = "ListIndividualHashPartitions";
	/// <summary>
	/// SetDelimiter and UseDelimiter share their ending and differ only in the first word.
	/// </summary>
	public const string SetDelimiter = "SetDelimiter";
	public const string UseDelimiter = "UseDelimiter";
	public const string SplitAlterTable = "SplitAlterTable";
	public const string IncludeColumnsOnly = "IncludeColumnsOnly";
	/// <summary>
	/// Four keys start with Comparer: this one and the three that follow.
	/// </summary>
	public const string ComparerSortColumnsDefault = "ComparerSortColumnsDefault";
	public const string ComparerEngineType = "ComparerEngineType";
	public const string ComparerPath = "ComparerPath";
	public const string ComparerArgs = "ComparerArgs";
	public const string CheckInconsistency = "CheckInconsistency";
	public const string IgnoreForeignKeys = "IgnoreForeignKeys";
	public const string IgnoreNotNullConstraints = "IgnoreNotNullConstraints";
	/// <summary>
	/// Three keys start with IgnoreConstraint: the two Clause keys here and IgnoreConstraintsNames
	/// below.
	/// </summary>
	public const string IgnoreConstraintClauseValidateNovalidate = "IgnoreConstraintClauseValidateNovalidate";
	public const string IgnoreConstraintClauseEnableDisable = "IgnoreConstraintClauseEnableDisable";
	public const string IgnoreChangeTracking = "IgnoreChangeTracking";
	public const string IgnorePermissions = "IgnorePermissions";
	/// <summary>
	/// Holds "IgnoreCase", the same text as IgnoreCaseInCompare further down. MappingIgnoreCase
	/// only ends with these letters and is a different string.
	/// </summary>
	public const string IgnoreCase = "IgnoreCase";
	public const string IgnoreComments = "IgnoreComments";
	public const string IgnoreWhiteSpace = "IgnoreWhiteSpace";
	public const string IgnoreConstraintsNames = "IgnoreConstraintsNames";
	public const string ForceColumnOrder = "ForceColumnOrder";
	public const string CountColumnsToDropUK = "CountColumnsToDropUK";
	public const string OmitIgnoreOptions = "OmitIgnoreOptions";
	public const string PureScript = "PureScript";
	public const string IsPartOfScript = "IsPartOfScript";
	public const string QuoteObjectNames = "QuoteObjectNames";
	public const string SortObjects = "SortObjects";
	public const string IgnoreLoggingNologgingClause = "IgnoreLoggingNologgingClause";
	public const string UseSqlExtensionCommands = "UseSqlExtensionCommands";
	/// <summary>
	/// CacheFolder is the trailing part of UseCustomCacheFolder, so a suffix match on "CacheFolder"
	/// returns both.
	/// </summary>
	public const string UseCustomCacheFolder = "UseCustomCacheFolder";
	public const string CacheFolder = "CacheFolder";
	public const string IsIgnoreTime = "IsIgnoreTime";
	public const string BulkInsert = "BulkInsert";
	public const string EnableShadows = "EnableShadows";
	/// <summary>
	/// EnableGrid is a leading part of EnableGridSnap; GridSize is a separate key.
	/// </summary>
	public const string EnableGrid = "EnableGrid";
	public const string EnableGridSnap = "EnableGridSnap";
	public const string GridSize = "GridSize";
	public const string BackgroundColor = "BackgroundColor";
	public const string EnableBackground = "EnableBackground";
	public const string SkinType = "SkinType";
	public const string DiagramDescribe = "DiagramDescribe";
	/// <summary>
	/// PaginalMode, PageLength and PageOffset are distinct keys. CommitPageLength further down ends
	/// with PageLength, so a suffix search would return both.
	/// </summary>
	public const string PaginalMode = "PaginalMode";
	public const string PageLength = "PageLength";
	public const string PageOffset = "PageOffset";
	public const string InitialEditorMode = "InitialEditorMode";
	public const string ShowNumbersInIndicator = "ShowNumbersInIndicator";
	public const string IgnoreObjectTypeFilter = "IgnoreObjectTypeFilter";
	public const string UseExtendedDescribe = "UseExtendedDescribe";
	public const string DescribeDatabaseProperties = "DescribeDatabaseProperties";
	/// <summary>
	/// Each Mapping key ends with a different Ignore word, and MappingIgnoreCase never equals the
	/// plain "IgnoreCase".
	/// </summary>
	public const string MappingIgnoreCase = "MappingIgnoreCase";
	public const string MappingIgnoreUnderscores = "MappingIgnoreUnderscores";
	public const string MappingIgnoreSpaces = "MappingIgnoreSpaces";
	public const string IgnoreBlobColumns = "IgnoreBlobColumns";
	/// <summary>
	/// These three hold the ByMask names, while the next three hold MappingColumnsMask,
	/// IncludeObjectsMask and ExcludeObjectsMask, so the six strings all differ. The command-line
	/// switches in CompareConstants (micolmask, miobjmask, meobjmask) are different text again.
	/// </summary>
	public const string IgnoreColumnsByMask = "IgnoreColumnsByMask";
	public const string IncludeObjectsByMask = "IncludeObjectsByMask";
	public const string ExcludeObjectsByMask = "ExcludeObjectsByMask";
	public const string MappingColumnsMask = "MappingColumnsMask";
	public const string IncludeObjectsMask = "IncludeObjectsMask";
	public const string ExcludeObjectsMask = "ExcludeObjectsMask";
	public const string CompareTables = "CompareTables";
	public const string CompareViews = "CompareViews";
	/// <summary>
	/// RoundFloatTypes is a leading part of RoundFloatTypesUpTo.
	/// </summary>
	public const string RoundFloatTypes = "RoundFloatTypes";
	public const string RoundFloatTypesUpTo = "RoundFloatTypesUpTo";
	public const string IgnoreTrailingSpaces = "IgnoreTrailingSpaces";
	public const string IsEmptyStringEqualsNull = "IsEmptyStringEqualsNull";
	public const string CompareClrTypesAsBinary = "CompareClrTypesAsBinary";
	/// <summary>
	/// Seven keys start with Check: CheckUpdatesOnStartup, CheckInconsistency, the four here, and
	/// CheckConcurrencyUpdates below.
	/// </summary>
	public const string CheckDifferent = "CheckDifferent";
	public const string CheckOnlyInSource = "CheckOnlyInSource";
	public const string CheckOnlyInTarget = "CheckOnlyInTarget";
	public const string CheckIdentical = "CheckIdentical";
	/// <summary>
	/// Keeping this value as "IgnoreCase" ties the constant to the same key as IgnoreCase. Setting
	/// it to its own identifier would make it a separate key.
	/// </summary>
	public const string IgnoreCaseInCompare = "IgnoreCase";
	/// <summary>
	/// Same text as CompareConstants.CmdExcludeDependencies, unlike the lower-case command names
	/// there.
	/// </summary>
	public const string ExcludeDependencies = "ExcludeDependencies";
	public const string HideSystemSchemas = "HideSystemSchemas";
	public const string IgnoreTimestampColumns = "IgnoreTimestampColumns";
	public const string DropCheckConstraints = "DropCheckConstraints";
	public const string FileStoragePath = "FileStoragePath";
	public const string SynchronizeViaFiles = "SynchronizeViaFiles";
	public const string CheckConcurrencyUpdates = "CheckConcurrencyUpdates";
	public const string SynchronizeType = "SynchronizeType";
	/// <summary>
	/// SynchronizationEditorFileName and SynchronizationFileName differ only by Editor in the
	/// middle. SynchronizeViaFiles and SynchronizeType above use the shorter stem Synchronize.
	/// </summary>
	public const string SynchronizationEditorFileName = "SynchronizationEditorFileName";
	public const string SynchronizationFileName = "SynchronizationFileName";
	public const string OpenScriptInEditor = "OpenScriptInEditor";
	public const string RefreshAfterSynchronization = "RefreshAfterSynchronization";
	/// <summary>
	/// BackupDatabase, BackupPathName and CreateBackupFolder are mixed-case keys, distinct from
	/// CompareConstants.Backup, which holds the lower-case "backup".
	/// </summary>
	public const string BackupDatabase = "BackupDatabase";
	public const string BackupPathName = "BackupPathName";
	public const string CreateBackupFolder = "CreateBackupFolder";
	public const string GenerateScriptHeader = "GenerateScriptHeader";
	/// <summary>
	/// CompareSystemObjects and CompareServerObjects, further down, differ only by System against
	/// Server.
	/// </summary>
	public const string CompareSystemObjects = "CompareSystemObjects";
	public const string DisableForeignKeys = "DisableForeignKeys";
	public const string DisableDmlTriggers = "DisableDmlTriggers";
	public const string DisableDdlTriggers = "DisableDdlTriggers";
	public const string DropKeys = "DropKeys";
	public const string RestoreConstraintsWithCheck = "RestoreConstraintsWithCheck";
	public const string UseCommitMode = "UseCommitMode";
	public const string CommitPageLength = "CommitPageLength";
	public const string ExcludeComments = "ExcludeComments";
	public const string IncludeFilesAndFilegroups = "IncludeFilesAndFilegroups";
	public const string IncludePrintComments = "IncludePrintComments";
	public const string IgnoreMemoryOptimized = "IgnoreMemoryOptimized";
	public const string IncludeNoAutoValueOnZero = "IncludeNoAutoValueOnZero";
	public const string IgnoreColumnOrderInIndexes = "IgnoreColumnOrderInIndexes";
	public const string IgnoreEncryptionProperty = "IgnoreEncryptionProperty";
	public const string CompareServerObjects = "CompareServerObjects";
	/// <summary>
	/// The four keys from AutoSearchMode to ObserverMode end in Mode. PaginalMode,
	/// InitialEditorMode, UseCommitMode, TextDataViewMode and ErrorHandlingMode do too, so a suffix
	/// search on Mode returns more than these four.
	/// </summary>
	public const string AutoSearchMode = "AutoSearchMode";
	public const string CachedUpdatesMode = "CachedUpdatesMode";
	public const string CardViewMode = "CardViewMode";
	public const string ObserverMode = "ObserverMode";
	public const string AutoWidth = "AutoWidth";
	public const string BestFitColumns = "BestFitColumns";
	/// <summary>
	/// FontFamily and FontSize hold the same text as UiResourceNames.FontFamily and FontSize. Font,
	/// further down, is a leading part of both.
	/// </summary>
	public const string FontFamily = "FontFamily";
	public const string FontSize = "FontSize";
	/// <summary>
	/// DataEditorStyles is not a prefix of DataEditorUseDefaultStyles. They share only DataEditor,
	/// which also equals DocumentSectionNames.DataEditor and FeatureNames.DataEditor.
	/// </summary>
	public const string DataEditorStyles = "DataEditorStyles";
	public const string DataEditorUseDefaultStyles = "DataEditorUseDefaultStyles";
	/// <summary>
	/// OddRow and EvenRow are singular, while EnableAppearanceOddRows and EnableAppearanceEvenRows
	/// end in Rows; each of the four is a separate key.
	/// </summary>
	public const string OddRow = "OddRow";
	public const string EvenRow = "EvenRow";
	public const string SelectedCell = "SelectedCell";
	public const string InactiveCell = "InactiveCell";
	public const string FocusedRow = "FocusedRow";
	public const string EnableAppearanceOddRows = "EnableAppearanceOddRows";
	public const string EnableAppearanceEvenRows = "EnableAppearanceEvenRows";
	/// <summary>
	/// PrintHeader is distinct from PrintTextHeader near the top, though both share the Print
	/// prefix with this group.
	/// </summary>
	public const string PrintFooter = "PrintFooter";
	public const string PrintHeader = "PrintHeader";
	public const string PrintVerticalLines = "PrintVerticalLines";
	public const string PrintHorizontalLines = "PrintHorizontalLines";
	public const string PrintCardCaptions = "PrintCardCaptions";
	public const string PrintEmptyFields = "PrintEmptyFields";
	public const string PrintSelectedCards = "PrintSelectedCards";
	/// <summary>
	/// These are four separate format keys, and none of the four strings contains another.
	/// </summary>
	public const string DateTimeEditFormat = "DateTimeEditFormat";
	public const string DateEditFormat = "DateEditFormat";
	public const string TimeStampFormat = "TimeStampFormat";
	public const string TimeFormat = "TimeFormat";
	/// <summary>
	/// Three keys start with Debug. DocumentSectionNames.Debugger and FeatureNames.Debugger hold
	/// "Debugger", which none of them equals.
	/// </summary>
	public const string DebugContinueWithoutSaving = "DebugContinueWithoutSaving";
	public const string DebugSaveAndRestart = "DebugSaveAndRestart";
	public const string DebugTimeout = "DebugTimeout";
	public const string LoadDbCompletions = "LoadDbCompletions";
	public const string SortColumns = "SortColumns";
	public const string CollapseRegions = "CollapseRegions";
	public const string OutliningOnFileOpen = "OutliningOnFileOpen";
	public const string HighlightSelects = "HighlightSelects";
	/// <summary>
	/// Three keys end in SyntaxErrors (this one, OutputSyntaxErrors and SignalizeSyntaxErrors),
	/// while MaxSyntaxErrorsCount has it in the middle.
	/// </summary>
	public const string UnderlineSyntaxErrors = "UnderlineSyntaxErrors";
	/// <summary>
	/// SyntaxHighlight, HighlightSelects and HighlightScriptSize use the word Highlight in
	/// different positions; EnableHighlightOccurences is a fourth such key.
	/// </summary>
	public const string SyntaxHighlight = "SyntaxHighlight";
	public const string HighlightScriptSize = "HighlightScriptSize";
	public const string MaxSyntaxErrorsCount = "MaxSyntaxErrorsCount";
	/// <summary>
	/// GeneralSection and GeneralCompletionSection must be edited together to stay one key.
	/// </summary>
	public const string GeneralSection = "General";
	public const string PageFormattingProfile = "PageFormattingProfile";
	public const string FormatOnPaste = "FormatOnPaste";
	public const string FormatOnDelimiter = "FormatOnDelimiter";
	public const string AutoFormatSingleWord = "AutoFormatSingleWord";
	public const string RightMargin = "RightMargin";
	public const string OutputSyntaxErrors = "OutputSyntaxErrors";
	public const string SignalizeSyntaxErrors = "SignalizeSyntaxErrors";
	/// <summary>
	/// Four keys end in FileName: this one, LogFileName, SynchronizationEditorFileName and
	/// SynchronizationFileName.
	/// </summary>
	public const string DictionaryFileName = "DictionaryFileName";
	public const string AvailablePrefixes = "AvailablePrefixes";
	public const string WriteLog = "WriteLog";
	/// <summary>
	/// LogFileName and WriteLog are distinct from CompareConstants.CmdLog, which holds the
	/// lower-case "log".
	/// </summary>
	public const string LogFileName = "LogFileName";
	public const string SchemaMapping = "SchemaMapping";
	public const string ErrorHandlingMode = "ErrorHandlingMode";
	/// <summary>
	/// NullText is only a key name and differs from CompareConstants.ReportColumnNullValue, which
	/// holds the literal "NULL".
	/// </summary>
	public const string NullText = "NullText";
	public const string CurrentProvider = "CurrentProvider";
	public const string ExecuteAsSingleTransaction = "ExecuteAsSingleTransaction";
	public const string HasOwnComment = "HasOwnComment";
	/// <summary>
	/// Two different identifiers share one text here, so comparing GeneralSection with
	/// GeneralCompletionSection by == yields true.
	/// </summary>
	public const string GeneralCompletionSection = "General";
	/// <summary>
	/// ListMembers is a trailing part of EnableAutoListMembers and of
	/// UiResourceNames.AutoListMembers, so only whole-string comparison separates them.
	/// </summary>
	public const string ListMembers = "ListMembers";
	public const string GeneralPOS = "GeneralPOS";
	public const string Advanced = "Advanced";
	public const string Alias = "Alias";
	/// <summary>
	/// EnableZalbeLia differs from FeatureNames.ZalbeLia and from the DocumentSectionNames ZalbeLia
	/// entries, none of which carry the Enable prefix.
	/// </summary>
	public const string EnableZalbeLia = "EnableZalbeLia";
	public const string Font = "Font";
	public const string ShowSnippetPreview = "ShowSnippetPreview";
	/// <summary>
	/// CodeSnippetsSplitterDistanceRatio and SnippetManagerSplitterDistance share SplitterDistance
	/// but are separate keys; only the first has the Ratio suffix.
	/// </summary>
	public const string CodeSnippetsSplitterDistanceRatio = "CodeSnippetsSplitterDistanceRatio";
	public const string SnippetManagerSplitterDistance = "SnippetManagerSplitterDistance";
	public const string EnableAutoListMembers = "EnableAutoListMembers";
	/// <summary>
	/// ListMembersTriggerTime and AutoRefreshTriggerTime further down both end in TriggerTime.
	/// </summary>
	public const string ListMembersTriggerTime = "ListMembersTriggerTime";
	public const string EnableAutoParameterInfo = "EnableAutoParameterInfo";
	public const string EnableHighlightOccurences = "EnableHighlightOccurences";
	public const string FilterOptions = "FilterOptions";
	public const string SortKeywordsByRelevance = "SortKeywordsByRelevance";
	public const string AllowCircularList = "AllowCircularList";
	/// <summary>
	/// The three CommitBy keys end in Characters, Tab and Whitespace. BreakOnCommitFullyTypedWord
	/// and EnableAutoCommit also mention Commit but do not start with CommitBy.
	/// </summary>
	public const string CommitByCharacters = "CommitByCharacters";
	public const string CommitByTab = "CommitByTab";
	public const string CommitByWhitespace = "CommitByWhitespace";
	public const string BreakOnCommitFullyTypedWord = "BreakOnCommitFullyTypedWord";
	public const string EnableAutoCommit = "EnableAutoCommit";
	public const string SelectItemsWhenUserInputExpected = "SelectItemsWhenUserInputExpected";
	public const string SuggestJoinConditionsByColumnNames = "SuggestJoinConditionsByColumnNames";
	public const string ReverseOrderInJoinCondition = "ReverseOrderInJoinCondition";
	public const string EnableInsertingParentheses = "EnableInsertingParentheses";
	/// <summary>
	/// AutoRefresh is a leading part of AutoRefreshTriggerTime, and SmartRefresh is a third key
	/// ending in Refresh.
	/// </summary>
	public const string SmartRefresh = "SmartRefresh";
	public const string AutoRefresh = "AutoRefresh";
	public const string AutoRefreshTriggerTime = "AutoRefreshTriggerTime";
	public const string EnableSmartTag = "EnableSmartTag";
	/// <summary>
	/// EnableQuickInfo, EnableMemberList and EnableParameterInfo carry an Enable prefix, so none
	/// equals EditorCommandNames.QuickInfo, MemberList or ParameterInfo.
	/// </summary>
	public const string EnableQuickInfo = "EnableQuickInfo";
	public const string EnableMemberList = "EnableMemberList";
	public const string EnableParameterInfo = "EnableParameterInfo";
	public const string EnableSnippets = "EnableSnippets";
	public const string EnableNavigation = "EnableNavigation";
	public const string EnableAliasGenerator = "EnableAliasGenerator";
	public const string GenerateAliasesInUpperCase = "GenerateAliasesInUpperCase";
	public const string GenerateASClause = "GenerateASClause";
	/// <summary>
	/// ExcludeNames and ExcludeNamePrefixes part at the letter after Name, and their Use…List
	/// companions below follow the same two stems.
	/// </summary>
	public const string ExcludeNames = "ExcludeNames";
	public const string ExcludeNamePrefixes = "ExcludeNamePrefixes";
	public const string UseExcludeNamePrefixesList = "UseExcludeNamePrefixesList";
	public const string UseExcludeNamesList = "UseExcludeNamesList";
	/// <summary>
	/// QualifyColumnName is a leading part of QualifyColumnNameWithAlias, so only whole-string
	/// comparison separates them; QualificationType is a third key.
	/// </summary>
	public const string QualifyColumnNameWithAlias = "QualifyColumnNameWithAlias";
	public const string QualifyColumnName = "QualifyColumnName";
	public const string QualificationType = "QualificationType";
	public const string IncludeDefaultSchema = "IncludeDefaultSchema";
	/// <summary>
	/// QuoteIdentifiers differs from QuotedIdentifier, near the middle of the class, by a d and an
	/// s, and from QuoteObjectNames; all three are separate keys.
	/// </summary>
	public const string QuoteIdentifiers = "QuoteIdentifiers";
}
