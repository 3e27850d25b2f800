using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using Devart.Shell.Common.ImageRepository;
using DevExpress.Utils;
using ImageCollection = Devart.Shell.Common.ImageRepository.ImageCollection;

namespace Devart.Shell
{
	/// <summary>
	/// Category image provider.
	/// </summary>
	public class CategoryImageProvider : ICategoryImageProvider, IDisposable
	{
		#region Private fields

		/// <summary>
		/// Holds single-size images: plain category icons plus Corner composites, which keep the
		/// base image's own size.
		/// </summary>
		private ImageCollection simpleImages;
		/// <summary>
		/// Holds side-by-side composites; the constructor makes it twice as wide as simpleImages,
		/// for example 32x16 when icons are 16x16.
		/// </summary>
		private ImageCollection complexImages;
		private ICategoryProvider categoryProvider;
		private IVisualStyleService visualStyleService;
		private Pen standartPen;
		private bool isDarkStyle;

		#endregion Private fields

		#region ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="CategoryImageProvider"/> class.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CategoryImageProvider()
			: this(null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CategoryImageProvider"/> class.
		/// </summary>
		/// <param name="categoryProvider"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CategoryImageProvider(ICategoryProvider categoryProvider)
		{
			this.categoryProvider = categoryProvider;
			this.simpleImages = new ImageCollection();

			// Without a registered image repository the icons fall back to 16x16; otherwise they
			// match the repository's image size.
			if (!ServiceManager.IsServiceRegistered<IImageRepository>())
				this.simpleImages.ImageSize = new Size(16, 16);
			else
				this.simpleImages.ImageSize = new Size(ServiceManager.Images.ImageSize.Width, ServiceManager.Images.ImageSize.Height);
			
			this.complexImages = new ImageCollection();
			this.complexImages.ImageSize = new Size(simpleImages.ImageSize.Width * 2, simpleImages.ImageSize.Height);
			this.visualStyleService = ServiceManager.TryGetService<IVisualStyleService>();
			if (visualStyleService != null)
			{
				// The outline uses the skin's bar form background color, which makes the shape
				// edge blend with the surrounding UI.
				this.standartPen = new Pen(visualStyleService.GetColor(SkinColors.BarFormBackground));
				this.isDarkStyle = visualStyleService.IsDark;
				// This subscription is removed in Dispose so the service does not keep raising
				// events into a disposed provider.
				this.visualStyleService.StyleChanged += visualStyleService_StyleChanged;
			}
			else
			{
				this.standartPen = new Pen(Color.LightGray);
			}
		}

		#endregion ctor

		#region Private methods

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void visualStyleService_StyleChanged(object sender, EventArgs e)
		{
			if (ImageChanged != null)
				ImageChanged(this, new EventArgs());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Image getComplexImage(ICategory category, Image baseImage, ImageLocationType imageLocationType)
		{
			// Traced with a 16x16 base image and a 32x16 complex size. Right draws the base at
			// (0,0) and the icon at (16,0). Left draws the base at (16,0) and the icon at (0,0).
			// Corner uses a 16x16 canvas, shrinks the icon to 9x9 and places it at (7,7).
			Rectangle baseImageRect = new Rectangle(0, 0, baseImage.Width, baseImage.Height);
			Point categoryImagePoint = Point.Empty;
			Size imageSize = new Size(complexImages.ImageSize.Width, complexImages.ImageSize.Height);
			Size categoryImageSize = new Size(baseImage.Width, baseImage.Height);
			bool imageIsMiniToBaseImage = false;

			if (imageLocationType == ImageLocationType.Right)
				categoryImagePoint = new Point(baseImage.Width, 0);
			else if (imageLocationType == ImageLocationType.Left)
				baseImageRect = new Rectangle(baseImage.Width, 0, baseImage.Width, baseImage.Height);
			else if (imageLocationType == ImageLocationType.Corner)
			{
				imageSize = new Size(baseImage.Width, baseImage.Height);
				categoryImageSize = new Size((baseImage.Width / 2) + 1, (baseImage.Height / 2) + 1);
				int xPos = baseImage.Width - categoryImageSize.Width;
				int yPos = baseImage.Height - categoryImageSize.Height;
				categoryImagePoint = new Point(xPos, yPos);
				imageIsMiniToBaseImage = true;
			}
			Bitmap composedImage = new Bitmap(imageSize.Width, imageSize.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			var composedGraphic = Graphics.FromImage(composedImage);
			composedGraphic.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
			composedGraphic.DrawImage(baseImage, baseImageRect);
			// For Corner, the cached icon is cropped to its drawn pixels so the shape fills the
			// small square instead of keeping its margins.
			Image categoryImage = imageIsMiniToBaseImage ? normalizeImage(GetImage(category)) : GetImage(category);
			composedGraphic.DrawImage(categoryImage, new Rectangle(categoryImagePoint, categoryImageSize));
			composedGraphic.Dispose();
			// Only the cropped clone is owned here; the uncropped icon belongs to simpleImages and
			// must not be disposed.
			if (imageIsMiniToBaseImage)
				categoryImage.Dispose();

			return composedImage;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Image normalizeImage(Image image)
		{
			// Finds the bounding box of pixels whose color name is not "0". Here left and right
			// collect the smallest x and y, and top and bottom the largest x and y. The box is
			// then cloned as a new bitmap.
			Bitmap bmp = (Bitmap)image;
			int left = bmp.Width;
			int right = bmp.Height;
			int top = 0;
			int bottom = 0;
			for (int x = 0; x < bmp.Width; x++)
			{
				for (int y = 0; y < bmp.Height; y++)
				{
					string color = bmp.GetPixel(x, y).Name;
					if (color != "0")
					{
						if (x > top)
							top = x;
						if (x < left)
							left = x;
						if (y > bottom)
							bottom = y;
						if (y < right)
							right = y;
					}
				}
			}
			return bmp.Clone(new Rectangle(left, right, top - left + 1, bottom - right + 1), bmp.PixelFormat);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Image getImage(ICategory category, ImageCollection imageCollection, Image baseImage = null, ImageLocationType imageLocationType = ImageLocationType.Right)
		{
			// The style is checked before the key lookup, so a stale cached image drawn with the
			// old pen is never returned after a theme switch.
			checkStyle();
			// The cache key is the category id, plus the base image's Tag when it has one, plus
			// ":Location" for any placement other than Right. For example, Corner yields
			// "<id><tag>:Corner". Right keeps the shorter key because it lives in its own
			// collection.
			string imageIndexKey = category.Id.ToString();
			if (baseImage != null)
			{
				if (baseImage.Tag != null)
					imageIndexKey += baseImage.Tag.ToString();
				if (imageLocationType != ImageLocationType.Right)
					imageIndexKey += ":" + imageLocationType.ToString();
			}
			int imageIndex = imageCollection.IndexOfKey(imageIndexKey);
			if (imageIndex >= 0)
			{
				return imageCollection[imageIndex];
			}

			// On a cache miss the image is built once and stored under its key; later calls return
			// the same instance.
			Image image = baseImage != null ? getComplexImage(category, baseImage, imageLocationType) : getImage(category);
			imageCollection.Add(image, imageIndexKey);
			return image;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Image getImage(ICategory category)
		{
			// Starts from a transparent ARGB canvas; a shape value not matched below leaves the
			// icon blank.
			Bitmap image = new Bitmap(simpleImages.ImageSize.Width, simpleImages.ImageSize.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			Graphics categoryGraphics = Graphics.FromImage(image);

			categoryGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
			if (category.Shape == CategoryShape.Circle)
				drawCircle(categoryGraphics, category.Color);
			else if (category.Shape == CategoryShape.Square)
				drawSquare(categoryGraphics, category.Color);
			else if (category.Shape == CategoryShape.Triangle)
				drawTriangle(categoryGraphics, category.Color);
			else if (category.Shape == CategoryShape.Rhombus)
				drawRhombus(categoryGraphics, category.Color);

			categoryGraphics.Dispose();
			return image;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void drawCircle(Graphics graphics, Color color)
		{
			// With a 16x16 icon the ellipse occupies (2,2) with size 11x11, leaving room for the
			// pen outline inside the canvas.
			Rectangle elipseRect = new Rectangle(2, 2, simpleImages.ImageSize.Width - 5, simpleImages.ImageSize.Height - 5);
			using (SolidBrush brush = new SolidBrush(color))
			{
				graphics.FillEllipse(brush, elipseRect);
				graphics.DrawEllipse(standartPen, elipseRect);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void drawSquare(Graphics graphics, Color color)
		{
			// With a 16x16 icon the square sits at (3,3) and is 10x10.
			Rectangle rectRect = new Rectangle(3, 3, simpleImages.ImageSize.Width - 6, simpleImages.ImageSize.Height - 6);
			using (SolidBrush brush = new SolidBrush(color))
			{
				graphics.FillRectangle(brush, rectRect);
				graphics.DrawRectangle(standartPen, rectRect);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void drawTriangle(Graphics graphics, Color color)
		{
			// With a 16x16 icon the points are (2,13), (8,3) and (14,13). The first point is
			// repeated so the outline closes.
			Point[] polygonPoints = new[]
				                        {
					                        new Point(2, simpleImages.ImageSize.Height - 3), 
											new Point(simpleImages.ImageSize.Width / 2,  3), 
											new Point(simpleImages.ImageSize.Width - 2,  simpleImages.ImageSize.Height - 3),
					                        new Point(2, simpleImages.ImageSize.Height - 3)
				                        };

			drawPolygon(graphics, polygonPoints, color);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void drawRhombus(Graphics graphics, Color color)
		{
			// With a 16x16 icon the points run around (3,8), (8,2), (13,8) and (8,14), then return
			// to the start.
			Point[] polygonPoints = new[]
				                        {
					                        new Point(3, simpleImages.ImageSize.Height / 2), 
											new Point(simpleImages.ImageSize.Width / 2,  2), 
											new Point(simpleImages.ImageSize.Width - 3,  simpleImages.ImageSize.Height / 2),
											new Point(simpleImages.ImageSize.Width / 2,  simpleImages.ImageSize.Height - 2), 
											new Point(3, simpleImages.ImageSize.Height / 2)
				                        };

			drawPolygon(graphics, polygonPoints, color);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void drawPolygon(Graphics graphics, Point[] pts, Color color)
		{
			using (SolidBrush brush = new SolidBrush(color))
			{
				// Every point is given path type 1, a line segment, so the path is a
				// straight-edged polygon that is both filled and outlined.
				byte[] types = new byte[pts.Length];
				for (int i = 0; i < types.Length; i++)
					types[i] = 1;

				using (var path = new System.Drawing.Drawing2D.GraphicsPath(pts, types))
				{
					graphics.FillPath(brush, path);
					graphics.DrawPath(standartPen, path);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void checkStyle()
		{
			if (visualStyleService == null)
				return;
			// Only a flip of the dark flag triggers a rebuild. The pen is replaced, both caches
			// are cleared, and the flag is stored last so the next call sees the new state.
			if (this.isDarkStyle != visualStyleService.IsDark)
			{
				if (this.standartPen != null)
					this.standartPen.Dispose();
				this.standartPen = new Pen(visualStyleService.GetColor(SkinColors.BarFormBackground));
				this.Reset();
				this.isDarkStyle = visualStyleService.IsDark;
			}
		}

		#endregion Private methods

		#region ICategoryImageProvider

		/// <summary>
		/// Gets an image corresponding to the specific category.
		/// </summary>
		/// <param name="categoryId">The identifier of a category.</param>
		/// <returns>A category image.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Image GetImage(Guid categoryId)
		{
			// Lookups by id need a category provider, and the parameterless constructor leaves it
			// null. An unknown id returns null rather than an image.
			Guard.ArgumentNotNull(categoryProvider, "categoryProvider");
			ICategory category = categoryProvider.GetCategory(categoryId);
			if (category == null)
				return null;

			return getImage(category, simpleImages);
		}

		/// <summary>
		/// Gets an image corresponding to the specific category.
		/// </summary>
		/// <param name="category">A category.</param>
		/// <returns>A category image.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Image GetImage(ICategory category)
		{
			return getImage(category, simpleImages);
		}

		/// <summary>
		/// Gets a complex image corresponding to the specific category.
		/// </summary>
		/// <param name="categoryId">The identifier of a category.</param>
		/// <param name="baseImage">The base image.</param>
		/// <param name="imageLocationType">The the category image location type.</param>
		/// <returns>A complex category image.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Image GetComplexImage(Guid categoryId, Image baseImage, ImageLocationType imageLocationType = ImageLocationType.Right)
		{
			Guard.ArgumentNotNull(categoryProvider, "categoryProvider");
			ICategory category = categoryProvider.GetCategory(categoryId);
			if (category == null)
				return null;

			return GetComplexImage(category, baseImage, imageLocationType);
		}

		/// <summary>
		/// Gets a complex image corresponding to the specific category.
		/// </summary>
		/// <param name="category">A category.</param>
		/// <param name="baseImage">The base image.</param>
		/// <param name="imageLocationType">The the category image location type.</param>
		/// <returns>A complex category image.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Image GetComplexImage(ICategory category, Image baseImage, ImageLocationType imageLocationType = ImageLocationType.Right)
		{
			// Corner composites keep the base image's size, so they are cached with the plain
			// icons rather than in the double-width collection.
			if (imageLocationType == ImageLocationType.Corner)
				return getImage(category, simpleImages, baseImage, imageLocationType);

			return getImage(category, complexImages, baseImage, imageLocationType);
		}

		/// <summary>
		/// Clears a cache of an image category.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Reset()
		{
			// Images that callers still hold from either collection are owned by these
			// collections, so clearing them affects those references.
			simpleImages.Clear();
			complexImages.Clear();
		}

		/// <summary>
		/// Gets collection of images corresponding to categories.
		/// </summary>
		/// <returns>An <see cref="IImageCollection"/> object.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IImageCollection GetImageList()
		{
			// Returns the live cache itself, so its contents change as icons are built and are
			// emptied on Reset.
			return simpleImages;
		}

		/// <summary>
		/// Gets collection of complex images corresponding to categories.
		/// </summary>
		/// <returns>An <see cref="IImageCollection"/> object.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IImageCollection GetComplexImageList()
		{
			return complexImages;
		}

		/// <summary>
		/// Fires when an image has been changed.
		/// </summary>
		public event EventHandler ImageChanged;

		#endregion ICategoryImageProvider

		#region IDisposable

		/// <summary>
		/// Performs tasks related to releasing, deallocating and resetting 
		/// unmanaged resources used by an <see cref="CategoryImageProvider"/> object.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Dispose()
		{
			// Unsubscribing first stops style events from reaching this instance while its
			// resources are being released.
			if (visualStyleService != null)
			{
				this.visualStyleService.StyleChanged -= visualStyleService_StyleChanged;
			}
			if (simpleImages != null)
				simpleImages.Dispose();
			if (standartPen != null)
				standartPen.Dispose();
			if (complexImages != null)
				complexImages.Dispose();

			simpleImages = null;
			complexImages = null;
			standartPen = null;
		}

		#endregion IDisposable
	}
}
