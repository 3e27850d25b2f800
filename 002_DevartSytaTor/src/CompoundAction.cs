/*
 * Groups editor changes into one named compound action, opened when the object is constructed and
 * closed by Finish or Dispose. Cancel closes it, then undoes through the editor's OLE undo
 * manager, falls back to the document's Undo, and throws NotSupportedException when neither is
 * available.
 */
using System;

using Devart.Shell;
using Devart.Ole.UndoManager;

namespace Devart.SytaTor {

  class CompoundAction: ICompoundAction, IDisposable {
    ICodeEditor editor;

    public CompoundAction(ICodeEditor editor, string name) {
      this.editor = editor;
      editor.StartCompoundAction(name);
    }

    #region ICompoundAction Members

    public void Finish() {
      editor.FinishCompoundAction();
    }

    public void Cancel() {
      Finish();
      var undoManager = (editor.UndoManager as IOleUndoManager);
      if (undoManager != null)
        undoManager.UndoTo(null);       // Undo all actions
      else if (editor.Document != null)
        editor.Document.Undo();
      else
        throw new NotSupportedException("Undo is not supported");
    }

    #endregion

    #region IDisposable Members

    public void Dispose() {
      Finish();
    }

    #endregion
  }
}
