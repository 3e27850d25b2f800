namespace Devart.SytaTor.ZalbeLia.Integration
{
  /// <summary>
  /// The add-in's strings for the tab colour and title options pages, whose resources were not shipped: each
  /// property answers its own key, the same each time.
  /// </summary>
  internal static class MsZalbeLiaRes
  {
    internal static string TabColorOptionsPage_btnAddColorMatch_ToolTip
    {
      get { return "TabColorOptionsPage_btnAddColorMatch_ToolTip"; }
    }

    internal static string TabColorOptionsPage_btnAddEnvironment_ToolTip
    {
      get { return "TabColorOptionsPage_btnAddEnvironment_ToolTip"; }
    }

    internal static string TabColorOptionsPage_btnRemoveColorMatch_ToolTip
    {
      get { return "TabColorOptionsPage_btnRemoveColorMatch_ToolTip"; }
    }

    internal static string TabColorOptionsPage_btnRemoveEnvironment_ToolTip
    {
      get { return "TabColorOptionsPage_btnRemoveEnvironment_ToolTip"; }
    }

    internal static string TabColorOptionsPage_lbEnvironmentTitle_Text
    {
      get { return "TabColorOptionsPage_lbEnvironmentTitle_Text"; }
    }

    internal static string TabColorOptionsPage_lbEnvironmentTitle_ToolTip
    {
      get { return "TabColorOptionsPage_lbEnvironmentTitle_ToolTip"; }
    }

    internal static string TabColorOptionsPage_miAddColorMatch_Caption
    {
      get { return "TabColorOptionsPage_miAddColorMatch_Caption"; }
    }

    internal static string TabColorOptionsPage_miAddEnvironment_Caption
    {
      get { return "TabColorOptionsPage_miAddEnvironment_Caption"; }
    }

    internal static string TabColorOptionsPage_miRemoveColorMatch_Caption
    {
      get { return "TabColorOptionsPage_miRemoveColorMatch_Caption"; }
    }

    internal static string TabColorOptionsPage_miRemoveEnvironment_Caption
    {
      get { return "TabColorOptionsPage_miRemoveEnvironment_Caption"; }
    }

    internal static string TabColorOptionsPage_miRenameColorMatch_Caption
    {
      get { return "TabColorOptionsPage_miRenameColorMatch_Caption"; }
    }

    internal static string TabColorOptionsPage_miRenameEnvironment_Caption
    {
      get { return "TabColorOptionsPage_miRenameEnvironment_Caption"; }
    }

    internal static string TabColorOptionsPage_miResetToDefaultColorMatch_Caption
    {
      get { return "TabColorOptionsPage_miResetToDefaultColorMatch_Caption"; }
    }

    internal static string TabColorOptionsPage_miResetToDefaultEnvironment_Caption
    {
      get { return "TabColorOptionsPage_miResetToDefaultEnvironment_Caption"; }
    }

    internal static string TabColorOptionsPage_ohSettings_Text
    {
      get { return "TabColorOptionsPage_ohSettings_Text"; }
    }

    internal static string TabColorOptionsPage_ohSettings_ToolTip
    {
      get { return "TabColorOptionsPage_ohSettings_ToolTip"; }
    }

    internal static string TitleOptionsPage_btnDocumentTitlePattern_ToolTip
    {
      get { return "TitleOptionsPage_btnDocumentTitlePattern_ToolTip"; }
    }

    internal static string TitleOptionsPage_btnWindowTitlePattern_ToolTip
    {
      get { return "TitleOptionsPage_btnWindowTitlePattern_ToolTip"; }
    }

    internal static string TitleOptionsPage_cbChangeDocumentTitle_Properties_Caption
    {
      get { return "TitleOptionsPage_cbChangeDocumentTitle_Properties_Caption"; }
    }

    internal static string TitleOptionsPage_cbChangeWindowTitle_Properties_Caption
    {
      get { return "TitleOptionsPage_cbChangeWindowTitle_Properties_Caption"; }
    }

    internal static string TitleOptionsPage_chkAutoAdjustTabsWidth_Properties_Caption
    {
      get { return "TitleOptionsPage_chkAutoAdjustTabsWidth_Properties_Caption"; }
    }

    internal static string TitleOptionsPage_lbDocumentTabTemplate_Text
    {
      get { return "TitleOptionsPage_lbDocumentTabTemplate_Text"; }
    }

    internal static string TitleOptionsPage_lbDocumentTab_Text
    {
      get { return "TitleOptionsPage_lbDocumentTab_Text"; }
    }

    internal static string TitleOptionsPage_lbMainWindowTemplate_Text
    {
      get { return "TitleOptionsPage_lbMainWindowTemplate_Text"; }
    }

    internal static string TitleOptionsPage_lbMainWindowTitle_Text
    {
      get { return "TitleOptionsPage_lbMainWindowTitle_Text"; }
    }

    internal static string TitleOptionsPage_lbRestrinctionNote_Text
    {
      get { return "TitleOptionsPage_lbRestrinctionNote_Text"; }
    }
  }
}
