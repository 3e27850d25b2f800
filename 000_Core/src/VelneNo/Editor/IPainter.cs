using System.Drawing;
using System.Drawing.Drawing2D;

namespace VelneNo.Editor
{
  /// <summary>
  /// The edit control's painter under its property API (SyntaxEdit.Painter; CustomSyntaxEdit
  /// draws contours, waves and wrap marks with it): a view of the control's Canvas.
  /// </summary>
  internal interface IPainter
  {
    Font Font { get; set; }

    Color ForeColor { get; set; }

    Color BackColor { get; set; }

    /// <summary>The color text is drawn in (ForeColor sets it too).</summary>
    Color TextColor { get; set; }

    int LineHeight { get; }

    int FontWidth { get; }

    int FontHeight { get; }

    void BeginPaint(Graphics graphics);

    void EndPaint();

    int StringWidth(string text);

    int StringWidth(string text, int start, int length);

    int CharWidth(char ch, int count);

    void DrawLine(int x1, int y1, int x2, int y2);

    void DrawLine(int x1, int y1, int x2, int y2, Color color, int width, DashStyle style);

    void DrawWave(Rectangle rect, Color color);

    void DrawPolygon(Point[] points, Color color);

    void FillRectangle(Rectangle rect);

    void ExcludeClipRect(Rectangle rect);

    /// <summary>Draws text at (x, y) in TextColor, on BackColor when opaque, cut to rect when clip; length -1 draws it all, charWidth -1 as it measures.</summary>
    void TextOut(string text, int length, Rectangle rect, int x, int y, bool opaque, bool clip, int charWidth);
  }
}
