/*
 * Shows one document's views as tabs of an embedded tabbed document manager, in one of two
 * layouts. Single shows one group and one tab at a time; Classic splits into the main view's group
 * and a child group, and needs the document to support the split-layout interface. OpenDocument
 * rebuilds everything inside a BeginInitialize/EndInitialize bracket: AddView only queues views
 * during it, and the outermost EndInitialize builds toolbar, menu and command panel, opens queued
 * tabs and activates the initial view. _openedViews and the host's VisibleViews are the shared
 * state, and changes are reported through OnActiveViewChanged. Rearrangements run with window
 * painting suspended until a posted callback and pending delayed operations finish.
 */
using Devart.Common;
using Devart.Shell.Controls;
using Devart.Shell.Utils;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraEditors;
using DevExpress.XtraTab;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Devart.Shell.Vs
{
	using Document = DevExpress.XtraBars.Docking2010.Views.Tabbed.Document;

	internal partial class DocumentView : XtraUserControl
	{
		/// <summary>
		/// Margin in pixels for the user command panel: the left gap before each button and the top
		/// offset. The panel height is button height plus twice this value.
		/// </summary>
		private const int BUTTONS_OFFSET = 8;
		/// <summary>
		/// Win32 message and RedrawWindow flags that DoStopRedraw and DoRedraw use to switch
		/// painting off for the top host window, then invalidate and repaint it with all children.
		/// </summary>
		private const int WM_SETREDRAW = 0x000B;
		private const int RDW_INVALIDATE = 0x0001;
		private const int RDW_INTERNALPAINT = 0x0002;
		private const int RDW_ALLCHILDREN = 0x0080;
		private const int RDW_UPDATENOW = 0x0100;

		protected IDocument _Document;

		#region Fields
		private IDocumentView _ActiveView;
		/// <summary>
		/// View to activate when the outermost initialization ends; OpenDocument chooses it and
		/// EndInitialize clears it.
		/// </summary>
		private IDocumentView _InitialView;
		/// <summary>
		/// The document cast to the split-layout interface, or null when it lacks it; in that case
		/// the layout is always Single and the split buttons, swap button and command panel are not
		/// created.
		/// </summary>
		private ISupportSplittedLayout _SplittedHost;
		/// <summary>
		/// Maps every opened view to its tab; OpenTab adds the entry and also stores the view in
		/// the tab's Tag, so lookups work in both directions.
		/// </summary>
		private Dictionary<IDocumentView, Document> _openedViews;
		/// <summary>
		/// Nesting depth of BeginInitialize; while non-zero, AddView only queues and tab activation
		/// events are ignored.
		/// </summary>
		private int _initializingCounter;
		/// <summary>
		/// While set, SetActiveView skips OnActiveViewChanging, because the tab view's
		/// DocumentActivating handler has already raised it for this activation.
		/// </summary>
		private bool _viewActivationGuard;
		/// <summary>
		/// Views queued by AddView during initialization; OpenViewsToOpenTabs turns them into tabs.
		/// </summary>
		private List<IDocumentView> _ViewsToOpen;
		private CustomTabbedView _tabView;
		private CustomNativeDocumentManager _manager;
		private StyledBarAndDockingController _barAndDockingController;
		private FocusForwardingContainer _ParentContainer;
		private PanelControl _UserCommandsPanel;
		/// <summary>
		/// Count of pending reasons to keep painting suspended: the posted EndParking, the
		/// manager's patch count and each delayed UI operation. DoRedraw runs when it falls to
		/// zero.
		/// </summary>
		private int _Parking;
		/// <summary>
		/// Window that received WM_SETREDRAW off; IntPtr.Zero whenever painting is not suspended.
		/// </summary>
		private IntPtr _StopRedrawHandle;
		/// <summary>
		/// Re-entrancy flag for DoStopRedraw.
		/// </summary>
		private bool _IsParking;
		private BarManager _barManager;
		private PopupMenu _Menu;
		private BarItem _viewCollectionButton;
		private BarCheckItem _btnSplitLayout;
		private BarCheckItem _btnClassicLayout;
		private BarItem _btnSwapViews;
		private Bar _toolbar;
		#endregion

		#region Constructor
		public DocumentView()
		{
			Dock = DockStyle.Fill;
			_openedViews = new Dictionary<IDocumentView, Document>();

			InitializeComponent();
			// DocumentReloaded shares the changed handler; Dispose detaches every handler attached
			// here.
			ServiceManager.Documents.DocumentChanged += new DocumentEventHandler(HandleDocumentChanged);
			ServiceManager.Documents.DocumentReloaded += new DocumentEventHandler(HandleDocumentChanged);
			ServiceManager.Documents.DocumentSaved += new DocumentSavedEventHandler(HandleDocumentSaved);
			ServiceManager.Documents.ActiveDocumentChanged += new EventHandler(HandleActiveDocumentChanged);
			ServiceManager.Windows.WindowActivated += new WindowEventHandler(HandleWindowActivated);
		}
		#endregion

		public IDocument Document
		{
			get { return _Document; }
		}

		#region "ActiveView"

		public virtual IDocumentView ActiveView
		{
			get { return _ActiveView; }
			set
			{
				// Ignored during initialization, since EndInitialize activates the initial view
				// itself; assigning the current view does nothing.
				if (NotInitialized)
					return;

				if (_ActiveView != value)
				{
					SetActiveView(_ActiveView, value);
				}
			}
		}
		#endregion

		#region "MainView"
		/// <summary>
		/// Null without a split host; otherwise the host decides the main view.
		/// </summary>
		private IDocumentView MainView
		{
			get
			{
				if (_SplittedHost == null)
					return null;
				return _SplittedHost.MainView;
			}
			set
			{
				if (_SplittedHost != null && _SplittedHost.MainView != value)
				{
					// The first toolbar button stands for the main view. Setting a new main view
					// swaps caption, tag and image between that button and the one tagged with the
					// new view, then updates the host; it throws when no button carries the new
					// view.
					BarItem mainViewButton = _toolbar.ItemLinks[0].Item;
					BarItem currentViewButton = null;
					foreach (BarItemLink itemLink in _toolbar.ItemLinks)
					{
						if (itemLink.Item.Tag == value)
						{
							currentViewButton = itemLink.Item;
							break;
						}
					}
					if (currentViewButton == null)
						throw new InvalidOperationException();
					mainViewButton.Caption = value.Caption;
					mainViewButton.Tag = value;
					mainViewButton.ImageIndex = ServiceManager.Images.GetImageIndex(value.ImageId);
					currentViewButton.Caption = _SplittedHost.MainView.Caption;
					currentViewButton.Tag = _SplittedHost.MainView;
					currentViewButton.ImageIndex = ServiceManager.Images.GetImageIndex(_SplittedHost.MainView.ImageId);
					_SplittedHost.MainView = value;
				}
			}
		}
		#endregion

		#region "Layout"
		private LayoutMode Layout
		{
			get
			{
				// Classic only when a split host exists and its layout is active; setting a
				// different value goes through ChangeLayout.
				if (_SplittedHost != null && _SplittedHost.IsLayoutActive)
					return LayoutMode.Classic;
				return LayoutMode.Single;
			}
			set
			{
				if (Layout != value)
					ChangeLayout(value);
			}
		}
		#endregion

		protected bool NotInitialized
		{
			// True while any BeginInitialize call is still outstanding, meaning initialization is
			// in progress.
			get { return _initializingCounter != 0; }
		}

		private DevExpress.XtraBars.Docking2010.Views.Tabbed.DocumentGroup ChildGroup
		{
			get
			{
				// Returns the group not holding the main view's tab. It is null unless there is a
				// main view, the layout is Classic and exactly two groups exist. Example: groups
				// [A, B] with the main tab in A give B.
				if (MainView == null || Layout == LayoutMode.Single || _tabView.DocumentGroups.Count != 2)
					return null;

				Document doc = _openedViews[MainView];
				foreach (DevExpress.XtraBars.Docking2010.Views.Tabbed.DocumentGroup group in _tabView.DocumentGroups)
				{
					if (group != doc.Parent)
						return group;
				}
				return null;
			}
		}

		private bool IsMainViewProminent
		{
			// Right-aligned view buttons make the main view prominent, which decides which group
			// gets the main tab and which height each group receives.
			get { return _SplittedHost.ViewButtonsPosition == Alignment.Right; }
		}

		#region "Documents"
		private DevExpress.XtraBars.Docking2010.Views.BaseDocumentCollection Documents
		{
			get
			{
				return _tabView.Documents;
			}
		}
		#endregion

		protected Dictionary<IDocumentView, Document> OpenedViews
		{
			get { return _openedViews; }
		}

		#region "OpenDocument"
		public void OpenDocument(IDocument document)
		{
			// Removes the first tab until none remain and disposes each control, since the new
			// document brings its own views.
			while (_tabView.Controller.View.Documents.Count > 0)
			{
				Control control = _tabView.Controller.View.Documents[0].Control;
				_tabView.Controller.View.RemoveDocument(control);
				control.Dispose();
			}

			if (_openedViews != null)
				_openedViews.Clear();
			if (_ViewsToOpen != null)
				_ViewsToOpen.Clear();
			// From here on, AddView queues into _ViewsToOpen instead of opening tabs.
			BeginInitialize();
			_Document = document;
			if (_SplittedHost != null)
			{
				_SplittedHost.ViewsCreated -= new EventHandler(HandleSplittedHostViewsCreated);
				_SplittedHost.ViewChanged -= new EventHandler<EventArgs<IDocumentView>>(HandleSplittedHostViewChanged);
			}
			// Disposing the old bar manager also drops the toolbar, so InitToolbar builds a fresh
			// one for the new document.
			if (_barManager != null)
			{
				_barManager.Dispose();
				_barManager = null;
				_toolbar = null;
			}
			_SplittedHost = document as ISupportSplittedLayout;
			// A bar manager is needed for the view toolbar (more than one view) or for the
			// split-layout controls.
			if (_Document.Views.Count > 1 || _SplittedHost != null)
			{
				InitializeBarManager();
				if (_SplittedHost != null)
				{
					// A split host without views yet raises ViewsCreated later; InitLayout then
					// runs from that handler, and EndInitialize skips it in the meantime.
					if (_Document.Views.Count == 0)
					{
						_SplittedHost.ViewsCreated += new EventHandler(HandleSplittedHostViewsCreated);
					}
					_SplittedHost.ViewChanged += new EventHandler<EventArgs<IDocumentView>>(HandleSplittedHostViewChanged);
				}
			}

			try
			{
				IDocumentView visibleView = null;
				// Queues each visible view that has a control, remembers the one named by the
				// document's InitialView, and keeps the first one as a fallback.
				foreach (IDocumentView view in _Document.Views)
				{
					if (view.Visible && view.Control != null)
					{
						if (_Document.InitialView == view.Name)
							_InitialView = view;
						if (visibleView == null)
							visibleView = view;
						AddView(view);
					}
				}
				// Without a named match, the first queued view becomes initial. If none qualified,
				// the document's first view is queued regardless of visibility. With no views at
				// all, the initial view stays null.
				if (_InitialView == null)
				{
					if (visibleView == null && _Document.Views.Count > 0)
					{
						visibleView = _Document.Views[0];
						AddView(visibleView);
					}
					_InitialView = visibleView;
				}
				// The main view must be queued, because OpenViewsToOpenTabs opens it first in the
				// Classic layout and throws otherwise.
				if (MainView != null && !_ViewsToOpen.Contains(MainView))
					AddView(MainView);
			}
			finally
			{
				EndInitialize();
			}
		}
		#endregion

		#region "AddView"
		public void AddView(IDocumentView view)
		{
			// During initialization the view is only queued; the outermost EndInitialize opens it.
			if (NotInitialized)
			{
				if (_ViewsToOpen == null)
					_ViewsToOpen = new List<IDocumentView>();
				_ViewsToOpen.Add(view);
				return;
			}

			if (view.Control == null)
				throw new InvalidOperationException("Control is NULL");
			// The main view's tab is created only during initialization, so a later request to
			// open it while it has no tab is rejected.
			if (view == MainView && !_openedViews.ContainsKey(view))
				throw new InvalidOperationException("MainView cannot be opened (it cannot be closed)");
			// An already opened view is just brought forward, so duplicate calls create no second
			// tab.
			if (_openedViews.ContainsKey(view))
			{
				ActivateExistedViewTab(view);
				return;
			}
			// Painting stays off until the posted EndParking runs, hiding the intermediate group
			// changes.
			StopRedraw();

			if (Layout == LayoutMode.Single)
			{
				CreateDocument(view);
				ActivateView(view);
				UpdateToolstripItemVisibility(view, true);
				return;
			}

			// Evaluated before any change. It is true when only one group exists, so
			// AddToSplitLayout will create the second, or when the child group is hidden; in both
			// cases the group heights must be recalculated.
			bool doAfterDocGroupSettedVisible = _tabView.DocumentGroups.Count == 1
				|| !ChildGroup.Visible;
			_tabView.BeginUpdate();
			try
			{
				if (_tabView.DocumentGroups.Count == 2 && !ChildGroup.Visible)
					ChildGroup.Visible = true;
				CreateDocument(view);
				_tabView.Controller.Select(_openedViews[view]);

				if (doAfterDocGroupSettedVisible)
				{
					SetSplitViewProportions();
				}
			}
			finally
			{
				_tabView.EndUpdate();
			}
			ActivateView(view);
			UpdateToolstripItemVisibility(view, true);
			UpdateHideAdditionalViewsButton();
		}

		#endregion

		#region "RemoveView"
		/// <exception cref="InvalidOperationException">Cannot remove main view.</exception>
		public void RemoveView(IDocumentView view)
		{
			// Hides the view rather than closing its tab: it clears Visible, hides the toolbar
			// button and activates another visible opened view. In Classic, when no non-main view
			// stays visible, the child group collapses and the main view is activated. The main
			// view can be hidden only in Single layout.
			if (view == MainView && Layout == LayoutMode.Classic)
				throw new InvalidOperationException();
			view.Visible = false;
			UpdateToolstripItemVisibility(view, false);
			if (Layout == LayoutMode.Classic)
			{
				IDocumentView firstVisibleView = GetFirstVisibleView(false);
				if (firstVisibleView != null)
				{
					ActiveView = firstVisibleView;
				}
				else
				{
					ShowAdditionalViews(false);
				}
			}
			else
			{
				ActiveView = GetFirstVisibleView(true);
			}
			UpdateViewButtons();
			UpdateHideAdditionalViewsButton();
		}
		#endregion

		#region "SwapMainView"
		internal void SwapViews()
		{
			// Exchanges the main view with the view selected in the child group. The main tab
			// moves to the other group, MainView is reassigned (which also relabels the toolbar
			// buttons), and the main share of the height is inverted.
			if (Layout == LayoutMode.Single || !_SplittedHost.CanSwapViews)
				throw new InvalidOperationException("Cannot swap views");
			if (Document.Views.Count < 2)
				throw new InvalidOperationException("Cannot swap less than 2 views");

			Document mainDocument = _openedViews[MainView];
			IDocumentView newSecondaryView = MainView;
			Document newMainDocument = ChildGroup.SelectedDocument;
			// Remembered so that, when the main view is prominent, activation stays with the old
			// main view if it was active, and otherwise moves to the new main view.
			bool mainViewIsActive = _tabView.ActiveDocument == mainDocument;
			// Both the view and its manager batch updates, so the group moves are laid out once.
			_tabView.BeginUpdate();
			_tabView.Manager.BeginUpdate();
			try
			{
				MoveToOtherGroup(mainDocument);
				MainView = (IDocumentView)newMainDocument.Tag;
				if (IsMainViewProminent)
				{
					SplitDocuments();
					ActivateView(newSecondaryView);
					if (!mainViewIsActive)
					{
						ActivateView(MainView);
					}
				}
				else
				{
					_tabView.Controller.CreateNewDocumentGroup(mainDocument, System.Windows.Forms.Orientation.Horizontal);
				}

				// MainViewSpace is a percentage of the height; e.g. 70 becomes 30, because the old
				// main group now holds the other view.
				_SplittedHost.MainViewSpace = 100 - _SplittedHost.MainViewSpace;
				SetSplitViewProportions();
			}
			finally
			{
				_tabView.Manager.EndUpdate();
				_tabView.EndUpdate();
			}
			UpdateViewButtons();
		}
		#endregion

		#region "EventHandlers"

		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter(e);
			// Refreshes enabled state and dynamic text of the command panel buttons whenever focus
			// enters the control.
			UpdateUserCommands();
		}

		protected override void CreateHandle()
		{
			// Suspends painting before the handle is created. Reading Handle inside DoStopRedraw
			// can come back here, and the parking counter already raised there makes that nested
			// call return.
			StopRedraw();
			base.CreateHandle();
		}

		#region "ActiveViewChange"
		/// <summary>
		/// Occurs after <c>ActiveView</c> change.
		/// </summary>
		/// <param name="oldViewsList">The list of views before activate view change.
		/// </param>
		/// <param name="oldView">View before activate view change.
		/// </param>
		/// <param name="newView">View, which will be active.
		/// </param>
		/// <seealso cref="ActiveView">ActiveView</seealso>
		protected virtual void OnActiveViewChanged(IList<IDocumentView> oldViewsList, IDocumentView oldView, IDocumentView newView)
		{
			// The cast requires ServiceManager.Windows to be the concrete window service, which
			// tells the window about the new view and the previously shown views.
			var windowSvc = (WindowService)ServiceManager.Windows;
			windowSvc.OnActiveViewChanged(_Document.Window, newView, oldView, oldViewsList);
		}
		#endregion

		#region "OnParentChanged"
		/// <remarks>
		/// Позволяет установить необходимый фокус при открытии плавающего окна (Float).
		/// </remarks>
		protected override void OnParentChanged(EventArgs e)
		{
			// When the control is hosted in a floating document form, it hooks MdiActivate to
			// return focus to the active view. Removing before adding keeps one subscription if
			// the same form becomes the parent again.
			base.OnParentChanged(e);
			var floatDocumentForm = Parent as BaseFloatDocumentForm;
			if (floatDocumentForm != null)
			{
				floatDocumentForm.MdiActivate -= new EventHandler(HandleMdiActivate);
				floatDocumentForm.MdiActivate += new EventHandler(HandleMdiActivate);
			}
		}
		#endregion

		#endregion

		private List<IDocumentView> GetHideableViews(bool byMainView)
		{
			// Collects document views whose toolbar button is shown, in document order, optionally
			// without the main view; the hide-additional-views button relies on this. The toolbar
			// must exist.
			var result = new List<IDocumentView>();
			IDocumentView mainView = MainView;
			foreach (IDocumentView view in _Document.Views)
			{
				if (byMainView || view != mainView)
				{
					foreach (BarItemLink item in _toolbar.ItemLinks)
					{
						if (item.Item.Tag == view && item.Visible && item.Item.Visibility == BarItemVisibility.Always)
						{
							result.Add(view);
							break;
						}
					}
				}
			}
			return result;
		}

		private List<IDocumentView> GetVisibleViews(bool byMainView)
		{
			// Unlike GetHideableViews, only opened views and their Visible flag count here.
			var result = new List<IDocumentView>();
			IDocumentView mainView = MainView;
			foreach (IDocumentView view in _openedViews.Keys)
			{
				if (view.Visible)
				{
					if (byMainView || view != mainView)
						result.Add(view);
				}
			}
			return result;
		}

		private IDocumentView GetFirstVisibleView(bool byMainView)
		{
			// Returns the first opened, visible view with a control, in dictionary order, or null.
			// With byMainView false the main view is skipped, so null means no additional view is
			// available.
			IDocumentView mainView = MainView;
			foreach (IDocumentView view in _openedViews.Keys)
			{
				if (view.Visible && view.Control != null)
				{
					if (byMainView || view != mainView)
						return view;
				}
			}
			return null;
		}

		#region Initialize
		private void BeginInitialize()
		{
			_initializingCounter++;
		}

		protected virtual void EndInitialize()
		{
			try
			{
				// Only the outermost call finishes setup. The order is: build toolbar, menu and
				// panel; open queued tabs; activate the initial view while NotInitialized is still
				// true, so no changing notification is raised. The finally decrement keeps an
				// exception from leaving the control stuck initializing.
				if (_initializingCounter == 1)
				{
					// A split host with no views yet defers InitLayout to its ViewsCreated event.
					if (_SplittedHost == null || Document.Views.Count > 0)
						InitLayout();
					if (_ViewsToOpen != null)
						OpenViewsToOpenTabs();
					// The named initial view was not among the queued ones, so a fallback is used,
					// and manager activation is suppressed while it is set.
					if (!string.IsNullOrEmpty(_Document.InitialView) && _InitialView != null && _Document.InitialView != _InitialView.Name)
					{
						_manager.SuppressActivation();
						try
						{
							SetActiveView(null, _InitialView);
						}
						finally
						{
							_manager.ResumeActivation();
						}
					}
					else if (_InitialView != null)
					{
						SetActiveView(null, _InitialView);
					}
					_InitialView = null;
				}
			}
			finally
			{
				_initializingCounter--;
			}
		}
		#endregion

		#region "ActivateExistedTab"
		private void ActivateExistedViewTab(IDocumentView view)
		{
			// A tab created while the view had no control holds a FakeControl placeholder; the
			// view's control, now present, is docked into it and the placeholder is renamed so
			// this happens once.
			Document document = _openedViews[view];
			if (document.Control.Name == "FakeControl")
			{
				StopRedraw();
				document.Control.Name = "WrapperControl";
				Control viewControl = (Control)view.Control;
				document.Control.Controls.Add(viewControl);
				viewControl.Dock = DockStyle.Fill;
			}
			// In Classic, the main view needs no further work because its tab always shows. Any
			// other view shows the child group if hidden, is sized to full width and the child
			// group's height, and is selected there.
			if (Layout == LayoutMode.Single)
			{
				ActivateView(view);
			}
			else if (view != MainView)
			{
				if (_tabView.DocumentGroups.Count == 2 && !ChildGroup.Visible)
				{
					ChildGroup.Visible = true;
					SetSplitViewProportions();
				}
				Control viewControl = (Control)view.Control;
				Control viewParent = viewControl.Parent;
				Size size = new Size(ClientSize.Width, ChildGroup.GroupLength);
				viewParent.Size = size;
				viewControl.Size = size;
				_tabView.Controller.Select(document);
				// VisibleViews must list the main view and the child group's selected view; when
				// out of sync it is rebuilt and listeners are notified with the active view
				// unchanged.
				if (!_SplittedHost.VisibleViews.Contains(MainView) || !_SplittedHost.VisibleViews.Contains((IDocumentView)ChildGroup.SelectedDocument.Tag))
				{
					var oldViewsList = new List<IDocumentView>(_SplittedHost.VisibleViews);
					_SplittedHost.VisibleViews.Clear();
					_SplittedHost.VisibleViews.Add(MainView);
					_SplittedHost.VisibleViews.Add((IDocumentView)ChildGroup.SelectedDocument.Tag);
					OnActiveViewChanged(oldViewsList, _ActiveView, _ActiveView);
				}
			}
			UpdateToolstripItemVisibility(view, true);
			UpdateHideAdditionalViewsButton();
		}
		#endregion

		#region "AddToSplitLayout"
		private void AddToSplitLayout(Document doc)
		{
			// With one group, a second group is split off. When the main view is prominent the new
			// tab moves to it; otherwise the main tab moves out, leaving the new tab behind. With
			// two groups the tab only moves into the child group if it is elsewhere.
			if (_tabView.DocumentGroups.Count == 1)
			{
				if (IsMainViewProminent)
				{
					_tabView.Controller.CreateNewDocumentGroup(doc, System.Windows.Forms.Orientation.Horizontal);
					return;
				}
				_tabView.Controller.CreateNewDocumentGroup(_openedViews[MainView], System.Windows.Forms.Orientation.Horizontal);
				return;
			}
			if (doc.Parent != ChildGroup)
			{
				MoveToOtherGroup(doc);
			}
		}
		#endregion

		#region "OpenViewsToOpenTabs"
		private void OpenViewsToOpenTabs()
		{
			// Classic: the main tab opens first. If it was the only queued view, one other visible
			// view is added so a child group can exist; that requires a prominent main view, which
			// collapses the group below. Non-main tabs go to the second group when the main view
			// is prominent; otherwise the main tab is split off afterwards.
			if (Layout == LayoutMode.Classic)
			{
				if (!_ViewsToOpen.Contains(MainView))
					throw new InvalidOperationException("ViewsToOpen doesn't contain main view");
				Document createdDocMain = OpenTab(MainView);

				if (_ViewsToOpen.Count == 1)
				{
					foreach (IDocumentView view in Document.Views)
					{
						if (view != _ViewsToOpen[0] && view.Visible)
						{
							if (!_SplittedHost.IsMainViewProminent)
								throw new InvalidOperationException();
							_ViewsToOpen.Add(view);
							break;
						}
					}
				}

				foreach (IDocumentView view in _ViewsToOpen)
				{
					if (view != MainView)
					{
						Document createdDoc = OpenTab(view);
						if (IsMainViewProminent)
						{
							if (_tabView.DocumentGroups.Count == 1)
								_tabView.Controller.CreateNewDocumentGroup(createdDoc, System.Windows.Forms.Orientation.Horizontal);
							else if (createdDoc.Parent == _tabView.DocumentGroups[0])
								MoveToOtherGroup(createdDoc);
						}
					}
				}
				// A single tab leaves one group. A prominent main view starts with the child group
				// hidden; otherwise only the hide button state is refreshed.
				if (_ViewsToOpen.Count > 1)
				{
					if (!IsMainViewProminent)
						_tabView.Controller.CreateNewDocumentGroup(createdDocMain, System.Windows.Forms.Orientation.Horizontal);
					if (_SplittedHost.IsMainViewProminent)
						ShowAdditionalViews(false);
					else
						UpdateHideAdditionalViewsButton();
				}
			}
			else
			{
				// Single layout opens the queued views in order within one group.
				foreach (IDocumentView view in _ViewsToOpen)
					OpenTab(view);
			}
			UpdateBarVisibility();
		}
		#endregion

		#region "SetActiveView"
		private void SetSplitViewProportions()
		{
			if (_SplittedHost != null)
			{
				_tabView.BeginUpdate();
				try
				{
					// Converts the percentage into group heights. Example: container 600,
					// MainViewSpace 70 gives main 420 and fill 180; prominent puts 420 in group 0
					// and 180 in group 1, otherwise the reverse. Two groups must exist.
					int mainViewSize = (int)(_manager.ContainerControl.Height / 100f * _SplittedHost.MainViewSpace);
					int fillSize = _manager.ContainerControl.Height - mainViewSize;
					_tabView.DocumentGroups[1].GroupLength = IsMainViewProminent ? fillSize : mainViewSize;
					_tabView.DocumentGroups[0].GroupLength = IsMainViewProminent ? mainViewSize : fillSize;
				}
				finally
				{
					_tabView.EndUpdate();
				}
			}
		}

		private void ActivateView(IDocumentView view)
		{
			// Only activates the tab; _ActiveView, VisibleViews and listeners are updated by
			// SetActiveView, not here. Throws if the view has no tab.
			Document doc = _openedViews[view];
			_tabView.ActivateDocument(doc.Control);
		}

		/// <exception cref="InvalidOperationException">Cannot move document.</exception>
		private void MoveToOtherGroup(Document doc)
		{
			// Moves a tab into whichever of the two groups does not hold it, passing whether it
			// now sits in the first group; with any other group count it throws.
			if (_tabView.DocumentGroups.Count != 2)
			{
				throw new InvalidOperationException("Cannot move document");
			}
			_tabView.Manager.BeginUpdate();
			try
			{
				bool isFirst = _tabView.DocumentGroups.IndexOf(doc.Parent) == 0;
				_tabView.Controller.MoveToDocumentGroup(doc, isFirst);
			}
			finally
			{
				_tabView.Manager.EndUpdate();
			}
		}

		/// <summary>
		/// Creates new document for view.
		/// </summary>
		/// <param name="view">View to build new document.</param>
		private void CreateDocument(IDocumentView view)
		{
			// One update batch covers creating the tab and, in Classic, placing it in the child
			// group through AddToSplitLayout.
			_tabView.BeginUpdate();
			try
			{
				Document doc = OpenTab(view);
				if (Layout == LayoutMode.Classic)
					AddToSplitLayout(doc);
			}
			finally
			{
				_tabView.EndUpdate();
			}
		}

		private void SplitDocuments()
		{
			// Moves every tab except the main one into the other group, leaving the main tab
			// alone. The first visible additional view is swapped to the end so it moves last.
			// Example: [Main, A, B] with A first becomes [Main, B, A]; B creates the second group
			// and A follows it.
			Document[] documents = new Document[Documents.Count];
			Documents.CopyTo(documents, 0);
			IDocumentView firstAdditionalView = GetFirstVisibleView(false);
			for (int i = 0; i < documents.Length; i++)
			{
				if (documents[i].Tag == firstAdditionalView)
				{
					Document temp = documents[i];
					documents[i] = documents[documents.Length - 1];
					documents[documents.Length - 1] = temp;
					break;
				}
			}
			for (int i = 0; i < documents.Length; i++)
			{
				if (documents[i] != _openedViews[MainView])
				{
					if (_tabView.DocumentGroups.Count == 1)
						_tabView.Controller.CreateNewDocumentGroup(documents[i], System.Windows.Forms.Orientation.Horizontal);
					else
						MoveToOtherGroup(documents[i]);
				}
			}
		}

		private bool OpenAdditionalView(IDocumentView exceptView)
		{
			// Picks the first visible opened view other than exceptView. Failing that, it takes
			// any view with a shown toolbar button, the main view included. It opens the view
			// through the document and returns whether one was found. Fewer than two views throws.
			if (Document.Views.Count < 2)
				throw new InvalidOperationException("Cannot split single view");
			IDocumentView additionalView = null;
			foreach (IDocumentView view in _openedViews.Keys)
			{
				if (view.Visible && view != exceptView)
				{
					additionalView = view;
					break;
				}
			}
			if (additionalView == null)
			{
				foreach (IDocumentView view in GetHideableViews(true))
				{
					if (view != exceptView)
					{
						additionalView = view;
						break;
					}
				}
			}
			if (additionalView != null)
			{
				Document.OpenView(additionalView);
				return true;
			}
			return false;
		}

		private void ShowAdditionalViews(bool show)
		{
			// Showing makes the host non-prominent. It then opens an additional view if none is
			// visible, or else shows the child group and reopens its selected view; in that branch
			// VisibleViews must hold only the main view. Finally the heights are recalculated.
			_SplittedHost.IsMainViewProminent = !show;
			if (show)
			{
				if (GetFirstVisibleView(false) == null)
				{
					OpenAdditionalView(MainView);
				}
				else
				{
					StopRedraw();
					ChildGroup.Visible = true;
					if (_SplittedHost.VisibleViews.Count != 1)
						throw new InvalidOperationException();
					IDocumentView childView = (IDocumentView)ChildGroup.SelectedDocument.Tag;
					Document.OpenView(childView);
				}
				SetSplitViewProportions();
			}
			else
			{
				// Hiding needs two groups. It activates the main view first, then drops the
				// child's view from VisibleViews with a notification, except during
				// initialization, and hides the child group.
				if (_tabView.DocumentGroups.Count < 2)
					throw new InvalidOperationException();
				ActiveView = MainView;
				if (!NotInitialized)
				{
					IDocumentView childView = (IDocumentView)ChildGroup.SelectedDocument.Tag;
					if (_SplittedHost.VisibleViews.Contains(childView))
					{
						var oldViewsList = new List<IDocumentView>(_SplittedHost.VisibleViews);
						_SplittedHost.VisibleViews.Remove(childView);
						OnActiveViewChanged(oldViewsList, _ActiveView, _ActiveView);
					}
				}
				ChildGroup.Visible = false;
			}
			UpdateHideAdditionalViewsButton();
			UpdateSwapButton();
		}

		private void OpenAndActivateView(IDocumentView view)
		{
			// Visible views with a control are opened or brought forward via AddView. The window's
			// active view is set in every case; the final tab activation throws for a view without
			// a tab.
			if (view.Visible && view.Control != null)
				AddView(view);
			_Document.Window.ActiveView = view;
			ActivateView(view);
		}

		/// <summary>
		/// Changes ActiveView.
		/// </summary>
		/// <param name="oldView">Old active view.</param>
		/// <param name="value">The new active view.</param>
		protected void SetActiveView(IDocumentView oldView, IDocumentView value)
		{
			// A veto from the changing notification throws in Single layout before any state
			// changes. After that the tab is activated, VisibleViews is rebuilt, and the document,
			// window service and toolbar check marks are updated in that order.
			if (!NotInitialized && !_viewActivationGuard)
				OnActiveViewChanging(value);

			_ActiveView = value;
			ActivateView(value);

			List<IDocumentView> oldViewsList = null;
			if (_SplittedHost != null)
			{
				// The previously shown views: all of VisibleViews in Classic, else just the old
				// view; the list stays null without a split host.
				oldViewsList = new List<IDocumentView>(2);
				if (Layout == LayoutMode.Classic)
				{
					oldViewsList.AddRange(_SplittedHost.VisibleViews);
				}
				else if (oldView != null)
					oldViewsList.Add(oldView);
				_SplittedHost.VisibleViews.Clear();
				_SplittedHost.VisibleViews.Add(MainView);
				// In Classic with a visible child group that has a selection, its selected view
				// joins the main view in VisibleViews.
				if (Layout == LayoutMode.Classic && _tabView.DocumentGroups.Count == 2 && ChildGroup != null
					&& ChildGroup.Visible && ChildGroup.SelectedItemIndex != -1)
				{
					_SplittedHost.VisibleViews.Add((IDocumentView)ChildGroup.SelectedDocument.Tag);
				}
			}
			_Document.OnActiveViewChanged(value);

			OnActiveViewChanged(oldViewsList, oldView, _ActiveView);

			UpdateViewButtons();
		}
		#endregion

		#region "ChangeLayout"
		private void ChangeLayout(LayoutMode mode)
		{
			// Requires the window's active view to be the active tab. Going to Single merges the
			// groups by moving the main tab over and keeps the active tab selected. Going to
			// Classic splits the tabs and opens an additional view, or collapses the child group
			// when none can be found.
			if (_SplittedHost == null)
				throw new InvalidOperationException();
			// Captured while the layout is still Classic; the getter returns null once the layout
			// is no longer Classic.
			DevExpress.XtraBars.Docking2010.Views.Tabbed.DocumentGroup childGroup =
				mode == LayoutMode.Single && _tabView.DocumentGroups.Count == 2 ? ChildGroup : null;
			IDocumentView activeView = _Document.Window.ActiveView;
			Document mainDocument = _openedViews[MainView];
			Document activeDocument = (Document)_tabView.ActiveDocument;
			if (activeDocument.Tag != activeView)
				throw new InvalidOperationException();
			_tabView.BeginUpdate();
			try
			{
				if (mode == LayoutMode.Single)
				{
					if (_tabView.DocumentGroups.Count == 2)
					{
						if (!childGroup.Visible)
							ChildGroup.Visible = true;
						MoveToOtherGroup(mainDocument);
						_tabView.DocumentGroups[0].SetSelected(activeDocument);
					}
					_SplittedHost.IsLayoutActive = mode == LayoutMode.Classic;
				}
				else
				{
					_SplittedHost.IsLayoutActive = mode == LayoutMode.Classic;
					if (Documents.Count > 1)
					{
						if (IsMainViewProminent)
						{
							StopRedraw();
							SplitDocuments();
							if (activeDocument != mainDocument)
								_tabView.DocumentGroups[1].SetSelected(activeDocument);
						}
						else
						{
							_tabView.Controller.CreateNewDocumentGroup(mainDocument, System.Windows.Forms.Orientation.Horizontal);
						}
						IDocumentView additionalView = null;
						// The active tab becomes the additional view unless it is the main one;
						// then the first visible non-main view is tried, and failing that any
						// hideable view.
						if (activeDocument != mainDocument)
							additionalView = (IDocumentView)activeDocument.Tag;
						else
							additionalView = GetFirstVisibleView(false);
						if (additionalView != null)
							Document.OpenView(additionalView);
						else if (!OpenAdditionalView(activeView))
							ShowAdditionalViews(false);
					}
					else
					{
						// With only one tab, that tab must be the main one; an additional view is
						// then opened beside it.
						if (activeDocument != mainDocument)
							throw new InvalidOperationException();
						OpenAdditionalView(activeView);
					}
				}
				UpdateToolstripItemVisibility(MainView, true);
				ActivateView(activeView);
				_openedViews[activeView].Control.Focus();
			}
			finally
			{
				_tabView.EndUpdate();
				// If the rearrangement moved activation elsewhere, the originally active view is
				// opened and activated again.
				if (ActiveView != activeView)
					OpenAndActivateView(activeView);
			}
			UpdateViewButtons();
			UpdateSwapButton();
			// VisibleViews is rebuilt for the new layout and listeners are told, with the active
			// view unchanged.
			var oldViewsList = new List<IDocumentView>(_SplittedHost.VisibleViews);
			_SplittedHost.VisibleViews.Clear();
			_SplittedHost.VisibleViews.Add(MainView);
			if (mode == LayoutMode.Classic && _tabView.DocumentGroups.Count == 2)
				_SplittedHost.VisibleViews.Add((IDocumentView)ChildGroup.SelectedDocument.Tag);
			OnActiveViewChanged(oldViewsList, _ActiveView, _ActiveView);
			UpdateHideAdditionalViewsButton();
		}
		#endregion

		#region "StopRedraw"
		internal void StopRedraw()
		{
			// Does nothing while a suspension is already pending, so nested calls share one
			// resume.
			if (_Parking == 0)
			{
				DoStopRedraw();
			}
		}
		#endregion
		#region DoStopRedraw

		private void DoStopRedraw()
		{
			// Walks up to the topmost control that has no parent or sits directly in the main
			// window, switches its painting off, and counts pending resumes. One is for
			// EndParking, posted to the async-operations target, and the manager's patch count
			// adds to it. Example: a patch count of 2 gives 3, and the posted EndParking plus two
			// processed notifications bring it to 0.
			if (_IsParking)
				return;

			// Raised before the Handle reads, which can create handles and re-enter through
			// CreateHandle; the nested StopRedraw then sees a pending suspension.
			_Parking++;
			_IsParking = true;
			try
			{
				for (Control ctrl = this; ; ctrl = ctrl.Parent)
				{
					if (ctrl.Parent == null ||
						 ctrl.Parent.Handle == ServiceManager.MainWindow.Handle)
					{
						_StopRedrawHandle = ctrl.Handle;
						break;
					}
				}
				UnsafeNativeMethods.SendMessage(_StopRedrawHandle, WM_SETREDRAW, 0, 0);
				_manager.UiOpertationDelayed += new EventHandler(HandleNativeManagerUiOpertationDelayed);
				_manager.DelayedUiOpertationProcessed += new EventHandler(HandleDelayedUiOpertationProcessed);

				_Parking += _manager.PatchCount;
				((ISynchronizeInvoke)ServiceManager.AsyncOperations.Target).BeginInvoke(new MethodInvoker(EndParking), null);
			}
			finally
			{
				_IsParking = false;
			}
		}
		#endregion
		#region "DoRedraw"
		private void DoRedraw()
		{
			// Tells the window service the window is ready and refreshes command buttons. It
			// detaches the delay counters, switches painting back on, invalidates the whole tree
			// and repaints it at once. The zeroed handle marks painting as resumed.
			var windowSvc = ServiceManager.Windows as WindowService;
			if (Document != null)
			{
				windowSvc.OnWindowReady(Document.Window);
				UpdateUserCommands();
			}
			_manager.UiOpertationDelayed -= new EventHandler(HandleNativeManagerUiOpertationDelayed);
			_manager.DelayedUiOpertationProcessed -= new EventHandler(HandleDelayedUiOpertationProcessed);

			UnsafeNativeMethods.SendMessage(_StopRedrawHandle, WM_SETREDRAW, 1, 0);
			UnsafeNativeMethods.RedrawWindow(_StopRedrawHandle, IntPtr.Zero, IntPtr.Zero, RDW_INVALIDATE | RDW_ALLCHILDREN);
			UnsafeNativeMethods.RedrawWindow(_StopRedrawHandle, IntPtr.Zero, IntPtr.Zero, RDW_INTERNALPAINT | RDW_ALLCHILDREN | RDW_UPDATENOW);
			_StopRedrawHandle = IntPtr.Zero;
		}

		private void EndParking()
		{
			// Each pending reason ends here; the last one restores painting.
			_Parking--;
			if (_Parking == 0)
				DoRedraw();
		}

		private void HandleDelayedUiOpertationProcessed(object sender, EventArgs e)
		{
			EndParking();
		}

		private void HandleNativeManagerUiOpertationDelayed(object sender, EventArgs e)
		{
			// Each delayed manager operation keeps painting off until its processed notification
			// arrives.
			_Parking++;
		}

		#endregion
		#region "OpenTab"
		private Document OpenTab(IDocumentView view)
		{
			Control viewControl;
			// A view without a control gets an empty placeholder named FakeControl;
			// ActivateExistedViewTab later inserts the real control.
			if (view.Control != null)
				viewControl = (Control)view.Control;
			else
			{
				viewControl = new ContainerControl();
				viewControl.Name = "FakeControl";
			}
			Document doc;
			IPropertyProvider cp = viewControl as IPropertyProvider;
			// Controls that support an IsInitializing property are told about the add; the finally
			// resets it even when AddDocument throws.
			bool setInitProp = cp != null && cp.IsPropertySupported("IsInitializing");
			try
			{
				if (setInitProp)
					cp.SetProperty("IsInitializing", true);
				doc = (Document)_tabView.Controller.AddDocument(viewControl);
			}
			finally
			{
				if (setInitProp)
					cp.SetProperty("IsInitializing", false);
			}
			doc.Tag = view;
			// Dictionary.Add throws if the view already has a tab, which keeps one tab per view.
			_openedViews.Add(view, doc);
			return doc;
		}
		#endregion

		#region InitializeComponent
		/// <summary>
		/// Builds the focus-forwarding container, the styled controller and the tabbed view, with
		/// tab headers hidden and closing, docking and floating disabled, plus the manager linking
		/// them. Layout stays suspended until the container is added.
		/// </summary>
		private void InitializeComponent()
		{
			_ParentContainer = new FocusForwardingContainer();
			_barAndDockingController = new StyledBarAndDockingController();
			_barAndDockingController.PropertiesBar.AllowLinkLighting = false;
			_barAndDockingController.PropertiesBar.MenuAnimationType = AnimationType.System;
			_barAndDockingController.PropertiesBar.ScaleIcons = false;
			_barAndDockingController.PaintStyleName = CustomPaintStyles.NoBordersTabPaintStyle;
			_ParentContainer.SuspendLayout();
			SuspendLayout();

			_ParentContainer.Dock = DockStyle.Fill;
			_ParentContainer.FocusRequested += new EventHandler(HandleParentContainerFocusRequested);

			_tabView = new CustomTabbedView();
			_tabView.AllowResetLayout = DefaultBoolean.False;
			_tabView.DocumentProperties.AllowClose = false;
			_tabView.DocumentProperties.AllowDock = false;
			_tabView.DocumentProperties.AllowDockFill = false;
			_tabView.DocumentProperties.AllowFloat = false;
			_tabView.DocumentGroupProperties.ClosePageButtonShowMode = ClosePageButtonShowMode.InActiveTabPageHeader;
			_tabView.DocumentGroupProperties.HeaderButtonsShowMode = TabButtonShowMode.Never;
			_tabView.DocumentGroupProperties.ShowTabHeader = false;
			_tabView.UseDocumentSelector = DefaultBoolean.False;

			_tabView.DocumentActivating += new DevExpress.XtraBars.Docking2010.Views.DocumentEventHandler(HandleTabViewDocumentActivating);
			_tabView.DocumentActivated += new DevExpress.XtraBars.Docking2010.Views.DocumentEventHandler(HandleTabViewDocumentActivated);
			_tabView.SplitterChanged += new EventHandler(HandleTabViewSplitterChanged);

			_manager = new CustomNativeDocumentManager();
			_manager.BeginUpdate();
			_manager.View = _tabView;
			_manager.BarAndDockingController = _barAndDockingController;
			_manager.ContainerControl = _ParentContainer;
			_manager.EndUpdate();

			Controls.Add(_ParentContainer);

			_ParentContainer.ResumeLayout(false);
			_ParentContainer.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}
		#endregion

		#region "UpdateHideAdditionalViewsButton"
		private void UpdateHideAdditionalViewsButton()
		{
			// Enabled only in Classic when some non-main view has a shown toolbar button; its
			// image depends on whether both groups are visible. A disabled button always gets the
			// image used for the not-both-visible case.
			if (_SplittedHost == null || _SplittedHost.CanHideAdditionalViews == false)
			{
				return;
			}
			if (Layout != LayoutMode.Classic)
			{
				_viewCollectionButton.Enabled = false;
			}
			else
			{
				List<IDocumentView> viewsToHide = GetHideableViews(false);
				if (viewsToHide.Count > 0)
				{
					_viewCollectionButton.Enabled = true;
					if (_tabView.DocumentGroups.Count == 2 && _tabView.DocumentGroups[0].Visible && _tabView.DocumentGroups[1].Visible)
					{
						_viewCollectionButton.ImageIndex = ServiceManager.Images.GetImageIndex(78);
					}
					else
					{
						_viewCollectionButton.ImageIndex = ServiceManager.Images.GetImageIndex(79);
					}
				}
				else
				{
					_viewCollectionButton.Enabled = false;
				}
			}
			if (!_viewCollectionButton.Enabled)
				_viewCollectionButton.ImageIndex = ServiceManager.Images.GetImageIndex(79);
		}
		#endregion

		private void ActivateViewUnderMouse()
		{
			// Used when the context menu opens; it opens and activates the view whose shown
			// toolbar button is under the cursor, so the menu acts on that view.
			Point pt = Control.MousePosition;
			for (int i = 0; i < _toolbar.ItemLinks.Count; i++)
			{
				BarItemLink link = _toolbar.ItemLinks[i];
				if (link.Item.Visibility == BarItemVisibility.Always)
				{
					var view = link.Item.Tag as IDocumentView;
					if (view != null)
					{
						if (link.ScreenBounds.Contains(pt))
						{
							OpenAndActivateView(view);
							return;
						}
					}
				}
			}
		}
		#region "HandleChangeLayoutButtonClick"
		private void HandleChangeLayoutButtonClick(object sender, ItemClickEventArgs e)
		{
			// Both layout buttons share group 10, so checking one unchecks the other; only the
			// newly checked one acts. _btnClassicLayout selects LayoutMode.Single and
			// _btnSplitLayout selects LayoutMode.Classic.
			if (((BarCheckItem)sender).Checked)
			{
				if (sender == _btnClassicLayout)
				{
					Layout = LayoutMode.Single;
					return;
				}
				Layout = LayoutMode.Classic;
			}
		}
		#endregion

		#region "HandleHideAdditionalViewsClick"
		private void HandleHideAdditionalViewsClick(object sender, ItemClickEventArgs e)
		{
			// Collapses the child group when both groups show, otherwise shows additional views;
			// after hiding, focus returns to the active view's tab.
			bool isShowed = _tabView.DocumentGroups.Count == 2 && _tabView.DocumentGroups[0].Visible && _tabView.DocumentGroups[1].Visible;
			ShowAdditionalViews(!isShowed);
			UpdateViewButtons();
			if (isShowed)
				_openedViews[ActiveView].Control.Focus();
		}
		#endregion
		#region "HandleToolstripButtonClick"

		private void HandleToolstripButtonClick(object sender, ItemClickEventArgs e)
		{
			var view = (IDocumentView)e.Item.Tag;
			// Clicking the active view's button in Classic collapses the child group; other clicks
			// open and activate the view.
			if (_Document.Window.ActiveView == view && Layout == LayoutMode.Classic)
			{
				if (_tabView.DocumentGroups.Count > 1)
				{
					ShowAdditionalViews(false);
				}
			}
			else
			{
				try
				{
					OpenAndActivateView(view);
				}
				catch
				{
					// Resets check marks to the actual active view before rethrowing, so the
					// clicked button is not left checked.
					UpdateViewButtons(true);
					throw;
				}
			}
		}
		#endregion

		#region "HandleSwapViewsClick"

		private void HandleSwapViewsClick(object sender, ItemClickEventArgs e)
		{
			SwapViews();
		}
		#endregion

		#region "HandleParentContainerFocusRequested"
		private void HandleParentContainerFocusRequested(object sender, EventArgs e)
		{
			// Raised on forward tab navigation into the container; passes focus to the active
			// view's control unless that control already holds it.
			if (ActiveView != null && !((Control)ActiveView.Control).ContainsFocus)
				((Control)ActiveView.Control).Focus();
		}
		#endregion

		#region "OnActiveViewChanging"
		/// <summary>
		/// Beginning of the layout Change
		/// </summary>
		/// <param name="nextView"></param>
		protected virtual void OnActiveViewChanging(IDocumentView nextView)
		{
			// Asks the document before switching to another view, or, during initialization, to
			// the initial view. A veto aborts with an exception only in Single layout; in Classic
			// the switch continues.
			if (nextView != null)
			{
				if ((NotInitialized && _InitialView != null) || _ActiveView != nextView)
				{
					bool isAborted = false;
					_Document.OnActiveViewChanging(nextView, ref isAborted);
					if (isAborted && Layout == LayoutMode.Single)
						throw new OperationAbortedException();
				}
			}
		}
		#endregion

		#region "HandleSplittedHostViewsCreated"
		private void HandleSplittedHostViewsCreated(object sender, EventArgs e)
		{
			// Deferred InitLayout for split hosts whose views did not exist when OpenDocument ran.
			InitLayout();
		}
		#endregion

		#region "HandleSplittedHostViewChanged"
		private void HandleSplittedHostViewChanged(object sender, EventArgs<IDocumentView> e)
		{
			// Keeps that view's toolbar button in step with its Visible flag.
			UpdateViewButtonVisibility(e.Value);
		}
		#endregion

		#region "HandleDocumentsChangedRename"
		private void HandleWindowActivated(IWindow wnd)
		{
			// Acts on the first activation seen while a document is set: it unsubscribes itself,
			// then refreshes command buttons if that window belongs to this document.
			if (_Document == null)
				return;
			ServiceManager.Windows.WindowActivated -= new WindowEventHandler(HandleWindowActivated);
			if (_Document.Window == wnd)
				HandleDocumentChanged(_Document);
		}

		private void HandleDocumentSaved(IDocument document, string viewName)
		{
			// A save is treated like a change, so command button states refresh.
			HandleDocumentChanged(document);
		}

		private void HandleDocumentChanged(IDocument document)
		{
			if (document == _Document)
				UpdateUserCommands();
		}
		#endregion

		#region "HandleTabViewDocumentActivating"
		private void HandleTabViewDocumentActivating(object sender, DevExpress.XtraBars.Docking2010.Views.DocumentEventArgs e)
		{
			OnActiveViewChanging((IDocumentView)e.Document.Tag);
		}
		#endregion

		private void HandleTabViewDocumentActivated(object sender, DevExpress.XtraBars.Docking2010.Views.DocumentEventArgs e)
		{
			// Pushes a tab activation into the window's active view. It is skipped during
			// initialization and for placeholder tabs, whose views have no control.
			if (NotInitialized)
				return;
			var view = (IDocumentView)e.Document.Tag;
			if (view != null && view.Control != null)
			{
				_viewActivationGuard = true;
				try
				{
					_Document.Window.ActiveView = view;
				}
				finally
				{
					_viewActivationGuard = false;
				}
			}
		}
		#region "HandleTabViewSplitterChanged"
		private void HandleTabViewSplitterChanged(object sender, EventArgs e)
		{
			if (Layout == LayoutMode.Classic)
			{
				// Stores the main group's height as a percentage, the inverse of
				// SetSplitViewProportions. Example: 420 of 600 gives 70; the cast truncates.
				_SplittedHost.MainViewSpace = (int)((float)(_openedViews[MainView].Parent.GroupLength) / (_manager.ContainerControl.Height) * 100);
			}
		}
		#endregion

		#region "FormActivated"
		private void HandleMdiActivate(object sender, EventArgs e)
		{
			// Returns focus to the active view when the floating form is activated.
			if (ActiveView != null && !((Control)ActiveView.Control).ContainsFocus)
				((Control)ActiveView.Control).Focus();
		}
		#endregion

		#region "HandleActiveDocumentChange"

		private void HandleActiveDocumentChanged(object sender, EventArgs e)
		{
			if (ServiceManager.Documents.ActiveDocument == Document)
				UpdateUserCommands();
		}
		#endregion

		#region "InitBarManager"
		private void InitializeBarManager()
		{
			// Hosted in the tab container with customization off and the shared image list;
			// Dispose also disposes the controller assigned here.
			_barManager = new BarManager();
			_barManager.Form = _manager.ContainerControl;
			_barManager.AllowCustomization = false;
			_barManager.AllowShowToolbarsPopup = false;
			_barManager.AllowQuickCustomization = false;
			_barManager.Images = ServiceManager.Images.ImageList;
			_barManager.Controller = _barAndDockingController;
		}
		#endregion

		#region "InitLayout"
		private void InitLayout()
		{
			// The toolbar is built first because the context menu reuses its layout, swap and hide
			// buttons.
			InitToolbar();
			InitContextMenu();

			if (_SplittedHost != null)
				CreateUserCommandsPanel();
		}
		#endregion

		#region "InitToolbar"
		private void InitToolbar()
		{
			// Nothing is built for documents with at most one view.
			if (_Document.Views.Count <= 1)
				return;
			bool isTop = _SplittedHost != null && _SplittedHost.ViewButtonsPosition == Alignment.Top;
			_toolbar = new Bar();
			_barManager.Bars.Add(_toolbar);
			_toolbar.BarName = "toolBar";
			_toolbar.CanDockStyle = isTop ? BarCanDockStyle.Top : BarCanDockStyle.Bottom;
			_toolbar.DockCol = 0;
			_toolbar.DockRow = 0;
			_toolbar.DockStyle = isTop ? BarDockStyle.Top : BarDockStyle.Bottom;
			_toolbar.OptionsBar.AllowQuickCustomization = false;
			_toolbar.OptionsBar.DisableClose = true;
			_toolbar.OptionsBar.DisableCustomization = true;
			_toolbar.OptionsBar.DrawDragBorder = false;
			_toolbar.OptionsBar.UseWholeRow = true;
			CreateViewButtons();
			if (_SplittedHost != null)
			{
				// The initial check state of each layout button comes from the current Layout.
				_btnSplitLayout = new BarCheckItem(_barManager, Layout != LayoutMode.Single);
				_btnSplitLayout.Alignment = BarItemLinkAlignment.Right;
				_btnSplitLayout.GroupIndex = 10;
				_btnSplitLayout.Caption = ShellSR.ChangeDocumentViewLayoutToSplitText;
				_btnSplitLayout.Hint = ShellSR.ChangeDocumentViewLayoutToSplitToolTip;
				_btnSplitLayout.ImageIndex = ServiceManager.Images.GetImageIndex(82);
				_btnSplitLayout.CheckedChanged += new ItemClickEventHandler(HandleChangeLayoutButtonClick);
				_toolbar.AddItem(_btnSplitLayout).BeginGroup = true;

				_btnClassicLayout = new BarCheckItem(_barManager, Layout == LayoutMode.Single);
				_btnClassicLayout.Alignment = BarItemLinkAlignment.Right;
				_btnClassicLayout.GroupIndex = 10;
				_btnClassicLayout.Caption = ShellSR.ChangeDocumentViewLayoutToClassicText;
				_btnClassicLayout.Hint = ShellSR.ChangeDocumentViewLayoutToClassicToolTip;
				_btnClassicLayout.ImageIndex = ServiceManager.Images.GetImageIndex(81);
				_btnClassicLayout.CheckedChanged += new ItemClickEventHandler(HandleChangeLayoutButtonClick);
				_toolbar.AddItem(_btnClassicLayout);

				if (_SplittedHost.CanHideAdditionalViews)
				{
					_viewCollectionButton = new BarButtonItem(_barManager, ShellSR.HideAdditionalViewsText, ServiceManager.Images.GetImageIndex(79));
					_viewCollectionButton.Alignment = BarItemLinkAlignment.Right;
					// Enabled only if a visible non-main view is queued, i.e. a child group will
					// have content.
					bool hasAdditionalViews = false;
					foreach (IDocumentView view in _ViewsToOpen ?? new List<IDocumentView>())
					{
						if (view != MainView && view.Visible)
						{
							hasAdditionalViews = true;
							break;
						}
					}
					_viewCollectionButton.Enabled = hasAdditionalViews;
					_viewCollectionButton.Hint = ShellSR.HideAdditionalViewsToolTip;
					_viewCollectionButton.ItemClick += new ItemClickEventHandler(HandleHideAdditionalViewsClick);
					_toolbar.AddItem(_viewCollectionButton);
				}
			}
		}

		private void CreateViewButtons()
		{
			IDocumentView mainView = MainView;
			// An isolated main view gets the first button, which the MainView setter relabels, and
			// the link after it starts a new group. The swap button follows if supported, then the
			// other views in document order. The main view's button is hidden when the host says
			// so.
			bool isMainViewIsolated = mainView != null && (_SplittedHost == null || _SplittedHost.IsMainViewButtonIsolated);
			bool isMainViewVisible = _SplittedHost == null || _SplittedHost.IsMainViewButtonVisible;
			if (isMainViewIsolated)
				AddViewButton(mainView);
			if (_SplittedHost != null && _SplittedHost.CanSwapViews)
				CreateSwapViewsButton();
			AddViewButtons(mainView, isMainViewIsolated, isMainViewVisible);
			if (isMainViewIsolated)
				_toolbar.ItemLinks[1].BeginGroup = true;
		}

		private void AddViewButtons(IDocumentView mainView, bool isMainViewIsolated, bool isMainViewVisible)
		{
			for (int i = 0; i < _Document.Views.Count; i++)
			{
				IDocumentView view = _Document.Views[i];
				if (!(view == mainView && isMainViewIsolated))
				{
					BarItemLink link = AddViewButton(view);
					if (view == mainView && !isMainViewVisible)
					{
						link.Visible = false;
						link.Item.Visibility = BarItemVisibility.Never;
					}
				}
			}
		}

		private void CreateSwapViewsButton()
		{
			// Starts disabled; UpdateSwapButton enables it only in Classic with both groups
			// visible.
			_btnSwapViews = new BarButtonItem(_barManager, ShellSR.ChangeMainDocumentViewText, ServiceManager.Images.GetImageIndex(80));
			_btnSwapViews.Alignment = BarItemLinkAlignment.Left;
			_btnSwapViews.Enabled = false;
			_btnSwapViews.Hint = ShellSR.ChangeMainDocumentViewToolTip;
			_btnSwapViews.ItemClick += new ItemClickEventHandler(HandleSwapViewsClick);
			_btnSwapViews.Visibility = _SplittedHost.IsLayoutActive ? BarItemVisibility.Always : BarItemVisibility.Never;
			_toolbar.AddItem(_btnSwapViews);
		}

		private BarItemLink AddViewButton(IDocumentView view)
		{
			// Check buttons in group 1 with AllowAllUp off act as radio buttons. Top-aligned
			// buttons get a bold font, which UpdateViewButtons turns on only for shown views.
			var button = new BarCheckItem(_barManager);
			button.Caption = view.Caption;
			button.GroupIndex = 1;
			button.AllowAllUp = false;
			button.ImageIndex = ServiceManager.Images.GetImageIndex(view.ImageId);
			button.PaintStyle = BarItemPaintStyle.CaptionGlyph;
			button.Tag = view;
			button.Alignment = BarItemLinkAlignment.Left;
			button.Visibility = view.Visible ? BarItemVisibility.Always : BarItemVisibility.Never;
			button.ItemClick += new ItemClickEventHandler(HandleToolstripButtonClick);
			if (_SplittedHost != null && _SplittedHost.ViewButtonsPosition == Alignment.Top)
			{
				WinUtils.FixFPU();
				button.Appearance.Font = new Font(button.Font, FontStyle.Bold);
			}
			return _toolbar.AddItem(button);
		}
		#endregion

		#region "InitContextMenu"
		private void InitContextMenu()
		{
			if (_Document.Views.Count <= 1)
				return;
			// The first items are one check item per view in document order; OnContextMenuPopup
			// indexes them by position. The item right after them is the hide command when
			// visibility changes are allowed. The menu opens from the bar manager's bottom dock
			// area.
			_Menu = new PopupMenu(_barManager);
			_Menu.BeforePopup += new CancelEventHandler(OnContextMenuPopup);
			BarButtonItem item;
			foreach (IDocumentView view in _Document.Views)
			{
				item = new BarButtonItem(_barManager, view.Caption, ServiceManager.Images.GetImageIndex(view.ImageId));
				item.ButtonStyle = BarButtonStyle.Check;
				item.ItemClick += new ItemClickEventHandler(OnMenuItemClick);
				item.Tag = view;
				_Menu.AddItem(item);
			}
			if (_SplittedHost == null || _SplittedHost.CanChangeViewVisibility)
			{
				item = new BarButtonItem(_barManager, ShellSR.HideCmdText);
				item.ItemClick += new ItemClickEventHandler(OnHideCurrentViewClick);
				_Menu.AddItem(item);
				item.Links[0].BeginGroup = true;
				item = new BarButtonItem(_barManager, ShellSR.ShowAllViews);
				item.ItemClick += new ItemClickEventHandler(OnShowAllViewsClick);
				_Menu.AddItem(item);
			}
			if (_SplittedHost != null)
			{
				_Menu.AddItem(_btnSplitLayout).BeginGroup = true;
				_Menu.AddItem(_btnClassicLayout);
				if (_SplittedHost.CanSwapViews)
					_Menu.AddItem(_btnSwapViews);
				if (_SplittedHost.CanHideAdditionalViews)
					_Menu.AddItem(_viewCollectionButton);
			}
			_barManager.SetPopupContextMenu(_barManager.DockControls[BarDockStyle.Bottom], _Menu);
		}
		#endregion

		#region "HandlePreviewCommandClick"
		private void HandlePreviewCommandClick(object sender, EventArgs e)
		{
			var btn = sender as SimpleButton;
			var cmd = (ICommand)btn.Tag;
			// For drop-down buttons, a Succeeded or Failed status also opens the sub-command menu.
			CommandStatus operationStatus = ServiceManager.Commands.InvokeCommand(cmd, null);
			if (operationStatus == CommandStatus.Succeeded || operationStatus == CommandStatus.Failed)
			{
				var dropDownButton = btn as DropDownButton;
				if (dropDownButton != null)
				{
					dropDownButton.ShowDropDown();
				}
			}
		}
		#endregion
		#region "HandlePopupMenuBeforePopup"
		private void HandlePopupMenuBeforePopup(object sender, CancelEventArgs e)
		{
			// Refreshes each item from its command just before the sub-command menu opens.
			foreach (BarItemLink itemLink in (sender as PopupMenu).ItemLinks)
			{
				var cmd = itemLink.Item.Tag as ICommand;
				ServiceManager.Commands.UpdateCommand(cmd, null);
				itemLink.Item.Enabled = cmd.Enabled;
				itemLink.Visible = cmd.Visible;
			}
		}

		private void HandleCommandMenuItemClick(object sender, ItemClickEventArgs e)
		{
			var cmd = (ICommand)e.Item.Tag;
			ServiceManager.Commands.InvokeCommand(cmd, null);
		}
		#endregion
		#region "CreateUserCommandsPanel"
		private void CreateUserCommandsPanel()
		{
			// A panel is created only when the host returns commands. Buttons run left to right,
			// each BUTTONS_OFFSET past the previous right edge. The panel height comes from the
			// first button: a height of 23 gives 8*2+23 = 39.
			var commands = GetCommands(null);
			if (commands == null || commands.Count == 0)
				return;

			_UserCommandsPanel = new PanelControl();
			_UserCommandsPanel.Size = new Size(100, 100);
			_UserCommandsPanel.Dock = DockStyle.Bottom;

			Controls.Add(_UserCommandsPanel);

			int controlHeight = 0;
			BaseControl lastControl = null;
			foreach (CommandInfo commandInfo in commands)
			{
				lastControl = CreatePreviewButton(commandInfo, lastControl);
				if (controlHeight == 0)
				{
					controlHeight = lastControl.Height;
					_UserCommandsPanel.Height = BUTTONS_OFFSET * 2 + controlHeight;
				}

				_UserCommandsPanel.Controls.Add(lastControl);
			}
		}

		private BaseControl CreatePreviewButton(CommandInfo commandInfo, BaseControl previousControl)
		{
			ICommand command = commandInfo.Command;
			SimpleButton button;
			// Split-button commands become drop-down buttons listing their sub-commands; other
			// commands become plain buttons.
			if (commandInfo.ControlType == CommandBarControlType.SplitButton)
			{
				var dropDownButton = new DropDownButton();
				ICollection<CommandInfo> subCommands = GetCommands(command);
				if (subCommands != null && subCommands.Count > 0)
				{
					var popupMenu = new PopupMenu(_barManager);
					popupMenu.BeforePopup += new CancelEventHandler(HandlePopupMenuBeforePopup);
					foreach (CommandInfo subCommand in subCommands)
						AddCommandMenuItem(popupMenu, subCommand);
					dropDownButton.DropDownControl = popupMenu;
				}
				button = dropDownButton;
			}
			else
			{
				button = new SimpleButton();
			}
			// Updated first so text, tooltip and enabled state are current before the button is
			// sized.
			ServiceManager.Commands.UpdateCommand(command, null);
			button.Text = command.Text;
			button.ToolTip = command.ToolTip;
			int left = previousControl != null ? previousControl.Right : 0;
			button.Location = new Point(BUTTONS_OFFSET + left, BUTTONS_OFFSET);
			button.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			button.Click += new EventHandler(HandlePreviewCommandClick);
			button.ImageList = ServiceManager.Images.ImageList;
			button.ImageIndex = ServiceManager.Images.GetImageIndex(command.ImageId);
			button.ImageLocation = ImageLocation.TopCenter;
			button.TabIndex = previousControl != null ? previousControl.TabIndex + 1 : 0;
			button.TabStop = true;
			button.Tag = command;
			button.Size = button.CalcBestSize();
			// If a Global shortcut is bound to the command, it is appended to the tooltip in
			// parentheses.
			IShortcutManager shortcutManager = ServiceManager.TryGetService<IShortcutManager>();
			if (shortcutManager != null)
			{
				IShortcutTableEntry entry = FindShortcut(shortcutManager, "Global", command);
				if (entry != null)
				{
					button.ToolTip = string.Format(CultureInfo.CurrentCulture, "{0} ({1})", command.ToolTip,
						new BarShortcut((Keys)entry.FirstKey, (Keys)entry.SecondKey));
				}
			}
			button.Enabled = command.Enabled && command.Visible;
			return button;
		}

		private ICollection<CommandInfo> GetCommands(ICommand parentCommand)
		{
			// Null when there are none; otherwise a copy sorted by Position. List.Sort is
			// unstable, so equal positions may come out in any order.
			ICollection<CommandInfo> commands = _SplittedHost.GetCommands(parentCommand);
			if (commands == null || commands.Count == 0)
				return null;
			var sortedCommands = new List<CommandInfo>(commands);
			sortedCommands.Sort((x, y) => x.Position.CompareTo(y.Position));
			return sortedCommands;
		}

		private IShortcutTableEntry FindShortcut(IShortcutManager shortcutManager, string contextName, ICommand command)
		{
			// Returns null when the context or its table is missing in the active scheme.
			IShortcutContext context = shortcutManager.Contexts[contextName];
			if (context == null)
				return null;
			IShortcutTable table = shortcutManager.ActiveScheme.ShortcutTables[context.Name];
			if (table == null)
				return null;
			return table.FindEntry(command);
		}

		private void AddCommandMenuItem(PopupMenu menu, CommandInfo commandInfo)
		{
			ICommand command = commandInfo.Command;
			var item = new BarButtonItem();
			item.Caption = command.Text;
			item.Hint = command.ToolTip;
			item.ImageIndex = ServiceManager.Images.GetImageIndex(command.ImageId);
			item.ItemClick += new ItemClickEventHandler(HandleCommandMenuItemClick);
			item.Tag = command;
			menu.AddItem(item);
		}

		private void UpdateUserCommands()
		{
			if (_UserCommandsPanel != null)
			{
				foreach (SimpleButton button in _UserCommandsPanel.Controls)
				{
					ICommand command = button.Tag as ICommand;
					ServiceManager.Commands.UpdateCommand(command, null);
					button.Enabled = command.Enabled && command.Visible;
					// With dynamic text, the button is resized to fit the new text but keeps its
					// height, so the row stays aligned.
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
		#endregion
		#region "UnsubscribeUserCommands"
		private void UnsubscribeUserCommands()
		{
			if (_UserCommandsPanel != null)
			{
				// Detaches click handlers from the panel buttons during disposal.
				foreach (BaseButton button in _UserCommandsPanel.Controls)
					button.Click -= new EventHandler(HandlePreviewCommandClick);
			}
		}
		#endregion

		#region "ViewButtons"
		private void UpdateViewButtonVisibility(IDocumentView view)
		{
			if (_toolbar == null)
				return;
			foreach (BarItemLink link in _toolbar.ItemLinks)
			{
				var button = link.Item as BarCheckItem;
				if (button != null && button.Tag == view)
				{
					if (view.Visible)
					{
						link.Visible = true;
						button.Visibility = BarItemVisibility.Always;
					}
					else
					{
						link.Visible = false;
						button.Visibility = BarItemVisibility.Never;
					}
				}
			}
		}

		private void UpdateToolstripItemVisibility(IDocumentView view, bool visible)
		{
			if (_toolbar == null)
				return;
			// In an active split layout with a non-isolated main button, the host's setting
			// overrides the argument for the main view.
			if (_SplittedHost != null && _SplittedHost.IsLayoutActive && !_SplittedHost.IsMainViewButtonIsolated && view == MainView)
				visible = _SplittedHost.IsMainViewButtonVisible;
			bool changed = false;
			foreach (BarItemLink link in _toolbar.ItemLinks)
			{
				if (link.Item.Tag == view)
				{
					BarItemVisibility visibility = visible ? BarItemVisibility.Always : BarItemVisibility.Never;
					// Only the first matching button is checked; check marks, groups and bar
					// visibility are recomputed only when it actually changes.
					if (link.Item.Visibility == visibility && link.Visible == visible)
						break;
					link.Item.Visibility = visibility;
					link.Visible = visible;
					UpdateViewButtons();
					changed = true;
					break;
				}
			}
			if (changed)
				UpdateBarVisibility();
		}

		private void UpdateBarVisibility()
		{
			if (_toolbar == null)
				return;
			int visibleCount = 0;
			foreach (BarItemLink link in _toolbar.ItemLinks)
			{
				var view = link.Item.Tag as IDocumentView;
				if (view != null && view.Visible)
					visibleCount++;
			}
			// When the host forbids visibility changes, the bar shows only with at least two
			// visible views; otherwise it always shows.
			if (_SplittedHost != null && !_SplittedHost.CanChangeViewVisibility)
			{
				_toolbar.Visible = visibleCount > 1;
				return;
			}
			_toolbar.Visible = true;
		}

		private void UpdateSwapButton()
		{
			if (_btnSwapViews != null)
			{
				_btnSwapViews.Visibility = Layout == LayoutMode.Classic ? BarItemVisibility.Always : BarItemVisibility.Never;
				_btnSwapViews.Enabled = Layout == LayoutMode.Classic && _tabView.DocumentGroups.Count == 2
					&& _tabView.DocumentGroups[0].Visible && _tabView.DocumentGroups[1].Visible;
			}
		}

		private void UpdateViewButtons()
		{
			UpdateViewButtons(false);
		}

		private void UpdateViewButtons(bool checkOnly)
		{
			if (_toolbar == null)
				return;
			bool groupStarted = false;
			foreach (BarItemLink link in _toolbar.ItemLinks)
			{
				var button = link.Item as BarCheckItem;
				if (button != null)
				{
					var view = button.Tag as IDocumentView;
					if (view != null)
					{
						// Checks the ActiveView button. With a split host and full update, the
						// first shown non-main button starts a group.
						button.Checked = button.Tag == ActiveView;
						if (!checkOnly && _SplittedHost != null)
						{
							if (!groupStarted && button.Visibility == BarItemVisibility.Always && view != MainView)
							{
								link.BeginGroup = true;
								groupStarted = true;
							}
							else
							{
								link.BeginGroup = false;
							}
							// Bold applies only to top-aligned buttons of documents with more than
							// two views, for views selected in either group, while the split
							// layout is active.
							bool isShown = _SplittedHost.ViewButtonsPosition == Alignment.Top && Document.Views.Count > 2
								&& (_tabView.DocumentGroups[0].SelectedDocument.Tag == button.Tag
									|| _tabView.DocumentGroups.Count > 1 && _tabView.DocumentGroups[1].SelectedDocument.Tag == button.Tag);
							button.Appearance.Options.UseFont = _SplittedHost.IsLayoutActive && isShown;
						}
					}
				}
			}
			UpdateSwapButton();
		}
		#endregion

		#region Create Context Menu

		private void OnContextMenuPopup(object sender, CancelEventArgs e)
		{
			// The view under the cursor is activated first, so the check marks and the hide
			// command reflect it.
			ActivateViewUnderMouse();
			for (int i = 0; i < _Document.Views.Count; i++)
			{
				IDocumentView view = (IDocumentView)_Menu.ItemLinks[i].Item.Tag;
				((BarButtonItem)_Menu.ItemLinks[i].Item).Down = view == ActiveView;
			}
			// Hide is enabled only with more than one visible opened view and, in Classic, when
			// the active view is not the main one.
			if (_SplittedHost == null || _SplittedHost.CanChangeViewVisibility)
				_Menu.ItemLinks[_Document.Views.Count].Item.Enabled = GetVisibleViews(true).Count > 1 && (Layout == LayoutMode.Single || ActiveView != MainView);
		}

		private void OnMenuItemClick(object sender, ItemClickEventArgs e)
		{
			OpenAndActivateView((IDocumentView)e.Item.Tag);
		}

		private void OnHideCurrentViewClick(object sender, ItemClickEventArgs e)
		{
			RemoveView(ActiveView);
		}

		private void OnShowAllViewsClick(object sender, ItemClickEventArgs e)
		{
			foreach (IDocumentView view in _Document.Views)
			{
				// Shows every hidden view's button and view; tabs are not opened here.
				if (!view.Visible)
				{
					UpdateToolstripItemVisibility(view, true);
					view.Visible = true;
				}
			}
			UpdateHideAdditionalViewsButton();
		}
		#endregion

		/// <summary>
		/// Forward tab navigation into the container raises FocusRequested instead of selecting a
		/// child. Other selections behave normally, and InitializeComponent subscribes the event
		/// right after creating the container.
		/// </summary>
		private class FocusForwardingContainer : XtraUserControl
		{
			public event EventHandler FocusRequested;

			protected override void Select(bool directed, bool forward)
			{
				if (directed && forward)
				{
					FocusRequested(this, EventArgs.Empty);
					return;
				}
				base.Select(directed, forward);
			}
		}
	}
}
