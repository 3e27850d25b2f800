namespace Devart.Shell
{
  /// <summary>
  /// The texts of the text editor's forms and option pages (go-to-line form, general, tabs,
  /// fonts and colours, printing pages, navigation bar tool tips). No resource file holds these
  /// texts, so each property answers its own key, the same each time.
  /// </summary>
  public static class TextEditorRes
  {
    public static string CodeEditor_cbMembers_ToolTip
    {
      get { return "CodeEditor_cbMembers_ToolTip"; }
    }

    public static string CodeEditor_cbObjects_ToolTip
    {
      get { return "CodeEditor_cbObjects_ToolTip"; }
    }

    public static string GotoLineForm_btnCancel_Text
    {
      get { return "GotoLineForm_btnCancel_Text"; }
    }

    public static string GotoLineForm_btnOK_Text
    {
      get { return "GotoLineForm_btnOK_Text"; }
    }

    public static string GotoLineForm_lbLineRange_Text
    {
      get { return "GotoLineForm_lbLineRange_Text"; }
    }

    public static string GotoLineForm_this_Text
    {
      get { return "GotoLineForm_this_Text"; }
    }

    public static string TextEditorFontColorsOptions_chkBold_Text
    {
      get { return "TextEditorFontColorsOptions_chkBold_Text"; }
    }

    public static string TextEditorFontColorsOptions_chkItalic_Text
    {
      get { return "TextEditorFontColorsOptions_chkItalic_Text"; }
    }

    public static string TextEditorFontColorsOptions_lbFontName_Text
    {
      get { return "TextEditorFontColorsOptions_lbFontName_Text"; }
    }

    public static string TextEditorGeneralOptions_chkBracketMatching_Properties_Caption
    {
      get { return "TextEditorGeneralOptions_chkBracketMatching_Properties_Caption"; }
    }

    public static string TextEditorGeneralOptions_chkHScroll_Properties_Caption
    {
      get { return "TextEditorGeneralOptions_chkHScroll_Properties_Caption"; }
    }

    public static string TextEditorGeneralOptions_chkHideNavigationBarIfEmpty_Properties_Caption
    {
      get { return "TextEditorGeneralOptions_chkHideNavigationBarIfEmpty_Properties_Caption"; }
    }

    public static string TextEditorGeneralOptions_chkHighlightCurrentLine_Properties_Caption
    {
      get { return "TextEditorGeneralOptions_chkHighlightCurrentLine_Properties_Caption"; }
    }

    public static string TextEditorGeneralOptions_chkIndicatorMargin_Properties_Caption
    {
      get { return "TextEditorGeneralOptions_chkIndicatorMargin_Properties_Caption"; }
    }

    public static string TextEditorGeneralOptions_chkLineNumbers_Properties_Caption
    {
      get { return "TextEditorGeneralOptions_chkLineNumbers_Properties_Caption"; }
    }

    public static string TextEditorGeneralOptions_chkNavigationBar_Properties_Caption
    {
      get { return "TextEditorGeneralOptions_chkNavigationBar_Properties_Caption"; }
    }

    public static string TextEditorGeneralOptions_chkVScroll_Properties_Caption
    {
      get { return "TextEditorGeneralOptions_chkVScroll_Properties_Caption"; }
    }

    public static string TextEditorGeneralOptions_chkVirtualWhitespace_Properties_Caption
    {
      get { return "TextEditorGeneralOptions_chkVirtualWhitespace_Properties_Caption"; }
    }

    public static string TextEditorGeneralOptions_lbDisplay_Text
    {
      get { return "TextEditorGeneralOptions_lbDisplay_Text"; }
    }

    public static string TextEditorGeneralOptions_lbSettings_Text
    {
      get { return "TextEditorGeneralOptions_lbSettings_Text"; }
    }

    public static string TextEditorPrintingOptions_chkPrintHeader_Properties_Caption
    {
      get { return "TextEditorPrintingOptions_chkPrintHeader_Properties_Caption"; }
    }

    public static string TextEditorPrintingOptions_chkPrintLineNumbers_Properties_Caption
    {
      get { return "TextEditorPrintingOptions_chkPrintLineNumbers_Properties_Caption"; }
    }

    public static string TextEditorPrintingOptions_chkPrintWhitespace_Properties_Caption
    {
      get { return "TextEditorPrintingOptions_chkPrintWhitespace_Properties_Caption"; }
    }

    public static string TextEditorTabsOptions_lbIndentSize_Text
    {
      get { return "TextEditorTabsOptions_lbIndentSize_Text"; }
    }

    public static string TextEditorTabsOptions_lbIndenting_Text
    {
      get { return "TextEditorTabsOptions_lbIndenting_Text"; }
    }

    public static string TextEditorTabsOptions_lbTabSize_Text
    {
      get { return "TextEditorTabsOptions_lbTabSize_Text"; }
    }

    public static string TextEditorTabsOptions_lbTabs_Text
    {
      get { return "TextEditorTabsOptions_lbTabs_Text"; }
    }

    public static string TextEditorTabsOptions_rbBlockIndent_Properties_Caption
    {
      get { return "TextEditorTabsOptions_rbBlockIndent_Properties_Caption"; }
    }

    public static string TextEditorTabsOptions_rbInsertSpaces_Properties_Caption
    {
      get { return "TextEditorTabsOptions_rbInsertSpaces_Properties_Caption"; }
    }

    public static string TextEditorTabsOptions_rbKeepTabs_Properties_Caption
    {
      get { return "TextEditorTabsOptions_rbKeepTabs_Properties_Caption"; }
    }

    public static string TextEditorTabsOptions_rbNoneIndent_Properties_Caption
    {
      get { return "TextEditorTabsOptions_rbNoneIndent_Properties_Caption"; }
    }

    public static string TextEditorTabsOptions_rbSmartIndent_Properties_Caption
    {
      get { return "TextEditorTabsOptions_rbSmartIndent_Properties_Caption"; }
    }
  }
}
