// Stand-in for the Devart.Diagram engine's command handlers that the query diagram's controllers register (selection with resize bounds, resizing, a table's folding, its fields' keys, copy, drop, removing a child, scrolling a container, moving a link's ends), the list keyboard handler, the link drawing handler, and the helpers that 004 calls.
using System;
using System.Linq;
using System.Windows.Forms;

namespace Devart.Diagram
{
    /// <summary>Selects the controller; BoundResize: its selection frame marks the bounds that a resize drags.</summary>
    public class SelectCommandHandler : SelectCommandHandlerBase
    {
        public SelectCommandHandler(Controller controller, ControllerService controllerService) : base(controller, controllerService) { }

        public bool BoundResize { get; set; }

        public override void DisplayResponse(Command command)
        {
            base.DisplayResponse(command);
            if (ResponseShape is FrameResponse frame)
                frame.ShowGrips = BoundResize;
        }
    }

    /// <summary>Gives the controller's model the command's size, within its MinSize and MaxSize.</summary>
    public class ResizeCommandHandler : ControllerCommandHandler
    {
        public ResizeCommandHandler(Controller controller, ControllerService controllerService) : base(controller, controllerService) { }
        public override Type CommandType => typeof(ResizeCommand);

        public override bool Execute(Command command)
        {
            var model = Controller.Model as ModelBase;
            if (model == null)
                return false;
            SizeD size = ((ResizeCommand)command).Size;
            double w = Math.Max(size.WidthValue, model.MinSize.WidthValue), h = Math.Max(size.HeightValue, model.MinSize.HeightValue);
            if (!model.MaxSize.IsEmpty)
            {
                w = Math.Min(w, model.MaxSize.WidthValue);
                h = Math.Min(h, model.MaxSize.HeightValue);
            }
            model.Size = new SizeD(w, h);
            return true;
        }
    }

    /// <summary>Folds or unfolds a table (a collapsable model) on a collapse command.</summary>
    public class TableCommandHandler : ControllerCommandHandler
    {
        public TableCommandHandler(Controller controller, ControllerService controllerService) : base(controller, controllerService) { }
        public override Type CommandType => typeof(CollapseCommand);

        public override bool Execute(Command command)
        {
            var model = Controller.Model as ICollapsableModel;
            bool collapsed = ((CollapseCommand)command).Collapsed;
            if (model == null || model.IsCollapsed == collapsed)
                return false;
            model.IsCollapsed = collapsed;
            return true;
        }
    }

    /// <summary>Down and Up on a table move the focus to its first or last field (the focusable controllers of its tab list).</summary>
    public class TableFieldsCommandHandler : ControllerCommandHandler
    {
        public TableFieldsCommandHandler(Controller controller, ControllerService controllerService) : base(controller, controllerService) { }
        public override Type CommandType => typeof(KeyDownCommand);

        public override bool Execute(Command command)
        {
            KeyEventArgs e = ((KeyDownCommand)command).EventArgs;
            if (e.Handled || (e.KeyCode != Keys.Down && e.KeyCode != Keys.Up) || !Controller.IsFocused)
                return false;
            Controller[] fields = Controller.GetTabList(true).Where(c => c.CanFocus()).ToArray();
            if (fields.Length == 0)
                return false;
            ControllerService.SelectionService.FocusedController = e.KeyCode == Keys.Down ? fields[0] : fields[fields.Length - 1];
            e.Handled = true;
            return true;
        }
    }

    /// <summary>Takes part in a copy: the object (a table) is copied as it stands.</summary>
    public class CopyObjectCommandHandler : CopyCommandHandler
    {
        public CopyObjectCommandHandler(Controller controller, ControllerService controllerService) : base(controller, controllerService) { }
    }

    /// <summary>Adds the diagram models dropped on the controller under its model, at the drop point.</summary>
    public class DragDropCommandHandler : ControllerCommandHandler
    {
        public DragDropCommandHandler(Controller controller, ControllerService controllerService) : base(controller, controllerService) { }
        public override Type CommandType => typeof(DragDropCommand);

        public override bool Execute(Command command)
        {
            var drop = (DragDropCommand)command;
            var models = drop.DragEventArgs?.Data?.GetData(typeof(IModel[])) as IModel[];
            if (models == null || models.Length == 0)
                return false;
            bool done = true;
            foreach (IModel model in models)
            {
                model.Location = drop.Location;
                done &= Controller.Execute(new AddChildCommand(model, true));
            }
            return done;
        }
    }

    /// <summary>Takes a child model out of the controller's model.</summary>
    public class RemoveChildCommand : Command
    {
        public RemoveChildCommand(IModel child) { Child = child; }
        public IModel Child { get; }
    }

    /// <summary>Takes the child out of the controller's model; a controller that sizes to its children is sized again.</summary>
    public class RemoveChildCommandHandler : ControllerCommandHandler
    {
        public RemoveChildCommandHandler(Controller controller, ControllerService controllerService) : base(controller, controllerService) { }
        public override Type CommandType => typeof(RemoveChildCommand);

        public override bool Execute(Command command)
        {
            IModel child = ((RemoveChildCommand)command).Child;
            var holder = Controller.Model as TreeItem<IModel, IModel>;
            if (holder == null || child == null || child.Parent != Controller.Model)
                return false;
            (child as ModelBase)?.RaiseDeleting();
            holder.RemoveChild(child);
            (Controller as IAutoSizeController)?.UpdateSize(Controller);
            return true;
        }
    }

