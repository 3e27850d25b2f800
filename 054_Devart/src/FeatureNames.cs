/// <summary>
/// Names features by strings equal to their identifiers; several match DocumentSectionNames texts.
/// </summary>
internal static class FeatureNames {
	public const string MasterDetail = "MasterDetail";
	public const string TextEditor = "TextEditor";
	public const string Project = "Project";
	public const string Standard = "Standard";
	public const string Document = "Document";
	public const string AutoTest = "AutoTest";
	/// <summary>
	/// SytaTor is a leading part of SytaTorVs, so only whole-string comparison keeps them apart.
	/// </summary>
	public const string SytaTor = "SytaTor";
	public const string DocumentCompare = "DocumentCompare";
	public const string Database = "Database";
	public const string DatabaseCompare = "DatabaseCompare";
	public const string QueryBuilder = "QueryBuilder";
	public const string Summary = "Summary";
	public const string DataEditor = "DataEditor";
	public const string LobEditor = "LobEditor";
	public const string DataReport = "DataReport";
	public const string Debugger = "Debugger";
	public const string Diagram = "Diagram";
	public const string Language = "Language";
	public const string PivotGrid = "PivotGrid";
	public const string ZalbeLia = "ZalbeLia";
	public const string CodeSnippets = "CodeSnippets";
	/// <summary>
	/// Declared internal rather than public, yet inside an internal class both give the same reach:
	/// code within the assembly.
	/// </summary>
	internal const string SytaTorVs = "SytaTorVs";
}
