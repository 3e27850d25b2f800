namespace Devart.Shell
{
  /// <summary>
  /// Undo and redo of a document that keeps no OLE undo manager: the standard Undo and Redo
  /// commands ask it whether a step can be taken back or done again, and take it.
  /// </summary>
  public interface IUndoRedo
  {
    bool CanUndo { get; }

    bool CanRedo { get; }

    void Undo();

    void Redo();
  }
}
