/*
 * Wraps a tool window so it can be hosted in one of two ways: as Content in the docking manager
 * while linkable, or as a tab page in the tabbed groups while unlinked. The constructor wraps an
 * empty placeholder Control in a Content and registers it with the manager. It also appends the
 * window to the end of a chain of windows that share the same reference id, linked through _owner
 * and _clone. The real hosted control is built lazily by CreateControl from a module the first
 * time the placeholder becomes visible or HostedControl is read. Release and CreateTabPage move
 * the placeholder between docking and a tab page. Docking show/close events are turned into a
 * WindowVisibility according to the active UI contexts.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Docking;
using Crownwood.DotNetMagic.Controls;
using Devart.Shell;
using TabPage = Crownwood.DotNetMagic.Controls.TabPage;

#region sealed class DockedToolWindow
sealed internal class DockedToolWindow : TabPageWindow, IDockableWindow
{
	#region Constructors
	/// <summary>
	/// Without a docking manager no Content, delegates or manager handlers are created, so _content
	/// stays null.
	/// </summary>
	public DockedToolWindow(ShellWindowManager windowManager, Guid referenceId, string title, Image icon)
		: base(windowManager)
	{
		_referenceServiceId     =  Guid.Empty;
		_linkable               =  true;
		_manager                =  (DockingManager)windowManager.GetDockingManager();
		_id                     =  referenceId;
		_floatingFormIcon       =  icon;
		if (_manager != null)
		{
			_controlActivated            =  new EventHandler(ControlActivatedHandler);
			_controlFloatingSizeChanged  =  new EventHandler(ControlFloatingSizeChangedHandler);
			// Empty placeholder that CreateControl later fills with the hosted control;
			// control_GotFocus passes its focus on to that hosted control.
			var control            =  new Control();
			control.TabStop         =  false;
			control.GotFocus += new System.EventHandler(control_GotFocus);
			control.VisibleChanged			+= new System.EventHandler(control_VisibleChanged);
			_content                =  new Content(_manager, control, title);
			_content.PropertyChanged += new Content.PropChangeHandler(_content_PropertyChanged);

			// The "B" format gives the 32 hex digits with hyphens inside braces; it is then
			// uppercased to form the content's unique name.
			_content.UniqueName     =  referenceId.ToString("B").ToUpper();
			if (icon != null)
			{
				_content.ImageList    =  windowManager.GetToolImages();
				windowManager.GetToolImages().Images.Add(icon);
				// The icon is appended to the shared tool image list, so its index is the last
				// one; with 5 images already there, the index becomes 5.
				_content.ImageIndex   =  windowManager.GetToolImages().Images.Count - 1;
			}
			_manager.Contents.Add(_content);
			_manager.ContentShown += new DockingManager.ContentHandler(_manager_ContentShownOrClosed);
			_manager.ContentClosed += new DockingManager.ContentHandler(_manager_ContentShownOrClosed);
			_content.Tag            =  this;
		}
		// Finds the first window with the same Id, walks to the tail of its clone chain and
		// appends this window. For an existing chain A→B, a new C makes B._clone = C and C._owner
		// = B, so _owner is the direct predecessor.
		DockedToolWindow owner = null;
		foreach (IWindow win in windowManager)
		{
			if (win is IToolWindow && ((IToolWindow)win).Id == referenceId)
			{
				owner = win as DockedToolWindow;
				break;
			}
		}
		if (owner != null)
		{
			while (owner._clone != null)
				owner = owner._clone;
			owner._clone = this;
			_owner = owner;
		}
	}

	/// <summary>
	/// The service id is what CreateControl uses to load the module that builds the hosted control.
	/// </summary>
	public DockedToolWindow(ShellWindowManager windowManager, Guid referenceId, Guid serviceId, string title, Image icon)
		: this(windowManager, referenceId, title, icon)
	{
		_referenceServiceId   =  serviceId;
	}
	#endregion Constructors

	#region Methods
	public override void  Dispose()
	{
		// The hosted control's events are detached and its Window link is cleared before it is
		// disposed. The manager handlers are removed with new delegates, which match by target and
		// method.
		ReleaseWindow();
		if (_toolWindowControl != null)
		{
			((IToolWindowControl)_toolWindowControl).Window                 =  null;
			((IToolWindowControl)_toolWindowControl).Activated             -=  _controlActivated;
			((IToolWindowControl)_toolWindowControl).FloatingSizeChanged   -=  _controlFloatingSizeChanged;
			_toolWindowControl.Dispose();
			_toolWindowControl                                       =  null;
		}
		if (_floatingFormIcon != null)
		{
			_floatingFormIcon.Dispose();
			_floatingFormIcon =  null;
		}
		// Manager handlers exist only for a window created with a docking manager.
		if (_manager != null)
		{
			_manager.ContentShown -= new DockingManager.ContentHandler(_manager_ContentShownOrClosed);
			_manager.ContentClosed -= new DockingManager.ContentHandler(_manager_ContentShownOrClosed);
		}
		_manager                                                                          =  null;
		_tabPage                                                                =  null;
		_id                                                                     =  Guid.Empty;
		_content                                                                =  null;
		GC.SuppressFinalize(this);
	}

	void IDisposable.Dispose()
	{
		Dispose();
	}

	#endregion Methods

	#region Names properties
	#region Title
	public override string GetTitle()
	{
		return _content.Title;
	}

	public override void SetTitle(string value)
	{
		_content.Title = value;
	}
	#endregion Title
	#region Visible
	/// <summary>
	/// Dockable windows report the Content's visibility; other windows count as visible while their
	/// tab page has a parent.
	/// </summary>
	public override bool IsVisible()
	{
		if (IsDockable())
			return _content != null && _content.Visible;
		return _tabPage != null && _tabPage.Parent != null;
	}

	public override void SetVisible(bool value)
	{
		// Does nothing if the window is already in the requested state or has no docking manager.
		if (Visible != value && _manager != null)
		{
			if (IsDockable())
			{
				if (value)
					_manager.ShowContent(_content);
				else
					_manager.HideContent(_content);
				return;
			}
			if (value)
				CreateTabPage();
			else
				Release();
		}
	}
	#endregion Visible
	#region AutoHides
	bool IToolWindow.AutoHides
	{
		get
		{
			if (IsDockable() && _content != null)
				return _content.IsAutoHidden;
			return false;
		}
		set
		{
			// The manager only offers a toggle, so it is called only when the current auto-hide
			// state differs from the requested one.
			if (_content != null && IsDockable() && _content.IsAutoHidden != value)
				_manager.ToggleContentAutoHide(_content);
		}
	}
	#endregion AutoHides
	#region Icon
	Image IToolWindow.Icon
	{
		get {return _floatingFormIcon;}
	}
	#endregion Icon
	#region Id
	Guid IToolWindow.Id
	{
		get {return _id;}
	}
	#endregion Id
	#region IsControlCreated
	bool IToolWindow.IsControlCreated
	{
		get {return _toolWindowControl != null;}
	}
	#endregion IsControlCreated
	#region IsCreating
	private bool IsCreating = false;
	#endregion
	#region IsFloating
	bool IToolWindow.IsFloating
	{
		get {return _content != null && !_content.IsDocked;}
		set
		{

		}
	}
	#endregion IsFloating
	#region HostedControl
	Control IToolWindow.HostedControl
	{
		get
		{
			// Reading this property triggers lazy creation; the result stays null if creation
			// failed.
			CreateControl();
			return _toolWindowControl;
		}
	}
	#endregion HostedContro
	#region Suspended
	public bool IsSuspended()
	{
		return _suspended;
	}
	bool IDockableWindow.IsSuspended()
	{
		return this.IsSuspended();
	}
	public void SetSuspended(bool value)
	{
		_suspended = value;
	}
	void IDockableWindow.SetSuspended(bool value)
	{
		this.SetSuspended(value);
	}
	#endregion Suspended
	#region Linkable
	bool IToolWindow.Linkable
	{
		get {return _linkable;}
		set
		{
			if (_linkable != value && _manager != null)
			{
				// Visibility and active state are captured before the content is moved so that
				// both can be restored afterwards.
				bool	      visible	          =  Visible;
				bool	      topWindow         =  _windowManager.ActiveWindow == this;

				// A counter rather than a flag, so nested suppressions add up; the finally block
				// always undoes this increment.
				_manager.SurpressVisibleEvents +=  1;
				try
				{
					//remove our content from the list so
					//it is not controlled by the IDE
					if (_linkable)
						_manager.Contents.Remove(_content);
					else
					{
						// Release runs while _linkable is still false, so it takes the tab-page
						// path. Dock is then reset from the Fill that CreateTabPage set, and the
						// content is handed back to the manager.
						Release();
						_content.Control.Dock  =  DockStyle.None;
						_manager.Contents.Add(_content);
					}
					// Updated before the visibility is restored, so the restore runs in the new
					// mode.
					_linkable     =  value;
					if (visible)
						Visible     =  true;
				}
				finally
				{
					_manager.SurpressVisibleEvents -= 1;
				}
				if (topWindow)
					Activate();
			}
		}
	}
	#endregion Linkable
	#region ModuleId
	public Guid GetModuleId()
	{
		return _referenceServiceId;
	}
	#endregion ModuleId
	#region FullCaption
	string IToolWindow.FullCaption
	{
		get
		{
			if (_content != null)
				return _content.FullTitle;
			return string.Empty;
		}
		set
		{
			if (_content != null)
			{
				_content.FullTitle			=  value;
			}
		}
	}
	#endregion FullCaption
	#region Suppressed
	internal bool IsSuppressed()
	{
		return _suppressed;
	}
	internal void SetSuppressed(bool value)
	{
		_suppressed = value;
	}
	#endregion Suppressed
	#region Content
	internal Content GetContent()
	{
		return _content;
	}
	#endregion Content
	#region Manager
	public DockingManager GetDockingManager()
	{
		return _manager;
	}
	#endregion Manager
	#region UniqueName
	public string GetUniqueName()
	{
		if (_content != null)
			return _content.UniqueName;
		return string.Empty;
	}

	string IDockableWindow.GetUniqueName()
	{
		return this.GetUniqueName();
	}
	#endregion UniqueName
	#region Owner
	public DockedToolWindow GetLeader()
	{
		return _owner;
	}
	#endregion Owner
	#region Clone
	public DockedToolWindow GetNextWindow()
	{
		return _clone;
	}
	#endregion Clone
	#region Visibility
	WindowVisibility IToolWindow.Visibility
	{
		get
		{
			return _content.Visibility;
		}
		set
		{
			_content.Visibility  =  value;
		}
	}
	#endregion Visibility
	#endregion Names properties

	#region Methods
	/// <summary>
	/// If another window is active, dockable windows are shown, and only if that worked, slid out
	/// from auto-hide, brought to front, focused and recorded as active; otherwise the active
	/// window is cleared. Non-dockable windows get a tab page first. An already active window is
	/// only refocused.
	/// </summary>
	public override void ActivateWindow()
	{
		if (_windowManager.ActiveWindow != this)
		{
			if (IsDockable())
			{
				Visible = true;
				if (Visible)
				{
					ShowAutoHidePage(true);
					_content.BringToFront();
					InternalActivate();
					_windowManager.ActiveWindow = this;
				}
				else
					_windowManager.ActiveWindow = null;
			}
			else
			{
				if (!Visible)
					CreateTabPage();
				if (Visible)
					base.Activate();
			}
		}
		else
			InternalActivate();
	}

	/// <summary>
	/// Hovering over the auto-hide stub reveals the window without the click that would activate
	/// it. Windows that are not auto-hidden fall back to the base ShowNoActivate.
	/// </summary>
	public override void ShowWithoutActivating()
	{
		if (!ShowAutoHidePage(false))
			base.ShowNoActivate();
	}

	public override void Close()
	{
		IToolWindowControl toolWindowControl = _toolWindowControl as IToolWindowControl;
		// The hosted control can veto closing by returning false from OnToolWindowClosing.
		if (toolWindowControl != null && !toolWindowControl.OnToolWindowClosing())
			// Return and don't close
			return;

		//remove the control from the tab page
		Release();

		// Unlinks this window from its clone chain, so A↔B↔C becomes A↔C when B closes. Only
		// chained windows are removed from the window manager; a standalone window is only
		// released and can be shown again.
		if (_owner != null || _clone != null)
		{
			if (_owner != null)
				_owner._clone = _clone;
			if (_clone != null)
				_clone._owner = _owner;
			_windowManager.RemoveWindow(this);
		}

		if (toolWindowControl != null)
			toolWindowControl.OnToolWindowClosed();
	}
	void IWindow.Close()
	{
		Close();
	}

	/// <summary>
	/// The tab page is released while the window is still unlinked. Dock is reset from Fill, and
	/// the content is added hidden, with visible events suppressed during the add.
	/// </summary>
	public void LinkToDocking()
	{
		if (_linkable)
			return;

		Release();

		_linkable = true;
		_content.Control.Dock  =  DockStyle.None;
		_content.Visible       =  false;
		_manager.SurpressVisibleEvents += 1;
		_manager.Contents.Add(_content);
		_manager.SurpressVisibleEvents -= 1;
	}

	/// <summary>
	/// Release runs while the window is still linkable, so the content is hidden in the manager
	/// before it is removed from Contents.
	/// </summary>
	public void UnlinkFromDocking()
	{
		if (!_linkable)
			return;
		_manager.SurpressVisibleEvents += 1;
		Release();
		_manager.Contents.Remove(_content);
		_manager.SurpressVisibleEvents -= 1;

		_linkable = false;
	}

	/// <summary>
	/// Linked windows just hide their Content. Unlinked, visible windows have the placeholder
	/// detached, their tab page destroyed and are dropped from the recent-window list.
	/// </summary>
	private void Release()
	{
		if (_linkable)
		{
			_manager.HideContent(_content);
			return;
		}

		if (!Visible)
			return;

		if (_toolWindowControl != null)
			_tabPage.Controls.Remove(_content.Control);

		DestroyTabPage();
		_windowManager.RemoveRecentWindow(this);
	}

	/// <summary>
	/// Reuses an existing tab page. A new one takes its title and image from the Content. The
	/// placeholder fills the page, and the page is inserted at index 0, the first tab of the active
	/// leaf.
	/// </summary>
	private void CreateTabPage()
	{
		if (_tabPage == null)
		{
			_tabPage = new TabPage(_content.FullTitle);
			_tabPage.Tag = this;
			_tabPage.Font = CommandBarFontCache.MainWindowFont;
			_tabPage.ImageList = _content.ImageList;
			_tabPage.ImageIndex = _content.ImageIndex;
			InitializeTabPage();
		}
		CreateControl();

		_tabPage.Controls.Add(_content.Control);
		_content.Control.Visible  =  true;
		_content.Control.Dock     =  DockStyle.Fill;
		_content.Control.Refresh();
		GetTabbedGroups().ActiveLeaf.TabPages.Insert(0, _tabPage);
		GetTabbedGroups().Visible = true;
	}

	/// <summary>
	/// Once creation has failed, _creationFailed stops any retry. IsCreating makes re-entrant calls
	/// made during creation return early. The thread check sits outside the try, so that exception
	/// reaches the caller.
	/// </summary>
	private void CreateControl()
	{
		if (_toolWindowControl == null && !_creationFailed)
		{
			if (IsCreating)
				return;
			if (ServiceManager.SyncInvoke.InvokeRequired)
				throw new System.InvalidOperationException("Cross-thread operation not valid: Cannot create ToolWindow Control from alternative thread.");

			IsCreating = true;
			try
			{
				// Only a window created with a service id loads a module here; a missing module or
				// a null control throws into the catch below.
				if (_referenceServiceId != Guid.Empty)
				{
					IModule module = ServiceManager.Modules.LoadModule(_referenceServiceId);
					if (module == null)
						throw new OperationAbortedException();

					_toolWindowControl = (Control)module.CreateToolWindowControl(_id);
					if (_toolWindowControl == null)
						throw new MessageException(
							string.Format(System.Globalization.CultureInfo.CurrentCulture, 
								"Failed to initialize tool window \"{0}\".", Caption));
				}
				_toolWindowControl.TabStop = true;
				IToolWindowControl tcw        =  _toolWindowControl as IToolWindowControl;
				tcw.Window                    =  this;
				tcw.Activated                +=  _controlActivated;
				tcw.FloatingSizeChanged      +=  _controlFloatingSizeChanged;

				_toolWindowControl.Dock = DockStyle.Fill;

				// The placeholder is named after the hosted control, e.g. a control named "Output"
				// gives "ccOutput".
				_content.Control.Name = "cc" + _toolWindowControl.Name;
				_content.Control.Controls.Add(_toolWindowControl);
			}
			catch (Exception e)
			{
				// Errors are reported, not rethrown, and the failure is remembered so later calls
				// skip creation.
				ServiceManager.HandleException(this, e);
				_creationFailed = true;
			}
			finally
			{
				IsCreating = false;
			}
		}
	}

	/// <summary>
	/// Content inside a docking window tells that window its first detail got focus. A non-dockable
	/// window gets a tab page if needed and is activated. A dockable window without a parent window
	/// does nothing.
	/// </summary>
	private void InternalActivate()
	{
		if (_content.ParentWindowContent != null)
		{
			_content.ParentWindowContent.WindowDetailGotFocus(_content.ParentWindowContent.WindowDetails[0]);
		}
		else
			if (!IsDockable())
			{
				if (!Visible)
					CreateTabPage();

				base.Activate();
			}
	}

	/// <summary>
	/// Returns false unless the window is auto-hidable and its Content has both a stub and a page
	/// in the auto-hide panel. click chooses between simulating a click on the page and a hover
	/// over it.
	/// </summary>
	private bool ShowAutoHidePage(bool click)
	{
		if (!IsAutoHidable() || _content == null || _content.AutoHidePanel == null)
			return false;

		TabStub stub = _content.AutoHidePanel.TabStubForContent(_content);
		TabPage page = _content.AutoHidePanel.TabPageForContent(_content);
		if (stub == null || page == null)
			return false;

		if (click)
			_content.AutoHidePanel.OnPageClicked(stub, stub.TabPages.IndexOf(page));
		else
			_content.AutoHidePanel.OnPageOver(stub, stub.TabPages.IndexOf(page));
		return true;
	}
	#endregion Methods

	#region Event handlers
	private void control_GotFocus(object sender, EventArgs e)
	{
		// Set the focus to the first control inside control
		if (_toolWindowControl != null  &&  _toolWindowControl.IsHandleCreated)
			_toolWindowControl.Focus();
	}

	/// <summary>
	/// Lazy creation trigger: the first time the placeholder becomes visible, unless the layout is
	/// shutting down or the window manager is disposing. The control is then told it was activated,
	/// unless this is already the active window.
	/// </summary>
	private void control_VisibleChanged(object sender, EventArgs e)
	{
		Control c =  sender as Control;
		if (!LayoutManager.IsShuttingDown() && c.Visible && !_windowManager.IsDisposing() && _toolWindowControl == null)
		{
			CreateControl();
			IToolWindowControl tcw    =  _toolWindowControl as IToolWindowControl;
			if (tcw != null && c.Visible && _windowManager.ActiveWindow != this && !LayoutManager.IsShuttingDown())
				tcw.OnToolWindowActivated();
		}
	}

	/// <summary>
	/// Ignored while suppressed or for another window's content. A hidden window becomes Hidden.
	/// Otherwise it becomes Visible if any active UI context lists it among its tool windows, and
	/// AutoHide if none does.
	/// </summary>
	void _manager_ContentShownOrClosed(Content c, EventArgs e)
	{
		if (!_suppressed && c == _content)
		{
			bool visible = false;
			IUIContextCollection contexts = ServiceManager.UIContexts.ActiveContexts;
			if (!this.Visible)
				SetVisibility(WindowVisibility.Hidden);
			else
			{
				foreach (IUIContext uic in contexts)
				{
					visible = false;
					for (int i = 0; i < uic.ToolWindows.Count; i++)
					{
						if (uic.ToolWindows[i] == this)
						{
							visible = true;
							break;
						}
					}
					if (visible)
						break;
				}
				if (visible)
					SetVisibility(WindowVisibility.Visible);
				else
					SetVisibility(WindowVisibility.AutoHide);
			}
		}
	}

	private void ControlActivatedHandler(object sender, EventArgs e)
	{
		if (_windowManager.ActiveWindow != this)
			InternalActivate();
	}

	private void ControlFloatingSizeChangedHandler(object sender, EventArgs e)
	{
		IToolWindowControl tcw = sender as IToolWindowControl;
		if (tcw != null)
		{
			// Size.Empty means the control reports no floating size, so no resize is done.
			if (tcw.FloatingSize == Size.Empty)
				return;
			((WindowManager)_windowManager).ResizeFloatingToolWindow(this, tcw.FloatingSize);
		}
	}
	#endregion Event handlers

	private void _content_PropertyChanged(Content c, Content.Property prop)
	{
		// Only FullTitle changes matter, and only while a tab page exists: the clipped tab title,
		// caption, tooltip and window list are refreshed.
		if (_tabPage != null)
			if (prop == Content.Property.FullTitle)
			{
				_tabPage.Title = InstanceCounter.ClipText(c.FullTitle, GetTabbedGroups());
				Caption       =  c.FullTitle;
				_tabPage.ToolTip = c.FullTitle;
				_windowManager.GetHost().RefreshWindowList();
			}
	}

	#region Fields
	private DockingManager      _manager;
	private Guid                _id;
	private Control             _toolWindowControl;
	private Guid                _referenceServiceId;
	private Content             _content;
	/// <summary>
	/// True while _content belongs to the docking manager's Contents; false while the window lives
	/// in a tab page.
	/// </summary>
	private bool                _linkable;
	private EventHandler        _controlFloatingSizeChanged;
	private EventHandler        _controlActivated;
	/// <summary>
	/// Direct predecessor and successor in the chain of windows sharing the same reference id.
	/// </summary>
	private DockedToolWindow    _owner;
	private DockedToolWindow    _clone;
	private bool                _creationFailed;
	private bool                _suspended;
	private Image               _floatingFormIcon;
	/// <summary>
	/// Set through SetSuppressed; while true, docking show/close events do not change the
	/// visibility.
	/// </summary>
	private bool                _suppressed;
	#endregion Fields
}
#endregion class DockedToolWindow
