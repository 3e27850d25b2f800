/// <summary>
/// Gathers the string names the program uses for components, features, menus, display formats,
/// commands and two GUIDs, each group a static class of const string fields. Most values spell
/// their field name exactly, and the exceptions in CommandNames are marked where they occur.
/// Several strings repeat across classes, such as DataEditor, Document and MasterDetail, so a bare
/// value cannot say which group it came from. Many values are prefixes of others, so a lookup needs
/// exact equality unless a prefix match is meant. Because every field is const, each can serve as a
/// switch case label or an attribute argument.
/// </summary>
internal static class ComponentNames2
{
    /// <summary>
    /// Seven values in this class begin with SqlServer: the four comparison and synchronization
    /// names, the two compare-document names and SqlServerOptions. A StartsWith("SqlServer") test
    /// selects exactly those seven. Contains("SqlServer") also catches ZalbeLiaSqlServer, giving
    /// eight.
    /// </summary>
    public const string SqlServerSchemaComparison = "SqlServerSchemaComparison";
    /// <summary>
    /// This value ends with DataComparison, which is the leading word of DataComparisonCommon, so
    /// Contains("DataComparison") matches both entries while StartsWith matches only
    /// DataComparisonCommon.
    /// </summary>
    public const string SqlServerDataComparison = "SqlServerDataComparison";
    public const string SqlServerDataSynchronization = "SqlServerDataSynchronization";
    public const string SqlServerSchemaSynchronization = "SqlServerSchemaSynchronization";
    /// <summary>
    /// SchemaCompareDocument, listed later, is a suffix of this value, so
    /// EndsWith("SchemaCompareDocument") matches both and only exact equality separates the
    /// SqlServer form from the plain one.
    /// </summary>
    public const string SqlServerSchemaCompareDocument = "SqlServerSchemaCompareDocument";
    public const string SqlServerDataCompareDocument = "SqlServerDataCompareDocument";
    public const string SqlProfiler = "SqlProfiler";
    public const string SqlDdlWizard = "SqlDdlWizard";
    public const string SqlServerOptions = "SqlServerOptions";
    public const string DbExplorer = "DbExplorer";
    public const string DdlGlobal = "DdlGlobal";
    /// <summary>
    /// The same Document string is also a value in FeatureNames and MenuNames. In this class it
    /// ends four values: the two SqlServer compare documents, this one and SchemaCompareDocument,
    /// so EndsWith("Document") cannot single this entry out.
    /// </summary>
    public const string Document = "Document";
    public const string SchemaCompareDocument = "SchemaCompareDocument";
    public const string DataComparisonCommon = "DataComparisonCommon";
    public const string Diagramming = "Diagramming";
    /// <summary>
    /// DbEditor and DataEditor end alike, so EndsWith("Editor") matches both here, and in MenuNames
    /// it matches DataEditor, LobEditor and TableEditor.
    /// </summary>
    public const string DbEditor = "DbEditor";
    /// <summary>
    /// ObjectViewer is also a MenuNames value with the same spelling.
    /// </summary>
    public const string ObjectViewer = "ObjectViewer";
    /// <summary>
    /// MasterDetail is spelled identically in FeatureNames and MenuNames, as DataEditor below is,
    /// so a bare string of either cannot say which of the three classes it was taken from.
    /// </summary>
    public const string MasterDetail = "MasterDetail";
    public const string Shell = "Shell";
    public const string Smtp = "Smtp";
    public const string DataEditor = "DataEditor";
    public const string DataWindow = "DataWindow";
    /// <summary>
    /// Cutting the eight-character prefix ZalbeLia off these three values leaves Oracle, MySql and
    /// SqlServer; for example, "ZalbeLiaMySql".Substring(8) gives "MySql".
    /// </summary>
    public const string ZalbeLiaOracle = "ZalbeLiaOracle";
    public const string ZalbeLiaMySql = "ZalbeLiaMySql";
    public const string ZalbeLiaSqlServer = "ZalbeLiaSqlServer";
    /// <summary>
    /// Language and FormattingGeneral hold no SqlServer, Oracle or MySql marker, unlike the three
    /// ZalbeLia entries above them.
    /// </summary>
    public const string Language = "Language";
    public const string FormattingGeneral = "FormattingGeneral";
}

/// <summary>
/// C# lets no member reach further than its containing class, so the public fields of this internal
/// class are no more visible than the internal one. Both kinds are readable anywhere in the
/// assembly and in any friend assembly.
/// </summary>
internal static class FeatureNames
{
    public const string DataEditor = "DataEditor";
    public const string LobEditor = "LobEditor";
    /// <summary>
    /// Marked internal while its neighbours are public, which changes nothing about who can read it
    /// inside an internal class.
    /// </summary>
    internal const string SytaTorVs = "SytaTorVs";
    /// <summary>
    /// DataReport also appears in MenuNames, and DataImport below is also a CommandNames value,
    /// each spelled identically.
    /// </summary>
    public const string DataReport = "DataReport";
    public const string DataImport = "DataImport";
    /// <summary>
    /// Project is also a MenuNames value, and in CommandNames several values such as
    /// ProjectItemOpen and ProjectUnload begin with it.
    /// </summary>
    public const string Project = "Project";
    public const string SqlDatabaseDiagram = "SqlDatabaseDiagram";
    public const string Standard = "Standard";
    public const string Document = "Document";
    public const string MasterDetail = "MasterDetail";
    /// <summary>
    /// "ZalbeLia" is the shared prefix of the three per-server entries in ComponentNames2, but
    /// the strings are not equal, so a comparison against those needs a prefix match rather than
    /// equality.
    /// </summary>
    public const string ZalbeLia = "ZalbeLia";
    public const string CodeSnippets = "CodeSnippets";
    public const string Debugger = "Debugger";
    /// <summary>
    /// SqlDatabaseCompare ends with DatabaseCompare, which begins with Database.
    /// EndsWith("DatabaseCompare") matches two of these names and StartsWith("Database") matches
    /// two others, so use exact comparison when one feature is meant.
    /// </summary>
    public const string SqlDatabaseCompare = "SqlDatabaseCompare";
    public const string PivotGrid = "PivotGrid";
    public const string AutoTest = "AutoTest";
    /// <summary>
    /// "SytaTor" and "SytaTorVs" differ only by a suffix; a StartsWith test for the first also
    /// matches the second.
    /// </summary>
    public const string SytaTor = "SytaTor";
    /// <summary>
    /// DocumentCompare starts with the Document value above it, so a StartsWith("Document") test
    /// returns both.
    /// </summary>
    public const string DocumentCompare = "DocumentCompare";
    public const string Database = "Database";
    public const string DatabaseCompare = "DatabaseCompare";
    /// <summary>
    /// QueryBuilder is shared with MenuNames, where the Query value is a prefix of it.
    /// </summary>
    public const string QueryBuilder = "QueryBuilder";
    public const string Summary = "Summary";
}


