/*
 * Produces 16x16 placeholder images: GetImage fills a magenta square, then draws the shell image
 * for the given id over it through a colour matrix. GetPlaceholderIndex returns -1 for every
 * input.
 */
using System.Drawing;
using System.Drawing.Imaging;
using Devart.Shell;
namespace Addin.Placeholders {
	internal static class ImageHelper {

		#region Methods

		public static int GetPlaceholderIndex(int imageIndex) {
			int index = -1;

			return index;
		}

		public static Image GetImage(int realId) {
			Image imageBack = new Bitmap(16, 16);
        	
			using (Graphics gCanvas = Graphics.FromImage(imageBack)) {
				using (SolidBrush brush = new SolidBrush(Color.FromArgb(255, 0, 255))) gCanvas.FillRectangle(brush, 0, 0, 16, 16);
				ColorMatrix colorM = new ColorMatrix();
				// Scales alpha by 100 and GDI+ clamps the result, so alpha 3 of 255 (about 0.012)
				// becomes 1.2 and then fully opaque; only alpha 0 stays transparent, leaving
				// magenta visible.
				colorM.Matrix33 = 100;
				ImageAttributes ia = new ImageAttributes();
				ia.SetColorMatrix(colorM, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
				Image im = ServiceManager.Images.GetImage(realId);
				gCanvas.DrawImage(im, new Rectangle(0, 0, 16, 16), 0, 0, 16, 16, GraphicsUnit.Pixel, ia);
				ia.Dispose();
			}

			return imageBack;
		}

		#endregion
	}
}
