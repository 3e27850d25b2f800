using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// Drawing options of a line style (LineStyles.AddLineStyle(name, fore, back, border, imageIndex,
  /// options)). DottedMarker has DecorationFlags.Bordered's bit, so that a style added with it gets
  /// its border (tertiary) colour drawn as a frame by SyntaxTextRenderer.
  /// </summary>
  [Flags]
  public enum LineStyleOptions
  {
    None = 0,
    BeyondEol = 0x1,
    DottedMarker = DecorationFlags.Bordered,
    LineOnEmptyMarker = 0x8
  }
}
