// Stand-in for DevExpress.Utils.Paint.XPaint: the shared text measuring helper and the global switch for
// HTML-formatted text in editors.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils.Paint
{
  public class XPaint
  {
    private static XPaint graphics = new XPaint();

    public static XPaint Graphics
    {
      get { return graphics; }
    }

    /// <summary>The dotted focus frame of a list item, in the item's colours.</summary>
    public virtual void DrawFocusRectangle(System.Drawing.Graphics g, Rectangle r, Color foreColor, Color backColor)
    {
      System.Windows.Forms.ControlPaint.DrawFocusRectangle(g, r, foreColor, backColor);
    }

    /// <summary>Whether editors whose AllowHtmlDraw is Default draw their text as HTML.</summary>
    public static bool DefaultAllowHtmlDraw { get; set; }

    /// <summary>Size of the text in whole pixels; a maxWidth of 0 or less leaves the width free.</summary>
    public virtual Size CalcTextSizeInt(System.Drawing.Graphics g, string text, Font font, StringFormat format, int maxWidth)
    {
      if (string.IsNullOrEmpty(text))
        return new Size(0, font.Height);
      SizeF size = maxWidth > 0 ? g.MeasureString(text, font, maxWidth, format) : g.MeasureString(text, font, PointF.Empty, format);
      return new Size((int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height));
    }

    /// <summary>
    /// Draws the text with the run of highlight.Length characters that starts at startIndex on a
    /// background of highlightColor; the rest of the text keeps foreColor on no background.
    /// </summary>
    public virtual void DrawMultiColorString(DevExpress.Utils.Drawing.GraphicsCache cache, Rectangle bounds, string text, string highlight, AppearanceObject appearance, Color foreColor, Color highlightColor, bool invert, int startIndex)
    {
      Font font = appearance.GetFont();
      TextFormatFlags flags = TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;
      if (!string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(highlight) && startIndex >= 0 && startIndex < text.Length)
      {
        int length = Math.Min(highlight.Length, text.Length - startIndex);
        int left = startIndex == 0 ? 0 : TextRenderer.MeasureText(cache.Graphics, text.Substring(0, startIndex), font, bounds.Size, flags).Width;
        int width = TextRenderer.MeasureText(cache.Graphics, text.Substring(startIndex, length), font, bounds.Size, flags).Width;
        Rectangle mark = Rectangle.Intersect(bounds, new Rectangle(bounds.X + left, bounds.Y + Math.Max(0, (bounds.Height - font.Height) / 2), width, Math.Min(bounds.Height, font.Height)));
        cache.FillRectangle(invert ? foreColor : highlightColor, mark);
      }
      TextRenderer.DrawText(cache.Graphics, text, font, bounds, foreColor, flags | TextFormatFlags.EndEllipsis);
    }

    public virtual void DrawLine(System.Drawing.Graphics g, Pen pen, Point p1, Point p2)
    {
      g.DrawLine(pen, p1, p2);
    }

    public virtual SizeF CalcTextSize(System.Drawing.Graphics g, string text, Font font, StringFormat format, int maxWidth)
    {
      return CalcTextSizeInt(g, text, font, format, maxWidth);
    }
  }
}
