namespace Devart.SytaTor
{
    /// <summary>
    /// Features of Dev Tools products.
    /// </summary>
    public class Features
    {
        // FEATURES NAMES

        /// <summary>
        /// Name of ObjectEditors feature
        /// </summary>
        public const string ObjectEditors = "ObjectEditors";

        /// <summary>
        /// Name of LobViewerSpatial feature
        /// </summary>
        public const string LobViewerSpatial = "LobViewerSpatial";

        /// <summary>
        /// Name of TableMaintenance feature
        /// </summary>
        public const string TableMaintenance = "Tablemaintenance";

        /// <summary>
        /// Name of ImportSettings feature
        /// </summary>
        public const string ImportSettings = "ImportSettings";

        /// <summary>
        /// Name of AdvancedFormatting feature
        /// </summary>
        public const string AdvancedFormatting = "AdvancedFormatting";

        /// <summary>
        /// Name of AdvancedKeywordCompletion feature
        /// </summary>
        public const string AdvancedKeywordCompletion = "AdvancedKeywordCompletion";

        /// <summary>
        /// Name of AutoFormat feature
        /// </summary>
        public const string AutoFormat = "AutoFormat";

        /// <summary>
        /// Name of QuickInfoTableView feature
        /// </summary>
        public const string QuickInfoTableView = "QuickInfoTableView";

        /// <summary>
        /// Name of QuickInfoDescriptionView feature
        /// </summary>
        public const string QuickInfoDescriptionView = "QuickInfoDescriptionView";

        /// <summary>
        /// Name of DocumentHistory feature
        /// </summary>
        public const string DocumentHistory = "DocumentHistory";

        /// <summary>
        /// Name of CodeSnippets feature
        /// </summary>
        public const string CodeSnippets = "CodeSnippets";

        /// <summary>
        /// Name of RelevantKeywordSorting feature
        /// </summary>
        public const string RelevantKeywordSorting = "RelevantKeywordSorting";

        /// <summary>
        /// Name of AliasMapping feature
        /// </summary>
        public const string AliasMapping = "AliasMapping";

        /// <summary>
        /// Name of IdentifierQuotation feature
        /// </summary>
        public const string IdentifierQuotation = "IdentifierQuotation";

        /// <summary>
        /// Name of AutoRefreshSuggestionsCache feature
        /// </summary>
        public const string AutoRefreshSuggestionsCache = "AutoRefreshSuggestionsCache";

        /// <summary>
        /// Name of ConvertExecToScript feature
        /// </summary>
        public const string ConvertExecToScript = "ConvertExecToScript";

        /// <summary>
        /// Name of InsertSemicolon feature
        /// </summary>
        public const string InsertSemicolon = "InsertSemicolon";

        /// <summary>
        /// Name of CollationsCompletion feature
        /// </summary>
        public const string CollationsCompletion = "DescribingCollations";

        /// <summary>
        /// Name of LinkedServersCompletion feature
        /// </summary>
        public const string LinkedServersCompletion = "LinkedServersCompletion";

        /// <summary>
        /// Name of PhraseCompletion feature
        /// </summary>
        public const string PhraseCompletion = "PhraseCompletion";

        /// <summary>
        /// Name of SmartTag feature
        /// </summary>
        public const string SmartTag = "SmartTag";

        /// <summary>
        /// Name of GoToDefinition feature
        /// </summary>
        public const string GoToDefinition = "GoToDefinition";

        /// <summary>
        /// Name of RefactorRename feature
        /// </summary>
        public const string RefactorRename = "RefactorRename";

        /// <summary>
        /// Name of OccurenceHighlighter feature
        /// </summary>
        public const string HighlightOccurances = "HighlightOccurances";

        /// <summary>
        /// Name of JoinCompletion feature
        /// </summary>
        public const string JoinCompletion = "JoinCompletion";

        /// <summary>
        /// Name of AdvancedTreeBuilder feature
        /// </summary>
        public const string AdvancedTreeBuilder = "AdvancedTreeBuilder";

        /// <summary>
        /// Name of ColumnPicker feature
        /// </summary>
        public const string ColumnPicker = "ColumnPicker";

        /// <summary>
        /// Name of SSDT Projects feature
        /// </summary>
        public const string SSDTProjects = "SSDTProjects";

        /// <summary>
        /// Name of DocumentOutline feature
        /// </summary>
        public const string DocumentOutline = "DocumentOutline";
    }
}
