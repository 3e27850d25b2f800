using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// What changed in a text source or editor; passed to change notifications.
  /// </summary>
  [Flags]
  public enum EditEventKind
  {
    None = 0,
    c = 0x1,
    i = 0x2,
    m = 0x4,
    o = 0x8,
    p = 0x10,
    q = 0x20,
    t = 0x40,
    v = 0x80,
    BlockInserted = 0x100,
    CaretMoved = 0x200,
    LineCountChanged = 0x400,
    LinesChanged = 0x800,
    MarkersChanged = 0x1000,
    ModifiedChanged = 0x2000,
    OutlineChanged = 0x4000,
    Parsed = 0x8000,
    ReadOnlyChanged = 0x10000,
    Reloaded = 0x20000,
    Repaint = 0x40000,
    SpanEditing = 0x80000,
    SyntaxChanged = 0x100000,
    TextChanged = 0x200000,
    Undoing = 0x400000
  }
}
