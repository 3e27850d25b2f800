using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// Flags of a recorded undo item: the first item of an edit group, and the item at which the
  /// source was last saved.
  /// </summary>
  [Flags]
  public enum UndoItemFlags
  {
    None = 0,
    GroupStart = 0x1,
    SavePoint = 0x2
  }
}
