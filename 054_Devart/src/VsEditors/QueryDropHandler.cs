/*
 * Accepts drops of text stored under the "CF_EXTENDED_QUERY" data format into a WPF text view and
 * defers to the base handler for other data. Each drop is wrapped in one undo transaction.
 * PerformPreEditActions opens it and adds the editor's before-change primitive.
 * PerformPostEditActions then adds the after-change primitive and completes it, or cancels it on
 * failure. The pre-edit call must therefore run before the post-edit call.
 */
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Editor.DragDrop;
using Microsoft.VisualStudio.Text.Operations;
using System;

namespace VsEditors
{
    internal class QueryDropHandler : DropHandlerBase
    {
        protected ITextUndoHistory undoHistory;
        /// <summary>
        /// Null between drops. It is set by PerformPreEditActions and cleared by
        /// PerformPostEditActions.
        /// </summary>
        protected ITextUndoTransaction undoTransaction;
        public QueryDropHandler(IWpfTextView wpfTextView, ITextUndoHistory history, IEditorOperations editorOperations) : base(wpfTextView, editorOperations)
        {
            // All three arguments are required. A null argument throws ArgumentNullException
            // before any field is set.
            if (wpfTextView == null)
            {
                throw new ArgumentNullException("wpfTextView");
            }
            if (history == null)
            {
                throw new ArgumentNullException("undoHistory");
            }
            if (editorOperations == null)
            {
                throw new ArgumentNullException("editorOperations");
            }
            this.undoHistory = history;
            this.undoTransaction = null;
        }
        public override bool IsDropEnabled(DragDropInfo dragDropInfo)
        {
            // The custom format is accepted ahead of any formats the base handler allows.
            if (dragDropInfo.Data.GetDataPresent("CF_EXTENDED_QUERY"))
            {
                return true;
            }
            return base.IsDropEnabled(dragDropInfo);
        }
        protected override string ExtractText(DragDropInfo dragDropInfo)
        {
            if (dragDropInfo.Data.GetDataPresent("CF_EXTENDED_QUERY"))
            {
                return dragDropInfo.Data.GetData("CF_EXTENDED_QUERY") as string;
            }
            // Any other format yields an empty string here, even when the base handler enabled the
            // drop.
            return string.Empty;
        }

        protected override void PerformPostEditActions(DragDropInfo dragDropInfo, bool successfulEdit)
        {
            // A successful edit records the after-change primitive inside the open transaction
            // before completing it, so the edit and caret restore undo as one step.
            if (successfulEdit)
            {
                base.EditorOperations.AddAfterTextBufferChangePrimitive();
                this.undoTransaction.Complete();
            }
            else
            {
                this.undoTransaction.Cancel();
            }
            // Disposed and nulled on both paths, so each drop starts without a leftover
            // transaction.
            this.undoTransaction.Dispose();
            this.undoTransaction = null;
        }
        protected override void PerformPreEditActions(DragDropInfo dragDropInfo)
        {
            this.undoTransaction = this.undoHistory.CreateTransaction("DragDropOperation");
            base.EditorOperations.AddBeforeTextBufferChangePrimitive();
        }
    }
}
