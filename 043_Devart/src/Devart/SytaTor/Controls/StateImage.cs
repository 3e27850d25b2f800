/*
 * Wraps a caller-supplied image and lazily builds three derived bitmaps from it: a disabled
 * rendering tied to a colour, an inverted white-on-transparent version and a lightened version.
 * Each is cached until the image changes or the object is disposed. The Image setter and Dispose
 * dispose the derived bitmaps but only drop the reference to the source image. GetSize adds
 * style-dependent padding, and ToGrayscale is a standalone helper that returns a new bitmap.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Common;

namespace Devart.SytaTor.Controls
{
	internal class StateImage : IDisposable
	{
		public StateImage()
		{
			this.image = null;
			this.disabledImage = null;
			this.disabledColor = System.Drawing.Color.Empty;
			this.inverseImage = null;
			this.lightenedImage = null;
		}

		public void Dispose()
		{
			if (this.image != null)
			{
				this.image = null;
			}
			if (this.disabledImage != null)
			{
				this.disabledImage.Dispose();
				this.disabledImage = null;
			}
			if (this.inverseImage != null)
			{
				this.inverseImage.Dispose();
				this.inverseImage = null;
			}
			if (this.lightenedImage != null)
			{
				this.lightenedImage.Dispose();
				this.lightenedImage = null;
			}
		}

		public StateImage(Image c)
		{
			this.image = c;
			this.disabledImage = null;
			this.inverseImage = null;
			this.lightenedImage = null;
		}

		public static StateImage CreateEmpty()
		{
			return new StateImage();
		}

		public virtual Image Image
		{
			get
			{
				return this.image;
			}
			set
			{
				// Assigning the same reference keeps the caches. A new image discards them so that
				// each getter rebuilds from it.
				if (this.image != value)
				{
					if (this.image != null)
					{
						this.image = null;
					}
					if (this.disabledImage != null)
					{
						this.disabledImage.Dispose();
						this.disabledImage = null;
					}
					if (this.inverseImage != null)
					{
						this.inverseImage.Dispose();
						this.inverseImage = null;
					}
					if (this.lightenedImage != null)
					{
						this.lightenedImage.Dispose();
						this.lightenedImage = null;
					}
					this.image = value;
				}
			}
		}

		public virtual Image GetDisabledImage(Color c)
		{
			// Only one colour is cached, so alternating between two colours redraws the bitmap on
			// every call. The new bitmap is built before the old one is disposed.
			if (this.disabledImage == null || c != this.disabledColor)
			{
				// A 32bpp ARGB bitmap starts fully transparent, so whatever DrawImageDisabled
				// leaves unpainted stays transparent.
				Bitmap bitmap = new Bitmap(this.image.Width, this.image.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
				Graphics graphics = Graphics.FromImage(bitmap);
				ControlPaint.DrawImageDisabled(graphics, this.image, 0, 0, c);
				graphics.Dispose();
				this.disabledColor = c;
				if (this.disabledImage != null)
				{
					this.disabledImage.Dispose();
				}
				this.disabledImage = bitmap;
			}
			return this.disabledImage;
		}

		public virtual Image GetInverseImage()
		{
			if (this.inverseImage == null)
			{
				Bitmap bitmap = new Bitmap(this.image);
				Size size = this.GetImageSize();
				for (int i = 0; i < size.Width; i++)
				{
					for (int j = 0; j < size.Height; j++)
					{
						Color pixel = bitmap.GetPixel(i, j);
						if (pixel != this.transparentColor)
						{
							// Fully opaque white pixels become transparent and every other
							// non-transparent pixel becomes white, which inverts which areas are
							// drawn.
							if (pixel.R == 255 && pixel.G == 255 && pixel.B == 255 && pixel.A == 255)
							{
								bitmap.SetPixel(i, j, this.transparentColor);
							}
							else
							{
								bitmap.SetPixel(i, j, Color.White);
							}
						}
					}
				}
				this.inverseImage = bitmap;
			}
			return this.inverseImage;
		}

		public virtual Image GetLightenedImage()
		{
			if (this.lightenedImage == null)
			{
				Bitmap bitmap = new Bitmap(this.image);
				Size size = this.GetImageSize();
				for (int i = 0; i < size.Width; i++)
				{
					for (int j = 0; j < size.Height; j++)
					{
						Color color = bitmap.GetPixel(i, j);
						if (color != this.transparentColor)
						{
							// Each channel rises by 76, less 19 for every 64 of value after adding
							// 32. For example, 0 becomes 76, 128 becomes 166 and 255 becomes 255.
							// The three-argument FromArgb makes every processed pixel fully
							// opaque.
							Color lightenedColor = Color.FromArgb(color.R + 76 - (color.R + 32) / 64 * 19, color.G + 76 - (color.G + 32) / 64 * 19, color.B + 76 - (color.B + 32) / 64 * 19);
							bitmap.SetPixel(i, j, lightenedColor);
						}
					}
				}
				this.lightenedImage = bitmap;
			}
			return this.lightenedImage;
		}

		public virtual Size GetImageSize()
		{
			if (this.Image == null)
			{
				return Size.Empty;
			}
			return this.Image.Size;
		}

		public virtual Size GetSize(VisualStyle c)
		{
			Size size = this.GetImageSize();
			int style = (int)c;
			// A 16x16 image measures 18x18 for style values 1 and 2, and 17x17 for any other.
			if (style == 1 || style == 2)
			{
				size.Width += this.styledPaddingWidth;
				size.Height += this.styledPaddingHeight;
			}
			else
			{
				size.Width += this.paddingWidth;
				size.Height += this.paddingHeight;
			}
			return size;
		}

		public static Image ToGrayscale(Image c)
		{
			Bitmap bitmap = new Bitmap(c);
			for (int i = 0; i < bitmap.Width; i++)
			{
				for (int j = 0; j < bitmap.Height; j++)
				{
					Color pixel = bitmap.GetPixel(i, j);
					// Uses the 0.3/0.59/0.11 luminance weights, boosted by 1.5 and clamped. Grey
					// 100 becomes 150, and grey 200 reaches 300 and is clamped to 255. Alpha is
					// kept and the source image is not modified.
					int grey = (int)(((float)pixel.R * 0.3f + (float)pixel.G * 0.59f + (float)pixel.B * 0.11f) * 1.5f);
					if (grey > 255)
					{
						grey = 255;
					}
					bitmap.SetPixel(i, j, Color.FromArgb((int)pixel.A, grey, grey, grey));
				}
			}
			return bitmap;
		}

		private Image image;

		private Image disabledImage;

		private Color disabledColor;

		private Image inverseImage;

		private Image lightenedImage;

		/// <summary>
		/// Only pixels whose ARGB is exactly zero are skipped by the inverse and lightened passes.
		/// </summary>
		private readonly Color transparentColor = Color.FromArgb(0, 0, 0, 0);

		private readonly int styledPaddingWidth = 2;

		private readonly int styledPaddingHeight = 2;

		private readonly int paddingWidth = 1;

		private readonly int paddingHeight = 1;
	}
}
