// Stand-in for the DevExpress.XtraBars.Docking2010.Views BaseView: the view of a DocumentManager, holding its
// documents (docked and floating), the active document, the controller that acts on them, the UI view with its
// listeners, and the events and protected hooks that subclasses use.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Docking2010.Base;
using DevExpress.XtraBars.Docking2010.Customization;
using DevExpress.XtraBars.Docking2010.DragEngine;
using DevExpress.XtraBars.Docking2010.Dragging;

namespace DevExpress.XtraBars.Docking2010.Views
{
  public abstract class BaseView : BaseComponent, IDocumentsHostOwner
  {
    private static readonly Dictionary<BaseUIView, BaseView> uiViews = new Dictionary<BaseUIView, BaseView>();
    private readonly BaseDocumentCollection documents = new BaseDocumentCollection();
    private readonly BaseDocumentCollection floatDocuments = new BaseDocumentCollection();
    private readonly IBaseDocumentProperties baseDocumentProperties;
    private readonly AppearanceObject appearance = new AppearanceObject();
    private DocumentManager manager;
    private IBaseViewController controller;
    private BaseUIView uiView;
    private BaseRegistrator registrator;
    private BaseDocument activeDocument;
    private BaseDocument activeFloatDocument;
    private bool loaded;

    public event DocumentEventHandler DocumentActivated;

    public event DocumentEventHandler DocumentDeactivated;

    public event DocumentEventHandler DocumentAdded;

    public event DocumentEventHandler DocumentRemoved;

    public event DocumentCancelEventHandler DocumentClosing;

    public event DocumentEventHandler DocumentClosed;

    public event DocumentEventHandler FloatDocumentsChanged;

    public event PopupMenuShowingEventHandler PopupMenuShowing;

    public event EventHandler GotFocus;

    public event EventHandler LostFocus;

    public event EventHandler Load;

    public event EventHandler Layout;

    protected BaseView()
    {
      baseDocumentProperties = CreateDocumentProperties();
    }

    protected BaseView(IContainer container)
      : base(container)
    {
      baseDocumentProperties = CreateDocumentProperties();
    }

    public abstract ViewType Type { get; }

    public DocumentManager Manager
    {
      get { return manager; }
    }

    public BaseDocumentCollection Documents
    {
      get { return documents; }
    }

    public BaseDocumentCollection FloatDocuments
    {
      get { return floatDocuments; }
    }

    /// <summary>The documents in the order they were last active, most recent first.</summary>
    public IList<BaseDocument> DocumentActivationList
    {
      get { return manager == null ? (IList<BaseDocument>)new List<BaseDocument>() : manager.ActivationInfo.DocumentActivationList; }
    }

    public BaseDocument ActiveDocument
    {
      get { return activeDocument; }
    }

    public BaseDocument ActiveFloatDocument
    {
      get { return activeFloatDocument; }
    }

    public IBaseViewController Controller
    {
      get { return controller ?? (controller = CreateController()); }
    }

    public AppearanceObject Appearance
    {
      get { return appearance; }
    }

    internal IBaseDocumentProperties BaseDocumentProperties
    {
      get { return baseDocumentProperties; }
    }

    public IBaseDocumentProperties DocumentProperties
    {
      get { return baseDocumentProperties; }
    }

    public string PaintStyleName { get; set; }

    public bool IsLoaded
    {
      get { return loaded; }
    }

    public bool IsFocused
    {
      get { return manager != null && manager.Host != null && manager.Host.ContainsFocus; }
    }

    public bool IsEmpty
    {
      get { return documents.Count == 0; }
    }

    public DefaultBoolean UseDocumentSelector { get; set; }

    public ToolTipController ToolTipController { get; set; }

    /// <summary>Whether the view draws with the skin of its look and feel.</summary>
    protected virtual bool IsSkinPaintStyle
    {
      get { return string.IsNullOrEmpty(PaintStyleName) || PaintStyleName == "Skin"; }
    }

    internal bool SkinPaint
    {
      get { return IsSkinPaintStyle; }
    }

    public BaseUIView UIView
    {
      get { return uiView; }
    }

    protected BaseRegistrator Registrator
    {
      get { return registrator; }
    }

    protected virtual IBaseDocumentProperties CreateDocumentProperties()
    {
      return new BaseDocumentProperties();
    }

    protected abstract IBaseViewController CreateController();

    /// <summary>Registers the stock listeners of the view's UI view.</summary>
    protected virtual void RegisterListeners(BaseUIView uiView)
    {
      uiView.RegisterUIServiceListener(new DocumentManagerUIViewRegularDragListener());
      uiView.RegisterUIServiceListener(new DocumentManagerUIViewReorderingListener());
      uiView.RegisterUIServiceListener(new DocumentManagerUIViewResizingListener());
      uiView.RegisterUIServiceListener(new DocumentManagerUIViewDockingListener());
      uiView.RegisterUIServiceListener(new DocumentManagerUIViewFloatingDragListener());
      uiView.RegisterUIServiceListener(new DocumentManagerUIViewUIInteractionListener());
    }

