/*
 * Hosts the views of one IDocument inside a DevExpress tabbed document manager. Each view's
 * control is wrapped in a container, added as a tabbed Document and recorded in openedViews. When
 * a document has several views or implements ISupportSplittedLayout, a bar manager adds a toolbar
 * of view buttons, layout toggles, navigation buttons and a context menu, and can add a bottom
 * panel of command buttons. In the splitted layout the tabbed view holds two document groups, one
 * for the main view and one for the subviews, and their heights follow the MainViewSpace
 * percentage. Initialize must run first: while it loads, OpenView only queues views, and
 * EndInitialize creates them and activates the initial view. Redraw of an ancestor window is
 * suspended under a reference count and resumed asynchronously, and active-view changes go to both
 * the document and the window service.
 */
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Alerter;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.FilterEditor;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTabbedMdi;
using DevExpress.XtraTab;
using DevExpress.XtraTab.ViewInfo;
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;
using Devart.Common;
using System.Collections.Generic;
using Devart.Shell.Controls;
using Devart.Shell.Studio;
using DevExpress.XtraEditors;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;

namespace Devart.Shell
{
  /// <summary>
  /// Implements ICommandTarget so it can answer the ShowHideAdditionalViews command itself and pass
  /// every other command update on to the hosted document.
  /// </summary>
  internal class DocumentHostControl : XtraUserControl, ICommandTarget
  {
    /// <summary>
    /// Name given to a wrapper created for a view that had no control yet; ShowOpenedView checks
    /// for this name, inserts the view's control and renames the wrapper to WrapperControlName.
    /// </summary>
    private const string FakeControlName = "FakeControl";
    private const string WrapperControlName = "WrapperControl";
    private const int DefaultMainSpace = 50;

    /// <summary>
    /// WM_SETREDRAW turns window painting off (0) and back on (1); the RDW_ flags are RedrawWindow
    /// options that EndNonLinearSuspendUi uses to invalidate all children and then paint them at
    /// once.
    /// </summary>
    private const int WM_SETREDRAW = 0x000B;
    private const int RDW_INVALIDATE = 0x0001;
    private const int RDW_INTERNALPAINT = 0x0002;
    private const int RDW_ALLCHILDREN = 0x0080;
    private const int RDW_UPDATENOW = 0x0100;

    /// <summary>
    /// Set by Initialize and cleared in Dispose; event handlers check it against the document a
    /// service event reports.
    /// </summary>
    protected IDocument document;
    /// <summary>
    /// Written only by SetNewActiveView, so every change of the active view goes through its
    /// cancellation and notification steps.
    /// </summary>
    private IDocumentView activeView;
    /// <summary>
    /// Picked while Initialize scans the views, then used and reset to null by the outermost
    /// EndInitialize.
    /// </summary>
    private IDocumentView initialView;
    /// <summary>
    /// Non-null only when the document implements ISupportSplittedLayout; the splitted-layout code
    /// paths read it without null checks.
    /// </summary>
    private ISupportSplittedLayout supportSplittedLayout;
    private ISupportStatusBar supportStatusbar;
    /// <summary>
    /// Maps each opened view to the tabbed Document that wraps it. CreateViewDocument is the only
    /// place that adds entries, and Dictionary.Add throws if the view is already present, so each
    /// view is wrapped at most once. Closing a view only hides it and leaves its entry here.
    /// </summary>
    private Dictionary<IDocumentView, Document> openedViews;
    /// <summary>
    /// Nesting counter raised by BeginInitialize and lowered by EndInitialize; IsLoading is true
    /// while it is non-zero.
    /// </summary>
    private int viewsOpening;
    /// <summary>
    /// Set while tabbedView_DocumentActivated pushes a view into the window, so that
    /// SetNewActiveView does not ask for cancellation a second time.
    /// </summary>
    private bool onDocumentActivated;
    /// <summary>
    /// Views that OpenView queued during loading; OpenInitialViews creates their documents, and
    /// InitializeToolBar reads the list to enable the additional-views button.
    /// </summary>
    private List<IDocumentView> viewsToOpen;

    private CustomTabbedView tabbedView;
    private CustomNativeDocumentManager documentManager;
    private StyledBarAndDockingController barAndDockingController;

    /// <summary>
    /// Panel that hosts the document manager. It raises ReleaseFocus when forward tab navigation
    /// leaves it, so that the host can return focus to the active view instead of letting it move
    /// on.
    /// </summary>
    private class ButtonsContainer : XtraUserControl
    {
      public event EventHandler ReleaseFocus;

      protected override void Select(bool directed, bool forward)
      {
        // Focus was moved out of the container.
        if (directed && forward)
          ReleaseFocus(this, EventArgs.Empty);
        else
          base.Select(directed, forward);
      }
    }

    private ButtonsContainer pnTabs;
    private PanelControl pnCommands;
    /// <summary>
    /// Number of pending resumes for the current redraw suspension; redraw comes back when
    /// ResumeRedraw brings it to zero.
    /// </summary>
    private int uiSuspendCount;
    /// <summary>
    /// Handle of the ancestor whose redraw is off. It is non-zero while a suspension is pending,
    /// which Dispose checks.
    /// </summary>
    private IntPtr suspendedHandle;
    /// <summary>
    /// Re-entrancy guard: a nested BeginNonLinearUiSuspend call made while one is running returns
    /// without counting.
    /// </summary>
    private bool suspendProcessing;
    /// <summary>
    /// Float form whose MdiActivate event is subscribed, kept so that OnParentChanged can
    /// unsubscribe when the parent changes.
    /// </summary>
    private BaseFloatDocumentForm subscribedParent;

    /// <summary>
    /// The bar manager and everything built on it exist only for documents with several views or
    /// splitted-layout support; the toolbar and popup menu also need more than one view, so code
    /// that touches them checks for null.
    /// </summary>
    private BarManager barManager;
    private PopupMenu popupMenu;
    private BarItem btnShowAdditionalViews;
    private BarCheckItem btnChangeLayoutToSplitted;
    private BarCheckItem btnChangeLayoutToClassic;
    private BarItem btnChangeMainView;
    private CustomBar toolBar;
    private BarButtonItem btNextView;
    private BarButtonItem btPreviousView;

    /// <summary>
    /// Builds the tabbed view and document manager at once, so they exist before Initialize.
    /// DocumentReloaded goes to the same handler as DocumentChanged; Dispose removes each of these
    /// subscriptions.
    /// </summary>
    public DocumentHostControl()
    {
      Dock = DockStyle.Fill;
      openedViews = new Dictionary<IDocumentView, Document>();
      InitializeComponents();
      
      ServiceManager.Documents.DocumentChanged += new DocumentEventHandler(Documents_DocumentChanged);
      ServiceManager.Documents.DocumentReloaded += new DocumentEventHandler(Documents_DocumentChanged);
      ServiceManager.Documents.DocumentSaved += new DocumentSavedEventHandler(Documents_DocumentSaved);
      ServiceManager.Documents.ActiveDocumentChanged += new EventHandler(Documents_ActiveDocumentChanged);
      ServiceManager.Windows.WindowActivated += new WindowEventHandler(Windows_WindowActivated);
    }

    /// <summary>
    /// Unsubscribes from the service events and the parent form, restores redraw if a suspend is
    /// still pending, and disables the control before base disposal (not from the finalizer thread).
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (barManager != null)
        {
          if (barManager.Controller != null)
            barManager.Controller.Dispose();
          barManager.Dispose();
          barManager = null;
        }

        ServiceManager.Documents.DocumentChanged -= new DocumentEventHandler(Documents_DocumentChanged);
        ServiceManager.Documents.DocumentSaved -= new DocumentSavedEventHandler(Documents_DocumentSaved);
        ServiceManager.Documents.DocumentReloaded -= new DocumentEventHandler(Documents_DocumentChanged);
        ServiceManager.Windows.WindowActivated -= new WindowEventHandler(Windows_WindowActivated);
        ServiceManager.Documents.ActiveDocumentChanged -= new EventHandler(Documents_ActiveDocumentChanged);

        if (popupMenu != null)
        {
          popupMenu.Dispose();
          popupMenu = null;
        }
        
        // After these references are cleared, handlers that compare against document or check it
        // for null stop doing work.
        this.activeView = null;
        this.openedViews = null;
        this.document = null;

        if (supportSplittedLayout != null)
        {
          supportSplittedLayout.ViewsCreated -= new EventHandler(document_ViewsCreated);
          supportSplittedLayout.ViewChanged -= new EventHandler<EventArgs<IDocumentView>>(supportSplittedLayout_ViewChanged);

          // Only detaches the Click handlers of the command buttons; the panel itself is disposed
          // with the control's children.
          this.DisposeDocumentCommands();
        }

        // Re-enables redraw on the ancestor if a suspension is still pending. This has to run
        // before documentManager is disposed and set to null, because EndNonLinearSuspendUi
        // unsubscribes from it. Document is already null here, so OnWindowReady is skipped.
        if (suspendedHandle != IntPtr.Zero)
          this.EndNonLinearSuspendUi();

        if (this.documentManager != null)
        {
          this.documentManager.Dispose();
          this.documentManager = null;
        }

        var parent = Parent as BaseFloatDocumentForm;
        if (parent != null)
          parent.MdiActivate -= new EventHandler(DocumentHostControl_ParentMdiActivate);
        base.Enabled = false;
      }

