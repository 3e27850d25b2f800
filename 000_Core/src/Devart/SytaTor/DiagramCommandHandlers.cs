using System;
using System.Globalization;
using Devart.Diagram;
using Devart.Shell;
using CommandHandler = Devart.Shell.CommandHandler;

namespace Devart.SytaTor
{
  /// <summary>
  /// The handlers of a diagram's commands (zoom in, out, to fit and to each predefined step, print, and the diagram's actions), registered on the popup provider that shows the diagram's menu and on a command target where one is given. Written from 005's and 037's profiler diagram handlers.
  /// </summary>
  public class DiagramCommandHandlers
  {
    private readonly ICommandTarget commandTarget;
    private readonly PopupProvider popupProvider;

    public DiagramCommandHandlers(Devart.Diagram.Diagram diagram, ICommandTarget commandTarget, PopupProvider popupProvider)
    {
      Diagram = diagram ?? throw new ArgumentNullException(nameof(diagram));
      this.commandTarget = commandTarget;
      this.popupProvider = popupProvider;
      RegisterAllCommandHandlers();
      RegisterActions();
    }

    public Devart.Diagram.Diagram Diagram { get; }

    public ControllerService ControllerService => Diagram.ControllerService;

    /// <summary>Prints the diagram (the print dialog first).</summary>
    public static void Print(Devart.Diagram.Diagram diagram)
    {
      diagram.PrintService.Print();
    }

    protected virtual void RegisterAllCommandHandlers()
    {
      RegisterZoomCommandHandlers();
      RegisterCommandHandlers("Print", "Diagram", (ICommand command, ref CommandStatus status, object instance) => Print(Diagram), Enable);
    }

    protected virtual void RegisterActions()
    {
    }

    protected void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invokeHandler, CommandHandler updateHandler)
    {
      popupProvider?.RegisterCommandHandlers(commandName, commandGroup, invokeHandler, updateHandler);
      commandTarget?.RegisterCommandHandlers(commandName, commandGroup, invokeHandler, updateHandler);
    }

    /// <summary>ZoomIn, ZoomOut, ZoomToFit and ZoomTo{step} for each predefined step (Checked at the current scale).</summary>
    protected void RegisterZoomCommandHandlers()
    {
      var viewPort = ControllerService.InteractionService.ViewPortService;
      RegisterCommandHandlers("ZoomMenu", "Diagram", null, Enable);
      RegisterCommandHandlers("ZoomIn", "Diagram", (ICommand command, ref CommandStatus status, object instance) => viewPort.ZoomIn(), Enable);
      RegisterCommandHandlers("ZoomOut", "Diagram", (ICommand command, ref CommandStatus status, object instance) => viewPort.ZoomOut(), Enable);
      RegisterCommandHandlers("ZoomToFit", "Diagram", (ICommand command, ref CommandStatus status, object instance) => viewPort.ZoomToFit(), Enable);
      foreach (int step in CommonCommands.PredefinedScales)
      {
        double scale = step / 100.0;
        RegisterCommandHandlers(string.Format(CultureInfo.InvariantCulture, "ZoomTo{0}", step), "Diagram",
          (ICommand command, ref CommandStatus status, object instance) => viewPort.SetScale(scale),
          (ICommand command, ref CommandStatus status, object instance) =>
          {
            command.Enabled = command.Visible = true;
            command.Checked = Math.Abs(viewPort.Scale - scale) < 0.001;
          });
      }
    }

    /// <summary>A command that runs one of the diagram's actions (enabled and shown as the action says).</summary>
    protected void RegisterAction(Type actionType, string commandName, string commandGroup)
    {
      RegisterCommandHandlers(commandName, commandGroup,
        (ICommand command, ref CommandStatus status, object instance) => ControllerService.InteractionService.ActionService.GetAction(actionType)?.Execute(),
        (ICommand command, ref CommandStatus status, object instance) =>
        {
          var action = ControllerService.InteractionService.ActionService.GetAction(actionType);
          command.Visible = action != null && action.Visible;
          command.Enabled = action != null && action.Enabled;
        });
    }

    private static void Enable(ICommand command, ref CommandStatus status, object instance)
    {
      command.Enabled = command.Visible = true;
    }
  }
}
