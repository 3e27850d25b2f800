namespace Devart.Shell
{
  /// <summary>
  /// The strings of Devart.Shell.ShellRes (078_Devart/src/Devart/Shell/ShellRes.Designer.cs) that the shell reads and that file does not hold,
  /// looked up in the same resource set.
  /// </summary>
  internal partial class ShellRes
  {
    internal static string CacheLoadErrorForm_btClose_Text
    {
      get { return ResourceManager.GetString("CacheLoadErrorForm_btClose_Text", resourceCulture); }
    }

    internal static string CacheLoadErrorForm_btSendReport_Text
    {
      get { return ResourceManager.GetString("CacheLoadErrorForm_btSendReport_Text", resourceCulture); }
    }

    internal static string EmailInfoForm_btCancel_Text
    {
      get { return ResourceManager.GetString("EmailInfoForm_btCancel_Text", resourceCulture); }
    }

    internal static string EmailInfoForm_btOk_Text
    {
      get { return ResourceManager.GetString("EmailInfoForm_btOk_Text", resourceCulture); }
    }

    internal static string EmailInfoForm_this_Text
    {
      get { return ResourceManager.GetString("EmailInfoForm_this_Text", resourceCulture); }
    }

    internal static string EnvShortcutOptionsPage_btAssign_Text
    {
      get { return ResourceManager.GetString("EnvShortcutOptionsPage_btAssign_Text", resourceCulture); }
    }

    internal static string EnvShortcutOptionsPage_btRemove_Text
    {
      get { return ResourceManager.GetString("EnvShortcutOptionsPage_btRemove_Text", resourceCulture); }
    }

    internal static string EnvShortcutOptionsPage_btReset_Text
    {
      get { return ResourceManager.GetString("EnvShortcutOptionsPage_btReset_Text", resourceCulture); }
    }

    internal static string EnvShortcutOptionsPage_btShowTable_Text
    {
      get { return ResourceManager.GetString("EnvShortcutOptionsPage_btShowTable_Text", resourceCulture); }
    }

    internal static string EnvShortcutOptionsPage_lbCommandSearch_Text
    {
      get { return ResourceManager.GetString("EnvShortcutOptionsPage_lbCommandSearch_Text", resourceCulture); }
    }

    internal static string EnvShortcutOptionsPage_lbContext_Text
    {
      get { return ResourceManager.GetString("EnvShortcutOptionsPage_lbContext_Text", resourceCulture); }
    }

    internal static string EnvShortcutOptionsPage_lbSchemeText_Text
    {
      get { return ResourceManager.GetString("EnvShortcutOptionsPage_lbSchemeText_Text", resourceCulture); }
    }

    internal static string EnvShortcutOptionsPage_lbSelected_Text
    {
      get { return ResourceManager.GetString("EnvShortcutOptionsPage_lbSelected_Text", resourceCulture); }
    }

    internal static string EnvShortcutOptionsPage_lbShortCut_Text
    {
      get { return ResourceManager.GetString("EnvShortcutOptionsPage_lbShortCut_Text", resourceCulture); }
    }

    internal static string EnvShortcutOptionsPage_lbUsedBy_Text
    {
      get { return ResourceManager.GetString("EnvShortcutOptionsPage_lbUsedBy_Text", resourceCulture); }
    }

    internal static string EnvShortcutOptions_btShowTable_Text
    {
      get { return ResourceManager.GetString("EnvShortcutOptions_btShowTable_Text", resourceCulture); }
    }

    internal static string ErrorContentControl_lFileReport_Text
    {
      get { return ResourceManager.GetString("ErrorContentControl_lFileReport_Text", resourceCulture); }
    }

    internal static string ErrorContentControl_lReportInfo_Text
    {
      get { return ResourceManager.GetString("ErrorContentControl_lReportInfo_Text", resourceCulture); }
    }

    internal static string FindReplaceControl_biSwitchFind_Caption
    {
      get { return ResourceManager.GetString("FindReplaceControl_biSwitchFind_Caption", resourceCulture); }
    }

    internal static string FindReplaceControl_biSwitchReplace_Caption
    {
      get { return ResourceManager.GetString("FindReplaceControl_biSwitchReplace_Caption", resourceCulture); }
    }

    internal static string FindReplaceControl_btnChooseFolder_ToolTip
    {
      get { return ResourceManager.GetString("FindReplaceControl_btnChooseFolder_ToolTip", resourceCulture); }
    }

    internal static string FindReplaceControl_btnPatternListFind_ToolTip
    {
      get { return ResourceManager.GetString("FindReplaceControl_btnPatternListFind_ToolTip", resourceCulture); }
    }

    internal static string FindReplaceControl_btnPatternListReplace_ToolTip
    {
      get { return ResourceManager.GetString("FindReplaceControl_btnPatternListReplace_ToolTip", resourceCulture); }
    }

    internal static string FindReplaceControl_chkCase_Properties_Caption
    {
      get { return ResourceManager.GetString("FindReplaceControl_chkCase_Properties_Caption", resourceCulture); }
    }

    internal static string FindReplaceControl_chkFileNamesOnly_Properties_Caption
    {
      get { return ResourceManager.GetString("FindReplaceControl_chkFileNamesOnly_Properties_Caption", resourceCulture); }
    }

    internal static string FindReplaceControl_chkIncludeSubFolders_Properties_Caption
    {
      get { return ResourceManager.GetString("FindReplaceControl_chkIncludeSubFolders_Properties_Caption", resourceCulture); }
    }

    internal static string FindReplaceControl_chkKeepOpen_Properties_Caption
    {
      get { return ResourceManager.GetString("FindReplaceControl_chkKeepOpen_Properties_Caption", resourceCulture); }
    }

    internal static string FindReplaceControl_chkSearchHidden_Properties_Caption
    {
      get { return ResourceManager.GetString("FindReplaceControl_chkSearchHidden_Properties_Caption", resourceCulture); }
    }

    internal static string FindReplaceControl_chkSearchUp_Properties_Caption
    {
      get { return ResourceManager.GetString("FindReplaceControl_chkSearchUp_Properties_Caption", resourceCulture); }
    }

    internal static string FindReplaceControl_chkUse_Properties_Caption
    {
      get { return ResourceManager.GetString("FindReplaceControl_chkUse_Properties_Caption", resourceCulture); }
    }

    internal static string FindReplaceControl_chkWord_Properties_Caption
    {
      get { return ResourceManager.GetString("FindReplaceControl_chkWord_Properties_Caption", resourceCulture); }
    }

    internal static string FindReplaceProgressForm_btCancel_Text
    {
      get { return ResourceManager.GetString("FindReplaceProgressForm_btCancel_Text", resourceCulture); }
    }

    internal static string FindReplaceProgressForm_lbCurrentFile_Text
    {
      get { return ResourceManager.GetString("FindReplaceProgressForm_lbCurrentFile_Text", resourceCulture); }
    }

    internal static string FindReplaceProgressForm_lbFileTypes_Text
    {
      get { return ResourceManager.GetString("FindReplaceProgressForm_lbFileTypes_Text", resourceCulture); }
    }

    internal static string FindReplaceProgressForm_lbFindWhat_Text
    {
      get { return ResourceManager.GetString("FindReplaceProgressForm_lbFindWhat_Text", resourceCulture); }
    }

    internal static string FindReplaceProgressForm_lbLookIn_Text
    {
      get { return ResourceManager.GetString("FindReplaceProgressForm_lbLookIn_Text", resourceCulture); }
    }

    internal static string FindReplaceProgressForm_lbOptions_Text
    {
      get { return ResourceManager.GetString("FindReplaceProgressForm_lbOptions_Text", resourceCulture); }
    }

    internal static string FindReplaceProgressForm_lbReplaceWith_Text
    {
      get { return ResourceManager.GetString("FindReplaceProgressForm_lbReplaceWith_Text", resourceCulture); }
    }

    internal static string MainSettingsPage_rbExport_Properties_Caption
    {
      get { return ResourceManager.GetString("MainSettingsPage_rbExport_Properties_Caption", resourceCulture); }
    }

    internal static string MainSettingsPage_rbImport_Properties_Caption
    {
      get { return ResourceManager.GetString("MainSettingsPage_rbImport_Properties_Caption", resourceCulture); }
    }

    internal static string MainSettingsPage_rbReset_Properties_Caption
    {
      get { return ResourceManager.GetString("MainSettingsPage_rbReset_Properties_Caption", resourceCulture); }
    }

    internal static string OpenWindowView_columnName_Caption
    {
      get { return ResourceManager.GetString("OpenWindowView_columnName_Caption", resourceCulture); }
    }

    internal static string OpenWindowView_columnPath_Caption
    {
      get { return ResourceManager.GetString("OpenWindowView_columnPath_Caption", resourceCulture); }
    }

    internal static string OutputControl_btnClearAll_Caption
    {
      get { return ResourceManager.GetString("OutputControl_btnClearAll_Caption", resourceCulture); }
    }

    internal static string PropertyBrowserControl_btAlphabetical_Hint
    {
      get { return ResourceManager.GetString("PropertyBrowserControl_btAlphabetical_Hint", resourceCulture); }
    }

    internal static string PropertyBrowserControl_btCategorized_Hint
    {
      get { return ResourceManager.GetString("PropertyBrowserControl_btCategorized_Hint", resourceCulture); }
    }

    internal static string SaveSettingsPage_rbDontSave_Properties_Caption
    {
      get { return ResourceManager.GetString("SaveSettingsPage_rbDontSave_Properties_Caption", resourceCulture); }
    }

    internal static string SaveSettingsPage_rbSave_Properties_Caption
    {
      get { return ResourceManager.GetString("SaveSettingsPage_rbSave_Properties_Caption", resourceCulture); }
    }

    internal static string UpdateForm_btnAskLater_Text
    {
      get { return ResourceManager.GetString("UpdateForm_btnAskLater_Text", resourceCulture); }
    }

    internal static string UpdateForm_btnUpdate_Text
    {
      get { return ResourceManager.GetString("UpdateForm_btnUpdate_Text", resourceCulture); }
    }

    internal static string UpdateForm_lbDaysLabel_Text
    {
      get { return ResourceManager.GetString("UpdateForm_lbDaysLabel_Text", resourceCulture); }
    }

    internal static string UpdateForm_lbRevisionHistory_Text
    {
      get { return ResourceManager.GetString("UpdateForm_lbRevisionHistory_Text", resourceCulture); }
    }

    internal static string UpdateForm_lbSubscription_Text
    {
      get { return ResourceManager.GetString("UpdateForm_lbSubscription_Text", resourceCulture); }
    }

    internal static string WindowsForm_this_Text
    {
      get { return ResourceManager.GetString("WindowsForm_this_Text", resourceCulture); }
    }

    internal static string WindowsView_btnActivate_Text
    {
      get { return ResourceManager.GetString("WindowsView_btnActivate_Text", resourceCulture); }
    }

    internal static string WindowsView_btnCloseWindow_Text
    {
      get { return ResourceManager.GetString("WindowsView_btnCloseWindow_Text", resourceCulture); }
    }

    internal static string WindowsView_btnClose_Text
    {
      get { return ResourceManager.GetString("WindowsView_btnClose_Text", resourceCulture); }
    }

    internal static string WindowsView_btnSave_Text
    {
      get { return ResourceManager.GetString("WindowsView_btnSave_Text", resourceCulture); }
    }
  }
}
