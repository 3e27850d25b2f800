using System;
using System.Drawing;
using VelneNo.Common;

namespace VelneNo.Editor
{
  /// <summary>
  /// Renders a run of the editor's lines into a canvas: for the printer (a printed page) and for
  /// the page layout (PageView paints a page's text).
  /// </summary>
  internal partial class SyntaxEditor
  {
    /// <summary>
    /// Draws the display lines from <paramref name="firstLine"/> that fit in <paramref name="area"/>
    /// (its size; drawn at <paramref name="origin"/>, scaled by <paramref name="scaleX"/> and
    /// <paramref name="scaleY"/>). <paramref name="paintBackground"/> fills the backgrounds of the
    /// text; <paramref name="printing"/> leaves a line that starts right at the bottom to the
    /// next page.
    /// </summary>
    public void RenderToGraphics(Canvas canvas, int firstLine, Rectangle area, Point origin, float scaleX, float scaleY, bool paintBackground, bool printing)
    {
      if (canvas == null)
        return;
      bool background = canvas.GetPaintBackground();
      canvas.SetPrintRect(origin.X, origin.Y, scaleX, scaleY);
      try
      {
        canvas.SetPaintBackground(paintBackground);
        int lineHeight = Math.Max(canvas.GetLineHeight(), 1);
        int count = Math.Max(area.Height / lineHeight, 1) + (printing ? 0 : 1);
        int first = Math.Max(firstLine, 0);
        m().DrawLines(canvas, first, first + count, new Point(area.Left, area.Top), area, printing);
      }
      finally
      {
        canvas.SetPaintBackground(background);
        canvas.EndPrint();
      }
    }

    public void a(Canvas canvas, int firstLine, Rectangle area, Point origin, float scaleX, float scaleY, bool paintBackground, bool printing)
    {
      RenderToGraphics(canvas, firstLine, area, origin, scaleX, scaleY, paintBackground, printing);
    }
  }
}
