using System.Drawing;
using System.Windows.Forms;
using VelneNo.Common;

namespace VelneNo.Editor
{
  /// <summary>
  /// The control's parts as its renderer (SyntaxTextRenderer) takes them: the special-character
  /// settings, the display lines, the line styles, the current-line marker, the gutter, the
  /// matched-brackets style, the outline settings, the spelling underline and the link style;
  /// the background state, the indent guides and the text-to-client mapping.
  /// </summary>
  internal partial class SyntaxEditor
  {
    private bool showIndentGuides;
    private Color indentGuideColor = Defaults.GuideColor;

    /// <summary>The special-character settings.</summary>
    public StyleBase GetSpecialChars()
    {
      return apl();
    }

    /// <summary>The display lines.</summary>
    public DocumentLines GetDocumentLines()
    {
      return GetDisplayLines();
    }

    /// <summary>The line styles that markers refer to by index.</summary>
    public HighlightCollection GetHighlights()
    {
      return apf();
    }

    /// <summary>The current-line marker.</summary>
    public LineMarkerOptions GetLineMarkers()
    {
      return apn();
    }

    /// <summary>The gutter (its width and colours).</summary>
    public CaretMarkerStyle GetCaretMarkerStyle()
    {
      return GetGutter();
    }

    /// <summary>The matched-brackets style.</summary>
    public TextStyleBase GetDecorationStyle()
    {
      return app();
    }

    /// <summary>The outline settings (outlining on or off, its colour, the ranges at a point).</summary>
    public HoverMarkerSettings GetHoverMarkers()
    {
      return GetLayout();
    }

    /// <summary>The spelling underline.</summary>
    public LineStyleBase GetLineStyle()
    {
      return apv();
    }

    /// <summary>The hyperlink style.</summary>
    public LinkBase GetLinkStyle()
    {
      return apr();
    }

    /// <summary>Client point of a display position (column, display line).</summary>
    public Point GetClientPoint(int column, int line)
    {
      return aof(column, line);
    }

    /// <summary>Client point of a text position (X the column, Y the line), through the display lines.</summary>
    public Point GetClientPoint(Point position)
    {
      Point display = GetDisplayLines().ResolvePointSimple(position.X, position.Y, false);
      return aof(display.X, display.Y);
    }

    /// <summary>Whether the background lets what is behind the control show through.</summary>
    public bool IsTransparentBackground()
    {
      return BackColor.A < 255;
    }

    public bool HasBackgroundImage()
    {
      return BackgroundImage != null;
    }

    /// <summary>Whether vertical guides are drawn at the indent of each line.</summary>
    public bool GetShowIndentGuides()
    {
      return showIndentGuides;
    }

    public void SetShowIndentGuides(bool value)
    {
      SetAndRepaint(ref showIndentGuides, value);
    }

    public Color GetIndentGuideColor()
    {
      return indentGuideColor;
    }

    public void SetIndentGuideColor(Color value)
    {
      SetAndRepaint(ref indentGuideColor, value);
    }

    /// <summary>Paints the display lines from the top line shown, the gutter beside them and the caret, through the renderer on the control's canvas.</summary>
    protected override void OnPaint(PaintEventArgs e)
    {
      Canvas canvas = GetPainter();
      canvas.StartDrawing(e.Graphics);
      try
      {
        Rectangle text = GetTextBounds();
        int top = GetScrolling().GetTopLine();
        m().DrawLines(canvas, top, GetDisplayLines().GetLineCount(), aof(0, top), text, false);
        GetGutter().Draw(canvas, new Rectangle(ClientRectangle.Left, text.Top, text.Left - ClientRectangle.Left, text.Height));
        Point caret = GetClientPoint(GetCaretPosition());
        if (Focused && text.Contains(caret))
          e.Graphics.FillRectangle(Brushes.Black, caret.X, caret.Y, 1, canvas.GetLineHeight());
      }
      finally
      {
        canvas.EndDrawing();
      }
      base.OnPaint(e);
    }
  }
}
