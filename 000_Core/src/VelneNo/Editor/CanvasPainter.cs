using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using VelneNo.Common;

namespace VelneNo.Editor
{
  /// <summary>
  /// IPainter over a Canvas (the control's DrawContext): each member is the canvas's own
  /// measuring or drawing call.
  /// </summary>
  internal class CanvasPainter : IPainter
  {
    private readonly Canvas canvas;
    private Graphics graphics;

    public CanvasPainter(Canvas canvas)
    {
      if (canvas == null)
        throw new ArgumentNullException("canvas");
      this.canvas = canvas;
    }

    public Canvas Canvas
    {
      get { return canvas; }
    }

    public Font Font
    {
      get { return canvas.GetFont(); }
      set { canvas.SetFont(value); }
    }

    public Color ForeColor
    {
      get { return canvas.GetPenColor(); }
      set
      {
        canvas.SetPenColor(value);
        canvas.SetTextColor(value);
      }
    }

    public Color BackColor
    {
      get { return canvas.GetBackColor(); }
      set { canvas.SetBackColor(value); }
    }

    public Color TextColor
    {
      get { return canvas.GetTextColor(); }
      set { canvas.SetTextColor(value); }
    }

    public int LineHeight
    {
      get { return canvas.GetLineHeight(); }
    }

    public int FontWidth
    {
      get { return canvas.GetCharWidth(); }
    }

    public int FontHeight
    {
      get { return canvas.CharHeight; }
    }

    /// <summary>The surface between BeginPaint and EndPaint (null outside).</summary>
    public Graphics Graphics
    {
      get { return graphics; }
    }

    public void BeginPaint(Graphics graphics)
    {
      this.graphics = graphics;
      canvas.StartDrawing(graphics);
    }

    public void EndPaint()
    {
      canvas.EndDrawing();
      graphics = null;
    }

    public int StringWidth(string text)
    {
      return canvas.MeasureText(text ?? string.Empty);
    }

    public int StringWidth(string text, int start, int length)
    {
      if (string.IsNullOrEmpty(text) || length <= 0)
        return 0;
      start = Math.Max(0, Math.Min(start, text.Length));
      length = Math.Min(length, text.Length - start);
      return length > 0 ? canvas.MeasureText(text, start, length) : 0;
    }

    public int CharWidth(char ch, int count)
    {
      return canvas.MeasureChars(ch == '\0' ? ' ' : ch, count);
    }

    public void DrawLine(int x1, int y1, int x2, int y2)
    {
      canvas.DrawLine(x1, y1, x2, y2);
    }

    public void DrawLine(int x1, int y1, int x2, int y2, Color color, int width, DashStyle style)
    {
      canvas.DrawDashedLine(x1, y1, x2, y2, color, width, style);
    }

    public void DrawWave(Rectangle rect, Color color)
    {
      canvas.DrawWave(rect, color);
    }

    public void DrawPolygon(Point[] points, Color color)
    {
      canvas.FillPolygon(points, color);
    }

    public void FillRectangle(Rectangle rect)
    {
      canvas.FillRectangle(rect);
    }

    public void ExcludeClipRect(Rectangle rect)
    {
      canvas.ExcludeClipRect(rect.X, rect.Y, rect.Width, rect.Height);
    }

    public void TextOut(string text, int length, Rectangle rect, int x, int y, bool opaque, bool clip, int charWidth)
    {
      canvas.DrawText(text, length, rect, x, y, opaque, clip, charWidth);
    }
  }
}
