using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// How a style colour decoration is drawn (inverse colours, a border).
  /// </summary>
  [Flags]
  public enum DecorationFlags
  {
    None = 0,
    c = 0x1,
    Bordered = 0x2,
    Inverse = 0x4
  }
}