/// <summary>
/// Menu names as plain strings. Eleven of them also occur with the same spelling in other classes
/// here: DataEditor, LobEditor, DataReport, Project, MasterDetail, Document, ObjectViewer,
/// QueryBuilder, Database, Debug and Help.
/// </summary>
internal static class MenuNames
{
    public const string DataEditor = "DataEditor";
    public const string LobEditor = "LobEditor";
    public const string DataReport = "DataReport";
    public const string Project = "Project";
    public const string File = "File";
    public const string Edit = "Edit";
    public const string View = "View";
    public const string Tools = "Tools";
    public const string Window = "Window";
    public const string Help = "Help";
    /// <summary>
    /// ProfilerCost equals none of the Cost command values, because CommandNames keeps
    /// ProfilerCostByMenu and the four Cost values as separate strings.
    /// </summary>
    public const string ProfilerCost = "ProfilerCost";
    /// <summary>
    /// ProfilerLineWidth is a prefix of ProfilerLineWidthRows, ProfilerLineWidthDataSize and
    /// ProfilerLineWidthesByMenu in CommandNames, so a StartsWith test with this menu name matches
    /// all three command values.
    /// </summary>
    public const string ProfilerLineWidth = "ProfilerLineWidth";
    public const string MasterDetail = "MasterDetail";
    public const string Debug = "Debug";
    public const string Document = "Document";
    public const string Sql = "Sql";
    public const string ObjectViewer = "ObjectViewer";
    public const string Profiler = "Profiler";
    public const string QueryBuilder = "QueryBuilder";
    /// <summary>
    /// Query is a prefix of QueryBuilder in this class, so matching it needs equality, not
    /// StartsWith.
    /// </summary>
    public const string Query = "Query";
    public const string TableEditor = "TableEditor";
    public const string Compare = "Compare";
    public const string Database = "Database";
}


/// <summary>
/// Nine of the ten values start with Format. NullText does not, so code that collects format
/// entries by that prefix leaves it out.
/// </summary>
internal static class FormatNames
{
    public const string FormatInt = "FormatInt";
    public const string FormatFloat = "FormatFloat";
    public const string FormatCurrency = "FormatCurrency";
    public const string FormatBool = "FormatBool";
    /// <summary>
    /// StartsWith("FormatDate") matches FormatDate and FormatDateTime, and EndsWith("Time") matches
    /// FormatTime and FormatDateTime, so only equality picks one of the three.
    /// </summary>
    public const string FormatDate = "FormatDate";
    public const string FormatTime = "FormatTime";
    public const string FormatDateTime = "FormatDateTime";
    public const string FormatString = "FormatString";
    /// <summary>
    /// EndsWith("String") matches both FormatString and FormatHexString, while
    /// StartsWith("FormatString") matches only the first.
    /// </summary>
    public const string FormatHexString = "FormatHexString";
    public const string NullText = "NullText";
}


/// <summary>
/// Two GUIDs stored as strings in the hyphenated 8-4-4-4-12 form without braces, which Guid.Parse
/// and the Guid(string) constructor accept as written.
/// </summary>
internal static class IdentifierGuids
{
    /// <summary>
    /// Hex letters here mix upper and lower case, while Guid.ToString() writes lower case, so an
    /// ordinal string comparison with a formatted Guid fails. Compare parsed Guid values or use a
    /// case-insensitive comparison.
    /// </summary>
    public const string FirstGuid = "56DE8665-542A-452a-BA3D-49B182C23168";
    public const string SecondGuid = "EF03AB72-6ADB-4c03-ADA7-2DE8462BA2F8";
}