    internal static BaseView FromUIView(BaseUIView uiView)
    {
      BaseView view;
      return uiViews.TryGetValue(uiView, out view) ? view : null;
    }

    internal void Attach(DocumentManager documentManager)
    {
      manager = documentManager;
      registrator = documentManager.GetRegistrator(this);
      if (uiView == null)
      {
        uiView = documentManager.UIViewAdapter.CreateView();
        uiViews[uiView] = this;
        RegisterListeners(uiView);
      }
      OnAttached();
    }

    internal void Detach()
    {
      OnDetached();
      manager = null;
    }

    protected virtual void OnAttached()
    {
    }

    protected virtual void OnDetached()
    {
    }

    /// <summary>Lays out the documents in the manager's host control.</summary>
    internal void BuildLayout()
    {
      if (manager != null && manager.Host != null)
      {
        LayoutHost(manager.Host);
        if (!loaded)
        {
          loaded = true;
          if (Load != null)
            Load(this, EventArgs.Empty);
        }
      }
    }

    void IDocumentsHostOwner.LayoutHost(Control host)
    {
      LayoutHost(host);
    }

    DocumentManager IDocumentsHostOwner.Manager
    {
      get { return manager; }
    }

    protected virtual void LayoutHost(Control host)
    {
    }

    protected internal void RaiseLayout()
    {
      if (Layout != null)
        Layout(this, EventArgs.Empty);
    }

    /// <summary>Makes a document of the control and shows it.</summary>
    public BaseDocument AddDocument(Control control)
    {
      return Controller.AddDocument(control);
    }

    public BaseDocument AddDocument(Control control, string caption)
    {
      BaseDocument document = AddDocument(control);
      if (document != null && caption != null)
        document.Caption = caption;
      return document;
    }

    public void RemoveDocument(Control control)
    {
      BaseDocument document = documents[control] ?? floatDocuments[control];
      if (document != null)
        Controller.RemoveDocument(document);
    }

    public void ActivateDocument(Control control)
    {
      BaseDocument document = documents[control] ?? floatDocuments[control];
      if (document != null)
        Controller.Activate(document);
    }

    internal BaseDocument AddDocumentCore(Control control)
    {
      if (control == null)
        return null;
      BaseDocument existing = documents[control] ?? floatDocuments[control];
      if (existing != null)
        return existing;
      BaseDocument document = registrator != null ? registrator.CreateDocument(control) : CreateDocument(control);
      DocumentContainer container = registrator != null ? registrator.CreateDocumentContainer(document) : new DocumentContainer(document);
      document.Bind(this, control, container);
      documents.Add(document);
      AddDocumentToLayout(document);
      OnDocumentAdded(document);
      if (activeDocument == null)
        SetActiveDocument(document);
      return document;
    }

    protected virtual BaseDocument CreateDocument(Control control)
    {
      return new BaseDocument();
    }

    protected virtual void AddDocumentToLayout(BaseDocument document)
    {
    }

    protected virtual void RemoveDocumentFromLayout(BaseDocument document)
    {
    }

    internal void RemoveDocumentCore(BaseDocument document, bool disposing)
    {
      bool wasFloating = document.IsFloating;
      RemoveDocumentFromLayout(document);
      document.EndFloat();
      if (wasFloating)
      {
        floatDocuments.Remove(document);
        OnFloatDocumentRemoved(document);
      }
      documents.Remove(document);
      if (manager != null)
        manager.ActivationInfo.OnRemoved(document);
      if (activeDocument == document)
      {
        activeDocument = null;
        OnDocumentDeactivated(document);
        BaseDocument next = DocumentActivationList.FirstOrDefault(d => documents.Contains(d) && !d.IsFloating);
        if (next != null && !disposing)
          SetActiveDocument(next);
      }
      if (activeFloatDocument == document)
        activeFloatDocument = null;
      if (document.Container != null && document.Container.Parent != null)
        document.Container.Parent.Controls.Remove(document.Container);
      OnDocumentRemoved(document);
      document.Unbind();
    }

    internal bool CloseDocumentCore(BaseDocument document, bool raiseClosing)
    {
      if (document == null || !documents.Contains(document))
        return false;
      if (raiseClosing)
      {
        DocumentCancelEventArgs e = new DocumentCancelEventArgs(document);
        if (DocumentClosing != null)
          DocumentClosing(this, e);
        if (e.Cancel)
          return false;
      }
      Control control = document.Control;
      RemoveDocumentCore(document, false);
      if (DocumentClosed != null)
        DocumentClosed(this, new DocumentEventArgs(document));
      if (control != null && !(control is DevExpress.XtraBars.Docking.DockPanel) && !control.IsDisposed)
        control.Dispose();
      return true;
    }

    internal void SetActiveDocument(BaseDocument document)
    {
      if (document == null || activeDocument == document || !documents.Contains(document))
        return;
      if (document.IsFloating)
      {
        SetActiveFloatDocument(document);
        return;
      }
      BaseDocument old = activeDocument;
      activeDocument = document;
      ShowDocumentInLayout(document);
      if (old != null)
        OnDocumentDeactivated(old);
      if (manager != null)
        manager.RaiseDocumentActivate(document);
      OnDocumentActivated(document);
    }

