/*
 * Declares string keys for ZalbeLia features, options pages and host variants. Most values come
 * from nameof, so each equals its constant's own name and follows it on rename. A few are literals
 * whose text differs from the name or carries a prefix, and those must be matched by their value,
 * not their identifier.
 */
namespace Devart.SytaTor.Features
{
    public static class ZalbeLia
    {
        /// <summary>
        /// A nameof value is the constant's identifier, so renaming one of these constants also
        /// changes the key it yields.
        /// </summary>
        public const string ActiveFormatProfile = nameof(ActiveFormatProfile);
        public const string AdvancedKeywordCompletion = nameof(AdvancedKeywordCompletion);
        public const string AutoFormat = nameof(AutoFormat);
        public const string QuickInfoTableView = nameof(QuickInfoTableView);
        public const string QuickInfoDescriptionView = nameof(QuickInfoDescriptionView);
        /// <summary>
        /// Literal value that is not the constant's name; renaming the constant leaves this exact
        /// text unchanged.
        /// </summary>
        public const string QuickInfoRowCountView = "QickInfoRowCountView";
        public const string CodeSnippets = nameof(CodeSnippets);
        public const string RelevantKeywordSorting = nameof(RelevantKeywordSorting);
        public const string AliasMapping = nameof(AliasMapping);
        public const string IdentifierQuotation = nameof(IdentifierQuotation);
        public const string ReverseJoins = nameof(ReverseJoins);
        public const string InsertingParentheses = nameof(InsertingParentheses);
        public const string AutoRefreshSuggestionsCache = nameof(AutoRefreshSuggestionsCache);
        public const string ConvertExecToScript = nameof(ConvertExecToScript);
        public const string GenerateObjectScript = nameof(GenerateObjectScript);
        public const string InsertSemicolon = nameof(InsertSemicolon);
        /// <summary>
        /// The key text shares nothing with the constant name, so code comparing strings must use
        /// this literal.
        /// </summary>
        public const string CollationsCompletion = "DescribingCollations";
        public const string LinkedServersCompletion = nameof(LinkedServersCompletion);
        public const string PhraseCompletion = nameof(PhraseCompletion);
        public const string SmartTag = nameof(SmartTag);
        public const string GoToDefinition = nameof(GoToDefinition);
        public const string RefactorRename = nameof(RefactorRename);
        public const string HighlightOccurances = nameof(HighlightOccurances);
        public const string InsertStatementColumnInfo = nameof(InsertStatementColumnInfo);
        public const string JoinCompletion = nameof(JoinCompletion);
        public const string AdvancedTreeBuilder = nameof(AdvancedTreeBuilder);
        public const string ColumnPicker = nameof(ColumnPicker);
        public const string SSDTProjects = nameof(SSDTProjects);
        /// <summary>
        /// Yields the same string as SqlDocument.DocumentOutline, since both are nameof of an
        /// identically named constant.
        /// </summary>
        public const string DocumentOutline = nameof(DocumentOutline);
        /// <summary>
        /// The literal adds a ZalbeLia prefix that the constant's name lacks.
        /// </summary>
        public const string TextEditorAdvanced = "ZalbeLiaTextEditorAdvanced";
        public const string IgnoreDatabaseSuggesions = nameof(IgnoreDatabaseSuggesions);
        public const string TabsColor = nameof(TabsColor);
        public const string TabsColorOptionsPage = nameof(TabsColorOptionsPage);
        public const string SyntaxCheck = nameof(SyntaxCheck);
        public const string QueryContours = nameof(QueryContours);
        public const string CodeNavigation = nameof(CodeNavigation);
        public const string ChangeSSMSCaptionOptionsPage = nameof(ChangeSSMSCaptionOptionsPage);
        public const string ChangeSSMSCaption = nameof(ChangeSSMSCaption);
        /// <summary>
        /// Upper-case literals, so a case-sensitive comparison treats "CRUD" and "Crud" as
        /// different keys.
        /// </summary>
        public const string Crud = "CRUD";
        public const string CrudOptionsPage = "CRUDOptionsPage";
        public const string CloseAllUnmodified = nameof(CloseAllUnmodified);
        public const string SensitivityClassification = nameof(SensitivityClassification);
        public const string StatementNavigation = nameof(StatementNavigation);
        public const string QueryResultGridFind = nameof(QueryResultGridFind);
        public const string QueryResultGridAggregates = nameof(QueryResultGridAggregates);
        public const string QueryResultGridCopyColumnNames = nameof(QueryResultGridCopyColumnNames);
        public const string QueryResultGridCopyDataAs = nameof(QueryResultGridCopyDataAs);
        public const string QueryResultGridOptionsPage = nameof(QueryResultGridOptionsPage);

        /// <summary>
        /// Both host keys are literals with a ZalbeLia prefix, unlike the bare constant names Addin
        /// and Standalone.
        /// </summary>
        public const string Addin = "ZalbeLiaAddin";
        public const string Standalone = "ZalbeLiaStandalone";

        /// <summary>
        /// These page keys are literals whose text equals their constant names, but renaming a
        /// constant here does not update its value.
        /// </summary>
        public const string ZalbeLiaSuggestionsPage = "ZalbeLiaSuggestionsPage";
        public const string AliasMappingPageAddin = "AliasMappingPageAddin";
        public const string AliasMappingPageStudio = "AliasMappingPageStudio";

    }
}
