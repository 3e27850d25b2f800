/*
 * Draws a tree cell whose value is an array of text pieces, each with its own color. The cell
 * width comes from measuring all the pieces joined together. Draw paints the pieces left to right,
 * narrowing the clip rectangle by each piece's measured width. When the row is selected, the
 * tree's selection is active and the selection-color constructor was used, the joined text is
 * drawn once in that single color instead.
 */
using System.Text;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.SytaTor.ZalbeLia
{
	public struct TextColor
	{
		public string Text;
		public Color ForeColor;

		public TextColor(string text, Color foreColor)
		{
			this.Text = text;
			this.ForeColor = foreColor;
		}
	}

	internal class ColorizedLabelControl : TreeCellControl
	{
		Color selectionForeColor;
		Font font;
		bool useSelectionForeColor;

		public ColorizedLabelControl(Color selectionForeColor, Font font)
			: this(font)
		{
			this.selectionForeColor = selectionForeColor;
			this.useSelectionForeColor = true;
		}

		public ColorizedLabelControl(Font font)
		{
			this.font = font;
			this.useSelectionForeColor = false;
		}
		
		/// <summary>
		/// Reads the cell value from the tree's view by row item and column. GetText and Draw both
		/// rely on it returning the TextColor array for this cell.
		/// </summary>
		TextColor[] GetTextColors(TreeCellArgs cellArgs)
		{
			return cellArgs.Control.View.GetValue<TextColor[]>(cellArgs.Row.Item, cellArgs.Column);
		}
		
		string GetText(TreeCellArgs cellArgs)
		{
			StringBuilder sb = new StringBuilder();
			TextColor[] textParts = GetTextColors(cellArgs);
			for (int i = 0; i < textParts.Length; i++)
			{
				sb.Append(textParts[i].Text);
			}
			return sb.ToString();
		}
		
		Size MeasureSize(Graphics g, string text)
		{
			return PaintUtils.MeasureText(g, text, this.font);
		}

		public override int MeasureWidth(Graphics g, TreeCellArgs cellArgs)
		{
			string text = GetText(cellArgs);
			Size size = MeasureSize(g, text);
			return size.Width;
		}

		public override void Draw(DrawCellArgs args)
		{
			TreeTableControl tree = args.Control;
			string text = GetText(args);
			Size size = MeasureSize(args.Graphics, text);
			Point drawPoint = GetDrawPoint(args.ClipRectangle, size.Width, size.Height);

			// The clip keeps the full cell width but starts at the vertical position computed for
			// the whole text, so every piece shares one baseline.
			Rectangle clipRect = Rectangle.FromLTRB(args.ClipRectangle.Left, drawPoint.Y, args.ClipRectangle.Right, args.ClipRectangle.Bottom);

			// All three conditions must hold. A control built with only a font never uses the
			// single-color path.
			if (args.IsRowSelected && tree.SelectionActive && useSelectionForeColor)
			{
				PaintUtils.DrawString(args.Graphics, text, this.font, clipRect,
					this.selectionForeColor, TextFormatFlags.EndEllipsis);
				return;
			}

			TextColor[] textParts = GetTextColors(args);
			for (int i = 0; i < textParts.Length; i++)
			{
				PaintUtils.DrawString(args.Graphics, textParts[i].Text, this.font, clipRect,
					textParts[i].ForeColor, TextFormatFlags.EndEllipsis);
				int width = MeasureSize(args.Graphics, textParts[i].Text).Width;
				// Moves the clip past the piece just drawn. For example, a clip at X 10, width
				// 100, with a piece 30 wide, becomes X 40, width 70. EndEllipsis trims a piece
				// that no longer fits.
				clipRect = new Rectangle(clipRect.X + width, clipRect.Y, clipRect.Width - width, clipRect.Height);
			}
		}
	}
}
