using System.Drawing;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// The small (16x16) and large (32x32) image of one entry of a category list view.
  /// </summary>
  public class ImagePair
  {
    public Image SmallImage;
    public Image LargeImage;
  }
}
