using System.Drawing;

namespace Devart.Windows.Forms.Drawing
{
  /// <summary>Image helpers of the completion lists and quick info (an object icon with its overlay).</summary>
  public static class ImageExtensions
  {
    /// <summary>A copy of the image with the overlay drawn over it at its own size in the given corner.</summary>
    public static Bitmap AddOverlay(this Bitmap image, Image overlay, OverlayPosition position)
    {
      Bitmap result = new Bitmap(image);
      using (Graphics graphics = Graphics.FromImage(result))
        graphics.DrawImage(overlay, result.Width - overlay.Width, result.Height - overlay.Height, overlay.Width, overlay.Height);
      return result;
    }
  }
}
