/*
 * Static drawing and lookup helpers for the UI. A grayscale color matrix built once in the static
 * constructor lets images be drawn or copied with a disabled look. The loading animation is chosen
 * by the shell's dark or light visual style. Category images and names are looked up through the
 * shell's category service, and null is returned when the service is absent, the id is Guid.Empty
 * or the lookup throws ArgumentException.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using Devart.SytaTor.Resources;
using Devart.Shell;

namespace Devart.SytaTor.UI
{
	public static class UiUtils
	{
		#region Fields

		static ImageAttributes disabledImageAttributes;

		#endregion Fields

		#region Constructors

		static UiUtils()
		{
			// Create disabled image attributes
			disabledImageAttributes = new ImageAttributes();
			// Each output red, green and blue channel becomes 0.3 of input red plus 0.59 of green
			// plus 0.11 of blue, so a pixel (200, 100, 0) becomes 60 + 59 + 0 = 119 in all three
			// channels; alpha passes through unchanged.
			disabledImageAttributes.SetColorMatrix(new ColorMatrix(
			   new float[][]{
							 new float[]{0.3f,0.3f,0.3f,0,0},
							 new float[]{0.59f,0.59f,0.59f,0,0},
							 new float[]{0.11f,0.11f,0.11f,0,0},
							 new float[]{0,0,0,1,0},
							 new float[]{0,0,0,0,1}})); 
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Gets rotating circles
		/// </summary>
		public static Image LoadingCircle
		{
			get
			{
				if (!ServiceManager.VisualStyle.IsDark)
					return Resources.Resources.LoadingCircleLight;
				else
					return Resources.Resources.LoadingCircleDark;
			}
		}

		#endregion Properties

		#region Methods

		public static Image DisableImage(Image image)
		{
			// Returns a new bitmap of the same size that the caller owns; the source image is only
			// read.
			Bitmap bmp = new Bitmap(image.Width,
				image.Height);

			using (Graphics g = Graphics.FromImage(bmp))
			{
				DrawImage(g, image,
					new Rectangle(0, 0, bmp.Width, bmp.Height),
					true);
			}

			return bmp;
		}

		public static void DrawImage(Graphics g, Image image, Rectangle bounds, bool disabled)
		{
			if (disabled)
				g.DrawImage(
					image,
					bounds,
					0,
					0,
					image.Width,
					image.Height,
					GraphicsUnit.Pixel,
					disabledImageAttributes
				);
			else
				g.DrawImage(image, bounds);
		}

		public static Image GetCategoryImage(Guid category)
		{
			ICategoryService categoryService = ServiceManager.TryGetService<ICategoryService>();
			if (categoryService != null && category != Guid.Empty)
			{
				ICategoryImageProvider provider = null;
				// An ArgumentException from the lookup is treated as an unknown category and
				// yields null rather than propagating.
				try
				{
					provider = categoryService.GetCategoryImageProviderByCategory(category);
				}
				catch (ArgumentException)
				{
					return null;
				}
				return provider.GetImage(category);
			}
			else
				return null;
		}

		public static string GetCategoryName(Guid categoryId)
		{
			ICategoryService categoryService = ServiceManager.TryGetService<ICategoryService>();
			if( categoryService != null && categoryId != Guid.Empty )
			{
				ICategory category = null;
				// Same rule as for images: an ArgumentException means an unknown category id, and
				// null is returned.
				try
				{
					category = categoryService.GetCategory(categoryId);
				}
				catch(ArgumentException)
				{
					return null;
				}
				return category.Name;
			}
			else
				return null;
		}
		#endregion Methods
	}
}
