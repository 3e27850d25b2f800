/*
 * MEF-exported drop handler provider for drops carrying CF_EXTENDED_QUERY, ordered ahead of the
 * default text drop handler, that gives each WPF text view an UndoableDropHandler.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Editor.DragDrop;
using Microsoft.VisualStudio.Text.Operations;
using Microsoft.VisualStudio.Utilities;

namespace Devart.SytaTor.Vs
{
    [Export(typeof(IDropHandlerProvider))]
    [DropFormat("CF_EXTENDED_QUERY")]
    [Name("Devart SQL Query Insertion Drop Handler")]
    [Order(Before = "DefaultTextDropHandler")]
    public class QueryInsertionDropHandlerProvider : IDropHandlerProvider
    {
        [Import]
        internal IEditorOperationsFactoryService EditorOperationsFactoryService { get; set; }
        [Import]
        internal ITextUndoHistoryRegistry UndoHistoryRegistry { get; set; }

        public IDropHandler GetAssociatedDropHandler(IWpfTextView wpfTextView)
        {
            // GetOrCreateSingletonProperty caches the handler in the view's property bag, so
            // repeated calls for one view return the same instance, and the lambda that registers
            // undo history for the buffer runs once per view.
            return wpfTextView.Properties.GetOrCreateSingletonProperty(() =>
                new UndoableDropHandler(
                    wpfTextView,
                    UndoHistoryRegistry.RegisterHistory(wpfTextView.TextBuffer),
                    EditorOperationsFactoryService.GetEditorOperations(wpfTextView)));
        }
    }
}
