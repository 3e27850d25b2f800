namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// The code completion's UI strings that the SQL documents use, whose resources were not shipped: each property
  /// answers its own key, the same each time.
  /// </summary>
  internal static class ZalbeLiaSR
  {
    internal static string DisableCodeCompletionCmdText
    {
      get { return "DisableCodeCompletionCmdText"; }
    }

    internal static string DisableCodeCompletionCmdToolTip
    {
      get { return "DisableCodeCompletionCmdToolTip"; }
    }

    internal static string EnableCodeCompletionCmdText
    {
      get { return "EnableCodeCompletionCmdText"; }
    }

    internal static string AsteriskDeclarationCaption
    {
      get { return "AsteriskDeclarationCaption"; }
    }

    internal static string EnableCodeCompletionCmdToolTip
    {
      get { return "EnableCodeCompletionCmdToolTip"; }
    }

    internal static string EditFormatProfiles
    {
      get { return "EditFormatProfiles"; }
    }

    internal static string AskSnippetDelete
    {
      get { return "AskSnippetDelete"; }
    }

    internal static string CannotAccessFileToRename
    {
      get { return "CannotAccessFileToRename"; }
    }

    internal static string CannotCreateSnippetCodeError
    {
      get { return "CannotCreateSnippetCodeError"; }
    }

    internal static string CannotCreateSnippetDirectoryError
    {
      get { return "CannotCreateSnippetDirectoryError"; }
    }

    internal static string CannotCreateSnippetShortcutError
    {
      get { return "CannotCreateSnippetShortcutError"; }
    }

    internal static string CannotFindExpandExecStoredRoutine
    {
      get { return "CannotFindExpandExecStoredRoutine"; }
    }

    internal static string CodeSnippetController_CompoundActionName
    {
      get { return "CodeSnippetController_CompoundActionName"; }
    }

    internal static string CodeSnippets_DragingNotExists
    {
      get { return "CodeSnippets_DragingNotExists"; }
    }

    internal static string CodeSnippets_SnippetDelete
    {
      get { return "CodeSnippets_SnippetDelete"; }
    }

    internal static string CodeSnippets_TargetFolderNotExists
    {
      get { return "CodeSnippets_TargetFolderNotExists"; }
    }

    internal static string CodeSnippets_TargetInvalid
    {
      get { return "CodeSnippets_TargetInvalid"; }
    }

    internal static string CursorTooltip
    {
      get { return "CursorTooltip"; }
    }

    internal static string DatabaseTooltip
    {
      get { return "DatabaseTooltip"; }
    }

    internal static string DateTooltip
    {
      get { return "DateTooltip"; }
    }

    internal static string DeclarationNotFound
    {
      get { return "DeclarationNotFound"; }
    }

    internal static string DefinitionNotFound
    {
      get { return "DefinitionNotFound"; }
    }

    internal static string EditCompleteWordCmdText
    {
      get { return "EditCompleteWordCmdText"; }
    }

    internal static string EditCompleteWordCmdToolTip
    {
      get { return "EditCompleteWordCmdToolTip"; }
    }

    internal static string EditInsertSnippetCmdText
    {
      get { return "EditInsertSnippetCmdText"; }
    }

    internal static string EditInsertSnippetCmdTooltip
    {
      get { return "EditInsertSnippetCmdTooltip"; }
    }

    internal static string EditListMembersCmdText
    {
      get { return "EditListMembersCmdText"; }
    }

    internal static string EditListMembersCmdToolTip
    {
      get { return "EditListMembersCmdToolTip"; }
    }

    internal static string EditParameterInfoCmdText
    {
      get { return "EditParameterInfoCmdText"; }
    }

    internal static string EditParameterInfoCmdToolTip
    {
      get { return "EditParameterInfoCmdToolTip"; }
    }

    internal static string EditQuickInfoCmdText
    {
      get { return "EditQuickInfoCmdText"; }
    }

    internal static string EditQuickInfoCmdToolTip
    {
      get { return "EditQuickInfoCmdToolTip"; }
    }

    internal static string GotoBeginEndCmdText
    {
      get { return "GotoBeginEndCmdText"; }
    }

    internal static string GotoBeginEndCmdToolTip
    {
      get { return "GotoBeginEndCmdToolTip"; }
    }

    internal static string GotoBraceCmdText
    {
      get { return "GotoBraceCmdText"; }
    }

    internal static string GotoBraceCmdToolTip
    {
      get { return "GotoBraceCmdToolTip"; }
    }

    internal static string GotoDeclarationCmdText
    {
      get { return "GotoDeclarationCmdText"; }
    }

    internal static string GotoDeclarationCmdToolTip
    {
      get { return "GotoDeclarationCmdToolTip"; }
    }

    internal static string GotoDefinitionCmdText
    {
      get { return "GotoDefinitionCmdText"; }
    }

    internal static string GotoDefinitionCmdToolTip
    {
      get { return "GotoDefinitionCmdToolTip"; }
    }

    internal static string InsertIntoDocumentCmdText
    {
      get { return "InsertIntoDocumentCmdText"; }
    }

    internal static string InsertIntoDocumentCmdTooltip
    {
      get { return "InsertIntoDocumentCmdTooltip"; }
    }

    internal static string InvalidSnippet
    {
      get { return "InvalidSnippet"; }
    }

    internal static string LiteralExistsError
    {
      get { return "LiteralExistsError"; }
    }

    internal static string LiteralIdEmptyError
    {
      get { return "LiteralIdEmptyError"; }
    }

    internal static string LoadingNotification
    {
      get { return "LoadingNotification"; }
    }

    internal static string NoSuggestionsNotification
    {
      get { return "NoSuggestionsNotification"; }
    }

    internal static string NavigatingToSyntaxPair
    {
      get { return "NavigatingToSyntaxPair"; }
    }

    internal static string RefactoringController_CompoundActionName
    {
      get { return "RefactoringController_CompoundActionName"; }
    }

    internal static string SpecifyNewName
    {
      get { return "SpecifyNewName"; }
    }

    internal static string RefactoringImpossibleDueToError
    {
      get { return "RefactoringImpossibleDueToError"; }
    }

    internal static string ShortcutToPreviewChanges
    {
      get { return "ShortcutToPreviewChanges"; }
    }

    internal static string ClickToPreviewChanges
    {
      get { return "ClickToPreviewChanges"; }
    }

    internal static string NoSymbolToRename
    {
      get { return "NoSymbolToRename"; }
    }

    internal static string QuickInfoRowCount
    {
      get { return "QuickInfoRowCount"; }
    }

    internal static string ResetSuggestionsCmdText
    {
      get { return "ResetSuggestionsCmdText"; }
    }

    internal static string ResetSuggestionsToolTip
    {
      get { return "ResetSuggestionsToolTip"; }
    }

    internal static string ResolvingReferencesMessage
    {
      get { return "ResolvingReferencesMessage"; }
    }

    internal static string ServerTooltip
    {
      get { return "ServerTooltip"; }
    }

    internal static string SmartTagWindow_lbText_ExpandAsterix
    {
      get { return "SmartTagWindow_lbText_ExpandAsterix"; }
    }

    internal static string SmartTagWindow_lbText_ExpandExecStatement
    {
      get { return "SmartTagWindow_lbText_ExpandExecStatement"; }
    }

    internal static string SmartTagWindow_lbText_ExpandInsertStatement
    {
      get { return "SmartTagWindow_lbText_ExpandInsertStatement"; }
    }

    internal static string SmartTagWindow_lbText_ExpandRoutineBody
    {
      get { return "SmartTagWindow_lbText_ExpandRoutineBody"; }
    }

    internal static string SmartTagWindow_lbText_ExpandUpdateStatement
    {
      get { return "SmartTagWindow_lbText_ExpandUpdateStatement"; }
    }

    internal static string SmartTagWindow_lbText_InsertSnippet
    {
      get { return "SmartTagWindow_lbText_InsertSnippet"; }
    }

    internal static string SmartTagWindow_lbText_LoadingColumns
    {
      get { return "SmartTagWindow_lbText_LoadingColumns"; }
    }

    internal static string SmartTagWindow_lbText_LoadingExpandExecStatement
    {
      get { return "SmartTagWindow_lbText_LoadingExpandExecStatement"; }
    }

    internal static string SmartTagWindow_lbText_LoadingExpandRoutineBody
    {
      get { return "SmartTagWindow_lbText_LoadingExpandRoutineBody"; }
    }

    internal static string SnippetExists
    {
      get { return "SnippetExists"; }
    }

    internal static string SnippetWasModifiedWarning
    {
      get { return "SnippetWasModifiedWarning"; }
    }

    internal static string SubstitutionTypePredefined
    {
      get { return "SubstitutionTypePredefined"; }
    }

    internal static string SubstitutionTypeUser
    {
      get { return "SubstitutionTypeUser"; }
    }

    internal static string TimeTooltip
    {
      get { return "TimeTooltip"; }
    }

    internal static string TogglePreviewCmdText
    {
      get { return "TogglePreviewCmdText"; }
    }

    internal static string TogglePreviewCmdTooltip
    {
      get { return "TogglePreviewCmdTooltip"; }
    }

    internal static string LoginTooltip
    {
      get { return "LoginTooltip"; }
    }

    internal static string UserTooltip
    {
      get { return "UserTooltip"; }
    }

    internal static string ViewCodeSnippetsCmdText
    {
      get { return "ViewCodeSnippetsCmdText"; }
    }

    internal static string ViewCodeSnippetsCmdToolTip
    {
      get { return "ViewCodeSnippetsCmdToolTip"; }
    }

    internal static string ViewSnippetManagerCmdText
    {
      get { return "ViewSnippetManagerCmdText"; }
    }

    internal static string ViewSnippetManagerCmdTooltip
    {
      get { return "ViewSnippetManagerCmdTooltip"; }
    }

    internal static string ZalbeLiaAdvancedPage_QuoteAllways
    {
      get { return "ZalbeLiaAdvancedPage_QuoteAllways"; }
    }

    internal static string ZalbeLiaAdvancedPage_QuoteIdentifiers
    {
      get { return "ZalbeLiaAdvancedPage_QuoteIdentifiers"; }
    }

    internal static string ZalbeLiaAdvancedPage_QuoteWhenIntersectsWithReserved
    {
      get { return "ZalbeLiaAdvancedPage_QuoteWhenIntersectsWithReserved"; }
    }

    internal static string ZalbeLiaAdvancedPage_QuoteWhenNeeded
    {
      get { return "ZalbeLiaAdvancedPage_QuoteWhenNeeded"; }
    }

    internal static string ZalbeLiaAdvancedPage_WithDatabaseExample
    {
      get { return "ZalbeLiaAdvancedPage_WithDatabaseExample"; }
    }

    internal static string ZalbeLiaAdvancedPage_WithDatabaseName
    {
      get { return "ZalbeLiaAdvancedPage_WithDatabaseName"; }
    }

    internal static string ZalbeLiaAdvancedPage_WithSchemaExample
    {
      get { return "ZalbeLiaAdvancedPage_WithSchemaExample"; }
    }

    internal static string ZalbeLiaAdvancedPage_WithSchemaName
    {
      get { return "ZalbeLiaAdvancedPage_WithSchemaName"; }
    }

    internal static string ZalbeLiaAdvancedPage_WithTableExample
    {
      get { return "ZalbeLiaAdvancedPage_WithTableExample"; }
    }

    internal static string ZalbeLiaAdvancedPage_WithTableName
    {
      get { return "ZalbeLiaAdvancedPage_WithTableName"; }
    }

    internal static string ZalbeLiaOptionPage_EnableCodeCompeltionText
    {
      get { return "ZalbeLiaOptionPage_EnableCodeCompeltionText"; }
    }

    internal static string EditCodeCompletionBar_DisplayName
    {
      get { return "EditCodeCompletionBar_DisplayName"; }
    }

    internal static string RefreshSuggestionsCmdText
    {
      get { return "RefreshSuggestionsCmdText"; }
    }

    internal static string RefreshSuggestionsCmdToolTip
    {
      get { return "RefreshSuggestionsCmdToolTip"; }
    }
  }
}
