/*
 * Registers NextTab and PreviousTab handlers in the Standard command group. Both handlers ignore
 * their arguments and ask the tabbed document view's controller to move forward or backward.
 */
using Devart.Shell;
using Devart.Shell.Core.Interfaces.Services.Command;

internal class TabNavigationCommands
{
    public void RegisterHandlers(ICommandHandlerRegistrator registrator)
    {
        registrator.RegisterCommandHandlers("NextTab", "Standard", new CommandHandler(OnNextTab), null);
        registrator.RegisterCommandHandlers("PreviousTab", "Standard", new CommandHandler(OnPreviousTab), null);
    }

    private void OnNextTab(ICommand command, ref CommandStatus status, object parameter)
    {
        SelectNextTab(true);
    }

    private void OnPreviousTab(ICommand command, ref CommandStatus status, object parameter)
    {
        SelectNextTab(false);
    }

    /// <summary>
    /// The cast chain assumes the window service is a DockingSiteManager and that its document view
    /// is a StudioTabbedView. Any other type throws InvalidCastException.
    /// </summary>
    private void SelectNextTab(bool forward)
    {
        ((StudioTabbedView)((DockingSiteManager)ServiceManager.Windows).GetDocumentManager().View).Controller.SelectNextTab(forward);
    }
}
