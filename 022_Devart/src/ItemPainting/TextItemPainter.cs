/*
 * Draws and measures a completion item's text in its cell. Both paths get the visible text from
 * the item's view for the cell's row item and column, and measure it with the stored font. The
 * text colour depends on focus and whether the item has a declaration statement. Text that
 * overflows ends in an ellipsis.
 */
using System.Drawing;
using System.Windows.Forms;

using Devart.SytaTor.ZalbeLia;
using CompletionItems;
using ItemCells;
using ItemCellPainting;

namespace ItemPainting
{
	internal class TextItemPainter : ItemPainterBase
	{
		private Color highlightForeColor;
		private Color foreColor;
		private Font font;

		public TextItemPainter(Color foreColor, Color highlightForeColor, Font font)
		{
			this.highlightForeColor = highlightForeColor;
			this.foreColor = foreColor;
			this.font = font;
		}

		private Size PaintTextMeasure(Graphics g, string text)
		{
			return PaintUtils.MeasureText(g, text, this.font);
		}

		public override int MeasureWidth(Graphics g, ItemCell cell)
		{
			// The text is resolved the same way as in Draw, so the measured width matches the
			// painted text.
			string visibleText = cell.GetItem().View.GetVisibleText(cell.Row.Item, cell.Column);
			int width = PaintTextMeasure(g, visibleText).Width;

			return width;
		}

		public override void Draw(ItemCellPaintArgs args)
		{
			IItem item = args.GetItem();
			string visibleText = item.View.GetVisibleText(args.Row.Item, args.Column);
			Size size = PaintTextMeasure(args.Graphics, visibleText);
			Point pt = GetPoint(args.Rectangle, size.Width, size.Height);
			// Only the Y of the computed point is used. The rectangle keeps the cell's full width,
			// so overflowing text gets an ellipsis at the right edge.
			Rectangle rect = Rectangle.FromLTRB(args.Rectangle.Left, pt.Y, args.Rectangle.Right, args.Rectangle.Bottom);
			// The highlight colour needs both a focused item and a declaration statement; if
			// either is false, the normal colour is used.
			Color color = (args.FocusedItem && item.HasDeclarationStatement()) ? this.highlightForeColor : this.foreColor;
			PaintUtils.DrawString(args.Graphics, visibleText, this.font, rect, color, TextFormatFlags.EndEllipsis);
		}
	}
}
