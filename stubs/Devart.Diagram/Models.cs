// Stand-in for the Devart.Diagram engine's models: a root model holding child models, linkable models with their links, links and comments; each change is told to the controllers through events.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Devart.Diagram
{
    public interface ITreeItem<T>
    {
        IList<T> Children { get; }
        void AddChild(T child);
    }

    /// <summary>An item of a tree (a model, a controller, a shape): its parent and the children it holds.</summary>
    public abstract class TreeItem<TItem, TParent> : ITreeItem<TItem>
    {
        private List<TItem> children;

        public virtual TParent Parent { get; set; }
        public virtual IList<TItem> Children => children ?? (children = new List<TItem>());
        public virtual void AddChild(TItem child) { Children.Add(child); }
        public virtual void RemoveChild(TItem child) { Children.Remove(child); }
    }

    /// <summary>A model's place in the tree of models.</summary>
    public abstract class TreeItem : TreeItem<IModel, IModel> { }

    /// <summary>A model of the diagram: its place and size, the models it holds, and its changes told as one between BeginUpdate and EndUpdate.</summary>
    public interface IModel : ITreeItem<IModel>
    {
        IModel Parent { get; set; }
        PointD Location { get; set; }
        SizeD Size { get; set; }
        SizeD MinSize { get; set; }
        SizeD MaxSize { get; set; }
        int Index { get; set; }
        event EventHandler Deleting;
        event ModelChangeEventHandler Changed;
        event ModelChildChangedEventHandler ChildAdded;
        event ModelChildChangedEventHandler ChildRemoved;
        void RaiseDeleting();
        void BeginUpdate(ModelChange change);
        void EndUpdate();
    }

    /// <summary>One property of a model that has changed, by name.</summary>
    public class ModelChange
    {
        public ModelChange(string propertyName) { PropertyName = propertyName; }
        public ModelChange(string propertyName, object oldValue, object newValue) : this(propertyName)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        /// <summary>A change of how the model is shown (Design) rather than of what it holds.</summary>
        public ModelChange(string propertyName, object oldValue, object newValue, ModelChangeMode mode) : this(propertyName, oldValue, newValue) { Mode = mode; }

        public ModelChangeMode Mode { get; }
        public string PropertyName { get; }
        public object OldValue { get; }
        public object NewValue { get; }
    }

    public enum ModelChangeMode { Model, Design }

    /// <summary>The properties that one change of a model touched.</summary>
    public class ModelChangeCollection : List<ModelChange>
    {
        public ModelChange GetChange(string propertyName) { return Find(c => c.PropertyName == propertyName); }
    }

    public class ModelChangeEventArgs : EventArgs
    {
        public ModelChangeEventArgs(ModelChangeCollection changes) { Changes = changes; }
        public ModelChangeCollection Changes { get; }
    }

    public delegate void ModelChangeEventHandler(object sender, ModelChangeEventArgs e);

    public abstract class ModelBase : TreeItem, IModel
    {
        private PointD location = new PointD(0, 0);
        private SizeD size = new SizeD(48, 48);
        private ModelChangeCollection pendingChanges;
        private int updateCount;

        public PointD Location { get { return location; } set { location = value; OnChanged(); } }
        public virtual SizeD Size { get { return size; } set { size = value; OnChanged(); } }
        public SizeD MinSize { get; set; }
        /// <summary>The largest size the model is shown in (empty: no limit).</summary>
        public SizeD MaxSize { get; set; }
        /// <summary>The model's place among its parent's children.</summary>
        public int Index { get; set; }
        private ModelService modelService;
        /// <summary>The model service of the diagram the model is shown on (its root's).</summary>
        public ModelService ModelService { get { return modelService ?? (Parent as ModelBase)?.ModelService; } internal set { modelService = value; } }
        public event EventHandler Deleting;
        public event ModelChangeEventHandler Changed;
        /// <summary>A model added is held by this one (its Parent).</summary>
        public override void AddChild(IModel child) { child.Parent = this; base.AddChild(child); }
        public event ModelChildChangedEventHandler ChildAdded;
        public event ModelChildChangedEventHandler ChildRemoved;
        protected void RaiseChildAdded(IModel child) { ChildAdded?.Invoke(this, new ModelChildChangedEventArgs(child)); }
        protected void RaiseChildRemoved(IModel child) { ChildRemoved?.Invoke(this, new ModelChildChangedEventArgs(child)); }

        /// <summary>Starts a change of the model (the property's old and new value): the changes made until the last EndUpdate are told as one.</summary>
        public virtual void BeginUpdate(ModelChange change)
        {
            if (updateCount++ == 0)
                pendingChanges = new ModelChangeCollection();
            if (change != null)
                pendingChanges.Add(change);
        }

        public virtual void EndUpdate()
        {
            if (updateCount > 0 && --updateCount == 0)
                RaiseChanged(pendingChanges);
        }

        /// <summary>A copy of the model's values for a paste: it shares what the model holds, and no one listens to it yet.</summary>
        internal ModelBase CopyForPaste()
        {
            var copy = (ModelBase)MemberwiseClone();
            copy.Deleting = null;
            copy.Changed = null;
            copy.ChildAdded = null;
            copy.ChildRemoved = null;
            copy.updateCount = 0;
            return copy;
        }

        public void RaiseDeleting() { Deleting?.Invoke(this, EventArgs.Empty); }
        protected void RaiseChanged(ModelChangeCollection changes) { Changed?.Invoke(this, new ModelChangeEventArgs(changes)); }
        protected virtual void OnChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            var root = Parent as RootModel;
            if (root != null && root.IsUpdating)
                return;
            var changes = new ModelChangeCollection();
            if (propertyName != null)
                changes.Add(new ModelChange(propertyName));
            Changed?.Invoke(this, new ModelChangeEventArgs(changes));
        }
    }

    /// <summary>A model that links can start or end at, through its ports.</summary>
    public interface ILinkableModel : IModel
    {
        IList<Port> Ports { get; }
    }

    public enum PortAlignStyle { PortLeft, PortRight, PortMaximized, Hide, Left = PortLeft, Right = PortRight }

    /// <summary>Whether links end at a port, start there, or both.</summary>
    public enum PortType { InOut, In, Out, Terminal }

    /// <summary>A point of a model (relative to its top left corner) that a link or a comment is attached at.</summary>
    public class Port
    {
        public Port() { }

        public Port(PortType type, PointD location, System.Windows.Forms.AnchorStyles anchor, PortAlignStyle align)
        {
            Type = type;
            Location = location;
            Anchor = anchor;
            Align = align;
        }

        public PortType Type { get; set; }
        public System.Windows.Forms.AnchorStyles Anchor { get; set; }
        public PortAlignStyle Align { get; set; }
        public PointD Location { get; set; }

        /// <summary>The port's point on the diagram for a holder at the given bounds; a maximized port is the holder's center.</summary>
        public PointD GetWorldLocation(RectangleD holderBounds)
        {
            if (Align == PortAlignStyle.PortMaximized || Location.IsEmpty)
                return new PointD(holderBounds.Left + holderBounds.Width / 2, holderBounds.Top + holderBounds.Height / 2);
            return new PointD(holderBounds.Left + Location.XValue, holderBounds.Top + Location.YValue);
        }
    }

    /// <summary>A model placed on the diagram at a location with a size, and the links that end (InLinks) or start (OutLinks) at it.</summary>
    public abstract class LinkableModelBase : ModelBase, ILinkableModel
    {
        internal readonly List<LinkModel> inLinks = new List<LinkModel>();
        internal readonly List<LinkModel> outLinks = new List<LinkModel>();

        public IList<Port> Ports { get; } = new List<Port>();
        public RectangleD Bounds => new RectangleD(Location, Size);
        public LinkModel[] InLinks => inLinks.ToArray();
        public LinkModel[] OutLinks => outLinks.ToArray();
    }

    /// <summary>A placed model that holds models of its own (the rows of a box): a child added is told as a change of its Children.</summary>
    public class Model : LinkableModelBase
    {
        public override void AddChild(IModel child)
        {
            if (child == null)
                throw new ArgumentNullException(nameof(child));
            BeginUpdate(new ModelChange("Children"));
            child.Parent = this;
            Children.Add(child);
            EndUpdate();
            RaiseChildAdded(child);
        }

        public override void RemoveChild(IModel child)
        {
            if (!Children.Contains(child))
                return;
            BeginUpdate(new ModelChange("Children"));
            child.RaiseDeleting();
            Children.Remove(child);
            child.Parent = null;
            EndUpdate();
            RaiseChildRemoved(child);
        }
    }

    /// <summary>A link from OutModel to InModel.</summary>
    public class LinkModel : ModelBase, ILinkModel
    {
        private LinkableModelBase outModel, inModel;

        public LinkModel(LinkableModelBase outModel, LinkableModelBase inModel)
        {
            OutModel = outModel;
            InModel = inModel;
        }

        /// <summary>A link between two models' ports; a null port is the model's center.</summary>
        public LinkModel(ILinkableModel outModel, Port outPort, ILinkableModel inModel, Port inPort)
            : this((LinkableModelBase)outModel, (LinkableModelBase)inModel)
        {
            OutPort = outPort;
            InPort = inPort;
        }

        public Port OutPort { get; set; }
        public Port InPort { get; set; }
        public bool IsManuallyRouted { get; set; }
        public PointD[] BendPoints { get; set; }

        /// <summary>Whether the link may stand without its ends' models (a link that may not goes with them).</summary>
        public virtual bool AllowIndepenedent => true;

        public LinkableModelBase OutModel
        {
            get { return outModel; }
            set { outModel?.outLinks.Remove(this); outModel = value; outModel?.outLinks.Add(this); OnChanged(); }
        }

        public LinkableModelBase InModel
        {
            get { return inModel; }
            set { inModel?.inLinks.Remove(this); inModel = value; inModel?.inLinks.Add(this); OnChanged(); }
        }

        internal void Detach() { OutModel = null; InModel = null; }
    }

    /// <summary>Where a comment or a shape stands in its holder (the engine's versions name the kinds differently; each name stands here).</summary>
    public enum ShapeAlignStyle
    {
        TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight, ClientCenter, GridBag,
        Top, TOP = Top, Bottom, BOT = Bottom, Left, Right, Fill, CLIENT = Fill, Stretch = Fill, Expanded = Fill, Auto,
        VerticalAlignToParent, HorizontalAlignToParent, AlignFields
    }

    /// <summary>A text shown beside its holder model, placed by an offset from the holder's center.</summary>
    /// <summary>A model that holds other models as its children (a group on the diagram).</summary>
    public class ContainerModel : Model { }

    public class CommentModel : ModelBase
    {
        private string text;
        private PointD offset = new PointD(0, 0);

        public CommentModel() { }
        public CommentModel(IModel holderModel) { HolderModel = holderModel; }
        public CommentModel(IModel holderModel, ShapeAlignStyle align) : this(holderModel) { Align = align; }

        public IModel HolderModel { get; set; }
        /// <summary>The holder's port the comment is attached at (none: the holder's center).</summary>
        public Port Port { get; set; }
        public ShapeAlignStyle Align { get; set; }
        public string Text { get { return text; } set { text = value; OnChanged(); } }
        public Font Font { get; set; } = SystemFonts.DefaultFont;
        public Color Color { get; set; } = Color.Transparent;
        public Color TextColor { get; set; } = Color.Black;
        public PointD CommentOffset { get { return offset; } set { if (offset.Equals(value)) return; offset = value; OnChanged(); } }
    }

    public interface IRootModel : IModel
    {
        bool GridEnabled { get; set; }
        Dimension GridSize { get; set; }
        System.Drawing.Color BackgroundColor { get; set; }
        bool BackgroundEnabled { get; set; }
        /// <summary>The place and zoom of the view to show the diagram in (null: as it stands).</summary>
        ViewBookmark ViewPort { get; set; }
        void RemoveChild(IModel model, bool removeLinks);
        void BeginUpdate();
    }

    public class ModelEventArgs : EventArgs
    {
        public ModelEventArgs(IModel model) { Model = model; }
        public IModel Model { get; }
    }

    /// <summary>Tells of a child model added to or removed from a root.</summary>
    public class ModelChildChangedEventArgs : ModelEventArgs
    {
        public ModelChildChangedEventArgs(IModel model) : base(model) { }
    }

    public delegate void ModelChildChangedEventHandler(object sender, ModelChildChangedEventArgs e);

    public class RootModel : ModelBase, IRootModel
    {
        private readonly IList<IModel> children;
        private int updateCount;

        public RootModel() { children = base.Children; }

        public bool GridEnabled { get; set; } = true;
        public Dimension GridSize { get; set; } = new Dimension(10);
        public System.Drawing.Color BackgroundColor { get; set; } = System.Drawing.Color.White;
        public bool BackgroundEnabled { get; set; }
        private ViewBookmark viewPort;
        public ViewBookmark ViewPort { get { return viewPort; } set { viewPort = value; OnChanged(); } }
        public bool IsUpdating => updateCount > 0;
        public event EventHandler UpdateEnded;

        public override void AddChild(IModel model)
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model));
            model.Parent = this;
            children.Add(model);
            RaiseChildAdded(model);
        }

        /// <summary>Removes a model; with removeLinks, also the links that start or end at it.</summary>
        public void RemoveChild(IModel model, bool removeLinks)
        {
            if (removeLinks && model is LinkableModelBase linkable)
                foreach (var link in linkable.InLinks.Concat(linkable.OutLinks))
                    if (children.Contains(link))
                        RemoveChild(link, false);
            if (!children.Remove(model))
                return;
            model.RaiseDeleting();
            (model as LinkModel)?.Detach();
            model.Parent = null;
            RaiseChildRemoved(model);
        }

        public override void RemoveChild(IModel model) { RemoveChild(model, true); }

        public void BeginUpdate() { updateCount++; }
        public override void BeginUpdate(ModelChange change) { BeginUpdate(); }

        public override void EndUpdate()
        {
            if (updateCount > 0 && --updateCount == 0)
                UpdateEnded?.Invoke(this, EventArgs.Empty);
        }
    }

    internal static class ArrayConcat
    {
        public static IEnumerable<T> Concat<T>(this T[] a, T[] b) { foreach (var x in a) yield return x; foreach (var x in b) yield return x; }
    }

    /// <summary>Holds the diagram's root model and the services that its models and controllers ask for.</summary>
    public class ModelService : ServiceProviderBase
    {
        private IRootModel rootModel, unboundModel;
        public event EventHandler RootModelChanged;
        /// <summary>Told after a root model is bound to the diagram, and before one is taken off.</summary>
        public event EventHandler BindModel;
        public event EventHandler UnbindModel;
        public OperationService OperationService { get; } = new OperationService();
        /// <summary>The undo manager that the diagram's changes are told to (the host's).</summary>
        public object UndoManager { get; set; }

        public IRootModel RootModel
        {
            get { return rootModel; }
            set
            {
                if (rootModel != null)
                    UnbindModel?.Invoke(this, EventArgs.Empty);
                rootModel = value;
                if (value is ModelBase root)
                    root.ModelService = this;
                RootModelChanged?.Invoke(this, EventArgs.Empty);
                if (rootModel != null)
                    BindModel?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Takes the root model off the diagram for a while (its controllers go), until RestoreModelBinding.</summary>
        public void RemoveModelBinding()
        {
            unboundModel = rootModel;
            RootModel = null;
        }

        public void RestoreModelBinding()
        {
            if (unboundModel != null)
                RootModel = unboundModel;
            unboundModel = null;
        }
    }
}
