/*
 * Image cell: it gets the Image for the row's item and column from the control's View, reports the
 * image's width, and draws it centered at its pixel size.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia {
    internal class TreeImageControl : TreeCellControl {
        private Image GetImage(TreeTableControl control, TreeTableColumn column, object item) {
            return control.View.GetValue<Image>(item, column);
        }

		public override int MeasureWidth(Graphics g, TreeCellArgs cellArgs) {
            Image image = GetImage(cellArgs.Control, cellArgs.Column, cellArgs.Row.Item);

            // A missing image measures as zero width, and Draw then paints nothing.
            if (image == null) {
                return 0;
            }

            return image.Width;
        }

        public override void Draw(DrawCellArgs args) {
            Image image = GetImage(args.Control, args.Column, args.Row.Item);

            if (image == null) {
                return;
            }

            Point drawPoint = this.GetDrawPoint(args.ClipRectangle, image.Width, image.Height);
            // Passing an explicit width and height draws the image at its pixel size instead of
            // scaling it by its resolution.
            args.Graphics.DrawImage(image, drawPoint.X, drawPoint.Y, image.Width, image.Height);
        }
    }
}
