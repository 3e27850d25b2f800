using Devart.Ole.UndoManager;
using Devart.Shell;

namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>
  /// A change of the query builder's statement that the designer makes and the undo manager keeps: Do makes the change
  /// and hands the unit to the undo manager (OK where it was made); the undo manager's Do of IOleUndoUnit takes it back.
  /// </summary>
  public interface ISelectStatementUndoUnit : IOleUndoUnit
  {
    ActionType ActionType { get; }

    HResult Do(IOleUndoManager undoManager);

    /// <summary>Whether the last Do changed nothing (a paste that adds what the statement holds already).</summary>
    bool IsEmpty { get; }
  }
}
