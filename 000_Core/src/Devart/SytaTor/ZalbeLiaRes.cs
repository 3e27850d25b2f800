namespace Devart.SytaTor
{
  /// <summary>
  /// The code completion's form and option page strings that its windows read from Devart.SytaTor (the
  /// snippet manager and window, the literal editor, the rename forms, the option pages), whose resources were not
  /// shipped: each property answers its own key, the same each time.
  /// </summary>
  internal static class ZalbeLiaRes
  {
    internal static string NotificationsOptionsPage_cbEnableNotifications_Properties_Caption
    {
      get { return "NotificationsOptionsPage_cbEnableNotifications_Properties_Caption"; }
    }

    internal static string NotificationsOptionsPage_lbTriggerSuggestionMs_Text
    {
      get { return "NotificationsOptionsPage_lbTriggerSuggestionMs_Text"; }
    }

    internal static string NotificationsOptionsPage_lbTriggerSuggestion_Text
    {
      get { return "NotificationsOptionsPage_lbTriggerSuggestion_Text"; }
    }

    internal static string NotificationsOptionsPage_ohGeneralSettings_Text
    {
      get { return "NotificationsOptionsPage_ohGeneralSettings_Text"; }
    }

    internal static string RenameForm_chkComments_Text
    {
      get { return "RenameForm_chkComments_Text"; }
    }

    internal static string RenameForm_chkOverloads_Text
    {
      get { return "RenameForm_chkOverloads_Text"; }
    }

    internal static string RenameForm_chkPreview_Text
    {
      get { return "RenameForm_chkPreview_Text"; }
    }

    internal static string RenameForm_chkStrings_Text
    {
      get { return "RenameForm_chkStrings_Text"; }
    }

    internal static string RenameForm_lbLocation_Text
    {
      get { return "RenameForm_lbLocation_Text"; }
    }

    internal static string RenameForm_lbNewName_Text
    {
      get { return "RenameForm_lbNewName_Text"; }
    }

    internal static string RenameForm_this_Text
    {
      get { return "RenameForm_this_Text"; }
    }

    internal static string ZalbeLiaOptionPage_cbAutorefresh_Text
    {
      get { return "ZalbeLiaOptionPage_cbAutorefresh_Text"; }
    }

    internal static string ZalbeLiaOptionPage_cbCheckUpdatesOnStartup_Text
    {
      get { return "ZalbeLiaOptionPage_cbCheckUpdatesOnStartup_Text"; }
    }

    internal static string ZalbeLiaOptionPage_cbEnableAutoListMembers_Text
    {
      get { return "ZalbeLiaOptionPage_cbEnableAutoListMembers_Text"; }
    }

    internal static string ZalbeLiaOptionPage_cbEnableAutoParamInfo_Text
    {
      get { return "ZalbeLiaOptionPage_cbEnableAutoParamInfo_Text"; }
    }

    internal static string ZalbeLiaOptionPage_cbEnableHighlight_Text
    {
      get { return "ZalbeLiaOptionPage_cbEnableHighlight_Text"; }
    }

    internal static string ZalbeLiaOptionPage_cbEnableMemberList_Text
    {
      get { return "ZalbeLiaOptionPage_cbEnableMemberList_Text"; }
    }

    internal static string ZalbeLiaOptionPage_cbEnableNavigation_Text
    {
      get { return "ZalbeLiaOptionPage_cbEnableNavigation_Text"; }
    }

    internal static string ZalbeLiaOptionPage_cbEnableParamInfo_Text
    {
      get { return "ZalbeLiaOptionPage_cbEnableParamInfo_Text"; }
    }

    internal static string ZalbeLiaOptionPage_cbEnableQuickInfo_Text
    {
      get { return "ZalbeLiaOptionPage_cbEnableQuickInfo_Text"; }
    }

    internal static string ZalbeLiaOptionPage_cbEnableSmartTag_Text
    {
      get { return "ZalbeLiaOptionPage_cbEnableSmartTag_Text"; }
    }

    internal static string ZalbeLiaOptionPage_cbEnableSnippets_Text
    {
      get { return "ZalbeLiaOptionPage_cbEnableSnippets_Text"; }
    }

    internal static string ZalbeLiaOptionPage_cbEnableZalbeLia_Text
    {
      get { return "ZalbeLiaOptionPage_cbEnableZalbeLia_Text"; }
    }

    internal static string ZalbeLiaOptionPage_cbSmartRefresh_Text
    {
      get { return "ZalbeLiaOptionPage_cbSmartRefresh_Text"; }
    }

    internal static string ZalbeLiaOptionPage_lbRefreshPeriodMin_Text
    {
      get { return "ZalbeLiaOptionPage_lbRefreshPeriodMin_Text"; }
    }

    internal static string ZalbeLiaOptionPage_lbTriggerSuggestionMs_Text
    {
      get { return "ZalbeLiaOptionPage_lbTriggerSuggestionMs_Text"; }
    }

    internal static string ZalbeLiaOptionPage_lbTriggerSuggestion_Text
    {
      get { return "ZalbeLiaOptionPage_lbTriggerSuggestion_Text"; }
    }

    internal static string ZalbeLiaOptionPage_ohGeneralSettings_Text
    {
      get { return "ZalbeLiaOptionPage_ohGeneralSettings_Text"; }
    }

    internal static string ZalbeLiaOptionPage_ohRefresh_Text
    {
      get { return "ZalbeLiaOptionPage_ohRefresh_Text"; }
    }

    internal static string ZalbeLiaOptionPage_ohTestOptions_Text
    {
      get { return "ZalbeLiaOptionPage_ohTestOptions_Text"; }
    }

    internal static string CodeSnippetsControl_lblPreview_Text
    {
      get { return "CodeSnippetsControl_lblPreview_Text"; }
    }

    internal static string CodeSnippetsControl_btRefresh_Hint
    {
      get { return "CodeSnippetsControl_btRefresh_Hint"; }
    }

    internal static string CodeSnippetsControl_btDelete_Hint
    {
      get { return "CodeSnippetsControl_btDelete_Hint"; }
    }

    internal static string CodeSnippetsControl_btNewFolder_Hint
    {
      get { return "CodeSnippetsControl_btNewFolder_Hint"; }
    }

    internal static string CodeSnippetsControl_btPreview_Hint
    {
      get { return "CodeSnippetsControl_btPreview_Hint"; }
    }

    internal static string CodeSnippetsControl_btSnippetManager_Hint
    {
      get { return "CodeSnippetsControl_btSnippetManager_Hint"; }
    }

    internal static string CodeSnippetsControl_cbLanguageSelector_Hint
    {
      get { return "CodeSnippetsControl_cbLanguageSelector_Hint"; }
    }
  }
}
