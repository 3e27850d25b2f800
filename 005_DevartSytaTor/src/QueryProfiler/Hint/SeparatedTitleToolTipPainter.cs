/*
 * Paints a tooltip title item's text with TextRenderer, following the appearance's horizontal
 * alignment, then draws a horizontal line in the skin's separator colour just below the text to
 * divide the title from the content.
 */
using DevExpress.Utils;
using DevExpress.Utils.ViewInfo;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.SytaTor.QueryProfiler.Hint
{
	internal class SeparatedTitleToolTipPainter : ToolTipItemPainter
	{
		private readonly Color separatorColor;

		public SeparatedTitleToolTipPainter()
		{
			// The colour is read once here, so each painter instance keeps the skin colour that
			// was current when it was created.
			separatorColor = Devart.Shell.ServiceManager.VisualStyle.GetColor(Devart.Shell.SkinColors.SeparatorDarkForeColor);
		}

		public override void DrawText(ToolTipItemInfoArgs info)
		{
			TextFormatFlags flags = TextFormatFlags.TextBoxControl | TextFormatFlags.NoPadding;
			// The cast throws InvalidCastException unless the item being painted is a title item.
			ToolTipTitleItemViewInfo viewInfo = (ToolTipTitleItemViewInfo)info.ViewInfo;
			// Near alignment adds no flag, so the text is drawn with TextRenderer's default left
			// alignment.
			if (viewInfo.PaintAppearance.HAlignment == HorzAlignment.Center)
			{
				flags |= TextFormatFlags.HorizontalCenter;
			}
			else if (viewInfo.PaintAppearance.HAlignment == HorzAlignment.Far)
			{
				flags |= TextFormatFlags.Right;
			}
			TextRenderer.DrawText(info.Graphics, viewInfo.Text, viewInfo.PaintAppearance.Font, viewInfo.TextBounds, viewInfo.PaintAppearance.GetForeColor(), flags);
			Rectangle bounds = viewInfo.TextBounds;
			// The line spans the text width two pixels below its bottom edge; for example, bounds
			// with Y 10 and Height 15 put it at y 27.
			info.Paint.DrawLine(info.Graphics, info.Cache.GetPen(separatorColor), new Point(bounds.Left, bounds.Bottom + 2), new Point(bounds.Right, bounds.Bottom + 2));
		}
	}
}
