/*
 * Paints a tooltip item's text as pre-split lines. It reads the line breaks that
 * CustomItemViewInfo computed and draws each substring in its own row, stacked down from the top
 * of the text bounds. Text is centred only when the appearance asks for centre alignment.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.ViewInfo;
using DevExpress.Utils.Text;

namespace Devart.SytaTor.QueryProfiler.Diagram.Hints
{
  internal class CustomItemPainter : ToolTipItemPainter
  {
    public override void DrawText(ToolTipItemInfoArgs e)
    {
      var viewInfo = (CustomItemViewInfo)e.ViewInfo;
      var font = viewInfo.PaintAppearance.Font;
      var bounds = viewInfo.TextBounds;
      var text = viewInfo.Text;
      int textStringNumber = 0;
      var flags = TextFormatFlags.TextBoxControl | TextFormatFlags.NoPadding;
      if (viewInfo.PaintAppearance.HAlignment == DevExpress.Utils.HorzAlignment.Center)
        flags |= TextFormatFlags.HorizontalCenter;
      // Row height is the height TextRenderer measures for one letter. The line at index 2
      // therefore starts two such heights below TextBounds.Y.
      var charSize = TextRenderer.MeasureText("A", font);

      foreach (var substring in viewInfo.Lines)
      {
        var subStringBounds = new Rectangle(bounds.X, bounds.Y + textStringNumber * charSize.Height, bounds.Width, charSize.Height);
        textStringNumber++;
        TextRenderer.DrawText(e.Graphics, text.Substring(substring.StartIndex, substring.Length), font, subStringBounds, viewInfo.PaintAppearance.GetForeColor(), flags);
      }
    }
  }
}
