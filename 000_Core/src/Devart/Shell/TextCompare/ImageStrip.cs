using System.Drawing;
using System.IO;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// A strip of images of one size read from a stream and cut into cells, addressed by index.
	/// Without a stream (the image resource is absent) every cell is null.
	/// </summary>
	public sealed class ImageStrip
	{
		private readonly Image[] images;

		public ImageStrip(Stream stream, int width, int height)
		{
			if (stream == null)
			{
				images = new Image[0];
				return;
			}
			using (Bitmap strip = new Bitmap(stream))
			{
				int count = width > 0 ? strip.Width / width : 0;
				images = new Image[count];
				for (int i = 0; i < count; i++)
					images[i] = strip.Clone(new Rectangle(i * width, 0, width, System.Math.Min(height, strip.Height)), strip.PixelFormat);
			}
		}

		public Image this[int index]
		{
			get { return index >= 0 && index < images.Length ? images[index] : null; }
		}
	}
}