/// <summary>
/// Defines SytaTor Studio command names.
/// </summary>
internal static class CommandNames
{
    /// <summary>
    /// Most values in this class repeat their field name exactly. Those that do not are marked
    /// where they occur, since code that assumes the value equals the name, or compares
    /// case-sensitively, would miss them.
    /// </summary>
    public const string ShowDataWindow = "ShowDataWindow";
    public const string ShowDataViewer = "ShowDataViewer";
    /// <summary>
    /// RefreshData and StopRefreshData begin with Refresh and StopRefresh, which are separate
    /// values further down, so a StartsWith test with the shorter names reaches these as well.
    /// </summary>
    public const string RefreshData = "RefreshData";
    public const string StopRefreshData = "StopRefreshData";
    public const string CachedUpdatesMode = "CachedUpdatesMode";
    public const string ApplyChanges = "ApplyChanges";
    public const string CancelChanges = "CancelChanges";
    public const string PageLengthCombo = "PageLengthCombo";
    public const string PaginalMode = "PaginalMode";
    /// <summary>
    /// PrevPage uses the short form Prev, as PrevDocView does, while PreviousGroup, FindPrevious
    /// and NavigatePreviousDifference spell Previous out, so a search for one spelling misses the
    /// other.
    /// </summary>
    public const string FirstPage = "FirstPage";
    public const string PrevPage = "PrevPage";
    public const string NextPage = "NextPage";
    public const string LastPage = "LastPage";
    public const string GridViewMode = "GridViewMode";
    public const string CardViewMode = "CardViewMode";
    public const string AutoSearchMode = "AutoSearchMode";
    public const string ExportData = "ExportData";
    /// <summary>
    /// ExportData is a prefix of ExportDataMenu. ExportAsInsertsToNewDoc and
    /// ExportAsInsertsToClipboard start with ExportAsInserts, which ExportAsInsertMenu, with Insert
    /// singular, does not.
    /// </summary>
    public const string ExportAsInsertsToNewDoc = "ExportAsInsertsToNewDoc";
    public const string ExportAsInsertsToClipboard = "ExportAsInsertsToClipboard";
    public const string ExportDataMenu = "ExportDataMenu";
    public const string NewRow = "NewRow";
    public const string DeleteRow = "DeleteRow";
    public const string ObserverMode = "ObserverMode";
    public const string BestFit = "BestFit";
    public const string CopyWithHeader = "CopyWithHeader";
    public const string PasteAsNewRecords = "PasteAsNewRecords";
    /// <summary>
    /// StartsWith("SetTo") selects exactly these four values. SetValueMenu, SetHyperlink and
    /// SetMasterTable also begin with Set, but not with SetTo.
    /// </summary>
    public const string SetToNull = "SetToNull";
    public const string SetToEmptyString = "SetToEmptyString";
    public const string SetToNow = "SetToNow";
    public const string SetToZero = "SetToZero";
    /// <summary>
    /// Seven values start with Filter: the six comparison operators and FilterCondition.
    /// QuickFilterMenu, RemoveFilter and the ComparisonFilter names contain the word but not at the
    /// start. FilterMoreOrEqual begins with FilterMore and FilterLessOrEqual with FilterLess, so a
    /// prefix test cannot single out the strict forms.
    /// </summary>
    public const string FilterEqual = "FilterEqual";
    public const string FilterNotEqual = "FilterNotEqual";
    public const string FilterMore = "FilterMore";
    public const string FilterMoreOrEqual = "FilterMoreOrEqual";
    public const string FilterLess = "FilterLess";
    public const string FilterLessOrEqual = "FilterLessOrEqual";
    public const string FilterCondition = "FilterCondition";
    public const string ClearSorting = "ClearSorting";
    public const string VisibleColumns = "VisibleColumns";
    public const string EndEdit = "EndEdit";
    public const string CancelEdit = "CancelEdit";
    public const string SetValueMenu = "SetValueMenu";
    public const string QuickFilterMenu = "QuickFilterMenu";
    public const string ExportAsInsertMenu = "ExportAsInsertMenu";
    public const string DataLayout = "DataLayout";
    public const string HexView = "HexView";
    public const string TextView = "TextView";
    public const string RichTextView = "RichTextView";
    public const string ImageView = "ImageView";
    public const string Scale = "Scale";
    public const string GenerateCharts = "GenerateCharts";
    public const string OpenReport = "OpenReport";
    /// <summary>
    /// NewReport is a prefix of NewReportWizard, which is a prefix of NewReportWizardTool, so
    /// StartsWith("NewReport") returns all three.
    /// </summary>
    public const string NewReport = "NewReport";
    public const string NewReportWizard = "NewReportWizard";
    public const string NewReportWizardTool = "NewReportWizardTool";
    public const string DesignInReportWizard = "DesignInReportWizard";
    public const string Toolbox = "Toolbox";
    public const string GroupAndSort = "GroupAndSort";
    public const string ScriptErrors = "ScriptErrors";
    public const string FontName = "FontName";
    public const string FontSize = "FontSize";
    public const string BoldFont = "BoldFont";
    public const string ItalicFont = "ItalicFont";
    public const string UnderlineFont = "UnderlineFont";
    public const string ForegroundColor = "ForegroundColor";
    public const string BackgroundColor = "BackgroundColor";
    /// <summary>
    /// JustifyJustify keeps the Justify prefix that all four alignment values share, so
    /// StartsWith("Justify") returns exactly these four.
    /// </summary>
    public const string JustifyLeft = "JustifyLeft";
    public const string JustifyRight = "JustifyRight";
    public const string JustifyCenter = "JustifyCenter";
    public const string JustifyJustify = "JustifyJustify";
    public const string CenterInForm = "CenterInForm";
    public const string SizeToControl = "SizeToControl";
    public const string CenterHorizontally = "CenterHorizontally";
    public const string CenterVertically = "CenterVertically";
    /// <summary>
    /// Eleven values from SelectTool to ImageTool end in Tool. NewSqlTool, NewQueryBuilderTool,
    /// NewQueryProfilerTool, NewReportWizardTool and DataComparisonTool end the same way, so
    /// EndsWith("Tool") reaches beyond this group. RelationTool is also a suffix of
    /// VirtualRelationTool.
    /// </summary>
    public const string SelectTool = "SelectTool";
    public const string RelationTool = "RelationTool";
    public const string VirtualRelationTool = "VirtualRelationTool";
    public const string TableTool = "TableTool";
    public const string ViewTool = "ViewTool";
    public const string ProcedureTool = "ProcedureTool";
    public const string FunctionTool = "FunctionTool";
    public const string ContainerTool = "ContainerTool";
    public const string NoteTool = "NoteTool";
    public const string StampTool = "StampTool";
    public const string ImageTool = "ImageTool";
    /// <summary>
    /// ShowComments and the ShowComment value further down differ only by a trailing s and are
    /// distinct under any comparison.
    /// </summary>
    public const string ShowComments = "ShowComments";
    public const string NewDatabaseDiagram = "NewDatabaseDiagram";
    public const string ChooseImage = "ChooseImage";
    public const string PreserveRouting = "PreserveRouting";
    public const string ConvertToForeignKey = "ConvertToForeignKey";
    public const string SetHyperlink = "SetHyperlink";
    /// <summary>
    /// ColorChoice, ColorCustom and the nine named colors after them all start with Color, so
    /// StartsWith("Color") returns eleven values. ForegroundColor and BackgroundColor end with the
    /// word instead.
    /// </summary>
    public const string ColorChoice = "ColorChoice";
    public const string ColorCustom = "ColorCustom";
    public const string ColorRed = "ColorRed";
    public const string ColorGreen = "ColorGreen";
    public const string ColorOrange = "ColorOrange";
    public const string ColorYellow = "ColorYellow";
    public const string ColorCyan = "ColorCyan";
    public const string ColorPurple = "ColorPurple";
    public const string ColorBlue = "ColorBlue";
    public const string ColorGray = "ColorGray";
    public const string ColorWhite = "ColorWhite";
    /// <summary>
    /// AddNew is a suffix of TableAddNew and a prefix of AddNewFile further down.
    /// </summary>
    public const string TableAddNew = "TableAddNew";
    public const string AddNew = "AddNew";
    public const string ShapeSubmenu = "ShapeSubmenu";
    public const string NewContainer = "NewContainer";
    public const string NewNote = "NewNote";
    public const string NewStamp = "NewStamp";
    public const string NewImage = "NewImage";
    public const string ShowComment = "ShowComment";
    public const string ClearMapping = "ClearMapping";
    public const string DataImport = "DataImport";
    public const string DataImportMenu = "DataImportMenu";
    public const string FillMapping = "FillMapping";
    public const string UnsupportedFeature = "UnsupportedFeature";
    /// <summary>
    /// GenerateDDL is a prefix of GenerateDDLMenu. DDL is upper case here while NewDdlTrigger
    /// spells Ddl, so an ordinal search for either casing misses the other.
    /// </summary>
    public const string GenerateDDL = "GenerateDDL";
    public const string GenerateDDLMenu = "GenerateDDLMenu";
    /// <summary>
    /// The value is SQLFormatter, which differs in case from the field name. Under the default
    /// ordinal comparison of string.Equals or of a Dictionary&lt;string, T&gt;, the string
    /// SqlFormatter does not match it.
    /// </summary>
    public const string SqlFormatter = "SQLFormatter";
    public const string ExecuteScript = "ExecuteScript";
    public const string NewProject = "NewProject";
    public const string BlankProject = "BlankProject";
    /// <summary>
    /// NewSql is a prefix of NewSqlTool. The same pattern recurs with NewObject, NewMasterDetail
    /// and NewConnection, each a prefix of its New-suffixed variant.
    /// </summary>
    public const string NewSql = "NewSql";
    public const string NewSqlTool = "NewSqlTool";
    public const string NewQueryBuilderTool = "NewQueryBuilderTool";
    public const string NewQueryProfilerTool = "NewQueryProfilerTool";
    public const string NewObject = "NewObject";
    public const string NewObjectNew = "NewObjectNew";
    public const string NewObjectPopup = "NewObjectPopup";
    public const string DatabaseNewMenu = "DatabaseNewMenu";
    public const string ObjectRefactoringNew = "ObjectRefactoringNew";
    public const string ObjectRefactoringRename = "ObjectRefactoringRename";
    /// <summary>
    /// DataComparison is a prefix of DataComparisonMenu and DataComparisonTool, and it sits only at
    /// the end of OpenDataComparison.
    /// </summary>
    public const string DataComparison = "DataComparison";
    public const string DataComparisonMenu = "DataComparisonMenu";
    public const string OpenDataComparison = "OpenDataComparison";
    public const string DataComparisonTool = "DataComparisonTool";
    public const string ShowObjectMapping = "ShowObjectMapping";
    /// <summary>
    /// SchemaComparison is a prefix of SchemaComparisonMenu and SchemaComparisonGroupBy, and
    /// OpenSchemaComparison only contains it.
    /// </summary>
    public const string SchemaComparison = "SchemaComparison";
    public const string SchemaComparisonMenu = "SchemaComparisonMenu";
    public const string OpenSchemaComparison = "OpenSchemaComparison";
    /// <summary>
    /// Each NavigateNext and NavigatePrevious difference value is a prefix of its InColumn form.
    /// NavigateBack, NavigateForward, NavigateUp and NavigateToSource also start with Navigate.
    /// </summary>
    public const string NavigateNextDifference = "NavigateNextDifference";
    public const string NavigatePreviousDifference = "NavigatePreviousDifference";
    public const string NavigateNextDifferenceInColumn = "NavigateNextDifferenceInColumn";
    public const string NavigatePreviousDifferenceInColumn = "NavigatePreviousDifferenceInColumn";
    public const string LockKeyColumns = "LockKeyColumns";
    public const string HideUnmodifiedColumns = "HideUnmodifiedColumns";
    public const string NewSchemaSnapshot = "NewSchemaSnapshot";
    public const string NewSchemaSnapshotMenu = "NewSchemaSnapshotMenu";
    public const string VersionControlManager = "VersionControlManager";
    public const string VersionControlAliases = "VersionControlAliases";
    public const string DuplicateObject = "DuplicateObject";
    public const string ObjectPrivileges = "ObjectPrivileges";
    public const string TableTruncate = "TableTruncate";
    public const string TableRetrieveData = "TableRetrieveData";
    public const string ProcedureExecute = "ProcedureExecute";
    public const string NewTrigger = "NewTrigger";
    public const string NewTable = "NewTable";
    public const string NewView = "NewView";
    public const string NewProcedure = "NewProcedure";
    /// <summary>
    /// NewFunction is separate from NewScalarFunction, NewTableValuedFunction and
    /// NewAggregateFunction further down, as NewTrigger is from NewDdlTrigger and NewDmlTrigger.
    /// Code that matches the general value does not receive the specific ones.
    /// </summary>
    public const string NewFunction = "NewFunction";
    public const string NewUser = "NewUser";
    public const string NewSynonym = "NewSynonym";
    public const string NewSequence = "NewSequence";
    /// <summary>
    /// StartsWith("Edit") covers these object editors, the later EditAppRole, EditLogin, EditRole
    /// and EditUser, and also EditColumn, EditConstraint, EditIndex and EditSubQuery.
    /// </summary>
    public const string EditTable = "EditTable";
    public const string EditView = "EditView";
    public const string EditProcedure = "EditProcedure";
    public const string EditTrigger = "EditTrigger";
    public const string EditSynonym = "EditSynonym";
    public const string EditSequence = "EditSequence";
    public const string EditType = "EditType";
    public const string ExportImportMenu = "ExportImportMenu";
    public const string Security = "Security";
    public const string Sessions = "Sessions";
    public const string SchemaExport = "SchemaExport";
    public const string SchemaImport = "SchemaImport";
    public const string SchemaExportMenu = "SchemaExportMenu";
    public const string SchemaImportMenu = "SchemaImportMenu";
    /// <summary>
    /// GenerateScriptAs is a prefix of each of the nine values that follow. It has sixteen
    /// characters, so Substring(16) of GenerateScriptAsAlter gives Alter. For
    /// GenerateScriptAsDropAndCreate it gives DropAndCreate, which starts with Drop, so
    /// GenerateScriptAsDrop is a prefix of that value too.
    /// </summary>
    public const string GenerateScriptAs = "GenerateScriptAs";
    public const string GenerateScriptAsAlter = "GenerateScriptAsAlter";
    public const string GenerateScriptAsCreate = "GenerateScriptAsCreate";
    public const string GenerateScriptAsDelete = "GenerateScriptAsDelete";
    public const string GenerateScriptAsDrop = "GenerateScriptAsDrop";
    public const string GenerateScriptAsDropAndCreate = "GenerateScriptAsDropAndCreate";
    public const string GenerateScriptAsExecute = "GenerateScriptAsExecute";
    public const string GenerateScriptAsInsert = "GenerateScriptAsInsert";
    public const string GenerateScriptAsSelect = "GenerateScriptAsSelect";
    public const string GenerateScriptAsUpdate = "GenerateScriptAsUpdate";
    public const string SendToMenu = "SendToMenu";
    public const string NewQuery = "NewQuery";
    public const string ShowProjectManager = "ShowProjectManager";
    public const string ShowObjectView = "ShowObjectView";
    public const string OpenProject = "OpenProject";
    public const string CloseProject = "CloseProject";
    public const string MenuMoveToProject = "MenuMoveToProject";
    public const string MoveToProjectItem = "MoveToProjectItem";
    public const string ProjectItemOpen = "ProjectItemOpen";
    public const string AddFolder = "AddFolder";
    public const string AddNewFile = "AddNewFile";
    public const string AddExFile = "AddExFile";
    public const string Exclude = "Exclude";
    public const string ProjectCfgCombo = "ProjectCfgCombo";
    public const string ConfigurationManager = "ConfigurationManager";
    public const string BuildOrder = "BuildOrder";
    public const string BuildProject = "BuildProject";
    public const string CancelBuild = "CancelBuild";
    public const string Deploy = "Deploy";
    public const string CancelDeploy = "CancelDeploy";
    public const string ProjectProperties = "ProjectProperties";
    public const string RecentProjectsMenu = "RecentProjectsMenu";
    public const string RecentProject = "RecentProject";
    public const string SortAlphabetically = "SortAlphabetically";
    public const string SortByObjectType = "SortByObjectType";
    public const string GroupByObjectType = "GroupByObjectType";
    public const string ViewFileInProjectExplorer = "ViewFileInProjectExplorer";
    public const string NewFile = "NewFile";
    /// <summary>
    /// Open, Close, Save and Print are prefixes of other values here, such as OpenReport,
    /// CloseProject, SaveAs and PrintSetup, so these bare commands need exact comparison.
    /// </summary>
    public const string Open = "Open";
    public const string Close = "Close";
    public const string Save = "Save";
    public const string SaveAs = "SaveAs";
    public const string SaveAll = "SaveAll";
    public const string PageSetup = "PageSetup";
    public const string Print = "Print";
    public const string PrintSetup = "PrintSetup";
    public const string Exit = "Exit";
    public const string Cut = "Cut";
    public const string Copy = "Copy";
    public const string Paste = "Paste";
    public const string Delete = "Delete";
    /// <summary>
    /// Undo and Redo are prefixes of UndoListPopup and RedoListPopup.
    /// </summary>
    public const string Undo = "Undo";
    public const string Redo = "Redo";
    public const string UndoListPopup = "UndoListPopup";
    public const string RedoListPopup = "RedoListPopup";
    public const string SelectAll = "SelectAll";
    public const string ClearAll = "ClearAll";
    public const string GoToError = "GoToError";
    /// <summary>
    /// Find begins FindNext, FindPrevious, their Selected forms and FindInFiles, and also the later
    /// FindObject, FindObjectMenu, FindData, FindInDbExplorer and FindInSecurity.
    /// </summary>
    public const string Find = "Find";
    public const string FindNext = "FindNext";
    public const string FindNextSelected = "FindNextSelected";
    /// <summary>
    /// IncSearch is a prefix of IncSearchReverse and IncSearchFromBegin.
    /// </summary>
    public const string IncSearch = "IncSearch";
    public const string IncSearchReverse = "IncSearchReverse";
    public const string IncSearchFromBegin = "IncSearchFromBegin";
    public const string FindPrevious = "FindPrevious";
    public const string FindPreviousSelected = "FindPreviousSelected";
    public const string Replace = "Replace";
    public const string FindInFiles = "FindInFiles";
    public const string ReplaceInFiles = "ReplaceInFiles";
    public const string ShowStartPage = "ShowStartPage";
    public const string ShowOutput = "ShowOutput";
    public const string ShowErrorList = "ShowErrorList";
    public const string ShowProperties = "ShowProperties";
    public const string ShowFindResults = "ShowFindResults";
    public const string ShowDocOutline = "ShowDocOutline";
    public const string SyncDocOutline = "SyncDocOutline";
    public const string CopyFullPath = "CopyFullPath";
    public const string OpenContaningFolder = "OpenContaningFolder";
    public const string OpenVisualStudioGalleyLink = "OpenVisualStudioGalleyLink";
    public const string CustomizeUI = "CustomizeUI";
    public const string ResetToolbars = "ResetToolbars";
    /// <summary>
    /// The value is Options, not the field name. QueryOptions further down stores the same string,
    /// so the two fields compare equal and anything keyed by the string sees a single command.
    /// </summary>
    public const string OptionsDialog = "Options";
    public const string SettingsWizard = "SettingsWizard";
    public const string SkinMenu = "SkinMenu";
    /// <summary>
    /// SkinMenu and the seven skin values all start with Skin, so StartsWith("Skin") returns eight
    /// entries. SkinMetropolis is also a prefix of SkinMetropolisBlack.
    /// </summary>
    public const string SkinSilver = "SkinSilver";
    public const string SkinBlue = "SkinBlue";
    public const string SkinBlack = "SkinBlack";
    public const string SkinWindowsSeven = "SkinWindowsSeven";
    public const string SkinMetropolis = "SkinMetropolis";
    public const string SkinMetropolisBlack = "SkinMetropolisBlack";
    public const string SkinVs2010 = "SkinVs2010";
    /// <summary>
    /// Holds AddFolder, the same string as the AddFolder field above, so either field may be used
    /// and a lookup by value cannot tell them apart.
    /// </summary>
    public const string AddFolderCommand = "AddFolder";
    public const string Rename = "Rename";
    /// <summary>
    /// Refresh also begins RefreshData and RefreshDbObject, and StopRefresh begins StopRefreshData.
    /// </summary>
    public const string Refresh = "Refresh";
    public const string StopRefresh = "StopRefresh";
    /// <summary>
    /// F1Help ends with, but does not equal, the Help value further down, which MenuNames also
    /// holds.
    /// </summary>
    public const string F1Help = "F1Help";
    public const string Feedback = "Feedback";
    public const string SuggestFeature = "SuggestFeature";
    public const string VisitVsGallery = "VisitVsGallery";
    public const string About = "About";
    public const string CheckUpdates = "CheckUpdates";
    public const string ToggleTraceMode = "ToggleTraceMode";
    public const string SendTraceLog = "SendTraceLog";
    public const string HierarchyNavigationBackward = "HierarchyNavigationBackward";
    public const string HierarchyNavigationForward = "HierarchyNavigationForward";
    public const string ClearSuggestions = "ClearSuggestions";
    public const string RecentFilesMenu = "RecentFilesMenu";
    public const string RecentFile = "RecentFile";
    public const string NextDocView = "NextDocView";
    public const string PrevDocView = "PrevDocView";
    public const string HideWindow = "HideWindow";
    public const string Dockable = "Dockable";
    public const string Tabbed = "Tabbed";
    /// <summary>
    /// AutoHide is a prefix of AutoHideAll.
    /// </summary>
    public const string AutoHide = "AutoHide";
    public const string AutoHideAll = "AutoHideAll";
    public const string Prominent = "Prominent";
    public const string Rebalance = "Rebalance";
    public const string NewHorizontalGroup = "NewHorizontalGroup";
    public const string NewVerticalGroup = "NewVerticalGroup";
    public const string NextGroup = "NextGroup";
    public const string PreviousGroup = "PreviousGroup";
    public const string CloseAllWindows = "CloseAllWindows";
    public const string CloseAllButThis = "CloseAllButThis";
    public const string PinDocument = "PinDocument";
    public const string ResetWindowsLayout = "ResetWindowsLayout";
    /// <summary>
    /// Windows differs from the MenuNames value Window by a trailing s.
    /// </summary>
    public const string Windows = "Windows";
    public const string NoCommands = "NoCommands";
    public const string NewScalarFunction = "NewScalarFunction";
    public const string NewTableValuedFunction = "NewTableValuedFunction";
    public const string NewAggregateFunction = "NewAggregateFunction";
    public const string NewDdlTrigger = "NewDdlTrigger";
    public const string NewDmlTrigger = "NewDmlTrigger";
    public const string NewAppRole = "NewAppRole";
    public const string NewDefaultConstraint = "NewDefaultConstraint";
    public const string NewLogin = "NewLogin";
    public const string NewRole = "NewRole";
    public const string NewSpatialIndex = "NewSpatialIndex";
    public const string NewXmlIndex = "NewXmlIndex";
    public const string EditAppRole = "EditAppRole";
    public const string EditLogin = "EditLogin";
    public const string EditRole = "EditRole";
    public const string EditUser = "EditUser";
    public const string ProfilerCostByMenu = "ProfilerCostByMenu";
    /// <summary>
    /// The four Cost values share a prefix with no other entry, so StartsWith("Cost") returns
    /// exactly these. CostCpu and CostIo store CPU and IO in capitals, unlike their field names, so
    /// an ordinal match against the text CostCpu fails.
    /// </summary>
    public const string CostNone = "CostNone";
    public const string CostCpu = "CostCPU";
    public const string CostIo = "CostIO";
    public const string CostTotal = "CostTotal";
    public const string ProfilerLineWidthesByMenu = "ProfilerLineWidthesByMenu";
    public const string ProfilerLineWidthRows = "ProfilerLineWidthRows";
    public const string ProfilerLineWidthDataSize = "ProfilerLineWidthDataSize";
    public const string NewMasterDetail = "NewMasterDetail";
    public const string NewMasterDetailNew = "NewMasterDetailNew";
    public const string SendToMasterDetail = "SendToMasterDetail";
    public const string BrowseData = "BrowseData";
    public const string InvertDirection = "InvertDirection";
    public const string SetMasterTable = "SetMasterTable";
    public const string SendToQuery = "SendToQuery";
    public const string GetMoreTools = "GetMoreTools";
    public const string SnippetManager = "SnippetManager";
    public const string Help = "Help";
    public const string DatabaseChanged = "DatabaseChanged";
    public const string Connect = "Connect";
    public const string Disconnect = "Disconnect";
    /// <summary>
    /// ParameterInfo is a prefix of the ParameterInfoAllowed value in SqlCompletionFlags.
    /// </summary>
    public const string CompleteWord = "CompleteWord";
    public const string ListMembers = "ListMembers";
    public const string ParameterInfo = "ParameterInfo";
    public const string QuickInfo = "QuickInfo";
    public const string ExecuteCurrentStatement = "ExecuteCurrentStatement";
    public const string GotoDefinition = "GotoDefinition";
    public const string GotoDeclaration = "GotoDeclaration";
    public const string ExpandRoutine = "ExpandRoutine";
    public const string ShowCodeSnippets = "ShowCodeSnippets";
    public const string InsertIntoDocument = "InsertIntoDocument";
    public const string InsertSnippet = "InsertSnippet";
    public const string TogglePreview = "TogglePreview";
    /// <summary>
    /// Debug has the same spelling as the MenuNames value, and CompileObjectDebug and the other
    /// Compile Debug values end with it.
    /// </summary>
    public const string Debug = "Debug";
    /// <summary>
    /// Run is a prefix of RunToCursor, and Stop is a prefix of StopExecution, StopComparison,
    /// StopRefresh and StopRefreshData.
    /// </summary>
    public const string Run = "Run";
    public const string Stop = "Stop";
    public const string Break = "Break";
    public const string RunToCursor = "RunToCursor";
    public const string StepInto = "StepInto";
    public const string StepOver = "StepOver";
    public const string StepOut = "StepOut";
    public const string Restart = "Restart";
    public const string ShowCallStack = "ShowCallStack";
    public const string ShowWatches = "ShowWatches";
    public const string ShowBreakpoints = "ShowBreakpoints";
    public const string AddWatch = "AddWatch";
    public const string InsertBreakpoint = "InsertBreakpoint";
    public const string ToggleBreakpoint = "ToggleBreakpoint";
    public const string DeleteBreakpoints = "DeleteBreakpoints";
    public const string CodeDebugger = "CodeDebugger";
    public const string ProjectUnload = "ProjectUnload";
    public const string ProjectReload = "ProjectReload";
    public const string ProjectSetAsStartup = "ProjectSetAsStartup";
    public const string NewPivotGrid = "NewPivotGrid";
    /// <summary>
    /// ShowExplorer is a prefix of ShowExplorerAndViewer, and FindObject below is a prefix of
    /// FindObjectMenu.
    /// </summary>
    public const string ShowExplorer = "ShowExplorer";
    public const string ShowExplorerAndViewer = "ShowExplorerAndViewer";
    public const string ShowObjectResults = "ShowObjectResults";
    public const string ShowSummary = "ShowSummary";
    public const string FindObject = "FindObject";
    public const string FindObjectMenu = "FindObjectMenu";
    public const string FindData = "FindData";
    public const string ShowDataSource = "ShowDataSource";
    public const string InStandartEdition = "InStandartEdition";
    public const string BeginTransaction = "BeginTransaction";
    public const string Commit = "Commit";
    public const string ConnectionList = "ConnectionList";
    public const string Rollback = "Rollback";
    public const string AutoCommit = "AutoCommit";
    public const string ConnectionManager = "ConnectionManager";
    public const string ModifyConnection = "ModifyConnection";
    public const string DuplicateConnection = "DuplicateConnection";
    public const string OpenConnection = "OpenConnection";
    public const string GroupConnectionObjects = "GroupConnectionObjects";
    public const string NewConnection = "NewConnection";
    public const string NewConnectionNew = "NewConnectionNew";
    public const string AddToProject = "AddToProject";
    public const string AddConnection = "AddConnection";
    /// <summary>
    /// The value ends in DB in capitals, unlike the field, while SynchronizeWithDbExplorer later
    /// keeps Db. An ordinal StartsWith("SynchronizeWithDB") therefore misses
    /// SynchronizeWithDbExplorer, but an OrdinalIgnoreCase one matches it.
    /// </summary>
    public const string SynchronizeWithDb = "SynchronizeWithDB";
    /// <summary>
    /// Compile begins the six values after it. Each Debug form is its plain form with Debug
    /// appended: CompileObject plus Debug gives CompileObjectDebug, and removing that
    /// five-character suffix turns one back into the other.
    /// </summary>
    public const string Compile = "Compile";
    public const string CompileObject = "CompileObject";
    public const string CompileObjectDebug = "CompileObjectDebug";
    public const string CompileDependants = "CompileDependants";
    public const string CompileDependantsDebug = "CompileDependantsDebug";
    public const string CompileReferences = "CompileReferences";
    public const string CompileReferencesDebug = "CompileReferencesDebug";
    public const string FindInDbExplorer = "FindInDbExplorer";
    public const string FindInSecurity = "FindInSecurity";
    public const string NavigateToSource = "NavigateToSource";
    public const string SubObjectEdit = "SubObjectEdit";
    /// <summary>
    /// Design is a prefix of DesignType, of its five variants and of DesignInReportWizard.
    /// </summary>
    public const string Design = "Design";
    public const string DatabaseSelector = "DatabaseSelector";
    public const string InsertSql = "InsertSql";
    /// <summary>
    /// Shares the value Options with OptionsDialog, so adding both to a Dictionary&lt;string, T&gt;
    /// with Add throws ArgumentException on the second.
    /// </summary>
    public const string QueryOptions = "Options";
    public const string Execute = "Execute";
    /// <summary>
    /// Execute begins this value and ExecuteCurrentStatement, ExecuteScript, ExecuteSelection and
    /// ExecuteSubQuery. ExecuteCurrent is itself a prefix of ExecuteCurrentStatement, so only
    /// equality separates them.
    /// </summary>
    public const string ExecuteCurrent = "ExecuteCurrent";
    public const string ExecuteSelection = "ExecuteSelection";
    public const string StopExecution = "StopExecution";
    public const string Parameters = "Parameters";
    public const string History = "History";
    /// <summary>
    /// Next and Previous are prefixes of NextPage, NextDocView, NextGroup and PreviousGroup.
    /// </summary>
    public const string Next = "Next";
    public const string Previous = "Previous";
    public const string RedirectDataToOutput = "RedirectDataToOutput";
    public const string CreateReport = "CreateReport";
    public const string UpdateDatabase = "UpdateDatabase";
    /// <summary>
    /// ScriptChanges is a prefix of ScriptChangesToClipboard and ScriptChangesToQuery, and
    /// ScriptErrors and ScriptPreview also start with Script.
    /// </summary>
    public const string ScriptChanges = "ScriptChanges";
    public const string ScriptChangesToClipboard = "ScriptChangesToClipboard";
    public const string ScriptChangesToQuery = "ScriptChangesToQuery";
    public const string RefreshDbObject = "RefreshDbObject";
    public const string ProfileMode = "ProfileMode";
    public const string ExecPlan = "ExecPlan";
    public const string DeleteColumn = "DeleteColumn";
    public const string DeleteConstraint = "DeleteConstraint";
    public const string DeleteIndex = "DeleteIndex";
    public const string EditColumn = "EditColumn";
    public const string EditConstraint = "EditConstraint";
    public const string EditIndex = "EditIndex";
    public const string InsertColumn = "InsertColumn";
    public const string MoveDownColumn = "MoveDownColumn";
    public const string MoveUpColumn = "MoveUpColumn";
    public const string NewColumn = "NewColumn";
    public const string NewForeignKey = "NewForeignKey";
    public const string NewIndex = "NewIndex";
    public const string NewPrimaryKey = "NewPrimaryKey";
    public const string NewCheckConstraint = "NewCheckConstraint";
    public const string NewUniqueKey = "NewUniqueKey";
    public const string RemoveRelation = "RemoveRelation";
    public const string UnselectAllColumns = "UnselectAllColumns";
    public const string ScriptPreview = "ScriptPreview";
    /// <summary>
    /// ComparisonGroupBy sits at the end of this value, so EndsWith("ComparisonGroupBy") matches
    /// both. StartsWith matches only ComparisonGroupBy and its four variants.
    /// </summary>
    public const string SchemaComparisonGroupBy = "SchemaComparisonGroupBy";
    public const string SelectAllColumns = "SelectAllColumns";
    public const string AddParameter = "AddParameter";
    public const string DeleteParameter = "DeleteParameter";
    public const string MoveUpParameter = "MoveUpParameter";
    public const string MoveDownParameter = "MoveDownParameter";
    public const string ChangeComparison = "ChangeComparison";
    public const string Synchronize = "Synchronize";
    public const string StopComparison = "StopComparison";
    public const string ExcludeSelected = "ExcludeSelected";
    public const string IncludeSelected = "IncludeSelected";
    public const string ComparisonFilter = "ComparisonFilter";
    public const string ComparisonGroupBy = "ComparisonGroupBy";
    public const string ComparisonGroupByType = "ComparisonGroupByType";
    public const string ComparisonGroupByOperation = "ComparisonGroupByOperation";
    public const string ComparisonGroupByStatus = "ComparisonGroupByStatus";
    public const string ComparisonGroupByNoGroup = "ComparisonGroupByNoGroup";
    /// <summary>
    /// Twelve values after ComparisonFilter start with it. StartsWith("ComparisonFilterIn") returns
    /// four of them, InTarget, InSource, InValid and also Inconsistent, so those need exact
    /// comparison.
    /// </summary>
    public const string ComparisonFilterAll = "ComparisonFilterAll";
    public const string ComparisonFilterDifferent = "ComparisonFilterDifferent";
    public const string ComparisonFilterEqual = "ComparisonFilterEqual";
    public const string ComparisonFilterConflict = "ComparisonFilterConflict";
    public const string ComparisonFilterInconsistent = "ComparisonFilterInconsistent";
    public const string ComparisonFilterUnknown = "ComparisonFilterUnknown";
    public const string ComparisonFilterInTarget = "ComparisonFilterInTarget";
    public const string ComparisonFilterInSource = "ComparisonFilterInSource";
    public const string ComparisonFilterSelected = "ComparisonFilterSelected";
    public const string ComparisonFilterUnSelected = "ComparisonFilterUnSelected";
    public const string ComparisonFilterValid = "ComparisonFilterValid";
    public const string ComparisonFilterInValid = "ComparisonFilterInValid";
    public const string ChangeSyncDirection = "ChangeSyncDirection";
    public const string ComparisonEditProjectSourceItem = "ComparisonEditProjectSourceItem";
    public const string ComparisonEditProjectTargetItem = "ComparisonEditProjectTargetItem";
    /// <summary>
    /// ComparisonSourceObject, ComparisonTargetObject and the two ComparisonEditProject values also
    /// start with Comparison, so StartsWith("Comparison") reaches past the filter and grouping
    /// values.
    /// </summary>
    public const string ComparisonSourceObject = "ComparisonSourceObject";
    public const string ComparisonTargetObject = "ComparisonTargetObject";
    public const string ResetOperationToDefault = "ResetOperationToDefault";
    public const string ExpandAll = "ExpandAll";
    public const string CollapseAll = "CollapseAll";
    public const string GenerateComparisonReport = "GenerateComparisonReport";
    public const string SortColumnsAlphabetical = "SortColumnsAlphabetical";
    public const string AddToOutput = "AddToOutput";
    public const string RemoveFilter = "RemoveFilter";
    /// <summary>
    /// CreateSubquery has a lower-case q while EditSubQuery, ExecuteSubQuery and WrapToSubQuery use
    /// Q, so an ordinal Contains("SubQuery") finds those three but not this one.
    /// </summary>
    public const string CreateSubquery = "CreateSubquery";
    public const string EditSubQuery = "EditSubQuery";
    public const string ExecuteSubQuery = "ExecuteSubQuery";
    public const string ParentQuery = "ParentQuery";
    public const string WrapToSubQuery = "WrapToSubQuery";
    public const string WrapToInsert = "WrapToInsert";
    public const string Format = "Format";
    public const string GroupBy = "GroupBy";
    public const string LeftJoin = "LeftJoin";
    public const string RightJoin = "RightJoin";
    public const string ShowTabbedEditor = "ShowTabbedEditor";
    /// <summary>
    /// Sort begins SortAsc, SortDesc, SortAlphabetically, SortByObjectType and
    /// SortColumnsAlphabetical.
    /// </summary>
    public const string SortAsc = "SortAsc";
    public const string SortDesc = "SortDesc";
    public const string SwitchTabbed = "SwitchTabbed";
    public const string InsertObjects = "InsertObjects";
    public const string ShowOptions = "ShowOptions";
    /// <summary>
    /// DesignType begins five variants, and StartsWith("DesignTypeInsert") matches both
    /// DesignTypeInsertResults and DesignTypeInsertValues.
    /// </summary>
    public const string DesignType = "DesignType";
    public const string DesignTypeSelect = "DesignTypeSelect";
    public const string DesignTypeInsertResults = "DesignTypeInsertResults";
    public const string DesignTypeInsertValues = "DesignTypeInsertValues";
    public const string DesignTypeUpdate = "DesignTypeUpdate";
    public const string DesignTypeDelete = "DesignTypeDelete";
    public const string DocumentOptions = "DocumentOptions";
    public const string ProfilerCompareHistroryResults = "ProfilerCompareHistroryResults";
    public const string ProfilerGetNewResults = "ProfilerGetNewResults";
    public const string ProfilerRemoveAllHistoryResults = "ProfilerRemoveAllHistoryResults";
    public const string ProfilerEditNodeLabel = "ProfilerEditNodeLabel";
    public const string NavigateBack = "NavigateBack";
    public const string NavigateForward = "NavigateForward";
    public const string NavigateUp = "NavigateUp";
    public const string SynchronizeWithDbExplorer = "SynchronizeWithDbExplorer";
    /// <summary>
    /// The Summary value in FeatureNames is a prefix of all three SummaryView values, while
    /// ShowSummary only ends with it.
    /// </summary>
    public const string SummaryViewData = "SummaryViewData";
    public const string SummaryViewDdl = "SummaryViewDdl";
    public const string SummaryViewProperties = "SummaryViewProperties";
}
