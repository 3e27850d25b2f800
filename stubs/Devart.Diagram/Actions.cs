// Stand-in for the Devart.Diagram engine's commands and actions on the controllers: keys, drag and drop, resize,
// collapse and best fit given to a controller; layout, select all, delete, best fit, edit, expand and collapse as
// actions of the diagram; a model's deletion as an operation.
using System;
using System.Linq;
using System.Windows.Forms;

namespace Devart.Diagram
{
    public class KeyDownCommand : Command
    {
        public KeyDownCommand(KeyEventArgs eventArgs) { EventArgs = eventArgs; }
        public KeyEventArgs EventArgs { get; }
    }

    public class KeyPressCommand : Command
    {
        public KeyPressCommand(KeyPressEventArgs eventArgs) { EventArgs = eventArgs; }
        public KeyPressEventArgs EventArgs { get; }
    }

    /// <summary>Data dropped on a controller at a world point.</summary>
    public class DragDropCommand : Command
    {
        public DragDropCommand(DragEventArgs dragEventArgs, PointD location)
        {
            DragEventArgs = dragEventArgs;
            Location = location;
        }

        public DragEventArgs DragEventArgs { get; }
        public PointD Location { get; }
    }

    /// <summary>Gives a controller's model a new size.</summary>
    public class ResizeCommand : Command
    {
        public ResizeCommand(Controller controller, SizeD size)
        {
            Controller = controller;
            Size = size;
        }

        public Controller Controller { get; }
        public SizeD Size { get; }
    }

    public class CollapseCommand : Command
    {
        public CollapseCommand(bool collapsed) { Collapsed = collapsed; }
        public bool Collapsed { get; }
    }

    /// <summary>Sizes a controller's model to fit what it shows.</summary>
    public class BestFitCommand : Command { }

    /// <summary>A link's model as the diagram's callers see it: its two models and their ports.</summary>
    public interface ILinkModel : IModel
    {
        LinkableModelBase OutModel { get; set; }
        LinkableModelBase InModel { get; set; }
        Port OutPort { get; set; }
        Port InPort { get; set; }
        /// <summary>Whether the link keeps its own bend points rather than being routed by the route algorithm.</summary>
        bool IsManuallyRouted { get; set; }
        PointD[] BendPoints { get; set; }
    }

    /// <summary>Drops a link's own route: it is routed again by the active route algorithm.</summary>
    public class AutoRouteAction : Action
    {
        public AutoRouteAction(ControllerService controllerService) : base(controllerService) { }
        public override string Name => "AutoRoute";
        protected override bool InternalExecute() { return controllerService.SelectionService.Selection.ToList().Aggregate(false, (done, c) => Execute(c) | done); }

        public override bool Execute(Controller controller)
        {
            var link = controller?.Model as ILinkModel;
            if (link == null)
                return false;
            link.IsManuallyRouted = false;
            link.BendPoints = null;
            controller.Refresh();
            return true;
        }
    }

    /// <summary>Removes a model from its parent (a root also removes the links that end at it).</summary>
    public class DeleteOperation : Operation
    {
        public DeleteOperation(IModel model) : base(model) { }

        public override string Name => "Delete";

        protected override void Execute()
        {
            if (Model.Parent is IRootModel root)
                root.RemoveChild(Model, true);
            else
                (Model.Parent as TreeItem<IModel, IModel>)?.RemoveChild(Model);
        }
    }

    /// <summary>Runs the operations on the diagram's models and keeps the selection they leave.</summary>
    public class OperationService
    {
        public IModel[] Selections { get; private set; } = new IModel[0];

        public void Execute(Operation operation) { operation.Run(); }
        public void SetSelections(IModel[] models) { Selections = models ?? new IModel[0]; }
    }

    /// <summary>Places every model of the diagram by the active layout.</summary>
    public class LayoutAction : Action
    {
        public LayoutAction(ControllerService controllerService) : base(controllerService) { }
        public override string Name => "Layout";
        protected override bool InternalExecute() { return controllerService.LayoutService.Layout(); }
    }

    public class SelectAllAction : Action
    {
        public SelectAllAction(ControllerService controllerService) : base(controllerService) { }
        public override string Name => "SelectAll";

        protected override bool InternalExecute()
        {
            var selection = controllerService.SelectionService;
            selection.BeginUpdate();
            try
            {
                selection.Select(null, false);
                foreach (var controller in controllerService.Controllers.ToList())
                    if (controller != controllerService.RootController && controller.Model?.Parent == controllerService.ModelService.RootModel && controller.CanSelect(SelectFlags.Add))
                        selection.Select(controller, true);
            }
            finally
            {
                selection.EndUpdate();
            }
            return true;
        }
    }

    public class DeleteAction : AggregateAction
    {
        public DeleteAction(ControllerService controllerService) : base(controllerService) { }
        public override string Name => "Delete";
        protected override Command GetAggregateCommand() { return new DeleteCommand(); }
    }

    public class BestFitAction : AggregateAction
    {
        public BestFitAction(ControllerService controllerService) : base(controllerService) { }
        public override string Name => "BestFit";
        protected override Command GetAggregateCommand() { return new BestFitCommand(); }
    }

    public class ExpandAction : Action
    {
        public ExpandAction(ControllerService controllerService) : base(controllerService) { }
        public override string Name => "Expand";
        protected override bool InternalExecute() { return Execute(controllerService.SelectionService.FocusedController); }
        public override bool Execute(Controller controller) { return controller != null && controller.Execute(new CollapseCommand(false)); }
    }

    public class CollapseAction : Action
    {
        public CollapseAction(ControllerService controllerService) : base(controllerService) { }
        public override string Name => "Collapse";
        protected override bool InternalExecute() { return Execute(controllerService.SelectionService.FocusedController); }
        public override bool Execute(Controller controller) { return controller != null && controller.Execute(new CollapseCommand(true)); }
    }
}