    /// <summary>Scrolls a container's content by Delta pixels (the mouse wheel over it).</summary>
    public class ScrollContentCommand : Command
    {
        public ScrollContentCommand(float delta) { Delta = delta; }
        public float Delta { get; }
    }

    /// <summary>Moves the scroll container's content down or up, within the content's length.</summary>
    public class ScrollContentCommandHandler : ControllerCommandHandler
    {
        public ScrollContentCommandHandler(Controller controller, ControllerService controllerService) : base(controller, controllerService) { }
        public override Type CommandType => typeof(ScrollContentCommand);

        public override bool Execute(Command command)
        {
            var shape = Controller.Shape as ScrollContainerShape;
            if (shape == null || !shape.IsScrollbarVisible(true))
                return false;
            float max = shape.ContentSize.Height - (float)shape.Size.HeightValue;
            float y = Math.Max(0, Math.Min(max, shape.ScrollPosition.Y - ((ScrollContentCommand)command).Delta));
            shape.ScrollPosition = new System.Drawing.PointF(shape.ScrollPosition.X, y);
            ControllerService.ViewService.DrawService.Update();
            return true;
        }
    }

    /// <summary>Moves both ends of a link (a MoveModel link command) and routes it again.</summary>
    public class LinkMoveCommandHandler : ControllerCommandHandler
    {
        public LinkMoveCommandHandler(Controller controller, ControllerService controllerService) : base(controller, controllerService) { }
        public override Type CommandType => typeof(LinkCommand);

        public override bool Execute(Command command)
        {
            var move = (LinkCommand)command;
            var link = Controller.Model as LinkModel;
            if (move.Type != LinkCommandType.MoveModel || link == null)
                return false;
            link.OutModel = (LinkableModelBase)move.OutModel;
            link.InModel = (LinkableModelBase)move.InModel;
            link.OutPort = move.OutPort;
            link.InPort = move.InPort;
            Controller.Refresh();
            return true;
        }
    }

    /// <summary>Takes the mouse while a new link is drawn from the controller to another model.</summary>
    public class LinkCreateInteractionHandler : LinkInteractionHandler
    {
        public LinkCreateInteractionHandler(Controller controller, ControllerService controllerService, LinkCommand linkCommand)
            : base(controller, controllerService, linkCommand, false, true) { }
    }

    /// <summary>Keys of a list (a table's fields): Up and Down move the focus to the previous or next item, Home and End to the first or last.</summary>
    public class VSListKeyboardHandler : KeyboardHandler
    {
        public VSListKeyboardHandler(ControllerService controllerService) : base(controllerService) { }

        public override void OnKeyDown(KeyEventArgs e)
        {
            Controller focused = ControllerService.SelectionService.FocusedController;
            var list = (focused?.Parent as Controller)?.GetTabList(false).Where(c => c.CanFocus()).ToList();
            if (list == null || list.Count == 0)
                return;
            int index = list.IndexOf(focused), next;
            switch (e.KeyCode)
            {
                case Keys.Up: next = index - 1; break;
                case Keys.Down: next = index + 1; break;
                case Keys.Home: next = 0; break;
                case Keys.End: next = list.Count - 1; break;
                default: return;
            }
            if (next < 0 || next >= list.Count)
                return;
            ControllerService.SelectionService.FocusedController = list[next];
            e.Handled = true;
        }
    }

    /// <summary>The keyboard handler that takes a controller's keys: the one that it or the nearest controller holding it names (IKeyboardHandlerController), else the view's default.</summary>
    public static class ControllerHelper
    {
        public static KeyboardHandler GetKeyboardHandler(Controller controller, ControllerService controllerService)
        {
            return FindKeyboardHandler(controller, controllerService) ?? new DefaultKeyboardHandler(controllerService);
        }

        internal static KeyboardHandler FindKeyboardHandler(Controller controller, ControllerService controllerService)
        {
            for (var c = controller; c != null; c = c.Parent)
            {
                Type type = (c as IKeyboardHandlerController)?.GetKeyboardHandlerType();
                if (type != null)
                    return (KeyboardHandler)Activator.CreateInstance(type, controllerService);
            }
            return null;
        }
    }

    /// <summary>Selects the models that a paste or drop inserted, the first as the primary selection.</summary>
    public static class SelectHelper
    {
        public static void SelectInsertedModels(ControllerService controllerService, IModel[] models)
        {
            controllerService.SelectionService.BeginUpdate();
            controllerService.SelectionService.ModelSelections = models;
            controllerService.SelectionService.EndUpdate();
        }
    }

    public delegate bool BoolMethodInvoker();

    /// <summary>Runs a method as one named step: the view is painted once, after it.</summary>
    public static class OperationHelper
    {
        public static bool ExecuteInTransaction(ControllerService controllerService, string name, BoolMethodInvoker method)
        {
            DrawService draw = controllerService.ViewService.DrawService;
            draw.BeginUpdate();
            try
            {
                return method();
            }
            finally
            {
                draw.EndUpdate();
            }
        }
    }

    /// <summary>The names of the engine's steps (operations), as the undo list shows them.</summary>
    public static class Localization
    {
        public static string OpLayout => "Layout";
        public static string ExDiagramWatermarkShowOnEmptyDiagram => "The watermark can be shown on an empty diagram only when it is made for a diagram.";
    }

    /// <summary>The grid that moved and pasted models snap to.</summary>
    public static class SnapService
    {
        /// <summary>The root model's grid step (empty: no grid).</summary>
        public static Dimension GetGridSize(Controller controller)
        {
            return controller.ControllerService.ModelService.RootModel is RootModel root ? root.GridSize : Dimension.Empty;
        }
    }
}
