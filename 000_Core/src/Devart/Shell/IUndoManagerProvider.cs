namespace Devart.Shell
{
  /// <summary>
  /// A control, document or view that keeps an undo manager. The standard Undo and Redo commands
  /// ask the focused control, then the active document, then its active view, and use the manager
  /// when it is an OLE undo manager.
  /// </summary>
  public interface IUndoManagerProvider
  {
    /// <summary>The undo manager, or null when there is none.</summary>
    object UndoManager { get; }
  }
}
