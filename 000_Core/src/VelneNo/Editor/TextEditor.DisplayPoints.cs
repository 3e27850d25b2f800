using System.Drawing;
using VelneNo.Editor.TextSource;

namespace VelneNo.Editor
{
  /// <summary>
  /// TextEditor (the display lines: the source as shown, with word wrap and collapsed blocks) in
  /// the forms 077's CustomSyntaxEdit and TextEditorBase call: conversions between text points
  /// and display points (ResolvePoint / ResolvePointSimple), the display lines' count and text,
  /// visibility, and re-layout after a wrap or font change.
  /// </summary>
  internal partial class TextEditor
  {
    /// <summary>The text of display line <paramref name="index"/>.</summary>
    public string this[int index]
    {
      get { return GetLineText(index); }
    }

    public int DisplayCount
    {
      get { return GetDisplayLineCount(); }
    }

    /// <summary>The source's lines under the display.</summary>
    public ITextStrings Lines
    {
      get { return GetTextBuffer() as ITextStrings; }
    }

    /// <summary>The text point (column, line) shown at display point (x, y).</summary>
    public Point DisplayPointToPoint(int x, int y)
    {
      return ResolvePoint(x, y, false, false, false);
    }

    public Point DisplayPointToPoint(Point point)
    {
      return DisplayPointToPoint(point.X, point.Y);
    }

    /// <summary>The display point where text point (x, y) is shown.</summary>
    public Point PointToDisplayPoint(int x, int y)
    {
      return ResolvePointSimple(x, y, false);
    }

    public Point PointToDisplayPoint(Point point)
    {
      return PointToDisplayPoint(point.X, point.Y);
    }

    /// <summary>True when <paramref name="point"/>'s line is shown (not collapsed) and lies within the visible lines.</summary>
    public bool IsPointVisible(Point point)
    {
      Point display = PointToDisplayPoint(point);
      if (DisplayPointToPoint(0, display.Y).Y != point.Y && !IsWordWrap())
        return false;
      int top = host.GetTopLine();
      return display.Y >= top && display.Y < top + host.GetLinesPerPage();
    }

    /// <summary>Lays the lines out again (after the wrap width or the wrap mode changed).</summary>
    public void UpdateWordWrap()
    {
      ResetFormatState();
      RefreshView();
    }

    /// <summary>Measures the lines again (after the font or tab settings changed).</summary>
    public void UpdateNeeded()
    {
      RefreshView();
    }
  }
}
