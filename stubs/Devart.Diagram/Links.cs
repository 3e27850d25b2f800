// Stand-in for the Devart.Diagram engine's link editing: the command that makes or moves a link between two models, the handlers that select a link (with handles at its ends) and that take a dragged link's end, a handler of given command kinds that raises an event, and the arguments of the view's popup menu.
using System;
using System.Drawing;
using System.Linq;

namespace Devart.Diagram
{
    /// <summary>A model whose text is edited in place (a box's caption, a table's alias).</summary>
    public interface ITextModel
    {
        string Text { get; set; }
    }

    public enum LinkCommandType { Create, MoveOut, MoveIn, MoveModel }

    /// <summary>Makes a link (Create) or moves one of its ends, between the out and in models and ports.</summary>
    public class LinkCommand : Command
    {
        public LinkCommand(LinkCommandType type) { Type = type; }

        public LinkCommand(LinkCommandType type, LinkModel linkModel, ILinkableModel outModel, Port outPort, ILinkableModel inModel, Port inPort) : this(type)
        {
            LinkModel = linkModel;
            OutModel = outModel;
            OutPort = outPort;
            InModel = inModel;
            InPort = inPort;
        }

        public LinkCommandType Type { get; }
        public LinkModel LinkModel { get; set; }
        public ILinkableModel OutModel { get; set; }
        public ILinkableModel InModel { get; set; }
        public Port OutPort { get; set; }
        public Port InPort { get; set; }

        /// <summary>Starts from the link of the controller: its model, ends and ports.</summary>
        public void FillFrom(Controller controller)
        {
            var link = controller.Model as LinkModel;
            if (link == null)
                return;
            LinkModel = link;
            OutModel = link.OutModel;
            InModel = link.InModel;
            OutPort = link.OutPort;
            InPort = link.InPort;
        }
    }

    public class MouseDoubleClickCommand : Command { }

    /// <summary>Selects a link and shows a handle at each of its ends (the handles' controllers have no model).</summary>
    public class SimpleLinkSelectCommandHandler : SelectCommandHandlerBase
    {
        protected Controller outHandleController;
        protected Controller inHandleController;

        public SimpleLinkSelectCommandHandler(Controller controller, ControllerService controllerService) : base(controller, controllerService)
        {
            outHandleController = new LinkHandleController(controllerService);
            inHandleController = new LinkHandleController(controllerService);
        }

        /// <summary>Puts the handles on the ends of the link's shape.</summary>
        protected override void ValidateResponse(Command command)
        {
            base.ValidateResponse(command);
            if (Controller.Shape is LinkShape link)
            {
                PlaceHandle(outHandleController.Shape, link.OutPoint);
                PlaceHandle(inHandleController.Shape, link.InPoint);
            }
        }

        private static void PlaceHandle(IShape handle, PointD end)
        {
            handle.Size = new SizeD(6, 6);
            handle.Location = new PointD(end.XValue - 3, end.YValue - 3);
        }

        private class LinkHandleController : Controller
        {
            public LinkHandleController(ControllerService controllerService) : base(controllerService, null) { }

            protected override IShape CreateShape()
            {
                return new RectangleShape(ControllerService.ViewService, this) { BackColor = Color.White, BorderColor = Color.Black };
            }
        }
    }

    /// <summary>Takes the end of a link dragged onto the controller's model, for links of the given model types.</summary>
    public class LinkTargetCommandHandler : CommandHandler
    {
        private readonly Type[] linkModelTypes;

        public LinkTargetCommandHandler(Controller controller, ControllerService controllerService, Type[] linkModelTypes) : base(controller, controllerService)
        {
            this.linkModelTypes = linkModelTypes ?? Type.EmptyTypes;
        }

        public override Type[] SupportedCommands() { return new[] { typeof(LinkCommand) }; }

        public override bool IsCommandSupported(Command command)
        {
            var link = command as LinkCommand;
            return link != null && Controller.Model is ILinkableModel && (link.LinkModel == null || linkModelTypes.Any(t => t.IsInstanceOfType(link.LinkModel)));
        }

        public override bool Execute(Command command)
        {
            if (!IsCommandSupported(command))
                return false;
            ((LinkCommand)command).InModel = (ILinkableModel)Controller.Model;
            return true;
        }
    }

    public class CommandExecuteEventArgs : EventArgs
    {
        public CommandExecuteEventArgs(Command command) { Command = command; }
        public Command Command { get; }
    }

    public delegate void CommandExecuteEventHandler(object sender, CommandExecuteEventArgs e);

    /// <summary>Takes the commands (and actions) of the given kinds and raises CommandExecute for each.</summary>
    public class AnonymousCommandHandler : CommandHandler
    {
        private readonly Type[] commandTypes;
        private readonly Type[] actionTypes;

        public AnonymousCommandHandler(Controller controller, ControllerService controllerService, Type[] commandTypes, Type[] actionTypes) : base(controller, controllerService)
        {
            this.commandTypes = commandTypes ?? Type.EmptyTypes;
            this.actionTypes = actionTypes ?? Type.EmptyTypes;
        }

        public event CommandExecuteEventHandler CommandExecute;

        public override Type[] SupportedCommands() { return commandTypes; }
        public override Type[] SupportedActions() { return actionTypes; }

        public override bool Execute(Command command)
        {
            if (CommandExecute == null)
                return false;
            CommandExecute(this, new CommandExecuteEventArgs(command));
            return true;
        }
    }

    /// <summary>Where the view's popup menu is asked for (in the view's coordinates).</summary>
    public delegate void DiagramPopupMenuEventHandler(object sender, DiagramPopupMenuEventArgs e);

    public class DiagramPopupMenuEventArgs : EventArgs
    {
        public DiagramPopupMenuEventArgs(Point position) { Position = position; }
        public Point Position { get; }
    }
}
