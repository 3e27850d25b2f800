/// <summary>
/// Names ZalbeLia options as strings equal to their identifiers. Being internal consts, they
/// compile to literals at each use inside the assembly.
/// </summary>
internal static class ZalbeLiaOptionNames {
	public const string ValidateTableVariable = "ValidateTableVariable";
	public const string GroupColumnsByTables = "GroupColumnsByTables";
	public const string AllowCheckColumns = "AllowCheckColumns";
	public const string AllowCheckGroupedColumnsOnly = "AllowCheckGroupedColumnsOnly";
	public const string IsInsertStatement = "IsInsertStatement";
	public const string IsColumnsOwner = "IsColumnsOwner";
	public const string AutoParenthesesSuppressed = "AutoParenthesesSuppressed";
	public const string AnalyzeReference = "AnalyzeReference";
	public const string CorrelatedLocalOwners = "CorrelatedLocalOwners";
	public const string ParameterInfoAllowed = "ParameterInfoAllowed";
	public const string DeclarationExpected = "DeclarationExpected";
	public const string AllowedSmartTag = "AllowedSmartTag";
	public const string NeedSortItems = "NeedSortItems";
	public const string MultiPartIdentifierProhibited = "MultiPartIdentifierProhibited";
	/// <summary>
	/// Supported is a separate key from SupportsParametersAsMembers and SupportsClauseComplete. It
	/// is not a prefix of either, because they spell Supports.
	/// </summary>
	public const string Supported = "Supported";
	public const string SupportsParametersAsMembers = "SupportsParametersAsMembers";
	public const string SupportsClauseComplete = "SupportsClauseComplete";
}
