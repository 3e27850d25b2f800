using System;

namespace Devart.Shell
{
  /// <summary>
  /// Whether the shell's skin is one of several (a window draws a part differently in those skins).
  /// </summary>
  public static class VisualStyleExtensions
  {
    public static bool IsOneOf(this VisualStyle style, params VisualStyle[] styles)
    {
      return Array.IndexOf(styles, style) >= 0;
    }
  }
}
