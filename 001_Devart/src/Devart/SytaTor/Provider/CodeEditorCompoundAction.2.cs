/*
 * Wraps a code editor's compound action so that a group of edits can be kept as one step or rolled
 * back. Constructing the object opens the group. Finish closes it, and Cancel closes it and then
 * undoes it.
 */
using Devart.SytaTor;
using Devart.Ole.UndoManager;
using Devart.Shell;
using System;

namespace Devart.SytaTor.Provider
{
    internal class CodeEditorCompoundAction : ICompoundAction
    {
        private readonly ICodeEditor codeEditor;

        public CodeEditorCompoundAction(ICodeEditor editor, string actionName)
        {
            codeEditor = editor;
            // Because the group starts in the constructor, every edit made after construction
            // joins it until Finish or Cancel is called.
            editor.StartCompoundAction(actionName);
        }

        public void Finish()
        {
            codeEditor.FinishCompoundAction();
        }

        public void Cancel()
        {
            // The group is closed first so that its edits form one unit that a single undo can
            // reverse. The OLE undo manager is tried first, then the document's IUndoRedo. If
            // neither exists, the exception is thrown after the group has already been closed.
            Finish();
            IOleUndoManager oleUndoManager = codeEditor.UndoManager as IOleUndoManager;
            if (oleUndoManager != null)
            {
                oleUndoManager.UndoTo(null);
                return;
            }
            IUndoRedo undoRedo = (codeEditor as IDocumentViewControl)?.DocumentView?.Document as IUndoRedo;
            if (undoRedo != null)
            {
                undoRedo.Undo();
                return;
            }
            throw new NotSupportedException("Undo is not supported");
        }
    }
}
