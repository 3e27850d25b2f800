using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// Indentation and whitespace options of the editor.
  /// </summary>
  [Flags]
  public enum TextAlignment
  {
    None = 0,
    b = 0x1,
    c = 0x2,
    AutoIndent = 0x4,
    KeepWhitespace = 0x8,
    MoveCaret = 0x10,
    SmartIndent = 0x20
  }
}
