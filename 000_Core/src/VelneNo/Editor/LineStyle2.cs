using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// How outline markers and line highlighting are shown.
  /// </summary>
  [Flags]
  public enum LineStyle2
  {
    None = 0,
    c = 0x1,
    d = 0x2,
    e = 0x4,
    DrawLines = 0x8,
    Highlight = 0x10,
    ShowInGutter = 0x20
  }
}
