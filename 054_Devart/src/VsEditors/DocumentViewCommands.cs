/*
 * Handles a view-switching command whose name matches one of the active document window's views.
 * Executing it makes that view active. Querying it shows, enables and checks the command for that
 * view. Both handlers act only when the active window is a document window.
 */
using Devart.Shell;

namespace VsEditors
{
    internal class DocumentViewCommands
    {
        public static void ExecuteSwitchView(ICommand command, ref CommandStatus status)
        {
            if (!(ServiceManager.Windows.ActiveWindow is IDocumentWindow activeWindow))
                return;
            if (activeWindow.Document.Views[command.Name] is IDocumentView view)
                activeWindow.ActiveView = view;
            // Marked handled even when no view carries the command's name.
            status = CommandStatus.Handled;
        }

        public static void QuerySwitchViewStatus(ICommand command, ref CommandStatus status)
        {
            // Starts hidden, disabled and unchecked, so any failed check below leaves the command
            // hidden.
            command.Enabled = command.Visible = false;
            command.Checked = false;

            if (ServiceManager.Windows.ActiveWindow is IDocumentWindow documentWindow)
            {
                var document = documentWindow.Document;
                // Shown only for documents with more than one view.
                if (document.Views.Count > 1 && document.Views[command.Name] is IDocumentView documentView)
                {
                    // A hidden view still counts when CanShowWhenHidden is set.
                    bool visible = documentView.Visible || documentView.CanShowWhenHidden;
                    command.Visible = visible;

                    if (visible)
                    {
                        command.Visible = command.Enabled = true;

                        command.Checked = documentWindow.ActiveView == documentView;
                        command.Text = documentView.Caption;
                    }
                }
            }
            // Handled is reported even when the active window is not a document window.
            status = CommandStatus.Handled;
        }
    }
}
