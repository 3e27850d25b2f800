/*
 * Draws the Image value that the view returns for the row item and column, centered in the cell at
 * its natural size.
 */
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor.ZalbeLia;
using PaintEvents;
using Renderers;
using TreeGridControls;
using TreeRendering;

namespace TreeTable.ImageCells
{
	internal class ImageCell : CellRendererBase
	{
		private Image GetImage(TreeTableView treeTable, TreeTableColumn column, object item)
		{
			return treeTable.View.GetItemValue<Image>(item, column);
		}

		public override int MeasureWidth(Graphics g, RenderContext args)
		{
			Image image = GetImage(args.GetTreeView(), args.Column, args.Row.Item);
			// A missing image measures as 0 wide and Paint draws nothing.
			if (image == null)
			{
				return 0;
			}
			return image.Width;
		}

		public override void Paint(PaintArgs helper)
		{
			Image image = GetImage(helper.GetTreeView(), helper.Column, helper.Row.Item);
			if (image == null)
			{
				return;
			}
			var pt = CenterPoint(helper.Bounds, image.Width, image.Height);
			helper.Canvas.DrawImage(image, pt.X, pt.Y, image.Width, image.Height);
		}
	}
}
