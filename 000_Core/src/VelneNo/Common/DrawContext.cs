using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace VelneNo.Common
{
  /// <summary>
  /// The GDI+ canvas: draws on the Graphics handed to StartDrawing/BeginPrint and, between
  /// sessions, measures on a screen-compatible graphics of its own. Character widths are measured
  /// once a font and style and summed, so that measured and drawn text line up column by column.
  /// </summary>
  internal class DrawContext : Canvas, IDisposable
  {
    private static readonly StringFormat format = CreateFormat();
    private readonly Dictionary<char, float> widths = new Dictionary<char, float>();
    private Bitmap measureBitmap;
    private Graphics measureGraphics;
    private Graphics graphics;
    private GraphicsState printState;
    private Region savedClip;
    private Font baseFont;
    private Font font;
    private FontStyle fontStyle;
    private Color textColor = SystemColors.WindowText;
    private Color backColor = SystemColors.Window;
    private Color penColor = SystemColors.WindowText;
    private bool paintBackground = true;
    private bool printing;
    private int lineHeight = -1;
    private int monospaced = -1;

    public DrawContext()
    {
      baseFont = Control.DefaultFont;
      font = baseFont;
      fontStyle = baseFont.Style;
    }

    private static StringFormat CreateFormat()
    {
      StringFormat result = (StringFormat)StringFormat.GenericTypographic.Clone();
      result.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
      result.Trimming = StringTrimming.None;
      return result;
    }

    /// <summary>The graphics drawn or measured on now.</summary>
    protected Graphics Graphics
    {
      get
      {
        if (graphics != null)
          return graphics;
        if (measureGraphics == null)
        {
          measureBitmap = new Bitmap(1, 1);
          measureGraphics = Graphics.FromImage(measureBitmap);
        }
        return measureGraphics;
      }
    }

    public bool IsPrinting
    {
      get { return printing; }
    }

    public override void StartDrawing(Graphics graphics)
    {
      this.graphics = graphics;
      savedClip = graphics != null ? graphics.Clip : null;
      ResetMetrics();
    }

    public override void EndDrawing()
    {
      if (graphics != null && savedClip != null)
        graphics.Clip = savedClip;
      savedClip = null;
      graphics = null;
      ResetMetrics();
    }

    public override void BeginPrint(Graphics graphics)
    {
      printing = true;
      StartDrawing(graphics);
    }

    public override void SetPrintRect(int x, int y, float scaleX, float scaleY)
    {
      if (graphics == null)
        return;
      printState = graphics.Save();
      graphics.PageUnit = GraphicsUnit.Pixel;
      graphics.TranslateTransform(x, y);
      graphics.ScaleTransform(scaleX, scaleY);
      ResetMetrics();
    }

    public override void EndPrint()
    {
      if (graphics != null && printState != null)
        graphics.Restore(printState);
      printState = null;
      ResetMetrics();
    }

    public override void ReleasePrint()
    {
      EndDrawing();
      printing = false;
    }

    public override void Invalidate()
    {
      ResetMetrics();
    }

    private void ResetMetrics()
    {
      widths.Clear();
      lineHeight = -1;
      monospaced = -1;
    }

    public override Font GetFont()
    {
      return baseFont;
    }

    public override void SetFont(Font value)
    {
      if (value == null)
        return;
      baseFont = value;
      fontStyle = value.Style;
      font = value;
      ResetMetrics();
    }

    public override FontStyle GetFontStyle()
    {
      return fontStyle;
    }

    public override void SetFontStyle(FontStyle style)
    {
      if (style == fontStyle && font != null)
        return;
      fontStyle = style;
      if (font != null && font != baseFont)
        font.Dispose();
      font = style == baseFont.Style ? baseFont : new Font(baseFont, style);
      widths.Clear();
    }

    public override Color GetTextColor()
    {
      return textColor;
    }

    public override void SetTextColor(Color color)
    {
      textColor = color;
    }

    public override Color GetBackColor()
    {
      return backColor;
    }

    public override void SetBackColor(Color color)
    {
      backColor = color;
    }

    public override Color GetPenColor()
    {
      return penColor;
    }

    public override void SetPenColor(Color color)
    {
      penColor = color;
    }

    public override bool GetPaintBackground()
    {
      return paintBackground;
    }

    public override void SetPaintBackground(bool value)
    {
      paintBackground = value;
    }

    public override int GetLineHeight()
    {
      if (lineHeight < 0)
        lineHeight = Math.Max(1, (int)Math.Ceiling(baseFont.GetHeight(Graphics)));
      return lineHeight;
    }

    public override int GetCharWidth()
    {
      return Math.Max(1, (int)Math.Round(CharWidth('x')));
    }

    public override bool IsMonospaced()
    {
      if (monospaced < 0)
      {
        FontStyle style = fontStyle;
        float narrow = CharWidth('i');
        bool same = Math.Abs(narrow - CharWidth('W')) < 0.01f;
        if (same && style != FontStyle.Bold)
        {
          SetFontStyle(FontStyle.Bold);
          same = Math.Abs(CharWidth('i') - narrow) < 0.01f;
          SetFontStyle(style);
        }
        monospaced = same ? 1 : 0;
      }
      return monospaced == 1;
    }

    private float CharWidth(char ch)
    {
      float width;
      if (!widths.TryGetValue(ch, out width))
      {
        width = Graphics.MeasureString(ch.ToString(), font, PointF.Empty, format).Width;
        widths[ch] = width;
      }
      return width;
    }

    private static int Clamp(string text, int start, int length)
    {
      if (text == null || start >= text.Length)
        return 0;
      return length < 0 ? text.Length - start : Math.Min(length, text.Length - start);
    }

    public override int MeasureText(string text, int start, int length)
    {
      int count = Clamp(text, start, length);
      float width = 0;
      for (int i = start; i < start + count; i++)
        width += CharWidth(text[i]);
      return (int)Math.Round(width);
    }

    public override int MeasureText(string text, int start, int length, int width, out int count, bool exact)
    {
      int available = Clamp(text, start, length);
      float total = 0;
      count = 0;
      for (int i = start; i < start + available; i++)
      {
        float w = CharWidth(text[i]);
        if (total + (exact ? w : w / 2) > width)
          break;
        total += w;
        count++;
      }
      return (int)Math.Round(total);
    }

    public override int MeasureChars(char ch, int count)
    {
      return count <= 0 ? 0 : (int)Math.Round(CharWidth(ch) * count);
    }

    public override int MeasureChars(char ch, int width, out int count)
    {
      float w = CharWidth(ch);
      count = w <= 0 || width <= 0 ? 0 : (int)(width / w);
      return (int)Math.Round(w * count);
    }

    public override void DrawText(string text, int length, Rectangle rect, int x, int y, bool opaque, bool clip)
    {
      if (graphics == null || string.IsNullOrEmpty(text))
        return;
      int count = Clamp(text, 0, length);
      string s = count == text.Length ? text : text.Substring(0, count);
      Region clipRegion = null;
      if (clip && !rect.IsEmpty)
      {
        clipRegion = graphics.Clip;
        graphics.SetClip(rect, CombineMode.Intersect);
      }
      try
      {
        if (opaque && paintBackground && backColor != Color.Empty && backColor != Color.Transparent)
        {
          using (SolidBrush back = new SolidBrush(backColor))
            graphics.FillRectangle(back, x, y, MeasureText(s, 0, -1), GetLineHeight());
        }
        using (SolidBrush brush = new SolidBrush(textColor))
        {
          // Each character at its measured column, so drawn text meets the caret positions
          // that MeasureText gives.
          float left = x;
          for (int i = 0; i < s.Length; i++)
          {
            char ch = s[i];
            if (ch != ' ' && ch != '\t')
              graphics.DrawString(ch.ToString(), font, brush, left, y, format);
            left += CharWidth(ch);
          }
        }
      }
      finally
      {
        if (clipRegion != null)
          graphics.Clip = clipRegion;
      }
    }

    public override void DrawLine(int x1, int y1, int x2, int y2)
    {
      if (graphics == null)
        return;
      using (Pen pen = new Pen(penColor))
        graphics.DrawLine(pen, x1, y1, x2, y2);
    }

    public override void DrawDashedLine(int x1, int y1, int x2, int y2, Color color, int width, DashStyle style)
    {
      if (graphics == null)
        return;
      using (Pen pen = new Pen(color, Math.Max(1, width)))
      {
        pen.DashStyle = style == DashStyle.Custom ? DashStyle.Solid : style;
        graphics.DrawLine(pen, x1, y1, x2, y2);
      }
    }

    public override void DrawFrame(int x, int y, int width, int height, Color color)
    {
      if (graphics == null)
        return;
      using (Pen pen = new Pen(color))
        graphics.DrawRectangle(pen, x, y, width, height);
    }

    public override void FillRectangle(int x, int y, int width, int height)
    {
      if (graphics == null || width <= 0 || height <= 0)
        return;
      using (SolidBrush brush = new SolidBrush(backColor))
        graphics.FillRectangle(brush, x, y, width, height);
    }

    public override void FillPolygon(Point[] points, Color color)
    {
      if (graphics == null || points == null || points.Length < 3)
        return;
      using (SolidBrush brush = new SolidBrush(color))
        graphics.FillPolygon(brush, points);
    }

    public override void DrawImage(ImageList images, int index, Rectangle rect)
    {
      if (graphics == null || images == null || index < 0 || index >= images.Images.Count)
        return;
      graphics.DrawImage(images.Images[index], rect);
    }

    public override void DrawWave(Rectangle rect, Color color)
    {
      if (graphics == null || rect.Width <= 0)
        return;
      // Two-pixel steps up and down along the rectangle's bottom row.
      int bottom = rect.Bottom - 1;
      int count = rect.Width / 2 + 1;
      Point[] points = new Point[count];
      for (int i = 0; i < count; i++)
        points[i] = new Point(Math.Min(rect.Left + i * 2, rect.Right - 1), (i & 1) == 0 ? bottom : bottom - 2);
      using (Pen pen = new Pen(color))
      {
        if (points.Length > 1)
          graphics.DrawLines(pen, points);
      }
    }

    public override void ExcludeClipRect(int x, int y, int width, int height)
    {
      if (graphics == null)
        return;
      graphics.ExcludeClip(new Rectangle(x, y, width, height));
    }

    public void Dispose()
    {
      if (font != null && font != baseFont)
        font.Dispose();
      font = baseFont;
      if (measureGraphics != null)
        measureGraphics.Dispose();
      if (measureBitmap != null)
        measureBitmap.Dispose();
      measureGraphics = null;
      measureBitmap = null;
    }
  }
}
