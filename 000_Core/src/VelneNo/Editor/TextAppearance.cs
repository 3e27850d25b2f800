using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// Where the caret may go and how it behaves on reload.
  /// </summary>
  [Flags]
  public enum TextAppearance
  {
    None = 0,
    b = 0x1,
    c = 0x2,
    d = 0x4,
    e = 0x8,
    BeyondEof = 0x10,
    BeyondEol = 0x20,
    KeepCaretOnReload = 0x40
  }
}
