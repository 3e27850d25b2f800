using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// The kind of a piece of text that a renderer draws.
  /// </summary>
  [Flags]
  public enum TokenKind
  {
    None = 0,
    ControlChar = 0x1,
    Decorated = 0x2,
    Error2 = 0x4,
    Hyperlink = 0x8,
    Matched = 0x10,
    Plain = 0x20,
    Selected2 = 0x40,
    Special = 0x80,
    Whitespace = 0x100
  }
}
