/*
 * Defines the feature-name strings used to register and query ZalbeLia features, and registers
 * five of them for the mini tool. Features are matched by the string values, so other code must
 * repeat the value, not the constant name. For example, ActiveFormatProfileSelector tests the
 * literal "ZalbeLiaAddin", which equals Addin here.
 */
namespace Devart.SytaTor.Features
{
	using Devart.Shell;

	/// <summary>
	/// Feature name constants for ZalbeLia. Some stored names differ from the constant names,
	/// such as QuickInfoRowCountView, CollationsCompletion and TextEditorAdvanced, so look the
	/// value up rather than the member name.
	/// </summary>
	public static class ZalbeLia
	{
        /// <summary>
        /// Holds the same value as LanguageService.ActiveFormatProfile, so either constant names
        /// one feature in a container.
        /// </summary>
        public const string ActiveFormatProfile = "ActiveFormatProfile";

        public const string AdvancedKeywordCompletion = "AdvancedKeywordCompletion";
		public const string AutoFormat = "AutoFormat";
		public const string QuickInfoTableView = "QuickInfoTableView";
		public const string QuickInfoDescriptionView = "QuickInfoDescriptionView";
		public const string QuickInfoRowCountView = "QickInfoRowCountView";
		public const string CodeSnippets = "CodeSnippets";
		public const string RelevantKeywordSorting = "RelevantKeywordSorting";
		public const string AliasMapping = "AliasMapping";
		public const string IdentifierQuotation = "IdentifierQuotation";
		public const string ReverseJoins = "ReverseJoins";
		public const string InsertingParentheses = "InsertingParentheses";
		public const string AutoRefreshSuggestionsCache = "AutoRefreshSuggestionsCache";
		public const string ConvertExecToScript = "ConvertExecToScript";
		public const string GenerateObjectScript = "GenerateObjectScript";
		public const string InsertSemicolon = "InsertSemicolon";
		public const string CollationsCompletion = "DescribingCollations";
		public const string LinkedServersCompletion = "LinkedServersCompletion";
		public const string PhraseCompletion = "PhraseCompletion";
		public const string SmartTag = "SmartTag";
		public const string GoToDefinition = "GoToDefinition";
		public const string RefactorRename = "RefactorRename";
		public const string HighlightOccurances = "HighlightOccurances";
		public const string InsertStatementColumnInfo = "InsertStatementColumnInfo";
		public const string JoinCompletion = "JoinCompletion";
		public const string AdvancedTreeBuilder = "AdvancedTreeBuilder";
		public const string ColumnPicker = "ColumnPicker";
		public const string SSDTProjects = "SSDTProjects";
		public const string DocumentOutline = "DocumentOutline";
		public const string TextEditorAdvanced = "ZalbeLiaTextEditorAdvanced";
		public const string IgnoreDatabaseSuggesions = "IgnoreDatabaseSuggesions";
		public const string TabsColor = "TabsColor";
		public const string SyntaxCheck = "SyntaxCheck";
		public const string QueryContours = "QueryContours";
		public const string CodeNavigation = "CodeNavigation";
		public const string ChangeSSMSCaptionOptionsPage = "ChangeSSMSCaptionOptionsPage";
		public const string ChangeSSMSCaption = "ChangeSSMSCaption";
		/// <summary>
		/// The stored value is the uppercase "CRUD".
		/// </summary>
		public const string Crud = "CRUD";
		public const string CloseAllUnmodified = "CloseAllUnmodified";
		public const string SensitivityClassification = "SensitivityClassification";
		public const string StatementNavigation = "StatementNavigation";
		public const string RoutineCallInsertion = "RoutineCallInsertion";

		/// <summary>
		/// The QueryResultGrid names are only declared here; RegisterMiniToolFeatures adds none of
		/// them.
		/// </summary>
		public const string QueryResultGridFind = "QueryResultGridFind";
		public const string QueryResultGridAggregates = "QueryResultGridAggregates";
		public const string QueryResultGridCopyColumnNames = "QueryResultGridCopyColumnNames";
		public const string QueryResultGridCopyDataAs = "QueryResultGridCopyDataAs";
		/// <summary>
		/// Addin and Standalone carry the ZalbeLia prefix in their values.
		/// ActiveFormatProfileSelector.Invoke checks availability of this exact string to choose
		/// the path of the options page it opens.
		/// </summary>
		public const string Addin = "ZalbeLiaAddin";
		public const string Standalone = "ZalbeLiaStandalone";
		public const string ZalbeLiaSuggestionsPage = "ZalbeLiaSuggestionsPage";
		public const string AliasMappingPageAddin = "AliasMappingPageAddin";
		public const string AliasMappingPageStudio = "AliasMappingPageStudio";

        /// <summary>
        /// Registers the standalone set: Standalone, TextEditorAdvanced, the table quick-info view,
        /// the studio alias-mapping page and the suggestions page. Addin-side names such as Addin
        /// and AliasMappingPageAddin are not added by this method.
        /// </summary>
        public static void RegisterMiniToolFeatures(IFeaturesContainer features)
        {
            features.AddFeature(Standalone);
            features.AddFeature(TextEditorAdvanced);
            features.AddFeature(QuickInfoTableView);
            features.AddFeature(AliasMappingPageStudio);
            features.AddFeature(ZalbeLiaSuggestionsPage);
        }
	}
}
