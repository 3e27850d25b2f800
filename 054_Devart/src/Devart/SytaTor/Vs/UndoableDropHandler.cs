/*
 * Drop handler for the text editor that also accepts data in the "CF_EXTENDED_QUERY" format and
 * wraps each drop's edit in one undo transaction. PerformPreEditActions opens the transaction and
 * PerformPostEditActions completes or cancels it, so the two must run in that order for every
 * drop.
 */
using System;
using Microsoft.VisualStudio.Text.Editor.DragDrop;
using Microsoft.VisualStudio.Text.Operations;
using Microsoft.VisualStudio.Text.Editor;

namespace Devart.SytaTor.Vs {

	internal class UndoableDropHandler : DropHandlerBase {
		
		protected ITextUndoHistory UndoHistory;
		protected ITextUndoTransaction Transaction;
		/// <summary>
		/// The base constructor receives the arguments before these null checks run.
		/// </summary>
		public UndoableDropHandler(IWpfTextView wpfTextView, ITextUndoHistory undoHistory, IEditorOperations editorOperations) : base(wpfTextView, editorOperations) {
			if (wpfTextView == null) {
				throw new ArgumentNullException("wpfTextView");
			}
			if (undoHistory == null) {
				throw new ArgumentNullException("undoHistory");
			}
			if (editorOperations == null) {
				throw new ArgumentNullException("editorOperations");
			}
			this.UndoHistory = undoHistory;
			this.Transaction = null;
		}

		public override bool IsDropEnabled(DragDropInfo dragDropInfo) {
			if (dragDropInfo.Data.GetDataPresent("CF_EXTENDED_QUERY")) {
				return true;
			}
			return base.IsDropEnabled(dragDropInfo);
		}
		
		/// <summary>
		/// Only the custom format yields text; for any other data this returns an empty string.
		/// </summary>
		protected override string ExtractText(DragDropInfo dragDropInfo) {
			if (dragDropInfo.Data.GetDataPresent("CF_EXTENDED_QUERY")) {
				return dragDropInfo.Data.GetData("CF_EXTENDED_QUERY") as string;
			}
			return string.Empty;
		}
		
		/// <summary>
		/// The after-change primitive is added only on success, before Complete; the transaction is
		/// disposed and cleared in both cases.
		/// </summary>
		protected override void PerformPostEditActions(DragDropInfo dragDropInfo, bool successfulEdit) {
			if (successfulEdit) {
				base.EditorOperations.AddAfterTextBufferChangePrimitive();
				this.Transaction.Complete();
			} else {
				this.Transaction.Cancel();
			}
			this.Transaction.Dispose();
			this.Transaction = null;
		}
		
		protected override void PerformPreEditActions(DragDropInfo dragDropInfo) {
			this.Transaction = this.UndoHistory.CreateTransaction("DragDropOperation");
			base.EditorOperations.AddBeforeTextBufferChangePrimitive();
		}
	}
}
