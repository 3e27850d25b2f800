using System.Drawing;

namespace Devart.Shell.Common
{
  /// <summary>
  /// Colour helpers of the popup windows (quick info draws its caption and description a shade
  /// lighter than the editor's background).
  /// </summary>
  public static class ColorExtensions
  {
    /// <summary>
    /// The colour moved towards white by a positive correction or towards black by a negative one
    /// (-1 to 1): 0.2 takes a fifth of the way left to white; alpha is kept.
    /// </summary>
    public static Color ChangeBrightness(this Color color, float correction)
    {
      float red = color.R, green = color.G, blue = color.B;
      if (correction < 0)
      {
        red *= 1 + correction;
        green *= 1 + correction;
        blue *= 1 + correction;
      }
      else
      {
        red += (255 - red) * correction;
        green += (255 - green) * correction;
        blue += (255 - blue) * correction;
      }
      return Color.FromArgb(color.A, (int)red, (int)green, (int)blue);
    }
  }
}
