/*
 * Groups editor edits into one compound undo step that opens on construction and is closed by
 * Finish, or closed and then undone by Cancel.
 */
using System;
using System.Data.SqlTypes;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.Utils;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.Interfaces;
using Devart.Ole.UndoManager;

namespace TextEditorUndo
{
    internal class CompoundUndoAction : ICompoundAction
    {
        private ICodeEditor editor;

        /// <summary>
        /// The step opens here, so each instance needs a later Finish or Cancel.
        /// </summary>
        public CompoundUndoAction(ICodeEditor e, string x)
        {
            editor = e;
            e.StartCompoundAction(x);
        }

        public void Finish()
        {
            editor.FinishCompoundAction();
        }

        public void Cancel()
        {
            // Closing first lets the undo act on the finished step; Cancel throws when the editor
            // has neither an OLE undo manager nor a document.
            Finish();
            IOleUndoManager um = editor.UndoManager as IOleUndoManager;
            if (um != null)
                um.UndoTo(null);
            else
            if (editor.Document != null)
                editor.Document.Undo();
            else
                throw new NotSupportedException("Undo is not supported");
        }
    }
}
