/*
 * Renders an image column: it reads the cell's Image through the control's View and draws it at
 * its natural size, centred in the cell.
 */
namespace Devart.SytaTor.ZalbeLia
{
    using System.Windows.Forms;
    using System.Drawing;

    internal class TreeImageControl : TreeCellControl
    {
        private Image GetImage(TreeTableControl tree, TreeTableColumn column, object item)
        {
            return (Image)tree.View.GetValue<Image>(item, column);
        }

        public override int MeasureWidth(Graphics g, TreeCellArgs cellArgs)
        {
            Image image = GetImage(cellArgs.Control, cellArgs.Column, cellArgs.Row.Item);
            // A null image measures as 0 wide, and Draw then paints nothing, so an empty cell
            // takes no width.
            if (image == null)
            {
                return 0;
            }

            return image.Width;
        }

        public override void Draw(DrawCellArgs args)
        {
            Image image = GetImage(args.Control, args.Column, args.Row.Item);
            if (image == null)
            {
                return;
            }
            // Centring uses the image's own size, so an image larger than the cell overhangs its
            // edges equally.
            Point drawPt = GetDrawPoint(args.ClipRectangle, image.Width, image.Height);
            args.Graphics.DrawImage(image, drawPt.X, drawPt.Y, image.Width, image.Height);
        }
    }
}
