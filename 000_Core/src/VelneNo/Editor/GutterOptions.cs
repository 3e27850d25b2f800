using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// What the gutter paints (Gutter.Options; the edit control sets PaintBookMarks |
  /// PaintLineModificators, the line-number option toggles PaintLineNumbers, the printer keeps
  /// only PaintLineNumbers or None).
  /// </summary>
  [Flags]
  public enum GutterOptions
  {
    None = 0,
    PaintLineNumbers = 1,
    PaintLinesOnGutter = 2,
    PaintLinesBeyondEof = 4,
    PaintBookMarks = 8,
    PaintLineModificators = 16,
    PaintAnnotations = 32
  }
}
