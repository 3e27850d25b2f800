/*
 * Hosts a document's views in a vertical split container, either one at a time (classic layout) or
 * with a main view in one panel and another view in the other (split layout). Init reads the
 * document as a view provider and, when it supports them, as a split-layout model and a status-bar
 * model. It then builds a toolbar of view buttons, a popup menu for showing and hiding views, and
 * a bottom panel of command buttons, and activates the initial view. Every view switch goes
 * through ChangeActiveDocumentView, which creates the view control on demand, lets the document
 * veto the switch, moves the control into its panel and refreshes panel visibility and buttons.
 * Finish removes the handlers that the constructor and Init attached, and Dispose calls it first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Shell.Studio.Services.CommandBars;
using Devart.Shell.UI.XtraBars;
using DevExpress.Data;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraVerticalGrid;

namespace Devart.Shell
{
	/// <summary>
	/// Implements IWaitable through BeginWait and EndWait, which show and close a wait overlay over
	/// the whole control on the UI thread.
	/// </summary>
	internal class DocumentHostControl : XtraUserControl, IDocumentHostControl, IWaitable
	{
		/// <summary>
		/// Null when the document does not implement the split-layout model. In that case Layout
		/// reports Classic, MainView falls back to the provider's first view, and no layout buttons
		/// or command panel are built.
		/// </summary>
		private ISplittedLayoutViewModel _splittedViewModel;
		/// <summary>
		/// Optional model that may add its own items to the view toolbar after the view buttons.
		/// </summary>
		private ISupportStatusBar _supportStatusBarViewModel;
		/// <summary>
		/// Created only when the split model returns top-level commands; UpdateButtons does nothing
		/// while it is null.
		/// </summary>
		private PanelControl _cmdPanel;
		/// <summary>
		/// Non-null while the wait overlay is shown; IsWaiting reports exactly that.
		/// </summary>
		private WaitOverlayControlHandle _waitHandle;
		private SplitContainerControl _splitContainer;
		private DBarManager _barManager;
		private System.ComponentModel.IContainer components;
		private Pen _bottomLinePen;
		private BarDockControl barDockControlBottom;
		private BarDockControl barDockControlTop;
		private BarDockControl barDockControlLeft;
		private BarDockControl barDockControlRight;
		/// <summary>
		/// True only while Init runs, so the first ChangeMainViewVisibility applies the model's
		/// stored splitter share whatever the panel visibility was.
		/// </summary>
		private bool _suppressUpdateLayoutSettings;
		/// <summary>
		/// Set while SetSplitterPosition writes the splitter, so OnSplitterPositionChanged does not
		/// write a truncated percent back into the model.
		/// </summary>
		private bool _splitterPositionChanging;
		private DocumentWindowHostHelper _windowHelper;
		/// <summary>
		/// Backing delegate for the ActiveViewChanged event, raised from OnActiveViewChanged.
		/// </summary>
		private DocumentWindowEventHandler ActiveDocumentViewChanged;
		private IDocument _document;
		private readonly IDocumentWindow _documentWindow;
		private IDocumentView _activeView;
		private IDocumentView _alternateView;
		/// <summary>
		/// Re-entrancy guard. It is set while controls are being moved between panels, so
		/// Panel_Enter and nested ChangeActiveDocumentView calls triggered by focus changes return
		/// at once.
		/// </summary>
		private bool _suppressChangingActiveView;
		/// <summary>
		/// Views whose controls were created and shown, minus the ones hidden since. A count of 1
		/// means only the main panel is shown in split layout.
		/// </summary>
		private HashSet<IDocumentView> _recentlyUsedViews;
		/// <summary>
		/// Exists only when the provider has more than one view.
		/// </summary>
		private PopupMenu _barPopupMenu;
		/// <summary>
		/// This button and the next one form a radio group (GroupIndex 10) and are created only
		/// when the document has a split model.
		/// </summary>
		private DBarCheckItem _btChangeLayoutToClassic;
		private DBarCheckItem _btChangeLayoutToSplitted;
		private BarItem _btChangeMainView;
		private BarItem _btAddView;
		/// <summary>
		/// Null when the provider has one view or none; UpdateViewsButtons returns early then.
		/// </summary>
		private DBar _bar;
		/// <summary>
		/// The document cast to a view provider. Init throws if the document does not implement
		/// that interface.
		/// </summary>
		private IDocumentViewProvider _provider;

		#region Init/Dispose

		public DocumentHostControl(IDocumentWindow window)
			: this()
		{
			_documentWindow = window;
			_windowHelper = new DocumentWindowHostHelper(this, window);
		}

		/// <summary>
		/// Subscribes to the global document, window and visual-style services. Finish removes
		/// these subscriptions, so every instance must eventually be finished or disposed.
		/// </summary>
		public DocumentHostControl()
		{
			Dock = DockStyle.Fill;
			InitializeComponent();

			_recentlyUsedViews = new HashSet<IDocumentView>();

			ServiceManager.Documents.DocumentSaved += OnDocumentSaved;
			ServiceManager.Windows.WindowActivated += Windows_WindowActivated;
			ServiceManager.VisualStyle.StyleChanged += VisualStyleService_StyleChanged;
			// Called once here so the separator pen exists for the current style before the first
			// paint.
			this.VisualStyleService_StyleChanged(ServiceManager.VisualStyle, EventArgs.Empty);
			_barManager.GetToolTipController().BeforeShow += ToolTipController_BeforeShow;
		}

		/// <summary>
		/// Finish runs first while the bar manager and split container are still set, so every
		/// handler is removed before those objects are disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Finish();

				_windowHelper?.Dispose();
				_windowHelper = null;

				if (_barManager != null)
				{
					_barManager.GetToolTipController().BeforeShow -= ToolTipController_BeforeShow;
					if (_barManager.Controller != null)
						_barManager.Controller.Dispose();
					_barManager.Dispose();
					_barManager = null;
				}

				_bottomLinePen?.Dispose();
				_bottomLinePen = null;

				_barPopupMenu?.Dispose();
				_barPopupMenu = null;
			}

			// Runs whether or not disposing is true, before the base class tears the control down.
			Enabled = false;

			base.Dispose(disposing);
		}

		#endregion Init/Dispose

		#region Properties

		public IDocument Document
		{
			get
			{
				return _document;
			}
			private set
			{
				_document = value;
			}
		}

		public IDocumentWindow Window
		{
			get { return _documentWindow; }
		}

		public virtual IDocumentView ActiveView
		{
			get { return _activeView; }
			private set { _activeView = value; }
		}

		public bool IsWaiting
		{
			get { return _waitHandle != null; }
		}

		/// <summary>
		/// Collapses or restores the panel set as CollapsePanel in InitializeComponent (Panel2).
		/// </summary>
		public bool IsPanelCollapsed
		{
			get { return _splitContainer.IsPanelCollapsed; }
			set { _splitContainer.SetPanelCollapsed(value); }
		}

		/// <summary>
		/// Example: a document without a split model whose views are [A, B] reports A as the main
		/// view, and the setter has no effect.
		/// </summary>
		private IDocumentView MainView
		{
			get
			{
				return _splittedViewModel != null
					? _splittedViewModel.MainView
					: _provider?.Views.FirstOrDefault();
			}
			set
			{
				if (_splittedViewModel != null)
				{
					_splittedViewModel.MainView = value;
				}
			}
		}

		/// <summary>
		/// The setter acts only when a split model exists and the value differs. ApplyLayout then
		/// moves the controls to match the new layout.
		/// </summary>
		private ViewLayout Layout
		{
			get
			{
				if (_splittedViewModel != null)
				{
					return _splittedViewModel.Layout;
				}

				return ViewLayout.Classic;
			}
			set
			{
				if (_splittedViewModel != null && _splittedViewModel.Layout != value)
				{
					_splittedViewModel.Layout = value;
					ApplyLayout(value);
				}
			}
		}

		private IDocumentView AlternateView
		{
			get { return _alternateView; }
			set { _alternateView = value; }
		}

		private bool SuppressChangingActiveView
		{
			get { return _suppressChangingActiveView; }
			set { _suppressChangingActiveView = value; }
		}

		protected HashSet<IDocumentView> RecentlyUsedViews
		{
			get { return _recentlyUsedViews; }
			private set { _recentlyUsedViews = value; }
		}

		#endregion Properties

		#region Interface

		/// <summary>
		/// Starts a long-running operation on a UI control.
		/// </summary>
		public void BeginWait()
		{
			ServiceManager.SyncInvoke.InvokeIfRequired(ShowWait, false);
		}

		/// <summary>
		/// Stops a long-running operation on a UI control.
		/// </summary>
		public void EndWait()
		{
			ServiceManager.SyncInvoke.InvokeIfRequired(HideWait, false);
		}

		/// <summary>
		/// The casts must come before InitControl, because building the toolbar, the menu and the
		/// status bar reads _provider and _splittedViewModel. The view handlers are attached before
		/// the initial activation, so the activation's visibility change already refreshes the
		/// buttons.
		/// </summary>
		public void Init(IDocument document)
		{
			_suppressUpdateLayoutSettings = true;
			try
			{
				Document = document;
				_splittedViewModel = _document as ISplittedLayoutViewModel;
				_supportStatusBarViewModel = _document as ISupportStatusBar;
				_provider = (IDocumentViewProvider)_document;

				InitControl();

				var propertyChange = _document as INotifyPropertyChanged;
				if (propertyChange != null)
				{
					propertyChange.PropertyChanged += OnViewModelPropertyChanged;
				}
				foreach (var view in _provider.Views)
				{
					view.VisibleChanged += OnDocumentViewVisibleChanged;
				}

				// A named initial view wins. If no view has that name, AlternateView stays null
				// and no view is activated here.
				if (!string.IsNullOrEmpty(_provider.InitialView))
				{
					AlternateView = _provider.Views.FirstOrDefault(v => v.Name == _provider.InitialView);
				}
				else
				{
					AlternateView = _provider.Views.FirstOrDefault(v => v.Visible);
				}

				if (AlternateView != null)
				{
					// Makes the initial view the main view (ignored without a split model) before
					// activating it, so it lands in the main container.
					MainView = AlternateView;
					// activateDocument is true, so the document's OnActiveViewChanging can still
					// veto the first activation.
					ActivateDocumentView(AlternateView, activateDocument: true);
				}
			}
			finally
			{
				_suppressUpdateLayoutSettings = false;
			}
		}

		/// <summary>
		/// Returns at once on a disposed control. It uses TryGetService so that unsubscribing does
		/// not need the services to still be registered. After it runs RecentlyUsedViews is null,
		/// so no view method may be called on this instance again.
		/// </summary>
		public void Finish()
		{
			if (IsDisposed)
			{
				return;
			}

			var propertyChange = Document as INotifyPropertyChanged;
			if (propertyChange != null)
			{
				propertyChange.PropertyChanged -= OnViewModelPropertyChanged;
			}

			// The null-lifted comparison is false when _provider is null, so a second call skips
			// this loop.
			if (_provider?.Views.Count > 0)
			{
				foreach (var view in _provider.Views)
				{
					view.VisibleChanged -= OnDocumentViewVisibleChanged;
				}
				_provider = null;
			}

			var documentService = ServiceManager.TryGetService<IDocumentService>();
			if (documentService != null)
			{
				documentService.DocumentSaved -= OnDocumentSaved;
			}

			var windowService = ServiceManager.TryGetService<IWindowService>();
			if (windowService != null)
			{
				windowService.WindowActivated -= Windows_WindowActivated;
			}

			IVisualStyleService visualStyleService = ServiceManager.TryGetService<IVisualStyleService>();
			if (visualStyleService != null)
			{
				visualStyleService.StyleChanged -= VisualStyleService_StyleChanged;
			}

			if (_splitContainer != null)
			{
				_splitContainer.Panel1.Enter -= Panel_Enter;
				_splitContainer.Panel2.Enter -= Panel_Enter;
				_splitContainer.SplitterPositionChanged -= OnSplitterPositionChanged;
				_splitContainer.Paint -= _splitContainer_Paint;
			}

			ActiveView = null;
			RecentlyUsedViews = null;
			Document = null;
		}

		/// <summary>
		/// Creates and shows the view's control first, so ChangeActiveDocumentView always has a
		/// control to attach.
		/// </summary>
		public void ActivateDocumentView(IDocumentView view, bool activateDocument = false)
		{
			this.EnsureViewControlCreated(view);
			ChangeActiveDocumentView(view, activateDocument);
		}

		/// <summary>
		/// Creates the view's control the first time only. Setting Visible may raise
		/// VisibleChanged, which Init wired to UpdateViewsButtons.
		/// </summary>
		public void EnsureViewControlCreated(IDocumentView view)
		{
			EnsureControl(view);

			if (!RecentlyUsedViews.Contains(view))
			{
				RecentlyUsedViews.Add(view);
			}

			view.Visible = true;
		}

		/// <summary>
		/// The main view cannot be hidden in split layout. Otherwise the method hides the view and
		/// its control and then activates the next visible non-main view after it, or failing that
		/// the previous one. Example: views [M, A, B, C] with C visible; hiding B activates C, and
		/// hiding C then activates B.
		/// </summary>
		public void HideDocumentView(IDocumentView view)
		{
			if (view == MainView && Layout == ViewLayout.Splitted)
			{
				throw new InvalidOperationException();
			}
			view.Visible = false;
			((Control)view.Control).Visible = false;
			RecentlyUsedViews.Remove(view);

			var newView = GetNextVisibleViewSkipMainView(view, MainView) ?? GetPreviousVisibleView(view, MainView);
			if (newView != null)
			{
				ChangeActiveDocumentView(newView, activateDocumentWindow: true);
			}
			else
			{
				// ActiveView is cleared so the switch back to the main view is not skipped when
				// the main view is already the active one, which refreshes the panel visibility.
				ActiveView = null;
				ChangeActiveDocumentView(MainView, activateDocumentWindow: true);
			}
		}

		/// <summary>
		/// Requires split layout, permission from the model and at least two views. The visible
		/// control in each panel changes parent, and the model's main view moves with it.
		/// </summary>
		internal void SwapViews()
		{
			if (Layout == ViewLayout.Classic || !_splittedViewModel.SwapViewsAllowed)
			{
				throw new InvalidOperationException("Cannot swap views");
			}
			if (_provider.Views.Count < 2)
			{
				throw new InvalidOperationException("Cannot swap less than 2 views");
			}

			// Takes the first visible control in each panel; in split layout each panel shows one
			// control.
			var oldCont = GetMainViewContainer().Controls.Cast<Control>().FirstOrDefault(c => c.Visible);
			var newCont = GetAlternateViewContainer().Controls.Cast<Control>().FirstOrDefault(c => c.Visible);

			var oldView = ((IDocumentViewControl)oldCont).DocumentView;
			var newView = ((IDocumentViewControl)newCont).DocumentView;
			var activeView = this.ActiveView;

			SuspendControlLayout();
			oldCont.Parent = GetAlternateViewContainer();
			MainView = newView;
			newCont.Parent = GetMainViewContainer();
			// activeView still equals ActiveView, so this call skips the switch and only gives
			// focus back to the active view.
			ChangeActiveDocumentView(activeView, activateDocumentWindow: true);
			ResumeControlLayout();

			UpdateViewsButtons();
		}

		#endregion Interface

		#region Protected methods

		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter(e);

			// Command states may depend on focus, so the command buttons are refreshed whenever
			// focus enters the host.
			this.UpdateButtons();
		}

		/// <summary>
		/// The document hears of the change first, then the event subscribers, with the document's
		/// window, the new view and the old view.
		/// </summary>
		protected virtual void OnActiveViewChanged(IDocumentView newView, IDocumentView oldView)
		{
		  (Document as IDocumentInteraction)?.OnActiveViewChanged(newView);
			ActiveDocumentViewChanged?.Invoke(Document.Window, newView, oldView);
		}

		/// <summary>
		/// An unset back color takes the current skin's control color, but only once the control is
		/// on a form; before that the default is returned.
		/// </summary>
		protected override Color GetBackColor(Color value, Color def)
		{
			if (value == Color.Empty)
			{
				if (FindForm() == null)
				{
					return def;
				}

				return CommonSkins.GetSkin(DevExpress.LookAndFeel.UserLookAndFeel.Default).Colors[CommonColors.Control];
			}
			return value;
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Counts the views whose toolbar button is currently shown, by looking up each view's bar
		/// link.
		/// </summary>
		private int GetVisibleViewsCount()
		{
			int count = 0;
			var activeView = MainView;
			foreach (var view in _provider.Views)
			{
				if (GetBarItemLinkByView(view) != null)
				{
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Also serves as a general refresh, called from window activation and from model property
		/// changes.
		/// </summary>
		private void OnDocumentSaved(IDocument document)
		{
			this.UpdateButtons();
		}

		/// <summary>
		/// Matches a link through the view stored in its item's Tag, and counts it only when the
		/// link is visible and its item's visibility is Always.
		/// </summary>
		private BarItemLink GetBarItemLinkByView(IDocumentView view)
		{
			foreach (BarItemLink barItemLink in this._bar.ItemLinks)
			{
				if (barItemLink.Item.Tag == view && barItemLink.Visible && barItemLink.Item.Visibility == BarItemVisibility.Always)
				{
					return barItemLink;
				}
			}

			return null;
		}

		/// <summary>
		/// Converts the model's percent share into pixels. Example: height 400 and MainViewSpace 40
		/// give 400 / 100f * 40 = 160.
		/// </summary>
		private void SetSplitterPosition()
		{
			_splitterPositionChanging = true;
			int position = (int)(_splitContainer.Height / 100f * _splittedViewModel.MainViewSpace);
			_splitContainer.SplitterPosition = position;
			_splitterPositionChanging = false;
		}

		/// <summary>
		/// With Horizontal false, Panel1 is the top panel. The main view sits at the bottom only
		/// when the model asks for bottom alignment; otherwise, and without a model, it sits at the
		/// top.
		/// </summary>
		private Control GetMainViewContainer()
		{
			return (_splittedViewModel != null && _splittedViewModel.MainViewAlignment == VerticalAlignment.Bottom)
				? _splitContainer.Panel2 : _splitContainer.Panel1;
		}

		private Control GetAlternateViewContainer()
		{
			return (_splittedViewModel != null && _splittedViewModel.MainViewAlignment == VerticalAlignment.Bottom)
				? _splitContainer.Panel1 : _splitContainer.Panel2;
		}

		/// <summary>
		/// In classic layout, and without a model, every view goes into the main container; in
		/// split layout only the main view does.
		/// </summary>
		private Control GetViewContainer(IDocumentView view)
		{
			if (_splittedViewModel == null)
			{
				return _splitContainer.Panel1;
			}
			if (_splittedViewModel.Layout == ViewLayout.Classic || MainView == view)
			{
				return GetMainViewContainer();
			}
			else
			{
				return GetAlternateViewContainer();
			}
		}

		/// <summary>
		/// Docks the control to fill the panel and then moves it there; the control is simply
		/// reparented if it already sits in the other panel.
		/// </summary>
		private void AttachControl(IDocumentView view, Control viewContainer)
		{
			Control documentControl = (Control)view.Control;
			documentControl.Dock = DockStyle.Fill;
			documentControl.Parent = viewContainer;
		}

		/// <summary>
		/// Does nothing while another rearrangement is in progress. For a new view it creates the
		/// control, asks the document whether it may switch, attaches the control to its panel,
		/// records the active view, raises notifications and sets panel visibility. The wait
		/// overlay, the layout suspension and the guard are all undone in finally, even when the
		/// document's handlers throw.
		/// </summary>
		private void ChangeActiveDocumentView(IDocumentView documentView, bool activateDocumentWindow = true)
		{
			if (SuppressChangingActiveView)
			{
				return;
			}

			if (ActiveView != documentView)
			{
				SuppressChangingActiveView = true;

				// The overlay is shown only when the control still has to be created, which is the
				// possibly slow part.
				bool waitShown = documentView.Control == null;
				if (waitShown)
				{
					BeginWait();
				}
				this.SuspendControlLayout();
				try
				{
					EnsureViewControlCreated(documentView);

					// In split layout with activateDocumentWindow false, the view is only placed
					// and shown in its panel and does not become active.
					if (activateDocumentWindow || Layout == ViewLayout.Classic)
					{
						// OnActiveViewChanging returns true when the document did not veto, so
						// this branch runs when the switch proceeds. On a veto the control exists
						// but is neither attached nor made active.
						var cancel = OnActiveViewChanging(documentView);
						if (cancel)
						{
							AttachControl(documentView, GetViewContainer(documentView));
							var oldView = ActiveView;
							ActiveView = documentView;
							OnActiveViewChanged(ActiveView, oldView);
							ChangeMainViewVisibility(ActiveView);
						}
					}
					else
					{
						AttachControl(documentView, GetViewContainer(documentView));
						// Visibility follows the current active view when there is one, otherwise
						// the view just attached.
						ChangeMainViewVisibility(ActiveView ?? documentView);
					}
					UpdateViewsButtons();
				}
				finally
				{
					ResumeControlLayout();
					if (waitShown)
					{
						EndWait();
					}
					SuppressChangingActiveView = false;
				}
			}
			// Also runs when the view was already active, so clicking its button again gives it
			// focus.
			if (activateDocumentWindow && ActiveView == documentView)
			{
				ActivateControl(ActiveView);
			}
		}

		/// <summary>
		/// Suspends layout on both panels, the container and the host, so moving several controls
		/// causes one layout pass in ResumeControlLayout.
		/// </summary>
		private void SuspendControlLayout()
		{
			_splitContainer.Panel1.SuspendLayout();
			_splitContainer.Panel2.SuspendLayout();
			_splitContainer.SuspendLayout();
			this.SuspendLayout();
		}

		private void ResumeControlLayout()
		{
			_splitContainer.Panel1.ResumeLayout();
			_splitContainer.Panel2.ResumeLayout();
			_splitContainer.ResumeLayout();
			this.ResumeLayout();
		}

		/// <summary>
		/// In classic layout only the main panel is shown, and only the given view's control is
		/// visible in it. In split layout the main view's control is always visible and the
		/// alternate panel shows exactly one control. Both panels are shown only when more than one
		/// view is in RecentlyUsedViews.
		/// </summary>
		private void ChangeMainViewVisibility(IDocumentView mandatoryVisibleView)
		{
			SplitPanelVisibility mainViewPanelVisibility = GetMainViewContainer() == _splitContainer.Panel2
				? SplitPanelVisibility.Panel2 : SplitPanelVisibility.Panel1;

			if (this.Layout == ViewLayout.Classic)
			{
				_splitContainer.PanelVisibility = mainViewPanelVisibility;

				foreach (Control item in GetMainViewContainer().Controls)
				{
					item.Visible = item == mandatoryVisibleView.Control;
				}
			}
			else
			{

				var alternateViewContainer = GetAlternateViewContainer();
				var visibleViewControl = (Control)mandatoryVisibleView.Control;
				//если mandatoryView == MainView и alternateViewContainer имеет контролы, то выбираем какой-то видимый
				if (MainView == mandatoryVisibleView && alternateViewContainer.Controls.Count > 0)
				{
					// Keeps the alternate control that is already visible, or uses the first
					// control in the panel when none is visible.
					visibleViewControl = alternateViewContainer.Controls.OfType<Control>().FirstOrDefault(c => c.Visible) ?? alternateViewContainer.Controls[0];
				}

				// Computed before PanelVisibility changes. Outside Init it is true only when just
				// the main panel was showing, so the splitter moves to the model's share when the
				// second panel appears, not on every switch.
				bool updateSplitterPosition = _suppressUpdateLayoutSettings || _splitContainer.PanelVisibility == mainViewPanelVisibility;
				_splitContainer.PanelVisibility = RecentlyUsedViews.Count == 1
					? mainViewPanelVisibility
					: SplitPanelVisibility.Both;
				((Control)MainView.Control).Visible = true;

				foreach (Control item in alternateViewContainer.Controls)
				{
					item.Visible = item == visibleViewControl;
				}

				if (updateSplitterPosition)
				{
					SetSplitterPosition();
				}
			}
		}

		/// <summary>
		/// Creates the control through the provider and stores it on the view. This needs each view
		/// to be the concrete DocumentView type, because the interface exposes no setter.
		/// </summary>
		private void EnsureControl(IDocumentView view)
		{
			if (view.Control == null)
			{
				IDocumentViewControl control = _provider.CreateViewControl(view);
				((Devart.Shell.Common.Document.DocumentView)view).Control = control;
			}
		}

		/// <summary>
		/// Returns true to go ahead with the switch. A document that does not implement
		/// IDocumentInteraction never vetoes.
		/// </summary>
		protected virtual bool OnActiveViewChanging(IDocumentView newView)
		{
			var isCanceled = false;
			(Document as IDocumentInteraction)?.OnActiveViewChanging(newView, ref isCanceled);
			return !isCanceled;
		}

		/// <summary>
		/// The guard stops Panel_Enter from switching views while controls move between panels.
		/// Classic moves only the active view's control into the main container. Split first makes
		/// sure a second view exists when only one is in use, then sends each created control to
		/// the main or alternate container.
		/// </summary>
		private void ApplyLayout(ViewLayout layout)
		{
			SuspendControlLayout();
			SuppressChangingActiveView = true;
			try
			{

			_btChangeLayoutToClassic.Checked = layout == ViewLayout.Classic;
			_btChangeLayoutToSplitted.Checked = layout == ViewLayout.Splitted;
			if (layout == ViewLayout.Classic)
			{
				var mainCont = GetMainViewContainer();
				foreach (var view in _provider.Views)
				{
					if (view.Control != null && view == this.ActiveView)
					{
						AttachControl(view, mainCont);
					}
				}
			}
			else
			{
				if (RecentlyUsedViews.Count == 1)
				{
					// Picks the first visible view after the active one, so that the split layout
					// has something to show in the second panel.
					IDocumentView alternateView = GetAlternateVisibleView(ActiveView);
					if (alternateView != null)
					{
						EnsureViewControlCreated(alternateView);
					}
				}

				var mainCont = GetMainViewContainer();
				var auxCont = GetAlternateViewContainer();
				foreach (IDocumentView view in _provider.Views)
				{
					if (view.Control != null)
					{
						AttachControl(view, (view == this.MainView) ? mainCont : auxCont);
					}
				}
			}

			ChangeMainViewVisibility(this.ActiveView);

			UpdateViewsButtons();
			}
			finally
			{
				ResumeControlLayout();

				SuppressChangingActiveView = false;
			}
		}

		/// <summary>
		/// Возвращает первый найденный видимый контрол, пропуская основной контрол
		/// </summary>
		private IDocumentView GetNextVisibleViewSkipMainView(IDocumentView hiddenView, IDocumentView mainView)
		{
			// Scans only the views after the hidden view's position; GetPreviousVisibleView covers
			// the ones before it.
			var searchView = false;
			for (int i = 0; i < _provider.Views.Count; i++)
			{
				var docView = _provider.Views[i];
				if (docView == hiddenView)
				{
					searchView = true;
				}
				else if (searchView && docView != mainView && docView.Visible)
				{
					return docView;
				}
			}
			return null;
		}

		/// <summary>
		/// Возвращает первый найденный предыдущий видимый контрол, пропуская основной контрол
		/// </summary>
		private IDocumentView GetPreviousVisibleView(IDocumentView hiddenView, IDocumentView mainView)
		{
			// Mirrors the forward scan, from the end of the list back toward the hidden view, and
			// returns the nearest visible non-main view before it.
			bool searchView = false;
			for (int i = _provider.Views.Count - 1; i >= 0; i--)
			{
				var docView = _provider.Views[i];
				if (docView == hiddenView)
				{
					searchView = true;
				}
				else if (searchView && docView != mainView && docView.Visible)
				{
					return docView;
				}
			}
			return null;
		}

		//получает альтернативный вид
		private IDocumentView GetAlternateVisibleView(IDocumentView activeView)
		{
			// Returns the first visible view after the given view in provider order, or null when
			// that view is last or not in the list. Example: in [M, A, B] with A active and B not
			// visible, the result is null.
			for (int i = 0; i < _provider.Views.Count; i++)
			{
				if (_provider.Views[i] == activeView)
				{
					for (int j = i + 1; j < _provider.Views.Count; j++)
					{
						if (_provider.Views[j].Visible)
						{
							return _provider.Views[j];
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Focuses the control only when focus is not already inside it, so a focused child editor
		/// keeps its focus.
		/// </summary>
		private void ActivateControl(IDocumentView view)
		{
			Control control = (Control)view.Control;
			if (!control.ContainsFocus)
			{
				control.Focus();
			}
		}

		/// <summary>
		/// A new main view clears the main container, rebuilds the view buttons in their new order
		/// and activates the new main view. It then restores the classic-layout active view, or, in
		/// split layout, activates the old main view as the alternate view. Every property change
		/// also refreshes the command buttons.
		/// </summary>
		private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "MainView")
			{
				IDocumentView recentlyUsedAlternateView = null;
				if (_splittedViewModel.Layout == ViewLayout.Splitted)
				{
					// Finds the view whose control sat in the main container, which is the old
					// main view, so it can move to the alternate panel.
					foreach (Control control in GetMainViewContainer().Controls)
					{
						if ((recentlyUsedAlternateView = _provider.Views.FirstOrDefault(v => v.Control == control)) != null)
						{
							break;
						}
					}
				}

				SuspendControlLayout();
				// Removes the old main control from the panel; later activations attach controls
				// again through AttachControl.
				GetMainViewContainer().Controls.Clear();
				PopulateBar();
				if (ActiveView == _splittedViewModel.MainView)
				{
					// Cleared so that the following activation is not skipped when the new main
					// view was already active.
					ActiveView = null;
				}
				ActivateDocumentView(_splittedViewModel.MainView, true);
				if (_splittedViewModel.Layout == ViewLayout.Classic && ActiveView != null && ActiveView != _splittedViewModel.MainView)
				{
					var tmpView = ActiveView;
					ActiveView = null;
					ActivateDocumentView(tmpView, activateDocument: true);
				}
				if (recentlyUsedAlternateView != null)
				{
					// activateDocument is false here, so in split layout the old main view is only
					// placed in the alternate panel and does not take the active role.
					ActivateDocumentView(recentlyUsedAlternateView);
				}
				ResumeControlLayout();
			}
			if (e.PropertyName == "Layout")
			{
				ApplyLayout(_splittedViewModel.Layout);
			}
			OnDocumentSaved((IDocument)sender);
		}

		private void OnDocumentViewVisibleChanged(object sender, EventArgs e)
		{
			UpdateViewsButtons();
		}

		private void VerticalGridControl_ActiveEditorChanged(object sender, EventArgs e)
		{
			if (Layout == ViewLayout.Splitted)
			{
				_splittedViewModel.MainViewSpace = _splitContainer.SplitterPosition / _splitContainer.Height * 100;
			}
		}

		/// <summary>
		/// Reacts only to the activation of this document's own window, by refreshing its command
		/// buttons.
		/// </summary>
		private void Windows_WindowActivated(IWindow window)
		{
			if (Document == null || Document.Window != window)
			{
				return;
			}

			OnDocumentSaved(Document);
		}

		/// <summary>
		/// When focus enters a panel, the view behind that panel's visible control becomes active.
		/// Only views in RecentlyUsedViews are matched.
		/// </summary>
		private void Panel_Enter(object sender, EventArgs e)
		{
			if (SuppressChangingActiveView)
			{
				return;
			}

			foreach (Control control in ((Control)sender).Controls)
			{
				if (control.Visible)
				{
					var view = RecentlyUsedViews.FirstOrDefault(v => v.Control == control);
					if (view != null)
					{
						this.ChangeActiveDocumentView(view, activateDocumentWindow: true);
					}
				}
			}
		}

		/// <summary>
		/// Draws a one-pixel separator along the bottom of the clip rectangle. Example: clip Y 100
		/// and Height 50 draw the line at y 149.
		/// </summary>
		private void _splitContainer_Paint(object sender, PaintEventArgs e)
		{
			if (_bottomLinePen == null)
			{
				return;
			}
			e.Graphics.DrawLine(_bottomLinePen, new Point(0, e.ClipRectangle.Y + e.ClipRectangle.Height - 1), new Point(e.ClipRectangle.Width, e.ClipRectangle.Y + e.ClipRectangle.Height - 1));
		}

		private void OnSplitterPositionChanged(object sender, EventArgs e)
		{
			// Ignores writes made by SetSplitterPosition, documents without a split model, and
			// zero height, where the division below has no meaning.
			if (_splitterPositionChanging || _splittedViewModel == null || _splitContainer.Height == 0)
			{
				return;
			}

			// Stores the main pane share as a truncated percent. Example: position 161 of height
			// 400 gives 40.25, stored as 40. A Height of 0 stores nothing.
			double viewSpace = ((double)_splitContainer.SplitterPosition / (double)_splitContainer.Height) * 100;
			_splittedViewModel.MainViewSpace = (int)viewSpace;
		}

		/// <summary>
		/// The sender must be the visual style service. The old pen is disposed before a new one is
		/// made in the current separator color.
		/// </summary>
		private void VisualStyleService_StyleChanged(object sender, EventArgs e)
		{
			IVisualStyleService svc = (IVisualStyleService)sender;

			_bottomLinePen?.Dispose();
			_bottomLinePen = new Pen(svc.GetColor(SkinColors.SeparatorLine));
		}

		/// <summary>
		/// Only tooltips of view buttons that have a super tooltip are rebuilt, as a title with the
		/// button caption followed by the plain tooltip text.
		/// </summary>
		private void ToolTipController_BeforeShow(object sender, ToolTipControllerShowEventArgs e)
		{
			BarItemLink link = e.SelectedObject as BarItemLink;
			if (link != null && link.Item.Tag is IDocumentView && e.SuperTip != null)
			{
				// Cleanup the SuperToolTip.
				e.SuperTip.Items.Clear();

				// Add a title item.
				e.SuperTip.Items.Add(new ToolTipTitleItem() { Text = link.Caption });

				// Add an item with the text.
				e.SuperTip.Items.Add(new ToolTipItem() { Text = e.ToolTip });
			}
		}

		#endregion

		#region DocumentWindowEventHandler code

		/// <summary>
		/// Custom accessors combine and remove delegates in the backing field; Synchronized locks
		/// the instance while doing so.
		/// </summary>
		public event DocumentWindowEventHandler ActiveViewChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { ActiveDocumentViewChanged = (DocumentWindowEventHandler)System.Delegate.Combine(ActiveDocumentViewChanged, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { ActiveDocumentViewChanged = (DocumentWindowEventHandler)System.Delegate.Remove(ActiveDocumentViewChanged, value); }
		}

		#endregion DocumentWindowEventHandler code

		#region Init Methods

		private void InitControl()
		{
			InitToolBar();
			InitMenu();
			InitStatusBar();
		}

		/// <summary>
		/// Skipped when there is one view or none. It adds one check button per view, in provider
		/// order, followed by Hide and Show All when the model allows changing view visibility.
		/// popupMenu_BeforePopup relies on the view buttons coming first.
		/// </summary>
		private void InitMenu()
		{
			if (_provider.Views.Count <= 1)
			{
				return;
			}

			_barPopupMenu = new DPopupMenu(_barManager);
			_barPopupMenu.BeforePopup += popupMenu_BeforePopup;

			DevExpress.XtraBars.BarButtonItem button;
			foreach (var view in _provider.Views)
			{
				button = new DBarButtonItem(_barManager, view.Caption, ServiceManager.Images.GetImageIndex(view.ImageId))
				{
					Name = "bt" + view.Name,
					ButtonStyle = BarButtonStyle.Check,
				};
				button.ItemClick += new ItemClickEventHandler(buttonView_ItemClick);
				button.Tag = view;
				_barPopupMenu.AddItem(button);
			}

			if (_splittedViewModel == null || _splittedViewModel.ChangeViewsVisibilityAllowed)
			{
				button = new DBarButtonItem(_barManager, ShellSR.HideCmdText) { Name = "btHide" };
				button.ItemClick += new ItemClickEventHandler(buttonHide_ItemClick);
				_barPopupMenu.AddItem(button);
				// The link exists only after AddItem; BeginGroup draws a separator between the
				// view buttons and Hide.
				button.Links[0].BeginGroup = true;
				button = new DBarButtonItem(_barManager, ShellSR.ShowAllViews) { Name = "btShowAll" };
				button.ItemClick += new ItemClickEventHandler(buttonShowAll_ItemClick);
				_barPopupMenu.AddItem(button);
			}
		}

		/// <summary>
		/// Skipped when there is one view or none. The bar docks at the top only when the model
		/// asks for that, and at the bottom otherwise. BeginUpdate and EndUpdate batch all item
		/// additions.
		/// </summary>
		private void InitToolBar()
		{
			if (_provider.Views.Count <= 1)
			{
				return;
			}
			bool barAtTop = _splittedViewModel != null && _splittedViewModel.ButtonsAlignment == VerticalAlignment.Top;
			_bar = new DBar();
			_bar.BarName = "toolBar";
			_bar.CanDockStyle = barAtTop ? BarCanDockStyle.Top : BarCanDockStyle.Bottom;
			_bar.DockCol = 0;
			_bar.DockRow = 0;
			_bar.DockStyle = barAtTop ? BarDockStyle.Top : BarDockStyle.Bottom;
			_bar.OptionsBar.AllowQuickCustomization = false;
			_bar.OptionsBar.DisableClose = true;
			_bar.OptionsBar.DisableCustomization = true;
			_bar.OptionsBar.DrawDragBorder = false;
			_bar.OptionsBar.UseWholeRow = true;

			_barManager.BeginUpdate();
			_barManager.Bars.Add(_bar);
			PopulateBar();
			_supportStatusBarViewModel?.SetCustomBarItems(_bar);

			InitLayoutButtons();

			_barManager.EndUpdate();
		}

		/// <summary>
		/// Rebuilds the view, swap and add-view buttons and leaves other items, such as the layout
		/// buttons and status-bar items, alone. ToArray copies the links first because the loop
		/// disposes items.
		/// </summary>
		private void PopulateBar()
		{
			foreach (var barItemLink in _bar.ItemLinks.ToArray())
			{
				if (barItemLink.Item.Tag is IDocumentView || barItemLink.Item == _btChangeMainView || barItemLink.Item == _btAddView)
				{
					barItemLink.Item.Dispose();
				}
			}

			var mainView = MainView;
			bool showMainButton = mainView != null
				&& (_splittedViewModel == null || _splittedViewModel.MainViewButtonIsolated);
			bool additionalButtonVisible = _splittedViewModel != null && _splittedViewModel.SwapViewsAllowed;
			int mainViewButtonAlignment = _splittedViewModel == null ? (int)HorizontalAlignment.Left : (int)_splittedViewModel.MainViewButtonAllignment;
			bool canShowButton = _splittedViewModel != null && _splittedViewModel.ChangeViewsVisibilityAllowed;

			Action createMainViewButton = () =>
			{
				if (mainView != null)
				{
					AddViewsButton(mainView);
				}
			};

			Action createSwapViewsButton = () =>
			{
				if (additionalButtonVisible)
				{
					AddSwapViewsButton();
				}
			};

			Action createViewButtons = () =>
			{
				foreach (var view in _provider.Views)
				{
					if (view != mainView)
					{
						AddViewsButton(view);
					}
				}
			};

			// Example: views [M, A, B] with the main button aligned right give the order A, B,
			// swap, M; aligned left they give M, swap, A, B.
			if (mainViewButtonAlignment == (int)HorizontalAlignment.Left)
			{
				createMainViewButton();
				createSwapViewsButton();
				createViewButtons();
			}
			else
			{
				createViewButtons();
				createSwapViewsButton();
				createMainViewButton();
			}

			// The add-view button opens the popup menu of views and appears only when the model
			// allows changing view visibility.
			if (canShowButton)
			{
				_btAddView = new DBarButtonItem(_barManager, ShellSR.OpenViewButtonTooltip, ServiceManager.Images.GetImageIndex(78)) { Name = "btAddView" };
				_btAddView.ItemClick += btAddView_ItemClick;
				_bar.AddItem(_btAddView).BeginGroup = true;
			}
		}

		/// <summary>
		/// The layout buttons are created once and added to the bar again on later calls. Each
		/// starts checked according to the current Layout.
		/// </summary>
		private void InitLayoutButtons()
		{
			if (_splittedViewModel != null)
			{
				if (_btChangeLayoutToSplitted == null)
				{
					_btChangeLayoutToSplitted = new DBarCheckItem(_barManager, Layout == ViewLayout.Splitted)
					{
						Name = "btChangeLayoutToSplitted",
						Alignment = BarItemLinkAlignment.Right,
						GroupIndex = 10,
						Caption = ShellSR.ChangeDocumentViewLayoutToSplitText,
						Hint = ShellSR.ChangeDocumentViewLayoutToSplitToolTip,
						ImageIndex = ServiceManager.Images.GetImageIndex(65),
					};
					_btChangeLayoutToSplitted.CheckedChanged += ChangeLayoutButtonClick;
				}
				_bar.AddItem(_btChangeLayoutToSplitted).BeginGroup = true;

				if (_btChangeLayoutToClassic == null)
				{
					_btChangeLayoutToClassic = new DBarCheckItem(_barManager, Layout == ViewLayout.Classic)
					{
						Name = "btChangeLayoutToClassic",
						Alignment = BarItemLinkAlignment.Right,
						GroupIndex = 10,
						Caption = ShellSR.ChangeDocumentViewLayoutToClassicText,
						Hint = ShellSR.ChangeDocumentViewLayoutToClassicToolTip,
						ImageIndex = ServiceManager.Images.GetImageIndex(64),
					};
					_btChangeLayoutToClassic.CheckedChanged += ChangeLayoutButtonClick;
				}
				_bar.AddItem(_btChangeLayoutToClassic);
			}
		}

		/// <summary>
		/// Starts hidden; UpdateViewsVisibilityButtons shows it in split layout once more than one
		/// view button is showing.
		/// </summary>
		private void AddSwapViewsButton()
		{
			_btChangeMainView = new DBarButtonItem(_barManager, ShellSR.ChangeMainDocumentViewText, ServiceManager.Images.GetImageIndex(63))
			{
				Name = "btChangeMainView",
				Alignment = BarItemLinkAlignment.Left,
				Enabled = true,
				Hint = ShellSR.ChangeMainDocumentViewToolTip,
				Visibility = BarItemVisibility.Never,
			};
			_btChangeMainView.ItemClick += btChangeMainView_ItemClick;
			_bar.AddItem(_btChangeMainView).BeginGroup = true;
		}

		/// <summary>
		/// GroupIndex 1 with AllowAllUp false makes the view buttons behave like radio buttons, so
		/// one stays pressed; the pressed one is drawn in bold.
		/// </summary>
		private BarItemLink AddViewsButton(IDocumentView view)
		{
			var check = new DBarCheckItem(_barManager);
			check.Name = "bt" + view.Name;
			check.Caption = view.Caption;
			check.GroupIndex = 1;
			check.AllowAllUp = false;
			check.ImageIndex = ServiceManager.Images.GetImageIndex(view.ImageId);
			check.PaintStyle = BarItemPaintStyle.CaptionGlyph;
			check.Tag = view;
			check.Alignment = BarItemLinkAlignment.Left;
			check.ItemAppearance.Pressed.Font = VisualStyleConstants.FontUIBold;
			check.ItemAppearance.Pressed.Options.UseFont = true;
			check.ItemClick += bItemView_CheckedChanged;

			return _bar.AddItem(check);
		}

		/// <summary>
		/// Lays out the top-level commands from left to right in a panel docked at the bottom. Its
		/// height is the first button's height plus Scale(16); at 100% scale a 23-pixel button
		/// gives a 39-pixel panel.
		/// </summary>
		private void InitStatusBar()
		{
			IEnumerable<CommandInfo> commands;

			commands = GetActiveCommands(null);
			if (commands == null || commands.Count() == 0)
			{
				return;
			}

			_cmdPanel = new PanelControl();
			_cmdPanel.Name = "pnCommands";
			_cmdPanel.BorderStyle = BorderStyles.NoBorder;
			_cmdPanel.Size = new Size(100, 100);
			_cmdPanel.Dock = DockStyle.Bottom;
			this.Controls.Add(_cmdPanel);

			int topOffset = 0;

			BaseControl btn = null;

			foreach (CommandInfo cmdInfo in commands)
			{
				btn = CreateButton(cmdInfo, btn);
				if (topOffset == 0)
				{
					topOffset = btn.Height;
					_cmdPanel.Height = WinUtils.Scale(16) + topOffset;
				}

				_cmdPanel.Controls.Add(btn);
			}
		}

		#endregion Init Methods

		#region Update Methods

		private void ShowWait()
		{
			_waitHandle = WaitOverlayControl.Show(this, 0);
		}

		private void HideWait()
		{
			// The handle is passed by reference, so Close can reset the field that IsWaiting
			// reads.
			WaitOverlayControl.Close(ref _waitHandle);
		}

		/// <summary>
		/// Refreshes each command button from its command. A button is enabled only when its
		/// command is both enabled and visible. Commands whose caption depends on state get new
		/// text, a new width and their old height.
		/// </summary>
		private void UpdateButtons()
		{
			if (_cmdPanel == null)
				return;

			foreach (Control ctrl in _cmdPanel.Controls)
			{
				SimpleButton btn = ctrl as SimpleButton;
				if (btn == null)
				{
					continue;
				}

				Command cmd = btn.Tag as Command;
				ServiceManager.Commands.UpdateCommand(cmd, null);

				btn.Enabled = cmd.Enabled && cmd.Visible;

				if ((cmd.Behaviour & CommandBehaviour.ChangeCaptionByState) != 0)
				{
					btn.Text = cmd.Text;

					int prevHeight = btn.Height;
					btn.Size = btn.CalcBestSize();
					btn.Height = prevHeight;
				}
			}
		}

		/// <summary>
		/// Drop-down commands get a popup menu built from their child commands. Each button sits
		/// Scale(8) to the right of the previous one. Example at 100% scale: the first button is at
		/// (8, 8), and after a 60-pixel button the next starts at x 76.
		/// </summary>
		private SimpleButton CreateButton(CommandInfo cmdInfo, BaseControl prevButton)
		{
			var cmd = cmdInfo.Command;

			SimpleButton button;
			if (cmdInfo.ControlType != CommandBarControlType.DropDownButton)
			{
				button = new SimpleButton();
			}
			else
			{
				DropDownButton dropBtn = new DropDownButton();

				IEnumerable<CommandInfo> cmds = GetActiveCommands(cmd);

				if (cmds != null && cmds.Count() > 0)
				{
					var popup = new DPopupMenu(_barManager);
					popup.AccessibleName = cmd.Name;
					popup.BeforePopup += Popup_BeforePopup;

					foreach (var info in cmds)
					{
						AddDropDownButton(popup, info);
					}

					dropBtn.DropDownControl = popup;
				}

				button = dropBtn;
			}

			ServiceManager.Commands.UpdateCommand(cmd, null);

			button.Text = cmd.Text;
			button.ToolTip = cmd.ToolTip;

			button.Name = cmd.Group + "." + cmd.Name;

			int right = prevButton != null ? prevButton.Right : 0;
			button.Location = new Point(WinUtils.Scale(8) + right, WinUtils.Scale(8));
			button.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			button.Click += Button_Click;
			button.ImageList = ServiceManager.Images.ImageList;
			button.ImageIndex = ServiceManager.Images.GetImageIndex(cmd.ImageId);
			button.ImageLocation = ImageLocation.MiddleCenter;
			button.TabIndex = prevButton == null ? 0 : prevButton.TabIndex + 1;
			button.TabStop = true;
			button.Tag = cmd;
			button.Size = new Size(button.CalcBestSize().Width + WinUtils.Scale(8), WinUtils.Scale(23));

			var shortcut = GetCommandShortcut(cmd);
			if (shortcut != null)
			{
				button.ToolTip = string.Format("{0} ({1})", cmd.ToolTip, new BarShortcut((Keys)shortcut.FirstKey, (Keys)shortcut.SecondKey));
			}
			button.Enabled = cmd.Enabled && cmd.Visible;

			return button;
		}

		/// <summary>
		/// Returns the model's commands for the parent, sorted by Position, or null when there is
		/// no model or no commands. Callers test for null and for an empty result.
		/// </summary>
		private IEnumerable<CommandInfo> GetActiveCommands(ICommand parentCommand)
		{
			if (_splittedViewModel == null)
			{
				return null;
			}

			var commands = _splittedViewModel.GetCommands(parentCommand);
			if (commands == null || commands.Count == 0)
			{
				return null;
			}

			List<CommandInfo> cmdList = new List<CommandInfo>(commands);
			cmdList.Sort((commandInfo1, commandInfo2) =>
			{
				return commandInfo1.Position.CompareTo(commandInfo2.Position);
			});

			return cmdList;
		}

		/// <summary>
		/// Returns the first matching entry from the active scheme's tables, in table order, or
		/// null when there is no active scheme.
		/// </summary>
		private IShortcutTableEntry GetCommandShortcut(ICommand command)
		{
			if (ServiceManager.Shortcuts.ActiveScheme == null)
			{
				return null;
			}

			foreach (var tableObj in ServiceManager.Shortcuts.ActiveScheme.ShortcutTables)
			{
				var shortTable = (IShortcutTable)tableObj;
				var cmd = shortTable.FindEntry(command);
				if (cmd != null)
				{
					return cmd;
				}
			}
			return null;
		}

		private void AddDropDownButton(PopupMenu menu, CommandInfo info)
		{
			var cmd = info.Command;
			var btn = new DBarButtonItem();

			var shortcut = GetCommandShortcut(info.Command);
			btn.Caption = shortcut == null ? cmd.Text :
				string.Format("{0} ({1})", cmd.Text, new BarShortcut((Keys)shortcut.FirstKey, (Keys)shortcut.SecondKey));

			btn.Hint = cmd.ToolTip;
			btn.ImageIndex = ServiceManager.Images.GetImageIndex(cmd.ImageId);
			btn.ItemClick += OnMenuItemClick;
			btn.Tag = cmd;

			menu.AddItem(btn);
		}

		/// <summary>
		/// For each view button it sets pressed exactly when the view is active, and shown exactly
		/// when the view is visible; the main view's button follows MainViewButtonVisible instead.
		/// With an isolated main button, a separator goes before the first non-main button (left
		/// alignment) or before the main button (right alignment).
		/// </summary>
		private void UpdateViewsButtons()
		{
			if (_bar == null)
			{
				return;
			}

			var hasMainButton = false;

			foreach (BarItemLink link in _bar.ItemLinks)
			{
				var button = link.Item as BarCheckItem;
				if (button == null)
				{
					continue;
				}

				var view = button.Tag as IDocumentView;
				if (view == null)
				{
					continue;
				}

				button.Checked = button.Tag == this.ActiveView;
				link.Visible = view.Visible;

				if (_splittedViewModel != null)
				{
					if (view == MainView)
					{
						link.Visible = _splittedViewModel.MainViewButtonVisible;
					}

					if (_splittedViewModel.MainViewButtonIsolated && _splittedViewModel.MainViewButtonAllignment == HorizontalAlignment.Left
						&& !hasMainButton && view != MainView)
					{
						link.BeginGroup = true;
						hasMainButton = true;
					}
					else if (_splittedViewModel.MainViewButtonIsolated && _splittedViewModel.MainViewButtonAllignment == HorizontalAlignment.Right
						&& !hasMainButton && view == MainView)
					{
						link.BeginGroup = true;
						hasMainButton = true;
					}
					else
					{
						link.BeginGroup = false;
					}

					if (!string.IsNullOrEmpty(view.ToolTip))
					{
						button.Hint = view.ToolTip;
					}
				}
			}

			UpdateSwapButtons();
			UpdateViewsVisibilityButtons();
		}

		/// <summary>
		/// Makes the add-view button visible whenever it exists.
		/// </summary>
		private void UpdateSwapButtons()
		{
			if (_btAddView != null)
			{
				_btAddView.Visibility = BarItemVisibility.Always;
			}
		}

		/// <summary>
		/// The swap button is shown only in split layout with more than one view button showing,
		/// and enabled only while both panels are visible.
		/// </summary>
		private void UpdateViewsVisibilityButtons()
		{
			if (_btChangeMainView != null)
			{
				int visibleViewsCount = GetVisibleViewsCount();
				bool btChangeMainViewVisible = Layout == ViewLayout.Splitted && visibleViewsCount > 1;
				_btChangeMainView.Visibility = btChangeMainViewVisible
					? BarItemVisibility.Always
					: BarItemVisibility.Never;
				_btChangeMainView.Enabled = _splitContainer.PanelVisibility == SplitPanelVisibility.Both;
			}
		}
		#endregion Update Methods

		#region Event Handlers

		/// <summary>
		/// If the switch throws, the buttons are synced with ActiveView again before the exception
		/// goes on.
		/// </summary>
		private void bItemView_CheckedChanged(object sender, ItemClickEventArgs e)
		{
			IDocumentView view = (IDocumentView)e.Item.Tag;
			try
			{
				ChangeActiveDocumentView(view, activateDocumentWindow: true);
			}
			catch
			{
				this.UpdateViewsButtons();
				throw;
			}
		}

		private void btChangeMainView_ItemClick(object sender, ItemClickEventArgs e)
		{
			SwapViews();
		}

		/// <summary>
		/// Invokes the command; for drop-down buttons, a ShowDropDown or Normal status also opens
		/// the attached menu.
		/// </summary>
		private void Button_Click(object sender, EventArgs e)
		{
			DevExpress.XtraEditors.SimpleButton btn = sender as DevExpress.XtraEditors.SimpleButton;
			ICommand cmd = (ICommand)btn.Tag;

			var status = ServiceManager.Commands.InvokeCommand(cmd, null);
			if (status == CommandStatus.ShowDropDown || status == CommandStatus.Normal)
			{
				DevExpress.XtraEditors.DropDownButton dropBtn = sender as DevExpress.XtraEditors.DropDownButton;
				if (dropBtn != null)
				{
					dropBtn.ShowDropDown();
				}
			}
		}

		/// <summary>
		/// Updates every item's enabled and visible state from its command just before the menu
		/// opens.
		/// </summary>
		private void Popup_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
		{
			foreach (BarItemLink link in (sender as PopupMenu).ItemLinks)
			{
				var cmd = link.Item.Tag as ICommand;
				ServiceManager.Commands.UpdateCommand(cmd, null);
				link.Item.Enabled = cmd.Enabled;
				link.Visible = cmd.Visible;
			}
		}

		private void OnMenuItemClick(object sender, ItemClickEventArgs e)
		{
			var command = (ICommand)e.Item.Tag;
			ServiceManager.Commands.InvokeCommand(command, null);
		}

		/// <summary>
		/// Link i is the button for view i, because InitMenu adds the view buttons first and in
		/// provider order. Hide is disabled while the main view is active.
		/// </summary>
		private void popupMenu_BeforePopup(Object sender, System.ComponentModel.CancelEventArgs e)
		{
			for (int i = 0; i < _provider.Views.Count; i++)
			{
				IDocumentView view = (IDocumentView)_barPopupMenu.ItemLinks[i].Item.Tag;
				((DevExpress.XtraBars.BarButtonItem)_barPopupMenu.ItemLinks[i].Item).Down = view == this.ActiveView;
			}

			foreach (BarItemLink link in _barPopupMenu.ItemLinks)
			{
				// Finds the Hide item by its caption.
				if (link.Item.Caption == ShellSR.HideCmdText)
				{
					link.Item.Enabled = this.ActiveView != MainView;
					break;
				}
			}
		}

		private void buttonView_ItemClick(object sender, ItemClickEventArgs e)
		{
			this.ChangeActiveDocumentView((IDocumentView)e.Item.Tag, activateDocumentWindow: true);
		}

		private void buttonHide_ItemClick(object sender, ItemClickEventArgs e)
		{
			this.HideDocumentView(this.ActiveView);
		}

		/// <summary>
		/// Only marks every view visible; a view's control is created later, when that view is
		/// activated.
		/// </summary>
		private void buttonShowAll_ItemClick(object sender, ItemClickEventArgs e)
		{
			foreach (IDocumentView documentView in _provider.Views)
			{
				documentView.Visible = true;
			}
		}

		/// <summary>
		/// Wired to CheckedChanged and acting only on the button that became checked, so the radio
		/// partner being unchecked does not trigger a second layout change.
		/// </summary>
		private void ChangeLayoutButtonClick(object sender, ItemClickEventArgs e)
		{
			if (((DevExpress.XtraBars.BarCheckItem)sender).Checked)
			{
				if (sender == _btChangeLayoutToClassic)
				{
					Layout = ViewLayout.Classic;
				}
				else
				{
					Layout = ViewLayout.Splitted;
				}
			}
		}

		private void btAddView_ItemClick(object sender, ItemClickEventArgs e)
		{
			this._barPopupMenu.ShowPopup(MousePosition, e.Link);
		}

		#endregion Event Handlers

		#region Component Designer generated code

		/// <summary>
		/// With Horizontal false, Panel1 sits above Panel2, and only Panel1 is shown at first. The
		/// panel Enter, splitter and paint handlers wired here are removed again in Finish.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this._splitContainer = new DevExpress.XtraEditors.SplitContainerControl();
			this._barManager = new Devart.Shell.UI.XtraBars.DBarManager(this.components);
			this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			((System.ComponentModel.ISupportInitialize)(this._splitContainer)).BeginInit();
			this._splitContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._barManager)).BeginInit();
			this.SuspendLayout();
			// 
			// _splitContainer
			// 
			this._splitContainer.CollapsePanel = DevExpress.XtraEditors.SplitCollapsePanel.Panel2;
			this._splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this._splitContainer.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.None;
			this._splitContainer.Horizontal = false;
			this._splitContainer.Location = new System.Drawing.Point(0, 0);
			this._splitContainer.Name = "splitContainer";
			this._splitContainer.Panel1.Enter += new System.EventHandler(this.Panel_Enter);
			this._splitContainer.Panel2.Enter += new System.EventHandler(this.Panel_Enter);
			this._splitContainer.Panel1.Name = "Panel1";
			this._splitContainer.Panel2.Name = "Panel2";
			this._splitContainer.PanelVisibility = DevExpress.XtraEditors.SplitPanelVisibility.Panel1;
			this._splitContainer.Size = new System.Drawing.Size(815, 469);
			this._splitContainer.SplitterPosition = 196;
			this._splitContainer.TabIndex = 0;
			this._splitContainer.SplitterPositionChanged += new System.EventHandler(this.OnSplitterPositionChanged);
			this._splitContainer.Paint += new System.Windows.Forms.PaintEventHandler(this._splitContainer_Paint);
			// 
			// _barManager
			// 
			this._barManager.Controller.AppearancesBar.Bar.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
			this._barManager.AllowCustomization = false;
			this._barManager.DockControls.Add(this.barDockControlBottom);
			this._barManager.DockControls.Add(this.barDockControlTop);
			this._barManager.DockControls.Add(this.barDockControlLeft);
			this._barManager.DockControls.Add(this.barDockControlRight);
			this._barManager.Form = this;
			this._barManager.MaxItemId = 0;
			// 
			// barDockControlBottom
			// 
			this.barDockControlBottom.AutoSize = true;
			this.barDockControlBottom.CausesValidation = false;
			this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.barDockControlBottom.Location = new System.Drawing.Point(0, 469);
			this.barDockControlBottom.Manager = this._barManager;
			this.barDockControlBottom.Name = "barDockControlBottom";
			this.barDockControlBottom.Size = new System.Drawing.Size(815, 0);
			// 
			// barDockControlTop
			// 
			this.barDockControlTop.AutoSize = true;
			this.barDockControlTop.CausesValidation = false;
			this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
			this.barDockControlTop.Manager = this._barManager;
			this.barDockControlTop.Name = "barDockControlTop";
			this.barDockControlTop.Size = new System.Drawing.Size(815, 0);
			// 
			// barDockControlLeft
			// 
			this.barDockControlLeft.CausesValidation = false;
			this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
			this.barDockControlLeft.Manager = this._barManager;
			this.barDockControlLeft.Size = new System.Drawing.Size(0, 469);
			// 
			// barDockControlRight
			// 
			this.barDockControlRight.CausesValidation = false;
			this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
			this.barDockControlRight.Location = new System.Drawing.Point(815, 0);
			this.barDockControlRight.Manager = this._barManager;
			this.barDockControlRight.Size = new System.Drawing.Size(0, 469);
			// 
			// DocumentHostControl
			// 
			this.Controls.Add(this._splitContainer);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Name = "DocumentHostControl";
			this.Size = new System.Drawing.Size(815, 469);
			((System.ComponentModel.ISupportInitialize)(this._splitContainer)).EndInit();
			this._splitContainer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this._barManager)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion Component Designer generated code
	}
}
