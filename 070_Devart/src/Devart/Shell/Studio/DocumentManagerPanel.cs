/*
 * Shows one document's views as tabs in a tabbed document manager. In classic layout all tabs sit
 * in one group. When the document supports a split layout, the main view's tab sits in one group
 * and the additional views share a second group. AssignDocument resets the panel and raises an
 * initialization counter, so OpenView only queues views. EndInitialize then builds the view button
 * bar, the settings popup and the command panel, creates the queued tabs and activates the stashed
 * view. Activation, swapping and layout switches all look up tabs in the _documents map, then
 * rebuild the layout's VisibleViews list and report it to the window service. Window redraw is
 * held through a counter shared with the document managers' delayed UI operations, and is restored
 * when that counter returns to zero.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using DevExpress.XtraEditors;
using DevExpress.XtraTab;

using Devart.Common;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;

namespace Devart.Shell.Studio {
  internal class DocumentManagerPanel : XtraUserControl, ICommandTarget {
    #region Fields

    /// <summary>
    /// GetOrCreateDocumentForView names each tab's wrapper control with one of these. The wrapper
    /// name marks a wrapper that holds the view's control. The fake name marks an empty placeholder
    /// for a view without a control, which ShowView fills later.
    /// </summary>
    const string wrapperControlName = "WrapperControl";
    const string fakeControlName = "FakeControl";

    /// <summary>
    /// The document whose views are shown; set by AssignDocument and cleared in Dispose.
    /// </summary>
    protected IDocument _document;
    /// <summary>
    /// The value returned by ActiveView; it is written by SetActiveView(oldView, newView), and
    /// Dispose resets it to null.
    /// </summary>
    IDocumentView _active;
    /// <summary>
    /// The view to activate when the outermost EndInitialize runs. AssignDocument sets it to the
    /// queued view named by InitialView, otherwise to the first queued view, and EndInitialize
    /// clears it.
    /// </summary>
    IDocumentView _stashActiveView;
    /// <summary>
    /// Non-null only when the document implements the split layout interface; the split-specific
    /// paths below read it without a null check.
    /// </summary>
    ISupportSplittedLayout _layout;
    ISupportStatusBar _statusBar;
    /// <summary>
    /// Maps each opened view to its tab document. GetOrCreateDocumentForView adds entries with
    /// Dictionary.Add, so a view that already has a tab must not be passed to it again.
    /// </summary>
    Dictionary<IDocumentView, Document> _documents;
    /// <summary>
    /// Initialization depth. While it is non-zero, OpenView only queues views, the ActiveView
    /// setter ignores assignments and tab activations are not pushed to the window.
    /// </summary>
    int _beginInitializeCounter;
    /// <summary>
    /// True while DocumentPanelDocumentActivated assigns the window's active view. Any
    /// SetActiveView reached during that assignment then skips OnActiveViewChanging, which already
    /// ran when the tab was activating.
    /// </summary>
    bool _activationDenied;
    /// <summary>
    /// Views queued by OpenView during initialization. OpenClosedViewsOnClassicSwitch creates their
    /// tabs, and DrawLayoutChangeCommands reads them to decide whether the show/hide button starts
    /// enabled.
    /// </summary>
    List<IDocumentView> _viewsToOpen;

    DocumentPanelTabbedView _tabbedView;
    CustomNativeDocumentManager _documentManager;
    StyledBarAndDockingController _barAndDockingController;
    Panel _containerControl;
    PanelControl _commandsPanel;
    /// <summary>
    /// Chooses GetCommandsForDialogWindow over GetCommands when the command panel is built.
    /// </summary>
    bool _occupied;

    /// <summary>
    /// Number of pending reasons to hold redraw. The panel's own hold counts as one, and each
    /// delayed operation reported by a document manager adds one. RestoreAfterNonLayoutOperation
    /// runs when CallRedrawWindow brings the counter back to zero.
    /// </summary>
    private int _patchCounter;
    /// <summary>
    /// Handle of the ancestor whose redraw is held. It is IntPtr.Zero when nothing is held, and
    /// Dispose tests for that before restoring.
    /// </summary>
    IntPtr _window;
    /// <summary>
    /// Set while SuspendWindowRedraw runs, so a re-entrant call returns at once.
    /// </summary>
    bool _activationPatched;
    BarManager _barManager;
    private PopupMenu _documentButtonPopup;
    private BarItem _showHideAdditionalViewsCommand;
    private BarCheckItem _splitLayoutMenuCommand;
    private BarCheckItem _classicLayoutMenuCommand;
    private BarItem _changeMainViewCommand;
    /// <summary>
    /// Bar holding one check button per view (each tagged with its view), plus the swap, layout,
    /// show/hide and toggle buttons. It is only created when the document has more than one view,
    /// so every use checks it for null first.
    /// </summary>
    private DocumentViewsBar _viewButtonsBar;
    private BarButtonItem _toggleViewsForwardButton;
    private BarButtonItem _toggleViewsBackwardButton;
    #endregion

    #region Construction and destruction
    /// <summary>
    /// Changes, reloads and saves of any document all go to DocumentChanged, which only acts on
    /// this panel's document. Dispose removes the same five handlers.
    /// </summary>
    public DocumentManagerPanel() {
      Dock = DockStyle.Fill;
      _documents = new Dictionary<IDocumentView, Document>();

      InitializeComponent();

      ServiceManager.Documents.DocumentChanged += DocumentChanged;
      ServiceManager.Documents.DocumentReloaded += DocumentChanged;
      ServiceManager.Documents.DocumentSaved += DocumentChanged;

      ServiceManager.Documents.ActiveDocumentChanged += ActiveDocumentChanged;
      ServiceManager.Windows.WindowActivated += WindowActivated;
    }

    /// <summary>
    /// The bar manager's controller is the bar and docking controller shared with the document
    /// manager, and it is disposed before the bar manager itself. A redraw hold that is still open
    /// (_window set) is released here, so the held ancestor is restored before the tabs are
    /// disposed.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (_barManager != null) {
          if (_barManager.Controller != null) {
            _barManager.Controller.Dispose();
          }
          _barManager.Dispose();
          _barManager = null;
        }

        ServiceManager.Documents.DocumentChanged -= DocumentChanged;
        ServiceManager.Documents.DocumentSaved -= DocumentChanged;
        ServiceManager.Documents.DocumentReloaded -= DocumentChanged;
        ServiceManager.Windows.WindowActivated -= WindowActivated;
        ServiceManager.Documents.ActiveDocumentChanged -= ActiveDocumentChanged;

        if (_documentButtonPopup != null) {
          _documentButtonPopup.Dispose();
          _documentButtonPopup = null;
        }

        _active = null;
        _documents = null;
        _document = null;
        if (_layout != null) {
          _layout.ViewsCreated -= LayoutViewsCreated;
          _layout.ViewChanged -= LayoutViewChanged;
          DetachCommandButtons();
        }
        if (_window != IntPtr.Zero) {
          RestoreAfterNonLayoutOperation();
        }
        if (_documentManager != null) {
          _documentManager.Dispose();
          _documentManager = null;
        }

        BaseFloatDocumentForm parent = Parent as BaseFloatDocumentForm;
        if (parent != null) {
          parent.MdiActivate -= FloatParentMdiActivate;
        }
      }
      // Runs whether or not disposing is true, before the base class tears the control down.
      Enabled = false;

      base.Dispose(disposing);
    }

    /// <summary>
    /// Hides tab headers and turns off closing, docking, floating and the document selector on the
    /// tabbed view, so views are switched through the buttons this class builds. View, controller
    /// and container are assigned to the document manager inside BeginUpdate/EndUpdate, so they
    /// take effect together. The container's SelectRequested event sends focus on to the active
    /// view.
    /// </summary>
    void InitializeComponent() {
      _containerControl = new Panel();
      _barAndDockingController = new StyledBarAndDockingController();
      _barAndDockingController.PropertiesBar.AllowLinkLighting = false;
      _barAndDockingController.PaintStyleName = CustomPaintStyles.NoBordersTabPaintStyle;
      _containerControl.SuspendLayout();
      SuspendLayout();
      _containerControl.Dock = DockStyle.Fill;
      _containerControl.SelectRequested += _containerControl_Enter;
      _tabbedView = new DocumentPanelTabbedView();
      _tabbedView.AllowResetLayout = DefaultBoolean.False;
      _tabbedView.DocumentProperties.AllowClose = false;
      _tabbedView.DocumentProperties.AllowDock = false;
      _tabbedView.DocumentProperties.AllowDockFill = false;
      _tabbedView.DocumentProperties.AllowFloat = false;
      _tabbedView.DocumentGroupProperties.ClosePageButtonShowMode = ClosePageButtonShowMode.InAllTabPageHeaders;
      _tabbedView.DocumentGroupProperties.HeaderButtonsShowMode = TabButtonShowMode.Never;
      _tabbedView.DocumentGroupProperties.ShowTabHeader = false;
      _tabbedView.UseDocumentSelector = DefaultBoolean.False;
      _tabbedView.DocumentActivating += DocumentPanelDocumentActivate;
      _tabbedView.DocumentActivated += DocumentPanelDocumentActivated;
      _tabbedView.GroupLengthChanged += _documentManager_GroupLengthChanged;
      _documentManager = new CustomNativeDocumentManager();
      _documentManager.BeginUpdate();
      _documentManager.View = _tabbedView;
      _documentManager.BarAndDockingController = _barAndDockingController;
      _documentManager.ContainerControl = _containerControl;
      _documentManager.EndUpdate();
      Controls.Add(_containerControl);
      _containerControl.ResumeLayout(false);
      _containerControl.PerformLayout();
      ResumeLayout(false);
      PerformLayout();
    }
    #endregion

    #region Properties

    public IDocument Document {
      get { return _document; }
    }

    /// <summary>
    /// Assignments are ignored during initialization and when the value is unchanged. Otherwise
    /// SetActiveView asks the document first, and in classic layout a refusal surfaces as
    /// OperationCanceledException.
    /// </summary>
    public virtual IDocumentView ActiveView {
      get { return _active; }
      set {
        if (!IsInitializePhase && _active != value) {
          SetActiveView(_active, value);
        }
      }
    }

    /// <summary>
    /// Read by GetCommands, so it affects command buttons built after it is set.
    /// </summary>
    internal bool Occupied {
      get { return _occupied; }
      set { _occupied = value; }
    }

    /// <summary>
    /// Null when the document has no split layout support.
    /// </summary>
    IDocumentView MainView {
      get { return _layout == null ? null : _layout.MainView; }
    }

    /// <summary>
    /// The first link of the view bar stands for the main view. This swaps caption, tag and image
    /// between that button and the button tagged with newView, then makes newView the layout's main
    /// view, so the first button still shows the main view. It throws when no button carries
    /// newView, and does nothing without a layout or when newView already is main.
    /// </summary>
    void SwapViewsInternal(IDocumentView newView) {
      if (_layout != null && _layout.MainView != newView) {
        BarItem mainViewButton = _viewButtonsBar.ItemLinks[0].Item;
        BarItem newMainViewButton = null;
        foreach (BarItemLink link in _viewButtonsBar.ItemLinks) {
          if (link.Item.Tag == newView) {
            newMainViewButton = link.Item;
            break;
          }
        }
        if (newMainViewButton == null) {
          throw new InvalidOperationException();
        }
        mainViewButton.Caption = newView.Caption;
        mainViewButton.Tag = newView;
        mainViewButton.ImageIndex = ServiceManager.Images.GetImageIndex(newView.ImageId);
        newMainViewButton.Caption = _layout.MainView.Caption;
        newMainViewButton.Tag = _layout.MainView;
        newMainViewButton.ImageIndex = ServiceManager.Images.GetImageIndex(_layout.MainView.ImageId);

        _layout.MainView = newView;
      }
    }

    /// <summary>
    /// Split exactly when a layout exists and reports itself active. The setter calls
    /// OnLayoutModeChange only on a real change.
    /// </summary>
    LayoutMode LayoutMode {
      get { return _layout != null && _layout.IsLayoutActive ? LayoutMode.Split : LayoutMode.Classic; }
      set {
        if (LayoutMode != value) {
          OnLayoutModeChange(value);
        }
      }
    }

    protected bool IsInitializePhase {
      get { return _beginInitializeCounter != 0; }
    }

    /// <summary>
    /// Returns the group that does not hold the main view's tab, but only in split layout with
    /// exactly two groups; otherwise it returns null. Split-layout callers use the result without a
    /// null check, so they depend on two groups being present.
    /// </summary>
    DocumentGroup SecondaryDocumentGroup {
      get {
        if (MainView == null || LayoutMode == LayoutMode.Classic || _tabbedView.DocumentGroups.Count != 2)
          return null;
        Document parent = _documents[MainView];
        foreach (DocumentGroup documentGroup in _tabbedView.DocumentGroups) {
          if (documentGroup != parent.Parent) {
            return documentGroup;
          }
        }
        return null;
      }
    }

    /// <summary>
    /// True when the view buttons sit at the bottom. This decides whether the main view's tab lives
    /// in group 0 (prominent) or group 1, both in LayoutGroupSeparator and when groups are built.
    /// It requires a layout.
    /// </summary>
    bool IsProminentMainView {
      get { return _layout.ViewButtonsPosition == Alignment.Bottom; }
    }

    BaseDocumentCollection DocumentViews { get { return _tabbedView.Documents; } }

    protected Dictionary<IDocumentView, Document> Documents { get { return _documents; } }

    #endregion
    #region Document panel members

    /// <summary>
    /// Removes and disposes every tab control, then clears the map and the queue before raising the
    /// initialization counter. Each OpenView below therefore only queues. EndInitialize runs in the
    /// finally block, so queued tabs are created and the stashed view activated even if queuing
    /// throws.
    /// </summary>
    public void AssignDocument(IDocument document) {
      while (_tabbedView.Controller.View.Documents.Count > 0) {
        Control control = _tabbedView.Controller.View.Documents[0].Control;
        _tabbedView.Controller.View.RemoveDocument(control);
        control.Dispose();
      }
      if (_documents != null)
        _documents.Clear();
      if (_viewsToOpen != null)
        _viewsToOpen.Clear();
      DisallowActivationUntilEndInitialize();
      _document = document;
      _layout = _document as ISupportSplittedLayout;
      _statusBar = _document as ISupportStatusBar;
      // A bar manager is needed for the view bar, and for the command panel's popups whenever a
      // split layout exists.
      bool multipleViews = _document.Views.Count > 1 || _layout != null;
      if (multipleViews) {
        InstallBarManager();
        // A layout with no views yet has nothing to draw; LayoutViewsCreated draws the bars once
        // the views exist.
        if (_layout != null && _document.Views.Count == 0) {
          _layout.ViewsCreated += LayoutViewsCreated;
        }
        if (_layout != null) {
          _layout.ViewChanged += LayoutViewChanged;
        }
      }
      IDocumentView initialView = null;
      try {
        foreach (IDocumentView view in _document.Views) {
          if (view.Visible && view.Control != null) {
            if (_document.InitialView == view.Name) {
              _stashActiveView = view;
            }
            if (initialView == null) {
              initialView = view;
            }
            OpenView(view);
          }
        }
        // When no view was both visible and backed by a control, the first view is queued
        // regardless of its visibility, and it becomes the stashed active view.
        if (_stashActiveView == null) {
          if (initialView == null) {
            if (_document.Views.Count > 0) {
              initialView = _document.Views[0];
              OpenView(initialView);
            }
          }
          _stashActiveView = initialView;
        }
        // The main view is queued even when hidden, because the split layout needs its tab and
        // OpenClosedViewsOnClassicSwitch throws without it.
        if (MainView != null && !_viewsToOpen.Contains(MainView)) {
          OpenView(MainView);
        }
      } finally {
        EndInitialize();
      }
    }

    /// <summary>
    /// During initialization the view is only queued. Afterwards, a view that already has a tab
    /// goes to ShowView. A new view in classic layout gets a tab and is activated. In split layout
    /// the second group is revealed if needed, the new tab is placed there and selected, and the
    /// splitter is laid out again when that group was missing or hidden.
    /// </summary>
    public void OpenView(IDocumentView view) {
      if (IsInitializePhase) {
        if (_viewsToOpen == null) {
          _viewsToOpen = new List<IDocumentView>();
        }
        _viewsToOpen.Add(view);
      } else {
        if (view.Control == null) {
          throw new InvalidOperationException("Control is NULL");
        }
        // In split layout the main view's tab is created during initialization, so a main view
        // arriving here without one is refused.
        if (view == MainView && !_documents.ContainsKey(view)) {
          throw new InvalidOperationException("MainView cannot be opened (it cannot be closed)");
        }
        if (_documents.ContainsKey(view)) {
          ShowView(view);
        } else {
          // Holds redraw until the queued CallRedrawWindow and any delayed manager operations have
          // finished.
          BeginUpdateUI();
          if (LayoutMode == LayoutMode.Classic) {
            AddViewToDocumentPanel(view);
            ActivateView(view);
            UpdateViewButtonCheckSatate(view, true);
          } else {
            // Captured before the second group is revealed, so the group lengths are recomputed
            // only when that group was missing or hidden. A single group counts as invisible; the
            // second operand is only evaluated when there are two groups.
            bool mainViewGroupInvisible = _tabbedView.DocumentGroups.Count == 1 || !SecondaryDocumentGroup.Visible;
            _tabbedView.BeginUpdate();
            try {
              if (_tabbedView.DocumentGroups.Count == 2 && !SecondaryDocumentGroup.Visible) {
                SecondaryDocumentGroup.Visible = true;
              }
              AddViewToDocumentPanel(view);
              _tabbedView.Controller.Select(_documents[view]);
              if (mainViewGroupInvisible) {
                LayoutGroupSeparator();
              }
            } finally {
              _tabbedView.EndUpdate();
            }
            ActivateView(view);
            UpdateViewButtonCheckSatate(view, true);
            LayoutAdditionalViews();
          }
        }
      }
    }

    /// <summary>
    /// Marks the view hidden and hides its button, then picks a new active view. In split layout
    /// that is another visible non-main view, or, when none exists, the second group is hidden and
    /// the main view made active. In classic layout it is the first visible view in the map, the
    /// main view included. The view's tab stays in the map, so reopening it goes through ShowView.
    /// </summary>
    public void CloseView(IDocumentView view) {
      if (view == MainView && LayoutMode == LayoutMode.Split) {
        throw new InvalidOperationException();
      }
      view.Visible = false;
      UpdateViewButtonCheckSatate(view, false);
      if (LayoutMode == LayoutMode.Split) {
        IDocumentView otherView = GetVisibleAdditionalView(false);
        if (otherView != null)
          ActiveView = otherView;
        else
          SwitchToClassicLayout(false);
      } else {
        ActiveView = GetVisibleAdditionalView(true);
      }
      UpdateViewButtonCheckStates();
      LayoutAdditionalViews();
    }

    /// <summary>
    /// Requires split layout, swap support and at least two views. The main view's tab moves out of
    /// its group and the selected secondary view becomes the main view through SwapViewsInternal.
    /// Groups are then rebuilt and the splitter laid out again.
    /// </summary>
    internal void SwapViews() {
      if (LayoutMode == LayoutMode.Classic || !_layout.CanSwapViews) {
        throw new InvalidOperationException("Cannot swap views");
      }
      if (Document.Views.Count < 2) {
        throw new InvalidOperationException("Cannot swap less than 2 views");
      }
      Document mainViewDocument = _documents[MainView];
      IDocumentView mainView = MainView;
      Document newMainViewDocument = SecondaryDocumentGroup.SelectedDocument;
      // Captured before the tabs are moved, because moving them can change the active document.
      bool selectMainViewOnCompleted = _tabbedView.ActiveDocument == mainViewDocument;

      _tabbedView.BeginUpdate();
      _tabbedView.Manager.BeginUpdate();
      try {
        MoveDocumentToSecondaryGroup(mainViewDocument);

        SwapViewsInternal((IDocumentView)newMainViewDocument.Tag);

        if (IsProminentMainView) {
          AddProminentMainViewDockControlToLayout();

          // Activating the former main view first and the new main view second leaves the new main
          // view active when the former one was not active before the swap.
          ActivateView(mainView);
          if (!selectMainViewOnCompleted) {
            ActivateView(MainView);
          }
        } else {
          _tabbedView.Controller.CreateNewDocumentGroup(mainViewDocument, Orientation.Horizontal);
        }
        // The stored share is replaced by its complement, e.g. 70 becomes 30, before
        // LayoutGroupSeparator recomputes both lengths.
        _layout.MainViewSpace = (100 - _layout.MainViewSpace);
        LayoutGroupSeparator();
      } finally {
        _tabbedView.Manager.EndUpdate();
        _tabbedView.EndUpdate();
      }
      UpdateViewButtonCheckStates();
    }
    #endregion

    #region Predefined event handlers

    protected override void OnEnter(EventArgs e) {
      base.OnEnter(e);
      // Command buttons are refreshed each time focus enters the panel.
      UpdateButtonsState();
    }

    /// <summary>
    /// Starts a redraw hold before the handle exists. The asynchronously queued CallRedrawWindow
    /// releases it after creation has finished.
    /// </summary>
    protected override void CreateHandle() {
      BeginUpdateUI();
      base.CreateHandle();
    }
    #endregion

    #region Methods for overrides

    /// <summary>
    /// Passes the window, then the new view, the old view and the views visible before the change,
    /// to WindowService; ServiceManager.Windows must be a WindowService.
    /// </summary>
    protected virtual void OnActiveViewChanged(IList<IDocumentView> reopenedViews, IDocumentView oldView, IDocumentView newView) {
      ((WindowService)ServiceManager.Windows).OnActiveViewChanged(_document.Window, newView, oldView, reopenedViews);
    }
    #endregion

    #region Other overridden members

    /// <summary>
    /// A floating document form as parent gets a handler that returns focus to the active view when
    /// the form is activated.
    /// </summary>
    protected override void OnParentChanged(EventArgs e) {
      BaseFloatDocumentForm parent = Parent as BaseFloatDocumentForm;
      if (parent != null) {
        parent.MdiActivate += FloatParentMdiActivate;
      }
    }
    #endregion

    /// <summary>
    /// Returns the document's views, in document order, whose bar button link is visible and whose
    /// item visibility is Always. The main view is left out unless includeMainView is set. A layout
    /// and the view bar must exist.
    /// </summary>
    private List<IDocumentView> SupportedViewsToHide(bool includeMainView) {
      List<IDocumentView> result = new List<IDocumentView>();
      IDocumentView main = _layout.MainView;
      foreach (IDocumentView view in _document.Views) {
        if (includeMainView || !object.ReferenceEquals(view, main)) {
          foreach (BarItemLink link in _viewButtonsBar.ItemLinks) {
            if (link.Item.Tag == view && link.Visible && link.Item.Visibility == BarItemVisibility.Always) {
              result.Add(view);
              break;
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Returns the views in the map that are marked Visible. The main view is included only when
    /// includeMainView is set, and the order follows the map's enumeration.
    /// </summary>
    private List<IDocumentView> GetHiddenAdditionalViews(bool includeMainView) {
      List<IDocumentView> result = new List<IDocumentView>();
      IDocumentView main = _layout.MainView;
      foreach (IDocumentView additionView in _documents.Keys) {
        if (additionView.Visible) {
          if (includeMainView || !object.ReferenceEquals(additionView, main)) {
            result.Add(additionView);
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Returns the first view in the map's enumeration that is Visible and has a control. The main
    /// view is skipped unless mainViewAllowed is set, and the result is null when nothing matches.
    /// </summary>
    private IDocumentView GetVisibleAdditionalView(bool mainViewAllowed) {
      IDocumentView main = MainView;
      foreach (IDocumentView additionView in _documents.Keys) {
        if (additionView.Visible && additionView.Control != null) {
          if (mainViewAllowed || !object.ReferenceEquals(additionView, main)) {
            return additionView;
          }
        }
      }
      return null;
    }

    #region Activation API and end initialize
    void DisallowActivationUntilEndInitialize() {
      _beginInitializeCounter++;
    }

    /// <summary>
    /// Does its work only when closing the outermost level (counter 1), and lowers the counter in
    /// finally in every case. Because the counter is still 1 during activation,
    /// DocumentPanelDocumentActivated ignores the tab event, while the tab's activating event still
    /// consults the document since a stash is set.
    /// </summary>
    protected virtual void EndInitialize() {
      try {
        if (_beginInitializeCounter == 1) {
          if (_layout == null || _document.Views.Count > 0) {
            // A layout that had no views when assigned is drawn later by LayoutViewsCreated
            // instead.
            draw();
          }
          if (_viewsToOpen != null) {
            OpenClosedViewsOnClassicSwitch();
          }
          // The stash differs from the named initial view when that view was not queued, being
          // hidden or without a control. In that case the document manager's activation is
          // suppressed while the stash is made active.
          if (!string.IsNullOrEmpty(_document.InitialView) &&
            _document.InitialView != _stashActiveView.Name) {
            _documentManager.SuppressActivation();
            try {
              SetActiveView(null, _stashActiveView);
            } finally {
              _documentManager.ResumeActivation();
            }
          } else {
            if (_stashActiveView != null) {
              SetActiveView(null, _stashActiveView);
            }
          }
          _stashActiveView = null;
        }
      } finally {
        _beginInitializeCounter--;
      }
    }

    /// <summary>
    /// Splits the container height by MainViewSpace percent. For example, a height of 600 with a
    /// space of 70 gives 420 for the main view's group and 180 for the other. With a prominent main
    /// view, group 0 gets the main length; otherwise group 1 does. Two groups must exist.
    /// </summary>
    void LayoutGroupSeparator() {
      if (_layout != null) {
        _tabbedView.BeginUpdate();
        try {
          int mainViewSplitterIndex = (int)(_tabbedView.Manager.ContainerControl.Height /
            100.0f * _layout.MainViewSpace);
          int additionalViewSplitterIndex = _tabbedView.Manager.ContainerControl.Height -
            mainViewSplitterIndex;
          _tabbedView.DocumentGroups[1].GroupLength = IsProminentMainView ?
            additionalViewSplitterIndex : mainViewSplitterIndex;
          _tabbedView.DocumentGroups[0].GroupLength = IsProminentMainView ?
            mainViewSplitterIndex : additionalViewSplitterIndex;
        } finally {
          _tabbedView.EndUpdate();
        }
      }
    }

    /// <summary>
    /// The view must already have a tab; the map's indexer throws otherwise.
    /// </summary>
    void ActivateView(IDocumentView view) {
      Document targetDocument = _documents[view];
      _tabbedView.ActivateDocument(targetDocument.Control);
    }

    /// <summary>
    /// With one group, a new second group is started: from the given tab when the main view is
    /// prominent, otherwise from the main view's tab. With two groups, the given tab is moved
    /// across unless it already sits in the secondary group.
    /// </summary>
    void BringMainViewToSecondaryDocumentGroup(Document mainViewDocument) {
      if (_tabbedView.DocumentGroups.Count == 1) {
        if (IsProminentMainView) {
          _tabbedView.Controller.CreateNewDocumentGroup(mainViewDocument, Orientation.Horizontal);
        } else {
          _tabbedView.Controller.CreateNewDocumentGroup(_documents[MainView], Orientation.Horizontal);
        }
      } else {
        if (mainViewDocument.Parent != SecondaryDocumentGroup) {
          MoveDocumentToSecondaryGroup(mainViewDocument);
        }
      }
    }

    /// <summary>
    /// Creates tabs for the views queued during initialization. In classic layout each view gets a
    /// tab in the single group. In split layout the main view's tab comes first; if only the main
    /// view is queued, the first other visible view is added, which requires the layout's
    /// IsMainViewProminent flag. Non-main tabs go to the second group when the buttons are at the
    /// bottom, and with several queued views the layout flag then decides whether the second group
    /// is hidden.
    /// </summary>
    void OpenClosedViewsOnClassicSwitch() {
      if (LayoutMode == LayoutMode.Split) {
        if (!_viewsToOpen.Contains(MainView)) {
          throw new InvalidOperationException("ViewsToOpen doesn't contain main view");
        }
        Document mainViewDocument = GetOrCreateDocumentForView(MainView);
        if (_viewsToOpen.Count == 1) {
          foreach (IDocumentView view in Document.Views) {
            if (view != _viewsToOpen[0] && view.Visible) {
              if (!_layout.IsMainViewProminent)
                throw new InvalidOperationException();
              _viewsToOpen.Add(view);
              break;
            }
          }
        }
        foreach (IDocumentView view in _viewsToOpen) {
          if (view != MainView) {
            // When the buttons are at the top, these tabs stay in the first group until the main
            // view's tab is split off below.
            Document document = GetOrCreateDocumentForView(view);
            if (IsProminentMainView) {
              if (_tabbedView.DocumentGroups.Count == 1) {
                _tabbedView.Controller.CreateNewDocumentGroup(document, Orientation.Horizontal);
              } else if (document.Parent == _tabbedView.DocumentGroups[0]) {
                MoveDocumentToSecondaryGroup(document);
              }
            }
          }
        }
        if (_viewsToOpen.Count > 1) {
          if (!IsProminentMainView) {
            _tabbedView.Controller.CreateNewDocumentGroup(mainViewDocument, Orientation.Horizontal);
          }
          if (_layout.IsMainViewProminent) {
            // The layout asked for its main view alone, so the second group is built but then
            // hidden.
            SwitchToClassicLayout(false);
          } else {
            LayoutAdditionalViews();
          }
        }
      } else {
        foreach (IDocumentView viewToOpen in _viewsToOpen)
          GetOrCreateDocumentForView(viewToOpen);
      }
      UpdateViewButtonVisibility();
    }

    /// <summary>
    /// Moves every tab except the main view's into the second group, creating that group from the
    /// first such tab if only one group exists. The first visible non-main view's tab is swapped to
    /// the end so it is moved last. For example, [Main, A, B] with A as that view becomes [Main, B,
    /// A].
    /// </summary>
    void AddProminentMainViewDockControlToLayout() {
      Document[] documents = new Document[DocumentViews.Count];
      DocumentViews.CopyTo(documents, 0);
      IDocumentView lastActiveView = GetVisibleAdditionalView(false);
      for (int index = 0; index < documents.Length; index++) {
        if (documents[index].Tag == lastActiveView) {
          Document document = documents[index];
          documents[index] = documents[documents.Length - 1];
          documents[documents.Length - 1] = document;
          break;
        }
      }
      for (int i = 0; i < documents.Length; i++) {
        if (documents[i] != _documents[MainView]) {
          if (_tabbedView.DocumentGroups.Count == 1) {
            _tabbedView.Controller.CreateNewDocumentGroup(documents[i], Orientation.Horizontal);
          } else {
            MoveDocumentToSecondaryGroup(documents[i]);
          }
        }
      }
    }

    /// <summary>
    /// Requires exactly two groups. The flag passed to the controller is whether the tab currently
    /// sits in group 0, which picks the direction of the move, so the tab lands in the other of the
    /// two groups.
    /// </summary>
    void MoveDocumentToSecondaryGroup(Document document) {
      if (_tabbedView.DocumentGroups.Count != 2) {
        throw new InvalidOperationException("Cannot move document");
      }
      _tabbedView.Manager.BeginUpdate();
      try {
        bool isMainGroup = _tabbedView.DocumentGroups.IndexOf(document.Parent) == 0;
        _tabbedView.Controller.MoveToDocumentGroup(document, isMainGroup);
      } finally {
        _tabbedView.Manager.EndUpdate();
      }
    }

    /// <summary>
    /// A tab built while the view had no control is filled now: the view's control is docked into
    /// the placeholder and the placeholder renamed. In classic layout the tab is simply activated.
    /// In split layout a non-main view's tab is selected in the revealed second group, and
    /// VisibleViews is rebuilt as the main view plus the selected secondary view when it no longer
    /// held both.
    /// </summary>
    void ShowView(IDocumentView view) {
      Document doc = _documents[view];
      if (doc.Control.Name == fakeControlName) {
        BeginUpdateUI();
        doc.Control.Name = wrapperControlName;
        Control c = (Control)view.Control;
        doc.Control.Controls.Add(c);
        c.Dock = DockStyle.Fill;
      }
      if (LayoutMode == LayoutMode.Classic) {
        ActivateView(view);
      } else if (view != MainView) {
        if (_tabbedView.DocumentGroups.Count == 2 && !SecondaryDocumentGroup.Visible) {
          SecondaryDocumentGroup.Visible = true;
          LayoutGroupSeparator();
        }
        ((Control)view.Control).Parent.Parent.Size = new Size(base.ClientSize.Width, SecondaryDocumentGroup.GroupLength);
        _tabbedView.Controller.Select(doc);
        if (!_layout.VisibleViews.Contains(MainView) ||
            !_layout.VisibleViews.Contains((IDocumentView)SecondaryDocumentGroup.SelectedDocument.Tag)) {
          IList<IDocumentView> reopenedViews = new List<IDocumentView>(_layout.VisibleViews);
          _layout.VisibleViews.Clear();
          _layout.VisibleViews.Add(MainView);
          _layout.VisibleViews.Add((IDocumentView)SecondaryDocumentGroup.SelectedDocument.Tag);
          // The visible set changed but the active view did not, so the same view is passed as
          // both old and new.
          OnActiveViewChanged(reopenedViews, _active, _active);
        }
      }
      UpdateViewButtonCheckSatate(view, true);
      LayoutAdditionalViews();
    }

    /// <summary>
    /// Creates the view's tab, and in split layout moves it into the second group (creating the
    /// group if needed), all inside one tabbed view update.
    /// </summary>
    void AddViewToDocumentPanel(IDocumentView view) {
      _tabbedView.BeginUpdate();
      try {
        Document document = GetOrCreateDocumentForView(view);
        if (LayoutMode == LayoutMode.Split) {
          BringMainViewToSecondaryDocumentGroup(document);
        }
      } finally {
        _tabbedView.EndUpdate();
      }
    }

    /// <summary>
    /// The document is asked when the target differs from the current view, or during
    /// initialization while a stashed view is pending. A refusal throws OperationCanceledException
    /// only in classic layout; in split layout it is ignored. A null target is never checked.
    /// </summary>
    protected virtual void OnActiveViewChanging(IDocumentView newActiveView) {
      if (newActiveView != null) {
        if (IsInitializePhase && _stashActiveView != null || _active != newActiveView) {
          bool cancel = false;
          _document.OnActiveViewChanging(newActiveView, ref cancel);
          if (cancel && LayoutMode == LayoutMode.Classic) {
            throw new OperationCanceledException();
          }
        }
      }
    }

    /// <summary>
    /// Registered only when the document had no views at assignment; it builds the view bar, popup
    /// and command panel once they exist.
    /// </summary>
    void LayoutViewsCreated(object sender, EventArgs e) {
      draw();
    }

    /// <summary>
    /// The layout reports a view whose visibility changed; its bar button follows.
    /// </summary>
    void LayoutViewChanged(object sender, Devart.Shell.EventArgs<IDocumentView> e) {
      ViewButtonVisibilityChanged(e.Value);
    }

    /// <summary>
    /// Before a document is assigned the handler stays attached. After that it detaches itself on
    /// the first activation of any window, and refreshes command buttons once if that window is
    /// this document's.
    /// </summary>
    void WindowActivated(IWindow window) {
      if (_document == null) {
        return;
      }
      ServiceManager.Windows.WindowActivated -= WindowActivated;
      if (_document.Window == window) {
        DocumentChanged(_document);
      }
    }

    void DocumentChanged(IDocument document) {
      if (document == _document) {
        UpdateButtonsState();
      }
    }
    #endregion

    /// <summary>
    /// Runs before the tab changes, so a refusal thrown by OnActiveViewChanging stops the tabbed
    /// view's activation.
    /// </summary>
    void DocumentPanelDocumentActivate(object sender, DevExpress.XtraBars.Docking2010.Views.DocumentEventArgs e) {
      OnActiveViewChanging((IDocumentView)e.Document.Tag);
    }

    /// <summary>
    /// Outside initialization, a tab activated through the tabbed view is pushed to the window's
    /// ActiveView. _activationDenied stays set for the length of that assignment.
    /// </summary>
    void DocumentPanelDocumentActivated(object sender, DevExpress.XtraBars.Docking2010.Views.DocumentEventArgs e) {
      if (IsInitializePhase) {
        return;
      }
      IDocumentView view = (IDocumentView)e.Document.Tag;
      if (view != null && view.Control != null) {
        _activationDenied = true;
        try {
          _document.Window.ActiveView = view;
        } finally {
          _activationDenied = false;
        }
      }
    }

    /// <summary>
    /// Stores the main group's length as a truncated percentage of the container height; e.g. 421
    /// of 600 stores 70.
    /// </summary>
    private void _documentManager_GroupLengthChanged(object sender, EventArgs e) {
      if (LayoutMode == LayoutMode.Split) {
        _layout.MainViewSpace = (int)((float)_documents[MainView].Parent.GroupLength /
          (float)_tabbedView.Manager.ContainerControl.Height * 100);
      }
    }

    /// <summary>
    /// Focuses the active view when the floating form is activated, unless focus already sits
    /// inside it.
    /// </summary>
    private void FloatParentMdiActivate(object sender, EventArgs e) {
      if (ActiveView != null && !((Control)ActiveView.Control).ContainsFocus)
        ((Control)ActiveView.Control).Focus();

    }
    /// <summary>
    /// Refreshes command buttons when this panel's document becomes the active document.
    /// </summary>
    void ActiveDocumentChanged(object sender, EventArgs e) {
      if (ServiceManager.Documents.ActiveDocument == this.Document) {
        UpdateButtonsState();
      }
    }

    /// <summary>
    /// Raised by Panel.SelectRequested on a directed forward selection; it sends focus into the
    /// active view.
    /// </summary>
    private void _containerControl_Enter(object sender, EventArgs e) {
      if (ActiveView != null && !((Control)ActiveView.Control).ContainsFocus) {
        ((Control)ActiveView.Control).Focus();
      }
    }

    #region ICommandTarget Members
    public string ShortcutContext {
      get {
        return string.Empty;
      }
    }

    /// <summary>
    /// The body is empty, so handler registration through this target has no effect.
    /// </summary>
    public void RegisterCommandHandlers(string commandName, string target, CommandHandler handler, CommandHandler statusHandler) {
    }

    /// <summary>
    /// ShowHideAdditionalViews is answered here. It is visible only with a layout that can hide
    /// additional views and is active, and enabled only when also visible and the bar button is
    /// enabled. Other commands go to the document when it is a command target, with a null
    /// parameter; otherwise the result is Unknown.
    /// </summary>
    public CommandStatus UpdateCommand(ICommand command, object parameter) {
      if (command.Name == "ShowHideAdditionalViews") {
        command.Visible = _layout != null && _layout.CanHideAdditionalViews && _layout.IsLayoutActive;
        command.Enabled = command.Visible && _showHideAdditionalViewsCommand.Enabled;
        return CommandStatus.Enabled;
      } else {
        ICommandTarget target = this.Document as ICommandTarget;
        if (target != null)
          return target.UpdateCommand(command, null);
        else
          return CommandStatus.Unknown;
      }
    }

    /// <summary>
    /// Only ShowHideAdditionalViews is handled; every other command reports Unknown.
    /// </summary>
    public CommandStatus InvokeCommand(ICommand command, object parameter) {
      if (command.Name == "ShowHideAdditionalViews") {
        ShowHideAdditionalViews();
        return CommandStatus.Enabled;
      } else {
        return CommandStatus.Unknown;
      }
    }
    #endregion

    /// <summary>
    /// Hosts the bar manager on the document manager's container with the shared controller and the
    /// image list, and turns customization off.
    /// </summary>
    void InstallBarManager() {
      _barManager = new BarManager();
      _barManager.Form = _documentManager.ContainerControl;
      _barManager.AllowCustomization = false;
      _barManager.AllowShowToolbarsPopup = false;
      _barManager.AllowQuickCustomization = false;
      _barManager.Images = ServiceManager.Images.ImageList;
      _barManager.Controller = _barAndDockingController;
    }

    /// <summary>
    /// Headers come first: the layout commands they create are added to the settings popup, and the
    /// popup is attached to the dock area holding the view bar.
    /// </summary>
    void draw() {
      drawHeaders();
      DrawSettingsMenu();
      if (_layout != null)
        drawCommandsPanel();
    }

    /// <summary>
    /// One row of command buttons is docked at the bottom; nothing is added when there are no
    /// commands. The height comes from the first button plus two 8-pixel margins, e.g. a 23-pixel
    /// button gives a panel of 39.
    /// </summary>
    private void drawCommandsPanel() {
      ICollection<CommandInfo> commands = GetCommands(null);
      if (commands == null || commands.Count == 0) {
        return;
      }
      _commandsPanel = new PanelControl();
      _commandsPanel.Size = new Size(100, 100);
      _commandsPanel.Dock = DockStyle.Bottom;
      Controls.Add(_commandsPanel);
      int buttonHeight = 0;
      BaseControl lastAdded = null;
      foreach (CommandInfo commandInfo in commands) {
        lastAdded = AddCommandButton(commandInfo, lastAdded);
        if (buttonHeight == 0) {
          buttonHeight = lastAdded.Height;
          _commandsPanel.Height = 16 + buttonHeight;
        }
        _commandsPanel.Controls.Add(lastAdded);
      }
    }

    /// <summary>
    /// Adds one check item per view, in document order and tagged with the view.
    /// OnBeforeSettingsPopup relies on this: the first Views.Count items are views and the next
    /// item is the hide command. The popup becomes the context menu of the dock area holding the
    /// view bar.
    /// </summary>
    private void DrawSettingsMenu() {
      if (_document.Views.Count <= 1) {
        return;
      }
      _documentButtonPopup = new PopupMenu(_barManager);
      _documentButtonPopup.BeforePopup += OnBeforeSettingsPopup;
      foreach (IDocumentView view in _document.Views) {
        BarButtonItem menuItem = new BarButtonItem(_barManager,
          view.Caption, ServiceManager.Images.GetImageIndex(view.ImageId));
        menuItem.ButtonStyle = BarButtonStyle.Check;
        menuItem.ItemClick += AdditionalViewMenuItemClick;
        menuItem.Tag = view;
        _documentButtonPopup.AddItem(menuItem);
      }
      if (_layout == null || _layout.CanChangeViewVisibility) {
        BarButtonItem hideAveryDocumentViewMenuItem = new BarButtonItem(_barManager, ShellSR.HideCmdText);
        hideAveryDocumentViewMenuItem.ItemClick += CloseDocumentMenuItemClick;
        _documentButtonPopup.AddItem(hideAveryDocumentViewMenuItem);
        hideAveryDocumentViewMenuItem.Links[0].BeginGroup = true;

        BarButtonItem showAllDocumentViewsMenuItem = new BarButtonItem(_barManager, ShellSR.ShowAllViews);
        showAllDocumentViewsMenuItem.ItemClick += ShowAllDocumentMenuItemClick;
        _documentButtonPopup.AddItem(showAllDocumentViewsMenuItem);
      }
      if (_layout != null) {
        _documentButtonPopup.AddItem(_splitLayoutMenuCommand).BeginGroup = true;
        _documentButtonPopup.AddItem(_classicLayoutMenuCommand);
        if (_layout.CanSwapViews)
          _documentButtonPopup.AddItem(_changeMainViewCommand);
        if (_layout.CanHideAdditionalViews)
          _documentButtonPopup.AddItem(_showHideAdditionalViewsCommand);
      }
      _barManager.SetPopupContextMenu(_barManager.DockControls[_viewButtonsBar.DockStyle], _documentButtonPopup);
    }

    /// <summary>
    /// The buttons go at the top only when the layout asks for it; otherwise they go at the bottom.
    /// </summary>
    private void drawHeaders() {
      if (_document.Views.Count <= 1)
        return;
      bool alignButtonsTop = _layout != null &&
        _layout.ViewButtonsPosition == Alignment.Top;
      _viewButtonsBar = new DocumentViewsBar();
      _barManager.Bars.Add(_viewButtonsBar);
      _viewButtonsBar.BarName = "toolBar";
      _viewButtonsBar.CanDockStyle = alignButtonsTop ?
        BarCanDockStyle.Top : BarCanDockStyle.Bottom;
      _viewButtonsBar.DockCol = 0;
      _viewButtonsBar.DockRow = 0;
      _viewButtonsBar.DockStyle = alignButtonsTop ?
        BarDockStyle.Top : BarDockStyle.Bottom;
      _viewButtonsBar.OptionsBar.AllowQuickCustomization = false;
      _viewButtonsBar.OptionsBar.DisableClose = true;
      _viewButtonsBar.OptionsBar.DisableCustomization = true;
      _viewButtonsBar.OptionsBar.DrawDragBorder = false;
      _viewButtonsBar.OptionsBar.UseWholeRow = true;
      DrawViewButtonsBar();
      // Registers the painter for status items with the controller's paint style before the status
      // bar adds its own items to the view bar.
      if (_statusBar != null) {
        _viewButtonsBar.Manager.GetController().PaintStyle.ItemInfoCollection.Add(
          new DevExpress.XtraBars.Styles.BarItemInfo("StatusItem", "",
            -1, typeof(BarStaticItem), typeof(StatusItemViewInfo),
            typeof(StatusItemPainter),
              new DevExpress.XtraBars.Painters.BarStaticLinkPainter(
                _viewButtonsBar.Manager.GetController().PaintStyle),
            false, false
          )
        );
        _statusBar.SetCustomBarItems(_viewButtonsBar);
      }
      if (_layout != null) {
        DrawLayoutChangeCommands();
      }
    }

    /// <summary>
    /// The two layout check items share GroupIndex 10, so checking one unchecks the other, and both
    /// report through Classic_CheckedChanged. The show/hide button starts enabled only when a
    /// queued non-main view is visible.
    /// </summary>
    private void DrawLayoutChangeCommands() {
      _splitLayoutMenuCommand = new BarCheckItem(_barManager,
         LayoutMode == LayoutMode.Split);
      _splitLayoutMenuCommand.Alignment = BarItemLinkAlignment.Right;
      _splitLayoutMenuCommand.GroupIndex = 10;
      _splitLayoutMenuCommand.Caption = ShellSR.ChangeDocumentViewLayoutToSplitText;
      _splitLayoutMenuCommand.Hint = ShellSR.ChangeDocumentViewLayoutToSplitToolTip;
      _splitLayoutMenuCommand.ImageIndex = ServiceManager.Images.GetImageIndex(65);
      _splitLayoutMenuCommand.CheckedChanged += Classic_CheckedChanged;
      _viewButtonsBar.AddItem(_splitLayoutMenuCommand).BeginGroup = true;
      _classicLayoutMenuCommand = new BarCheckItem(_barManager,
         LayoutMode == LayoutMode.Classic);
      _classicLayoutMenuCommand.Alignment = BarItemLinkAlignment.Right;
      _classicLayoutMenuCommand.GroupIndex = 10;
      _classicLayoutMenuCommand.Caption = ShellSR.ChangeDocumentViewLayoutToClassicText;
      _classicLayoutMenuCommand.Hint = ShellSR.ChangeDocumentViewLayoutToClassicToolTip;
      _classicLayoutMenuCommand.ImageIndex = ServiceManager.Images.GetImageIndex(64);
      _classicLayoutMenuCommand.CheckedChanged += Classic_CheckedChanged;
      _viewButtonsBar.AddItem(_classicLayoutMenuCommand);
      if (_layout.CanHideAdditionalViews) {
        _showHideAdditionalViewsCommand = new BarButtonItem(_barManager, ShellSR.ShowAdditionalViewsText,
          ServiceManager.Images.GetImageIndex(68));
        _showHideAdditionalViewsCommand.Alignment = BarItemLinkAlignment.Right;
        bool enabled = false;
        foreach (IDocumentView view in _viewsToOpen) {
          if (view != MainView && view.Visible) {
            enabled = true;
            break;
          }
        }
        _showHideAdditionalViewsCommand.Enabled = enabled;
        _showHideAdditionalViewsCommand.Hint = ShellSR.ShowAdditionalViewsText;
        _showHideAdditionalViewsCommand.ItemClick += ShowHideAdditionalViewsCommandItemClick;
        _viewButtonsBar.AddItem(_showHideAdditionalViewsCommand);
      }
    }

    /// <summary>
    /// Link order is: the isolated main view button (if any), the swap button, the view buttons,
    /// then the toggle pair. SwapViewsInternal and the group break below depend on the main view
    /// button being first.
    /// </summary>
    private void DrawViewButtonsBar() {
      IDocumentView mainView = MainView;
      bool isolateMainViewButton = mainView != null && (_layout == null || _layout.IsMainViewButtonIsolated);
      bool mainViewButtonVisible = _layout == null || _layout.IsMainViewButtonVisible;
      if (isolateMainViewButton) {
        AddViewButton(mainView);
      }
      if (_layout != null && _layout.CanSwapViews) {
        AddPromoteSubViewButton();
      }
      DrawCommandHolders(mainView, isolateMainViewButton, mainViewButtonVisible);
      DrawViewToggleButtons();
      if (isolateMainViewButton) {
        _viewButtonsBar.ItemLinks[1].BeginGroup = true;
      }
    }

    /// <summary>
    /// The click handler cycles through the visible view buttons and wraps around. With three
    /// buttons and the second checked, forward clicks the third. Forward from the third computes 3
    /// and wraps to the first, and backward from the first computes -1 and clicks the last. With no
    /// checked button the first is clicked. The button query is re-run on each click, so it sees
    /// current visibility.
    /// </summary>
    private void DrawViewToggleButtons() {
      IEnumerable<BarItem> viewSwitchButtons = GetViewToggleButtons();
      void OnViewSwichButtonClick(object s, ItemClickEventArgs e) {
        List<BarCheckItem> buttons = viewSwitchButtons.Cast<BarCheckItem>().ToList();
        BarCheckItem currentButton = buttons.FirstOrDefault(item => item.Checked);
        int currentIndex = (currentButton == null) ? 0 : buttons.IndexOf(currentButton) + (e.Item == _toggleViewsForwardButton ? 1 : -1);
        if (currentIndex < 0) {
          buttons.Last().PerformClick();
        } else {
          buttons[currentIndex > buttons.Count - 1 ? 0 : currentIndex].PerformClick();
        }
      }

      _toggleViewsForwardButton = new BarButtonItem(_barManager, string.Empty,
        ServiceManager.Images.GetImageIndex(53),
        new BarShortcut(Keys.Control | Keys.PageDown));
      _toggleViewsForwardButton.Hint = ControlsSR.SelectNextViewHint;
      _toggleViewsForwardButton.Visibility = BarItemVisibility.Always;
      _toggleViewsBackwardButton = new BarButtonItem(_barManager, string.Empty,
        ServiceManager.Images.GetImageIndex(52),
        new BarShortcut(Keys.Control | Keys.PageUp));
      _toggleViewsBackwardButton.Hint = ControlsSR.SelectPreviousViewHint;
      _toggleViewsBackwardButton.Visibility = BarItemVisibility.Always;
      ItemClickEventHandler onClick = OnViewSwichButtonClick;
      _toggleViewsForwardButton.ItemClick += onClick;
      _toggleViewsBackwardButton.ItemClick += onClick;
      _viewButtonsBar.AddItem(_toggleViewsBackwardButton);
      _viewButtonsBar.AddItem(_toggleViewsForwardButton);
    }

    private void UpdateToggleButtons() {
      if (_viewButtonsBar == null) return;
      // The toggle pair is hidden when one or no view button is visible.
      BarItemVisibility visibility = GetViewToggleButtons().Count() <= 1 ? BarItemVisibility.Never : BarItemVisibility.Always;
      if (_toggleViewsForwardButton != null) {
        _toggleViewsForwardButton.Visibility = visibility;
      }
      if (_toggleViewsBackwardButton != null) {
        _toggleViewsBackwardButton.Visibility = visibility;
      }
    }

    /// <summary>
    /// Keeps visible check items whose tag is a view. The layout check items carry no tag, so they
    /// are excluded.
    /// </summary>
    private IEnumerable<BarItem> GetViewToggleButtons() {
      if (_viewButtonsBar != null) {
        return _viewButtonsBar.ItemLinks.Cast<BarItemLink>().Select(link => link.Item)
          .Where(item => item.Visibility == BarItemVisibility.Always &&
                 item is BarCheckItem && item.Tag is IDocumentView);
      } else {
        return new BarItem[] { };
      }
    }

    /// <summary>
    /// The main view's button is skipped when it was already added on its own. When the layout
    /// hides it, the button is still created but hidden, so it can be shown later.
    /// </summary>
    private void DrawCommandHolders(IDocumentView mainView, bool isolateMainViewButton, bool mainViewButtonVisible) {
      for (int i = 0; i < _document.Views.Count; i++) {
        IDocumentView view = _document.Views[i];
        if (view == mainView && isolateMainViewButton)
          continue;
        BarItemLink link = AddViewButton(view);
        if (view == mainView && !mainViewButtonVisible) {
          link.Visible = false;
          link.Item.Visibility = BarItemVisibility.Never;
        }
      }
    }

    /// <summary>
    /// Starts disabled; NotifyMainViewVisibilityChanged enables it once both groups are visible in
    /// split layout.
    /// </summary>
    private void AddPromoteSubViewButton() {
      _changeMainViewCommand = new BarButtonItem(_barManager,
        ShellSR.ChangeMainDocumentViewText, ServiceManager.Images.GetImageIndex(63));
      _changeMainViewCommand.Alignment = BarItemLinkAlignment.Left;
      _changeMainViewCommand.Enabled = false;
      _changeMainViewCommand.Hint = ShellSR.ChangeMainDocumentViewToolTip;
      _changeMainViewCommand.ItemClick += Change_ItemClick;
      _changeMainViewCommand.Visibility = _layout.IsLayoutActive ? BarItemVisibility.Always : BarItemVisibility.Never;
      _viewButtonsBar.AddItem(_changeMainViewCommand);
    }

    /// <summary>
    /// GroupIndex 1 with AllowAllUp off makes the view buttons act as a radio set. Initial
    /// visibility follows view.Visible, and buttons placed at the top get a bold font.
    /// </summary>
    private BarItemLink AddViewButton(IDocumentView view) {
      BarCheckItem viewButton = new BarCheckItem(_barManager);
      viewButton.Caption = view.Caption;
      viewButton.GroupIndex = 1;
      viewButton.AllowAllUp = false;
      viewButton.ImageIndex = ServiceManager.Images.GetImageIndex(view.ImageId);
      viewButton.PaintStyle = BarItemPaintStyle.CaptionGlyph;
      viewButton.Tag = view;
      viewButton.Alignment = BarItemLinkAlignment.Left;
      viewButton.Visibility = view.Visible ? BarItemVisibility.Always : BarItemVisibility.Never;
      viewButton.ItemClick += ViewCommandClick;
      if (_layout != null && _layout.ViewButtonsPosition == Alignment.Top) {
        WinUtils.FixFPU();
        viewButton.Appearance.Font = new Font(viewButton.Font, FontStyle.Bold);
      }
      return _viewButtonsBar.AddItem(viewButton);
    }

    void ViewButtonVisibilityChanged(IDocumentView view) {
      if (_viewButtonsBar == null) return;
      foreach (BarItemLink link in _viewButtonsBar.ItemLinks) {
        BarCheckItem command = link.Item as BarCheckItem;
        if (command != null && command.Tag == view) {
          if (view.Visible) {
            link.Visible = true;
            command.Visibility = BarItemVisibility.Always;
          } else {
            link.Visible = false;
            command.Visibility = BarItemVisibility.Never;
          }
        }
      }
    }

    /// <summary>
    /// Each button's command is refreshed through the command service, and the button is enabled
    /// only when the command is both enabled and visible. Dynamic commands also get their text
    /// updated, with the width recomputed and the height kept.
    /// </summary>
    void UpdateButtonsState() {
      if (_commandsPanel != null) {
        foreach (SimpleButton button in _commandsPanel.Controls) {
          ICommand command = button.Tag as ICommand;
          ServiceManager.Commands.UpdateCommand(command, null);
          button.Enabled = command.Enabled && command.Visible;
          if ((command.Behaviour & CommandBehaviour.Dynamic) != 0) {
            button.Text = command.Text;
            int height = button.Height;
            button.Size = button.CalcBestSize();
            button.Height = height;
          }
        }
      }
    }

    /// <summary>
    /// A drop-down command gets a popup of its own sub-commands, or no popup when it has none.
    /// Buttons are laid out left to right, 8 pixels after the previous button's right edge and 8
    /// from the top, so a previous right edge of 120 gives x 128. The tab index follows creation
    /// order.
    /// </summary>
    BaseControl AddCommandButton(CommandInfo commandInfo, BaseControl lastAdded) {
      ICommand command = commandInfo.Command;
      SimpleButton button;
      if (commandInfo.ControlType == CommandBarControlType.DropDownButton) {
        DropDownButton dropDownButton = new DropDownButton();
        ICollection<CommandInfo> commands = GetCommands(command);
        if (commands != null && commands.Count > 0) {
          PopupMenu commandsPopup = new PopupMenu(_barManager);
          commandsPopup.BeforePopup += DeactivationCommandsPopupMenu_BeforePopup;
          foreach (CommandInfo subCommandInfo in commands) {
            AddCommandInfosButonMenuItem(commandsPopup, subCommandInfo);
          }
          dropDownButton.DropDownControl = commandsPopup;
        }
        button = dropDownButton;
      } else {
        button = new SimpleButton();
      }
      ServiceManager.Commands.UpdateCommand(command, null);
      button.Text = command.Text;
      button.ToolTip = command.ToolTip;
      int lastControlRight = lastAdded != null ? lastAdded.Right : 0;
      button.Location = new System.Drawing.Point(8 + lastControlRight, 8);
      button.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      button.Click += DeactivationButton_Click;
      button.ImageList = ServiceManager.Images.ImageList;
      button.ImageIndex = ServiceManager.Images.GetImageIndex(command.ImageId);
      button.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
      button.TabIndex = lastAdded != null ? lastAdded.TabIndex + 1 : 0;
      button.TabStop = true;
      button.Tag = command;
      button.Size = button.CalcBestSize();

      IShortcutTableEntry shortcutTableEntry = GetCommandKeyBinding(command);
      // When the active shortcut scheme binds the command, the key combination is appended to the
      // tooltip in parentheses.
      if (shortcutTableEntry != null) {
        button.ToolTip = string.Format("{0} ({1})", command.ToolTip,
          (new BarShortcut((Keys)shortcutTableEntry.FirstKey, (Keys)shortcutTableEntry.SecondKey)));
      }
      button.Enabled = command.Enabled && command.Visible;
      return button;
    }

    void DetachCommandButtons() {
      if (_commandsPanel != null) {
        foreach (BaseButton button in _commandsPanel.Controls) {
          button.Click -= DeactivationButton_Click;
        }
      }
    }

    /// <summary>
    /// Returns a copy sorted by Position, or null when there are no commands. List.Sort gives no
    /// fixed order to entries with equal positions.
    /// </summary>
    ICollection<CommandInfo> GetCommands(ICommand owner) {
      ICollection<CommandInfo> commands = Occupied ? _layout.GetCommandsForDialogWindow(owner) : _layout.GetCommands(owner);
      if (commands == null || commands.Count == 0) {
        return null;
      }
      List<CommandInfo> sortedList = new List<CommandInfo>(commands);
      sortedList.Sort((commandInfo1, commandInfo2) => { return commandInfo1.Position.CompareTo(commandInfo2.Position); });
      return sortedList;
    }

    /// <summary>
    /// Returns the first matching entry across the active scheme's tables in their order, or null
    /// when no scheme is active.
    /// </summary>
    IShortcutTableEntry GetCommandKeyBinding(ICommand commandInfo) {
      if (ServiceManager.Shortcuts.ActiveScheme == null) {
        return null;
      }
      foreach (IShortcutTable shortcutTable in ServiceManager.Shortcuts.ActiveScheme.ShortcutTables) {
        IShortcutTableEntry entry = shortcutTable.FindEntry(commandInfo);
        if (entry != null) {
          return entry;
        }
      }
      return null;
    }

    /// <summary>
    /// The menu item gets the shortcut appended to its caption in parentheses when one is bound,
    /// and carries the command in its tag for DeactivatingItemsMenu_ItemClick.
    /// </summary>
    void AddCommandInfosButonMenuItem(PopupMenu commandsPopup, CommandInfo commandInfo) {
      ICommand command = commandInfo.Command;
      BarButtonItem deactivatingCommandItem = new BarButtonItem();
      IShortcutTableEntry shortcutTableEntry = GetCommandKeyBinding(commandInfo.Command);
      deactivatingCommandItem.Caption = shortcutTableEntry == null ?
        command.Text :
        string.Format("{0} ({1})", command.Text,
          (new BarShortcut((Keys)shortcutTableEntry.FirstKey, (Keys)shortcutTableEntry.SecondKey)));
      deactivatingCommandItem.Hint = command.ToolTip;
      deactivatingCommandItem.ImageIndex = ServiceManager.Images.GetImageIndex(command.ImageId);
      deactivatingCommandItem.ItemClick += DeactivatingItemsMenu_ItemClick;
      deactivatingCommandItem.Tag = command;
      commandsPopup.AddItem(deactivatingCommandItem);
    }

    /// <summary>
    /// In an active split layout with a non-isolated main view button, the main view's button
    /// follows IsMainViewButtonVisible rather than the argument. Check states and bar visibility
    /// are refreshed only when the first button tagged with the view actually changes.
    /// </summary>
    void UpdateViewButtonCheckSatate(IDocumentView view, bool visible) {
      if (_viewButtonsBar == null) return;

      if (_layout != null && _layout.IsLayoutActive && !_layout.IsMainViewButtonIsolated && view == MainView) {
        visible = _layout.IsMainViewButtonVisible;
      }
      bool found = false;
      for (int i = 0; i < _viewButtonsBar.ItemLinks.Count; i++) {
        BarItemLink link = _viewButtonsBar.ItemLinks[i];
        if (link.Item.Tag == view) {
          BarItemVisibility visibility = visible ? BarItemVisibility.Always : BarItemVisibility.Never;
          if (link.Item.Visibility != visibility || link.Visible != visible) {
            link.Item.Visibility = visibility;
            link.Visible = visible;
            UpdateViewButtonCheckStates();
            found = true;
          }
          break;
        }
      }
      if (found) {
        UpdateViewButtonVisibility();
      }
    }

    /// <summary>
    /// When the layout forbids changing view visibility, the bar is shown only if more than one
    /// view is visible; otherwise it is shown in all cases.
    /// </summary>
    void UpdateViewButtonVisibility() {
      if (_viewButtonsBar == null) return;

      int visibleViewButtonsCount = 0;
      foreach (BarItemLink link in _viewButtonsBar.ItemLinks) {
        IDocumentView view = link.Item.Tag as IDocumentView;
        if (view != null && view.Visible) {
          visibleViewButtonsCount++;
        }
      }
      if (_layout != null && !_layout.CanChangeViewVisibility) {
        _viewButtonsBar.Visible = visibleViewButtonsCount > 1;
      } else {
        _viewButtonsBar.Visible = true;
      }
    }

    /// <summary>
    /// The swap button shows in split layout, and is enabled only when both groups exist and are
    /// visible.
    /// </summary>
    void NotifyMainViewVisibilityChanged() {
      if (_changeMainViewCommand != null) {
        _changeMainViewCommand.Visibility = (LayoutMode == LayoutMode.Split ? BarItemVisibility.Always : BarItemVisibility.Never);
        _changeMainViewCommand.Enabled = LayoutMode == LayoutMode.Split && _tabbedView.DocumentGroups.Count == 2 && _tabbedView.DocumentGroups[0].Visible && _tabbedView.DocumentGroups[1].Visible;
      }
    }

    void UpdateViewButtonCheckStates() {
      UpdateViewButtonCheckStates(false);
      UpdateToggleButtons();
    }

    /// <summary>
    /// The active view's button is checked and all others unchecked. With a layout and the flag
    /// off, the first visible non-main button starts a new group. Hints default to the main or
    /// additional text, with the active marker appended. The font override applies only in an
    /// active layout with buttons at the top, more than two views, and the button's view selected
    /// in either group. With the flag on, only check marks change.
    /// </summary>
    void UpdateViewButtonCheckStates(bool mainViewIsActiveInAdditionLayout) {
      if (_viewButtonsBar == null) return;
      bool boldMainView = false;
      foreach (BarItemLink link in _viewButtonsBar.ItemLinks) {
        BarCheckItem command = link.Item as BarCheckItem;
        if (command != null) {
          IDocumentView view = command.Tag as IDocumentView;
          if (view != null) {
            bool isViewActive = command.Tag == ActiveView;
            command.Checked = isViewActive;
            if (!mainViewIsActiveInAdditionLayout && _layout != null) {
              if (!boldMainView && command.Visibility == BarItemVisibility.Always && view != MainView) {
                link.BeginGroup = true;
                boldMainView = true;
              } else {
                link.BeginGroup = false;
              }
              command.Hint = string.IsNullOrEmpty(view.ToolTip) ?
                (view == MainView ? ShellSR.ViewMain : ShellSR.ViewAdditional) : view.ToolTip;
              if (isViewActive) {
                command.Hint = command.Hint + " " + ShellSR.ViewActive;
              }
              bool fontable = _layout.ViewButtonsPosition == Alignment.Top &&
                Document.Views.Count > 2 &&
                (_tabbedView.DocumentGroups[0].SelectedDocument.Tag == command.Tag ||
                (_tabbedView.DocumentGroups.Count > 1 && _tabbedView.DocumentGroups[1].SelectedDocument.Tag == command.Tag));
              command.Appearance.Options.UseFont = _layout.IsLayoutActive && fontable;
            }
          }
        }
      }
      NotifyMainViewVisibilityChanged();
    }

    /// <summary>
    /// Disabled outside split layout, or when no non-main view button is visible. In split layout
    /// with two visible views it offers hide, otherwise show. A disabled command is reset to its
    /// show caption and image.
    /// </summary>
    void LayoutAdditionalViews() {
      if (_layout == null || !_layout.CanHideAdditionalViews)
        return;
      if (LayoutMode != LayoutMode.Split) {
        _showHideAdditionalViewsCommand.Enabled = false;
      } else if (SupportedViewsToHide(false).Count > 0) {
        _showHideAdditionalViewsCommand.Enabled = true;
        if (_layout.VisibleViews.Count == 2) {
          _showHideAdditionalViewsCommand.ImageIndex = ServiceManager.Images.GetImageIndex(69);
          _showHideAdditionalViewsCommand.Caption = _showHideAdditionalViewsCommand.Hint = ShellSR.HideAdditionalViewsText;
        } else {
          _showHideAdditionalViewsCommand.ImageIndex = ServiceManager.Images.GetImageIndex(68);
          _showHideAdditionalViewsCommand.Caption = _showHideAdditionalViewsCommand.Hint = ShellSR.ShowAdditionalViewsText;
        }
      } else {
        _showHideAdditionalViewsCommand.Enabled = false;
      }
      if (!_showHideAdditionalViewsCommand.Enabled) {
        _showHideAdditionalViewsCommand.ImageIndex = ServiceManager.Images.GetImageIndex(68);
        _showHideAdditionalViewsCommand.Caption = _showHideAdditionalViewsCommand.Hint = ShellSR.ShowAdditionalViewsText;
      }
    }

    /// <summary>
    /// Always builds a new wrapper and tab, whatever the name says, so callers must check the map
    /// first. The view's control is docked into the wrapper, or the wrapper is named as a
    /// placeholder when the view has no control. When the wrapper supports the IsInitializing
    /// property, the property is set around AddDocument.
    /// </summary>
    private Document GetOrCreateDocumentForView(IDocumentView view) {
      Control control = new ContainerControl();
      if (view.Control != null) {
        control.Name = wrapperControlName;
        control.Controls.Add((Control)(object)view.Control);
        control.Controls[0].Dock = DockStyle.Fill;
      } else {
        control.Name = fakeControlName;
      }
      Document result;
      IPropertyProvider provider = control as IPropertyProvider;
      bool disposedProvider = provider != null && provider.IsPropertySupported("IsInitializing");
      try {
        if (disposedProvider) {
          provider.SetProperty("IsInitializing", true);
        }
        result = (Document)_tabbedView.AddDocument(control);
      } finally {
        if (disposedProvider) {
          provider.SetProperty("IsInitializing", false);
        }
      }
      result.Tag = view;
      _documents.Add(view, result);
      return result;
    }

    /// <summary>
    /// Walks up to the ancestor whose parent is the main window, or to the top, and sends it
    /// message 0xB with 0. It then subscribes to the delayed-operation events and adds the
    /// managers' pending counts to the counter, starting from one for its own hold. For example, 0
    /// plus 1 plus 2 pending gives 3. The queued CallRedrawWindow and two processed events bring it
    /// back to 0.
    /// </summary>
    void SuspendWindowRedraw() {
      if (_activationPatched) {
        return;
      }
      _patchCounter++;
      _activationPatched = true;
      try {
        Control c = this;
        while (c.Parent != null && c.Parent.Handle != ServiceManager.MainWindow.Handle) {
          c = c.Parent;
        }
        _window = c.Handle;
        StudioWindowService studioService = ServiceManager.Windows as StudioWindowService;
        if (studioService != null) {
          DocumentManagerWithNotifications docManager = studioService.DocumentManager as DocumentManagerWithNotifications;
          docManager.UiOpertationDelayed += UiOpertationDelayed;
          docManager.DelayedUiOpertationProcessed += DelayedUiOpertationProcessed;
          _patchCounter += docManager.PatchCount;
        }
        _documentManager.UiOpertationDelayed += UiOpertationDelayed;
        _documentManager.DelayedUiOpertationProcessed += DelayedUiOpertationProcessed;
        _patchCounter += _documentManager.PatchCount;
        UnsafeNativeMethods.SendMessage(_window, 0xB, 0, 0);
        ServiceManager.AsyncOperations.Target.BeginInvoke(new MethodInvoker(CallRedrawWindow), null);
      } finally {
        _activationPatched = false;
      }
    }

    /// <summary>
    /// Detaches the delayed-operation handlers, reports the window as ready and refreshes command
    /// buttons. It then sends message 0xB with 1 to the held window, calls RedrawWindow with the
    /// two flag values shown, and clears _window.
    /// </summary>
    void RestoreAfterNonLayoutOperation() {
      WindowService srv = ServiceManager.Windows as WindowService;
      StudioWindowService studioService = srv as StudioWindowService;
      if (srv != null) {
        DocumentManagerWithNotifications docManager = studioService.DocumentManager as DocumentManagerWithNotifications;
        docManager.UiOpertationDelayed -= UiOpertationDelayed;
        docManager.DelayedUiOpertationProcessed -= DelayedUiOpertationProcessed;
      }
      if (Document != null) {
        srv.OnWindowReady(Document.Window);
        UpdateButtonsState();
      }
      _documentManager.UiOpertationDelayed -= UiOpertationDelayed;
      _documentManager.DelayedUiOpertationProcessed -= DelayedUiOpertationProcessed;
      UnsafeNativeMethods.SendMessage(_window, 0xB, 1, 0);
      UnsafeNativeMethods.RedrawWindow(_window, IntPtr.Zero, IntPtr.Zero, 0x0081);
      UnsafeNativeMethods.RedrawWindow(_window, IntPtr.Zero, IntPtr.Zero, 0x0182);
      _window = IntPtr.Zero;
    }

    /// <summary>
    /// Starts a hold only when none is pending; calls made during a hold add nothing.
    /// </summary>
    internal void BeginUpdateUI() {
      if (_patchCounter == 0) {
        SuspendWindowRedraw();
      }
    }

    private void CallRedrawWindow() {
      if (--_patchCounter == 0) {
        RestoreAfterNonLayoutOperation();
      }
    }

    void DelayedUiOpertationProcessed(object sender, EventArgs e) {
      CallRedrawWindow();
    }

    /// <summary>
    /// Each delayed manager operation adds one to the counter, and its processed event removes it
    /// again through CallRedrawWindow.
    /// </summary>
    void UiOpertationDelayed(object sender, EventArgs e) {
      _patchCounter++;
    }

    /// <summary>
    /// Sets the layout's IsMainViewProminent to the opposite of the flag. With the flag set,
    /// additional views come back: an additional view is opened if none is visible, otherwise the
    /// second group is revealed and its selected view reopened through the document, which requires
    /// VisibleViews to hold exactly one view. Without it, the main view becomes active, the
    /// secondary view is dropped from VisibleViews and reported, and the second group is hidden;
    /// this requires two groups.
    /// </summary>
    void SwitchToClassicLayout(bool keepInVisibleState) {
      _layout.IsMainViewProminent = !keepInVisibleState;
      if (keepInVisibleState) {
        if (GetVisibleAdditionalView(false) == null) {
          OpenVisibleAdditionalView(MainView);
        } else {
          BeginUpdateUI();
          SecondaryDocumentGroup.Visible = true;
          if (_layout.VisibleViews.Count != 1)
            throw new InvalidOperationException();
          IDocumentView view = (IDocumentView)SecondaryDocumentGroup.SelectedDocument.Tag;
          Document.OpenView(view);
        }
        LayoutGroupSeparator();
      } else {
        if (_tabbedView.DocumentGroups.Count < 2)
          throw new InvalidOperationException();
        ActiveView = MainView;
        if (!IsInitializePhase) {
          IDocumentView view = (IDocumentView)SecondaryDocumentGroup.SelectedDocument.Tag;
          if (_layout.VisibleViews.Contains(view)) {
            IList<IDocumentView> reopenedViews = new List<IDocumentView>(_layout.VisibleViews);
            _layout.VisibleViews.Remove(view);
            OnActiveViewChanged(reopenedViews, _active, _active);
          }
        }
        SecondaryDocumentGroup.Visible = false;
      }
      LayoutAdditionalViews();
      NotifyMainViewVisibilityChanged();
    }

    /// <summary>
    /// A visible view with a control is opened first (shown, or given a tab), then set as the
    /// window's active view and its tab activated.
    /// </summary>
    void SetActiveView(IDocumentView activeView) {
      if (activeView.Visible && activeView.Control != null) {
        OpenView(activeView);
      }
      _document.Window.ActiveView = activeView;
      ActivateView(activeView);
    }

    /// <summary>
    /// Outside initialization, and outside a tab-driven activation, the document is asked first.
    /// With a layout, VisibleViews is rebuilt as the main view plus the selected secondary view in
    /// split layout, and the views visible before are reported: the previous list in split layout,
    /// or just the old view in classic. The document and the window service are then told of the
    /// change.
    /// </summary>
    protected void SetActiveView(IDocumentView oldView, IDocumentView newView) {
      if (!IsInitializePhase && !_activationDenied) {
        OnActiveViewChanging(newView);
      }
      _active = newView;
      ActivateView(newView);
      List<IDocumentView> reopenedViews = null;
      if (_layout != null) {
        reopenedViews = new List<IDocumentView>(2);
        if (LayoutMode == LayoutMode.Split) {
          reopenedViews.AddRange(_layout.VisibleViews);
        } else if (oldView != null) {
          reopenedViews.Add(oldView);
        }
        _layout.VisibleViews.Clear();
        _layout.VisibleViews.Add(MainView);
        if (LayoutMode == LayoutMode.Split && _tabbedView.DocumentGroups.Count == 2 &&
          SecondaryDocumentGroup != null && SecondaryDocumentGroup.Visible &&
          SecondaryDocumentGroup.SelectedItemIndex != -1) {
          _layout.VisibleViews.Add((IDocumentView)SecondaryDocumentGroup.SelectedDocument.Tag);
        }
      }
      _document.OnActiveViewChanged(newView);
      OnActiveViewChanged(reopenedViews, oldView, _active);
      UpdateViewButtonCheckStates();
    }

    /// <summary>
    /// Requires a layout, and the active tab must belong to the window's active view. Going to
    /// classic, the second group is revealed and the main view's tab moved across, with the active
    /// tab selected in group 0. Going to split with several tabs, groups are rebuilt and an
    /// additional view opened, falling back to hiding the second group when none can be opened.
    /// With one tab, another view is opened. Afterwards the old view is reactivated and
    /// VisibleViews rebuilt and reported.
    /// </summary>
    private void OnLayoutModeChange(LayoutMode newValue) {
      if (_layout == null) {
        throw new InvalidOperationException();
      }
      DocumentGroup documentGroup = newValue == LayoutMode.Classic && _tabbedView.DocumentGroups.Count == 2 ? SecondaryDocumentGroup : null;
      IDocumentView oldView = _document.Window.ActiveView;
      Document mainViewDocument = _documents[MainView];
      Document activeDocument = (Document)_tabbedView.ActiveDocument;

      // The active tab must belong to the window's active view, or the switch is refused.
      if (activeDocument.Tag != oldView) {
        throw new InvalidOperationException();
      }

      _tabbedView.BeginUpdate();
      try {
        if (newValue == LayoutMode.Classic) {
          if (_tabbedView.DocumentGroups.Count == 2) {
            if (!documentGroup.Visible) {
              SecondaryDocumentGroup.Visible = true;
            }
            MoveDocumentToSecondaryGroup(mainViewDocument);
            _tabbedView.DocumentGroups[0].SetSelected(activeDocument);
          }
          _layout.IsLayoutActive = newValue == LayoutMode.Split;
        } else {
          _layout.IsLayoutActive = (newValue == LayoutMode.Split);
          if (DocumentViews.Count > 1) {
            if (IsProminentMainView) {
              BeginUpdateUI();
              AddProminentMainViewDockControlToLayout();
              if (activeDocument != mainViewDocument) {
                _tabbedView.DocumentGroups[1].SetSelected(activeDocument);
              }
            } else {
              _tabbedView.Controller.CreateNewDocumentGroup(mainViewDocument, Orientation.Horizontal);
            }
            IDocumentView view = null;
            if (activeDocument != mainViewDocument) {
              view = (IDocumentView)activeDocument.Tag;
            } else
              view = GetVisibleAdditionalView(false);
            if (view != null) {
              Document.OpenView(view);
            } else if (!OpenVisibleAdditionalView(oldView)) {
              SwitchToClassicLayout(false);
            }
          } else {
            if (activeDocument != mainViewDocument)
              throw new InvalidOperationException();
            OpenVisibleAdditionalView(oldView);
          }
        }
        UpdateViewButtonCheckSatate(MainView, true);
        ActivateView(oldView);
        _documents[oldView].Control.Focus();
      } finally {
        _tabbedView.EndUpdate();
        if (ActiveView != oldView) {
          SetActiveView(oldView);
        }
      }
      UpdateViewButtonCheckStates();
      NotifyMainViewVisibilityChanged();

      List<IDocumentView> reopenedViews = new List<IDocumentView>(_layout.VisibleViews);
      _layout.VisibleViews.Clear();
      _layout.VisibleViews.Add(MainView);
      if (newValue == LayoutMode.Split && _tabbedView.DocumentGroups.Count == 2) {
        _layout.VisibleViews.Add((IDocumentView)SecondaryDocumentGroup.SelectedDocument.Tag);
      }
      OnActiveViewChanged(reopenedViews, _active, _active);
      LayoutAdditionalViews();
    }

    /// <summary>
    /// Picks the first visible view in the map other than ignoreView. Failing that, it picks a view
    /// whose bar button is visible. The pick is opened through the document; the result is false
    /// when nothing qualifies, and fewer than two views throws.
    /// </summary>
    private bool OpenVisibleAdditionalView(IDocumentView ignoreView) {
      if (Document.Views.Count < 2)
        throw new InvalidOperationException("Cannot split single view");
      IDocumentView viewToOpen = null;
      foreach (IDocumentView view in _documents.Keys) {
        if (view.Visible && view != ignoreView) {
          viewToOpen = view;
          break;
        }
      }
      if (viewToOpen == null) {
        foreach (IDocumentView view in SupportedViewsToHide(true)) {
          if (view != ignoreView) {
            viewToOpen = view;
            break;
          }
        }
      }
      if (viewToOpen != null) {
        Document.OpenView(viewToOpen);
        return true;
      }
      return false;
    }

    /// <summary>
    /// When the settings popup opens while the mouse is over a visible view button, that view is
    /// activated first, so the popup's check marks and hide item refer to it.
    /// </summary>
    private void EnsureCorrectActiveView() {
      Point currentMousePosition = System.Windows.Forms.Control.MousePosition;
      for (int i = 0; i < _viewButtonsBar.ItemLinks.Count; i++) {
        BarItemLink link = _viewButtonsBar.ItemLinks[i];
        if (link.Item.Visibility == BarItemVisibility.Always) {
          IDocumentView view = link.Item.Tag as IDocumentView;
          if (view != null) {
            if (link.ScreenBounds.Contains(currentMousePosition)) {
              SetActiveView(view);
              return;
            }
          }
        }
      }
    }

    /// <summary>
    /// Two visible views means the additional view is shown, so it is hidden; otherwise additional
    /// views are shown again. Focus goes back to the active view after hiding.
    /// </summary>
    private void ShowHideAdditionalViews() {
      bool showAdditionalViews = _layout.VisibleViews.Count == 2;
      SwitchToClassicLayout(!showAdditionalViews);
      UpdateViewButtonCheckStates();
      if (showAdditionalViews) {
        _documents[ActiveView].Control.Focus();
      }
    }

    /// <summary>
    /// Only the item that became checked acts; the unchecking of its partner in the same group is
    /// ignored.
    /// </summary>
    void Classic_CheckedChanged(object sender, ItemClickEventArgs e) {
      if (((BarCheckItem)sender).Checked) {
        if (sender == _classicLayoutMenuCommand) {
          LayoutMode = LayoutMode.Classic;
        } else {
          LayoutMode = LayoutMode.Split;
        }
      }
    }

    void ShowHideAdditionalViewsCommandItemClick(object sender, ItemClickEventArgs e) {
      ShowHideAdditionalViews();
    }

    /// <summary>
    /// Clicking the active view's button in split layout hides the second group when two groups
    /// exist, rather than reactivating the view. If activation throws, for example when the
    /// document refuses, the check marks are restored before the exception is rethrown.
    /// </summary>
    void ViewCommandClick(object sender, ItemClickEventArgs e) {
      IDocumentView view = (IDocumentView)e.Item.Tag;
      if (_document.Window.ActiveView == view &&
        LayoutMode == LayoutMode.Split) {
        if (_tabbedView.DocumentGroups.Count > 1) {
          SwitchToClassicLayout(false);
        }
        return;
      }
      try {
        SetActiveView(view);
      } catch {
        UpdateViewButtonCheckStates(true);
        throw;
      }
    }

    private void Change_ItemClick(object sender, ItemClickEventArgs e) {
      SwapViews();
    }

    /// <summary>
    /// When the command service reports Unknown or Disabled for a drop-down button, its list of
    /// sub-commands is opened instead.
    /// </summary>
    private void DeactivationButton_Click(object sender, EventArgs e) {
      SimpleButton button = sender as SimpleButton;
      ICommand command = (ICommand)button.Tag;
      CommandStatus status = ServiceManager.Commands.InvokeCommand(command, null);
      if (status == CommandStatus.Unknown || status == CommandStatus.Disabled) {
        DropDownButton dropDownButton = button as DropDownButton;
        if (dropDownButton != null) {
          dropDownButton.ShowDropDown();
        }
      }
    }

    /// <summary>
    /// Each item's enabled state and visibility are refreshed from its command just before the
    /// popup shows.
    /// </summary>
    void DeactivationCommandsPopupMenu_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e) {
      foreach (BarItemLink link in ((PopupMenu)sender).ItemLinks) {
        ICommand command = link.Item.Tag as ICommand;
        ServiceManager.Commands.UpdateCommand(command, null);
        link.Item.Enabled = command.Enabled;
        link.Visible = command.Visible;
      }
    }

    void DeactivatingItemsMenu_ItemClick(object sender, ItemClickEventArgs e) {
      ICommand commandInfo = (ICommand)(object)e.Item.Tag;
      ServiceManager.Commands.InvokeCommand(commandInfo, null);
    }

    /// <summary>
    /// The first Views.Count items are the view items, and the active view's item is shown pressed.
    /// The hide item at index Views.Count is enabled only with more than one visible view in the
    /// map, and only in classic layout or when the main view is not active.
    /// </summary>
    void OnBeforeSettingsPopup(object sender, System.ComponentModel.CancelEventArgs e) {
      EnsureCorrectActiveView();
      for (int i = 0; i < _document.Views.Count; i++) {
        IDocumentView additionalView = (IDocumentView)_documentButtonPopup.ItemLinks[i].Item.Tag;
        ((BarButtonItem)_documentButtonPopup.ItemLinks[i].Item).Down = additionalView == ActiveView;
      }
      if (_layout == null || _layout.CanChangeViewVisibility) {
        _documentButtonPopup.ItemLinks[_document.Views.Count].Item.Enabled = GetHiddenAdditionalViews(true).Count > 1 &&
            (LayoutMode == LayoutMode.Classic || MainView != ActiveView);
      }
    }

    void AdditionalViewMenuItemClick(object sender, ItemClickEventArgs e) {
      SetActiveView((IDocumentView)e.Item.Tag);
    }

    void CloseDocumentMenuItemClick(object sender, ItemClickEventArgs e) {
      // Hides the currently active view through CloseView.
      CloseView(ActiveView);
    }

    /// <summary>
    /// Marks every hidden view visible and shows its button; no tab is created or activated here.
    /// </summary>
    void ShowAllDocumentMenuItemClick(object sender, ItemClickEventArgs e) {
      foreach (IDocumentView view in _document.Views) {
        if (!view.Visible) {
          UpdateViewButtonCheckSatate(view, true);
          view.Visible = true;
        }
      }
      LayoutAdditionalViews();
    }

    /// <summary>
    /// Container whose directed forward Select raises SelectRequested instead of selecting a child,
    /// so the owner can send focus to the active view; other selections use the base behaviour.
    /// </summary>
    private class Panel : XtraUserControl {
      public event EventHandler SelectRequested;

      protected override void Select(bool directed, bool forward) {
        if (directed && forward) {
          SelectRequested(this, EventArgs.Empty);
        } else {
          base.Select(directed, forward);
        }
      }
    }
  }
}
