/*
 * Wraps editor edits in one named compound action: the constructor opens it on the editor, and
 * Finish closes it. Cancel closes it and then undoes it, through the OLE undo manager when
 * present, else through the document.
 */
using Devart.SytaTor;
using Devart.Ole.UndoManager;
using Devart.Shell;
using System;
using System.Runtime.CompilerServices;

namespace CompoundUndo
{
	internal class CompoundEditAction : ICompoundAction
	{
		private ICodeEditor editor;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CompoundEditAction(ICodeEditor editor, string actionName)
		{
			this.editor = editor;
			editor.StartCompoundAction(actionName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Finish()
		{
			this.editor.FinishCompoundAction();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Cancel()
		{
			// Closing first makes the compound action a finished unit that the undo below can
			// revert.
			this.Finish();
			IOleUndoManager oleUndoManager = this.editor.UndoManager as IOleUndoManager;
			if (oleUndoManager != null)
			{
				oleUndoManager.UndoTo(null);
				return;
			}
			if (this.editor.Document != null)
			{
				this.editor.Document.Undo();
				return;
			}
			throw new NotSupportedException("Undo is not supported");
		}
	}
}
