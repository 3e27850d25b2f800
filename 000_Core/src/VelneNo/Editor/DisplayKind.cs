using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// What the editor view shows and how it draws the selection.
  /// </summary>
  [Flags]
  public enum DisplayKind
  {
    None = 0,
    f = 0x1,
    h = 0x2,
    i = 0x4,
    j = 0x8,
    k = 0x10,
    p = 0x20,
    q = 0x40,
    s = 0x80,
    FullRowSelect = 0x100,
    HideSelection = 0x200,
    Indicated = 0x400,
    SyntaxColors = 0x800
  }
}
