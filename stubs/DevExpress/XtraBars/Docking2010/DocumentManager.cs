// Stand-in for the DevExpress.XtraBars.Docking2010 DocumentManager: hosts the documents of a form in its view (a
// tabbed view: tab groups in a host control that fills the form, or the MDI client's place), turns MDI child forms
// into documents, keeps the document activation order, and lets subclasses register their own view registrators.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Docking2010.Base;
using DevExpress.XtraBars.Docking2010.DragEngine;
using DevExpress.XtraBars.Docking2010.Views;

namespace DevExpress.XtraBars.Docking2010
{
  public enum DocumentManagerStringId
  {
    CommandClose,
    CommandCloseAll,
    CommandCloseAllButThis,
    CommandFloat,
    CommandDock,
    CommandNewHorizontalDocumentGroup,
    CommandNewVerticalDocumentGroup,
    DocumentsCloseAll,
    DocumentsCloseAllButThis,
    FloatClose,
    FloatCloseAllButThis,
    FloatWindows,
    TabbedMenuResetLayout,
    TabbedMenuWindows
  }

  /// <summary>The captions of the document manager's commands and menus.</summary>
  public static class DocumentManagerLocalizer
  {
    private static readonly Dictionary<DocumentManagerStringId, string> strings = new Dictionary<DocumentManagerStringId, string>
    {
      { DocumentManagerStringId.CommandClose, "Close" },
      { DocumentManagerStringId.CommandCloseAll, "Close All Documents" },
      { DocumentManagerStringId.CommandCloseAllButThis, "Close All But This" },
      { DocumentManagerStringId.CommandFloat, "Float" },
      { DocumentManagerStringId.CommandDock, "Dock" },
      { DocumentManagerStringId.CommandNewHorizontalDocumentGroup, "New Horizontal Tab Group" },
      { DocumentManagerStringId.CommandNewVerticalDocumentGroup, "New Vertical Tab Group" },
      { DocumentManagerStringId.DocumentsCloseAll, "Close All" },
      { DocumentManagerStringId.DocumentsCloseAllButThis, "Close All Documents But This" },
      { DocumentManagerStringId.FloatClose, "Close Window" },
      { DocumentManagerStringId.FloatCloseAllButThis, "Close All Windows But This" },
      { DocumentManagerStringId.FloatWindows, "Windows..." },
      { DocumentManagerStringId.TabbedMenuResetLayout, "Reset Layout" },
      { DocumentManagerStringId.TabbedMenuWindows, "Windows..." }
    };

    public static string GetString(DocumentManagerStringId id)
    {
      string text;
      return strings.TryGetValue(id, out text) ? text : id.ToString();
    }
  }

  /// <summary>The order in which the documents were last active, most recent first.</summary>
  public class DocumentActivationInfo
  {
    private readonly List<BaseDocument> documentActivationList = new List<BaseDocument>();

    public IList<BaseDocument> DocumentActivationList
    {
      get { return documentActivationList; }
    }

    internal void OnActivated(BaseDocument document)
    {
      documentActivationList.Remove(document);
      documentActivationList.Insert(0, document);
    }

    internal void OnRemoved(BaseDocument document)
    {
      documentActivationList.Remove(document);
    }
  }

  public class ViewCollection : BaseMutableList<BaseView>
  {
    public void AddRange(BaseView[] views)
    {
      base.AddRange(views);
    }
  }

  public class DocumentManager : BaseComponent, ISupportInitialize
  {
    private readonly ViewCollection viewCollection = new ViewCollection();
    private readonly DocumentActivationInfo activationInfo = new DocumentActivationInfo();
    private readonly Dictionary<ViewType, BaseRegistrator.Create> registrators = new Dictionary<ViewType, BaseRegistrator.Create>();
    private readonly UIViewAdapter uiViewAdapter = new UIViewAdapter();
    private BaseView view;
    private Control containerControl;
    private Form mdiParent;
    private MdiClient mdiClient;
    private DocumentsHost host;
    private DevExpress.XtraBars.Docking.DockManager dockManager;
    private int initCount;
    private int layoutRestrictions;

    public event DocumentEventHandler DocumentActivate;

    public event ViewEventHandler ViewChanged;

    private static readonly List<WeakReference> instances = new List<WeakReference>();

    public DocumentManager()
    {
      ShowToolTips = DefaultBoolean.Default;
      RegisterViews();
      Track();
    }

    public DocumentManager(IContainer container)
      : base(container)
    {
      ShowToolTips = DefaultBoolean.Default;
      RegisterViews();
      Track();
    }

    private void Track()
    {
      lock (instances)
      {
        instances.RemoveAll(r => !r.IsAlive);
        instances.Add(new WeakReference(this));
      }
    }

    /// <summary>The live document managers whose documents are hosted on the given form.</summary>
    internal static List<DocumentManager> FromForm(Control form)
    {
      List<DocumentManager> result = new List<DocumentManager>();
      lock (instances)
        foreach (WeakReference r in instances)
        {
          DocumentManager manager = r.Target as DocumentManager;
          if (manager == null || manager.View == null)
            continue;
          Control container = manager.MdiParent ?? manager.ContainerControl;
          if (form == null || (container != null && (container == form || container.FindForm() == form)))
            result.Add(manager);
        }
      return result;
    }

    public BaseView View
    {
      get { return view; }
      set
      {
        if (view == value)
          return;
        BaseView old = view;
        if (old != null)
          old.Detach();
        view = value;
        if (view != null)
        {
          viewCollection.Add(view);
          view.Attach(this);
        }
        EnsureHost();
        if (ViewChanged != null)
          ViewChanged(this, new ViewEventArgs(view));
      }
    }

