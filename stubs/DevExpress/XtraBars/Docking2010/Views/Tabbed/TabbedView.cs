// Stand-in for the DevExpress.XtraBars.Docking2010.Views.Tabbed TabbedView and its controller: documents shown as
// tabs in document groups (tab controls side by side with splitters), moved between groups, new groups made from a
// document, and the registrator, painter, view info and hit info of the view.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Docking2010.Base;
using DevExpress.XtraBars.Docking2010.DragEngine;
using DevExpress.XtraBars.Docking2010.Dragging;

namespace DevExpress.XtraBars.Docking2010.Views.Tabbed
{
  /// <summary>A splitter between two document groups.</summary>
  public interface ISplitterInfo
  {
    BaseView Owner { get; }

    Rectangle Bounds { get; }

    bool IsHorizontal { get; }

    void MoveTo(Point point);
  }

  public class DocumentGroupCollection : BaseMutableList<DocumentGroup>
  {
  }

  public class TabbedView : BaseView, ISupportInitialize
  {
    private readonly DocumentSelectorProperties documentSelectorProperties = new DocumentSelectorProperties();

    /// <summary>Whether Ctrl+Tab opens the document selector.</summary>
    public DefaultBoolean UseDocumentSelector { get; set; }

    public DocumentSelectorProperties DocumentSelectorProperties
    {
      get { return documentSelectorProperties; }
    }

    /// <summary>Initialization from designer code holds the view's updates until EndInit.</summary>
    public void BeginInit()
    {
      BeginUpdate();
    }

    public void EndInit()
    {
      EndUpdate();
    }

    private readonly DocumentGroupCollection documentGroups = new DocumentGroupCollection();
    private readonly DocumentGroupProperties documentGroupProperties = new DocumentGroupProperties();
    private readonly PageAppearance appearancePage = new PageAppearance();
    private Orientation orientation = Orientation.Horizontal;
    private Control hostContent;

    public event DocumentEventHandler DocumentActivating;

    public event EventHandler GroupLengthChanged;

    public TabbedView()
    {
      documentGroupProperties.Changed += delegate { ApplyGroupProperties(); };
    }

    public TabbedView(IContainer container)
      : base(container)
    {
      documentGroupProperties.Changed += delegate { ApplyGroupProperties(); };
    }

    public override ViewType Type
    {
      get { return ViewType.Tabbed; }
    }

    public DocumentGroupCollection DocumentGroups
    {
      get { return documentGroups; }
    }

    public IDocumentGroupProperties DocumentGroupProperties
    {
      get { return documentGroupProperties; }
    }

    public new IDocumentProperties DocumentProperties
    {
      get { return (IDocumentProperties)base.DocumentProperties; }
    }

    public PageAppearance AppearancePage
    {
      get { return appearancePage; }
    }

    public new ITabbedViewController Controller
    {
      get { return (ITabbedViewController)base.Controller; }
    }

    /// <summary>How the document groups stand beside each other.</summary>
    public Orientation Orientation
    {
      get { return orientation; }
      set
      {
        orientation = value;
        BuildLayout();
      }
    }

    public DefaultBoolean AllowResetLayout { get; set; }

    public DocumentGroup ActiveDocumentGroup
    {
      get
      {
        Document active = ActiveDocument as Document;
        return active != null && active.Parent != null ? active.Parent : documentGroups.FirstOrDefault();
      }
    }

    protected override IBaseDocumentProperties CreateDocumentProperties()
    {
      return new DocumentProperties();
    }

    protected override IBaseViewController CreateController()
    {
      return new TabbedViewController(this);
    }

    protected virtual DocumentGroup CreateDocumentGroup()
    {
      return new DocumentGroup(documentGroupProperties);
    }

    internal DocumentGroup NewDocumentGroup(int index)
    {
      DocumentGroup group = CreateDocumentGroup();
      group.View = this;
      documentGroups.Insert(index, group);
      group.ApplyProperties();
      return group;
    }

    protected override BaseDocument CreateDocument(Control control)
    {
      return new Document((IDocumentProperties)base.DocumentProperties);
    }

