using System;

namespace VelneNo.Editor.TextSource
{
  /// <summary>
  /// What changed in a text source since BeginUpdate (ITextNotify.State, NotifyEventArgs.State,
  /// the editor's OnSourceStateChanged). Callers set bits with |= and test them with &amp;.
  /// </summary>
  [Flags]
  public enum NotifyState
  {
    None = 0,
    PositionChanged = 0x1,
    Edit = 0x2,
    EditChanged = 0x4,
    CountChanged = 0x8,
    BlockChanged = 0x10,
    BookMarkChanged = 0x20,
    Outline = 0x40,
    TextParsed = 0x80,
    SyntaxChanged = 0x100,
    ForReparsing = 0x200,
    Undo = 0x400,
    IncrementalSearchChanged = 0x800
  }
}
