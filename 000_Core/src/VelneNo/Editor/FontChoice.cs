using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// Undo options of a text source.
  /// </summary>
  [Flags]
  public enum FontChoice
  {
    None = 0,
    b = 0x1,
    c = 0x2,
    e = 0x4,
    BreakOnLineChanges = 0x8,
    GroupUndo = 0x10,
    UndoAfterSave = 0x20,
    UndoEnabled = b, // on by default (Defaults.DefaultPaintFlags), as the source's UndoOptions.EnableUndo is
    UndoNavigation = 0x80
  }
}