      base.Dispose(disposing);
    }

    public IDocument Document
    {
      get { return document; }
    }

    public virtual IDocumentView ActiveView
    {
      get { return activeView; }
      // Ignored while loading, and assigning the current view does nothing; any other value goes
      // through SetNewActiveView, which can throw OperationCanceledException in the normal layout.
      set
      {
        if (!IsLoading && activeView != value)
          SetNewActiveView(activeView, value);
      }
    }

    internal bool IsModal
    {
      get; 
      set;
    }

    private IDocumentView MainView
    {
      get 
      {
        if (supportSplittedLayout == null)
          return null;
        return supportSplittedLayout.MainView; 
      }
      // Swaps the caption, tag and image between the first toolbar button and the button tagged
      // with the new main view, then updates the layout object. It relies on CreateViewButtons
      // having put the isolated main-view button at ItemLinks[0], and it throws when no toolbar
      // button is tagged with the new view.
      set
      {
        if (supportSplittedLayout != null && supportSplittedLayout.MainView != value)
        {
          BarItem mainViewButton = toolBar.ItemLinks[0].Item;
          BarItem subViewButton = null;
          foreach (BarItemLink link in toolBar.ItemLinks)
          {
            if (link.Item.Tag == value)
            {
              subViewButton = link.Item;
              break;
            }
          }
          if (subViewButton == null)
            throw new InvalidOperationException();

          mainViewButton.Caption = value.Caption;
          mainViewButton.Tag = value;
          mainViewButton.ImageIndex = ServiceManager.Images.GetImageIndex(value.ImageId);
          subViewButton.Caption = supportSplittedLayout.MainView.Caption;
          subViewButton.Tag = supportSplittedLayout.MainView;
          subViewButton.ImageIndex = ServiceManager.Images.GetImageIndex(supportSplittedLayout.MainView.ImageId);
          supportSplittedLayout.MainView = value;
        }
      }
    }

    private ViewLayout ViewLayout
    {
      // Splitted only when the document supports the layout and reports it as active; in every
      // other case the layout is Normal.
      get
      {
        if (supportSplittedLayout != null && supportSplittedLayout.IsLayoutActive)
          return ViewLayout.Splitted;
        return ViewLayout.Normal;
      }
      set
      {
        // Only a real change reaches SetNewViewLayout, which rearranges the document groups.
        if (ViewLayout != value)
          SetNewViewLayout(value);
      }
    }

    protected bool IsLoading
    {
      get { return viewsOpening != 0; }
    }

    private DocumentGroup SubviewGroup
    {
      // Returns the group that does not contain the main view's document. It returns null in the
      // normal layout, without a main view, or unless exactly two groups exist.
      get
      {
        if (MainView == null || ViewLayout == ViewLayout.Normal || tabbedView.DocumentGroups.Count != 2)
          return null;

        // Throws KeyNotFoundException if the main view has not been opened yet.
        Document mainViewDoc = openedViews[MainView];
        foreach (DocumentGroup documentGroup in tabbedView.DocumentGroups)
          if (documentGroup != mainViewDoc.Parent)
            return documentGroup;

        return null;
      }
    }

    /// <summary>
    /// True when the view buttons sit at the bottom. In that case group 0 holds the main view and
    /// takes the MainViewSpace share (see SetMainViewSpace).
    /// </summary>
    private bool MainViewIsUpper
    {
      get { return supportSplittedLayout.ViewButtonsPosition == Alignment.Bottom; }
    }

    private BaseDocumentCollection ShownDocuments
    {
      get { return tabbedView.Documents; }
    }

    protected Dictionary<IDocumentView, Document> OpenedViews
    {
      get { return openedViews; }
    }

    /// <summary>
    /// Can be called again for another document: it first removes and disposes every existing
    /// wrapper and empties the maps. BeginInitialize makes IsLoading true, so the OpenView calls
    /// below only queue views; EndInitialize in the finally block creates them and activates the
    /// initial view, even when scanning fails.
    /// </summary>
    public void Initialize(IDocument newDocument)
    {
      // Always removes index 0 until nothing is left, disposing each wrapper after it leaves the
      // view.
      while (tabbedView.Controller.View.Documents.Count > 0)
      {
        Control control = tabbedView.Controller.View.Documents[0].Control;
        tabbedView.Controller.View.RemoveDocument(control);
        control.Dispose();
      }
      if (openedViews != null)
        openedViews.Clear();
      if (viewsToOpen != null)
        viewsToOpen.Clear();                    
      BeginInitialize();
      
      
      document = newDocument;
      supportSplittedLayout = document as ISupportSplittedLayout;
      supportStatusbar = document as ISupportStatusBar;
      // A single-view document without splitted support gets no bar manager, toolbar or menu.
      if (document.Views.Count > 1 || supportSplittedLayout != null)
      {        
        InitializeBarManager();        
        // A splitted document that has no views yet builds its buttons later, when ViewsCreated
        // fires.
        if (supportSplittedLayout != null && document.Views.Count == 0)          
        {
          supportSplittedLayout.ViewsCreated += new EventHandler(document_ViewsCreated);
        }
        if (supportSplittedLayout != null)
          supportSplittedLayout.ViewChanged += new EventHandler<EventArgs<IDocumentView>>(supportSplittedLayout_ViewChanged);
      }              

      try
      {

        // Searching initial view
        IDocumentView initial = null;
        // Example: views A (visible), B (visible, named by InitialView) and C (hidden) give
        // initial = A and initialView = B, and queue A and B; C is skipped.
        foreach (IDocumentView docView in document.Views)
        {
          if (docView.Visible && docView.Control != null)
          {
            if (document.InitialView == docView.Name)
              initialView = docView;
            if (initial == null)
              initial = docView;
            OpenView(docView);
          }
        }

        // If no visible view matched InitialView, the first visible view is used; if none is
        // visible, Views[0] is queued even though it is hidden or has no control yet.
        if (initialView == null)
        {
          if (initial == null && document.Views.Count > 0)
          {
            initial = document.Views[0];
            OpenView(initial);
          }
          initialView = initial;
        }        

        // The main view must be in the queue, because OpenInitialViews throws in the splitted
        // layout when it is missing.
        if (MainView != null && !viewsToOpen.Contains(MainView))
          OpenView(MainView);
      }
      finally
      {
        EndInitialize();
      }
    }
            
    /// <summary>
    /// While loading, the view is only queued. Otherwise its control must exist, and the main view
    /// can only be reshown, never opened fresh. An already opened view goes to ShowOpenedView; a
    /// new one gets a wrapper document, which in the splitted layout is placed in the subview
    /// group, selected and sized. Redraw stays suspended until the next asynchronous resume.
    /// </summary>
    public void OpenView(IDocumentView view)
    {
      if (IsLoading)
      {
        if (viewsToOpen == null)
          viewsToOpen = new List<IDocumentView>();
        viewsToOpen.Add(view);
        return;
      }
      if (view.Control == null)
        throw new InvalidOperationException("Control is NULL");
      if (view == MainView && !openedViews.ContainsKey(view))
        throw new InvalidOperationException("MainView cannot be opened (it cannot be closed)");
      

      if (openedViews.ContainsKey(view))
        ShowOpenedView(view);
      else
      {
        this.SupressRedraw();
        if (ViewLayout == ViewLayout.Normal)
        {
          AddViewDocument(view);
          ActivateDocument(view);
          ShowViewButton(view, true);
        }
        else
        {
          // Decided before AddViewDocument runs, because that call may create the second group.
          // When there is one group, the || stops evaluation before SubviewGroup is read.
          bool addFirstSubView = tabbedView.DocumentGroups.Count == 1 || !SubviewGroup.Visible;
          tabbedView.BeginUpdate();
          try
          {
            if (tabbedView.DocumentGroups.Count == 2 && !SubviewGroup.Visible)
              SubviewGroup.Visible = true;

            AddViewDocument(view);
            tabbedView.Controller.Select(openedViews[view]);                        

            // The first subview, or a subview shown in a hidden group, needs the group heights
            // reapplied from MainViewSpace.
            if (addFirstSubView)
              SetMainViewSpace();
          }
          finally
          {
            tabbedView.EndUpdate();
          }
          ActivateDocument(view);
          ShowViewButton(view, true);
          UpdateShowAdditionalViewsButton();
        }
      }
    }

    /// <summary>
    /// Hides the view and its button but keeps its document in openedViews. In the splitted layout
    /// the main view cannot be closed: another visible subview becomes active, and when none is
    /// left the subview group is hidden. In the normal layout the first visible opened view becomes
    /// active.
    /// </summary>
    public void CloseView(IDocumentView view)
    {
      if (view == MainView && this.ViewLayout == ViewLayout.Splitted)
        throw new InvalidOperationException();
      view.Visible = false;
      ShowViewButton(view, false);

      if (ViewLayout == ViewLayout.Splitted)
      {
        IDocumentView visibleView = GetVisibleView(false);
        if (visibleView != null)
          ActiveView = visibleView;
        else
          ShowAdditionalViews(false);
      }
      else
        ActiveView = GetVisibleView(true);

      UpdateViewButtons();
      UpdateShowAdditionalViewsButton();
    }

    /// <summary>
    /// Makes the selected subview the main view. The old main document is moved into the other
    /// group, MainView swaps the toolbar buttons, and the groups are rebuilt for the current button
    /// position. MainViewSpace is then inverted, for example 70 becomes 30, so the new main view
    /// gets the share the old subview had. Both updates are nested so the rearrangement is applied
    /// once.
    /// </summary>
    internal void SwapMainAndSubView()
    {
      if ((this.ViewLayout == ViewLayout.Normal) || !supportSplittedLayout.CanSwapViews)
        throw new InvalidOperationException("Cannot swap views");
      if (Document.Views.Count < 2)
        throw new InvalidOperationException("Cannot swap less than 2 views");
      
      Document prevViewsDocGroup = openedViews[MainView];
      IDocumentView prevMainView = MainView;
      Document prevSubview = SubviewGroup.SelectedDocument;
      bool mainViewIsActive = tabbedView.ActiveDocument == prevViewsDocGroup;
      tabbedView.BeginUpdate();
      tabbedView.Manager.BeginUpdate();
      try
      {
        MoveToNextDocumentGroup(prevViewsDocGroup);
        MainView = (IDocumentView)prevSubview.Tag;
        // With the main view on top, every other document moves out of the main group; the old
        // main view is activated first, and the new main view is activated after it only if it was
        // the subview that had been active.
        if (MainViewIsUpper)
        {
          SeparateMainView();
          ActivateDocument(prevMainView);
          if (!mainViewIsActive)
            ActivateDocument(MainView);
        }
        else
          tabbedView.Controller.CreateNewDocumentGroup(prevViewsDocGroup, Orientation.Horizontal);

        supportSplittedLayout.MainViewSpace = 100 - supportSplittedLayout.MainViewSpace;
        SetMainViewSpace();
      }
      finally
      {
        tabbedView.Manager.EndUpdate();
        tabbedView.EndUpdate();
      }
      UpdateViewButtons();
    }

    /// <summary>
    /// Command buttons are refreshed whenever focus enters, because their enabled state depends on
    /// the current document and view.
    /// </summary>
    protected override void OnEnter(EventArgs e)
    {
      base.OnEnter(e);
      UpdateCommandButtons();
    }

    /// <summary>
    /// Redraw is switched off before the handle is created, so the first layout passes are not
    /// painted one by one.
    /// </summary>
    protected override void CreateHandle()
    {
      SupressRedraw();
      base.CreateHandle();     
    }
    
    /// <summary>
    /// The cast requires the window service to be a WindowService; oldVisibleViews is null for
    /// documents without splitted support.
    /// </summary>
    protected virtual void OnActiveViewChanged(IList<IDocumentView> oldVisibleViews, IDocumentView oldActiveView, IDocumentView newView)
    {
      ((WindowService)ServiceManager.Windows).OnWindowActiveViewChanged(document.Window, newView, oldActiveView, oldVisibleViews);
    }
    
    /// <summary>
    /// Moves the MdiActivate subscription from the previous float form to the new parent, so that
    /// activating a floating form puts focus back on the active view.
    /// </summary>
    protected override void OnParentChanged(EventArgs e)
    {
      if (subscribedParent != null)
        subscribedParent.MdiActivate -= new EventHandler(DocumentHostControl_ParentMdiActivate);
      var parent = this.Parent as BaseFloatDocumentForm;
      subscribedParent = parent;
      if (parent != null)
        parent.MdiActivate += new EventHandler(DocumentHostControl_ParentMdiActivate);
      base.OnParentChanged(e);
    }

    #region Private methods
    /// <summary>
    /// Returns, in document order, the views whose toolbar link is visible and whose item is always
    /// shown, optionally leaving out the main view. It needs both supportSplittedLayout and the
    /// toolbar to exist.
    /// </summary>
    private List<IDocumentView> GetVisibleViewButtons(bool useMainView)
    {
      List<IDocumentView> list = new List<IDocumentView>();
      IDocumentView mainView = supportSplittedLayout.MainView;
      foreach (IDocumentView docView in document.Views)
        if (useMainView || docView != mainView)
          foreach (BarItemLink link in toolBar.ItemLinks)
            if (link.Item.Tag == docView && link.Visible && link.Item.Visibility == DevExpress.XtraBars.BarItemVisibility.Always)
            {
              list.Add(docView);
              break;
            }
      return list;
    }

    /// <summary>
    /// Returns opened views that are Visible, in openedViews enumeration order, optionally without
    /// the main view.
    /// </summary>
    private List<IDocumentView> GetVisibleViews(bool useMainView)
    {
      List<IDocumentView> list = new List<IDocumentView>();
      IDocumentView mainView = MainView;
      foreach (IDocumentView docView in openedViews.Keys)
        if (docView.Visible)
          if (useMainView || docView != mainView)
            list.Add(docView);
      return list;
    }

    /// <summary>
    /// Returns the first opened view, in openedViews enumeration order, that is visible and has a
    /// control, or null when there is none.
    /// </summary>
    private IDocumentView GetVisibleView(bool useMainView)
    {
      IDocumentView mainView = MainView;
      foreach (IDocumentView docView in openedViews.Keys)
        if (docView.Visible && docView.Control != null)
          if (useMainView || docView != mainView)
            return docView;
      return null;
    }

    private void BeginInitialize()
    {
      viewsOpening++;
    }

    /// <summary>
    /// Only the outermost call (viewsOpening == 1) builds buttons, creates the queued documents and
    /// activates the initial view; the finally block always lowers the counter. Because IsLoading
    /// is still true here, SetNewActiveView skips the cancellation check.
    /// </summary>
    protected virtual void EndInitialize()
    {
      try
      {
        if (viewsOpening == 1)
        {
          // A splitted document with no views gets its buttons later from the ViewsCreated
          // handler.
          if (supportSplittedLayout == null || Document.Views.Count > 0)
            InitializeButtons();
          if (viewsToOpen != null)
            OpenInitialViews();

          // When the document asked for an InitialView other than the one chosen, activation is
          // suppressed inside the document manager while the chosen view is made active.
          if (!String.IsNullOrEmpty(document.InitialView) && document.InitialView != initialView.Name)
          {
            this.documentManager.SuppressActivation();
            try
            {
              SetNewActiveView(null, initialView);
            }
            finally
            {
              this.documentManager.ResumeActivation();
            }
          }
          else if (initialView != null)            
            SetNewActiveView(null, initialView);

          initialView = null;
        }
      }
      finally
      {
        viewsOpening--;
      }
    }

    /// <summary>
    /// Splits the container height between the two groups by the MainViewSpace percentage. Example:
    /// height 600 and MainViewSpace 70 give 600 / 100 * 70 = 420 and 180; with the main view on
    /// top, group 0 gets 420 and group 1 gets 180, otherwise the other way round. It assumes two
    /// groups exist.
    /// </summary>
    private void SetMainViewSpace()
    {
      if (supportSplittedLayout != null)
      {
        tabbedView.BeginUpdate();
        try
        {
          int height = (int)(tabbedView.Manager.ContainerControl.Height / 100f * supportSplittedLayout.MainViewSpace);
          int secondHeight = tabbedView.Manager.ContainerControl.Height - height;
          tabbedView.DocumentGroups[1].GroupLength = MainViewIsUpper ? secondHeight : height;
          tabbedView.DocumentGroups[0].GroupLength = MainViewIsUpper ? height : secondHeight;
        }
        finally
        {
          tabbedView.EndUpdate();
        }
      }
    }

    /// <summary>
    /// The view must already be opened; a missing key throws KeyNotFoundException.
    /// </summary>
    private void ActivateDocument(IDocumentView docView)
    {
      var doc = openedViews[docView];
      tabbedView.ActivateDocument(doc.Control);
    }

    /// <summary>
    /// Ensures a new document ends up in the subview group. With one group, the new document is
    /// split off when the main view is on top, otherwise the main document is split off; with two
    /// groups, the document is moved only if it is not already in the subview group.
    /// </summary>
    private void CorrectDocumentGroup(Document newDoc)
    {
      if (tabbedView.DocumentGroups.Count == 1)
      {
        if (MainViewIsUpper)
          tabbedView.Controller.CreateNewDocumentGroup(newDoc, Orientation.Horizontal);
        else
          tabbedView.Controller.CreateNewDocumentGroup(openedViews[MainView], Orientation.Horizontal);
      }
      else if (newDoc.Parent != SubviewGroup)
        MoveToNextDocumentGroup(newDoc);
    }

    /// <summary>
    /// In the splitted layout the main document is created first, so it lands in the first group.
    /// If the main view is the only queued view, the first other visible view is added too, which
    /// requires IsMainViewProminent. Subviews are then created and put in the second group when the
    /// main view is on top; when it is below, the main document is split off afterwards. A
    /// prominent main view leaves the subview group hidden.
    /// </summary>
    private void OpenInitialViews()
    {
      if (ViewLayout == ViewLayout.Splitted)
      {
        if (!viewsToOpen.Contains(MainView))
          throw new InvalidOperationException("ViewsToOpen doesn't contain main view");

        Document mainViewDoc = CreateViewDocument(MainView);
        if (viewsToOpen.Count == 1)
        {
          foreach (IDocumentView docView in Document.Views)
            if (docView != viewsToOpen[0] && docView.Visible)
            {
              if (!supportSplittedLayout.IsMainViewProminent)
                throw new InvalidOperationException();
              viewsToOpen.Add(docView);
              break;
            }
        }
        foreach (IDocumentView docView in viewsToOpen)
          if (docView != MainView)
          {
            Document doc = CreateViewDocument(docView);
            if (MainViewIsUpper)
            {
              if (tabbedView.DocumentGroups.Count == 1)
                tabbedView.Controller.CreateNewDocumentGroup(doc, Orientation.Horizontal);
              else if (doc.Parent == tabbedView.DocumentGroups[0])
                MoveToNextDocumentGroup(doc);
            }
          }

        if (viewsToOpen.Count > 1)
        {
          if (!MainViewIsUpper)
            tabbedView.Controller.CreateNewDocumentGroup(mainViewDoc, Orientation.Horizontal);

          if (supportSplittedLayout.IsMainViewProminent)
            ShowAdditionalViews(false);
          else
            UpdateShowAdditionalViewsButton();
        }
      }
      else
        foreach (IDocumentView docView in viewsToOpen)
          CreateViewDocument(docView);

      UpdateToolbarVisibility();                    
    }

    /// <summary>
    /// Walks up to the ancestor directly under the main window (or the topmost parent), turns its
    /// redraw off and posts ResumeRedraw with BeginInvoke, so the resume runs after the current
    /// message. The counter gets one for that posted resume plus each manager's PatchCount.
    /// Example: PatchCount 2 and no studio service give 3, so the posted resume and two
    /// DelayedUiOpertationProcessed events bring it back to zero.
    /// </summary>
    private void BeginNonLinearUiSuspend()
    {
      if (this.suspendProcessing)
        return;

      uiSuspendCount++;

      suspendProcessing = true;
      try
      {
        Control parent = this;
        while (parent.Parent != null && parent.Parent.Handle != ServiceManager.MainWindow.Handle)
          parent = parent.Parent;

        suspendedHandle = parent.Handle;
        var studioWindowService = ServiceManager.Windows as StudioWindowService;
        if (studioWindowService != null)
        {
          var documentManager = (studioWindowService.DocumentManager as DocumentManagerWithNotifications);
          documentManager.UiOpertationDelayed += new EventHandler(manager_UiOpertationDelayed);
          documentManager.DelayedUiOpertationProcessed += new EventHandler(manager_DelayedUiOpertationProcessed);
          uiSuspendCount += documentManager.PatchCount;
        }

        this.documentManager.UiOpertationDelayed += new EventHandler(manager_UiOpertationDelayed);
        this.documentManager.DelayedUiOpertationProcessed += new EventHandler(manager_DelayedUiOpertationProcessed);
        uiSuspendCount += this.documentManager.PatchCount;

        UnsafeNativeMethods.SendMessage(suspendedHandle, WM_SETREDRAW, 0, 0);
        ServiceManager.AsyncOperations.Target.BeginInvoke((MethodInvoker)ResumeRedraw, null);
      }
      finally
      {
        suspendProcessing = false;
      }
    }


    /// <summary>
    /// Unsubscribes from both managers, reports the window as ready and refreshes the command
    /// buttons, then turns redraw back on. The ancestor's whole tree is invalidated and painted at
    /// once. Clearing suspendedHandle tells Dispose that no suspension is pending.
    /// </summary>
    private void EndNonLinearSuspendUi()
    {
      var windowService = ServiceManager.Windows as WindowService;
      var studioWindowService = windowService as StudioWindowService;
      if (studioWindowService != null)
      {
        var documentManager = (studioWindowService.DocumentManager as DocumentManagerWithNotifications);
        documentManager.UiOpertationDelayed -= new EventHandler(manager_UiOpertationDelayed);
        documentManager.DelayedUiOpertationProcessed -= new EventHandler(manager_DelayedUiOpertationProcessed);
      }

      if (Document != null)
      {
        windowService.OnWindowReady(Document.Window);
        UpdateCommandButtons();
      }

      this.documentManager.UiOpertationDelayed -= new EventHandler(manager_UiOpertationDelayed);
      this.documentManager.DelayedUiOpertationProcessed -= new EventHandler(manager_DelayedUiOpertationProcessed);

      UnsafeNativeMethods.SendMessage(suspendedHandle, WM_SETREDRAW, 1, 0);
      UnsafeNativeMethods.RedrawWindow(suspendedHandle, IntPtr.Zero, IntPtr.Zero,
        RDW_INVALIDATE | RDW_ALLCHILDREN);
      UnsafeNativeMethods.RedrawWindow(suspendedHandle, IntPtr.Zero, IntPtr.Zero,
        RDW_INTERNALPAINT | RDW_ALLCHILDREN | RDW_UPDATENOW);

      suspendedHandle = IntPtr.Zero;
    }

    /// <summary>
    /// Starts a suspension only when none is pending; calls made while one is active add nothing to
    /// the count.
    /// </summary>
    internal void SupressRedraw()
    {
      if (uiSuspendCount == 0)
        BeginNonLinearUiSuspend();
    }

    /// <summary>
    /// Pre-decrement: the call that takes the count from 1 to 0 ends the suspension.
    /// </summary>
    private void ResumeRedraw()
    {
      if (--uiSuspendCount == 0)
        EndNonLinearSuspendUi();
    }

    private void manager_DelayedUiOpertationProcessed(object sender, EventArgs e)
    {
      ResumeRedraw();
    }

    /// <summary>
    /// Each operation a manager delays keeps redraw off until its matching processed event calls
    /// ResumeRedraw.
    /// </summary>
    private void manager_UiOpertationDelayed(object sender, EventArgs e)
    {
      uiSuspendCount++;
    }

    /// <summary>
    /// Wraps the view's control in a ContainerControl so it can fill the tab. A view without a
    /// control gets an empty wrapper named FakeControlName, which ShowOpenedView fills later. The
    /// Tag links the tabbed Document back to its view, and the dictionary Add throws if the view
    /// was already opened.
    /// </summary>
    private Document CreateViewDocument(IDocumentView view)
    {
      Control wrappedControl = new ContainerControl();
      if (view.Control != null)
      {
        wrappedControl.Name = WrapperControlName;
        wrappedControl.Controls.Add((Control)view.Control);
        wrappedControl.Controls[0].Dock = DockStyle.Fill;
      }
      else
        wrappedControl.Name = FakeControlName;

      Document doc;
      var propertyProvider = wrappedControl as IPropertyProvider;
      // The IsInitializing property is set only when the wrapper reports it as supported, and the
      // finally block resets it even if AddDocument fails.
      bool canWrappedControlInitializing = propertyProvider != null && propertyProvider.IsPropertySupported("IsInitializing");
      try
      {
        if (canWrappedControlInitializing)
          propertyProvider.SetProperty("IsInitializing", true);
        doc = (Document)tabbedView.Controller.AddDocument(wrappedControl);
      }
      finally
      {
        if (canWrappedControlInitializing)
          propertyProvider.SetProperty("IsInitializing", false);
      }

      doc.Tag = view;

      openedViews.Add(view, doc);
      return doc;
    }

    /// <summary>
    /// Documents cannot be closed, docked or floated, and tab headers and header buttons are
    /// hidden, so view switching goes through this control's toolbar, menu and commands. The
    /// splitter and activation events keep MainViewSpace and the window's active view in step with
    /// the tabbed view.
    /// </summary>
    private void InitializeComponents()
    {
      pnTabs = new ButtonsContainer();

      barAndDockingController = new StyledBarAndDockingController();
      barAndDockingController.PropertiesBar.AllowLinkLighting = false;
      barAndDockingController.PaintStyleName = CustomPaintStyles.NoBordersTabPaintStyle;

      pnTabs.SuspendLayout();      
      SuspendLayout();

      //
      //pnTabs
      //
      pnTabs.Dock = DockStyle.Fill;
      pnTabs.ReleaseFocus += new EventHandler(pnTabs_ReleaseFocus);      

      // 
      // tabbedView
      // 
      tabbedView = new CustomTabbedView();
      tabbedView.AllowResetLayout = DefaultBoolean.False;
      tabbedView.DocumentProperties.AllowClose = false;
      tabbedView.DocumentProperties.AllowDock = false;
      tabbedView.DocumentProperties.AllowDockFill = false;
      tabbedView.DocumentProperties.AllowFloat = false;
      tabbedView.DocumentGroupProperties.ClosePageButtonShowMode = ClosePageButtonShowMode.InAllTabPageHeaders;
      tabbedView.DocumentGroupProperties.HeaderButtonsShowMode = TabButtonShowMode.Never;
      tabbedView.DocumentGroupProperties.ShowTabHeader = false;
      tabbedView.UseDocumentSelector = DefaultBoolean.False;
      tabbedView.SplitterChanged += new EventHandler(tabbedView_SplitterChanged);
      tabbedView.DocumentActivating += new DevExpress.XtraBars.Docking2010.Views.DocumentEventHandler(tabbedView_DocumentActivating);
      tabbedView.DocumentActivated += new DevExpress.XtraBars.Docking2010.Views.DocumentEventHandler(tabbedView_DocumentActivated);
      // 
      // documentManager
      // 
      documentManager = new CustomNativeDocumentManager();      
      // The view, controller and container are assigned inside one update, so the manager is
      // configured in a single step.
      documentManager.BeginUpdate();      
      documentManager.View = tabbedView;      
      documentManager.BarAndDockingController = barAndDockingController;
      documentManager.ContainerControl = pnTabs;
      documentManager.EndUpdate();

      //
      // DocumentHostControl
      //      
      Controls.Add(pnTabs);
      pnTabs.ResumeLayout(false);
      pnTabs.PerformLayout();
      ResumeLayout(false);
      PerformLayout();
    }

    /// <summary>
    /// Stores the inverse of show as IsMainViewProminent. Showing opens the next view when no
    /// subview is visible; otherwise it unhides the group, requires VisibleViews to hold exactly
    /// one view, and reopens the selected subview through the document. Hiding requires two groups:
    /// it activates the main view, drops the selected subview from VisibleViews and reports the
    /// change (skipped while loading), and then hides the group.
    /// </summary>
    private void ShowAdditionalViews(bool show)
    {
      supportSplittedLayout.IsMainViewProminent = !show;
      if (show)
      {
        if (GetVisibleView(false) == null)
          OpenNextView(MainView);
        else
        {
          SupressRedraw();
          SubviewGroup.Visible = true;
          if (supportSplittedLayout.VisibleViews.Count != 1)
            throw new InvalidOperationException();

          IDocumentView docView = (IDocumentView)SubviewGroup.SelectedDocument.Tag;
          Document.OpenView(docView);
        }
        
        SetMainViewSpace();
      }
      else
      {
        if (tabbedView.DocumentGroups.Count < 2)
          throw new InvalidOperationException();

        ActiveView = MainView;
        if (!IsLoading)
        {
          IDocumentView docView = (IDocumentView)SubviewGroup.SelectedDocument.Tag;
          if (supportSplittedLayout.VisibleViews.Contains(docView))
          {
            List<IDocumentView> prevVisibleViews = new List<IDocumentView>(supportSplittedLayout.VisibleViews);
            supportSplittedLayout.VisibleViews.Remove(docView);
            OnActiveViewChanged(prevVisibleViews, activeView, activeView);
          }          
        }
        SubviewGroup.Visible = false;
      }
      UpdateShowAdditionalViewsButton();
      UpdateChangeViewButton();      
    }

    /// <summary>
    /// A visible view with a control is opened or reshown first; setting the window's ActiveView
    /// and then activating its tab follows even for views that cannot be opened.
    /// </summary>
    private void ActivateView(IDocumentView documentView)
    {
      if (documentView.Visible && documentView.Control != null)
        OpenView(documentView);

      document.Window.ActiveView = documentView;
      this.ActivateDocument(documentView);
    }
    #endregion

    #region Protected methods    
    /// <summary>
    /// Asks for cancellation first (unless loading or coming from tab activation), so an
    /// OperationCanceledException leaves nothing changed. VisibleViews is then rebuilt as the main
    /// view plus the selected subview when a visible subview group has a selection. The previous
    /// visible views, or the old view in the normal layout, are passed on so listeners can compare.
    /// </summary>
    protected void SetNewActiveView(IDocumentView oldView, IDocumentView value)
    {
      if (!IsLoading && !onDocumentActivated)
        OnActiveViewChanging(value);

      activeView = value;
      ActivateDocument(value);
      List<IDocumentView> prevVisibleViews = null;
      if (supportSplittedLayout != null)
      {
        prevVisibleViews = new List<IDocumentView>(2);

        if (ViewLayout == ViewLayout.Splitted)
          prevVisibleViews.AddRange(supportSplittedLayout.VisibleViews);
        else if (oldView != null)
          prevVisibleViews.Add(oldView);

        supportSplittedLayout.VisibleViews.Clear();
        supportSplittedLayout.VisibleViews.Add(MainView);
        if (ViewLayout == ViewLayout.Splitted && tabbedView.DocumentGroups.Count == 2 && SubviewGroup != null &&
          SubviewGroup.Visible && SubviewGroup.SelectedItemIndex != -1)
        {
          supportSplittedLayout.VisibleViews.Add((IDocumentView)SubviewGroup.SelectedDocument.Tag);
        }
      }
      document.OnActiveViewChanged(value);
      OnActiveViewChanged(prevVisibleViews, oldView, activeView);
      UpdateViewButtons();
    }

    /// <summary>
    /// Requires splitted-layout support, and requires the tabbed view's active document to belong
    /// to the window's active view. For Normal, the main document is merged back into the other
    /// group and the previously active document is selected. For Splitted, the flag is set first so
    /// that SubviewGroup and ViewLayout already report the split; then the groups are built and a
    /// subview is opened. Afterwards VisibleViews is rebuilt and listeners are notified.
    /// </summary>
    private void SetNewViewLayout(ViewLayout value)
    {
      if (supportSplittedLayout == null)
        throw new InvalidOperationException();
      // Captured before the groups are rearranged, because SubviewGroup depends on the current
      // layout.
      DocumentGroup subview = value == ViewLayout.Normal && tabbedView.DocumentGroups.Count == 2 ? SubviewGroup : null;
      IDocumentView prevActiveView = document.Window.ActiveView;
      Document mainViewDocGroup = openedViews[MainView];
      Document activeViewDocGroup = (Document)tabbedView.ActiveDocument;
      if (activeViewDocGroup.Tag != prevActiveView)
        throw new InvalidOperationException();
      tabbedView.BeginUpdate();
      List<IDocumentView> prevVisibleViews;
      try
      {
        if (value == ViewLayout.Normal)
        {
          if (tabbedView.DocumentGroups.Count == 2)
          {
            if (!subview.Visible)
              SubviewGroup.Visible = true;
            MoveToNextDocumentGroup(mainViewDocGroup);
            tabbedView.DocumentGroups[0].SetSelected(activeViewDocGroup);
          }
          supportSplittedLayout.IsLayoutActive = value == ViewLayout.Splitted;
        }
        else
        {          
          supportSplittedLayout.IsLayoutActive = value == ViewLayout.Splitted;

          if (ShownDocuments.Count > 1) 
          {
            if (MainViewIsUpper)
            {
              SupressRedraw();
              SeparateMainView();
              if (activeViewDocGroup != mainViewDocGroup)
                tabbedView.DocumentGroups[1].SetSelected(activeViewDocGroup);               
            }
            else
              tabbedView.Controller.CreateNewDocumentGroup(mainViewDocGroup, Orientation.Horizontal);
            
            // The additional view is the active view if it is not the main view; otherwise it is
            // the first visible subview. If neither exists, the next view is opened, and if none
            // can be opened the subview group is hidden.
            IDocumentView additionalView = null;
            if (activeViewDocGroup != mainViewDocGroup)            
              additionalView = (IDocumentView)activeViewDocGroup.Tag;            
            else
              additionalView = GetVisibleView(false);
            if (additionalView != null)
              Document.OpenView(additionalView);
            else if (!OpenNextView(prevActiveView))
              ShowAdditionalViews(false);
          }
          else
          {
            // With a single shown document that document must be the main view's; a second view is
            // then opened to fill the subview group.
            if (activeViewDocGroup != mainViewDocGroup)
              throw new InvalidOperationException();

            OpenNextView(prevActiveView);
          }
          
        }
        ShowViewButton(MainView, true);
        ActivateDocument(prevActiveView);
        openedViews[prevActiveView].Control.Focus();
      }
      finally
      {
        tabbedView.EndUpdate();
        // Rearranging the groups can change the active view, so the previous one is activated
        // again if it is no longer active.
        if (ActiveView != prevActiveView)
          ActivateView(prevActiveView);        
      }
      UpdateViewButtons();
      UpdateChangeViewButton();
      prevVisibleViews = new List<IDocumentView>(supportSplittedLayout.VisibleViews);
      supportSplittedLayout.VisibleViews.Clear();
      supportSplittedLayout.VisibleViews.Add(MainView);
      if (value == ViewLayout.Splitted && tabbedView.DocumentGroups.Count == 2)
        supportSplittedLayout.VisibleViews.Add((IDocumentView)SubviewGroup.SelectedDocument.Tag);
      OnActiveViewChanged(prevVisibleViews, activeView, activeView);
      UpdateShowAdditionalViewsButton();
    }
    
    /// <summary>
    /// Throws for documents with fewer than two views. It prefers an opened visible view other than
    /// the given one, then falls back to the first visible view button, and opens the view through
    /// the document. Returns false when no candidate exists.
    /// </summary>
    private bool OpenNextView(IDocumentView oldActiveView)
    {
      if (Document.Views.Count < 2)
        throw new InvalidOperationException("Cannot split single view");

      IDocumentView opened = null;
      foreach (IDocumentView docView in openedViews.Keys)
        if (docView.Visible && docView != oldActiveView)
        {
          opened = docView;
          break;
        }

      if (opened == null)
      {
        List<IDocumentView> viewButtons = GetVisibleViewButtons(true);
        foreach (IDocumentView view in viewButtons)
          if (view != oldActiveView)
          {
            opened = view;
            break;
          }
      }

      if (opened != null)
      {
        Document.OpenView(opened);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Moves every document except the main one into the second group, creating that group from the
    /// first document moved. The visible subview is swapped to the end of the array, so it is the
    /// last document moved.
    /// </summary>
    private void SeparateMainView()
    {
      Document[] documents = new Document[ShownDocuments.Count];
      ShownDocuments.CopyTo(documents, 0);      
      IDocumentView subView = GetVisibleView(false);
      for (int i = 0; i < documents.Length; i++)
        if ((IDocumentView)documents[i].Tag == subView)
        {
          Document doc = documents[i];
          documents[i] = documents[documents.Length - 1];
          documents[documents.Length - 1] = doc;
          break;
        }

      for (int i = 0; i < documents.Length; i++)
        if (documents[i] != openedViews[MainView])
        {
          if (tabbedView.DocumentGroups.Count == 1)
            tabbedView.Controller.CreateNewDocumentGroup(documents[i], Orientation.Horizontal);
          else
            MoveToNextDocumentGroup(documents[i]);
        }
    }

    /// <summary>
    /// Requires exactly two groups. The flag is true for a document in group 0, so it moves to the
    /// next group, and false otherwise, so the document always ends up in the other group.
    /// </summary>
    private void MoveToNextDocumentGroup(Document doc)
    {
      if (tabbedView.DocumentGroups.Count != 2)
        throw new InvalidOperationException("Cannot move document");
      tabbedView.Manager.BeginUpdate();
      try
      {
        bool isFirst = (tabbedView.DocumentGroups.IndexOf(doc.Parent) == 0);
        tabbedView.Controller.MoveToDocumentGroup(doc, isFirst);
      }
      finally
      {
        tabbedView.Manager.EndUpdate();
      }
    }

    /// <summary>
    /// A wrapper created empty now receives the view's control. In the normal layout the tab is
    /// just activated. In the splitted layout a subview unhides and resizes the subview group when
    /// needed, sizes the host two levels above the view control to full width and the group height,
    /// and selects it; VisibleViews is rebuilt and reported only when it lacks the main view or the
    /// selected subview.
    /// </summary>
    private void ShowOpenedView(IDocumentView view)
    {
      Document doc = openedViews[view];
      if (doc.Control.Name == FakeControlName)
      {
        this.SupressRedraw();
        doc.Control.Name = WrapperControlName;
        Control viewControl = (Control)view.Control;
        doc.Control.Controls.Add(viewControl);
        viewControl.Dock = DockStyle.Fill;
      }
      if (ViewLayout == ViewLayout.Normal)
        ActivateDocument(view);
      else
      {
        if (view != MainView)
        {
          if (tabbedView.DocumentGroups.Count == 2 && !SubviewGroup.Visible)
          {
            SubviewGroup.Visible = true;
            SetMainViewSpace();
          }

          ((Control)view.Control).Parent.Parent.Size = new Size(ClientSize.Width, SubviewGroup.GroupLength);

          tabbedView.Controller.Select(doc);
          
          if (!supportSplittedLayout.VisibleViews.Contains(MainView) || !supportSplittedLayout.VisibleViews.Contains((IDocumentView)SubviewGroup.SelectedDocument.Tag))
          {
            List<IDocumentView> prevVisibleViews = new List<IDocumentView>(supportSplittedLayout.VisibleViews);
            supportSplittedLayout.VisibleViews.Clear();
            supportSplittedLayout.VisibleViews.Add(MainView);
            supportSplittedLayout.VisibleViews.Add((IDocumentView)SubviewGroup.SelectedDocument.Tag);
            OnActiveViewChanged(prevVisibleViews, activeView, activeView);
          }
        }
      }
      ShowViewButton(view, true);
      UpdateShowAdditionalViewsButton();
    }

    /// <summary>
    /// The new document is put in the right group inside the same update as its creation.
    /// </summary>
    private void AddViewDocument(IDocumentView view)
    {
      tabbedView.BeginUpdate();
      try
      {
        var doc = CreateViewDocument(view);
        if (ViewLayout == ViewLayout.Splitted)
          CorrectDocumentGroup(doc);
      }
      finally
      {
        tabbedView.EndUpdate();
      }
    }

    /// <summary>
    /// Asks the document whether the change may happen, always while loading with a pending initial
    /// view and otherwise only for a different view. A veto throws OperationCanceledException only
    /// in the normal layout; in the splitted layout it is ignored.
    /// </summary>
    protected virtual void OnActiveViewChanging(IDocumentView newView)
    {
      if (newView != null && ((IsLoading && initialView != null) || activeView != newView))
      {
        bool cancel = false;
        this.document.OnActiveViewChanging(newView, ref cancel);

        if (cancel && ViewLayout == ViewLayout.Normal)
          throw new OperationCanceledException();
      }
    }
    #endregion    

    #region Event handlers
    /// <summary>
    /// Deferred button building for splitted documents whose views did not exist when Initialize
    /// ran.
    /// </summary>
    void document_ViewsCreated(object sender, EventArgs e)
    {
      InitializeButtons();
    }

    void supportSplittedLayout_ViewChanged(object sender, EventArgs<IDocumentView> e)
    {
      UpdateViewButton(e.Value);
    }

    /// <summary>
    /// Runs once: the first window activation after Initialize removes this subscription, and the
    /// buttons are refreshed only when the activated window is this document's.
    /// </summary>
    void Windows_WindowActivated(IWindow window)
    {
      if (this.document == null)
        return;
      ServiceManager.Windows.WindowActivated -= new WindowEventHandler(Windows_WindowActivated);
      if (this.document.Window == window)
        Documents_DocumentChanged(document);
    }
    
    private void Documents_DocumentSaved(IDocument document, string oldMoniker)
    {
      Documents_DocumentChanged(document);
    }

    private void Documents_DocumentChanged(IDocument document)
    {
      if (document == this.document)
        UpdateCommandButtons();
    }

    /// <summary>
    /// Gives the document a chance to veto activation before the tabbed view switches tabs.
    /// </summary>
    private void tabbedView_DocumentActivating(object sender, DevExpress.XtraBars.Docking2010.Views.DocumentEventArgs e)
    {
      OnActiveViewChanging((IDocumentView)e.Document.Tag);
    }

    /// <summary>
    /// Ignored while loading. For a view with a control, the window's ActiveView is set with
    /// onDocumentActivated raised, so SetNewActiveView does not ask for cancellation again.
    /// </summary>
    private void tabbedView_DocumentActivated(object sender, DevExpress.XtraBars.Docking2010.Views.DocumentEventArgs e)
    {
      if (IsLoading)
        return;

      IDocumentView docView = (IDocumentView)e.Document.Tag;
      if (docView != null && docView.Control != null)
      {        
        onDocumentActivated = true;
        try
        {
          document.Window.ActiveView = docView;
        }
        finally
        {
          onDocumentActivated = false;
        }
      }
    }

    /// <summary>
    /// Stores the main group's share of the container height as a percentage. Example: a main group
    /// of 420 in a 600 container gives 70.
    /// </summary>
    private void tabbedView_SplitterChanged(object sender, EventArgs e)
    {
      if (this.ViewLayout == ViewLayout.Splitted)
        supportSplittedLayout.MainViewSpace = (int)((float)openedViews[MainView].Parent.GroupLength / (float)tabbedView.Manager.ContainerControl.Height * 100f);
    }
    
    /// <summary>
    /// Focuses the active view when the floating parent form is activated, unless focus is already
    /// inside it.
    /// </summary>
    private void DocumentHostControl_ParentMdiActivate(object sender, EventArgs e)
    {
      if (this.ActiveView != null && !((Control)this.ActiveView.Control).ContainsFocus)
        ((Control)this.ActiveView.Control).Focus();
    }

    private void Documents_ActiveDocumentChanged(object sender, EventArgs e)
    {
      if (ServiceManager.Documents.ActiveDocument == this.Document)
        this.UpdateCommandButtons();
    }

    private void pnTabs_ReleaseFocus(object sender, EventArgs e)
    {
      if (ActiveView != null && !((Control)ActiveView.Control).ContainsFocus)
        ((Control)ActiveView.Control).Focus();
    }
    #endregion

    #region ICommandTarget Members

    /// <summary>
    /// An empty context: this target registers no shortcuts of its own.
    /// </summary>
    public string ShortcutContext
    {
      get { return String.Empty; }
    }
    #endregion

    #region Commands

    /// <summary>
    /// Handlers cannot be registered on this target; commands are handled directly in UpdateCommand
    /// and InvokeCommand.
    /// </summary>
    public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// ShowHideAdditionalViews is visible only when additional views can be hidden and the splitted
    /// layout is active, and enabled only when its toolbar button is too. Because &amp;&amp; stops
    /// evaluation when Visible is false, the button, which may not exist, is read only after that
    /// check. Other commands go to the document when it is a command target.
    /// </summary>
    public CommandStatus UpdateCommand(ICommand command, object instance)
    {
      if (command.Name == "ShowHideAdditionalViews")
      {
        command.Visible = supportSplittedLayout != null && supportSplittedLayout.CanHideAdditionalViews &&
          supportSplittedLayout.IsLayoutActive;
        command.Enabled = command.Visible && btnShowAdditionalViews.Enabled;
        return CommandStatus.Supported;
      }
      else
      {
        var iDocumentAsTarget = Document as ICommandTarget;
        return iDocumentAsTarget != null ? iDocumentAsTarget.UpdateCommand(command, null) : CommandStatus.NotHandled;
      }
    }

    public CommandStatus InvokeCommand(ICommand command, object instance)
    {
      if (command.Name == "ShowHideAdditionalViews")
      {
        ShowHideAdditionalViews();
        return CommandStatus.Supported;
      }
      else
        return CommandStatus.NotHandled;
    }

    #endregion

    #region Buttons

    /// <summary>
    /// Bars are hosted on the document manager's container, share the styled controller and allow
    /// no customization.
    /// </summary>
    private void InitializeBarManager()
    {
      barManager = new BarManager();
      barManager.Form = ((DocumentManager)documentManager).ContainerControl;
      barManager.AllowCustomization = false;
      barManager.AllowShowToolbarsPopup = false;
      barManager.AllowQuickCustomization = false;
      barManager.Images = ServiceManager.Images.ImageList;
      barManager.Controller = barAndDockingController;
    }

    /// <summary>
    /// The toolbar must come first: the popup menu reuses its layout buttons and attaches to its
    /// dock control.
    /// </summary>
    private void InitializeButtons()
    {
      InitializeToolBar();
      InitializePopupMenu();      
      if (supportSplittedLayout != null)
        InitializeCommandButtons();
    }

    /// <summary>
    /// Builds a bottom panel with one button per command, in Position order, chained left to right.
    /// The panel height is the first button's height plus 8 pixels above and below; example: a
    /// 23-pixel button gives a 39-pixel panel.
    /// </summary>
    private void InitializeCommandButtons()
    {
      ICollection<CommandInfo> cmdInfoCollection = GetCommands(null);
      if (cmdInfoCollection == null || cmdInfoCollection.Count == 0)
        return;

      pnCommands = new PanelControl();
      pnCommands.Size = new Size(100, 100);
      pnCommands.Dock = DockStyle.Bottom;
      Controls.Add(pnCommands);
      int commandHeight = 0;
      
      BaseControl prevButton = null;
      foreach (CommandInfo cmdInfo in cmdInfoCollection)
      {
        prevButton = AddDocumentCommand(cmdInfo, (BaseControl) prevButton);
        if (commandHeight == 0)
        {
          commandHeight = prevButton.Height;
          pnCommands.Height = 8 + 8 + commandHeight;
        }
        pnCommands.Controls.Add(prevButton);
      }
    }
        
    /// <summary>
    /// Items are added in a fixed order: one check item per view, then Hide and Show All when view
    /// visibility can change, then the layout items. popupMenu_BeforePopup depends on this order.
    /// </summary>
    private void InitializePopupMenu()
    {
      if (document.Views.Count <= 1)
        return;

      popupMenu = new PopupMenu(barManager);
      popupMenu.BeforePopup += new System.ComponentModel.CancelEventHandler(popupMenu_BeforePopup);

      foreach (IDocumentView view in document.Views)
      {
        BarButtonItem barItem = new BarButtonItem(barManager, view.Caption, ServiceManager.Images.GetImageIndex(view.ImageId));
        barItem.ButtonStyle = BarButtonStyle.Check;
        barItem.ItemClick += new ItemClickEventHandler(ActivateView_Click);
        barItem.Tag = view;
        popupMenu.AddItem(barItem);
      }

      if (supportSplittedLayout == null || supportSplittedLayout.CanChangeViewVisibility)
      {
        BarButtonItem barItem = new BarButtonItem(barManager, ShellSR.HideCmdText);
        barItem.ItemClick += new ItemClickEventHandler(CloseView_Click);
        popupMenu.AddItem(barItem).BeginGroup = true;                    

        barItem = new BarButtonItem(barManager, ShellSR.ShowAllViews);
        barItem.ItemClick += new ItemClickEventHandler(ShowAllViews_Click);
        popupMenu.AddItem(barItem);          
      }

      if (supportSplittedLayout != null)
      {
        popupMenu.AddItem(btnChangeLayoutToSplitted).BeginGroup = true;
        popupMenu.AddItem(btnChangeLayoutToClassic);
        if (supportSplittedLayout.CanSwapViews)
          popupMenu.AddItem(btnChangeMainView);
        if (supportSplittedLayout.CanHideAdditionalViews)
          popupMenu.AddItem(btnShowAdditionalViews);
      }
      barManager.SetPopupContextMenu(barManager.DockControls[toolBar.DockStyle], popupMenu);
    }

    /// <summary>
    /// The toolbar docks at the top when view buttons are placed at the top, and at the bottom
    /// otherwise. The two layout check items share GroupIndex 10, so only one of them can be
    /// checked at a time.
    /// </summary>
    private void InitializeToolBar()
    {
      if (document.Views.Count <= 1)
        return;

      bool mainViewIsIsolated = supportSplittedLayout != null && supportSplittedLayout.ViewButtonsPosition == Alignment.Top;
      toolBar = new CustomBar();
      barManager.Bars.Add(toolBar);
      toolBar.BarName = "toolBar";
      toolBar.CanDockStyle = mainViewIsIsolated ? BarCanDockStyle.Top : BarCanDockStyle.Bottom;
      toolBar.DockCol = 0;
      toolBar.DockRow = 0;
      toolBar.DockStyle = mainViewIsIsolated ? BarDockStyle.Top : BarDockStyle.Bottom;
      toolBar.OptionsBar.AllowQuickCustomization = false;
      toolBar.OptionsBar.DisableClose = true;
      toolBar.OptionsBar.DisableCustomization = true;
      toolBar.OptionsBar.DrawDragBorder = false;
      toolBar.OptionsBar.UseWholeRow = true;

      this.CreateViewButtons();      

      // Registers a status item type with the paint style before the document adds its custom bar
      // items.
      if (supportStatusbar != null)
      {
        toolBar.Manager.GetController().PaintStyle.ItemInfoCollection.Add(
          new DevExpress.XtraBars.Styles.BarItemInfo("StatusItem", String.Empty, -1, typeof(BarStaticItem), typeof(BarStatusItemLink), typeof(BarStatusLinkViewInfo), new DevExpress.XtraBars.Painters.BarStaticLinkPainter(toolBar.Manager.GetController().PaintStyle), false, false));
        supportStatusbar.SetCustomBarItems(toolBar);
      }
      
      if (supportSplittedLayout != null)
      {        
        //// 
        //// btnChangeLayoutToSplitted
        ////              
        btnChangeLayoutToSplitted = new BarCheckItem(barManager, ViewLayout != ViewLayout.Normal);
        btnChangeLayoutToSplitted.Alignment = BarItemLinkAlignment.Right;
        btnChangeLayoutToSplitted.GroupIndex = 10;
        btnChangeLayoutToSplitted.Caption = ShellSR.ChangeDocumentViewLayoutToSplitText;
        btnChangeLayoutToSplitted.Hint = ShellSR.ChangeDocumentViewLayoutToSplitToolTip;
        btnChangeLayoutToSplitted.ImageIndex = ServiceManager.Images.GetImageIndex(65);
        btnChangeLayoutToSplitted.CheckedChanged += new ItemClickEventHandler(btnChangeLayout_CheckedChanged);
        toolBar.AddItem(btnChangeLayoutToSplitted).BeginGroup = true;
        ////
        ////// btnChangeLayoutToClassic
        ////// 
        btnChangeLayoutToClassic = new BarCheckItem(barManager, ViewLayout == ViewLayout.Normal);
        btnChangeLayoutToClassic.Alignment = BarItemLinkAlignment.Right;
        btnChangeLayoutToClassic.GroupIndex = 10;
        btnChangeLayoutToClassic.Caption = ShellSR.ChangeDocumentViewLayoutToClassicText;
        btnChangeLayoutToClassic.Hint = ShellSR.ChangeDocumentViewLayoutToClassicToolTip;
        btnChangeLayoutToClassic.ImageIndex = ServiceManager.Images.GetImageIndex(64);
        btnChangeLayoutToClassic.CheckedChanged += new ItemClickEventHandler(btnChangeLayout_CheckedChanged);        
        toolBar.AddItem(btnChangeLayoutToClassic);
        //// 
        //// btnShowAdditionalViews
        //// 
        if (supportSplittedLayout.CanHideAdditionalViews)
        {
          btnShowAdditionalViews = new BarButtonItem(barManager, ShellSR.ShowAdditionalViewsText, ServiceManager.Images.GetImageIndex(68));
          btnShowAdditionalViews.Alignment = BarItemLinkAlignment.Right;
          bool additionalViewsExist = false;
          // The button starts enabled only when a visible view other than the main view was queued
          // for opening.
          foreach (IDocumentView view in this.viewsToOpen)
            if (view != this.MainView && view.Visible) 
            {
              additionalViewsExist = true;
              break;
            }
          btnShowAdditionalViews.Enabled = additionalViewsExist;
          btnShowAdditionalViews.Hint = ShellSR.ShowAdditionalViewsText;
          btnShowAdditionalViews.ItemClick += new ItemClickEventHandler(btnShowAdditionalViews_ItemClick);
          toolBar.AddItem(btnShowAdditionalViews);
        }
      }
    }

    private void InitializeStatusBar()
    {
    }

    /// <summary>
    /// The isolated main-view button is created first, which makes it ItemLinks[0], the link that
    /// the MainView setter and the separator below rely on. It is followed by the optional
    /// change-main-view button, the remaining view buttons and the navigation buttons.
    /// </summary>
    private void CreateViewButtons()
    {
      IDocumentView mainView = MainView;
      bool isolateMainView = mainView != null && (supportSplittedLayout == null || supportSplittedLayout.IsMainViewButtonIsolated);
      bool mainViewButtonVisibility = supportSplittedLayout == null || supportSplittedLayout.IsMainViewButtonVisible;

      if (isolateMainView)
        CreateViewButton(mainView);

      if (supportSplittedLayout != null && supportSplittedLayout.CanSwapViews)
        InitializeChangeMainViewButton();        

      this.InitializeSecondaryViewButtons(mainView, isolateMainView, mainViewButtonVisibility);
      this.InitializeMenuNavigationButtons();

      if (isolateMainView)
        toolBar.ItemLinks[1].BeginGroup = true;
    }

    /// <summary>
    /// The handler works on the check items that are visible at click time, because the LINQ query
    /// is evaluated again on each click. Example with three buttons: checked index 2 plus next
    /// gives 3, which wraps to 0; checked index 0 plus previous gives -1, which clicks the last
    /// button; with nothing checked, both buttons click the first one.
    /// </summary>
    private void InitializeMenuNavigationButtons()
    {
      IEnumerable<BarItem> documentViewButtons = GetDocumentViewButtons();

      btNextView = new BarButtonItem(barManager, String.Empty, ServiceManager.Images.GetImageIndex(53), new BarShortcut(Keys.Control | Keys.PageDown));
      btNextView.Hint = ControlsSR.SelectNextViewHint;
      btNextView.Visibility = BarItemVisibility.Always;

      btPreviousView = new BarButtonItem(barManager, String.Empty, ServiceManager.Images.GetImageIndex(52), new BarShortcut(Keys.Control | Keys.PageUp));
      btPreviousView.Hint = ControlsSR.SelectPreviousViewHint;
      btPreviousView.Visibility = BarItemVisibility.Always;

      ItemClickEventHandler navigate = (s, e) =>
      {
        List<BarCheckItem> buttons = documentViewButtons.Cast<BarCheckItem>().ToList();
        BarCheckItem checkedButton = buttons.FirstOrDefault(item => item.Checked);
        int index = checkedButton == null ? 0 : buttons.IndexOf(checkedButton) + (e.Item == btNextView ? 1 : -1);
        if (index < 0)
        {
          buttons.Last().PerformClick();
          return;
        }
        buttons[index > buttons.Count - 1 ? 0 : index].PerformClick();
      };
      btNextView.ItemClick += navigate;
      btPreviousView.ItemClick += navigate;

      toolBar.AddItem(btPreviousView);
      toolBar.AddItem(btNextView);
    }

    /// <summary>
    /// Navigation is shown only when more than one view button is visible.
    /// </summary>
    private void UpdateNavigationButtons()
    {
      if (toolBar == null)
        return;

      BarItemVisibility visibility = GetDocumentViewButtons().Count() > 1 ? BarItemVisibility.Always : BarItemVisibility.Never;
      if (btNextView != null)
        btNextView.Visibility = visibility;
      if (btPreviousView != null)
        btPreviousView.Visibility = visibility;
    }

    /// <summary>
    /// Visible check items tagged with a view, in toolbar order; empty when there is no toolbar.
    /// </summary>
    private IEnumerable<BarItem> GetDocumentViewButtons()
    {
      if (toolBar != null)
        return toolBar.ItemLinks.Cast<BarItemLink>()
          .Select(link => link.Item)
          .Where(item => item.Visibility == BarItemVisibility.Always && item is BarCheckItem && item.Tag is IDocumentView);

      return new BarItem[0];
    }

    /// <summary>
    /// Skips the main view when its button is already isolated, and hides the main view's button
    /// when the layout says it should not be visible.
    /// </summary>
    private void InitializeSecondaryViewButtons(IDocumentView mainView, bool mainViewButtonIsolated, bool mainViewButtonVisible)
    {
      for (int i = 0; i < document.Views.Count; i++)
      {
        IDocumentView view = document.Views[i];
        if (!(view == mainView && mainViewButtonIsolated))
        {
          BarItemLink link = CreateViewButton(view);
          if (view == mainView && !mainViewButtonVisible)
          {
            link.Visible = false;
            link.Item.Visibility = BarItemVisibility.Never;
          }
        }
      }
    }

    /// <summary>
    /// Starts disabled and shown only in an active splitted layout; UpdateChangeViewButton keeps it
    /// in step later.
    /// </summary>
    private void InitializeChangeMainViewButton()
    {
      btnChangeMainView = new BarButtonItem(barManager, ShellSR.ChangeMainDocumentViewText, ServiceManager.Images.GetImageIndex(63));
      btnChangeMainView.Alignment = BarItemLinkAlignment.Left;
      btnChangeMainView.Enabled = false;
      btnChangeMainView.Hint = ShellSR.ChangeMainDocumentViewToolTip;
      btnChangeMainView.ItemClick += new ItemClickEventHandler(btnChangeMainView_ItemClick);
      btnChangeMainView.Visibility = supportSplittedLayout.IsLayoutActive ? BarItemVisibility.Always : BarItemVisibility.Never;
      toolBar.AddItem(btnChangeMainView);
    }

    /// <summary>
    /// GroupIndex 1 with AllowAllUp false makes the view buttons behave as a radio group with one
    /// checked. With buttons at the top, a bold font is prepared, and UpdateViewButtons switches it
    /// on only for the dominant buttons.
    /// </summary>
    private BarItemLink CreateViewButton(IDocumentView view)
    {
      BarCheckItem viewButton = new BarCheckItem(barManager);
      viewButton.Caption = view.Caption;
      viewButton.GroupIndex = 1;
      viewButton.AllowAllUp = false;
      viewButton.ImageIndex = ServiceManager.Images.GetImageIndex(view.ImageId);
      viewButton.PaintStyle = BarItemPaintStyle.CaptionGlyph;
      viewButton.Tag = view;
      viewButton.Alignment = BarItemLinkAlignment.Left;
      viewButton.Visibility = view.Visible ? BarItemVisibility.Always : BarItemVisibility.Never;
      viewButton.ItemClick += new ItemClickEventHandler(barItem_ItemClick);

      if (supportSplittedLayout != null && supportSplittedLayout.ViewButtonsPosition == Alignment.Top)
      {
        WinUtils.FixFPU();
        viewButton.Appearance.Font = new Font(viewButton.Font, FontStyle.Bold);
      }

      return toolBar.AddItem(viewButton);
    }

    /// <summary>
    /// Shows or hides every link tagged with the view so it matches the view's Visible flag.
    /// </summary>
    private void UpdateViewButton(IDocumentView documentView)
    {
      if (toolBar == null)
        return;

      foreach (BarItemLink link in toolBar.ItemLinks)
      {
        BarCheckItem viewButton = link.Item as BarCheckItem;
        if (viewButton != null && viewButton.Tag == documentView)
        {
          if (documentView.Visible)
          {
            link.Visible = true;
            viewButton.Visibility = BarItemVisibility.Always;
          }
          else
          {
            link.Visible = false;
            viewButton.Visibility = BarItemVisibility.Never;
          }
        }
      }
    }

    /// <summary>
    /// Each command is refreshed through the command service; a button is enabled only when its
    /// command is both enabled and visible. For dynamic-text commands the width is recalculated
    /// while the height is kept.
    /// </summary>
    private void UpdateCommandButtons()
    {
      if (pnCommands != null)
      {
        foreach (SimpleButton button in pnCommands.Controls)
        {
          ICommand command = button.Tag as ICommand;
          ((ICommandTarget)ServiceManager.Commands).UpdateCommand(command, null);
          button.Enabled = command.Enabled && command.Visible;
          if ((command.Behaviour & CommandBehaviour.DynamicText) != 0)
          {
            button.Text = command.Text;
            int height = button.Height;
            button.Size = button.CalcBestSize();
            button.Height = height;
          }
        }
      }
    }

    /// <summary>
    /// A split-button command becomes a drop-down with a popup of its sub-commands. Each button is
    /// placed 8 pixels right of the previous button's right edge and 8 from the top; example:
    /// previous Right 90 gives Left 98. When the Global shortcut context has an entry for the
    /// command, the tooltip shows the key sequence after it.
    /// </summary>
    private BaseControl AddDocumentCommand(CommandInfo commandInfo, BaseControl previousControl)
    {
      ICommand command = commandInfo.Command;
      SimpleButton button;
      if (commandInfo.ControlType == CommandBarControlType.SplitButton)
      {
        DropDownButton dropDownButton = new DropDownButton();
        ICollection<CommandInfo> subCommands = GetCommands(command);
        if (subCommands != null && subCommands.Count > 0)
        {
          PopupMenu subCommandsPopup = new PopupMenu(barManager);
          subCommandsPopup.BeforePopup += new System.ComponentModel.CancelEventHandler(subCommandButtons_BeforePopup);
          foreach (CommandInfo subCommandInfo in subCommands)
            AddDocumentSubCommand(subCommandsPopup, subCommandInfo);
          dropDownButton.DropDownControl = subCommandsPopup;
        }
        button = dropDownButton;
      }
      else
        button = new SimpleButton();

      ((ICommandTarget)ServiceManager.Commands).UpdateCommand(command, null);
      button.Text = command.Text;
      button.ToolTip = command.ToolTip;
      int left = previousControl != null ? previousControl.Right : 0;
      button.Location = new Point(8 + left, 8);
      button.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      button.Click += new EventHandler(documentButton_Click);
      button.ImageList = ServiceManager.Images.ImageList;
      button.ImageIndex = ServiceManager.Images.GetImageIndex(command.ImageId);
      button.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
      button.TabIndex = previousControl != null ? previousControl.TabIndex + 1 : 0;
      button.TabStop = true;
      button.Tag = command;
      button.Size = button.CalcBestSize();

      IShortcutManager shortcutManager = ServiceManager.TryGetService<IShortcutManager>();
      if (shortcutManager != null)
      {
        IShortcutTableEntry shortcut = FindShortcut(shortcutManager, "Global", command);
        if (shortcut != null)
          button.ToolTip = String.Format(CultureInfo.CurrentCulture, "{0} ({1})", command.ToolTip,
            new BarShortcut((Keys)shortcut.FirstKey, (Keys)shortcut.SecondKey));
      }

      button.Enabled = command.Enabled && command.Visible;
      return button;
    }

    private void DisposeDocumentCommands()
    {
      if (pnCommands != null)
      {
        foreach (BaseButton button in pnCommands.Controls)
          button.Click -= new EventHandler(documentButton_Click);
      }
    }

    /// <summary>
    /// Uses the dialog-window command set when IsModal, and returns null for an empty set. Commands
    /// are sorted by Position; List.Sort is not stable, so commands with equal positions may change
    /// order.
    /// </summary>
    private ICollection<CommandInfo> GetCommands(ICommand command)
    {
      ICollection<CommandInfo> commands = IsModal ? supportSplittedLayout.GetCommandsForDialogWindow(command) : supportSplittedLayout.GetCommands(command);
      if (commands == null || commands.Count == 0)
        return null;

      List<CommandInfo> sortedCommands = new List<CommandInfo>(commands);
      sortedCommands.Sort((commandInfo1, commandInfo2) => commandInfo1.Position.CompareTo(commandInfo2.Position));
      return sortedCommands;
    }

    /// <summary>
    /// Returns null when the context or its table in the active scheme is missing.
    /// </summary>
    private IShortcutTableEntry FindShortcut(IShortcutManager shortCutManager, string shortcutContext, ICommand command)
    {
      IShortcutContext context = shortCutManager.Contexts[shortcutContext];
      if (context == null)
        return null;

      IShortcutTable table = shortCutManager.ActiveScheme.ShortcutTables[context.Name];
      if (table == null)
        return null;

      return table.FindEntry(command);
    }

    private void AddDocumentSubCommand(PopupMenu subCommandsPopup, CommandInfo subCommandInfo)
    {
      ICommand command = subCommandInfo.Command;
      BarButtonItem subButtonItem = new BarButtonItem();
      subButtonItem.Caption = command.Text;
      subButtonItem.Hint = command.ToolTip;
      subButtonItem.ImageIndex = ServiceManager.Images.GetImageIndex(command.ImageId);
      subButtonItem.ItemClick += new ItemClickEventHandler(subButtonItem_ItemClick);
      subButtonItem.Tag = command;
      subCommandsPopup.AddItem(subButtonItem);
    }

    /// <summary>
    /// In an active splitted layout with a non-isolated main button, the main view's requested
    /// state is replaced by IsMainViewButtonVisible. Only the first link tagged with the view is
    /// handled, and nothing is refreshed when its state already matches.
    /// </summary>
    private void ShowViewButton(IDocumentView view, bool show)
    {
      if (toolBar == null)
        return;

      if (supportSplittedLayout != null && supportSplittedLayout.IsLayoutActive && !supportSplittedLayout.IsMainViewButtonIsolated && view == MainView)
        show = supportSplittedLayout.IsMainViewButtonVisible;

      bool changed = false;
      foreach (BarItemLink link in toolBar.ItemLinks)
      {
        if (link.Item.Tag == view)
        {
          BarItemVisibility visibility = show ? BarItemVisibility.Always : BarItemVisibility.Never;
          if (link.Item.Visibility == visibility && link.Visible == show)
            break;

          link.Item.Visibility = visibility;
          link.Visible = show;
          UpdateViewButtons();
          changed = true;
          break;
        }
      }

      if (changed)
        UpdateToolbarVisibility();
    }

    /// <summary>
    /// Counts links tagged with visible views. When view visibility is fixed, the toolbar is shown
    /// only if more than one such link exists; otherwise it is always shown.
    /// </summary>
    private void UpdateToolbarVisibility()
    {
      if (this.toolBar == null)
        return;      
      
      int visibleCount = 0;
      foreach (BarItemLink barItem in toolBar.ItemLinks)
      {
        IDocumentView docView = barItem.Item.Tag as IDocumentView;
        if (docView != null && docView.Visible)
          visibleCount++;
      }

      if (supportSplittedLayout != null && !supportSplittedLayout.CanChangeViewVisibility)
        toolBar.Visible = visibleCount > 1;      
      else
      {
        toolBar.Visible = true;
      }
    }

    /// <summary>
    /// Enabled only in the splitted layout with exactly two groups, both visible.
    /// </summary>
    private void UpdateChangeViewButton()
    {
      if (btnChangeMainView != null)
      {
        btnChangeMainView.Visibility = (ViewLayout == ViewLayout.Splitted) ? BarItemVisibility.Always : BarItemVisibility.Never;
        btnChangeMainView.Enabled = ViewLayout == ViewLayout.Splitted
          && tabbedView.DocumentGroups.Count == 2 && tabbedView.DocumentGroups[0].Visible && tabbedView.DocumentGroups[1].Visible;
      }
    }

    private void UpdateViewButtons()
    {
      UpdateViewButtons(false);
      UpdateNavigationButtons();
    }

    /// <summary>
    /// Checks the active view's button. Unless checkOnly, it also marks the first visible non-main
    /// button as a group start, sets the hints with an active marker, and switches on bold text for
    /// buttons whose view is selected in either group when buttons are at the top with more than
    /// two views. checkOnly is used to restore the check state after a failed activation.
    /// </summary>
    private void UpdateViewButtons(bool checkOnly)
    {
      if (toolBar == null)
        return;

      bool separatorSet = false;

      foreach (BarItemLink link in toolBar.ItemLinks)
      {
        BarCheckItem commandButton = link.Item as BarCheckItem;
        if (commandButton != null)
        {
          IDocumentView documentView = commandButton.Tag as IDocumentView;
          if (documentView != null)
          {
            bool isActiveView = commandButton.Tag == ActiveView;
            commandButton.Checked = isActiveView;

            if (!checkOnly && supportSplittedLayout != null)
            {
              if (!separatorSet && commandButton.Visibility == BarItemVisibility.Always && documentView != MainView)
              {
                link.BeginGroup = true;
                separatorSet = true;
              }
              else
                link.BeginGroup = false;

              commandButton.Hint = String.IsNullOrEmpty(documentView.ToolTip) ? 
                (documentView == MainView ? ShellSR.ViewMain : ShellSR.ViewAdditional) : 
                  documentView.ToolTip;
              if (isActiveView)
                commandButton.Hint += " " + ShellSR.ViewActive;

              bool isDominant = supportSplittedLayout.ViewButtonsPosition == Alignment.Top && this.Document.Views.Count > 2 &&
                (((Document)this.tabbedView.DocumentGroups[0].SelectedDocument).Tag == commandButton.Tag || 
                (this.tabbedView.DocumentGroups.Count > 1 && ((Document)this.tabbedView.DocumentGroups[1].SelectedDocument).Tag == commandButton.Tag));

              commandButton.Appearance.Options.UseFont = supportSplittedLayout.IsLayoutActive && isDominant;                            
            }
          }
        }
      }
      UpdateChangeViewButton();
    }

    /// <summary>
    /// Disabled outside the splitted layout or when no visible non-main view button exists. The
    /// caption reads hide when VisibleViews holds two views and show otherwise, and a disabled
    /// button always reverts to the show caption and image.
    /// </summary>
    private void  UpdateShowAdditionalViewsButton()
    {
      if (supportSplittedLayout == null || !supportSplittedLayout.CanHideAdditionalViews)
        return;

      if (ViewLayout != ViewLayout.Splitted)
        btnShowAdditionalViews.Enabled = false;
      else if (GetVisibleViewButtons(false).Count > 0)
      {
        btnShowAdditionalViews.Enabled = true;
        if (supportSplittedLayout.VisibleViews.Count == 2)
        {
          btnShowAdditionalViews.ImageIndex = ServiceManager.Images.GetImageIndex(69);
          btnShowAdditionalViews.Caption = btnShowAdditionalViews.Hint = ShellSR.HideAdditionalViewsText;
        }
        else
        {
          btnShowAdditionalViews.ImageIndex = ServiceManager.Images.GetImageIndex(68);
          btnShowAdditionalViews.Caption = btnShowAdditionalViews.Hint = ShellSR.ShowAdditionalViewsText;
        }
      }
      else
        btnShowAdditionalViews.Enabled = false;
      if (!btnShowAdditionalViews.Enabled)
      {
        btnShowAdditionalViews.ImageIndex = ServiceManager.Images.GetImageIndex(68);
        btnShowAdditionalViews.Caption = btnShowAdditionalViews.Hint = ShellSR.ShowAdditionalViewsText;
      }
    }
    #endregion    

    #region Event helpers

    /// <summary>
    /// Before the context menu opens, the view whose toolbar button is under the cursor is
    /// activated, so the menu's Hide item acts on that view.
    /// </summary>
    private void ActivateViewByMousePosition()
    {
      Point cursorPosition = Control.MousePosition;
      for (int i = 0; i < toolBar.ItemLinks.Count; i++)
      {
        if (toolBar.ItemLinks[i].Item.Visibility == BarItemVisibility.Always)
        {
          IDocumentView view = toolBar.ItemLinks[i].Item.Tag as IDocumentView;
          if (view != null)
          {
            if (toolBar.ItemLinks[i].ScreenBounds.Contains(cursorPosition))            
            {
              ActivateView(view);
              return;
            }
          }
        }        
      }
    }    

    /// <summary>
    /// Two visible views mean the subviews are showing, so they are hidden; after hiding, focus
    /// returns to the active view's document.
    /// </summary>
    private void ShowHideAdditionalViews()
    {
      bool visible = supportSplittedLayout.VisibleViews.Count == 2;
      ShowAdditionalViews(!visible);
      UpdateViewButtons();
      if (visible)
        openedViews[ActiveView].Control.Focus();            
    }    
    #endregion

    #region Event Handlers
    
    /// <summary>
    /// CheckedChanged fires for both grouped items; only the item that became checked changes the
    /// layout.
    /// </summary>
    private void btnChangeLayout_CheckedChanged(object sender, ItemClickEventArgs e)
    {
      if (((BarCheckItem)sender).Checked)
        if (sender == btnChangeLayoutToClassic)
          ViewLayout = ViewLayout.Normal;
        else
          ViewLayout = ViewLayout.Splitted;
    }

    private void btnShowAdditionalViews_ItemClick(object sender, ItemClickEventArgs e)
    {
      ShowHideAdditionalViews();
    }

    /// <summary>
    /// Clicking the active view's button in the splitted layout hides the additional views when two
    /// groups exist. Otherwise the view is activated; if that throws, the check marks are
    /// resynchronised before the exception is rethrown.
    /// </summary>
    private void barItem_ItemClick(object sender, ItemClickEventArgs e)
    {
      IDocumentView docView = (IDocumentView)e.Item.Tag;
      if (document.Window.ActiveView == docView && ViewLayout == ViewLayout.Splitted)
      {
        if (tabbedView.DocumentGroups.Count > 1)
          ShowAdditionalViews(false);
      }
      else
        try
        {
          ActivateView(docView);
        }
        catch
        {
          UpdateViewButtons(true);
          throw;
        }
    }

    private void btnChangeMainView_ItemClick(object sender, ItemClickEventArgs e)
    {      
      SwapMainAndSubView();
    }

    /// <summary>
    /// A drop-down button whose command is not handled or is vetoed without changes opens its
    /// drop-down list instead.
    /// </summary>
    private void documentButton_Click(object sender, EventArgs e)
    {
      SimpleButton button = sender as SimpleButton;
      ICommand cmd = (ICommand)button.Tag;
      CommandStatus status = ServiceManager.Commands.InvokeCommand(cmd, null);
      if (status == CommandStatus.NotHandled || status == CommandStatus.VetoedWithoutChanges)
      {
        DropDownButton ddBtn = sender as DropDownButton;
        if (ddBtn != null)
          ddBtn.ShowDropDown();
      }
    }

    /// <summary>
    /// Refreshes each sub-command right before the popup opens, so its enabled and visible states
    /// are current.
    /// </summary>
    private void subCommandButtons_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
    {
      foreach (BarItemLink itemLink in ((PopupMenu)sender).ItemLinks)
      {
        ICommand cmd = itemLink.Item.Tag as ICommand;
        ServiceManager.Commands.UpdateCommand(cmd, null);
        itemLink.Item.Enabled = cmd.Enabled;
        itemLink.Visible = cmd.Visible;
      }
    }

    private void subButtonItem_ItemClick(object sender, ItemClickEventArgs e)
    {
      ICommand cmd = (ICommand)e.Item.Tag;
      ServiceManager.Commands.InvokeCommand(cmd, null);
    }

    /// <summary>
    /// Marks the active view's item as down. The Hide item, located just after the view items, is
    /// enabled only when more than one opened view is visible and the view is not the main view of
    /// a splitted layout.
    /// </summary>
    private void popupMenu_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
    {
      ActivateViewByMousePosition();

      for (int i = 0; i < this.document.Views.Count; i++)
      {
        IDocumentView view = (IDocumentView)popupMenu.ItemLinks[i].Item.Tag;
        ((BarButtonItem)popupMenu.ItemLinks[i].Item).Down = view == this.ActiveView;
      }
      if (supportSplittedLayout == null || supportSplittedLayout.CanChangeViewVisibility)
        popupMenu.ItemLinks[this.document.Views.Count].Item.Enabled = GetVisibleViews(true).Count > 1 && ((ViewLayout == Devart.Shell.ViewLayout.Normal) || (ActiveView != MainView));
    }

    private void ActivateView_Click(object sender, ItemClickEventArgs e)
    {
      ActivateView((IDocumentView)e.Item.Tag);
    }

    private void CloseView_Click(object sender, ItemClickEventArgs e)
    {      
      CloseView(this.ActiveView);
    }

    /// <summary>
    /// Makes every hidden view visible again and shows its button; their documents are not opened
    /// here.
    /// </summary>
    private void ShowAllViews_Click(object sender, ItemClickEventArgs e)
    {
      foreach (IDocumentView doc in document.Views)
        if (!doc.Visible)
        {
          ShowViewButton(doc, true);
          doc.Visible = true;
        }
      UpdateShowAdditionalViewsButton();
    }
    #endregion
  }
}