    protected override void AddDocumentToLayout(BaseDocument document)
    {
      Document tabbed = document as Document;
      if (tabbed == null)
        return;
      DocumentGroup group = ActiveDocumentGroup ?? NewDocumentGroup(0);
      group.Insert(tabbed, group.Items.Count);
      BuildLayout();
    }

    protected override void RemoveDocumentFromLayout(BaseDocument document)
    {
      Document tabbed = document as Document;
      if (tabbed == null || tabbed.Parent == null)
        return;
      DocumentGroup group = tabbed.Parent;
      group.Remove(tabbed);
      if (group.Items.Count == 0 && documentGroups.Count > 1)
      {
        documentGroups.Remove(group);
        group.Dispose();
        BuildLayout();
      }
    }

    protected override void ShowDocumentInLayout(BaseDocument document)
    {
      Document tabbed = document as Document;
      if (tabbed != null && tabbed.Parent != null)
        tabbed.Parent.SetSelected(tabbed);
    }

    internal void RaiseDocumentActivating(BaseDocument document)
    {
      if (DocumentActivating != null)
        DocumentActivating(this, new DocumentEventArgs(document));
    }

    internal void RaiseGroupLengthChanged()
    {
      if (GroupLengthChanged != null)
        GroupLengthChanged(this, EventArgs.Empty);
    }

    internal override void OnDocumentAppearanceChanged(BaseDocument document)
    {
      Document tabbed = document as Document;
      if (tabbed != null && tabbed.Page != null)
        tabbed.Page.Text = tabbed.Header;
    }

    private void ApplyGroupProperties()
    {
      foreach (DocumentGroup group in documentGroups)
        group.ApplyProperties();
    }

    /// <summary>Puts the group tab controls in the host, split by splitters in the view's orientation.</summary>
    protected override void LayoutHost(Control host)
    {
      if (IsUpdateLocked)
        return;
      host.SuspendLayout();
      try
      {
        if (hostContent != null)
        {
          host.Controls.Remove(hostContent);
          if (!(hostContent is DocumentGroupTabControl)) // a single group's tab control is the group's own: kept
          {
            DetachGroups(hostContent);
            hostContent.Dispose();
          }
          hostContent = null;
        }
        List<DocumentGroup> groups = documentGroups.Where(g => g.Visible && (g.Items.Count > 0 || documentGroups.Count == 1)).ToList();
        if (groups.Count == 0)
          return;
        hostContent = BuildGroups(groups, 0);
        hostContent.Dock = DockStyle.Fill;
        host.Controls.Add(hostContent);
      }
      finally
      {
        host.ResumeLayout(true);
      }
      RaiseLayout();
    }

    private static void DetachGroups(Control control)
    {
      foreach (Control child in control.Controls.Cast<Control>().ToList())
      {
        if (child is DocumentGroupTabControl)
          control.Controls.Remove(child);
        else
          DetachGroups(child);
      }
    }

    private Control BuildGroups(List<DocumentGroup> groups, int index)
    {
      Control first = groups[index].TabControl;
      if (index == groups.Count - 1)
        return first;
      SplitContainer split = new SplitContainer();
      split.Orientation = orientation == Orientation.Horizontal ? Orientation.Vertical : Orientation.Horizontal;
      split.Panel1.Controls.Add(first);
      Control rest = BuildGroups(groups, index + 1);
      rest.Dock = DockStyle.Fill;
      split.Panel2.Controls.Add(rest);
      double total = groups.Skip(index).Sum(g => g.GroupLength);
      split.SizeChanged += delegate
      {
        int length = split.Orientation == Orientation.Vertical ? split.Width : split.Height;
        int distance = (int)(length * groups[index].GroupLength / total);
        if (distance > split.Panel1MinSize && distance < length - split.Panel2MinSize)
          split.SplitterDistance = distance;
      };
      split.SplitterMoved += delegate
      {
        int length = split.Orientation == Orientation.Vertical ? split.Width : split.Height;
        if (length > 0)
          groups[index].GroupLength = Math.Max(1, (int)Math.Round(total * split.SplitterDistance / length));
        RaiseGroupLengthChanged();
        IDragServiceListener listener = UIView == null ? null : UIView.GetDragListener(OperationType.Resizing);
        if (listener != null)
          listener.OnDrop(split.PointToScreen(split.SplitterRectangle.Location), new TabLayoutElement(new SplitterInfo(this, split), split));
      };
      return split;
    }

