/// <summary>
/// Gathers the string keys for menus, popup menus, toolbars and windows as compile-time constants.
/// Each value is the constant's own identifier spelled exactly, except SqlDatabaseDiagramWindow,
/// whose value leaves off the Window suffix. Because the fields are const, every use compiles to
/// the literal text itself.
/// </summary>
internal static class MenuAndWindowNames
{
    public const string MenuData = "MenuData";

    public const string SetValue = "SetValue";

    public const string QuickFilter = "QuickFilter";

    public const string DataLayout = "DataLayout";

    public const string DataViewPopupMenu = "DataViewPopupMenu";

    public const string ExportDataAsInserts = "ExportDataAsInserts";

    public const string DataReport = "DataReport";

    public const string CenterInForm = "CenterInForm";

    public const string PopupVirtualRelations = "PopupVirtualRelations";

    public const string DataImportTableColumnsPopup = "DataImportTableColumnsPopup";

    public const string MenuFileRecentProjects = "MenuFileRecentProjects";

    public const string MenuProject = "MenuProject";

    public const string MenuMoveToProject = "MenuMoveToProject";

    public const string ToolbarProject = "ToolbarProject";

    /// <summary>
    /// Its value is "SqlDatabaseDiagram", not its identifier, so it is the same text as
    /// DiagramNames.SqlDatabaseDiagram. The two are separate constants, and changing one leaves the
    /// other as it was.
    /// </summary>
    public const string SqlDatabaseDiagramWindow = "SqlDatabaseDiagram";

    /// <summary>
    /// The CR-prefixed keys start here and run through CRSkinsMenu. More appear further down:
    /// CRDebugMenu, CRDebugWindowsMenu, the database, SQL, query and table menus, and
    /// CRMenuDatabaseNew.
    /// </summary>
    public const string CRMainMenu = "CRMainMenu";

    public const string CRFileMenu = "CRFileMenu";

    public const string CRFileNew = "CRFileNew";

    public const string CRRecentFilesMenu = "CRRecentFilesMenu";

    public const string CREditMenu = "CREditMenu";

    public const string CRFindReplaceMenu = "CRFindReplaceMenu";

    public const string CRHelpMenu = "CRHelpMenu";

    public const string CRToolsMenu = "CRToolsMenu";

    public const string CRViewMenu = "CRViewMenu";

    public const string CRViewOtherWindowsMenu = "CRViewOtherWindowsMenu";

    public const string CRViewToolbarsMenu = "CRViewToolbarsMenu";

    public const string CRWindowMenu = "CRWindowMenu";

    public const string CRSkinsMenu = "CRSkinsMenu";

    /// <summary>
    /// Keys with the Popup prefix are spread through the class rather than grouped together. The
    /// compiler checks identifiers for uniqueness but never checks string values, so search the
    /// whole class before adding a value that might already exist.
    /// </summary>
    public const string PopupDocumentWindow = "PopupDocumentWindow";

    public const string PopupPlainTextEditor = "PopupPlainTextEditor";

    public const string PopupRecentFiles = "PopupRecentFiles";

    public const string PopupRedoList = "PopupRedoList";

    public const string PopupToolWindow = "PopupToolWindow";

    public const string PopupUndoList = "PopupUndoList";

    public const string ToolbarStandard = "ToolbarStandard";

    public const string CRDebugMenu = "CRDebugMenu";

    public const string CRDebugWindowsMenu = "CRDebugWindowsMenu";

    /// <summary>
    /// The unprefixed keys from Debug through Tools are short words. SQL keeps its all-capital
    /// spelling in both the identifier and the value.
    /// </summary>
    public const string Debug = "Debug";

    public const string Connection = "Connection";

    public const string Query = "Query";

    public const string SQL = "SQL";

    public const string Compare = "Compare";

    public const string Parameters = "Parameters";

    public const string Tools = "Tools";

    public const string PopupNewObject = "PopupNewObject";

    public const string TableColumnsPopup = "TableColumnsPopup";

    public const string TableIndexesPopup = "TableIndexesPopup";

    public const string TableConstraintsPopup = "TableConstraintsPopup";

    public const string RelationPopup = "RelationPopup";

    public const string TableControlPopup = "TableControlPopup";

    public const string TitlePopup = "TitlePopup";

    public const string PopupDocumentComparison = "PopupDocumentComparison";

    public const string PopupToolbarFilter = "PopupToolbarFilter";

    public const string PopupQueryProfiler = "PopupQueryProfiler";

    /// <summary>
    /// The two Profiler keys give their values letter for letter as their identifiers,
    /// ProfilerLineWidthesBy included.
    /// </summary>
    public const string ProfilerCostBy = "ProfilerCostBy";

    public const string ProfilerLineWidthesBy = "ProfilerLineWidthesBy";

    public const string PopupToolbarDesignType = "PopupToolbarDesignType";

    public const string MenuDesignType = "MenuDesignType";

    public const string CRDatabaseMenu = "CRDatabaseMenu";

    public const string CRSqlMenu = "CRSqlMenu";

    public const string CRQueryMenu = "CRQueryMenu";

    public const string CRTableMenu = "CRTableMenu";

    public const string MenuCompare = "MenuCompare";

    public const string MenuCompareFilter = "MenuCompareFilter";

    public const string MenuPopupCompareGroupBy = "MenuPopupCompareGroupBy";

    public const string MenuPopupCompareFilter = "MenuPopupCompareFilter";

    public const string MenuPopupEditObject = "MenuPopupEditObject";

    /// <summary>
    /// This is the last key in the class. A new key has no required position, since nothing here
    /// depends on the order of declaration.
    /// </summary>
    public const string CRMenuDatabaseNew = "CRMenuDatabaseNew";
}
