/// <summary>
/// Keys for tool windows and editors, as string constants. Each value equals its identifier except
/// DatabaseDiagramWindow, whose value leaves off the Window suffix.
/// </summary>
internal static class ToolWindowNames
{
    public const string DataEditor = "DataEditor";

    public const string LobEditor = "LobEditor";

    /// <summary>
    /// Same text as DiagramNames.DatabaseDiagram. The two are separate constants, so changing one
    /// leaves the other unchanged.
    /// </summary>
    public const string DatabaseDiagramWindow = "DatabaseDiagram";

    public const string ProjectManager = "ProjectManager";

    public const string Global = "Global";

    public const string MasterDetail = "MasterDetail";

    public const string CodeSnippets = "CodeSnippets";

    public const string PivotGrid = "PivotGrid";

    public const string DatabaseExplorer = "DatabaseExplorer";

    public const string SecurityManager = "SecurityManager";

    public const string SessionManager = "SessionManager";

    public const string QueryBuilder = "QueryBuilder";

    public const string Comparison = "Comparison";

    public const string Profiler = "Profiler";

    public const string ObjectViewer = "ObjectViewer";

    public const string TableEditor = "TableEditor";
}
