/*
 * Groups editor changes into one compound undo action that is opened on construction, closed by
 * Finish and rolled back by Cancel.
 */
using Devart.Ole.UndoManager;
using Devart.Shell;
using System;

namespace Devart.SytaTor.Provider
{
	internal class CodeEditorCompoundAction : Devart.SytaTor.ICompoundAction
	{
		private readonly ICodeEditor codeEditor;

		public CodeEditorCompoundAction(ICodeEditor editor, string description)
		{
			codeEditor = editor;
			((ITextEditor)editor).StartCompoundAction(description);
		}

		public void Finish()
		{
			((ITextEditor)codeEditor).FinishCompoundAction();
		}

		public void Cancel()
		{
			// The group is closed before undoing; with neither undo interface available the closed
			// edits stay applied and NotSupportedException is thrown.
			Finish();
			if (((ITextEditor)codeEditor).UndoManager is IOleUndoManager oleUndoManager)
			{
				oleUndoManager.UndoTo(null);
				return;
			}
			if ((codeEditor as IDocumentViewControl)?.DocumentView?.Document is IUndoRedo undoRedo)
			{
				undoRedo.Undo();
				return;
			}
			throw new NotSupportedException("Undo is not supported");
		}
	}
}
