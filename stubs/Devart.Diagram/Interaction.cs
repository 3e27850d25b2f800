// Stand-in for the Devart.Diagram engine's interaction: producers that take the mouse (selection, panning), the view port (place and zoom), keyboard handlers and the actions a diagram offers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Diagram
{
    public class InteractionEventArgs : EventArgs
    {
        public InteractionEventArgs(Controller controller, PointD point) { Controller = controller; Point = point; }
        public Controller Controller { get; }
        public PointD Point { get; }
    }

    /// <summary>A handler of one controller's mouse events.</summary>
    public class InteractionHandler
    {
        public InteractionHandler(Controller controller, ControllerService controllerService)
        {
            Controller = controller;
            ControllerService = controllerService;
        }

        public Controller Controller { get; }
        public ControllerService ControllerService { get; }
        protected virtual void OnMouseEnter(InteractionEventArgs eventArgs) { }
        protected virtual void OnMouseLeave(InteractionEventArgs eventArgs) { }
        public void MouseEnter(InteractionEventArgs e) { OnMouseEnter(e); }
        public void MouseLeave(InteractionEventArgs e) { OnMouseLeave(e); }
    }

    /// <summary>Takes the diagram's mouse events while it is active.</summary>
    public abstract class InteractionProducer
    {
        protected InteractionProducer(ControllerService controllerService) { ControllerService = controllerService; }

        public ControllerService ControllerService { get; }
        public virtual void Init() { }
        protected virtual void OnMouseDown(DiagramMouseEventArgs e) { }
        protected virtual void OnMouseMove(DiagramMouseEventArgs e) { }
        protected virtual void OnMouseUp(DiagramMouseEventArgs e) { }
        internal void MouseDown(DiagramMouseEventArgs e) { OnMouseDown(e); }
        internal void MouseMove(DiagramMouseEventArgs e) { OnMouseMove(e); }
        internal void MouseUp(DiagramMouseEventArgs e) { OnMouseUp(e); }
        protected void Finish() { ControllerService.InteractionService.ProducerService.RemoveActiveProducer(this); }
    }

    /// <summary>Selects the shape under the mouse.</summary>
    public class SelectionProducer : InteractionProducer
    {
        private Controller target;

        public SelectionProducer(ControllerService controllerService) : base(controllerService) { }

        protected override void OnMouseDown(DiagramMouseEventArgs e)
        {
            target = e.Shape?.Controller;
            if (e.Button != MouseButtons.Left)
                Select(false);
        }

        /// <summary>Selects the shape the mouse went down on (and focuses it); on the background, clears the selection.</summary>
        public void Select(bool addToSelection)
        {
            if (target == null || target is RootController)
            {
                ControllerService.SelectionService.Select(null, addToSelection);
                foreach (var layer in ControllerService.ViewService.StaticResponseLayer.Layers)
                    if (!addToSelection)
                        layer.Clear();
                ControllerService.ViewService.DrawService.Update();
                return;
            }
            if (!addToSelection)
                ControllerService.ViewService.StaticResponseLayer.Clear();
            target.Execute(new SelectCommand { AddToSelection = addToSelection, Primary = true });
            target.Execute(new FocusCommand());
        }
    }

    /// <summary>Moves the view port with the mouse from StartPoint until the button goes up.</summary>
    public class PanInteractionHandler : InteractionProducer
    {
        private readonly ViewPortService viewPortService;
        private Point? lastScreen;

        public PanInteractionHandler(ControllerService controllerService, ViewPortService viewPortService) : base(controllerService)
        {
            this.viewPortService = viewPortService;
        }

        public PointD StartPoint { get; set; }

        protected override void OnMouseMove(DiagramMouseEventArgs e)
        {
            if (lastScreen.HasValue)
            {
                double dx = (e.Location.X - lastScreen.Value.X) / viewPortService.Scale, dy = (e.Location.Y - lastScreen.Value.Y) / viewPortService.Scale;
                viewPortService.SetLocation(new PointD(viewPortService.Location.XValue - dx, viewPortService.Location.YValue - dy));
            }
            lastScreen = e.Location;
        }

        protected override void OnMouseUp(DiagramMouseEventArgs e)
        {
            ControllerService.ViewService.DrawService.Cursor = DiagramCursors.Default;
            Finish();
        }
    }

    public class ProducerService
    {
        private readonly List<InteractionProducer> active = new List<InteractionProducer>();
        private InteractionProducer basic;

        public InteractionProducer ActiveProducer => active.Count > 0 ? active[active.Count - 1] : basic;

        public void SetActiveProducer(InteractionProducer producer)
        {
            basic = producer;
            producer?.Init();
        }

        public void AddActiveProducer(InteractionProducer producer)
        {
            active.Add(producer);
            producer.Init();
        }

        public void RemoveActiveProducer(InteractionProducer producer) { active.Remove(producer); }

        internal void MouseDown(DiagramMouseEventArgs e) { if (!e.Handled) ActiveProducer?.MouseDown(e); }
        internal void MouseMove(DiagramMouseEventArgs e) { ActiveProducer?.MouseMove(e); }
        internal void MouseUp(DiagramMouseEventArgs e) { ActiveProducer?.MouseUp(e); }
    }

    /// <summary>A view's top left point and scale, kept to show the same part again (Empty: none kept).</summary>
    public struct ViewBookmark
    {
        public static readonly ViewBookmark Empty = new ViewBookmark();

        public ViewBookmark(PointD location, double scale)
        {
            Location = location;
            Scale = scale;
        }

        public PointD Location { get; }
        public double Scale { get; }
        public bool IsEmpty => Location.IsEmpty;
    }

    /// <summary>The part of the world the control shows: its top left point and its scale.</summary>
    public class ViewPortService
    {
        private readonly ControllerService controllerService;

        public ViewPortService(ControllerService controllerService) { this.controllerService = controllerService; }

        public PointD Location { get; private set; } = new PointD(0, 0);
        public double Scale { get; private set; } = 1;
        public event EventHandler Changed;

        public void SetLocation(PointD location)
        {
            if (controllerService.RootController != null)
                controllerService.RootController.Execute(new SetViewPortCommand { Location = location });
            Location = location;
            Changed?.Invoke(this, EventArgs.Empty);
            controllerService.ViewService.DrawService.Update();
        }

        public void SetScale(double scale)
        {
            Scale = Math.Max(0.1, Math.Min(10, scale));
            controllerService.MeasureConverter.Scale = Scale;
            Changed?.Invoke(this, EventArgs.Empty);
            controllerService.ViewService.DrawService.Update();
        }

        /// <summary>Applies the zoom: fit scales the work area to the view, else the current scale is set again.</summary>
        public void PerformZoom(bool fit)
        {
            if (fit)
                ZoomToFit();
            else
                SetScale(Scale);
        }

        public void ZoomIn() { SetScale(Scale * 1.25); }
        public void ZoomOut() { SetScale(Scale / 1.25); }

        /// <summary>Scales the work area to the control's size and shows it from its top left corner.</summary>
        public void ZoomToFit()
        {
            var area = controllerService.RootController?.WorkArea ?? RectangleD.Empty;
            var control = controllerService.ViewService.DrawService.DiagramControl;
            if (area.IsEmpty || control.Width <= 0 || control.Height <= 0)
                return;
            SetScale(Math.Min(control.Width / (area.Width + 20), control.Height / (area.Height + 20)));
            SetLocation(new PointD(area.Left - 10, area.Top - 10));
        }
    }

    public abstract class KeyboardHandler
    {
        protected KeyboardHandler(ControllerService controllerService) { ControllerService = controllerService; }
        public ControllerService ControllerService { get; }
        public virtual void OnKeyDown(KeyEventArgs e) { }
    }

    /// <summary>Arrows and page keys move the view port; plus and minus zoom.</summary>
    public class DefaultKeyboardHandler : KeyboardHandler
    {
        public DefaultKeyboardHandler(ControllerService controllerService) : base(controllerService) { }

        public override void OnKeyDown(KeyEventArgs e)
        {
            var viewPort = ControllerService.InteractionService.ViewPortService;
            double step = 20 / viewPort.Scale, page = ControllerService.ViewService.DrawService.DiagramControl.Height / viewPort.Scale;
            double dx = 0, dy = 0;
            switch (e.KeyCode)
            {
                case Keys.Left: dx = -step; break;
                case Keys.Right: dx = step; break;
                case Keys.Up: dy = -step; break;
                case Keys.Down: dy = step; break;
                case Keys.Prior: dy = -page; break;
                case Keys.Next: dy = page; break;
                case Keys.Add: viewPort.ZoomIn(); e.Handled = true; return;
                case Keys.Subtract: viewPort.ZoomOut(); e.Handled = true; return;
                default: return;
            }
            viewPort.SetLocation(new PointD(viewPort.Location.XValue + dx, viewPort.Location.YValue + dy));
            e.Handled = true;
        }
    }

    public class InteractionService
    {
        private readonly List<KeyboardHandler> keyboardHandlers = new List<KeyboardHandler>();

        private readonly ControllerService controllerService;

        public InteractionService(ControllerService controllerService)
        {
            this.controllerService = controllerService;
            ProducerService = new ProducerService();
            ViewPortService = new ViewPortService(controllerService);
            ActionService = new ActionService(controllerService);
        }

        public ProducerService ProducerService { get; }
        public ViewPortService ViewPortService { get; }
        public ActionService ActionService { get; }
        public EditorsService EditorsService { get; } = new EditorsService();
        /// <summary>Asks for the diagram's context menu at a point of the control (the right button released).</summary>
        public event DiagramPopupMenuEventHandler Popup;

        internal void RaisePopup(System.Drawing.Point position) { Popup?.Invoke(this, new DiagramPopupMenuEventArgs(position)); }

        public void RegisterKeyboardHandler(KeyboardHandler handler) { keyboardHandlers.Insert(0, handler); }
        public void UnregisterKeyboardHandler(KeyboardHandler handler) { keyboardHandlers.Remove(handler); }

        /// <summary>A key goes to the focused controller's handlers, then to the keyboard handler that it or a controller holding it names, then to the registered ones.</summary>
        internal void KeyDown(KeyEventArgs e)
        {
            Controller focused = controllerService.SelectionService.FocusedController;
            if (focused != null)
            {
                if (focused.IsCommandTypeSupported(typeof(KeyDownCommand)))
                    focused.Execute(new KeyDownCommand(e));
                if (!e.Handled)
                    ControllerHelper.FindKeyboardHandler(focused, controllerService)?.OnKeyDown(e);
                if (e.Handled)
                    return;
            }
            foreach (var handler in keyboardHandlers.ToArray())
            {
                handler.OnKeyDown(e);
                if (e.Handled)
                    return;
            }
        }
    }

    /// <summary>A named action on the diagram (for example a menu command).</summary>
    public abstract class Action
    {
        /// <summary>The diagram's controllers, as the actions of the diagram read them.</summary>
        protected readonly ControllerService controllerService;

        protected Action(ControllerService controllerService) { this.controllerService = controllerService; }

        public ControllerService ControllerService => controllerService;
        public abstract string Name { get; }
        public virtual bool Enabled => true;
        public virtual bool Visible => true;
        protected abstract bool InternalExecute();

        public bool Execute() { return Enabled && InternalExecute(); }

        /// <summary>Runs the action on one controller (by default: as on the selection).</summary>
        public virtual bool Execute(Controller controller) { return Execute(); }
    }

    /// <summary>An action that gives one command (GetAggregateCommand) to each selected controller that takes it.</summary>
    public abstract class AggregateAction : Action
    {
        protected AggregateAction(ControllerService controllerService) : base(controllerService) { }

        protected abstract Command GetAggregateCommand();

        public override bool Enabled
        {
            get
            {
                Type commandType = GetAggregateCommand().GetType();
                return controllerService.SelectionService.Selection.Any(c => c.IsCommandTypeSupported(commandType));
            }
        }

        protected override bool InternalExecute()
        {
            Command command = GetAggregateCommand();
            bool done = false;
            foreach (Controller controller in controllerService.SelectionService.Selection.ToList())
                done |= controller.Execute(command);
            return done;
        }

        /// <summary>Gives the command to that controller (a column's check box: to its row, selected or not).</summary>
        public override bool Execute(Controller controller) { return controller.Execute(GetAggregateCommand()); }
    }

    public class ActionCollection : List<Type> { }

    public class ActionService
    {
        private readonly ControllerService controllerService;
        private readonly Dictionary<Type, Action> actions = new Dictionary<Type, Action>();
        private ActionCollection actionTypes = new ActionCollection();

        public ActionService(ControllerService controllerService) { this.controllerService = controllerService; }

        public ActionCollection ActionTypes
        {
            get { return actionTypes; }
            set { actionTypes = value ?? new ActionCollection(); actions.Clear(); }
        }

        public T GetAction<T>() where T : Action { return (T)GetAction(typeof(T)); }

        /// <summary>Runs the action of the type, when ActionTypes holds it; false otherwise.</summary>
        public bool ExecuteAction<T>() where T : Action { return GetAction<T>()?.Execute() ?? false; }

        public bool ExecuteAction<T>(Controller controller) where T : Action { return GetAction<T>()?.Execute(controller) ?? false; }

        /// <summary>The action of a type that ActionTypes holds, made once; null for other types.</summary>
        public Action GetAction(Type type)
        {
            Action action;
            if (!actions.TryGetValue(type, out action))
            {
                if (!actionTypes.Contains(type))
                    return null;
                action = (Action)Activator.CreateInstance(type, controllerService);
                actions[type] = action;
            }
            return action;
        }
    }
    /// <summary>Takes the mouse while a link is drawn or its end is moved: finds the model under the mouse that the link would end at.</summary>
    public class LinkInteractionHandler : InteractionHandler
    {
        public LinkInteractionHandler(Controller controller, ControllerService controllerService, LinkCommand linkCommand, bool allowSelfLink, bool linkToModels)
            : base(controller, controllerService)
        {
            LinkCommand = linkCommand;
            AllowSelfLink = allowSelfLink;
            LinkToModels = linkToModels;
        }

        public LinkCommand LinkCommand { get; }
        /// <summary>Whether a link may end at the model it starts from.</summary>
        public bool AllowSelfLink { get; }
        /// <summary>Whether the link ends at a model (its first port) rather than at a free point.</summary>
        public bool LinkToModels { get; }

        /// <summary>
        /// The linkable model under the mouse and its port; true when the link may end there
        /// (false for no model, or for the link's own start when self links are not allowed).
        /// </summary>
        protected virtual bool ProcessMouseEventArgs(DiagramMouseEventArgs e, out ILinkableModel targetModel, out Port targetPort)
        {
            targetModel = ControllerService.HitTest(e.Point)?.Model as ILinkableModel;
            targetPort = targetModel != null && targetModel.Ports.Count > 0 ? targetModel.Ports[0] : null;
            if (targetModel == null || !LinkToModels)
                return false;
            return AllowSelfLink || targetModel != LinkCommand?.OutModel;
        }

        /// <summary>
        /// Ends the link at the mouse: the model under it, as the link's in end, takes the command (its link target
        /// handlers may refuse it), then a controller of the command's link model, made by the diagram's factory, carries the command
        /// out (a query's join link changes the statement, which adds the link); true when it did.
        /// </summary>
        public bool Complete(DiagramMouseEventArgs e)
        {
            if (!ProcessMouseEventArgs(e, out ILinkableModel target, out Port port) || LinkCommand?.LinkModel == null)
                return false;
            Controller targetController = ControllerService.GetControllerForModel(target);
            LinkCommand.InModel = target;
            LinkCommand.InPort = port;
            if (!targetController.IsCommandSupported(LinkCommand) || !targetController.Execute(LinkCommand))
                return false;
            Type type = ControllerService.Diagram.ControllerFactoryRegistry.FindControllerType(LinkCommand.LinkModel.GetType());
            return type != null && ((Controller)Activator.CreateInstance(type, ControllerService, LinkCommand.LinkModel)).Execute(LinkCommand);
        }
    }
}
