namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// The code completion options' UI strings, whose resources were not shipped: each property
  /// answers its own key, the same each time.
  /// </summary>
  internal static class ZalbeLiaRes
  {
    /// <summary>The alias map's entry that names no alias.</summary>
    internal static string AliasOptionsPage_noAlias
    {
      get { return "AliasOptionsPage_noAlias"; }
    }

    internal static string MemberListWindow_lbNotification_Text
    {
      get { return "MemberListWindow_lbNotification_Text"; }
    }

    internal static string MemberListWindow_slComparisonLink_Text
    {
      get { return "MemberListWindow_slComparisonLink_Text"; }
    }

    internal static string CodeSnippetsControl_lblPreview_Text
    {
      get { return "CodeSnippetsControl_lblPreview_Text"; }
    }

    internal static string GeneralOptionPage_cbCheckUpdatesOnStartup_Properties_Caption
    {
      get { return "GeneralOptionPage_cbCheckUpdatesOnStartup_Properties_Caption"; }
    }

    internal static string GeneralOptionPage_cbEnableAnalytics_Properties_Caption
    {
      get { return "GeneralOptionPage_cbEnableAnalytics_Properties_Caption"; }
    }

    internal static string GeneralOptionPage_cbEnableAutoListMembers_Properties_Caption
    {
      get { return "GeneralOptionPage_cbEnableAutoListMembers_Properties_Caption"; }
    }

    internal static string GeneralOptionPage_cbEnableAutoParamInfo_Properties_Caption
    {
      get { return "GeneralOptionPage_cbEnableAutoParamInfo_Properties_Caption"; }
    }

    internal static string GeneralOptionPage_cbEnableDocumentHistory_Properties_Caption
    {
      get { return "GeneralOptionPage_cbEnableDocumentHistory_Properties_Caption"; }
    }

    internal static string GeneralOptionPage_cbEnableHighlight_Properties_Caption
    {
      get { return "GeneralOptionPage_cbEnableHighlight_Properties_Caption"; }
    }

    internal static string GeneralOptionPage_cbEnableMemberList_Properties_Caption
    {
      get { return "GeneralOptionPage_cbEnableMemberList_Properties_Caption"; }
    }

    internal static string GeneralOptionPage_cbEnableNavigation_Properties_Caption
    {
      get { return "GeneralOptionPage_cbEnableNavigation_Properties_Caption"; }
    }

    internal static string GeneralOptionPage_cbEnableParamInfo_Properties_Caption
    {
      get { return "GeneralOptionPage_cbEnableParamInfo_Properties_Caption"; }
    }

    internal static string GeneralOptionPage_cbEnableQuickInfo_Properties_Caption
    {
      get { return "GeneralOptionPage_cbEnableQuickInfo_Properties_Caption"; }
    }

    internal static string GeneralOptionPage_cbEnableSmartTag_Properties_Caption
    {
      get { return "GeneralOptionPage_cbEnableSmartTag_Properties_Caption"; }
    }

    internal static string GeneralOptionPage_cbEnableSnippets_Properties_Caption
    {
      get { return "GeneralOptionPage_cbEnableSnippets_Properties_Caption"; }
    }

    internal static string GeneralOptionPage_cbEnableZalbeLia_Properties_Caption
    {
      get { return "GeneralOptionPage_cbEnableZalbeLia_Properties_Caption"; }
    }

    internal static string GeneralOptionPage_lbTriggerSuggestionMs_Text
    {
      get { return "GeneralOptionPage_lbTriggerSuggestionMs_Text"; }
    }

    internal static string GeneralOptionPage_lbTriggerSuggestion_Text
    {
      get { return "GeneralOptionPage_lbTriggerSuggestion_Text"; }
    }

    internal static string GeneralOptionPage_ohGeneralSettings_Text
    {
      get { return "GeneralOptionPage_ohGeneralSettings_Text"; }
    }

    internal static string GeneralOptionPage_ohTestOptions_Text
    {
      get { return "GeneralOptionPage_ohTestOptions_Text"; }
    }

    internal static string LiteralEditorForm_btCancel_Text
    {
      get { return "LiteralEditorForm_btCancel_Text"; }
    }

    internal static string LiteralEditorForm_btOk_Text
    {
      get { return "LiteralEditorForm_btOk_Text"; }
    }

    internal static string LiteralEditorForm_lbDescription_Text
    {
      get { return "LiteralEditorForm_lbDescription_Text"; }
    }

    internal static string LiteralEditorForm_lbName_Text
    {
      get { return "LiteralEditorForm_lbName_Text"; }
    }

    internal static string LiteralEditorForm_lbValue_Text
    {
      get { return "LiteralEditorForm_lbValue_Text"; }
    }

    internal static string LiteralEditorForm_this_Text
    {
      get { return "LiteralEditorForm_this_Text"; }
    }

    internal static string RenamePreviewForm_lbPreview_Text
    {
      get { return "RenamePreviewForm_lbPreview_Text"; }
    }

    internal static string RenamePreviewForm_this_Text
    {
      get { return "RenamePreviewForm_this_Text"; }
    }

    internal static string SnippetManagerForm_btAddLiteral_Text
    {
      get { return "SnippetManagerForm_btAddLiteral_Text"; }
    }

    internal static string SnippetManagerForm_btChangeLocation_Text
    {
      get { return "SnippetManagerForm_btChangeLocation_Text"; }
    }

    internal static string SnippetManagerForm_btClose_Text
    {
      get { return "SnippetManagerForm_btClose_Text"; }
    }

    internal static string SnippetManagerForm_btEditLiteral_Text
    {
      get { return "SnippetManagerForm_btEditLiteral_Text"; }
    }

    internal static string SnippetManagerForm_btRemoveLiteral_Text
    {
      get { return "SnippetManagerForm_btRemoveLiteral_Text"; }
    }

    internal static string SnippetManagerForm_cbLanguageSelector_Hint
    {
      get { return "SnippetManagerForm_cbLanguageSelector_Hint"; }
    }

    internal static string SnippetManagerForm_lbDescription_Text
    {
      get { return "SnippetManagerForm_lbDescription_Text"; }
    }

    internal static string SnippetManagerForm_lbLiterals_Text
    {
      get { return "SnippetManagerForm_lbLiterals_Text"; }
    }

    internal static string SnippetManagerForm_lbLocation_Text
    {
      get { return "SnippetManagerForm_lbLocation_Text"; }
    }

    internal static string SnippetManagerForm_lbShortcut_Text
    {
      get { return "SnippetManagerForm_lbShortcut_Text"; }
    }

    internal static string SnippetManagerForm_lbText_Text
    {
      get { return "SnippetManagerForm_lbText_Text"; }
    }

    internal static string SnippetManagerForm_lbTitle_Text
    {
      get { return "SnippetManagerForm_lbTitle_Text"; }
    }

    internal static string SnippetManagerForm_miCancel_Caption
    {
      get { return "SnippetManagerForm_miCancel_Caption"; }
    }

    internal static string SnippetManagerForm_miCancel_Hint
    {
      get { return "SnippetManagerForm_miCancel_Hint"; }
    }

    internal static string SnippetManagerForm_miDelete_Caption
    {
      get { return "SnippetManagerForm_miDelete_Caption"; }
    }

    internal static string SnippetManagerForm_miDelete_Hint
    {
      get { return "SnippetManagerForm_miDelete_Hint"; }
    }

    internal static string SnippetManagerForm_miNewFolder_Caption
    {
      get { return "SnippetManagerForm_miNewFolder_Caption"; }
    }

    internal static string SnippetManagerForm_miNewFolder_Hint
    {
      get { return "SnippetManagerForm_miNewFolder_Hint"; }
    }

    internal static string SnippetManagerForm_miNewSnippet_Caption
    {
      get { return "SnippetManagerForm_miNewSnippet_Caption"; }
    }

    internal static string SnippetManagerForm_miNewSnippet_Hint
    {
      get { return "SnippetManagerForm_miNewSnippet_Hint"; }
    }

    internal static string SnippetManagerForm_miRefresh_Caption
    {
      get { return "SnippetManagerForm_miRefresh_Caption"; }
    }

    internal static string SnippetManagerForm_miRefresh_Hint
    {
      get { return "SnippetManagerForm_miRefresh_Hint"; }
    }

    internal static string SnippetManagerForm_miSave_Caption
    {
      get { return "SnippetManagerForm_miSave_Caption"; }
    }

    internal static string SnippetManagerForm_miSave_Hint
    {
      get { return "SnippetManagerForm_miSave_Hint"; }
    }

    internal static string SnippetManagerForm_miShare_Caption
    {
      get { return "SnippetManagerForm_miShare_Caption"; }
    }

    internal static string SnippetManagerForm_miShare_Hint
    {
      get { return "SnippetManagerForm_miShare_Hint"; }
    }

    internal static string SnippetManagerForm_this_Text
    {
      get { return "SnippetManagerForm_this_Text"; }
    }

    internal static string SuggestionsOptionPage_cbAutorefresh_Properties_Caption
    {
      get { return "SuggestionsOptionPage_cbAutorefresh_Properties_Caption"; }
    }

    internal static string SuggestionsOptionPage_cbIgnoreDatabases_Properties_Caption
    {
      get { return "SuggestionsOptionPage_cbIgnoreDatabases_Properties_Caption"; }
    }

    internal static string SuggestionsOptionPage_lbNoteIgnoreDatabase_Text
    {
      get { return "SuggestionsOptionPage_lbNoteIgnoreDatabase_Text"; }
    }

    internal static string SuggestionsOptionPage_lbRefreshPeriodMin_Text
    {
      get { return "SuggestionsOptionPage_lbRefreshPeriodMin_Text"; }
    }

    internal static string SuggestionsOptionPage_ohGeneralSettings_Text
    {
      get { return "SuggestionsOptionPage_ohGeneralSettings_Text"; }
    }

    internal static string SuggestionsOptionPage_ohRefresh_Text
    {
      get { return "SuggestionsOptionPage_ohRefresh_Text"; }
    }

    internal static string ZalbeLiaAdvancedOptionPage_chkInsertingParentheses_Text
    {
      get { return "ZalbeLiaAdvancedOptionPage_chkInsertingParentheses_Text"; }
    }

    internal static string ZalbeLiaAdvancedOptionPage_chkQualifyColumnNameWithAlias_Text
    {
      get { return "ZalbeLiaAdvancedOptionPage_chkQualifyColumnNameWithAlias_Text"; }
    }

    internal static string ZalbeLiaAdvancedOptionPage_chkQualifyColumnName_Text
    {
      get { return "ZalbeLiaAdvancedOptionPage_chkQualifyColumnName_Text"; }
    }

    internal static string ZalbeLiaAdvancedOptionPage_chkReverseOrderInJoinCondition_Text
    {
      get { return "ZalbeLiaAdvancedOptionPage_chkReverseOrderInJoinCondition_Text"; }
    }

    internal static string ZalbeLiaAdvancedOptionPage_lbSettings_Text
    {
      get { return "ZalbeLiaAdvancedOptionPage_lbSettings_Text"; }
    }

    internal static string ZalbeLiaAliasOptionsPage_cbEnableAliasGenerator_Text
    {
      get { return "ZalbeLiaAliasOptionsPage_cbEnableAliasGenerator_Text"; }
    }

    internal static string ZalbeLiaAliasOptionsPage_cbExcludeNamePrefixes_Text
    {
      get { return "ZalbeLiaAliasOptionsPage_cbExcludeNamePrefixes_Text"; }
    }

    internal static string ZalbeLiaAliasOptionsPage_cbExcludeNames_Text
    {
      get { return "ZalbeLiaAliasOptionsPage_cbExcludeNames_Text"; }
    }

    internal static string ZalbeLiaAliasOptionsPage_cbGenerateASClause_Text
    {
      get { return "ZalbeLiaAliasOptionsPage_cbGenerateASClause_Text"; }
    }

    internal static string ZalbeLiaAliasOptionsPage_cbGenerateAliasesInUpperCase_Text
    {
      get { return "ZalbeLiaAliasOptionsPage_cbGenerateAliasesInUpperCase_Text"; }
    }

    internal static string ZalbeLiaAliasOptionsPage_lbSettings_Text
    {
      get { return "ZalbeLiaAliasOptionsPage_lbSettings_Text"; }
    }

    internal static string ZalbeLiaListMembersOptionsPage_cbAutoSelectItems_Properties_Caption
    {
      get { return "ZalbeLiaListMembersOptionsPage_cbAutoSelectItems_Properties_Caption"; }
    }

    internal static string ZalbeLiaListMembersOptionsPage_cbBreakOnCommit_Properties_Caption
    {
      get { return "ZalbeLiaListMembersOptionsPage_cbBreakOnCommit_Properties_Caption"; }
    }

    internal static string ZalbeLiaListMembersOptionsPage_cbCamelCase_Properties_Caption
    {
      get { return "ZalbeLiaListMembersOptionsPage_cbCamelCase_Properties_Caption"; }
    }

    internal static string ZalbeLiaListMembersOptionsPage_cbEnableAutoCommit_Properties_Caption
    {
      get { return "ZalbeLiaListMembersOptionsPage_cbEnableAutoCommit_Properties_Caption"; }
    }

    internal static string ZalbeLiaListMembersOptionsPage_cbMatch_Properties_Caption
    {
      get { return "ZalbeLiaListMembersOptionsPage_cbMatch_Properties_Caption"; }
    }

    internal static string ZalbeLiaListMembersOptionsPage_cbSortByRelevance_Properties_Caption
    {
      get { return "ZalbeLiaListMembersOptionsPage_cbSortByRelevance_Properties_Caption"; }
    }

    internal static string ZalbeLiaListMembersOptionsPage_cbUseTab_Properties_Caption
    {
      get { return "ZalbeLiaListMembersOptionsPage_cbUseTab_Properties_Caption"; }
    }

    internal static string ZalbeLiaListMembersOptionsPage_cbUseWhitespace_Properties_Caption
    {
      get { return "ZalbeLiaListMembersOptionsPage_cbUseWhitespace_Properties_Caption"; }
    }

    internal static string ZalbeLiaListMembersOptionsPage_lbCommitSelection_Text
    {
      get { return "ZalbeLiaListMembersOptionsPage_lbCommitSelection_Text"; }
    }

    internal static string ZalbeLiaListMembersOptionsPage_lbFilteringRule_Text
    {
      get { return "ZalbeLiaListMembersOptionsPage_lbFilteringRule_Text"; }
    }

    internal static string ZalbeLiaListMembersOptionsPage_lbSettings_Text
    {
      get { return "ZalbeLiaListMembersOptionsPage_lbSettings_Text"; }
    }
  }
}
