namespace VelneNo.Editor
{
  /// <summary>
  /// The undo side of a source (SourceEditor implements it): undo and redo one action.
  /// </summary>
  internal interface IUndoOperations
  {
    void UndoLastAction();

    void RedoLastAction();

    bool CanUndo();

    bool CanRedo();
  }
}
