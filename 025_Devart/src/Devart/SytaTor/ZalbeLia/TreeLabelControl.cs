/*
 * Text cell that gets a string for the row's item and column from the control's View and draws it
 * in a fixed font. It uses selectionForeColor when the row is selected and the control's selection
 * is active, and foreColor otherwise.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia {
    internal class TreeLabelControl : TreeCellControl {
		private Color foreColor;
		private Color selectionForeColor;
		private Font font;

		public TreeLabelControl(Color foreColor, Color selectionForeColor, Font font) {
			this.foreColor = foreColor;
			this.selectionForeColor = selectionForeColor;
			this.font = font;
		}

        /// <summary>
        /// Goes through PaintUtils, so the measuring flags match the ones used by DrawString.
        /// </summary>
        private Size MeasureSize(Graphics g, string text) {
			return PaintUtils.MeasureText(g, text, font);
        }

        private string GetText(TreeCellArgs cellArgs) {
            return cellArgs.Control.View.GetValue<string>(cellArgs.Row.Item, cellArgs.Column);
        }

		public override int MeasureWidth(Graphics g, TreeCellArgs cellArgs) {
            string text = GetText(cellArgs);
			Size size = MeasureSize(g, text);

			return size.Width;
        }

        public override void Draw(DrawCellArgs args) {
			TreeTableControl control = args.Control;
            string text = GetText(args);
			Size size = MeasureSize(args.Graphics, text);
            Point drawPoint = this.GetDrawPoint(args.ClipRectangle, size.Width, size.Height);
            // Only the vertical centering is used; the rectangle spans the full cell width, so the
            // text starts at the left edge. For example, a clip of 0,0,100,20 with a text height
            // of 13 gives y = 4 and a rectangle from 0,4 to 100,20.
            Rectangle drawRect = Rectangle.FromLTRB(args.ClipRectangle.Left, drawPoint.Y, args.ClipRectangle.Right, args.ClipRectangle.Bottom);
            Color color = args.IsRowSelected && control.SelectionActive ? this.selectionForeColor : this.foreColor;
            // Text wider than the cell is cut off with an ellipsis.
            PaintUtils.DrawString(args.Graphics, text, this.font, drawRect, color, TextFormatFlags.EndEllipsis);
        }
    }
}
