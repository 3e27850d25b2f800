using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Devart.Shell {
	/// <summary>
	/// Поставщик изображений категории
	/// </summary>
	public class CategoryImageProvider: ICategoryImageProvider, IDisposable {
		/// <summary>
		/// Список одиночных изображений категорий
		/// </summary>
		private ImageList imageList;

		/// <summary>
		/// Список составных изображений категорий
		/// </summary>
		private ImageList imageListWide;

		/// <summary>
		/// Поставщик категорий
		/// </summary>
		private ICategoryProvider provider;

		/// <summary>
		/// Перо для обводки примитивов
		/// </summary>
		private Pen pen;

		/// <summary>
		/// Конструктор
		/// </summary>
		public CategoryImageProvider()
			: this(null) { }

		/// <summary>
		/// Конструктор
		/// </summary>
		public CategoryImageProvider(ICategoryProvider categoryProvider) {
			this.provider = categoryProvider;
			this.pen = new Pen(Color.FromArgb(200, Color.DarkGray));
			this.imageList = new ImageList();
			this.imageList.ColorDepth = ColorDepth.Depth32Bit;
			this.imageList.ImageSize = new Size(16, 16);
			this.imageListWide = new ImageList();
			this.imageListWide.ColorDepth = ColorDepth.Depth32Bit;
			this.imageListWide.ImageSize = new Size(32, 16);
		}

		/// <summary>
		/// Высвобождает ресурсы, используемые устройством ImageList.
		/// </summary>
		public void Dispose() {
			if (imageList != null) {
				imageList.Dispose();
			}
			if (pen != null) {
				pen.Dispose();
			}
			if (imageListWide != null) {
				imageListWide.Dispose();
			}
			this.imageList = null;
			this.imageListWide = null;
			this.pen = null;
		}

		/// <summary>
		/// Возвращает изоображение категории
		/// </summary>
		/// <param name="categoryId">Идентификатор категории</param>
		/// <returns>Изображение категории</returns>
		public System.Drawing.Image GetImage(Guid categoryId) {
			// Only the Guid overloads need a category provider; the ICategory overloads work
			// without one.
			Guard.ArgumentNotNull(this.provider, "categoryProvider");
			ICategory category = this.provider.GetCategory(categoryId);
			if (category == null) {
				return null;
			}
			return this.GetImage(category, this.imageList);
		}

		/// <summary>
		/// Возвращает изоображение категории
		/// </summary>
		/// <param name="category">Категория</param>
		/// <returns>Изображение категории</returns>
		public System.Drawing.Image GetImage(ICategory category) {
			return this.GetImage(category, this.imageList);
		}

		/// <summary>
		/// Возвращает изоображение категории вместе с основным
		/// </summary>
		/// <param name="categoryId">Идентификтор категории</param>
		/// <param name="baseImage">Основное изображение</param>
		/// <param name="imageLocationType">Месторасположение изображения категории по отношению к основному</param>
		/// <returns>Изображение категории</returns>
		public System.Drawing.Image GetComplexImage(Guid categoryId, System.Drawing.Image baseImage, ImageLocationType imageLocationType = ImageLocationType.CornerLeft) {
			Guard.ArgumentNotNull(this.provider, "categoryProvider");
			ICategory category = this.provider.GetCategory(categoryId);
			if (category == null) {
				return null;
			}
			return this.GetComplexImage(category, baseImage, imageLocationType);
		}

		/// <summary>
		/// Возвращает изоображение категории вместе с основным
		/// </summary>
		/// <param name="category">Категория</param>
		/// <param name="baseImage">Основное изображение</param>
		/// <param name="imageLocationType">Месторасположение изображения категории по отношению к основному</param>
		/// <returns>Изображение категории</returns>
		public System.Drawing.Image GetComplexImage(ICategory category, System.Drawing.Image baseImage, ImageLocationType imageLocationType = ImageLocationType.CornerLeft) {
			if (imageLocationType == ImageLocationType.Overlay) {
				// An overlay is 16 by 16, so it is cached in the single-image list; the
				// side-by-side layouts need the 32-pixel-wide list.
				return this.GetImage(category, this.imageList, baseImage, imageLocationType);
			}

			return this.GetImage(category, this.imageListWide, baseImage, imageLocationType);
		}

		/// <summary>
		/// Сбрасывает кэш изображений
		/// </summary>
		public void Reset() {
			// Both caches must be cleared together, because composite images embed markers taken
			// from the single-image cache.
			this.imageList.Images.Clear();
			this.imageListWide.Images.Clear();
		}

		/// <summary>
		/// Возвращает список с одиночными изображения.
		/// </summary>
		public ImageList GetImageList() {
			return this.imageList;
		}

		/// <summary>
		/// Возвращает список с изображениями в ячейке
		/// </summary>
		public ImageList GetComplexImageList() {
			return this.imageListWide;
		}

		/// <summary>
		/// Создает новое изображение в кэше
		/// </summary>
		private System.Drawing.Image CreateImage(ICategory category, System.Drawing.Image mainImage, ImageLocationType imageLocationType) {
			Point mainImageLocation = new Point();
			Point categoryImageLocation = new Point();
			Size imageSize = new Size(imageListWide.ImageSize.Width, imageListWide.ImageSize.Height);
			Size imageCategorySize = new Size(16, 16);
			bool scaleCategoryImage = false;

			switch (imageLocationType) {
				case ImageLocationType.CornerLeft:
					// In the 32 by 16 cell, the base image takes the left half and the category
					// marker the right half; CornerRight swaps them.
					categoryImageLocation = new Point(16, 0);
					break;
				case ImageLocationType.CornerRight:
					mainImageLocation = new Point(16, 0);
					break;
				case ImageLocationType.Overlay:
					imageSize = new Size(16, 16);
					// The 9 by 9 marker sits in the bottom-right corner of the 16 by 16 base
					// image, at offset 7,7.
					categoryImageLocation = new Point(16 - 9, 16 - 9); //smaller
					imageCategorySize = new Size(9, 9);
					scaleCategoryImage = true;
					break;
			}

			

			Bitmap image = new Bitmap(imageSize.Width, imageSize.Height, PixelFormat.Format32bppArgb);
			Graphics graphic = Graphics.FromImage(image);
			graphic.SmoothingMode = SmoothingMode.HighQuality;
			graphic.DrawImage(mainImage, mainImageLocation);


			// The category marker comes from the 16 by 16 cache, creating it there when needed, so
			// composites and single images share one marker per category.
			Image catImage = scaleCategoryImage ? ScaleImage(GetImage(category)) : GetImage(category);

			graphic.DrawImage(catImage, new Rectangle(categoryImageLocation, imageCategorySize));

			graphic.Dispose();
			if (scaleCategoryImage) {
				catImage.Dispose();
			}
			return image;
		}

		private static Image ScaleImage(Image image) {
			var bmp = (Bitmap)image;
			int min1 = bmp.Width, min2 = bmp.Height, max1 = 0, max2 = 0;
			for (int i = 0; i < bmp.Width; i++) {
				for (int j = 0; j < bmp.Height; j++) {
					// Color.Name is "0" only for a pixel whose ARGB value is zero, so any
					// non-transparent pixel counts toward the bounding box.
					if (bmp.GetPixel(i, j).Name != "0") {
						if (i > max1) {
							max1 = i;
						}
						if (i < min1) {
							min1 = i;
						}
						if (j > max2) {
							max2 = j;
						}
						if (j < min2) {
							min2 = j;
						}
					}
				}
			}
			// Crops to the drawn area. For example, a circle drawn at 2..13 in both axes plus its
			// outline gives a crop of about 12 by 12, which is then drawn into a 9 by 9 box. A
			// fully empty image would give a negative width here.
			return bmp.Clone(new Rectangle(min1, min2, max1 - min1 + 1, max2 - min2 + 1), bmp.PixelFormat);
		}

		/// <summary>
		/// Возвращает изображение категории с меткой
		/// </summary>
		private System.Drawing.Image GetImage(ICategory category, ImageList imageList, System.Drawing.Image mainImage = null, ImageLocationType imageLocationType = ImageLocationType.CornerLeft) {
			string key = category.Id.ToString();
			if (mainImage != null) {
				// The base image's Tag and the location type form part of the cache key, so base
				// images that share a Tag, or have none, reuse one cached composite per category
				// and location.
				key = key + mainImage.Tag;
				if (imageLocationType != ImageLocationType.CornerLeft) {
					key = key + ":" + imageLocationType;
				}
			}
			int index = imageList.Images.IndexOfKey(key);
			if (index < 0) {

				System.Drawing.Image createdImage = mainImage != null ? CreateImage(category, mainImage, imageLocationType) : CreateCategoryImage(category);
				imageList.Images.Add(key, createdImage);
				return createdImage;
			}
			return imageList.Images[index];
		}

		/// <summary>
		/// Creates category image
		/// </summary>
		private System.Drawing.Image CreateCategoryImage(ICategory category) {
			Bitmap image = new Bitmap(this.imageList.ImageSize.Width, this.imageList.ImageSize.Height, PixelFormat.Format32bppArgb);
			Graphics graphic = Graphics.FromImage(image);
			graphic.SmoothingMode = SmoothingMode.HighQuality;
			if (category.Shape == CategoryShape.Circle) {
				DrawCircle(graphic, category.Color);
			}
			else if (category.Shape == CategoryShape.Rectangle) {
				DrawRectangle(graphic, category.Color);
			}
			else if (category.Shape == CategoryShape.Triangle) {
				DrawTriangle(graphic, category.Color);
			}
			else if (category.Shape == CategoryShape.Diamond) {
				DrawDiamond(graphic, category.Color);
			}
			graphic.Dispose();
			return image;
		}

		private void DrawCircle(Graphics graphic, Color color) {
			Rectangle rectangle = new Rectangle(2, 2, 11, 11);
			SolidBrush fillingBrush = new SolidBrush(color);
			graphic.FillEllipse(fillingBrush, rectangle);
			graphic.DrawEllipse(this.pen, rectangle);
			fillingBrush.Dispose();
		}

		private void DrawRectangle(Graphics graphic, Color color) {
			Rectangle rectangle = new Rectangle(3, 3, 10, 10);
			SolidBrush fillingBrush = new SolidBrush(color);
			graphic.FillRectangle(fillingBrush, rectangle);
			graphic.DrawRectangle(this.pen, rectangle);
			fillingBrush.Dispose();
		}

		private void DrawTriangle(Graphics graphic, Color color) {
			this.DrawPoligon(graphic, new Point[] { new Point(2, 13), new Point(8, 3), new Point(14, 13), new Point(2, 13) }, color);
		}

		private void DrawDiamond(Graphics graphic, Color color) {
			this.DrawPoligon(graphic, new Point[] { new Point(3, 8), new Point(8, 2), new Point(13, 8), new Point(8, 14), new Point(3, 8) }, color);
		}
		private void DrawPoligon(Graphics graphic, Point[] points, Color color) {
			SolidBrush fillingBrush = new SolidBrush(color);
			byte[] types = new byte[points.Length];
			for (int i = 0; i < types.Length; i++) {
				// A path point type of 1 marks each point as a line vertex, so the closing point
				// repeats the first one to close the shape.
				types[i] = (byte)0x1;
			}
			GraphicsPath path = new GraphicsPath(points, types);
			graphic.FillPath(fillingBrush, path);
			graphic.DrawPath(this.pen, path);
			path.Dispose();
			fillingBrush.Dispose();

		}
	}
}
