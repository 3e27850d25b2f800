/*
 * Hosts one document's views as tabbed documents in a DevExpress tabbed view and keeps the
 * document, its split layout and a button bar in step. OpenDocument clears the old windows, queues
 * each view while an initialization counter is raised, and EndInitialize turns the queue into
 * tabbed documents, in one group (classic mode) or in two groups (split mode, with the main view
 * in one group and the other views in the second). Later opens, closes, swaps and mode changes go
 * through OpenView2, CloseView, SwapViews and the WorkingState setter. These keep viewsToWindows,
 * the layout's VisibleViews and the header-bar check items consistent, then report changes to the
 * window service. Redrawing of the top-level window is switched off while the layout is rebuilt,
 * and switched back on once a posted callback and every delayed UI operation of the document
 * manager have run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using System.ComponentModel;
using Microsoft.VisualStudio;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Utils;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using DevExpress.XtraEditors;
using DevExpress.XtraTab;
using Document = DevExpress.XtraBars.Docking2010.Views.Tabbed.Document;
using StyledBarAndDockingController = Devart.Shell.Controls.StyledBarAndDockingController;

internal class DocumentHost : XtraUserControl {
    /// <summary>
    /// Name given to the placeholder control created for a view that has no control yet;
    /// openDocuments looks for it to know the real control still has to be inserted.
    /// </summary>
    private const string FakeControlName = "FakeControl";
    /// <summary>
    /// Name the placeholder takes once the real control has been docked inside it, so the insertion
    /// happens at most once.
    /// </summary>
    private const string WrapperControlName = "WrapperControl";
    private const int BaseMainViewHeight = 50;
    private const int BottomPanelPaddingTop = 16;
    private const int BottomPanelPaddingLeft = 8;

    /// <summary>
    /// WM_SETREDRAW, sent with 0 to freeze painting and with 1 to allow it again.
    /// </summary>
    private const int WmSetRedraw = 0x000B;
    /// <summary>
    /// RedrawWindow flags: RDW_INVALIDATE, RDW_INTERNALPAINT, RDW_ALLCHILDREN and RDW_UPDATENOW,
    /// combined in FinishInitializing.
    /// </summary>
    private const int RdwInvalidate = 0x0001;
    private const int RdwInternalPaint = 0x0002;
    private const int RdwAllChildren = 0x0080;
    private const int RdwUpdateNow = 0x0100;

    protected IDocument Document;
    private IDocumentView activeView;
    private IDocumentView initialView;

    private ISupportSplittedLayout layout;
    /// <summary>
    /// One tabbed document per opened view; the document's Tag points back to the view, so either
    /// side can be found from the other.
    /// </summary>
    private Dictionary<IDocumentView, Document> viewsToWindows;
    /// <summary>
    /// Nesting depth of BeginInitialize/EndInitialize; any value above zero means views are queued
    /// instead of opened.
    /// </summary>
    private int initialized;
    /// <summary>
    /// Set while DocumentActivated pushes the active view into the document window, so
    /// ChangeActiveView does not raise OnActiveViewChanging a second time.
    /// </summary>
    private bool isActiveViewChanging;
    /// <summary>
    /// Views queued by OpenView2 during initialization; EndInitialize turns them into tabbed
    /// documents in one pass.
    /// </summary>
    private List<IDocumentView> viewsToOpen;

    private CustomTabbedView tabbedView;
    private CustomNativeDocumentManager documentManager;
    private StyledBarAndDockingController styledBarAndDockingController;

    private ForwardSelectPanel styledPanel;
    private PanelControl commandPanel;

    /// <summary>
    /// Counts pending reasons to keep redraw frozen: one for the posted callback plus one for each
    /// delayed UI operation of the document manager. Redraw resumes when it drops to zero.
    /// </summary>
    private int beginUpdateCounter;
    /// <summary>
    /// Handle of the window whose redraw is frozen; non-zero only between HwndSourceBeginUpdate and
    /// FinishInitializing.
    /// </summary>
    private IntPtr hwnd;
    /// <summary>
    /// Re-entry guard for HwndSourceBeginUpdate, held only while that method runs.
    /// </summary>
    private bool isInitialized;

    private BarManager barManager;
    private PopupMenu headerContextMenu;
    private BarItem showAllViews;
    private BarCheckItem changeLayoutToSplittedItem;
    private BarCheckItem changeLayoutToClassicItem;
    private BarItem changeMainViewItem;
    private Bar headerBar;

    /// <summary>
    /// Subscribes to shell document and window events; Dispose removes the same handlers.
    /// </summary>
    public DocumentHost() {
        Dock = DockStyle.Fill;
        viewsToWindows = new Dictionary<IDocumentView, Document>();

        InitializeComponent();

        ServiceManager.Documents.DocumentChanged += DocumentsDocumentChanged;
        ServiceManager.Documents.DocumentReloaded += DocumentsDocumentChanged;
        ServiceManager.Documents.DocumentSaved += DocumentsDocumentSaved;
        ServiceManager.Documents.ActiveDocumentChanged += DocumentsActiveDocumentChanged;
        ServiceManager.Windows.WindowActivated += WindowActivated;
    }

    /// <summary>
    /// Teardown releases the bar manager and its controller, shell subscriptions, the context menu,
    /// layout handlers and the document manager. If a redraw freeze is still pending it is ended
    /// first so the top-level window is not left unpainted.
    /// </summary>
    protected override void Dispose(bool disposing) {
        if(disposing) {
            if(barManager != null) {
                if(barManager.Controller != null) {
                    barManager.Controller.Dispose();
                }
                barManager.Dispose();
                barManager = null;
            }

            ServiceManager.Documents.DocumentChanged -= DocumentsDocumentChanged;
            ServiceManager.Documents.DocumentSaved -= DocumentsDocumentSaved;
            ServiceManager.Documents.DocumentReloaded -= DocumentsDocumentChanged;
            ServiceManager.Windows.WindowActivated -= WindowActivated;
            ServiceManager.Documents.ActiveDocumentChanged -= DocumentsActiveDocumentChanged;

            if(headerContextMenu != null) {
                headerContextMenu.Dispose();
                headerContextMenu = null;
            }

            activeView = null;
            viewsToWindows = null;
            Document = null;

            if(layout != null) {
                layout.ViewsCreated -= layout_ViewsCreated;
                layout.ViewChanged -= layout_ViewChanged;

                // Detaches the command buttons' click handlers while the layout is still known.
                FixCommandPanel();
            }

            if(hwnd != IntPtr.Zero) {
                FinishInitializing();
            }

            if(documentManager != null) {
                documentManager.Dispose();
                documentManager = null;
            }

            DevExpress.XtraBars.Docking2010.BaseFloatDocumentForm parent = Parent as DevExpress.XtraBars.Docking2010.BaseFloatDocumentForm;
            if(parent != null) {
                parent.MdiActivate -= Parent_MdiActivate;
            }
        }

        // Disabled on both the disposing and the finalizer path before the base class runs.
        Enabled = false;
        base.Dispose(disposing);
    }

    public IDocument GetDocument() {
        return Document;
    }

    /// <summary>
    /// Assignments made during initialization are ignored; EndInitialize sets the initial view
    /// itself through ChangeActiveView.
    /// </summary>
    public virtual IDocumentView ActiveView {
        get { return activeView; }
        set {
            if(!IsInitializing() && activeView != value) {
                ChangeActiveView(activeView, value);
            }
        }
    }

    private IDocumentView MainView { get { return layout != null ? layout.MainView : null; } }

    /// <summary>
    /// Swaps the contents of two header-bar items: the first link takes the new view's caption, tag
    /// and image, and the link tagged with the new view takes those of the old main view. Only then
    /// is the layout told about the new main view. If no link carries the new view, the method
    /// throws and nothing is changed.
    /// </summary>
    private void SwapMainView(IDocumentView newView) {
        if(layout != null && layout.MainView != newView) {
            BarItem headerItem = headerBar.ItemLinks[0].Item;
            BarItem stickySwapItem = null;

            foreach(BarItemLink link in headerBar.ItemLinks) {
                if(link.Item.Tag == newView) {
                    stickySwapItem = link.Item;
                    break;
                }
            }

            if(stickySwapItem == null) {
                throw new InvalidOperationException();
            }

            headerItem.Caption = newView.Caption;
            headerItem.Tag = newView;
            headerItem.ImageIndex = ServiceManager.Images.GetImageIndex(newView.ImageId);

            stickySwapItem.Caption = layout.MainView.Caption;
            stickySwapItem.Tag = layout.MainView;
            stickySwapItem.ImageIndex = ServiceManager.Images.GetImageIndex(layout.MainView.ImageId);

            layout.MainView = newView;
        }
    }

    /// <summary>
    /// Split mode exactly when a layout exists and reports itself active; documents without a
    /// layout are always classic. Setting the same mode again does nothing.
    /// </summary>
    private LayoutMode WorkingState {
        get {
            if(layout != null && layout.IsLayoutActive) {
                return LayoutMode.Splitted;
            }
            return LayoutMode.Classic;
        }
        set {
            if(WorkingState != value) {
                OnWorkingStateChanging(value);
            }
        }
    }

    protected bool IsInitializing() {
        return initialized != 0;
    }

    /// <summary>
    /// The group that does not hold the main view's document. It exists only in split mode with
    /// exactly two groups; otherwise the result is null.
    /// </summary>
    private DocumentGroup SplittedViewGroup {
        get {
            if(MainView == null || WorkingState != LayoutMode.Splitted || tabbedView.DocumentGroups.Count != 2) {
                return null;
            }

            Document mainWindow = viewsToWindows[MainView];
            foreach(DocumentGroup group in tabbedView.DocumentGroups) {
                if(group != mainWindow.Parent) {
                    return group;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// True when the view buttons sit at the bottom. In that arrangement new secondary views go
    /// into a second group of their own, and ChangeOrientation gives the group heights the other
    /// way round.
    /// </summary>
    private bool IsExplorerTabLayoutEnabled {
        get { return layout.ViewButtonsPosition == Alignment.Bottom; }
    }

    private DevExpress.XtraBars.Docking2010.Views.BaseDocumentCollection GetAllWindows() {
        return tabbedView.Documents;
    }

    protected Dictionary<IDocumentView, Document> GetDocumentMap() {
        return viewsToWindows;
    }

    /// <summary>
    /// Replaces whatever this host shows with a new document. Every existing tabbed document is
    /// removed and its control disposed, the maps are cleared, and views are only queued inside a
    /// BeginInitialize/EndInitialize pair, so the actual layout is built once in EndInitialize.
    /// </summary>
    public void OpenDocument(IDocument newDocument) {
        while(((IBaseViewController)tabbedView.Controller).View.Documents.Count > 0) {
            Control control = ((IBaseViewController)tabbedView.Controller).View.Documents[0].Control;
            ((IBaseViewController)tabbedView.Controller).View.RemoveDocument(control);
            control.Dispose();
        }

        if(viewsToWindows != null) {
            viewsToWindows.Clear();
        }

        if(viewsToOpen != null) {
            viewsToOpen.Clear();
        }

        BeginInitialize();

        Document = newDocument;
        layout = Document as ISupportSplittedLayout;

        // A bar manager is needed for the header bar and menus, which exist only for several views
        // or a split layout.
        if(Document.Views.Count > 1 || layout != null) {
            CreateBarManager();

            // A split layout that has no views yet builds its command panel later, when the layout
            // raises ViewsCreated.
            if(layout != null && Document.Views.Count == 0) {
                layout.ViewsCreated += layout_ViewsCreated;
            }

            if(layout != null) {
                layout.ViewChanged += layout_ViewChanged;
            }
        }

        try {
            IDocumentView firstView = null;
            // Only visible views with a control are queued. The view whose name matches
            // Document.InitialView becomes the initial view, and the first queued view is kept as
            // a fallback.
            foreach(IDocumentView view in Document.Views) {
                if(view.Visible && view.Control != null) {
                    if(Document.InitialView == view.Name) {
                        initialView = view;
                    }

                    if(firstView == null) {
                        firstView = view;
                    }

                    OpenView2(view);
                }
            }

            // If no name matched, the first queued view is used. If none was queued at all,
            // Views[0] is queued and used even when hidden or without a control;
            // convertViewToDocument then gives it a placeholder control.
            if(initialView == null) {
                if(firstView == null && Document.Views.Count > 0) {
                    firstView = Document.Views[0];
                    OpenView2(firstView);
                }
                initialView = firstView;
            }

            // In split mode the main view must be among the queued views, because
            // makeViewsSplittedIfNeeded throws without it.
            if(MainView != null && !viewsToOpen.Contains(MainView)) {
                OpenView2(MainView);
            }
        }
        finally {
            EndInitialize();
        }
    }

    /// <summary>
    /// Opens or brings forward one view. During initialization the view is only queued. A view
    /// already in the map is handed to openDocuments. Otherwise redraw is frozen and a new tabbed
    /// document is created, either as a plain tab (classic) or in the secondary group (split), then
    /// activated and its header button shown.
    /// </summary>
    public void OpenView2(IDocumentView newView) {
        if(IsInitializing()) {
            if(viewsToOpen == null) {
                viewsToOpen = new List<IDocumentView>();
            }

            viewsToOpen.Add(newView);
            return;
        }

        if(newView.Control == null) {
            throw new InvalidOperationException("Control is NULL");
        }

        // The main view's window is created only by EndInitialize; a main view without a window
        // cannot be opened here.
        if(newView == MainView && !viewsToWindows.ContainsKey(newView)) {
            throw new InvalidOperationException("MainView cannot be opened (it cannot be closed)");
        }

        if(viewsToWindows.ContainsKey(newView)) {
            openDocuments(newView);
            return;
        }

        EnsureDeferredLayout();

        if(WorkingState == LayoutMode.Classic) {
            docking(newView);
            ActivateWindow(newView);
            UpdateButtonMode(newView, true);
            return;
        }

        // Read before any change: the secondary views count as hidden when there is only one group
        // or the second group is invisible. In that case the group heights are recomputed after
        // docking.
        bool wasTabsHidden = tabbedView.DocumentGroups.Count == 1 || !SplittedViewGroup.Visible;

        tabbedView.BeginUpdate();
        try {
            if(tabbedView.DocumentGroups.Count == 2 && !SplittedViewGroup.Visible) {
                SplittedViewGroup.Visible = true;
            }

            docking(newView);

            tabbedView.Controller.Select(viewsToWindows[newView]);

            if(wasTabsHidden) {
                ChangeOrientation();
            }
        }
        finally {
            tabbedView.EndUpdate();
        }

        ActivateWindow(newView);
        UpdateButtonMode(newView, true);
        UpdateShowAllViewsButtonState();
    }

    /// <summary>
    /// Hides a view and moves activation elsewhere. In split mode the main view cannot be closed.
    /// The next active view is the first visible non-main view; if there is none, the secondary
    /// group is collapsed. In classic mode it is the first visible view with a control, which may
    /// be the main view.
    /// </summary>
    public void CloseView(IDocumentView window) {
        if(window == MainView && WorkingState == LayoutMode.Splitted) {
            throw new InvalidOperationException();
        }

        window.Visible = false;
        UpdateButtonMode(window, false);
        if(WorkingState == LayoutMode.Splitted) {
            IDocumentView newView = findView(false);
            if(newView != null) {
                ActiveView = newView;
            }
            else {
                ShowAdditionalViews(false);
            }
        }
        else {
            ActiveView = findView(true);
        }

        UpdateCurrentWindowButtonInfo();
        UpdateShowAllViewsButtonState();
    }

    /// <summary>
    /// Exchanges the main view with the view selected in the secondary group. It works only in
    /// split mode on a layout that allows swapping, with at least two views. The main window moves
    /// to the other group, the header items and layout.MainView are swapped, and the split share is
    /// inverted.
    /// </summary>
    internal void SwapViews() {
        if(WorkingState == LayoutMode.Classic || !layout.CanSwapViews) {
            throw new InvalidOperationException("Cannot swap views");
        }

        if(Document.Views.Count < 2) {
            throw new InvalidOperationException("Cannot swap less than 2 views");
        }

        Document mainWindow = viewsToWindows[MainView];
        IDocumentView subView = MainView;
        Document subWindow = SplittedViewGroup.SelectedDocument;
        // Remembered so the main view is re-activated afterwards only if it was not the active
        // window before the swap.
        bool isMainViewActive = tabbedView.ActiveDocument == mainWindow;
        tabbedView.BeginUpdate();
        tabbedView.Manager.BeginUpdate();
        try {
            MoveDocumentToOppositeGroup(mainWindow);
            SwapMainView((IDocumentView)subWindow.Tag);

            if(IsExplorerTabLayoutEnabled) {
                getMainControlBack();
                ActivateWindow(subView);
                if(!isMainViewActive) {
                    ActivateWindow(MainView);
                }
            }
            else {
                tabbedView.Controller.CreateNewDocumentGroup(mainWindow, Orientation.Horizontal);
            }

            // The old main group's share now belongs to the other side, for example 30 becomes 70.
            layout.MainViewSpace = 100 - layout.MainViewSpace;

            ChangeOrientation();
        }
        finally {
            tabbedView.Manager.EndUpdate();
            tabbedView.EndUpdate();
        }
        UpdateCurrentWindowButtonInfo();
    }

    protected override void OnEnter(EventArgs e) {
        base.OnEnter(e);
        UpdateCommandButtons();
    }

    /// <summary>
    /// Freezes redraw before the handle exists, so the first layout pass is not painted piece by
    /// piece.
    /// </summary>
    protected override void CreateHandle() {
        EnsureDeferredLayout();
        base.CreateHandle();
    }

    /// <summary>
    /// Reports the change to the window service together with the views that were visible before,
    /// so it can compare them with layout.VisibleViews.
    /// </summary>
    protected virtual void OnActiveViewChanged(IList<IDocumentView> oldVisibleViews, IDocumentView oldActiveView, IDocumentView newView) {
        ((WindowService)ServiceManager.Windows).OnWindowActivated(Document.Window, newView, oldActiveView, oldVisibleViews);
    }

    /// <summary>
    /// When hosted in a floating document form, MDI activation is used to return focus to the
    /// active view's control; Dispose removes this handler.
    /// </summary>
    protected override void OnParentChanged(EventArgs e) {
        base.OnParentChanged(e);
        DevExpress.XtraBars.Docking2010.BaseFloatDocumentForm parent = Parent as DevExpress.XtraBars.Docking2010.BaseFloatDocumentForm;
        if(parent != null) {
            parent.MdiActivate += Parent_MdiActivate;
        }
    }

    /// <summary>
    /// Views whose header-bar button is currently shown, in Document.Views order, with the main
    /// view left out unless inclusive is true. This depends on the header bar, not on which windows
    /// exist.
    /// </summary>
    private List<IDocumentView> getVisibleViews(bool inclusive) {
        List<IDocumentView> list = new List<IDocumentView>();
        IDocumentView mainView = layout.MainView;
        foreach(IDocumentView theView in Document.Views) {
            if(inclusive || theView != mainView) {
                foreach(BarItemLink item in headerBar.ItemLinks) {
                    if(item.Item.Tag == theView && item.Visible && item.Item.Visibility == BarItemVisibility.Always) {
                        list.Add(theView);
                        break;
                    }
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Like getVisibleViews, but drawn from the opened windows and each view's Visible flag instead
    /// of header-bar buttons.
    /// </summary>
    private List<IDocumentView> getVisibleViewsFromWindows(bool inclusive) {
        List<IDocumentView> list = new List<IDocumentView>();
        IDocumentView mainView = MainView;
        foreach(IDocumentView theView in viewsToWindows.Keys) {
            if(theView.Visible) {
                if(inclusive || theView != mainView) {
                    list.Add(theView);
                }
            }
        }
        return list;
    }

    /// <summary>
    /// The first view in the window map that is visible and has a control, skipping the main view
    /// unless inclusive is true; null when none qualifies.
    /// </summary>
    private IDocumentView findView(bool inclusive) {
        IDocumentView mainView = layout.MainView;
        foreach(IDocumentView theView in viewsToWindows.Keys) {
            if(theView.Visible && theView.Control != null) {
                if(inclusive || theView != mainView) {
                    return theView;
                }
            }
        }
        return null;
    }

    private void BeginInitialize() {
        initialized++;
    }

    /// <summary>
    /// Only the outermost EndInitialize does the work (counter still 1). It builds the command
    /// panel, creates the tabbed documents from the queue and activates the initial view. The
    /// counter is decremented in finally, so IsInitializing stays true during all of this and any
    /// OpenView2 call made meanwhile is queued.
    /// </summary>
    protected virtual void EndInitialize() {
        try {
            if(initialized == 1) {
                // A layout without views defers the command panel to layout_ViewsCreated.
                if(layout == null || Document.Views.Count > 0) {
                    CreateCommandPanel();
                }

                if(viewsToOpen != null) {
                    makeViewsSplittedIfNeeded();
                }

                // The chosen view is a fallback when the document asked for a different initial
                // view by name; in that case the document manager's activation is suppressed while
                // it is activated.
                if(initialView != null && !string.IsNullOrEmpty(Document.InitialView) && Document.InitialView != initialView.Name) {
                    documentManager.SuppressActivation();
                    try {
                        ChangeActiveView(null, initialView);
                    }
                    finally {
                        documentManager.ResumeActivation();
                    }
                }
                else if(initialView != null) {
                    ChangeActiveView(null, initialView);
                }
                initialView = null;
            }
        }
        finally {
            initialized--;
        }
    }

    /// <summary>
    /// Splits the container height between the two groups by layout.MainViewSpace as a percentage.
    /// For a height of 600 and MainViewSpace 30: tabsHeight = 6 * 30 = 180 and viewHeight = 420.
    /// With bottom view buttons group 1 gets 420 and group 0 gets 180; otherwise group 1 gets 180
    /// and group 0 gets 420. Exactly two groups must exist.
    /// </summary>
    private void ChangeOrientation() {
        if(layout != null) {
            tabbedView.BeginUpdate();
            try {
                int tabsHeight = (int)(((float)tabbedView.Manager.ContainerControl.Height / 100) * (layout.MainViewSpace));
                int viewHeight = tabbedView.Manager.ContainerControl.Height - tabsHeight;
                tabbedView.DocumentGroups[1].GroupLength = IsExplorerTabLayoutEnabled ? viewHeight : tabsHeight;
                tabbedView.DocumentGroups[0].GroupLength = IsExplorerTabLayoutEnabled ? tabsHeight : viewHeight;
            }
            finally {
                tabbedView.EndUpdate();
            }
        }
    }

    private void ActivateWindow(IDocumentView view) {
        Document window = viewsToWindows[view];
        tabbedView.ActivateDocument(window.Control);
    }

    /// <summary>
    /// Puts a new split-mode document into the secondary group. With one group, a second group is
    /// created: with bottom buttons it takes the new document, otherwise the main window is moved
    /// into it. With two groups, the document is moved across unless it is already in
    /// SplittedViewGroup.
    /// </summary>
    private void tryDocking(Document document) {
        if(tabbedView.DocumentGroups.Count == 1) {
            if(IsExplorerTabLayoutEnabled) {
                tabbedView.Controller.CreateNewDocumentGroup(document, Orientation.Horizontal);
            }
            else {
                tabbedView.Controller.CreateNewDocumentGroup(viewsToWindows[MainView], Orientation.Horizontal);
            }
        }
        else if(document.Parent != SplittedViewGroup) {
            MoveDocumentToOppositeGroup(document);
        }
    }

    /// <summary>
    /// Turns the queued views into tabbed documents. In split mode the main window is created
    /// first.
    /// </summary>
    private void makeViewsSplittedIfNeeded() {
        if(WorkingState == LayoutMode.Splitted) {
            if(!viewsToOpen.Contains(MainView)) {
                throw new InvalidOperationException("ViewsToOpen doesn't contain main view");
            }

            Document mainWindow = convertViewToDocument(MainView);

            // If only the main view was queued, the first other visible view is added so the
            // secondary group has content. This is allowed only when the layout keeps the main
            // view prominent, so the added view stays collapsed.
            if(viewsToOpen.Count == 1) {
                foreach(IDocumentView view in Document.Views) {
                    if(view != viewsToOpen[0] && view.Visible) {
                        if(!layout.IsMainViewProminent) {
                            throw new InvalidOperationException();
                        }
                        viewsToOpen.Add(view);
                        break;
                    }
                }
            }

            foreach(IDocumentView view in viewsToOpen) {
                if(view != MainView) {
                    Document onWindow = convertViewToDocument(view);
                    if(IsExplorerTabLayoutEnabled) {
                        if(tabbedView.DocumentGroups.Count == 1) {
                            tabbedView.Controller.CreateNewDocumentGroup(onWindow, Orientation.Horizontal);
                        }
                        else if(onWindow.Parent == tabbedView.DocumentGroups[0]) {
                            MoveDocumentToOppositeGroup(onWindow);
                        }
                    }
                }
            }

            // With bottom buttons the secondary views were already placed in their own group
            // above. Otherwise the main window is split off into a new group now. A prominent main
            // view then collapses the secondary group.
            if(viewsToOpen.Count > 1) {
                if(!IsExplorerTabLayoutEnabled) {
                    tabbedView.Controller.CreateNewDocumentGroup(mainWindow, Orientation.Horizontal);
                }

                if(layout.IsMainViewProminent) {
                    ShowAdditionalViews(false);
                }
                else {
                    UpdateShowAllViewsButtonState();
                }
            }
        }
        else {
            foreach(IDocumentView view in viewsToOpen) {
                convertViewToDocument(view);
            }
        }
        // Hides the header bar when too few views remain visible to choose between.
        UpdateButtonPanelVisibility();
    }

    /// <summary>
    /// Freezes painting until the layout has settled. It walks up to the ancestor just below the
    /// shell's main window (or the root), sends WM_SETREDRAW 0 to it, and posts
    /// hwndSourceEndUpdateAsync. The counter becomes 1 plus the document manager's pending patches,
    /// for example 3 with two patches. The posted call and each DelayedUiOpertationProcessed event
    /// then subtract one, and the third subtraction ends the freeze. Reading Handle can create
    /// handles and re-enter CreateHandle; the counter raised first and the isInitialized flag stop
    /// that re-entry.
    /// </summary>
    private void HwndSourceBeginUpdate() {
        if(isInitialized)
            return;

        beginUpdateCounter++;
        isInitialized = true;
        try {
            Control ctrl = this;

            while(ctrl.Parent != null && ctrl.Parent.Handle != ServiceManager.MainWindow.Handle) {
                ctrl = ctrl.Parent;
            }
            hwnd = ctrl.Handle;
            UnsafeNativeMethods.SendMessage(hwnd, WmSetRedraw, 0, 0);
            documentManager.UiOpertationDelayed += documentManager_UiOpertationDelayed;
            documentManager.DelayedUiOpertationProcessed += documentManager_DelayedUiOpertationProcessed;
            beginUpdateCounter += documentManager.PatchCount;
            ServiceManager.AsyncOperations.Target.BeginInvoke(new MethodInvoker(hwndSourceEndUpdateAsync), null);
        }
        finally {
            isInitialized = false;
        }
    }

    /// <summary>
    /// Ends a freeze. It reports the window as ready and refreshes the command buttons if a
    /// document is loaded, stops counting delayed operations, re-enables redraw, then invalidates
    /// and immediately repaints the frozen window and all its children.
    /// </summary>
    private void FinishInitializing() {
        WindowService windowService = ServiceManager.Windows as WindowService;
        if(Document != null) {
            windowService.OnWindowReady(Document.Window);
            UpdateCommandButtons();
        }
        documentManager.UiOpertationDelayed -= documentManager_UiOpertationDelayed;
        documentManager.DelayedUiOpertationProcessed -= documentManager_DelayedUiOpertationProcessed;
        UnsafeNativeMethods.SendMessage(hwnd, WmSetRedraw, 1, 0);
        UnsafeNativeMethods.RedrawWindow(hwnd, IntPtr.Zero, IntPtr.Zero, RdwInvalidate | RdwAllChildren);
        UnsafeNativeMethods.RedrawWindow(hwnd, IntPtr.Zero, IntPtr.Zero, RdwInternalPaint | RdwAllChildren | RdwUpdateNow);
        hwnd = IntPtr.Zero;
    }

    /// <summary>
    /// Starts a freeze only when none is pending, so nested calls share one freeze.
    /// </summary>
    internal void EnsureDeferredLayout() {
        if(beginUpdateCounter == 0) {
            HwndSourceBeginUpdate();
        }
    }

    private void hwndSourceEndUpdateAsync() {
        if (--beginUpdateCounter == 0) {
            FinishInitializing();
        }
    }

    private void documentManager_DelayedUiOpertationProcessed(object sender, EventArgs e) {
        hwndSourceEndUpdateAsync();
    }

    /// <summary>
    /// Each delayed UI operation keeps the freeze alive until its matching processed event arrives.
    /// </summary>
    private void documentManager_UiOpertationDelayed(object sender, EventArgs e) {
        beginUpdateCounter++;
    }

    /// <summary>
    /// Adds one view as a tabbed document and records it in both directions (Tag and map). A view
    /// without a control gets an empty placeholder container, which openDocuments later fills. A
    /// control that supports the IsInitializing property has it set around AddDocument, and it is
    /// reset even if adding fails. The same view cannot be added twice, because Dictionary.Add
    /// throws on a duplicate key.
    /// </summary>
    private Document convertViewToDocument(IDocumentView view) {
        Control control = null;
        if(view.Control != null) {
            control = (Control)view.Control;

        }
        else {
            control = new ContainerControl();
            control.Name = FakeControlName;
        }
        Document tabbedDocument;
        IPropertyProvider propProvider = control as IPropertyProvider;
        bool hasProperty = propProvider != null && propProvider.IsPropertySupported("IsInitializing");
        try {
            if(hasProperty) {
                propProvider.SetProperty("IsInitializing", true);
            }
            tabbedDocument = (Document)((IBaseViewController)tabbedView.Controller).AddDocument(control);
        }
        finally {
            if(hasProperty) {
                propProvider.SetProperty("IsInitializing", false);
            }
        }

        tabbedDocument.Tag = view;
        viewsToWindows.Add(view, tabbedDocument);
        return tabbedDocument;
    }

    /// <summary>
    /// Builds the panel, the styled controller, the tabbed view and the document manager that ties
    /// them together. Tab headers are hidden and documents cannot be closed, docked or floated, so
    /// the header bar buttons are the only way to switch views.
    /// </summary>
    private void InitializeComponent() {
        this.styledPanel = new ForwardSelectPanel();
        this.styledBarAndDockingController = new Devart.Shell.Controls.StyledBarAndDockingController();
        this.styledBarAndDockingController.PropertiesBar.AllowLinkLighting = false;
        this.styledBarAndDockingController.PropertiesBar.MenuAnimationType = DevExpress.XtraBars.AnimationType.System;
        this.styledBarAndDockingController.PropertiesBar.ScaleIcons = false;
        this.styledBarAndDockingController.PaintStyleName = CustomPaintStyles.NoBordersTabPaintStyle;
        this.styledPanel.SuspendLayout();
        this.SuspendLayout();
        this.styledPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.styledPanel.AddSelectedHandler(new EventHandler(NoFocusContainer_CanGetFocus));
        this.tabbedView = new Devart.Shell.Controls.CustomTabbedView();
        this.tabbedView.AllowResetLayout = DevExpress.Utils.DefaultBoolean.False;
        this.tabbedView.DocumentProperties.AllowClose = false;
        this.tabbedView.DocumentProperties.AllowDock = false;
        this.tabbedView.DocumentProperties.AllowDockFill = false;
        this.tabbedView.DocumentProperties.AllowFloat = false;
        this.tabbedView.DocumentGroupProperties.ClosePageButtonShowMode = ClosePageButtonShowMode.InAllTabPageHeaders;
        this.tabbedView.DocumentGroupProperties.HeaderButtonsShowMode = DevExpress.XtraTab.TabButtonShowMode.WhenNeeded;
        this.tabbedView.DocumentGroupProperties.ShowTabHeader = false;
        this.tabbedView.UseDocumentSelector = DevExpress.Utils.DefaultBoolean.False;
        this.tabbedView.DocumentActivating += new DevExpress.XtraBars.Docking2010.Views.DocumentEventHandler(this.dockManager_DocumentActivating);
        this.tabbedView.DocumentActivated += new DevExpress.XtraBars.Docking2010.Views.DocumentEventHandler(this.dockManager_DocumentActivated);
        this.tabbedView.SplitterChanged += new EventHandler(tabbedView_SplitterChanged);
        this.documentManager = new Devart.Shell.Controls.CustomNativeDocumentManager();
        this.documentManager.BeginUpdate();
        this.documentManager.View = this.tabbedView;
        this.documentManager.BarAndDockingController = this.styledBarAndDockingController;
        this.documentManager.ContainerControl = this.styledPanel;
        this.documentManager.EndUpdate();
        this.Controls.Add(this.styledPanel);
        this.styledPanel.ResumeLayout(false);
        this.styledPanel.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    /// <summary>
    /// Shows or collapses the secondary group in split mode and stores the choice as the inverse of
    /// IsMainViewProminent. Showing either opens another view (when no non-main view is open) or
    /// makes the group visible and opens its selected view; either way the group heights are then
    /// recomputed. Collapsing needs two groups: it activates the main view, removes the secondary
    /// view from VisibleViews outside initialization, reports it, and hides the group.
    /// </summary>
    private void ShowAdditionalViews(bool show) {
        layout.IsMainViewProminent = !show;

        if(show) {
            if(findView(false) == null) {
                ShowNotVisibleView(MainView);
            }
            else {
                EnsureDeferredLayout();
                SplittedViewGroup.Visible = true;
                // Before the group is shown again, only the main view may be listed as visible.
                if(layout.VisibleViews.Count != 1) {
                    throw new InvalidOperationException();
                }
                IDocumentView additionalView = (IDocumentView)SplittedViewGroup.SelectedDocument.Tag;
                Document.OpenView(additionalView);
            }

            ChangeOrientation();
        }
        else {
            if(tabbedView.DocumentGroups.Count < 2) {
                throw new InvalidOperationException();
            }

            ActiveView = MainView;
            if(!IsInitializing()) {
                IDocumentView additionalView = (IDocumentView)SplittedViewGroup.SelectedDocument.Tag;
                if(layout.VisibleViews.Contains(additionalView)) {
                    List<IDocumentView> oldVisibleViews = new List<IDocumentView>(layout.VisibleViews);
                    layout.VisibleViews.Remove(additionalView);
                    OnActiveViewChanged(oldVisibleViews, this.activeView, this.activeView);
                }
            }
            SplittedViewGroup.Visible = false;
        }

        UpdateShowAllViewsButtonState();
        UpdateLayoutMenuButtonName();
    }

    /// <summary>
    /// Opens the view if it can be shown, makes it the document window's active view, then
    /// activates its tab.
    /// </summary>
    private void ActivateSelectedWindow(IDocumentView newView) {
        if(newView.Visible && newView.Control != null) {
            OpenView2(newView);
        }

        Document.Window.ActiveView = newView;
        ActivateWindow(newView);
    }

    /// <summary>
    /// Makes newView the active view and activates its tab. It then rebuilds layout.VisibleViews as
    /// the main view plus the view selected in a visible secondary group. Before that it captures
    /// what was visible: the whole old list in split mode, or just the old view in classic. The
    /// document and the window service are told about the change. Without a layout, oldVisibleViews
    /// stays null.
    /// </summary>
    protected void ChangeActiveView(IDocumentView oldView, IDocumentView newView) {
        if(!IsInitializing() && !isActiveViewChanging) {
            OnActiveViewChanging(newView);
        }
        activeView = newView;
        ActivateWindow(newView);
        List<IDocumentView> oldVisibleViews = null;
        if(layout != null) {
            oldVisibleViews = new List<IDocumentView>(2);
            if(WorkingState == LayoutMode.Splitted) {
                oldVisibleViews.AddRange(layout.VisibleViews);
            }
            else if(oldView != null) {
                oldVisibleViews.Add(oldView);
            }

            layout.VisibleViews.Clear();
            layout.VisibleViews.Add(MainView);
            if(WorkingState == LayoutMode.Splitted &&
               tabbedView.DocumentGroups.Count == 2 && SplittedViewGroup != null && SplittedViewGroup.Visible && SplittedViewGroup.SelectedItemIndex != -1) {
                layout.VisibleViews.Add((IDocumentView)SplittedViewGroup.SelectedDocument.Tag);
            }
        }
        Document.OnActiveViewChanged(newView);
        OnActiveViewChanged(oldVisibleViews, oldView, activeView);
        UpdateCurrentWindowButtonInfo();
    }

    /// <summary>
    /// Switches between classic and split mode. The active tab must belong to the document window's
    /// active view, or it throws before anything changes. For classic, the main window is moved
    /// back so the windows share one group, and IsLayoutActive is cleared after the move because
    /// SplittedViewGroup returns null outside split mode. For split, IsLayoutActive is set first so
    /// the code that follows already sees split mode; then a secondary view is chosen and opened.
    /// Finally the earlier active view is activated again, VisibleViews is rebuilt and the change
    /// is reported.
    /// </summary>
    private void OnWorkingStateChanging(LayoutMode newState) {
        if(layout == null)
            throw new InvalidOperationException();

        // Captured before IsLayoutActive changes, while SplittedViewGroup can still find the
        // group.
        DocumentGroup secondGroup = (newState == LayoutMode.Classic && tabbedView.DocumentGroups.Count == 2) ? SplittedViewGroup : null;

        IDocumentView wasActive = Document.Window.ActiveView;
        Document wasMainWindow = viewsToWindows[MainView];
        Document wasActiveWindow = (Document)tabbedView.ActiveDocument;

        if(wasActiveWindow.Tag != wasActive)
            throw new InvalidOperationException();

        tabbedView.BeginUpdate();

        List<IDocumentView> oldVisibleViews;

        try {
            if(newState == LayoutMode.Classic) {
                if(tabbedView.DocumentGroups.Count == 2) {
                    if(!secondGroup.Visible) {
                        SplittedViewGroup.Visible = true;
                    }
                    MoveDocumentToOppositeGroup(wasMainWindow);
                    tabbedView.DocumentGroups[0].SetSelected(wasActiveWindow);
                }
                layout.IsLayoutActive = (newState == LayoutMode.Splitted);
            }
            else {
                layout.IsLayoutActive = (newState == LayoutMode.Splitted);

                if(GetAllWindows().Count > 1) {
                    if(IsExplorerTabLayoutEnabled) {
                        EnsureDeferredLayout();
                        getMainControlBack();
                        if(wasActiveWindow != wasMainWindow) {
                            tabbedView.DocumentGroups[1].SetSelected(wasActiveWindow);
                        }
                    }
                    else {
                        tabbedView.Controller.CreateNewDocumentGroup(wasMainWindow, Orientation.Horizontal);
                    }

                    // The secondary group shows the view that was active if that was not the main
                    // view; otherwise it shows the first open non-main view.
                    IDocumentView newViewToOpen = null;
                    if(wasActiveWindow != wasMainWindow) {
                        newViewToOpen = (IDocumentView)wasActiveWindow.Tag;
                    }
                    else {
                        newViewToOpen = findView(false);
                    }

                    if(newViewToOpen != null) {
                        Document.OpenView(newViewToOpen);
                    }
                    else if(!ShowNotVisibleView(wasActive)) {
                        ShowAdditionalViews(false);
                    }
                }
                else {
                    // With a single window, that window has to be the main view.
                    if(wasActiveWindow != wasMainWindow) {
                        throw new InvalidOperationException();
                    }

                    ShowNotVisibleView(wasActive);
                }
            }

            UpdateButtonMode(MainView, true);
            ActivateWindow(wasActive);
            viewsToWindows[wasActive].Control.Focus();
        }
        finally {
            tabbedView.EndUpdate();
            // Runs after EndUpdate: if the steps above left a different view active, the
            // remembered one is activated again.
            if(ActiveView != wasActive) {
                ActivateSelectedWindow(wasActive);
            }
        }
        UpdateCurrentWindowButtonInfo();
        UpdateLayoutMenuButtonName();

        oldVisibleViews = new List<IDocumentView>(layout.VisibleViews);

        layout.VisibleViews.Clear();
        layout.VisibleViews.Add(MainView);
        if(newState == LayoutMode.Splitted && tabbedView.DocumentGroups.Count == 2) {
            layout.VisibleViews.Add((IDocumentView)SplittedViewGroup.SelectedDocument.Tag);
        }
        OnActiveViewChanged(oldVisibleViews, this.activeView, this.activeView);
        UpdateShowAllViewsButtonState();
    }

    /// <summary>
    /// Opens some view other than older so that both groups have content. It prefers the first
    /// visible opened view and falls back to the first view whose header button is shown. It
    /// returns false when neither exists. At least two views are required.
    /// </summary>
    private bool ShowNotVisibleView(IDocumentView older) {
        if(Document.Views.Count < 2) {
            throw new InvalidOperationException("Cannot split single view");
        }

        IDocumentView oldView = null;
        foreach(IDocumentView view in viewsToWindows.Keys) {
            if(view.Visible && view != older) {
                oldView = view;
                break;
            }
        }

        if(oldView == null) {
            foreach(IDocumentView view in getVisibleViews(true)) {
                if(view != older) {
                    oldView = view;
                    break;
                }
            }
        }

        if(oldView != null) {
            Document.OpenView(oldView);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Moves every non-main document to the other group; the first move creates the second group
    /// when there is only one. The first open non-main view's document is swapped to the end of the
    /// array so it is moved last.
    /// </summary>
    private void getMainControlBack() {
        Document[] allDocuments = new Document[GetAllWindows().Count];
        GetAllWindows().CopyTo(allDocuments, 0);

        IDocumentView subView = findView(false);
        for(int i = 0; i < allDocuments.Length; i++) {
            if(allDocuments[i].Tag == subView) {
                Document temp = allDocuments[i];
                allDocuments[i] = allDocuments[allDocuments.Length - 1];
                allDocuments[allDocuments.Length - 1] = temp;
                break;
            }
        }

        for(int i = 0; i < allDocuments.Length; i++) {
            if(allDocuments[i] != viewsToWindows[MainView]) {
                if(tabbedView.DocumentGroups.Count == 1) {
                    tabbedView.Controller.CreateNewDocumentGroup(allDocuments[i], Orientation.Horizontal);
                }
                else {
                    MoveDocumentToOppositeGroup(allDocuments[i]);
                }
            }
        }
    }

    /// <summary>
    /// Moves document to the other group
    /// </summary>
    /// <param name="document">The document to move.</param>
    private void MoveDocumentToOppositeGroup(Document document) {
        if(tabbedView.DocumentGroups.Count != 2) {
            throw new InvalidOperationException("Cannot move document");
        }

        tabbedView.Manager.BeginUpdate();
        try {
            // The document's position in the first group decides the direction passed to
            // MoveToDocumentGroup. Exactly two groups must exist.
            bool isFirstGroup = tabbedView.DocumentGroups.IndexOf(document.Parent) == 0;
            tabbedView.Controller.MoveToDocumentGroup(document, isFirstGroup);
        }
        finally {
            tabbedView.Manager.EndUpdate();
        }
    }

    /// <summary>
    /// Brings forward a view that already has a window. A placeholder window first receives the
    /// real control, docked to fill it. In split mode a secondary view makes its group visible and
    /// sizes the control and its parent to the client width and the group's length. It is then
    /// selected, and VisibleViews is rebuilt and reported if it lacked the main view or the newly
    /// selected view.
    /// </summary>
    private void openDocuments(IDocumentView newView) {
        Document newWindow = viewsToWindows[newView];

        if(newWindow.Control.Name == FakeControlName) {
            EnsureDeferredLayout();
            newWindow.Control.Name = WrapperControlName;
            Control dockedControl = (Control)newView.Control;
            newWindow.Control.Controls.Add(dockedControl);
            dockedControl.Dock = DockStyle.Fill;
        }

        if(WorkingState == LayoutMode.Classic) {
            ActivateWindow(newView);
        }
        else if(newView != MainView) {
            if(tabbedView.DocumentGroups.Count == 2 && !SplittedViewGroup.Visible) {
                SplittedViewGroup.Visible = true;
                ChangeOrientation();
            }

            Control controlToDock = (Control)newView.Control;
            Control firstGroup = controlToDock.Parent;
            System.Drawing.Size groupSize = new System.Drawing.Size(ClientSize.Width, SplittedViewGroup.GroupLength);

            firstGroup.Size = groupSize;
            controlToDock.Size = groupSize;

            tabbedView.Controller.Select(newWindow);
            if(!layout.VisibleViews.Contains(MainView) ||
               !layout.VisibleViews.Contains((IDocumentView)SplittedViewGroup.SelectedDocument.Tag)) {
                List<IDocumentView> oldVisibleViews = new List<IDocumentView>(layout.VisibleViews);

                layout.VisibleViews.Clear();
                layout.VisibleViews.Add(MainView);
                layout.VisibleViews.Add((IDocumentView)SplittedViewGroup.SelectedDocument.Tag);
                OnActiveViewChanged(oldVisibleViews, this.activeView, this.activeView);
            }
        }

        UpdateButtonMode(newView, true);
        UpdateShowAllViewsButtonState();
    }

    /// <summary>
    /// Creates the tabbed document and, in split mode, places it in the secondary group, inside one
    /// tabbed-view update.
    /// </summary>
    private void docking(IDocumentView newView) {
        tabbedView.BeginUpdate();
        try {
            Document tabbedDocument = this.convertViewToDocument(newView);

            if(WorkingState == LayoutMode.Splitted) {
                tryDocking(tabbedDocument);
            }
        }
        finally {
            tabbedView.EndUpdate();
        }
    }

    /// <summary>
    /// Asks the document whether the switch may proceed. The check runs for a real change, and also
    /// during initialization while an initial view is pending. A refusal aborts with
    /// OperationAbortedException only in classic mode; in split mode it is ignored.
    /// </summary>
    protected virtual void OnActiveViewChanging(IDocumentView newView) {
        if(newView != null) {
            if((IsInitializing() && initialView != null) || activeView != newView) {
                bool canceled = false;
                Document.OnActiveViewChanging(newView, ref canceled);
                if(canceled && WorkingState == LayoutMode.Classic) {
                    throw new OperationAbortedException();
                }
            }
        }
    }

    private void layout_ViewsCreated(object sender, EventArgs e) {
        CreateCommandPanel();
    }

    private void layout_ViewChanged(object sender, EventArgs<IDocumentView> e) {
        UpdateCurrentWindowInfo(e.Value);
    }

    /// <summary>
    /// Handles only the first window activation after the host is created: it unsubscribes itself
    /// and refreshes the command buttons if the activated window is this document's.
    /// </summary>
    private void WindowActivated(IWindow aWindow) {
        if(Document == null)
            return;
        ServiceManager.Windows.WindowActivated -= WindowActivated;
        if(Document.Window == aWindow) {
            DocumentsDocumentChanged(Document);
        }
    }

    private void DocumentsDocumentSaved(IDocument aDocument, string view) {
        DocumentsDocumentChanged(aDocument);
    }

    private void DocumentsDocumentChanged(IDocument aDocument) {
        if(aDocument == Document) {
            UpdateCommandButtons();
        }
    }

    /// <summary>
    /// Raised by the tabbed view before a tab becomes active; a refusal in classic mode throws out
    /// of the activation.
    /// </summary>
    private void dockManager_DocumentActivating(object sender, DevExpress.XtraBars.Docking2010.Views.DocumentEventArgs e) {
        OnActiveViewChanging((IDocumentView)e.Document.Tag);
    }

    /// <summary>
    /// Ignored during initialization. Otherwise the view is pushed into the document window with
    /// isActiveViewChanging set, so OnActiveViewChanging, already raised in DocumentActivating, is
    /// not raised again.
    /// </summary>
    private void dockManager_DocumentActivated(object sender, DevExpress.XtraBars.Docking2010.Views.DocumentEventArgs e) {
        if(IsInitializing()) {
            return;
        }
        IDocumentView theView = (IDocumentView)e.Document.Tag;
        if(theView != null && theView.Control != null) {
            isActiveViewChanging = true;
            try {
                Document.Window.ActiveView = theView;
            }
            finally {
                isActiveViewChanging = false;
            }
        }
    }

    /// <summary>
    /// Stores the main group's share of the container height as a truncated percentage, for example
    /// 240 of 600 gives 40. ChangeOrientation and SwapViews read this value.
    /// </summary>
    private void tabbedView_SplitterChanged(object sender, EventArgs e) {
        if(WorkingState == LayoutMode.Splitted) {
            layout.MainViewSpace = (int)((float)viewsToWindows[MainView].Parent.GroupLength / (float)tabbedView.Manager.ContainerControl.Height * 100);
        }
    }

    /// <summary>
    /// Returns focus to the active view's control when the floating parent form is activated,
    /// unless focus is already inside it.
    /// </summary>
    private void Parent_MdiActivate(object sender, EventArgs e) {
        if(ActiveView != null && !((Control)ActiveView.Control).ContainsFocus) {
            ((Control)ActiveView.Control).Focus();
        }
    }

    private void DocumentsActiveDocumentChanged(object sender, EventArgs e) {
        if(Devart.Shell.ServiceManager.Documents.ActiveDocument == this.Document) {
            UpdateCommandButtons();
        }
    }

    /// <summary>
    /// Raised by ForwardSelectPanel when focus is tabbed into it, so focus lands in the active
    /// view's control.
    /// </summary>
    private void NoFocusContainer_CanGetFocus(object sender, EventArgs e) {
        if(ActiveView != null && !((Control)ActiveView.Control).ContainsFocus) {
            ((Control)ActiveView.Control).Focus();
        }
    }

    /// <summary>
    /// The bar manager is bound to the document manager's container panel, with all user
    /// customization turned off and the shell's image list.
    /// </summary>
    private void CreateBarManager() {
        barManager = new BarManager();
        barManager.Form = documentManager.ContainerControl;
        barManager.AllowCustomization = false;
        barManager.AllowShowToolbarsPopup = false;
        barManager.AllowQuickCustomization = false;
        barManager.Images = Devart.Shell.ServiceManager.Images.ImageList;
        barManager.Controller = styledBarAndDockingController;
    }

    /// <summary>
    /// The header bar must be built before the documents menu, because the menu reuses the layout
    /// items the header bar creates.
    /// </summary>
    private void CreateCommandPanel() {
        CreateHeaderBar();

        CreateDocumentsMenu();

        if(layout != null) {
            CreateCommandsPanel();
        }
    }

    /// <summary>
    /// Builds a bottom-docked panel of command buttons, sorted by Position; with no commands no
    /// panel is created. The panel height is the top padding plus the first button's height, for
    /// example 16 + 23 = 39.
    /// </summary>
    private void CreateCommandsPanel() {
        ICollection<CommandInfo> commands = getCommands(null);
        if(commands == null || commands.Count == 0) {
            return;
        }
        commandPanel = new PanelControl();
        commandPanel.Size = new System.Drawing.Size(100, 100);
        commandPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
        Controls.Add(commandPanel);

        int height = 0;
        BaseControl lastButton = null;
        foreach(CommandInfo info in commands) {
            lastButton = createButton(info, lastButton);
            if(height == 0) {
                height = lastButton.Height;
                commandPanel.Height = BottomPanelPaddingTop + height;
            }
            commandPanel.Controls.Add(lastButton);
        }
    }

    /// <summary>
    /// One check item per view, in Document.Views order, then Hide and Show All when visibility may
    /// change. headerConextMenu_BeforePopup depends on this order: it takes the first Views.Count
    /// links as views and the next link as Hide. The menu opens from the bottom dock area.
    /// </summary>
    private void CreateDocumentsMenu() {
        if(Document.Views.Count <= 1) {
            return;
        }

        headerContextMenu = new PopupMenu(barManager);
        headerContextMenu.BeforePopup += headerConextMenu_BeforePopup;

        BarButtonItem buttonItem;
        foreach(IDocumentView view in Document.Views) {
            buttonItem = new BarButtonItem(barManager, view.Caption, Devart.Shell.ServiceManager.Images.GetImageIndex(view.ImageId));
            buttonItem.ButtonStyle = BarButtonStyle.Check;
            buttonItem.ItemClick += viewItem_ItemClick;
            buttonItem.Tag = view;
            headerContextMenu.AddItem(buttonItem);
        }

        if(layout == null || layout.CanChangeViewVisibility) {
            buttonItem = new BarButtonItem(barManager, ShellSR.HideCmdText);
            buttonItem.ItemClick += hideCurrentWindowItem_ItemClick;
            headerContextMenu.AddItem(buttonItem).BeginGroup = true;

            buttonItem = new BarButtonItem(barManager, ShellSR.ShowAllViews);
            buttonItem.ItemClick += showAllViewsItem_ItemClick;
            headerContextMenu.AddItem(buttonItem);
        }

        if(layout != null) {
            headerContextMenu.AddItem(this.changeLayoutToSplittedItem).BeginGroup = true;
            headerContextMenu.AddItem(this.changeLayoutToClassicItem);
            if(layout.CanSwapViews) {
                headerContextMenu.AddItem(this.changeMainViewItem);
            }
            if(layout.CanHideAdditionalViews) {
                headerContextMenu.AddItem(this.showAllViews);
            }
        }
        barManager.SetPopupContextMenu(barManager.DockControls[BarDockStyle.Bottom], headerContextMenu);
    }

    /// <summary>
    /// Built only for documents with more than one view. The bar docks at the top when the layout
    /// asks for top buttons and at the bottom otherwise, and it always takes a whole row.
    /// </summary>
    private void CreateHeaderBar() {
        if(Document.Views.Count <= 1) {
            return;
        }

        bool upsideDown = layout != null && layout.ViewButtonsPosition == Alignment.Top;
        headerBar = new DevExpress.XtraBars.Bar();
        barManager.Bars.Add(headerBar);
        headerBar.BarName = "toolBar";
        headerBar.CanDockStyle = upsideDown ? BarCanDockStyle.Top : BarCanDockStyle.Bottom;
        headerBar.DockCol = 0;
        headerBar.DockRow = 0;
        headerBar.DockStyle = upsideDown ? BarDockStyle.Top : BarDockStyle.Bottom;
        headerBar.OptionsBar.AllowQuickCustomization = false;
        headerBar.OptionsBar.DisableClose = true;
        headerBar.OptionsBar.DisableCustomization = true;
        headerBar.OptionsBar.DrawDragBorder = false;
        headerBar.OptionsBar.UseWholeRow = true;

        addViewButtons();

        if(layout != null) {
            // The two layout items share GroupIndex 10, so checking one unchecks the other; only
            // the one that becomes checked changes the mode.
            this.changeLayoutToSplittedItem = new BarCheckItem(barManager, WorkingState == LayoutMode.Splitted);
            this.changeLayoutToSplittedItem.Alignment = BarItemLinkAlignment.Right;
            this.changeLayoutToSplittedItem.GroupIndex = 10;
            this.changeLayoutToSplittedItem.Caption = ShellSR.ChangeDocumentViewLayoutToSplitText;
            this.changeLayoutToSplittedItem.Hint = ShellSR.ChangeDocumentViewLayoutToSplitToolTip;
            this.changeLayoutToSplittedItem.ImageIndex = Devart.Shell.ServiceManager.Images.GetImageIndex(82);
            this.changeLayoutToSplittedItem.CheckedChanged += layoutItem_CheckedChanged;
            headerBar.AddItem(this.changeLayoutToSplittedItem).BeginGroup = true;

            this.changeLayoutToClassicItem = new BarCheckItem(barManager, WorkingState == LayoutMode.Classic);
            this.changeLayoutToClassicItem.Alignment = BarItemLinkAlignment.Right;
            this.changeLayoutToClassicItem.GroupIndex = 10;
            this.changeLayoutToClassicItem.Caption = ShellSR.ChangeDocumentViewLayoutToClassicText;
            this.changeLayoutToClassicItem.Hint = ShellSR.ChangeDocumentViewLayoutToClassicToolTip;
            this.changeLayoutToClassicItem.ImageIndex = Devart.Shell.ServiceManager.Images.GetImageIndex(81);
            this.changeLayoutToClassicItem.CheckedChanged += layoutItem_CheckedChanged;
            headerBar.AddItem(this.changeLayoutToClassicItem);

            if(layout.CanHideAdditionalViews) {
                this.showAllViews = new BarButtonItem(barManager, ShellSR.HideAdditionalViewsText, Devart.Shell.ServiceManager.Images.GetImageIndex(79));
                this.showAllViews.Alignment = BarItemLinkAlignment.Right;

                // The button starts enabled only if a visible non-main view is among the queued
                // views.
                bool enabled = false;
                foreach(IDocumentView view in viewsToOpen) {
                    if(view != MainView && view.Visible) {
                        enabled = true;
                        break;
                    }
                }

                this.showAllViews.Enabled = enabled;
                this.showAllViews.Hint = ShellSR.HideAdditionalViewsToolTip;
                this.showAllViews.ItemClick += showAllViews_ItemClick;
                headerBar.AddItem(this.showAllViews);
            }
        }
    }

    /// <summary>
    /// With an isolated main button, the main view's button comes first, followed by a separator,
    /// and is skipped in the general list. Otherwise the main view stays in the list and is hidden
    /// when the layout says its button is not visible. The swap button, if any, follows the
    /// isolated main button.
    /// </summary>
    private void addViewButtons() {
        IDocumentView mainView = MainView;
        bool isMainViewItemActive = mainView != null && (layout == null || layout.IsMainViewButtonIsolated);
        bool isMainViewVisible = layout == null || layout.IsMainViewButtonVisible;

        if(isMainViewItemActive) {
            createHeaderButton(mainView);
        }

        if(layout != null && layout.CanSwapViews) {
            createMainViewButton();
        }

        addHeaderForView(mainView, isMainViewItemActive, isMainViewVisible);

        if(isMainViewItemActive) {
            headerBar.ItemLinks[1].BeginGroup = true;
        }
    }

    /// <summary>
    /// Adds a button for every view. viewToSkip is left out when skip is true, and hidden when
    /// selected is false.
    /// </summary>
    private void addHeaderForView(IDocumentView viewToSkip, bool skip, bool selected) {
        for(int i = 0; i < Document.Views.Count; i++) {
            IDocumentView visitedView = Document.Views[i];
            if(!(visitedView == viewToSkip && skip)) {
                BarItemLink link = createHeaderButton(visitedView);
                if(visitedView == viewToSkip && !selected) {
                    link.Visible = false;
                    link.Item.Visibility = BarItemVisibility.Never;
                }
            }
        }
    }

    /// <summary>
    /// Starts disabled and visible only in split mode; UpdateLayoutMenuButtonName enables it when
    /// both groups are shown.
    /// </summary>
    private void createMainViewButton() {
        this.changeMainViewItem = new BarButtonItem(barManager, ShellSR.ChangeMainDocumentViewText,
                                                    Devart.Shell.ServiceManager.Images.GetImageIndex(80));

        this.changeMainViewItem.Alignment = BarItemLinkAlignment.Left;
        this.changeMainViewItem.Enabled = false;
        this.changeMainViewItem.Hint = ShellSR.ChangeMainDocumentViewToolTip;
        this.changeMainViewItem.ItemClick += changeMainViewItem_ItemClick;
        this.changeMainViewItem.Visibility = layout.IsLayoutActive ? BarItemVisibility.Always : BarItemVisibility.Never;
        headerBar.AddItem(this.changeMainViewItem);
    }

    /// <summary>
    /// All view buttons share GroupIndex 1 with AllowAllUp off, so exactly one stays checked like a
    /// radio group. The Tag links the button to its view for all later lookups. With top buttons
    /// the caption font is bold, but only applied where UpdateCurrentWindowButtonInfo turns UseFont
    /// on.
    /// </summary>
    private BarItemLink createHeaderButton(IDocumentView aView) {
        BarCheckItem item = new BarCheckItem(barManager);
        item.Caption = aView.Caption;
        item.GroupIndex = 1;
        item.AllowAllUp = false;
        item.ImageIndex = Devart.Shell.ServiceManager.Images.GetImageIndex(aView.ImageId);
        item.PaintStyle = BarItemPaintStyle.CaptionGlyph;
        item.Tag = aView;
        item.Alignment = BarItemLinkAlignment.Left;
        item.Visibility = aView.Visible ? BarItemVisibility.Always : BarItemVisibility.Never;
        item.ItemClick += windowButton_ItemClick;
        if(layout != null && layout.ViewButtonsPosition == Alignment.Top) {
            WinUtils.FixFPU();

            item.Appearance.Font = new System.Drawing.Font(item.Font, System.Drawing.FontStyle.Bold);
        }
        return headerBar.AddItem(item);
    }

    /// <summary>
    /// Shows or hides the view's header button to match view.Visible; raised through the layout's
    /// ViewChanged event.
    /// </summary>
    private void UpdateCurrentWindowInfo(IDocumentView window) {
        if(headerBar == null) {
            return;
        }
        foreach(BarItemLink link in headerBar.ItemLinks) {
            BarCheckItem barCheckItem = link.Item as BarCheckItem;
            if(barCheckItem != null && barCheckItem.Tag == window) {
                if(window.Visible) {
                    link.Visible = true;
                    barCheckItem.Visibility = BarItemVisibility.Always;
                }
                else {
                    link.Visible = false;
                    barCheckItem.Visibility = BarItemVisibility.Never;
                }
            }
        }
    }

    /// <summary>
    /// Re-queries each command and enables its button only when the command is both enabled and
    /// visible. Commands that change their client's text also get new text and a new width, while
    /// the panel's button height is kept.
    /// </summary>
    private void UpdateCommandButtons() {
        if(commandPanel != null) {
            foreach(SimpleButton button in commandPanel.Controls) {
                ICommand command = button.Tag as ICommand;
                ServiceManager.Commands.UpdateCommand(command, null);
                button.Enabled = command.Enabled && command.Visible;
                if((command.Behaviour & DisplayCommandInCommandPanelBehaviour.ChangesTextOfClient) != 0) {
                    button.Text = command.Text;
                    int oldHeight = button.Height;
                    button.Size = button.CalcBestSize();
                    button.Height = oldHeight;
                }
            }
        }
    }

    /// <summary>
    /// Creates one command button to the right of lastButton, 8 pixels after its right edge, with
    /// tab order following creation order. A drop-down command gets a popup of its sorted
    /// subcommands. When the Global shortcut table has an entry, the shortcut is appended to the
    /// tooltip, as in "Save (Ctrl+S)".
    /// </summary>
    private BaseControl createButton(CommandInfo commandInfo, BaseControl lastButton) {
        ICommand command = commandInfo.Command;

        SimpleButton button;

        if(commandInfo.ControlType == CommandBarControlType.DropdownButton) {
            DropDownButton dropDown = new DropDownButton();
            ICollection<CommandInfo> subcommands = getCommands(command);

            if(subcommands != null && subcommands.Count > 0) {
                PopupMenu menu = new PopupMenu(barManager);
                menu.BeforePopup += menu_BeforePopup;
                foreach(CommandInfo subInfo in subcommands) {
                    createMenuItem(menu, subInfo);
                }
                dropDown.DropDownControl = menu;
            }
            button = dropDown;
        }
        else {
            button = new SimpleButton();
        }

        ServiceManager.Commands.UpdateCommand(command, null);

        button.Text = command.Text;
        button.ToolTip = command.ToolTip;

        int previousButtonRight = lastButton != null ? lastButton.Right : 0;
        button.Location = new System.Drawing.Point(BottomPanelPaddingLeft + previousButtonRight, 8);
        button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
        button.Click += commandButton_Click;
        button.ImageList = ServiceManager.Images.ImageList;
        button.ImageIndex = ServiceManager.Images.GetImageIndex(command.ImageId);
        button.ImageLocation = ImageLocation.MiddleLeft;
        button.TabIndex = (lastButton != null ? (lastButton.TabIndex + 1) : 0);
        button.TabStop = true;
        button.Tag = command;

        button.Size = button.CalcBestSize();

        IShortcutManager shortcutManager = ServiceManager.TryGetService<IShortcutManager>();
        if(shortcutManager != null) {
            IShortcutTableEntry entry = getShortcut(shortcutManager, "Global", command);
            if(entry != null) {
                button.ToolTip = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} ({1})", command.ToolTip,
                                              new BarShortcut((Keys)entry.FirstKey, (Keys)entry.SecondKey));
            }
        }

        button.Enabled = command.Enabled && command.Visible;

        return button;
    }

    /// <summary>
    /// Removes the click handlers from the command buttons; Dispose calls it.
    /// </summary>
    private void FixCommandPanel() {
        if(commandPanel != null) {
            foreach(SimpleButton button in commandPanel.Controls) {
                button.Click -= commandButton_Click;
            }
        }
    }

    /// <summary>
    /// Commands for one level, null meaning the top level; the result is null when there are none,
    /// otherwise a copy sorted by Position.
    /// </summary>
    private System.Collections.Generic.ICollection<CommandInfo> getCommands(ICommand command) {
        ICollection<CommandInfo> toolbarCollection = layout.GetCommands(command);
        if(toolbarCollection == null || toolbarCollection.Count == 0) {
            return null;
        }

        List<CommandInfo> result = new List<CommandInfo>(toolbarCollection);
        result.Sort(delegate(CommandInfo left, CommandInfo right) { return left.Position.CompareTo(right.Position); });
        return result;
    }

    /// <summary>
    /// Null when the context or the active scheme's table for it is missing.
    /// </summary>
    private IShortcutTableEntry getShortcut(IShortcutManager manager, string contextName, ICommand command) {
        IShortcutContext context = manager.Contexts[contextName];
        if(context == null)
            return null;
        IShortcutTable shortcutTable = manager.ActiveScheme.ShortcutTables[context.Name];
        if(shortcutTable == null)
            return null;
        return shortcutTable.FindEntry(command);
    }

    /// <summary>
    /// The command travels in Tag; menu_BeforePopup refreshes the item's state each time the menu
    /// opens.
    /// </summary>
    private void createMenuItem(PopupMenu menu, CommandInfo commandInfo) {
        ICommand command = commandInfo.Command;

        BarButtonItem item = new BarButtonItem();
        item.Caption = command.Text;
        item.Hint = command.ToolTip;
        item.ImageIndex = Devart.Shell.ServiceManager.Images.GetImageIndex(command.ImageId);
        item.ItemClick += commandItem_ItemClick;
        item.Tag = command;

        menu.AddItem(item);
    }

    /// <summary>
    /// Shows or hides the button of one view. In split mode a non-isolated main button ignores the
    /// request and follows IsMainViewButtonVisible. Only the first matching link is handled, and
    /// nothing is refreshed when its state already matches.
    /// </summary>
    private void UpdateButtonMode(IDocumentView window, bool visible) {
        if(headerBar == null) {
            return;
        }

        if(layout != null && layout.IsLayoutActive && !layout.IsMainViewButtonIsolated && window == MainView) {
            visible = layout.IsMainViewButtonVisible;
        }

        bool hasChanged = false;
        foreach(BarItemLink link in headerBar.ItemLinks) {
            if(link.Item.Tag == window) {
                BarItemVisibility visibility = visible ? BarItemVisibility.Always : BarItemVisibility.Never;
                if(link.Item.Visibility == visibility && link.Visible == visible) {
                    break;
                }
                link.Item.Visibility = visibility;
                link.Visible = visible;
                UpdateCurrentWindowButtonInfo();
                hasChanged = true;
                break;
            }
        }
        if(hasChanged) {
            UpdateButtonPanelVisibility();
        }
    }

    private void UpdateButtonPanelVisibility() {
        if(headerBar == null) {
            return;
        }

        // Counts links tagged with a visible view. When the layout forbids changing visibility,
        // the bar is shown only for two or more such views; otherwise it is always shown.
        int visibleCount = 0;
        foreach(BarItemLink link in headerBar.ItemLinks) {
            IDocumentView theView = link.Item.Tag as IDocumentView;
            if(theView != null && theView.Visible) {
                visibleCount++;
            }
        }

        if(layout != null && !layout.CanChangeViewVisibility) {
            headerBar.Visible = visibleCount > 1;
        }
        else {
            headerBar.Visible = true;
        }
    }

    /// <summary>
    /// The swap button is visible only in split mode and enabled only when both groups exist and
    /// are visible.
    /// </summary>
    private void UpdateLayoutMenuButtonName() {
        if(changeMainViewItem != null) {
            changeMainViewItem.Visibility = WorkingState == LayoutMode.Splitted ? BarItemVisibility.Always : BarItemVisibility.Never;
            changeMainViewItem.Enabled = WorkingState == LayoutMode.Splitted && ((tabbedView.DocumentGroups.Count == 2) &&
                                                                                 (tabbedView.DocumentGroups[0].Visible) && (tabbedView.DocumentGroups[1].Visible));
        }
    }

    private void UpdateCurrentWindowButtonInfo() {
        UpdateCurrentWindowButtonInfo(false);
    }

    /// <summary>
    /// Checks the button of the active view. With a layout, and unless firstGroupExists is true, it
    /// also puts a separator before the first visible non-main button and bolds buttons whose view
    /// is selected in a group while the layout is active. Because &amp;&amp; binds tighter than ||,
    /// the test is either (top buttons, more than two views and selected in group 0) or (two groups
    /// and selected in group 1).
    /// </summary>
    private void UpdateCurrentWindowButtonInfo(bool firstGroupExists) {
        if(headerBar == null) {
            return;
        }

        bool separatorAdded = false;
        foreach(BarItemLink link in headerBar.ItemLinks) {
            BarCheckItem item = link.Item as BarCheckItem;
            if(item != null) {
                IDocumentView theView = item.Tag as IDocumentView;
                if(theView != null) {
                    item.Checked = item.Tag == activeView;
                    if(!firstGroupExists && layout != null) {
                        if(!separatorAdded && item.Visibility == BarItemVisibility.Always && theView != MainView) {
                            link.BeginGroup = true;
                            separatorAdded = true;
                        }
                        else {
                            link.BeginGroup = false;
                        }
                        bool rightDocumentIsSelected = layout.ViewButtonsPosition == Alignment.Top && Document.Views.Count > 2 &&
                            ((BaseDocument)tabbedView.DocumentGroups[0].SelectedDocument).Tag == item.Tag ||
                            (tabbedView.DocumentGroups.Count > 1 && ((BaseDocument)tabbedView.DocumentGroups[1].SelectedDocument).Tag == item.Tag);
                        item.Appearance.Options.UseFont = layout.IsLayoutActive && rightDocumentIsSelected;
                    }
                }
            }
        }
        UpdateLayoutMenuButtonName();
    }

    /// <summary>
    /// The collapse/expand button is enabled only in split mode when some non-main view's button is
    /// shown. Its image shows whether both groups are visible; disabled buttons always get the
    /// collapsed-state image.
    /// </summary>
    private void UpdateShowAllViewsButtonState() {
        if(layout == null || !layout.CanHideAdditionalViews) {
            return;
        }

        if(WorkingState != LayoutMode.Splitted) {
            showAllViews.Enabled = false;
        }
        else if(getVisibleViews(false).Count > 0) {
            showAllViews.Enabled = true;

            if(tabbedView.DocumentGroups.Count == 2 && tabbedView.DocumentGroups[0].Visible && tabbedView.DocumentGroups[1].Visible) {
                showAllViews.ImageIndex = Devart.Shell.ServiceManager.Images.GetImageIndex(78);
            }
            else {
                showAllViews.ImageIndex = Devart.Shell.ServiceManager.Images.GetImageIndex(79);
            }
        }
        else {
            showAllViews.Enabled = false;
        }

        if(!showAllViews.Enabled) {
            showAllViews.ImageIndex = Devart.Shell.ServiceManager.Images.GetImageIndex(79);
        }
    }

    /// <summary>
    /// Right-clicking a view button first activates the view under the cursor, so the context menu
    /// acts on it.
    /// </summary>
    private void ActivateViewUnderMouse() {
        System.Drawing.Point mouseCoordinates = Control.MousePosition;
        for(int i = 0; i < headerBar.ItemLinks.Count; i++) {
            BarItemLink link = headerBar.ItemLinks[i];
            if(link.Item.Visibility == BarItemVisibility.Always) {
                IDocumentView theView = link.Item.Tag as IDocumentView;
                if(theView != null) {
                    if(link.ScreenBounds.Contains(mouseCoordinates)) {
                        ActivateSelectedWindow(theView);
                        return;
                    }
                }
            }
        }
    }

    private void layoutItem_CheckedChanged(object sender, ItemClickEventArgs e) {
        if(((BarCheckItem)sender).Checked) {
            if(sender == changeLayoutToClassicItem) {
                WorkingState = LayoutMode.Classic;
            }
            else {
                WorkingState = LayoutMode.Splitted;
            }
        }
    }

    /// <summary>
    /// Collapses the secondary group when both groups are visible, and focuses the active view
    /// afterwards; otherwise expands it.
    /// </summary>
    private void showAllViews_ItemClick(object sender, ItemClickEventArgs e) {
        bool toVericalMode = tabbedView.DocumentGroups.Count == 2 && tabbedView.DocumentGroups[0].Visible && tabbedView.DocumentGroups[1].Visible;

        ShowAdditionalViews(!toVericalMode);
        UpdateCurrentWindowButtonInfo();
        if(toVericalMode) {
            viewsToWindows[this.ActiveView].Control.Focus();
        }
    }

    /// <summary>
    /// Clicking the active view's button in split mode with two groups collapses the secondary
    /// group. Any other click activates the view. If activation fails, for example when the
    /// document refuses the change, the checked states are restored and the exception is rethrown.
    /// </summary>
    private void windowButton_ItemClick(object sender, ItemClickEventArgs e) {
        IDocumentView window = (IDocumentView)e.Item.Tag;
        if(Document.Window.ActiveView == window && WorkingState == LayoutMode.Splitted) {
            if(tabbedView.DocumentGroups.Count > 1) {
                ShowAdditionalViews(false);
                return;
            }
        }
        else {
            try {
                ActivateSelectedWindow(window);
            }
            catch {
                UpdateCurrentWindowButtonInfo(true);
                throw;
            }
        }
    }

    private void changeMainViewItem_ItemClick(object sender, ItemClickEventArgs e) {
        SwapViews();
    }

    private void commandButton_Click(object sender, EventArgs e) {
        SimpleButton button = sender as SimpleButton;
        ICommand command = (ICommand)button.Tag;

        CommandStatus status = ServiceManager.Commands.InvokeCommand(command, null);
        // A drop-down status from the command opens the button's menu, if the button has one.
        if(status == CommandStatus.Dropdown || status == CommandStatus.CtrlDropdown) {
            DropDownButton dropDown = button as DropDownButton;
            if(dropDown != null) {
                dropDown.ShowDropDown();
            }
        }
    }

    private void menu_BeforePopup(object sender, CancelEventArgs e) {
        foreach(BarItemLink link in (sender as DevExpress.XtraBars.PopupMenu).ItemLinks) {
            ICommand command = link.Item.Tag as ICommand;
            ServiceManager.Commands.UpdateCommand(command, null);
            link.Item.Enabled = command.Enabled;
            link.Visible = command.Visible;
        }
    }

    private void commandItem_ItemClick(object sender, ItemClickEventArgs e) {
        ICommand command = (ICommand)e.Item.Tag;
        ServiceManager.Commands.InvokeCommand(command, null);
    }

    /// <summary>
    /// Marks the active view's item as down. The Hide item is enabled only when more than one
    /// opened view is visible and the main view would not be hidden in split mode.
    /// </summary>
    private void headerConextMenu_BeforePopup(object sender, CancelEventArgs e) {
        ActivateViewUnderMouse();

        for(int i = 0; i < Document.Views.Count; i++) {
            IDocumentView theView = (IDocumentView)((BarItemLink)headerContextMenu.ItemLinks[i]).Item.Tag;
            ((BarButtonItem)((BarItemLink)headerContextMenu.ItemLinks[i]).Item).Down = theView == activeView;
        }
        if(layout == null || layout.CanChangeViewVisibility) {
            ((BarItemLink)headerContextMenu.ItemLinks[Document.Views.Count]).Item.Enabled = getVisibleViewsFromWindows(true).Count > 1 &&
                (WorkingState == LayoutMode.Classic || activeView != MainView);
        }
    }

    private void viewItem_ItemClick(object sender, ItemClickEventArgs e) {
        ActivateSelectedWindow((IDocumentView)e.Item.Tag);
    }

    private void hideCurrentWindowItem_ItemClick(object sender, ItemClickEventArgs e) {
        CloseView(activeView);
    }

    /// <summary>
    /// Makes every hidden view visible and shows its header button.
    /// </summary>
    private void showAllViewsItem_ItemClick(object sender, ItemClickEventArgs e) {
        foreach(IDocumentView visitedWindow in Document.Views) {
            if(!visitedWindow.Visible) {
                UpdateButtonMode(visitedWindow, true);
                visitedWindow.Visible = true;
            }
        }
        UpdateShowAllViewsButtonState();
    }

    /// <summary>
    /// A panel that raises its handler instead of selecting itself when focus moves forward into it
    /// with Tab; every other selection goes to the base class.
    /// </summary>
    private class ForwardSelectPanel : XtraUserControl {
        private EventHandler tabPress;

        public void AddSelectedHandler(EventHandler handler) {
            tabPress += handler;
        }

        public void RemoveSelectedHandler(EventHandler handler) {
            tabPress -= handler;
        }

        protected override void Select(bool directed, bool forward) {
            if(directed && forward) {
                tabPress(this, EventArgs.Empty);
            }
            else {
                base.Select(directed, forward);
            }
        }
    }
}
