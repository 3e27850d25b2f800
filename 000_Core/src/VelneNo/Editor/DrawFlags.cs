using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// What part of the editor is being drawn and in which manner.
  /// </summary>
  [Flags]
  public enum DrawFlags
  {
    None = 0,
    w = 0x1,
    x = 0x2,
    ActiveImage = 0x4,
    Annotation = 0x8,
    Bold2 = 0x10,
    Bracketed = 0x20,
    CursorLine = 0x40,
    Filled = 0x80,
    Gutter = 0x100,
    Highlighted = 0x200,
    Image = 0x400,
    Italic2 = 0x800,
    LineModification = 0x1000,
    LineNumber = 0x2000,
    Marked = 0x4000,
    MarkerShape = 0x8000,
    Normal2 = 0x10000,
    Outline = 0x20000,
    OutlineButton = 0x40000,
    OutlineLine = 0x80000,
    Reversed = 0x100000,
    Shadowed = 0x200000,
    Underlined = 0x400000
  }
}
