using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// The gutter's name for a style's level: the image it shows beside the line (Gutter reads
  /// style.ImageIndex()); styles are added with (name, fore, back, border, imageIndex, flags).
  /// </summary>
  public static class BorderedDecorationExtensions
  {
    public static int ImageIndex(this BorderedDecoration decoration)
    {
      return decoration.GetLevel();
    }
  }
}
