using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// How matching braces and words are highlighted.
  /// </summary>
  [Flags]
  public enum PenStyle
  {
    None = 0,
    AdjacentOnly = 0x1,
    Enabled = 0x2,
    TemporaryHighlight = 0x4
  }
}
