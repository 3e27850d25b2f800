using System;
using Devart.Ole.UndoManager;

namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>A change of a statement's model: the undoable action that made it (null where the whole statement was set anew).</summary>
  public class StatementChangedEventArgs : EventArgs
  {
    public StatementChangedEventArgs(IOleUndoUnit action)
    {
      Action = action;
    }

    public IOleUndoUnit Action { get; private set; }
  }
}
