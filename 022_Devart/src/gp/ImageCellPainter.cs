/*
 * Draws an image taken from the tree view for the row item and column, centred at its own size;
 * with no image the cell has width 0 and nothing is drawn.
 */
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor;

namespace gp
{
	internal class ImageCellPainter : CellPainter
	{
		public override int GetWidth(Graphics graphics, CellArgs args)
		{
			Image image = this.GetImage(args.GetTree(), args.GetColumn(), args.GetRow().Item);
			if (image == null)
			{
				return 0;
			}
			return image.Width;
		}

		public override void Paint(CellPaintArgs args)
		{
			Image image = this.GetImage(args.GetTree(), args.GetColumn(), args.GetRow().Item);
			if (image == null)
			{
				return;
			}
			Point point = this.GetCenteredLocation(args.GetBounds(), image.Width, image.Height);
			// The explicit width and height fix the drawn size at image.Width by image.Height.
			args.GetGraphics().DrawImage(image, point.X, point.Y, image.Width, image.Height);
		}

		private Image GetImage(KVr tree, anN column, ICompletionItem item)
		{
			return tree.View.GetValue<Image>(item, column);
		}
	}
}
