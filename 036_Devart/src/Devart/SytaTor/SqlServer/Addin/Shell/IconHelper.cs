/*
 * Puts a GDI+ image on an IDE command-bar button. The image and a generated mask are converted to
 * OLE picture objects, which are set as Picture and Mask through reflection on the
 * _CommandBarButton interface. The mask marks fully transparent pixels white and all others black.
 */
using System.Drawing;
using System.Drawing.Imaging;
using Devart.Shell;
using Microsoft.VisualStudio.CommandBars;

namespace Devart.SytaTor.SqlServer.Addin.Shell {
	public static class IconHelper {
		#region Methods
		public static void SetToButton(System.Drawing.Image img, Microsoft.VisualStudio.CommandBars.CommandBarButton button)
		{
			SetAxHostProperty("Picture", button, PictureConverter.ToPictureDispatch(img));
			// The mask is created here and disposed after use; the caller keeps ownership of img.
			using (Image mask = MakeBitmap(img))
			{
				SetAxHostProperty("Mask", button, PictureConverter.ToPictureDispatch(mask));
			}
		}
		private static Image MakeBitmap(Image img)
		{
			Bitmap newImage = new Bitmap(img.Width, img.Height);

			// Copies into a Bitmap so GetPixel works for any Image subtype; the copy is disposed
			// before returning.
			Bitmap transparentImg = new Bitmap(img);
			for (int i = 0; i < img.Width; i++)
			{
				for (int j = 0; j < img.Height; j++)
				{
					if (transparentImg.GetPixel(i, j).A == 0)
					{
						// transparent 
						newImage.SetPixel(i, j, Color.White);
					}
					else
					{
						// non transparent
						newImage.SetPixel(i, j, Color.Black);
					}
				}
			}

			transparentImg.Dispose();
			return newImage;
		}

		private static void SetAxHostProperty(string name, object obj, object value)
		{
			// The property is resolved on the interface type and then set on the button object.
			typeof(Microsoft.VisualStudio.CommandBars.CommandBarButton).GetInterface("_CommandBarButton").GetProperty(name)
				.SetValue(obj, value, null);
		}
		#endregion

		/// <summary>
		/// Derives from AxHost only to reach its protected static picture conversion methods; the
		/// private constructor prevents instances.
		/// </summary>
		private class PictureConverter: System.Windows.Forms.AxHost
		{
			#region Contractors
			// Prevent this class from being instanced
			private PictureConverter()
				: base(string.Empty)
			{
			}
			#endregion

			public static object ToPictureDispatch(Image c)
			{
				return System.Windows.Forms.AxHost.GetIPictureFromPicture(c);
			}

			public static void SavePicture(string tempFileName, object value)
			{
				System.Windows.Forms.AxHost.GetPictureFromIPicture(value).Save(tempFileName);
			}
		}
	}
}