    internal void SetActiveFloatDocument(BaseDocument document)
    {
      if (activeFloatDocument == document)
        return;
      activeFloatDocument = document;
      if (manager != null)
        manager.RaiseDocumentActivate(document);
      OnDocumentActivated(document);
    }

    protected virtual void ShowDocumentInLayout(BaseDocument document)
    {
    }

    internal void FloatDocumentCore(BaseDocument document, Point location)
    {
      if (document.IsFloating)
        return;
      Size size = document.Container.Size.IsEmpty ? new Size(400, 300) : document.Container.Size;
      RemoveDocumentFromLayout(document);
      if (activeDocument == document)
      {
        activeDocument = null;
        OnDocumentDeactivated(document);
      }
      document.MakeFloat(location, size);
      floatDocuments.Add(document);
      OnFloatDocumentAdded(document);
      SetActiveFloatDocument(document);
    }

    internal void DockDocumentCore(BaseDocument document)
    {
      if (!document.IsFloating)
        return;
      document.EndFloat();
      floatDocuments.Remove(document);
      if (activeFloatDocument == document)
        activeFloatDocument = null;
      OnFloatDocumentRemoved(document);
      AddDocumentToLayout(document);
      document.RaiseParentChanged();
      SetActiveDocument(document);
    }

    /// <summary>Shows a dock panel as a document of this view.</summary>
    internal void AddDockPanelDocument(DevExpress.XtraBars.Docking.DockPanel panel)
    {
      panel.SetBaseDock(DockStyle.Fill);
      panel.Visible = true;
      AddDocumentCore(panel);
    }

    internal void RemoveDockPanelDocument(DevExpress.XtraBars.Docking.DockPanel panel)
    {
      BaseDocument document = documents[panel] ?? floatDocuments[panel];
      if (document == null)
        return;
      RemoveDocumentCore(document, false);
      if (document.Container != null)
        document.Container.Controls.Remove(panel);
    }

    internal void RaiseGotFocus()
    {
      if (GotFocus != null)
        GotFocus(this, EventArgs.Empty);
    }

    internal void RaiseLostFocus()
    {
      if (LostFocus != null)
        LostFocus(this, EventArgs.Empty);
    }

    internal virtual void OnDocumentAppearanceChanged(BaseDocument document)
    {
    }

    /// <summary>Shows the view's context menu for a document, letting PopupMenuShowing change it.</summary>
    internal void ShowContextMenu(BaseDocument document, Control control, Point point)
    {
      BaseViewController baseController = Controller as BaseViewController;
      if (baseController == null)
        return;
      BaseViewControllerMenu menu = baseController.CreateDocumentMenu(document);
      BaseViewHitInfo hitInfo = new BaseViewHitInfo(this);
      hitInfo.HitPoint = point;
      hitInfo.Document = document;
      PopupMenuShowingEventArgs e = new PopupMenuShowingEventArgs(menu, hitInfo);
      if (PopupMenuShowing != null)
        PopupMenuShowing(this, e);
      if (e.Allow)
        menu.ShowPopup(control, point);
    }

    internal bool RaiseDoubleClick(BaseDocument document, ILayoutElement element, Point point)
    {
      return uiView != null && uiView.RaiseDoubleClick(new LayoutElementHitInfo(point, element));
    }

    protected virtual void OnDocumentActivated(BaseDocument document)
    {
      if (DocumentActivated != null)
        DocumentActivated(this, new DocumentEventArgs(document));
    }

    protected virtual void OnDocumentDeactivated(BaseDocument document)
    {
      if (DocumentDeactivated != null)
        DocumentDeactivated(this, new DocumentEventArgs(document));
    }

    protected virtual void OnDocumentAdded(BaseDocument document)
    {
      if (DocumentAdded != null)
        DocumentAdded(this, new DocumentEventArgs(document));
    }

    protected virtual void OnDocumentRemoved(BaseDocument document)
    {
      if (DocumentRemoved != null)
        DocumentRemoved(this, new DocumentEventArgs(document));
    }

    protected virtual void OnFloatDocumentAdded(BaseDocument document)
    {
      if (FloatDocumentsChanged != null)
        FloatDocumentsChanged(this, new DocumentEventArgs(document));
    }

    protected virtual void OnFloatDocumentRemoved(BaseDocument document)
    {
      if (FloatDocumentsChanged != null)
        FloatDocumentsChanged(this, new DocumentEventArgs(document));
    }

    /// <summary>Scales the view's sizes by the factor of a DPI change.</summary>
    protected virtual void OnScaleComponent(SizeF factor)
    {
    }

    internal void ScaleComponent(SizeF factor)
    {
      OnScaleComponent(factor);
    }

    protected override void OnUpdateObjectCore()
    {
      BuildLayout();
    }

    protected override void OnDispose()
    {
      foreach (BaseDocument document in documents.ToArray())
        document.Dispose();
      if (uiView != null)
        uiViews.Remove(uiView);
      base.OnDispose();
    }
  }
}
