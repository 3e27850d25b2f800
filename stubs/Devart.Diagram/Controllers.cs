// Stand-in for the Devart.Diagram engine's controllers: one controller a model, made from the diagram's factory registry; a controller makes its model's shape, handles commands through its handlers and follows its model's changes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace Devart.Diagram
{
    public class ServiceProviderBase : IServiceProvider
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void AddService(Type type, object service) { services[type] = service; }
        public void RemoveService(Type type) { services.Remove(type); }
        public void RemoveAllServices() { services.Clear(); }

        public virtual object GetService(Type type)
        {
            object service;
            if (services.TryGetValue(type, out service))
                return service;
            return services.Values.FirstOrDefault(type.IsInstanceOfType);
        }

        public T GetService<T>() { return (T)GetService(typeof(T)); }
    }

    /// <summary>Maps model types to the controller types made for them (the nearest base type of a model counts).</summary>
    public class ControllerFactoryRegistry : Dictionary<Type, Type>
    {
        public Type FindControllerType(Type modelType)
        {
            for (Type t = modelType; t != null; t = t.BaseType)
            {
                Type controller;
                if (TryGetValue(t, out controller))
                    return controller;
            }
            return null;
        }
    }

    public abstract class Command { }
    public class SelectCommand : Command { public bool AddToSelection { get; set; } public bool Primary { get; set; } }
    public class DeleteCommand : Command { }
    public class MoveCommand : Command { public PointD Offset { get; set; } }
    public class FocusCommand : Command { }
    public class MouseEnterCommand : Command { }
    public class MouseLeaveCommand : Command { }
    public class SetViewPortCommand : Command { public PointD Location { get; set; } }

    /// <summary>Takes a controller's commands of the kinds it names (SupportedCommands); by default it runs the operation that it makes for a command.</summary>
    public abstract class CommandHandler
    {
        protected CommandHandler(Controller controller, ControllerService controllerService)
        {
            Controller = controller;
            ControllerService = controllerService;
        }

        public Controller Controller { get; }
        public ControllerService ControllerService { get; }
        public virtual Type[] SupportedCommands() { return Type.EmptyTypes; }
        public virtual Type[] SupportedActions() { return Type.EmptyTypes; }
        /// <summary>Whether the handler's actions are offered (in menus); the commands are taken either way.</summary>
        public bool ExposeActions { get; set; } = true;
        public virtual bool IsCommandSupported(Command command) { return SupportedCommands().Any(t => t.IsInstanceOfType(command)); }
        protected virtual Operation CreateOperation(Command command) { return null; }

        public virtual bool Execute(Command command)
        {
            Operation operation = CreateOperation(command);
            if (operation == null)
                return false;
            operation.Run();
            return true;
        }

        public virtual void DisplayResponse(Command command) { }
        public virtual void EraseResponse(Command command) { }
    }

    /// <summary>A handler of one kind of command.</summary>
    public abstract class ControllerCommandHandler : CommandHandler
    {
        protected ControllerCommandHandler(Controller controller, ControllerService controllerService) : base(controller, controllerService) { }

        public abstract Type CommandType { get; }
        public override Type[] SupportedCommands() { return new[] { CommandType }; }
        public abstract override bool Execute(Command command);
    }

    /// <summary>A change of a model that a command handler makes (Execute) and that can be taken back (Undo).</summary>
    public abstract class Operation
    {
        protected Operation(IModel model) { Model = model; }

        public IModel Model { get; }
        public abstract string Name { get; }
        protected virtual void Execute() { }
        protected virtual void Undo() { }
        internal void Run() { Execute(); }
    }

    /// <summary>A controller whose size follows its children: the handlers that add or remove a child ask it to update.</summary>
    public interface IAutoSizeController
    {
        void UpdateSize(Controller controller);
    }

    /// <summary>A controller that holds ports for links (IsFinalPortHost: links end at it, not at a parent).</summary>
    public interface IPortHostController
    {
        bool IsFinalPortHost();
    }

    /// <summary>The controller of a shape's text edited in place.</summary>
    public interface IInlineEditorController
    {
        /// <summary>The text an edit starts from.</summary>
        string EditText { get; }
    }

    /// <summary>A controller whose text can be edited in place, through the controller that it names.</summary>
    public interface IInlineEditableController
    {
        IInlineEditorController GetInlineEditorController();
    }

    /// <summary>A controller that names the keyboard handler (a KeyboardHandler type) that takes its keys.</summary>
    public interface IKeyboardHandlerController
    {
        Type GetKeyboardHandlerType();
    }

    public class CommandHandlerCollection : List<CommandHandler>
    {
        /// <summary>The handlers that take commands of the given type.</summary>
        public List<CommandHandler> GetHandlers(Type commandType) { return FindAll(h => h.SupportedCommands().Any(t => t.IsAssignableFrom(commandType))); }

        public void RemoveAll<T>() where T : Command { RemoveAll(h => h.SupportedCommands().Any(t => typeof(T).IsAssignableFrom(t))); }
    }

    public enum Response { None, Select, Focus, Hover, Highlight }

    /// <summary>A handler that shows a response shape (selection or focus frame) on a layer of the view.</summary>
    public abstract class ResponseCommandHandlerBase<TCommand> : ControllerCommandHandler where TCommand : Command
    {
        protected ResponseCommandHandlerBase(Controller controller, ControllerService controllerService) : base(controller, controllerService) { }

        public override Type CommandType => typeof(TCommand);
        public IShape ResponseShape { get; protected set; }
        protected abstract IShape ResponseLayer();
        protected abstract IShape CreateDefaultResponse();

        protected virtual void ValidateResponse(Command command)
        {
            var shape = Controller.Shape;
            if (shape != null && !(ResponseShape is LinkShape))
            {
                ResponseShape.Location = shape.GetWorldLocation();
                ResponseShape.Size = shape.Size;
            }
        }

        public override bool Execute(Command command)
        {
            DisplayResponse(command);
            ControllerService.OnCommandExecuted(Controller, command);
            return true;
        }

        /// <summary>Shows the response shape (the controller's own, else the default) on the handler's layer.</summary>
        public override void DisplayResponse(Command command)
        {
            if (ResponseShape == null)
                ResponseShape = Controller.CreateResponse(typeof(TCommand) == typeof(FocusCommand) ? Response.Focus : Response.Select) ?? CreateDefaultResponse();
            ValidateResponse(command);
            var layer = ResponseLayer() as LayerShape;
            layer?.Set(Controller, ResponseShape);
        }

        /// <summary>Takes the response shape off the handler's layer.</summary>
        public override void EraseResponse(Command command)
        {
            (ResponseLayer() as LayerShape)?.Forget(Controller);
        }
    }

    /// <summary>What a selection asks of a controller (a plain click, or one that adds to the selection).</summary>
    [Flags]
    public enum SelectFlags { None = 0, Add = 1 }

    public class SelectCommandHandlerBase : ResponseCommandHandlerBase<SelectCommand>
    {
        public SelectCommandHandlerBase(Controller controller, ControllerService controllerService) : base(controller, controllerService) { }
        protected override IShape ResponseLayer() { return ControllerService.ViewService.StaticResponseLayer.SelectResponseLayer; }
        protected override IShape CreateDefaultResponse() { return new FrameResponse(ControllerService.ViewService, Response.Select, Controller); }
        public override bool Execute(Command command) { return Controller.CanSelect(SelectFlags.None) && base.Execute(command); }
    }

    public class FocusCommandHandler : ResponseCommandHandlerBase<FocusCommand>
    {
        public FocusCommandHandler(Controller controller, ControllerService controllerService) : base(controller, controllerService) { }
        protected override IShape ResponseLayer() { return ControllerService.ViewService.StaticResponseLayer.FocusResponseLayer; }
        protected override IShape CreateDefaultResponse() { return new FrameResponse(ControllerService.ViewService, Response.Focus, Controller); }
        public override bool Execute(Command command) { return Controller.CanFocus() && base.Execute(command); }
    }

    public class DeleteCommandHandler : ControllerCommandHandler
    {
        public DeleteCommandHandler(Controller controller, ControllerService controllerService) : base(controller, controllerService) { }
        public override Type CommandType => typeof(DeleteCommand);
        public override bool Execute(Command command)
        {
            var parent = Controller.Model?.Parent;
            if (parent != null && !(parent is IRootModel) && (ControllerService.GetControllerForModel(parent)?.Execute(new RemoveChildCommand(Controller.Model)) ?? false))
                return true;
            ControllerService.Diagram.ModelService.RootModel.RemoveChild(Controller.Model, true);
            return true;
        }
    }

    /// <summary>Puts a model under the controller's model (Undoable: the add is a step of its own, not one made while the diagram is filled).</summary>
    public class AddChildCommand : Command
    {
        public AddChildCommand(IModel child, bool undoable)
        {
            Child = child;
            Undoable = undoable;
        }

        public IModel Child { get; }
        public bool Undoable { get; }
    }

    /// <summary>Adds the command's child to the controller's model: a root or a model that holds models takes it as its child, another holder into its list.</summary>
    public class AddChildCommandHandler : ControllerCommandHandler
    {
        public AddChildCommandHandler(Controller controller, ControllerService controllerService) : base(controller, controllerService) { }
        public override Type CommandType => typeof(AddChildCommand);

        public override bool Execute(Command command)
        {
            IModel child = ((AddChildCommand)command).Child;
            if (Controller.Model is IRootModel root)
                root.AddChild(child);
            else if (Controller.Model is Model model)
                model.AddChild(child);
            else if (Controller.Model is ITreeItem<IModel> holder)
            {
                holder.Children.Add(child);
                child.Parent = Controller.Model;
            }
            else
                return false;
            return true;
        }
    }

    public class MoveCommandHandler : ControllerCommandHandler
    {
        public MoveCommandHandler(Controller controller, ControllerService controllerService) : base(controller, controllerService) { }
        public override Type CommandType => typeof(MoveCommand);
        public override bool Execute(Command command)
        {
            var model = Controller.Model as LinkableModelBase;
            if (model == null)
                return false;
            model.Location = model.Location + ((MoveCommand)command).Offset;
            return true;
        }
    }

    /// <summary>A controller's states (the engine's versions name more; each name stands here).</summary>
    [Flags]
    public enum ControllerState
    {
        None = 0, Focused = 1, Highlighted = 2, PreFocused = 4, PreSelected = 8, Moving = 16, CustomPainting = 32,
        Disposing = 64, InPopulateChildren = 128, ReadingMode = 256, StaticCanvas = 512
    }

    public class Controller : TreeItem<Controller, Controller>
    {
        private IShape shape;
        private ControllerState state;

        public Controller(ControllerService controllerService, IModel model)
        {
            ControllerService = controllerService;
            Model = model;
            if (model != null)
            {
                model.Deleting += ModelDeleting;
                model.Changed += ModelChanged;
            }
            RegisterCommandHandlers();
        }

        public IModel Model { get; }
        public ControllerService ControllerService { get; }
        public ControllerState State => state;
        public bool GetState(ControllerState value) { return (state & value) != 0; }
        public bool IsSelected => ControllerService.SelectionService.Selection.Contains(this);
        public bool IsFocused => (state & ControllerState.Focused) != 0 || ControllerService.SelectionService.FocusedController == this;

        /// <summary>Sets or clears a state; the view is painted again when it changes.</summary>
        public void SetState(ControllerState value, bool on)
        {
            var old = state;
            state = on ? state | value : state & ~value;
            if (old != state)
                ControllerService.ViewService.DrawService.Update();
        }

        /// <summary>Makes the shape now (a controller made with no model of its own, such as a button, is set up by its holder first).</summary>
        public virtual void Init() { _ = Shape; }

        public bool IsCommandSupported(Command command) { return CommandHandlers.Any(h => h.IsCommandSupported(command)); }
        public CommandHandlerCollection CommandHandlers { get; } = new CommandHandlerCollection();

        public IShape Shape
        {
            get
            {
                if (shape == null)
                {
                    shape = CreateShape();
                    if (shape != null)
                        FillShape(shape);
                }
                return shape;
            }
        }

        /// <summary>Places a child controller's shape in this controller's shape (a container's own rule; none here).</summary>
        protected internal virtual void AddChildShape(Controller childController) { }

        protected virtual void RegisterCommandHandlers()
        {
            CommandHandlers.Add(new SelectCommandHandler(this, ControllerService));
            CommandHandlers.Add(new FocusCommandHandler(this, ControllerService));
            CommandHandlers.Add(new DeleteCommandHandler(this, ControllerService));
            CommandHandlers.Add(new MoveCommandHandler(this, ControllerService));
        }

        protected virtual IShape CreateShape() { return new RectangleShape(ControllerService.ViewService, this); }

        /// <summary>Copies the model's place and size to the shape.</summary>
        protected virtual void FillShape(IShape shapeToFill)
        {
            if (Model is LinkableModelBase linkable)
            {
                shapeToFill.Location = linkable.Location;
                shapeToFill.Size = linkable.Size;
            }
        }

        /// <summary>The handler that takes the mouse for the command (a link being drawn from here, say); none by default.</summary>
        public virtual InteractionHandler GetInteractionHandler(Command command) { return null; }

        /// <summary>The controllers that Tab moves through inside this one: those of its model's children (withSubChildren: theirs too).</summary>
        public virtual Controller[] GetTabList(bool withSubChildren)
        {
            var list = new List<Controller>();
            if (Model == null)
                return list.ToArray();
            foreach (var c in ControllerService.Controllers)
                if (c != this && c.Model != null && c.Model.Parent == Model)
                {
                    list.Add(c);
                    if (withSubChildren)
                        list.AddRange(c.GetTabList(true));
                }
            return list.ToArray();
        }

        public virtual bool CanSelect(SelectFlags selectFlags) { return true; }
        public virtual bool CanFocus() { return true; }

        /// <summary>The controller's own shape for a response (null: the handler's default frame).</summary>
        public virtual IShape CreateResponse(Response response) { return null; }

        public void DisplayResponse(Command command)
        {
            foreach (var handler in CommandHandlers.ToArray())
                if (handler.IsCommandSupported(command))
                    handler.DisplayResponse(command);
        }

        public void EraseResponse(Command command)
        {
            foreach (var handler in CommandHandlers.ToArray())
                if (handler.IsCommandSupported(command))
                    handler.EraseResponse(command);
        }

        public bool IsCommandTypeSupported(Type commandType)
        {
            return CommandHandlers.Any(h => h.SupportedCommands().Any(t => t.IsAssignableFrom(commandType)));
        }

        public virtual bool Execute(Command command)
        {
            bool done = false;
            foreach (var handler in CommandHandlers.ToArray())
                if (handler.IsCommandSupported(command))
                    done |= handler.Execute(command);
            if (!done && transparentCommandTypes.Any(t => t.IsInstanceOfType(command)) && Parent is Controller parent)
                return parent.Execute(command);
            return done;
        }

        private readonly List<Type> transparentCommandTypes = new List<Type>();

        /// <summary>Commands of these types that no handler of this controller takes go on to its parent controller.</summary>
        protected void AddTransParentCommandTypes(params Type[] commandTypes) { transparentCommandTypes.AddRange(commandTypes); }

        /// <summary>The bounds of the shapes of this controller's models (the root: of all).</summary>
        public virtual RectangleD WorkArea
        {
            get
            {
                var s = Shape;
                return s == null ? RectangleD.Empty : new RectangleD(s.GetWorldLocation(), s.Size);
            }
        }

        private bool filling;

        /// <summary>Fills the shape from the model anew; a model change made while the shape is being filled does not fill it again.</summary>
        public virtual void Refresh()
        {
            if (shape != null && !filling)
            {
                filling = true;
                try
                {
                    FillShape(shape);
                }
                finally
                {
                    filling = false;
                }
            }
            ControllerService.ViewService.DrawService.Update();
        }

        /// <summary>Fills the shape anew, and with children those of the child models' controllers too.</summary>
        public void Refresh(bool children)
        {
            Refresh();
            if (children)
                foreach (var child in GetTabList(true))
                    child.Refresh();
        }

        protected virtual void ModelChanged(object sender, ModelChangeEventArgs e) { Refresh(); }

        protected virtual void ModelDeleting(object sender, EventArgs e)
        {
            Model.Deleting -= ModelDeleting;
            Model.Changed -= ModelChanged;
            ControllerService.RemoveController(this);
        }
    }

    /// <summary>The controller of a button drawn on the diagram (no model of its own): OnClick raises Click.</summary>
    public abstract class ButtonControllerBase : InteractionController, IButtonController
    {
        void IButtonController.PerformButtonClick() { OnClick(EventArgs.Empty); }

        protected ButtonControllerBase(ControllerService controllerService) : base(controllerService, null) { }

        public event EventHandler Click;

        protected virtual void OnClick(EventArgs e) { Click?.Invoke(this, e); }
    }

    /// <summary>A controller of a control drawn on another controller's shape (a button, an editor): its shape is placed in that host shape, moves with it and is painted over it.</summary>
    public class InteractionController : Controller
    {
        public InteractionController(ControllerService controllerService, IModel model) : base(controllerService, model) { }

        public IShape HostShape { get; private set; }

        public void SetHostShape(IShape hostShape)
        {
            HostShape = hostShape;
            hostShape.AddChild(Shape);
        }
    }

    /// <summary>A controller whose shape shows its children in a scrolled area at least AutoScrollMinSize large.</summary>
    public class ScrollContainerController : Controller
    {
        public ScrollContainerController(ControllerService controllerService) : base(controllerService, null) { }

        public ScrollContainerController(ControllerService controllerService, IModel model) : base(controllerService, model) { }

        public SizeD AutoScrollMinSize { get; set; }

        /// <summary>The content's shapes scroll in the container's shape.</summary>
        protected internal override void AddChildShape(Controller childController)
        {
            if (Shape is ShapeBase shape)
                shape.AddChild(childController.Shape);
        }
    }

    public class LinkController : Controller
    {
        public LinkController(ControllerService controllerService, IModel model) : base(controllerService, model) { }

        protected override void RegisterCommandHandlers()
        {
            base.RegisterCommandHandlers();
            CommandHandlers.Add(new LinkMoveCommandHandler(this, ControllerService));
        }

        protected override IShape CreateShape() { return new LinkShape(ControllerService.ViewService, this); }

        /// <summary>Routes the link between its two models' shapes by the active route algorithm.</summary>
        protected override void FillShape(IShape shapeToFill)
        {
            var link = (LinkModel)Model;
            var shape = (LinkShape)shapeToFill;
            if (link.OutModel == null || link.InModel == null)
                return;
            ControllerService.LayoutService.Router.Route(shape, link.OutModel.Bounds, link.InModel.Bounds);
            if (link.IsManuallyRouted && link.BendPoints != null)
                shape.BendPoints = link.BendPoints;
        }
    }

    public class CommentController : Controller
    {
        public CommentController(ControllerService controllerService, IModel model) : base(controllerService, model) { }

        protected override IShape CreateShape() { return new TextShape(ControllerService.ViewService, this); }

        /// <summary>Places the comment at its holder's center moved by the comment's offset.</summary>
        protected override void FillShape(IShape shapeToFill)
        {
            var comment = (CommentModel)Model;
            var text = (TextShape)shapeToFill;
            text.Text = comment.Text;
            text.Font = comment.Font;
            text.BackColor = comment.Color;
            text.ForeColor = comment.TextColor;
            if (comment.HolderModel is LinkableModelBase holder)
            {
                var r = holder.Bounds;
                var anchor = comment.Port != null ? comment.Port.GetWorldLocation(r) : new PointD(r.Left + r.Width / 2, r.Top + r.Height / 2);
                text.Location = new PointD(anchor.XValue + comment.CommentOffset.XValue, anchor.YValue + comment.CommentOffset.YValue);
            }
            var size = ControllerService.ViewService.FontHelper.MeasureString(comment.Text ?? string.Empty, comment.Font, System.Drawing.StringFormat.GenericDefault);
            if (!comment.MaxSize.IsEmpty)
                size = new SizeD(Math.Min(size.WidthValue, comment.MaxSize.WidthValue), Math.Min(size.HeightValue, comment.MaxSize.HeightValue));
            text.Size = size;
        }
    }

    public class RootController : Controller
    {
        public RootController(ControllerService controllerService, IModel model) : base(controllerService, model) { }

        protected override IShape CreateShape() { return new RootShape(ControllerService.ViewService, this); }
        protected override void FillShape(IShape shapeToFill) { }

        protected override void RegisterCommandHandlers()
        {
            base.RegisterCommandHandlers();
            CommandHandlers.Add(new AddChildCommandHandler(this, ControllerService));
        }

        public override RectangleD WorkArea
        {
            get
            {
                var area = RectangleD.Empty;
                foreach (var c in ControllerService.Controllers)
                    if (c != this && c.Shape != null && !(c.Shape is LinkShape))
                        area = RectangleD.Union(area, new RectangleD(c.Shape.GetWorldLocation(), c.Shape.Size));
                return area;
            }
        }

        public override void Refresh()
        {
            foreach (var c in ControllerService.Controllers)
                if (c != this)
                    c.Refresh();
            base.Refresh();
        }
    }

    public class SelectionService
    {
        private readonly List<Controller> selection = new List<Controller>();
        private readonly ControllerService controllerService;
        public event EventHandler FocusChanged;
        public event EventHandler SelectionChanged;

        public Controller PrimarySelection { get; private set; }
        public IList<Controller> Selection => selection.AsReadOnly();
        public int SelectionCount => selection.Count;
        private int updateCount;
        private bool changed;

        /// <summary>The controller that has the focus (the primary selection); setting it adds the controller to the selection.</summary>
        public Controller FocusedController
        {
            get { return PrimarySelection; }
            set { Select(value, true); }
        }

        /// <summary>Tells of the selection's changes once, at the last EndUpdate.</summary>
        public void BeginUpdate() { updateCount++; }

        public void EndUpdate()
        {
            if (updateCount > 0 && --updateCount == 0 && changed)
            {
                changed = false;
                SelectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        internal SelectionService(ControllerService controllerService)
        {
            this.controllerService = controllerService;
        }

        /// <summary>The selected controllers' models; setting it selects the models' controllers instead, the last as the primary one.</summary>
        public IModel[] ModelSelections
        {
            get { return selection.Select(c => c.Model).ToArray(); }
            set
            {
                if (value == null || value.Length == 0)
                    Select(null, false);
                for (int i = 0; value != null && i < value.Length; i++)
                    Select(controllerService.GetControllerForModel(value[i]), i > 0);
            }
        }

        public void Select(Controller controller, bool add)
        {
            if (!add)
                selection.Clear();
            if (controller != null && !selection.Contains(controller))
                selection.Add(controller);
            if (updateCount > 0)
                changed = true;
            else
                SelectionChanged?.Invoke(this, EventArgs.Empty);
            if (PrimarySelection != controller)
            {
                PrimarySelection = controller;
                FocusChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        internal void Forget(Controller controller)
        {
            selection.Remove(controller);
            if (PrimarySelection == controller)
                Select(null, true);
        }
    }

    /// <summary>Makes and keeps the controllers of the diagram's models.</summary>
    public class ControllerService : ServiceProviderBase
    {
        private readonly Dictionary<IModel, Controller> controllers = new Dictionary<IModel, Controller>();
        private readonly List<Controller> ordered = new List<Controller>();
        private int updateCount;
        private IRootModel subscribed;

        public ControllerService(Diagram diagram)
        {
            Diagram = diagram;
            SelectionService = new SelectionService(this);
            InteractionService = new InteractionService(this);
            LayoutService = new LayoutService(this);
            MeasureConverter = new MeasureConverter();
        }

        public Diagram Diagram { get; }
        public DiagramOptions Options => Diagram.Options;
        public ViewService ViewService => Diagram.ViewService;
        public ModelService ModelService => Diagram.ModelService;
        public SelectionService SelectionService { get; }
        public InteractionService InteractionService { get; }
        public LayoutService LayoutService { get; }
        public MeasureConverter MeasureConverter { get; }
        private ImageExportService imageExportService;
        public ImageExportService ImageExportService => imageExportService ?? (imageExportService = new ImageExportService(Diagram));
        public RootController RootController { get; private set; }
        public bool IsUpdating => updateCount > 0;
        public IEnumerable<Controller> Controllers => ordered;

        public void BeginUpdate() { updateCount++; }

        public void EndUpdate()
        {
            if (updateCount > 0 && --updateCount == 0 && RootController != null)
                RootController.Refresh();
        }

        public Controller GetControllerForModel(IModel model)
        {
            Controller controller;
            if (model == null)
                return null;
            if (!controllers.TryGetValue(model, out controller))
                controller = CreateController(model);
            return controller;
        }

        internal void SetRoot(IRootModel root)
        {
            foreach (var c in ordered.ToArray())
                RemoveController(c);
            RootController = root == null ? null : (RootController)GetControllerForModel(root);
            if (root == null)
                return;
            if (subscribed != root)
            {
                subscribed = root;
                root.ChildAdded += (s, e) => { if (Diagram.ModelService.RootModel == root) GetControllerForModel(e.Model); };
                root.Changed += (s, e) => { if (e.Changes.GetChange("ViewPort") != null && !root.ViewPort.IsEmpty) ShowViewPort(root.ViewPort); };
                if (root is RootModel rootModel)
                    rootModel.UpdateEnded += (s, e) => { if (!IsUpdating && RootController != null) RootController.Refresh(); };
            }
            foreach (var child in root.Children)
                GetControllerForModel(child);
        }

        /// <summary>Moves the view the least so that the controller's shape is shown whole (or its top left corner, when it is larger than the view).</summary>
        public void EnsureControllerVisibility(Controller controller, bool center)
        {
            var shape = controller?.Shape;
            var control = ViewService.DrawService.DiagramControl;
            if (shape == null || control.Width <= 0 || control.Height <= 0)
                return;
            var viewPort = InteractionService.ViewPortService;
            double w = control.Width / viewPort.Scale, h = control.Height / viewPort.Scale;
            var r = new RectangleD(shape.GetWorldLocation(), shape.Size);
            double x = viewPort.Location.XValue, y = viewPort.Location.YValue;
            if (center)
            {
                x = r.Left + r.Width / 2 - w / 2;
                y = r.Top + r.Height / 2 - h / 2;
            }
            else
            {
                if (r.Right > x + w) x = r.Right - w;
                if (r.Left < x) x = r.Left;
                if (r.Bottom > y + h) y = r.Bottom - h;
                if (r.Top < y) y = r.Top;
            }
            if (x != viewPort.Location.XValue || y != viewPort.Location.YValue)
                viewPort.SetLocation(new PointD(x, y));
        }

        /// <summary>Shows the part of the world that the bookmark kept, at its scale.</summary>
        private void ShowViewPort(ViewBookmark bookmark)
        {
            InteractionService.ViewPortService.SetScale(bookmark.Scale);
            InteractionService.ViewPortService.SetLocation(bookmark.Location);
        }

        private Controller CreateController(IModel model)
        {
            Type type = Diagram.ControllerFactoryRegistry.FindControllerType(model.GetType());
            if (type == null)
                throw new InvalidOperationException("No controller is registered for the model " + model.GetType() + ".");
            var controller = (Controller)Activator.CreateInstance(type, this, model);
            controllers[model] = controller;
            Controller parent = null;
            if (model.Parent != null && controllers.TryGetValue(model.Parent, out parent) && controller.Parent == null)
            {
                controller.Parent = parent;
                parent.Children.Add(controller);
            }
            _ = controller.Shape; // a controller has its shape from its start, as its layout reads it
            if (parent != null && controller.Parent == parent)
                parent.AddChildShape(controller);
            if (!(model is IRootModel))
            {
                // the models a model holds have their controllers under its controller (a query table's columns)
                model.ChildAdded += (s, e) => { if (Diagram.ControllerFactoryRegistry.FindControllerType(e.Model.GetType()) != null) GetControllerForModel(e.Model); };
                foreach (var child in model.Children.ToArray())
                    if (Diagram.ControllerFactoryRegistry.FindControllerType(child.GetType()) != null)
                        GetControllerForModel(child);
            }
            if (model is LinkModel)
                ordered.Insert(RootController == null ? 0 : 1, controller);
            else
                ordered.Add(controller);
            return controller;
        }

        internal void RemoveController(Controller controller)
        {
            if (controller.Model != null)
                controllers.Remove(controller.Model);
            ordered.Remove(controller);
            SelectionService.Forget(controller);
            ViewService.StaticResponseLayer.Forget(controller);
        }

        internal void OnCommandExecuted(Controller controller, Command command)
        {
            if (command is SelectCommand select)
                SelectionService.Select(controller, select.AddToSelection);
            else if (command is FocusCommand)
                SelectionService.Select(controller, true);
            ViewService.DrawService.Update();
        }

        /// <summary>The topmost controller whose shape holds the world point (links last), or the root's.</summary>
        public Controller HitTest(PointD worldPoint)
        {
            for (int i = ordered.Count - 1; i >= 0; i--)
            {
                var c = ordered[i];
                if (c != RootController && c.Shape != null && c.Shape.HitTest(worldPoint))
                    return c;
            }
            return RootController;
        }
    }
}

namespace Devart.Diagram
{
    /// <summary>The background a free-form root paints under its children, in its color.</summary>
    public class BackLayerShape : RootShape
    {
        public BackLayerShape(ViewService service, Controller controller) : base(service, controller) { }

        public Color Color { get; set; } = Color.Transparent;

        /// <summary>Fills the whole painted area (the canvas's clip) with the layer's color.</summary>
        public override void Paint(GdiCanvas canvas)
        {
            if (Color.A == 0)
                return;
            using (var brush = new SolidBrush(Color))
                canvas.Graphics.FillRectangle(brush, canvas.Graphics.VisibleClipBounds);
        }
    }

    /// <summary>A root whose children stand where their models place them, on a colored back layer, with actions of its own added to the diagram's.</summary>
    public class FreeFormRootController : RootController
    {
        public FreeFormRootController(ControllerService controllerService, IModel model) : base(controllerService, model) { }

        public BackLayerShape BackLayer => (BackLayerShape)Shape;

        /// <summary>The controllers of the root's child models.</summary>
        public override IList<Controller> Children
        {
            get
            {
                var list = new List<Controller>();
                foreach (var c in ControllerService.Controllers)
                    if (c != this && c.Model != null && c.Model.Parent == Model)
                        list.Add(c);
                return list;
            }
        }

        protected override IShape CreateShape() { return new BackLayerShape(ControllerService.ViewService, this); }

        /// <summary>Adds action types to the diagram's actions (each once).</summary>
        protected void RegisterAdditionalActions(Type[] actionTypes)
        {
            var actions = ControllerService.InteractionService.ActionService;
            foreach (var type in actionTypes)
                if (!actions.ActionTypes.Contains(type))
                    actions.ActionTypes.Add(type);
        }
    }
}
