using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// The shell's images by numeric id: single images, their index in the shared image list
  /// (optionally with an overlay image or in a skin colour), scaled copies and XAML glyphs.
  /// </summary>
  [Guid("5B0E3C7A-6F1D-4E8B-9C2A-71D4E0A9B3F6")]
  public interface IImageRepository
  {
    ImageList ImageList { get; }

    /// <summary>The shared image list under the name the controls read it by (the same list as <see cref="ImageList"/>).</summary>
    ImageList Images { get; }

    Size ImageSize { get; }

    int GetImageIndex(int imageId);

    int GetImageIndex(int imageId, int overlayId);

    int GetImageIndex(int imageId, SkinColors color);

    int GetImageIndex(int imageId, int overlayId, SkinColors color);

    Image GetImage(int imageId);

    Image GetImage(int imageId, int overlayId);

    Image GetImage(int imageId, SkinColors color);

    Image GetImage(int imageId, int overlayId, SkinColors color);

    Image GetImage(int imageId, int width, int height);

    Image GetImage(int imageId, int width, int height, SkinColors color);

    string GetXaml(int imageId);

    string GetXaml(int imageId, bool themed);

    string GetXaml(int imageId, SkinColors color);
  }
}
