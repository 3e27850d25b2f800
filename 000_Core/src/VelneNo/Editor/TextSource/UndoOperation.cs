namespace VelneNo.Editor.TextSource
{
  /// <summary>
  /// The kind of one recorded undo step (SourceEditor's undo items). The order matters: the
  /// source tests "at most DeleteBlock" for the text operations. Break/UnBreak are the names
  /// the line-change tracker (077) reads for BreakLine/UnbreakLine.
  /// </summary>
  public enum UndoOperation
  {
    Insert,
    Delete,
    BreakLine,
    UnbreakLine,
    InsertBlock,
    DeleteBlock,
    Navigate,
    Custom,
    GroupEnd,
    Break = BreakLine,
    UnBreak = UnbreakLine
  }
}