    public ViewCollection ViewCollection
    {
      get { return viewCollection; }
    }

    public Control ContainerControl
    {
      get { return containerControl; }
      set
      {
        containerControl = value;
        EnsureHost();
      }
    }

    public Control ClientControl { get; set; }

    public Form MdiParent
    {
      get { return mdiParent; }
      set
      {
        if (mdiParent == value)
          return;
        if (mdiClient != null)
          mdiClient.ControlAdded -= OnMdiChildAdded;
        mdiParent = value;
        mdiClient = null;
        if (mdiParent != null)
        {
          if (containerControl == null)
            containerControl = mdiParent;
          mdiClient = mdiParent.Controls.OfType<MdiClient>().FirstOrDefault();
          if (mdiClient != null)
            mdiClient.ControlAdded += OnMdiChildAdded;
          else
            mdiParent.ControlAdded += OnMdiParentControlAdded;
        }
        EnsureHost();
      }
    }

    public DevExpress.XtraBars.Docking.DockManager DockManager
    {
      get { return dockManager; }
      set
      {
        if (dockManager != null && dockManager.DocumentManager == this)
          dockManager.DocumentManager = null;
        dockManager = value;
        if (dockManager != null)
          dockManager.DocumentManager = this;
      }
    }

    public object MenuManager { get; set; }

    public BarAndDockingController BarAndDockingController { get; set; }

    public DefaultBoolean ShowToolTips { get; set; }

    public ToolTipController ToolTipController { get; set; }

    public object Images { get; set; }

    public DocumentActivationInfo ActivationInfo
    {
      get { return activationInfo; }
    }

    /// <summary>The drag machinery of the manager's UI view.</summary>
    public UIViewAdapter UIViewAdapter
    {
      get { return uiViewAdapter; }
    }

    public bool IsMdiStrategyInUse
    {
      get { return mdiParent != null; }
    }

    public bool IsDocumentSelectorVisible
    {
      get { return false; }
    }

    public bool IsInitializing
    {
      get { return initCount > 0; }
    }

    internal DocumentsHost Host
    {
      get { return host; }
    }

    public void BeginInit()
    {
      initCount++;
    }

    public void EndInit()
    {
      if (initCount > 0 && --initCount == 0)
        EnsureHost();
    }

    /// <summary>Registers the registrators of the built-in views; subclasses add or replace theirs.</summary>
    protected virtual void RegisterViews()
    {
      RegisterView<DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedViewRegistrator>(ViewType.Tabbed);
    }

    protected void RegisterView<T>(ViewType type) where T : BaseRegistrator, new()
    {
      registrators[type] = new T().GetCreateCallback();
    }

    internal BaseRegistrator GetRegistrator(BaseView forView)
    {
      BaseRegistrator.Create create;
      if (forView != null && registrators.TryGetValue(forView.Type, out create))
        return create(forView);
      return null;
    }

    public bool IsUpdateLayoutRestricted()
    {
      return layoutRestrictions > 0 || IsDisposing;
    }

    public bool CanUpdateLayout()
    {
      return !IsUpdateLayoutRestricted() && !IsInitializing && host != null && !host.IsDisposed;
    }

    public void RestrictUpdateLayout()
    {
      layoutRestrictions++;
    }

    public void UnrestrictUpdateLayout()
    {
      if (layoutRestrictions > 0)
        layoutRestrictions--;
    }

    /// <summary>The control (MDI child form or hosted control) of a document.</summary>
    public Control GetChild(BaseDocument document)
    {
      return document == null ? null : document.Control;
    }

    public BaseDocument GetDocument(Control child)
    {
      return view == null ? null : view.Documents.FindFirst(d => d.Control == child);
    }

    /// <summary>Makes the document of the child the active one.</summary>
    protected virtual void Activate(Control child)
    {
      if (view == null || child == null)
        return;
      BaseDocument document = GetDocument(child);
      if (document == null)
        return;
      view.SetActiveDocument(document);
      Form form = child as Form;
      if (form != null && mdiParent != null && form.MdiParent == mdiParent)
        form.Activate();
    }

    internal void RaiseDocumentActivate(BaseDocument document)
    {
      activationInfo.OnActivated(document);
      if (DocumentActivate != null)
        DocumentActivate(this, new DocumentEventArgs(document));
    }

    private void EnsureHost()
    {
      if (IsInitializing || view == null)
        return;
      Control parent = containerControl ?? mdiParent;
      if (parent == null)
        return;
      if (host == null || host.IsDisposed)
      {
        host = new DocumentsHost(view);
        host.Dock = DockStyle.Fill;
      }
      host.Owner = view;
      if (host.Parent != parent)
      {
        parent.Controls.Add(host);
        host.BringToFront();
      }
      if (mdiClient != null)
        mdiClient.Visible = false;
      view.BuildLayout();
    }

    private void OnMdiParentControlAdded(object sender, ControlEventArgs e)
    {
      MdiClient client = e.Control as MdiClient;
      if (client == null || mdiClient != null)
        return;
      mdiClient = client;
      mdiClient.ControlAdded += OnMdiChildAdded;
      mdiClient.Visible = host == null;
    }

    private void OnMdiChildAdded(object sender, ControlEventArgs e)
    {
      Form child = e.Control as Form;
      if (child == null || view == null || GetDocument(child) != null)
        return;
      view.AddDocument(child);
    }

    protected override void OnDispose()
    {
      if (mdiClient != null)
        mdiClient.ControlAdded -= OnMdiChildAdded;
      if (view != null)
        view.Dispose();
      if (host != null)
        host.Dispose();
      base.OnDispose();
    }
  }
}
