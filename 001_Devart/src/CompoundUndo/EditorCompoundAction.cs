/*
 * Groups editor changes into one compound action: the constructor opens it under a title, and
 * Finish or Dispose closes it. Cancel closes it and then undoes it through the OLE undo manager,
 * or through the document when there is none.
 */
namespace CompoundUndo
{
	using System;
	using Devart.SytaTor;
	using Devart.Ole.UndoManager;
	using Devart.Shell;

	internal class EditorCompoundAction : ICompoundAction, IDisposable
	{
		private ICodeEditor editor;

		public EditorCompoundAction(ICodeEditor editor, string title)
		{
			this.editor = editor;
			editor.StartCompoundAction(title);
		}

		public void Finish()
		{
			this.editor.FinishCompoundAction();
		}

		public void Cancel()
		{
			this.Finish();
			IOleUndoManager oleManager = this.editor.Document.UndoManager as IOleUndoManager;
			if (oleManager != null)
				oleManager.UndoTo(null);
			else
				this.editor.Document.Undo();
		}

		public void Dispose()
		{
			this.Finish();
		}
	}
}
