// Stand-in for the DevExpress.Utils ImageCollection: a list of images of one size, backed by an ImageList.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
  public class ImageCollection : Component
  {
    private readonly ImageList imageList = new ImageList();

    public ImageCollection()
    {
      imageList.ColorDepth = ColorDepth.Depth32Bit;
      imageList.ImageSize = new Size(16, 16);
    }

    public ImageCollection(IContainer container) : this()
    {
      if (container != null)
        container.Add(this);
    }

    public ImageList ImageList
    {
      get { return imageList; }
    }

    public Size ImageSize
    {
      get { return imageList.ImageSize; }
      set { imageList.ImageSize = value; }
    }

    public Color TransparentColor
    {
      get { return imageList.TransparentColor; }
      set { imageList.TransparentColor = value; }
    }

    public ImageList.ImageCollection Images
    {
      get { return imageList.Images; }
    }

    public int Count
    {
      get { return imageList.Images.Count; }
    }

    public Image this[int index]
    {
      get { return index >= 0 && index < imageList.Images.Count ? imageList.Images[index] : null; }
    }

    public void AddImage(Image image)
    {
      imageList.Images.Add(image);
    }

    public void AddImage(Image image, string key)
    {
      imageList.Images.Add(key, image);
    }

    public int Add(Image image)
    {
      imageList.Images.Add(image);
      return imageList.Images.Count - 1;
    }

    public void AddImageStrip(Image strip)
    {
      imageList.Images.AddStrip(strip);
    }

    public int IndexOfKey(string key)
    {
      return imageList.Images.IndexOfKey(key);
    }

    public void Clear()
    {
      imageList.Images.Clear();
    }

    /// <summary>Takes an image out of an ImageList, an ImageCollection or an image array by index.</summary>
    public static Image GetImageListImage(object images, int index)
    {
      if (index < 0 || images == null)
        return null;
      ImageCollection collection = images as ImageCollection;
      if (collection != null)
        return collection[index];
      ImageList list = images as ImageList;
      if (list != null)
        return index < list.Images.Count ? list.Images[index] : null;
      Image[] array = images as Image[];
      if (array != null)
        return index < array.Length ? array[index] : null;
      return null;
    }

    public static Size GetImageListSize(object images)
    {
      ImageCollection collection = images as ImageCollection;
      if (collection != null)
        return collection.ImageSize;
      ImageList list = images as ImageList;
      return list == null ? Size.Empty : list.ImageSize;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        imageList.Dispose();
      base.Dispose(disposing);
    }
  }
}
