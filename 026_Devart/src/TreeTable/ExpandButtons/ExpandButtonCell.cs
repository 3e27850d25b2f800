/*
 * Draws an 11×11 expand or collapse glyph taken from an embedded bitmap. Keyboard and mouse expand
 * behaviour comes from ExpandableCellBase.
 */
using System.Drawing;
using System.Windows.Forms;
using PaintEvents;
using TreeRendering;
using TreeTable.ExpandableCells;

namespace TreeTable.ExpandButtons
{
	internal class ExpandButtonCell : ExpandableCellBase
	{
		private static ImageList _groupExpanderImages;

		/// <summary>
		/// Runs once for the type. AddStrip splits the bitmap into 11-pixel images, and magenta
		/// becomes transparent.
		/// </summary>
		static ExpandButtonCell()
		{
			Image img = Image.FromStream(global::System.Reflection.Assembly.GetAssembly(typeof(ExpandButtonCell)).GetManifestResourceStream("Controls.TreeTableControl.Images.GroupButtons.bmp"));

			_groupExpanderImages = new ImageList();
			_groupExpanderImages.ImageSize = new Size(11, 11);
			_groupExpanderImages.TransparentColor = Color.Magenta;
			_groupExpanderImages.Images.AddStrip(img);
		}

		public override int MeasureWidth(Graphics g, RenderContext args)
		{
			return 11;
		}

		public override void Paint(PaintArgs helper)
		{
			var pt = CenterPoint(helper.Bounds, 11, 11);

			// Image 0 is drawn for expanded rows and image 1 for collapsed rows.
			Image image = _groupExpanderImages.Images[helper.Row.IsExpanded ? 0 : 1];
			helper.Canvas.DrawImage(image, pt);
		}
	}
}
