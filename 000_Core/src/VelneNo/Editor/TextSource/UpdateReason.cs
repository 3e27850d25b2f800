using System;

namespace VelneNo.Editor.TextSource
{
  /// <summary>
  /// Why a text source is being updated (ITextNotify.BeginUpdate(reason), the Reason of its
  /// position/change event args). Compared by equality; NoHighlightCustomTextSource combines
  /// Text | State, so each member has its own bit.
  /// </summary>
  [Flags]
  public enum UpdateReason
  {
    Unknown = 0,
    Other = 0x1,
    Text = 0x2,
    State = 0x4,
    TextChanged = 0x8,
    Insert = 0x10,
    InsertBlock = 0x20,
    Delete = 0x40,
    DeleteBlock = 0x80,
    Break = 0x100,
    UnBreak = 0x200,
    Paste = 0x400,
    Formatting = 0x800,
    Undo = 0x1000,
    BackUndo = 0x2000,
    UndoRedo = 0x4000,
    Reload = 0x8000,
    Navigate = 0x10000,
    SelectionChanged = 0x20000
  }
}
