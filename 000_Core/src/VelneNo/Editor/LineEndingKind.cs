using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// Options of a text search and replace over the lines.
  /// </summary>
  [Flags]
  public enum LineEndingKind
  {
    None = 0,
    b = 0x1,
    c = 0x2,
    d = 0x4,
    e = 0x8,
    f = 0x10,
    h = 0x20,
    i = 0x40,
    j = 0x80,
    k = 0x100,
    l = 0x200
  }
}
