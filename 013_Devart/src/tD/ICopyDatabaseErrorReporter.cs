/*
 * Declares the callback that reports a copy error for an item, with a category and message.
 */
using Devart.SytaTor.SchemaTools.CopyDatabase;
using Devart.Shell;

namespace tD
{
    interface ICopyDatabaseErrorReporter
    {
        void ReportError(CopyDatabaseItemModel model, ErrorCategory category, string message);
    }
}
