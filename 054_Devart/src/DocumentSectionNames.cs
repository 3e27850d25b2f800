/// <summary>
/// Names sections, each value repeating its identifier exactly. MasterDetail, Document, DataEditor,
/// Debugger, Language and QueryBuilder hold the same text as their FeatureNames counterparts. The
/// two classes are otherwise separate, so equal text is the only thing linking them.
/// </summary>
internal static class DocumentSectionNames {
	public const string Text = "Text";
	public const string Shell = "Shell";
	public const string Smtp = "Smtp";
	public const string RestoreDocuments = "RestoreDocuments";
	public const string DbExplorer = "DbExplorer";
	public const string DdlGlobal = "DdlGlobal";
	public const string Document = "Document";
	public const string SchemaCompareDocument = "SchemaCompareDocument";
	public const string DataComparisonCommon = "DataComparisonCommon";
	public const string Diagramming = "Diagramming";
	public const string DbEditor = "DbEditor";
	public const string ObjectViewer = "ObjectViewer";
	public const string MasterDetail = "MasterDetail";
	public const string DataEditor = "DataEditor";
	public const string DataWindow = "DataWindow";
	public const string Debugger = "Debugger";
	public const string Language = "Language";
	public const string FormattingGeneral = "FormattingGeneral";
	public const string QueryBuilder = "QueryBuilder";
	/// <summary>
	/// The three ZalbeLia sections share one prefix and differ only in the suffix, so only the
	/// whole string tells them apart.
	/// </summary>
	public const string ZalbeLiaOracle = "ZalbeLiaOracle";
	public const string ZalbeLiaMySql = "ZalbeLiaMySql";
	public const string ZalbeLiaSqlServer = "ZalbeLiaSqlServer";
}
