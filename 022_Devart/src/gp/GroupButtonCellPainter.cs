/*
 * Draws one of two small bitmaps centred in a cell, picked by the row's Sv5() result, and reports
 * a fixed width.
 */
#region Using directives

using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Devart.Shell.Common.Utils;

#endregion
namespace gp
{
	/// <summary>
	/// Used for drawing columns with a group centenar in a cell.
	/// </summary>
	internal class GroupButtonCellPainter : pao
	{
		#region Static fields
		private static readonly int buttonSize;
		private static readonly ImageList images;

		/// <summary>
		/// Initializes the static fields of the <see cref="GroupButtonCellPainter"/> class.
		/// </summary>
		static GroupButtonCellPainter()
		{
			// The bitmap strip is loaded once for the type from the assembly's embedded resources
			// and cut into square images of the scaled size.
			Image image = Image.FromStream((Assembly.GetAssembly(typeof(GroupButtonCellPainter)).GetManifestResourceStream("Controls.TreeTableControl.Images.GroupButtons.bmp")));
			buttonSize = WinUtils.Scale(11);
			images = new ImageList()
			{
				ImageSize = new Size(buttonSize, buttonSize),
				TransparentColor = Color.Magenta
			};
			// AddStrip cuts the strip into ImageSize-wide pieces: a strip twice buttonSize wide
			// yields images 0 and 1.
			images.Images.AddStrip(image);
		}
		#endregion

		#region Public methods
		public override int GetWidth(Graphics graphics, CellArgs args)
		{
			return buttonSize;
		}

		public override void Paint(CellPaintArgs args)
		{
			Point point = GetCenteredLocation(args.GetBounds(), buttonSize, buttonSize);
			Image image = images.Images[args.GetRow().Sv5() ? 0 : 1];
			args.GetGraphics().DrawImage(image, point);
		}
		#endregion
	}
}
