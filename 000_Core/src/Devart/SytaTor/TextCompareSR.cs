namespace Devart.SytaTor
{
  /// <summary>
  /// The text compare's command strings, which no resource file holds: each property answers its own key, the same each time.
  /// </summary>
  public static class TextCompareSR
  {
    public static string IgnoreCaseCmdText
    {
      get { return "IgnoreCaseCmdText"; }
    }

    public static string IgnoreCaseCmdTooltip
    {
      get { return "IgnoreCaseCmdTooltip"; }
    }

    public static string IgnoreCommentsCmdText
    {
      get { return "IgnoreCommentsCmdText"; }
    }

    public static string IgnoreCommentsCmdTooltip
    {
      get { return "IgnoreCommentsCmdTooltip"; }
    }

    public static string IgnoreLineBreaksCmdText
    {
      get { return "IgnoreLineBreaksCmdText"; }
    }

    public static string IgnoreLineBreaksCmdTooltip
    {
      get { return "IgnoreLineBreaksCmdTooltip"; }
    }

    public static string IgnoreSpacesCmdText
    {
      get { return "IgnoreSpacesCmdText"; }
    }

    public static string IgnoreSpacesCmdTooltip
    {
      get { return "IgnoreSpacesCmdTooltip"; }
    }

    public static string LargeFontCmdText
    {
      get { return "LargeFontCmdText"; }
    }

    public static string LargeFontCmdTooltip
    {
      get { return "LargeFontCmdTooltip"; }
    }

    public static string MediumFontCmdText
    {
      get { return "MediumFontCmdText"; }
    }

    public static string MediumFontCmdTooltip
    {
      get { return "MediumFontCmdTooltip"; }
    }

    public static string ShowLineNumbersCmdText
    {
      get { return "ShowLineNumbersCmdText"; }
    }

    public static string ShowLineNumbersCmdTooltip
    {
      get { return "ShowLineNumbersCmdTooltip"; }
    }

    public static string SmallFontCmdText
    {
      get { return "SmallFontCmdText"; }
    }

    public static string SmallFontCmdTooltip
    {
      get { return "SmallFontCmdTooltip"; }
    }

    public static string SortColumnsAndConstraintsText
    {
      get { return "SortColumnsAndConstraintsText"; }
    }

    public static string SortColumnsAndConstraintsTooltip
    {
      get { return "SortColumnsAndConstraintsTooltip"; }
    }

    public static string ViewWhiteSpaceText
    {
      get { return "ViewWhiteSpaceText"; }
    }

    public static string WordWrapCmdText
    {
      get { return "WordWrapCmdText"; }
    }

    public static string WordWrapCmdTooltip
    {
      get { return "WordWrapCmdTooltip"; }
    }
  }
}
