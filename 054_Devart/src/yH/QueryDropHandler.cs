/*
 * Handles drops onto a WPF text view. It accepts "CF_EXTENDED_QUERY" data as well as whatever the
 * base handler accepts, and inserts that data as text. Each drop edit is wrapped in one undo
 * transaction. PerformPreEditActions opens it and PerformPostEditActions completes or cancels it.
 * These calls must come in that order, because the post step uses the transaction the pre step
 * created.
 */
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Editor.DragDrop;
using Microsoft.VisualStudio.Text.Operations;

namespace yH {
    internal class QueryDropHandler : DropHandlerBase {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public QueryDropHandler(IWpfTextView wpfTextView, ITextUndoHistory undoHistory, IEditorOperations editorOperations) : base(wpfTextView, editorOperations) {
            if (wpfTextView == null) {
                throw new System.ArgumentNullException("wpfTextView");
            }
            if (undoHistory == null) {
                throw new System.ArgumentNullException("undoHistory");
            }
            if (editorOperations == null) {
                throw new System.ArgumentNullException("editorOperations");
            }
            this.undoHistory = undoHistory;
            undoTransaction = null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool IsDropEnabled(DragDropInfo dragDropInfo) {
            // Drops carrying the custom format are always accepted. For any other drop, the base
            // handler decides.
            if (dragDropInfo.Data.GetDataPresent("CF_EXTENDED_QUERY")) {
                return true;
            }
            return base.IsDropEnabled(dragDropInfo);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string ExtractText(DragDropInfo dragDropInfo) {
            if (dragDropInfo.Data.GetDataPresent("CF_EXTENDED_QUERY")) {
                // Returns null if the stored data is not a string. A drop the base handler
                // accepted without this format yields an empty string.
                return dragDropInfo.Data.GetData("CF_EXTENDED_QUERY") as string;
            }
            return string.Empty;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void PerformPostEditActions(DragDropInfo dragDropInfo, bool successfulEdit) {
            if (successfulEdit) {
                // Pairs with AddBeforeTextBufferChangePrimitive in the pre step, so undoing the
                // drop also restores the caret and selection.
                base.EditorOperations.AddAfterTextBufferChangePrimitive();
                undoTransaction.Complete();
            } else {
                undoTransaction.Cancel();
            }
            // The transaction is disposed and cleared on success and failure alike, so the next
            // drop always opens a new one.
            undoTransaction.Dispose();
            undoTransaction = null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void PerformPreEditActions(DragDropInfo dragDropInfo) {
            // The transaction opens before the buffer changes, so the whole drop is undone as one
            // step labelled "DragDropOperation".
            undoTransaction = undoHistory.CreateTransaction("DragDropOperation");
            base.EditorOperations.AddBeforeTextBufferChangePrimitive();
        }

        protected ITextUndoHistory undoHistory;
        protected ITextUndoTransaction undoTransaction;
    }
}
