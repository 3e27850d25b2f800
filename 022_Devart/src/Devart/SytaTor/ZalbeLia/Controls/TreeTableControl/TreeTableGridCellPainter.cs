/*
 * Draws a grid cell's text value in a fixed font and measures it to give a minimal column width.
 * The value is read from the cell's view and sent through the code formatter only when a formatter
 * and code name are set and the item allows formatting, so measuring and painting use the same
 * string.
 */
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor.CodeDom;

namespace Devart.SytaTor.ZalbeLia.Controls.TreeTableControl
{
	internal class TreeTableGridCellPainter : GridCellPainter
	{
		private readonly Color _generalForeColor;
		private readonly Color _selectedForeColor;
		private readonly Font _font;
		private readonly ICodeFormatter _formatter;
		private readonly string _codeName;

		public TreeTableGridCellPainter(Color generalForeColor, Color selectedForeColor, Font font, ICodeFormatter formatter, string codeName)
		{
			_generalForeColor = generalForeColor;
			_selectedForeColor = selectedForeColor;
			_font = font;
			_formatter = formatter;
			_codeName = codeName;
		}

		private Size MeasureString(Graphics graphics, string str)
		{
			return PaintUtils.MeasureText(graphics, str, _font);
		}

		private string GetValueAsFormattedString(GridColumnViewCell viewCell)
		{
			var str = viewCell.ViewCell.View.GetValue<string>(viewCell.GetCellViewItem().Item, viewCell.Column);

			if (_formatter != null && !string.IsNullOrEmpty(_codeName) && viewCell.GetCellViewItem().Item.IsFormattingAllowed)
				return _formatter.FormatWord(str, _codeName);

			return str;
		}

		public override int GetColumnMinimalWidth(Graphics graphics, GridColumnViewCell viewCell)
		{
			string str = GetValueAsFormattedString(viewCell);
			Size size = MeasureString(graphics, str);
			return size.Width;
		}

		public override void Paint(PaintGridCellEventArgs e)
		{
			var viewCell = e.ViewCell;
			string str = GetValueAsFormattedString(viewCell);

			Size sizeString = MeasureString(e.Graphics, str);
			// A size with both dimensions zero means there is nothing to draw.
			if (sizeString.IsEmpty)
				return;

			Point alignment = CalculateTextAlignment(e.CellBounds, sizeString.Width, sizeString.Height);
			// Only the vertical offset of the alignment is used: the text spans the full cell
			// width from that offset down, and EndEllipsis truncates text too wide to fit.
			Rectangle bandBounds = Rectangle.FromLTRB(e.CellBounds.Left, alignment.Y, e.CellBounds.Right, e.CellBounds.Bottom);
			// A selected cell uses the selected color only while the grid has focus.
			Color foreColor = e.Selected && viewCell.IsGridFocused() ? _selectedForeColor : _generalForeColor;
			PaintUtils.DrawString(e.Graphics, str, _font, bandBounds, foreColor, TextFormatFlags.EndEllipsis);
		}
	}
}
