/*
 * Draws a name/value tooltip row from the fonts, sizes and value lines that PropertyItemViewInfo
 * computes. The name is drawn at the top left. The value is drawn either beside the name or line
 * by line under it, depending on how many entries ValueLines holds. The painter must be used with
 * that view info, since it casts to it.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.ViewInfo;
using DevExpress.Utils.Text;

namespace Devart.SytaTor.QueryProfiler.Diagram.Hints
{
  internal class PropertyItemPainter : ToolTipItemPainter
  {
    public PropertyItemPainter()
    {
    }

    public override void DrawText(ToolTipItemInfoArgs e)
    {
      var viewInfo = (PropertyItemViewInfo)e.ViewInfo;
      var flags = TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak | TextFormatFlags.NoPadding;
      var point = viewInfo.TextInfo.Bounds.Location;

      var titleFont = viewInfo.NameFont;
      var detailFrm = viewInfo.ValueFont;

      flags |= TextFormatFlags.Default;
      TextRenderer.DrawText(e.Graphics, viewInfo.PropertyName, titleFont, new Rectangle(point, viewInfo.NameSize), viewInfo.PaintAppearance.GetForeColor(), flags);

      if (viewInfo.ValueLines.Count == 1)
      {
        // One entry means the value fits beside the name. It fills the rest of the item's width,
        // right-aligned and cut with an ellipsis if it runs over.
        flags |= TextFormatFlags.EndEllipsis | TextFormatFlags.Right;
        var width = viewInfo.NameSize.Width;
        TextRenderer.DrawText(e.Graphics, viewInfo.PropertyValue, detailFrm, new Rectangle(point.X + width, point.Y, e.Bounds.Width - width, viewInfo.NameSize.Height), viewInfo.PaintAppearance.GetForeColor(), flags);
      }
      else
      {
        // k starts at 1, so the first value line sits one value-font height below the name.
        // Zero-length entries, such as the placeholder the view info inserts, are skipped without
        // advancing k.
        int k = 1;
        foreach (TextLineInfo substring in viewInfo.ValueLines)
        {
          if (substring.Length != 0)
          {
            var subStringBounds = new Rectangle(point.X, point.Y + k * detailFrm.Height, e.Bounds.Width, detailFrm.Height);
            k++;
            TextRenderer.DrawText(e.Graphics, viewInfo.PropertyValue.Substring(substring.StartIndex, substring.Length), detailFrm, subStringBounds, e.ViewInfo.PaintAppearance.GetForeColor(), TextFormatFlags.TextBoxControl | TextFormatFlags.NoPadding);
          }
        }
      }
    }
  }
}
