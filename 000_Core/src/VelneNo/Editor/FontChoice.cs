using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// Undo options of a text source. Its default (b | c | e) is undo on, grouped, and kept after a
  /// save (a save keeps the history when e is set): those are the same flags under their names.
  /// </summary>
  [Flags]
  public enum FontChoice
  {
    None = 0,
    b = 0x1,
    c = 0x2,
    e = 0x4,
    BreakOnLineChanges = 0x8,
    GroupUndo = c,
    UndoAfterSave = e,
    UndoEnabled = b,
    UndoNavigation = 0x80
  }
}
