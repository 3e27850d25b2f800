/*
 * Groups edits on a code editor into one undo unit: the constructor opens the compound action,
 * Finish or Dispose closes it once, and Cancel closes it and then undoes it.
 */
using System;
using Devart.SytaTor;
using Devart.Ole.UndoManager;
using Devart.Shell;

namespace CompoundUndo
{
    class CompoundUndoAction : ICompoundAction, IDisposable
    {
        ICodeEditor editor;
        /// <summary>
        /// Set by the first Finish so that later Finish, Dispose or Cancel calls never close the
        /// action twice.
        /// </summary>
        bool finished;

        #region Constructor & Destructor & IDisposable
        /// <summary>
        /// Automatically begins a compound action
        /// </summary>
        public CompoundUndoAction(ICodeEditor textEditor, string actionName)
        {
            this.editor = textEditor;

            this.editor.StartCompoundAction(actionName);
        }

        /// <summary>
        /// End compound action
        /// </summary>
        public void Finish()
        {
            if (this.finished)
                return;
            this.finished = true;
            this.editor.FinishCompoundAction();
        }

        /// <summary>
        /// Cancels current compound action
        /// </summary>
        public void Cancel()
        {
            // Closing first makes the grouped edits a complete unit before it is undone.
            this.Finish();

            // Prefers the OLE undo manager and falls back to the document's own Undo; with
            // neither, cancelling throws.
            IOleUndoManager oleUndoManager = (this.editor as ITextEditor).UndoManager as IOleUndoManager;
            if (oleUndoManager != null)
                oleUndoManager.UndoTo(null);
            else if ((this.editor as ITextEditor).Document != null)
                (this.editor as ITextEditor).Document.Undo();
            else
                throw new NotSupportedException("Undo is not supported");
        }

        public void Dispose()
        {
            this.Finish();
        }
        #endregion
    }
}