    private sealed class SplitterInfo : ISplitterInfo
    {
      private readonly BaseView owner;
      private readonly SplitContainer split;

      public SplitterInfo(BaseView owner, SplitContainer split)
      {
        this.owner = owner;
        this.split = split;
      }

      public BaseView Owner
      {
        get { return owner; }
      }

      public Rectangle Bounds
      {
        get { return split.SplitterRectangle; }
      }

      public bool IsHorizontal
      {
        get { return split.Orientation == Orientation.Horizontal; }
      }

      public void MoveTo(Point point)
      {
        Point client = split.PointToClient(point);
        int distance = split.Orientation == Orientation.Vertical ? client.X : client.Y;
        if (distance != split.SplitterDistance && distance > split.Panel1MinSize)
          split.SplitterDistance = distance;
      }
    }
  }

  public interface ITabbedViewController : IBaseViewController
  {
    new TabbedView View { get; }

    bool Select(BaseDocument document);

    bool Dock(BaseDocument document, DocumentGroup group, int index);

    bool Move(Document document, DocumentGroup group, int index);

    bool MoveToDocumentGroup(Document document, bool next);

    bool CreateNewDocumentGroup(Document document, Orientation orientation, int index);

    bool CreateNewDocumentGroup(Document document, Orientation orientation);
  }

  public class TabbedViewController : BaseViewController, ITabbedViewController
  {
    public TabbedViewController(TabbedView view)
      : base(view)
    {
    }

    public new TabbedView View
    {
      get { return (TabbedView)base.View; }
    }

    public override bool Activate(BaseDocument document)
    {
      if (document != null)
        View.RaiseDocumentActivating(document);
      return base.Activate(document);
    }

    /// <summary>Selects the document's tab in its group without moving focus to it.</summary>
    public bool Select(BaseDocument document)
    {
      Document tabbed = document as Document;
      if (tabbed == null || tabbed.Parent == null)
        return false;
      return tabbed.Parent.SetSelected(tabbed);
    }

    /// <summary>Docks the document (floating or not) into the group at the index.</summary>
    public bool Dock(BaseDocument document, DocumentGroup group, int index)
    {
      Document tabbed = document as Document;
      if (tabbed == null || group == null || !View.DocumentGroups.Contains(group))
        return false;
      if (tabbed.IsFloating)
        Dock(tabbed);
      return Move(tabbed, group, index);
    }

    public bool Move(Document document, DocumentGroup group, int index)
    {
      if (document == null || group == null)
        return false;
      DocumentGroup old = document.Parent;
      group.Insert(document, index);
      if (old != null && old != group && old.Items.Count == 0 && View.DocumentGroups.Count > 1)
      {
        View.DocumentGroups.Remove(old);
        old.Dispose();
      }
      View.BuildLayout();
      group.SetSelected(document);
      return true;
    }

    /// <summary>Moves the document to the group after (next) or before its own.</summary>
    public bool MoveToDocumentGroup(Document document, bool next)
    {
      if (document == null || document.Parent == null)
        return false;
      int index = View.DocumentGroups.IndexOf(document.Parent) + (next ? 1 : -1);
      if (index < 0 || index >= View.DocumentGroups.Count)
        return false;
      DocumentGroup target = View.DocumentGroups[index];
      return Move(document, target, target.Items.Count);
    }

    public virtual bool CreateNewDocumentGroup(Document document, Orientation orientation, int index)
    {
      if (document == null || (document.Parent != null && document.Parent.Items.Count < 2 && !document.IsFloating))
        return false;
      if (document.IsFloating)
        Dock(document);
      View.BeginUpdate();
      try
      {
        View.Orientation = orientation;
        DocumentGroup group = View.NewDocumentGroup(Math.Max(0, Math.Min(index, View.DocumentGroups.Count)));
        Move(document, group, 0);
      }
      finally
      {
        View.EndUpdate();
      }
      View.SetActiveDocument(document);
      return true;
    }

