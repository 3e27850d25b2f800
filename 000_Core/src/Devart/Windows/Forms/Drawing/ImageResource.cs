using System;
using System.Drawing;
using Devart.Shell;
using Devart.Shell.Drawing;

namespace Devart.Windows.Forms.Drawing
{
  /// <summary>
  /// The image of a list item or a cell (a completion item, its overlay): an index in the studio's image list, or
  /// Empty for none. Images are drawn at Size_16x16 (scaled to the screen's DPI).
  /// </summary>
  public struct ImageResource : IEquatable<ImageResource>
  {
    public static readonly Size Size_16x16 = new Size(16, 16);

    public static readonly ImageResource Empty = default(ImageResource);

    // The index plus one, so that the default value is Empty.
    private readonly int key;

    public ImageResource(int index)
    {
      key = index + 1;
    }

    public int Index
    {
      get { return key - 1; }
    }

    public bool IsEmpty
    {
      get { return key == 0; }
    }

    /// <summary>The image's size before scaling (the list's images are 16x16).</summary>
    public Size Size
    {
      get { return Size_16x16; }
    }

    /// <summary>
    /// The image of the image repository's shared list at its size scaled by the given functions (to a
    /// screen's DPI); null for Empty, or when there is no repository or no image at the index.
    /// </summary>
    public Bitmap GetBitmap(Func<int, int> scaleWidth, Func<int, int> scaleHeight)
    {
      IImageRepository repository = IsEmpty ? null : ServiceManager.TryGetService<IImageRepository>();
      if (repository == null || Index >= repository.ImageList.Images.Count)
        return null;
      using (Image image = repository.ImageList.Images[Index])
        return new Bitmap(image, scaleWidth(Size.Width), scaleHeight(Size.Height));
    }

    public static implicit operator ImageResource(ImageDescriptor descriptor)
    {
      return descriptor == null ? Empty : new ImageResource(descriptor.Index);
    }

    public static bool operator ==(ImageResource left, ImageResource right)
    {
      return left.key == right.key;
    }

    public static bool operator !=(ImageResource left, ImageResource right)
    {
      return left.key != right.key;
    }

    public bool Equals(ImageResource other)
    {
      return key == other.key;
    }

    public override bool Equals(object obj)
    {
      return obj is ImageResource && Equals((ImageResource)obj);
    }

    public override int GetHashCode()
    {
      return key;
    }
  }
}
