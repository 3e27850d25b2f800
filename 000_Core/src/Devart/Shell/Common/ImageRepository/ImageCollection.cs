using System;
using System.Collections.Generic;
using System.Drawing;

namespace Devart.Shell.Common.ImageRepository
{
  /// <summary>
  /// A list of images of one size kept by index and key; an added image of another size is
  /// drawn to ImageSize. The collection owns its images and disposes them.
  /// </summary>
  public class ImageCollection : IImageCollection, IDisposable
  {
    private readonly List<Image> images = new List<Image>();
    private readonly List<string> keys = new List<string>();
    private Size imageSize = new Size(16, 16);
    private DevExpress.Utils.ImageCollection controlImages;

    public Size ImageSize
    {
      get { return imageSize; }
      set
      {
        if (value.Width <= 0 || value.Height <= 0)
          throw new ArgumentOutOfRangeException("value");
        if (imageSize == value)
          return;
        // Images of the old size no longer fit; they are dropped as a WinForms ImageList does.
        Clear();
        imageSize = value;
        if (controlImages != null)
          controlImages.ImageSize = value;
      }
    }

    /// <summary>
    /// The same images as the control collection that image combo boxes and editors take as their
    /// SmallImages; made on first use and kept in step with this list.
    /// </summary>
    public DevExpress.Utils.ImageCollection Images
    {
      get
      {
        if (controlImages == null)
        {
          controlImages = new DevExpress.Utils.ImageCollection();
          controlImages.ImageSize = imageSize;
          for (int i = 0; i < images.Count; i++)
            AddControlImage(i);
        }
        return controlImages;
      }
    }

    public int Count
    {
      get { return images.Count; }
    }

    public Image this[int index]
    {
      get { return images[index]; }
    }

    public int IndexOfKey(string key)
    {
      if (key == null)
        return -1;
      for (int i = 0; i < keys.Count; i++)
        if (string.Equals(keys[i], key, StringComparison.OrdinalIgnoreCase))
          return i;
      return -1;
    }

    public int Add(Image image, string key)
    {
      if (image == null)
        throw new ArgumentNullException("image");
      Image stored = image.Size == imageSize ? image : Resize(image);
      images.Add(stored);
      keys.Add(key);
      if (controlImages != null)
        AddControlImage(images.Count - 1);
      return images.Count - 1;
    }

    private void AddControlImage(int index)
    {
      if (keys[index] != null)
        controlImages.AddImage(images[index], keys[index]);
      else
        controlImages.AddImage(images[index]);
    }

    public void Clear()
    {
      foreach (Image image in images)
        image.Dispose();
      images.Clear();
      keys.Clear();
      if (controlImages != null)
        controlImages.Clear();
    }

    public void Dispose()
    {
      Clear();
      if (controlImages != null)
      {
        controlImages.Dispose();
        controlImages = null;
      }
    }

    private Image Resize(Image image)
    {
      Bitmap result = new Bitmap(imageSize.Width, imageSize.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
      using (Graphics graphics = Graphics.FromImage(result))
        graphics.DrawImage(image, new Rectangle(Point.Empty, imageSize));
      return result;
    }
  }
}