    public bool CreateNewDocumentGroup(Document document, Orientation orientation)
    {
      int index = document == null || document.Parent == null ? View.DocumentGroups.Count : View.DocumentGroups.IndexOf(document.Parent) + 1;
      return CreateNewDocumentGroup(document, orientation, index);
    }

    public override void ResetLayout()
    {
      if (View.DocumentGroups.Count < 2)
        return;
      DocumentGroup first = View.DocumentGroups[0];
      View.BeginUpdate();
      try
      {
        foreach (DocumentGroup group in View.DocumentGroups.ToArray().Skip(1))
          foreach (Document document in group.Items.ToArray())
            Move(document, first, first.Items.Count);
      }
      finally
      {
        View.EndUpdate();
      }
    }

    protected override void GetCommandsCore(BaseDocument document, IList<BaseViewControllerCommand> commands)
    {
      base.GetCommandsCore(document, commands);
      Document tabbed = document as Document;
      if (tabbed != null && tabbed.Parent != null && tabbed.Parent.Items.Count > 1)
      {
        commands.Add(NewGroupCommand.Horizontal);
        commands.Add(NewGroupCommand.Vertical);
      }
    }

    protected override DevExpress.XtraBars.Docking2010.Customization.BaseViewControllerMenu CreateContextMenu()
    {
      return new DevExpress.XtraBars.Docking2010.Customization.TabbedViewControllerMenu(this);
    }

    TabbedView ITabbedViewController.View
    {
      get { return View; }
    }

    private sealed class NewGroupCommand : BaseViewControllerCommand
    {
      public static readonly NewGroupCommand Horizontal = new NewGroupCommand(Orientation.Vertical, DocumentManagerStringId.CommandNewHorizontalDocumentGroup);
      public static readonly NewGroupCommand Vertical = new NewGroupCommand(Orientation.Horizontal, DocumentManagerStringId.CommandNewVerticalDocumentGroup);

      private readonly Orientation orientation;
      private readonly DocumentManagerStringId id;

      private NewGroupCommand(Orientation orientation, DocumentManagerStringId id)
      {
        this.orientation = orientation;
        this.id = id;
      }

      protected override DocumentManagerStringId ID
      {
        get { return id; }
      }

      protected override bool CanExecuteCore(object parameter)
      {
        return parameter is Document;
      }

      protected override void ExecuteCore(IBaseViewController controller, object parameter)
      {
        ITabbedViewController tabbed = controller as ITabbedViewController;
        if (tabbed != null)
          tabbed.CreateNewDocumentGroup((Document)parameter, orientation);
      }
    }
  }

  public class TabbedViewRegistrator : BaseRegistrator
  {
    public TabbedViewRegistrator()
      : base(null)
    {
    }

    public TabbedViewRegistrator(TabbedView view)
      : base(view)
    {
    }

    public override BaseViewPainter CreatePainter()
    {
      return new TabbedViewSkinPainter(View as TabbedView);
    }

    public override BaseViewInfo CreateViewInfo()
    {
      return new TabbedViewInfo(View as TabbedView);
    }

    public override BaseViewHitInfo CreateHitInfo()
    {
      return new TabbedViewHitInfo(View as TabbedView);
    }

    public override BaseDocument CreateDocument(Control control)
    {
      return new Document(View == null ? null : View.DocumentProperties as IDocumentProperties);
    }

    protected override Create Register()
    {
      return view => new TabbedViewRegistrator(view as TabbedView);
    }
  }

  public class TabbedViewPainter : BaseViewPainter
  {
    public TabbedViewPainter(TabbedView view)
      : base(view)
    {
    }
  }

  public class TabbedViewSkinPainter : TabbedViewPainter
  {
    public TabbedViewSkinPainter(TabbedView view)
      : base(view)
    {
    }
  }

  public class TabbedViewInfo : BaseViewInfo
  {
    public TabbedViewInfo(TabbedView view)
      : base(view)
    {
    }
  }

  public class TabbedViewHitInfo : BaseViewHitInfo
  {
    public TabbedViewHitInfo(TabbedView view)
      : base(view)
    {
    }
  }
}
