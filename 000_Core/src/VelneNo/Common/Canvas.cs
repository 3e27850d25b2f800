using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace VelneNo.Common
{
  /// <summary>
  /// The editor's drawing surface: a current font, text colour, back (brush) colour and pen
  /// colour, text measurement in pixels, and drawing of text, lines, frames and fills. The
  /// renderers, gutter, ruler and page views draw only through it; DrawContext is the GDI+
  /// implementation. The short-named members are the forms part of the callers use; each one
  /// answers the same as its readable counterpart.
  /// </summary>
  internal abstract class Canvas
  {
    // Drawing sessions.

    /// <summary>Starts drawing on graphics (a control's paint).</summary>
    public abstract void StartDrawing(Graphics graphics);

    /// <summary>Ends the drawing started by StartDrawing.</summary>
    public abstract void EndDrawing();

    /// <summary>Starts drawing on a printer page's graphics.</summary>
    public abstract void BeginPrint(Graphics graphics);

    /// <summary>Maps later drawing by an offset and a scale (hundredths of an inch to device pixels).</summary>
    public abstract void SetPrintRect(int x, int y, float scaleX, float scaleY);

    /// <summary>Undoes SetPrintRect's mapping.</summary>
    public abstract void EndPrint();

    /// <summary>Ends the drawing started by BeginPrint.</summary>
    public abstract void ReleasePrint();

    /// <summary>Drops the cached font metrics (the font is set again after it).</summary>
    public abstract void Invalidate();

    // Font and colours.

    public abstract Font GetFont();

    public abstract void SetFont(Font font);

    public abstract FontStyle GetFontStyle();

    public abstract void SetFontStyle(FontStyle style);

    public abstract Color GetTextColor();

    public abstract void SetTextColor(Color color);

    /// <summary>The back colour: text backgrounds, fills and frames drawn with the brush.</summary>
    public abstract Color GetBackColor();

    public abstract void SetBackColor(Color color);

    public abstract Color GetPenColor();

    public abstract void SetPenColor(Color color);

    /// <summary>Whether text is drawn over its back colour (false: transparent).</summary>
    public abstract bool GetPaintBackground();

    public abstract void SetPaintBackground(bool value);

    public void SetForeColor(Color color)
    {
      SetTextColor(color);
    }

    public Color GetBrushColor()
    {
      return GetBackColor();
    }

    public void SetBrushColor(Color color)
    {
      SetBackColor(color);
    }

    public void SetOpaque(bool value)
    {
      SetPaintBackground(value);
    }

    // Metrics.

    public abstract int GetLineHeight();

    public abstract int GetCharWidth();

    /// <summary>Whether every character of the font has the same width in every style.</summary>
    public abstract bool IsMonospaced();

    public int CharHeight
    {
      get { return GetLineHeight(); }
    }

    /// <summary>The width of length characters of text from start (length -1: to the end).</summary>
    public abstract int MeasureText(string text, int start, int length);

    /// <summary>
    /// The width of as many characters of text from start (up to length) as fit in width; count
    /// receives their number. With exact, only whole characters count; otherwise a character
    /// counts when its first half fits.
    /// </summary>
    public abstract int MeasureText(string text, int start, int length, int width, out int count, bool exact);

    public int MeasureText(string text)
    {
      return MeasureText(text, 0, -1);
    }

    /// <summary>The width of count copies of ch.</summary>
    public abstract int MeasureChars(char ch, int count);

    /// <summary>How many copies of ch fit in width (count), and their width.</summary>
    public abstract int MeasureChars(char ch, int width, out int count);

    // Drawing.

    /// <summary>Draws length characters of text (-1: all) at rect's top left, clipped to rect when clip.</summary>
    public void DrawText(string text, int length, Rectangle rect, bool opaque, bool clip)
    {
      DrawText(text, length, rect, rect.Left, rect.Top, opaque, clip);
    }

    /// <summary>Draws text at (x, y), with its back colour when opaque (and painting backgrounds), clipped to rect when clip.</summary>
    public abstract void DrawText(string text, int length, Rectangle rect, int x, int y, bool opaque, bool clip);

    /// <summary>
    /// The same, with each character put charWidth pixels after the one before (the renderer's
    /// whitespace symbols take the width of a space); charWidth -1 draws the text as it measures.
    /// </summary>
    public void DrawText(string text, int length, Rectangle rect, int x, int y, bool opaque, bool clip, int charWidth)
    {
      if (charWidth < 0 || text == null)
      {
        DrawText(text, length, rect, x, y, opaque, clip);
        return;
      }
      int count = length < 0 ? text.Length : Math.Min(length, text.Length);
      for (int i = 0; i < count; i++)
        DrawText(text.Substring(i, 1), 1, rect, x + i * charWidth, y, opaque, clip);
    }

    public void DrawText(string text, int length, int x, int y)
    {
      DrawText(text, length, Rectangle.Empty, x, y, true, false);
    }

    public void DrawText(string text, int length, Rectangle rect)
    {
      DrawText(text, length, rect, rect.Left, rect.Top, true, true);
    }

    /// <summary>A line in the pen colour from (x1, y1) to (x2, y2).</summary>
    public abstract void DrawLine(int x1, int y1, int x2, int y2);

    /// <summary>Draws a line in <paramref name="color"/>; the pen colour is kept.</summary>
    public void DrawLine(int x1, int y1, int x2, int y2, Color color)
    {
      Color saved = GetPenColor();
      SetPenColor(color);
      DrawLine(x1, y1, x2, y2);
      SetPenColor(saved);
    }

    public abstract void DrawDashedLine(int x1, int y1, int x2, int y2, Color color, int width, DashStyle style);

    public void DrawDottedLine(int x1, int y1, int x2, int y2, Color color)
    {
      DrawDashedLine(x1, y1, x2, y2, color, 1, DashStyle.Dot);
    }

    /// <summary>A one-pixel frame in the brush (back) colour.</summary>
    public void DrawRectangle(int x, int y, int width, int height)
    {
      DrawFrame(x, y, width, height, GetBackColor());
    }

    public void DrawRectangle(Rectangle rect)
    {
      DrawFrame(rect.Left, rect.Top, rect.Width, rect.Height, GetBackColor());
    }

    /// <summary>A one-pixel frame in color around (x, y, width, height).</summary>
    public abstract void DrawFrame(int x, int y, int width, int height, Color color);

    /// <summary>Fills the rectangle with the brush (back) colour.</summary>
    public abstract void FillRectangle(int x, int y, int width, int height);

    public void FillRectangle(Rectangle rect)
    {
      FillRectangle(rect.Left, rect.Top, rect.Width, rect.Height);
    }

    public abstract void FillPolygon(Point[] points, Color color);

    public abstract void DrawImage(ImageList images, int index, Rectangle rect);

    /// <summary>A wavy underline in color along the bottom of rect (spelling and error marks).</summary>
    public abstract void DrawWave(Rectangle rect, Color color);

    /// <summary>Keeps later drawing out of the rectangle (until the drawing ends).</summary>
    public abstract void ExcludeClipRect(int x, int y, int width, int height);

    // The short forms.

    public Font u()
    {
      return GetFont();
    }

    public void v(Font font)
    {
      SetFont(font);
    }

    public void x(FontStyle style)
    {
      SetFontStyle(style);
    }

    public Color y()
    {
      return GetBackColor();
    }

    public void z(Color color)
    {
      SetBackColor(color);
    }

    public Color aa()
    {
      return GetPenColor();
    }

    public void ab(Color color)
    {
      SetPenColor(color);
    }

    public Color ac()
    {
      return GetTextColor();
    }

    public void ad(Color color)
    {
      SetTextColor(color);
    }

    public void ah(bool value)
    {
      SetPaintBackground(value);
    }

    public bool ai()
    {
      return IsMonospaced();
    }

    public int aj()
    {
      return GetCharWidth();
    }

    public int ak()
    {
      return GetLineHeight();
    }

    public void al()
    {
      Invalidate();
    }

    public void oi(Graphics graphics)
    {
      StartDrawing(graphics);
    }

    public void oj()
    {
      EndDrawing();
    }

    public int ok(string text)
    {
      return MeasureText(text, 0, -1);
    }

    public int ol(string text, int start, int length)
    {
      return MeasureText(text, start, length);
    }

    public int om(string text, int width, out int count, bool exact)
    {
      return MeasureText(text, 0, -1, width, out count, exact);
    }

    public int oo(string text, int start, int length, int width, out int count, bool exact)
    {
      return MeasureText(text, start, length, width, out count, exact);
    }

    public int op(char ch, int count)
    {
      return MeasureChars(ch, count);
    }

    public int oq(char ch, int width, out int count)
    {
      return MeasureChars(ch, width, out count);
    }

    public void or(Rectangle rect)
    {
      FillRectangle(rect);
    }

    public void os(int x, int y, int width, int height)
    {
      FillRectangle(x, y, width, height);
    }

    public void o7(int x1, int y1, int x2, int y2)
    {
      DrawLine(x1, y1, x2, y2);
    }

    public void o8(int x1, int y1, int x2, int y2, Color color, int width, DashStyle style)
    {
      DrawDashedLine(x1, y1, x2, y2, color, width, style);
    }

    public void o9(int x1, int y1, int x2, int y2, Color color)
    {
      DrawDottedLine(x1, y1, x2, y2, color);
    }

    public void oz(Rectangle rect)
    {
      DrawRectangle(rect);
    }

    public void pd(Point[] points, Color color)
    {
      FillPolygon(points, color);
    }

    public void pe(string text, int length, int x, int y)
    {
      DrawText(text, length, x, y);
    }

    public void pg(string text, int length, Rectangle rect)
    {
      DrawText(text, length, rect);
    }

    public void ph(string text, int length, Rectangle rect, bool opaque, bool clip)
    {
      DrawText(text, length, rect, opaque, clip);
    }
  }
}
