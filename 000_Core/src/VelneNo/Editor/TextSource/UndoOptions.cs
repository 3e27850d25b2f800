using System;

namespace VelneNo.Editor.TextSource
{
  /// <summary>How a text source keeps its undo history (Source.UndoOptions).</summary>
  [Flags]
  public enum UndoOptions
  {
    None = 0,
    EnableUndo = 1,
    UndoAsAction = 2
  }
}
