namespace Devart.Shell
{
  /// <summary>
  /// The names of the properties a text editor answers through GetProperty and SetProperty
  /// (ITextEditorOptions). IsPropertySupported looks a name up among these fields' values.
  /// </summary>
  public static class TextEditorProperty
  {
    public const string AcceptTabs = "AcceptTabs";

    public const string AllowNavigationBar = "AllowNavigationBar";

    public const string AllowOutlining = "AllowOutlining";

    public const string AllowSplitHorz = "AllowSplitHorz";

    public const string AllowSplitVert = "AllowSplitVert";

    public const string AllowUndo = "AllowUndo";

    public const string BackColor = "BackColor";

    public const string BorderVisible = "BorderVisible";

    public const string ClientSize = "ClientSize";

    public const string CornerPanel = "CornerPanel";

    public const string DoubleBuffer = "DoubleBuffer";

    public const string DrawLineModifiers = "DrawLineModifiers";

    public const string EolSymbol = "EolSymbol";

    public const string Font = "Font";

    public const string ForeColor = "ForeColor";

    public const string GutterVisible = "GutterVisible";

    public const string GutterWidth = "GutterWidth";

    public const string HasRightBorderLine = "HasRightBorderLine";

    public const string HideNavigationBarIfEmpty = "HideNavigationBarIfEmpty";

    public const string HoldCaret = "HoldCaret";

    public const string Inplaced = "Inplaced";

    public const string IsCaretChangedAfterModifications = "IsCaretChangedAfterModifications";

    public const string IsVerticalScrollBarInChars = "IsVerticalScrollBarInChars";

    public const string LineHeight = "LineHeight";

    public const string NavigateBeyondEol = "NavigateBeyondEol";

    public const string PopupMenuId = "PopupMenuId";

    public const string ScrollBars = "ScrollBars";

    public const string SelectWordEnabled = "SelectWordEnabled";

    public const string ShowErrorHints = "ShowErrorHints";

    public const string ShowLineNumbers = "ShowLineNumbers";

    public const string ShowNavigationBar = "ShowNavigationBar";

    public const string TextAreaHeight = "TextAreaHeight";

    public const string ViewWhiteSpaces = "ViewWhiteSpaces";

    public const string VisibleScrollBars = "VisibleScrollBars";

    public const string WordWrap = "WordWrap";
  }
}
