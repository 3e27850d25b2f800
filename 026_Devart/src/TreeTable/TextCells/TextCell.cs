/*
 * Draws the string value that the view returns for the row item and column, in a fixed font chosen
 * at construction. MeasureWidth and Paint measure the text the same way, so the reported width
 * fits the drawn string. Painting centers the text vertically, spans the full cell width, and
 * truncates with an ellipsis when the cell is too narrow.
 */
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor.ZalbeLia;
using PaintEvents;
using Renderers;
using TreeGridControls;
using TreeRendering;

namespace TreeTable.TextCells
{
	internal class TextCell : CellRendererBase
	{
		private Color _normalTextColor;
		private Color _treeTableDisabledTextColor;
		private Font _normalFont;

		public TextCell(Color normalTextColor, Color treeTableDisabledTextColor, Font normalFont)
		{
			this._normalTextColor = normalTextColor;
			this._treeTableDisabledTextColor = treeTableDisabledTextColor;
			this._normalFont = normalFont;
		}

		#region Paint

		private Size CalculateTextSize(Graphics g, string itemText)
		{
			// Uses the constructor's font, so measuring and drawing agree on the text size.
			return PaintUtils.MeasureText(g, itemText, _normalFont);
		}

		private string GetItemTextForPainting(RenderContext args)
		{
			return args.GetTreeView().View.GetItemValue<string>(args.Row.Item, args.Column);
		}

		public override int MeasureWidth(Graphics g, RenderContext args)
		{
			string itemText = GetItemTextForPainting(args);
			Size size = CalculateTextSize(g, itemText);
			return size.Width;
		}

		public override void Paint(PaintArgs helper)
		{
			TreeTableView view = helper.GetTreeView();
			string itemText = GetItemTextForPainting(helper);

			Size size = CalculateTextSize(helper.Canvas, itemText);
			var pt = CenterPoint(helper.Bounds, size.Width, size.Height);
			// Only the Y from CenterPoint is used. The rectangle runs from there to the bottom of
			// the cell and across its full width.
			var rect = Rectangle.FromLTRB(helper.Bounds.Left, pt.Y, helper.Bounds.Right, helper.Bounds.Bottom);

			// A focused cell in a focused view is drawn with the second color passed to the
			// constructor; all other cells use the first.
			Color color = (helper.IsFocused && view.IsFocused()) ? _treeTableDisabledTextColor : _normalTextColor;
			PaintUtils.DrawString(helper.Canvas, itemText, _normalFont, rect, color, TextFormatFlags.EndEllipsis);
		}

		#endregion
	}
}
