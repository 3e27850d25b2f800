namespace Devart.SytaTor
{
  /// <summary>
  /// Strings of the studio that no resource file holds: each property answers its own key, the same each time.
  /// </summary>
  public static partial class OptionsRes
  {
    public static string TextEditorFormattingCaseOptions_lbBuiltInCaseText
    {
      get { return "TextEditorFormattingCaseOptions_lbBuiltInCaseText"; }
    }

    public static string TextEditorFormattingCaseOptions_lbIdentifierCaseText
    {
      get { return "TextEditorFormattingCaseOptions_lbIdentifierCaseText"; }
    }

    public static string TextEditorFormattingCaseOptions_lbKeywordCaseText
    {
      get { return "TextEditorFormattingCaseOptions_lbKeywordCaseText"; }
    }

    public static string TextEditorFormattingCaseOptions_lbSettingsText
    {
      get { return "TextEditorFormattingCaseOptions_lbSettingsText"; }
    }

    public static string TextEditorFormattingCaseOptions_lbVarParamCaseText
    {
      get { return "TextEditorFormattingCaseOptions_lbVarParamCaseText"; }
    }

    public static string TextEditorFormattingGeneralOptions_chkFormatOnDelimeterText
    {
      get { return "TextEditorFormattingGeneralOptions_chkFormatOnDelimeterText"; }
    }

    public static string TextEditorFormattingGeneralOptions_chkFormatOnPasteText
    {
      get { return "TextEditorFormattingGeneralOptions_chkFormatOnPasteText"; }
    }

    public static string TextEditorFormattingGeneralOptions_lbRightMarginText
    {
      get { return "TextEditorFormattingGeneralOptions_lbRightMarginText"; }
    }

    public static string TextEditorFormattingGeneralOptions_lbSettingsText
    {
      get { return "TextEditorFormattingGeneralOptions_lbSettingsText"; }
    }
  }
}
