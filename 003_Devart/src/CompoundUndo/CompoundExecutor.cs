/*
 * Groups editor edits into one compound undo step: the constructor opens it, Finish closes it, and
 * Cancel closes it and then rolls it back.
 */
using System;
using Devart.SytaTor;
using Devart.Ole.UndoManager;
using Devart.Shell;

namespace CompoundUndo
{
    internal class CompoundExecutor : ICompoundAction
    {
        private ICodeEditor editor;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CompoundExecutor(ICodeEditor editor, string caption)
        {
            this.editor = editor;
            editor.StartCompoundAction(caption);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Finish()
        {
            editor.FinishCompoundAction();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Cancel()
        {
            // The compound step is closed first, so the undo below rolls back the whole group.
            Finish();

            var undoManager = editor.UndoManager as IOleUndoManager;

            // With no OLE undo manager, the document's own Undo is used; with no document either,
            // Cancel throws NotSupportedException.
            if (undoManager != null)
                undoManager.UndoTo((IOleUndoUnit)null);
            else
                if (editor.Document != null)
                    editor.Document.Undo();
                else
                    throw new NotSupportedException("Undo is not supported");
        }
    }
}
