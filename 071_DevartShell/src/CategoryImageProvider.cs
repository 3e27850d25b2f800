/*
 * Draws small colored shape icons for categories and caches them, either alone or combined with a
 * base image that the icon sits beside or overlaps. Every public getter funnels into the private
 * GetImage, which builds a cache key, returns the cached image on a hit, and otherwise draws one
 * and stores it. Plain icons and overlapped composites go into one collection; side-by-side
 * composites go into a second one that is twice as wide. Before each lookup the visual style
 * service's dark flag is compared with the stored one, and on a change the border pen is rebuilt
 * and both caches are cleared.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Devart.Shell.Common.ImageRepository;
using DevExpress.Utils;
using ImageCollection = Devart.Shell.Common.ImageRepository.ImageCollection;

namespace Devart.Shell
{
    /// <summary> A category image provider. </summary>
    /// <acceptance_criteria>
    /// This class unites ICategoryProvider and ImageCollection logic.
    /// It simplifies work with category images. Also it allows to get any category image larger than standard.
    /// </acceptance_criteria>
    public class CategoryImageProvider : ICategoryImageProvider, IDisposable
    {
        private ImageCollection images;
        private ImageCollection complexImages;
        private ICategoryProvider categoryProvider;
        /// <summary>
        /// Outline for every shape; its color comes from the visual style and it is replaced when
        /// the dark flag flips.
        /// </summary>
        private Pen penBorder;
        /// <summary>
        /// Dark flag seen when the pen was last made; compared in CheckVisualStyleStyleChanged.
        /// </summary>
        bool isDark;

        /// <summary> Initializes a new instance of the CategoryImageProvider class. </summary>
        public CategoryImageProvider() : this(null)
        {
        }

        /// <summary> Initializes a new instance of the CategoryImageProvider class. </summary>
        /// <param name="categoryProvider"> The category provider. </param>
        public CategoryImageProvider(ICategoryProvider categoryProvider)
        {
            this.categoryProvider = categoryProvider;

            images = new ImageCollection();
            // Plain icons take the size of the shared service image collection.
            images.ImageSize = new Size(ServiceManager.Images.ImageSize.Width, ServiceManager.Images.ImageSize.Height);
            complexImages = new ImageCollection();
            // Twice as wide so a base image and a category icon of the same size fit side by side.
            complexImages.ImageSize = new Size(images.ImageSize.Width * 2, images.ImageSize.Height);
            var visualStyleService = ServiceManager.GetService<IVisualStyleService>();
            if (visualStyleService != null)
            {
                // Without the style service the border falls back to light gray and isDark stays
                // false.
                penBorder = new Pen(visualStyleService.GetColor(SkinColors.Unbalanced));
                isDark = visualStyleService.IsDark;
            }
            else
                penBorder = new Pen(Color.LightGray);
        }

        /// <summary> Release all resources. </summary>
        public void Dispose()
        {
            if (images != null)
                images.Dispose();
            if (penBorder != null)
                penBorder.Dispose();
            if(complexImages != null)
                complexImages.Dispose();
            // Nulling the fields lets a second Dispose call skip the already disposed objects.
            images = null;
            complexImages = null;
            penBorder = null;
        }

        /// <summary> Gets the image of the category. </summary>
        /// <param name="categoryId"> The category id. </param>
        /// <returns></returns>
        public Image GetImage(Guid categoryId)
        {
            // Lookups by id need a provider; the parameterless constructor leaves it null, so only
            // the ICategory overloads can work then.
            Guard.ArgumentNotNull(categoryProvider, "categoryProvider");
           
            ICategory category = categoryProvider.GetCategory(categoryId);
            // An unknown id yields null instead of an image.
            if (category == null)
                return null;
            return GetImage(category, images);
        }

        /// <summary>
        /// Takes the category directly, so no provider is needed.
        /// </summary>
        public Image GetImage(ICategory category)
        {
            return GetImage(category, images);
        }

        /// <summary> Gets the complex image. </summary>
        /// <param name="categoryId"> The category id. </param>
        /// <param name="baseImage"> The base image. </param>
        /// <param name="imageLocationType"> Type of the image location. </param>
        /// <returns></returns>
        public Image GetComplexImage(Guid categoryId, Image baseImage, ImageLocationType imageLocationType = ImageLocationType.Right)
        {
            Guard.ArgumentNotNull(categoryProvider, "categoryProvider");
           
            ICategory category = categoryProvider.GetCategory(categoryId);
            if (category == null)
                return null;
            return GetComplexImage(category, baseImage, imageLocationType);
        }

        /// <summary> Gets the complex image. </summary>
        /// <param name="category"> The category. </param>
        /// <param name="baseImage"> The base image. </param>
        /// <param name="imageLocationType"> Type of the image location. </param>
        /// <returns></returns>
        public Image GetComplexImage(ICategory category, Image baseImage, ImageLocationType imageLocationType = ImageLocationType.Right)
        {
            // Overlapped composites keep the base image's size, so they are cached with plain
            // icons; left and right pairs go to the double-width cache.
            if (imageLocationType == ImageLocationType.Overlapped)
                return GetImage(category, images, baseImage, imageLocationType);
            return GetImage(category, complexImages, baseImage, imageLocationType);
        }

        /// <summary> Resets this category image provider. </summary>
        public void Reset()
        {
            // Drops every cached image so the next requests redraw them; also called when the dark
            // flag changes.
            images.Clear();
            complexImages.Clear();
        }

        /// <summary> Gets the list of category images. </summary>
        /// <returns></returns>
        public IImageCollection GetImageList()
        {
            // Returns the live cache, so entries added or cleared later show up in it.
            return images;
        }

        /// <summary> Gets the list of category complex images. </summary>
        /// <returns></returns>
        public IImageCollection GetComplexImageList()
        {
            return complexImages;
        }

      #region Private methods
        private Image CreateCategoryComplexImage(ICategory category, Image baseImage, ImageLocationType imageLocationType)
        {
            // By default the base image is drawn at its own size at the origin.
            Rectangle rect = new Rectangle(0, 0, baseImage.Width, baseImage.Height);//image location
            Point imageCoordinates = new Point();
            Size imageSize = new Size(complexImages.ImageSize.Width, complexImages.ImageSize.Height);
            Size size = new Size(baseImage.Width, baseImage.Height);
            bool crop = false;
            if (imageLocationType == ImageLocationType.Right)
            {
                // Right: the base stays at the left and the icon starts at x equal to the base
                // width.
                imageCoordinates = new Point(baseImage.Width, 0);
            }
            else if (imageLocationType == ImageLocationType.Left)
            {
                // Left: the base moves right by its own width and the icon stays at the origin.
                rect = new Rectangle(baseImage.Width, 0, baseImage.Width, baseImage.Height);
            }
            else if (imageLocationType == ImageLocationType.Overlapped)
            {
                imageSize = new Size(baseImage.Width, baseImage.Height);
                // The icon fills the bottom-right half plus one pixel; a 16x16 base gets a 9x9
                // icon at (7,7).
                size = new Size(baseImage.Width / 2 + 1, baseImage.Height / 2 + 1);
                int x = baseImage.Width - size.Width;
                int y = baseImage.Height - size.Height;
                imageCoordinates = new Point(x, y);
                crop = true;
            }

            Bitmap complexImage = new Bitmap(imageSize.Width, imageSize.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Graphics graphicsComplexImage = Graphics.FromImage(complexImage);
            graphicsComplexImage.SmoothingMode = SmoothingMode.HighQuality;
            graphicsComplexImage.DrawImage(baseImage, rect);
            // The cropped image is a new bitmap owned here and disposed below; the uncropped one
            // is the cached icon and must stay alive.
            Image catImage = crop ? CropImage(GetImage(category)) : GetImage(category);
            graphicsComplexImage.DrawImage(catImage, new Rectangle(imageCoordinates, size));
            graphicsComplexImage.Dispose();
            if (crop)
                catImage.Dispose();
            return complexImage;
        }

        private static Image CropImage(Image image)
        {
            // The cast relies on the cached icon being a Bitmap, which CreateCategoryImage
            // produces.
            Bitmap bmp = (Bitmap)image;
            // Minimums start at the far edge and maximums at zero, so the first non-empty pixel
            // sets all four bounds.
            int xMinIndex = bmp.Width;
            int yMinIndex = bmp.Height;
            int xMaxIndex = 0;
            int yMaxIndex = 0;

            for (int x = 0; x < bmp.Width; x++)
            {
                for (int y = 0; y < bmp.Height; y++)
                {
                    // A color name of "0" is the all-zero ARGB value, fully transparent black, so
                    // such pixels count as empty.
                    if (bmp.GetPixel(x, y).Name != "0")
                    {
                        if (x > xMaxIndex)
                            xMaxIndex = x;

                        if (x < xMinIndex)
                            xMinIndex = x;

                        if (y > yMaxIndex)
                            yMaxIndex = y;

                        if (y < yMinIndex)
                            yMinIndex = y;
                    }
                }
            }
            // Plus one because the maximum indexes are inclusive: pixels in columns 2 to 13 give a
            // width of 12.
            return bmp.Clone(new Rectangle(xMinIndex, yMinIndex, xMaxIndex - xMinIndex + 1,
              yMaxIndex - yMinIndex + 1), bmp.PixelFormat);

        }

        private Image GetImage(ICategory category, ImageCollection imageList, Image baseImage = null, ImageLocationType imageLocationType = ImageLocationType.Right)
        {
            // Runs first so a style change clears the caches before the lookup.
            CheckVisualStyleStyleChanged();
            // The key joins the category id with the base image Tag and, for a location other than
            // Right, the location type; base images without a Tag share one entry per category and
            // location whatever their pixels.
            string key = category.Id.ToString();
            if (baseImage != null && baseImage.Tag != null)
                key += baseImage.Tag.ToString();
            if (baseImage != null && imageLocationType != ImageLocationType.Right)
                key += ":" + imageLocationType.ToString();
            int index = imageList.IndexOfKey(key);
            // A hit returns the stored image itself, so every caller shares one instance.
            if (index >= 0)
                return imageList[index];

            // On a miss a composite is drawn when a base image is given, otherwise a bare icon,
            // and it is stored under the key.
            Image image = (baseImage != null) ? CreateCategoryComplexImage(category, baseImage, imageLocationType) : CreateCategoryImage(category);
            imageList.Add(image, key);
            return image;
        }

        private Image CreateCategoryImage(ICategory category)
        {
            Bitmap image = new Bitmap(images.ImageSize.Width, images.ImageSize.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Graphics graphics = Graphics.FromImage(image);
            graphics.SmoothingMode = SmoothingMode.HighQuality;

            // A shape not matched here leaves the bitmap fully transparent.
            if (category.Shape == CategoryShape.Circle)
            {
                DrawCircle(graphics, category.Color);
            }
            else if (category.Shape == CategoryShape.Rectangle)
            {
                DrawRectangle(graphics, category.Color);
            }
            else if (category.Shape == CategoryShape.Triangle)
            {
                DrawTriangle(graphics, category.Color);
            }
            else if (category.Shape == CategoryShape.Diamond)
            {
                DrawDiamond(graphics, category.Color);
            }

            graphics.Dispose();
            return image;
        }

        private void DrawCircle(Graphics graphics, Color color)
        {
            // Inset 2 with size minus 5: a 16-pixel icon gets an 11-pixel ellipse spanning 2 to
            // 13.
            var rect = new Rectangle(2, 2, images.ImageSize.Width - 5, images.ImageSize.Height - 5);
            using (SolidBrush brush = new SolidBrush(color))
            {
                graphics.FillEllipse(brush, rect);
                graphics.DrawEllipse(penBorder, rect);
            }
        }

        private void DrawRectangle(Graphics graphics, Color color)
        {
            // Inset 3 on each side: a 16-pixel icon gets a 10-pixel square spanning 3 to 13.
            var rect = new Rectangle(3, 3, images.ImageSize.Width - 6, images.ImageSize.Height - 6);
            using (SolidBrush brush = new SolidBrush(color))
            {
                graphics.FillRectangle(brush, rect);
                graphics.DrawRectangle(penBorder, rect);
            }
        }

        private void DrawTriangle(Graphics graphics, Color color)
        {
            // Apex at the top center; the first point is repeated to close the outline.
            DrawPath(graphics, new Point[] { new Point(2, images.ImageSize.Height - 3), new Point(images.ImageSize.Width / 2, 3),
                new Point(images.ImageSize.Width - 2, images.ImageSize.Height - 3), new Point(2, images.ImageSize.Height - 3) }, color);
        }
        private void DrawDiamond(Graphics graphics, Color color)
        {
            DrawPath(graphics, new Point[] { new Point(3, images.ImageSize.Height / 2),
                new Point(images.ImageSize.Width / 2, 2), new Point(images.ImageSize.Width - 3, images.ImageSize.Height / 2),
                new Point(images.ImageSize.Width / 2, images.ImageSize.Height - 2),
                new Point(3, images.ImageSize.Height / 2) }, color);
        }

        /// <summary>
        /// Every point is marked as a straight-line point, so the path is a polygon through the
        /// given points, filled first and then outlined.
        /// </summary>
        private void DrawPath(Graphics graphics, Point[] points, Color color)
        {
            using (SolidBrush brush = new SolidBrush(color))
            {
                byte[] types = new byte[points.Length];
                for (int i=0; i<types.Length; i++)
                {
                    types[i] = (byte)PathPointType.Line;
                }
                using (GraphicsPath path = new GraphicsPath(points, types))
                {
                    graphics.FillPath(brush, path);
                    graphics.DrawPath(penBorder, path);
                }
            }
        }

        private void CheckVisualStyleStyleChanged()
        {
            var visualStyleService = ServiceManager.GetService<IVisualStyleService>();
            // Without the service there is no dark flag to compare, so the caches are kept.
            if (visualStyleService == null)
                return;
            if (isDark != visualStyleService.IsDark)
            {
                if (penBorder != null)
                    penBorder.Dispose();
                penBorder = new Pen(visualStyleService.GetColor(SkinColors.Unbalanced));
                // Clears both caches so icons drawn with the old pen are redrawn with the new one.
                Reset();
                isDark = visualStyleService.IsDark;
            }
        }
      #endregion
    }
}
