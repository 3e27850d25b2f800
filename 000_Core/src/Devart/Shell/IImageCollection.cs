using System.Drawing;

namespace Devart.Shell
{
  /// <summary>
  /// A list of images of one size, kept by index and key.
  /// </summary>
  public interface IImageCollection
  {
    Size ImageSize { get; set; }

    /// <summary>
    /// The images as the control collection that image combo boxes and editors take as their
    /// SmallImages.
    /// </summary>
    DevExpress.Utils.ImageCollection Images { get; }

    /// <summary>The index of the image of the given key, or -1.</summary>
    int IndexOfKey(string key);
  }
}
