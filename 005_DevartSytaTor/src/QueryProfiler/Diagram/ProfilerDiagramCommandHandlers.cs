/*
 * Registers the diagram commands the profiler offers: zoom, print, and showing the property
 * browser for a plan node. Both custom commands share one status handler that always shows and
 * enables them. The base constructor is given null for its second argument.
 */
using Devart.SytaTor.Diagram;
using Devart.Shell;
using Devart.Shell.Core.Interfaces.Services.Command;
using ICommand = Devart.Shell.ICommand;

namespace Devart.SytaTor.QueryProfiler.Diagram
{
  public class ProfilerDiagramCommandHandlers : DiagramCommandHandlers
  {
    public ProfilerDiagramCommandHandlers(Devart.Diagram.Diagram diagram, DiagramPopupProvider popupProvider)
      : base(diagram, null, popupProvider)
    {
    }

    protected override void RegisterAllCommandHandlers()
    {
      this.RegisterZoomCommandHandlers();
      this.RegisterCommandHandlers("Print", "Diagram", new CommandHandler(OnPrint), new CommandHandler(OnQueryStatus));
      this.RegisterCommandHandlers(CommonCommands.PlanNodeProperties, "Diagram", new CommandHandler(OnPlanNodeProperties), new CommandHandler(OnQueryStatus));
    }

    private void OnPrint(ICommand command, ref CommandStatus status, object parameter) => DiagramCommandHandlers.Print(this.Diagram);

    /// <summary>
    /// The command is enabled and visible whatever the diagram's state.
    /// </summary>
    private void OnQueryStatus(ICommand command, ref CommandStatus status, object parameter) => command.Enabled = command.Visible = true;

    private void OnPlanNodeProperties(ICommand command, ref CommandStatus status, object parameter)
    {
      // The property browser tool window is looked up and shown, and CommandStatus.None is passed
      // back.
      ServiceManager.Windows.FindToolWindow(ShellToolWindows.PropertyBrowser).Show();
      status = CommandStatus.None;
    }
  }
}
