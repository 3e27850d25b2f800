/*
 * Wraps one tool window so it can live either inside the docking manager as a Content, or, when
 * not linkable, as a TabPage inserted into the active leaf of ToolWindows. A placeholder Control
 * is built up front, and the real hosted control is created lazily by CreateToolWindowControl,
 * from the module or when the placeholder first becomes visible. Visible, Close, Link, Unlink and
 * the Linkable setter all route through CreateWindowDetails and DestroyWindowDetails, which branch
 * on _linkable. Windows sharing the same id are chained through _prevInstance and _nextInstance.
 * Only chained instances are removed from the service when closed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Utils;
using System.Diagnostics;
using Devart.Shell.Studio;
using Crownwood.DotNetMagic.Docking;
using TabPage = Crownwood.DotNetMagic.Controls.TabPage;

/// <summary>
/// A tool window hosted by the docking manager.
/// </summary>
internal sealed class DockedToolWindow : WindowBase, IStudioToolWindow
{
	#region Constructors

	/// <summary>
	/// Registration with the docking manager happens only when studio supplies one. Without it the
	/// window has no Content, and members that dereference _content need a non-null manager.
	/// </summary>
	public DockedToolWindow(StudioWindowService studio, Guid id, string caption, Image icon)
		: base(studio)
	{
		_moduleId = Guid.Empty;
		_linkable = true;
		_dockingManager = (DockingManager)studio.DockingManager;
		_id = id;
		_icon = icon;

		if (_dockingManager != null)
		{
			_onActivatedHandler = new EventHandler(OnActivatedHandler);
			_floatingSizeChangedHandler = new EventHandler(OnFloatingSizeChanged);

			// The placeholder stays empty until CreateToolWindowControl adds the module's control
			// into it. Its GotFocus forwards focus to that control, and its VisibleChanged
			// triggers the lazy creation.
			Control topLevelControl = new Control();
			topLevelControl.TabStop = false;

			topLevelControl.GotFocus += new EventHandler(HostedControl_GotFocus);
			topLevelControl.VisibleChanged += new EventHandler(TopLevelControl_VisibleChanged);

			_content = new Content(_dockingManager, topLevelControl, caption);
			_content.PropertyChanged += new Content.PropChangeHandler(OnContentPropertyChanged);

			// The "B" format puts the Guid in braces, and ToUpper makes the unique name
			// case-stable, for example {0A1B...}.
			_content.UniqueName = id.ToString("B").ToUpper();
			if (icon != null)
			{
				// The icon is appended to the studio's shared ImageList, so its index is the last
				// slot, Count - 1, at the moment of adding.
				_content.ImageList = studio.ImageList;
				studio.ImageList.Images.Add(icon);
				_content.ImageIndex = studio.ImageList.Images.Count - 1;
			}

			// Add the content to manager
			_dockingManager.Contents.Add(_content);

			// Hook event so we know when it has been "shown"
			_dockingManager.ContentShown += new DockingManager.ContentHandler(OnContentShownOrClosed);
			// Hook event so we know when it has been "closed"
			_dockingManager.ContentClosed += new DockingManager.ContentHandler(OnContentShownOrClosed);

			// Hook into the tag property of the visual object for faster lookup
			_content.Tag = this;
		}

		// The first window in studio with the same id is found, and then its _nextInstance links
		// are walked to the tail, so this new instance is appended after the last one and the
		// chain stays in creation order.
		DockedToolWindow prevWindow = null;
		foreach (IWindow window in studio)
			if (window is IToolWindow && ((IToolWindow)window).Id == id)
			{
				prevWindow = window as DockedToolWindow;
				break;
			}
		if (prevWindow != null)
		{
			while (prevWindow._nextInstance != null)
				prevWindow = prevWindow._nextInstance;

			prevWindow._nextInstance = this;
			_prevInstance = prevWindow;
		}
	}


	/// <summary>
	/// Same as the other constructor, but the module id is assigned after it.
	/// CreateToolWindowControl can then load the module that builds the hosted control.
	/// </summary>
	public DockedToolWindow(StudioWindowService studio, Guid id, Guid moduleId, string caption, Image icon)
		: this(studio, id, caption, icon)
	{
		_moduleId = moduleId;
	}

	#endregion

	#region IDisposable Members

	/// <summary>
	/// Detaches from the hosted control before disposing it, so it no longer references this window
	/// or raises into its handlers. It also unhooks the manager events, which is possible because
	/// delegates compare equal by target and method. The icon given to the constructor is disposed
	/// too.
	/// </summary>
	public override void Dispose()
	{
		OnDisposing();

		if (_toolWindowControl != null)
		{
			((IToolWindowControl)_toolWindowControl).Window = null;
			((IToolWindowControl)_toolWindowControl).Activated -= _onActivatedHandler;
			((IToolWindowControl)_toolWindowControl).FloatingSizeChanged -= _floatingSizeChangedHandler;

			_toolWindowControl.Dispose();
			_toolWindowControl = null;
		}

		if (_icon != null)
		{
			_icon.Dispose();
			_icon = null;
		}

		if (_dockingManager != null)
		{
			_dockingManager.ContentShown -= new DockingManager.ContentHandler(OnContentShownOrClosed);
			_dockingManager.ContentClosed -= new DockingManager.ContentHandler(OnContentShownOrClosed);
		}

		_dockingManager = null;
		_tabPage = null;
		_id = Guid.Empty;
		_content = null;

		GC.SuppressFinalize(this);
	}

	void IDisposable.Dispose()
	{
		Dispose();
	}

	#endregion

	#region IToolWindow Members

	public override string Caption
	{
		get { return _content.Title; }
		set { _content.Title = value; }
	}

	/// <summary>
	/// In the Crownwood-linked case visibility is the Content's own flag. Otherwise the window
	/// counts as visible only while its tab page is parented in a tab control.
	/// </summary>
	public override bool Visible
	{
		get
		{
			if (LinkedToCrownwood)
				return (_content != null) && _content.Visible;
			else
				return (_tabPage != null) && (_tabPage.Parent != null);
		}
		set
		{
			// Nothing happens when the state already matches or there is no docking manager. This
			// keeps repeated assignments from hiding content twice or re-inserting the tab page.
			if (Visible != value && _dockingManager != null)
			{
				if (LinkedToCrownwood)
				{
					if (value)
						_dockingManager.ShowContent(_content);
					else
						_dockingManager.HideContent(_content);
				}
				else
				{
					if (value)
						CreateWindowDetails();
					else
						DestroyWindowDetails();
				}
			}
		}
	}

	bool IToolWindow.AutoHides
	{
		// Always false when not linked to Crownwood or when there is no Content. The setter
		// toggles only if the current auto-hide state differs from the requested one.
		get { return LinkedToCrownwood && ((_content != null) ? (_content.IsAutoHidden) : (false)); }
		set
		{
			if (_content != null && LinkedToCrownwood && _content.IsAutoHidden != value)
				_dockingManager.ToggleContentAutoHide(_content);
		}
	}

	Image IToolWindow.Icon
	{
		get { return _icon; }
	}

	Guid IToolWindow.Id
	{
		get { return _id; }
	}

	bool IToolWindow.IsControlCreated
	{
		get { return _toolWindowControl != null; }
	}

	bool IToolWindow.IsFloating
	{
		get { return (_content != null) && (!_content.IsDocked); }
		// Setting is not supported here. Debug builds trigger an assertion.
		set { Debug.Assert(false); }
	}

	Control IToolWindow.HostedControl
	{
		// Creates the control on first access. If there is no module id or creation failed, the
		// result is null.
		get { CreateToolWindowControl();return _toolWindowControl; }
	}

	bool IStudioToolWindow.ForceTabbedOnLoad
	{ 
		get { return _forceTabbedOnLoad; }
		set { _forceTabbedOnLoad = value; }
	}

	bool IToolWindow.Linkable
	{
		get { return _linkable; }
		set
		{
			// Switches hosting mode while SurpressVisibleEvents is raised. The try/finally
			// guarantees the counter is decremented even if the Contents update throws. Visibility
			// and activation are captured first and restored afterwards, with activation placed
			// after the counter drops.
			if (_linkable != value && _dockingManager != null)
			{
				bool wasVisible = Visible;
				bool wasActive = Service.ActiveWindow == this;

				_dockingManager.SurpressVisibleEvents++;
				try
				{
					// _linkable still holds the old value here. True means the window is leaving
					// the docking manager; false means its tab page is torn down and the Content
					// is re-added with Dock reset from Fill.
					if (_linkable)
						_dockingManager.Contents.Remove(_content);
					else
					{
						DestroyWindowDetails();
						_content.Control.Dock = DockStyle.None;
						_dockingManager.Contents.Add(_content);
					}

					_linkable = value;

					if (wasVisible)
						Visible = true;
				}
				finally
				{
					_dockingManager.SurpressVisibleEvents--;
				}

				if (wasActive)
					Activate();
			}
		}
	}

	public Guid GetModuleId()
	{
		return _moduleId;
	}

	string IToolWindow.FullCaption
	{
		get
		{
			return (_content != null) ? _content.FullTitle : string.Empty;
		}
		set
		{
			if (_content != null)
				_content.FullTitle = value;
		}
	}

	internal bool IsSuppressed()
	{
		return _noClosing;
	}

	internal void SetSuppressed(bool value)
	{
		_noClosing = value;
	}

	internal Content GetContent()
	{
		return _content;
	}

	public DockingManager GetDockingManager()
	{
		return _dockingManager;
	}

	string IStudioToolWindow.UniqueName
	{
		get { return (_content != null) ? _content.UniqueName : string.Empty; }
	}

	/// <summary>
	/// Returns the immediately preceding instance in the same-id chain, not the first one.
	/// </summary>
	public DockedToolWindow GetHeadWindow()
	{
		return _prevInstance;
	}

	public DockedToolWindow GetNextWindow()
	{
		return _nextInstance;
	}

	WindowVisibility IToolWindow.Visibility
	{
		get { return _content.Visibility; }
		set { _content.Visibility = value; }
	}

	#endregion

	#region Base Descendant Members

	/// <summary>
	/// When already active, only the selection is refreshed, and only if focus is requested. In the
	/// Crownwood-linked case the content is shown, slid out if auto-hidden, and brought to front.
	/// If it still isn't visible afterwards, ActiveWindow is cleared. In the other case the tab
	/// page is created when needed, and then the base activation runs.
	/// </summary>
	protected override void ActivateContent(bool setFocus, Control initiator)
	{
		if (Service.ActiveWindow == this)
		{
			if (setFocus)
				DoUpdateSelection();
		}
		else
			if (LinkedToCrownwood)
			{
				Visible = true;
				if (Visible)
				{
					ShowInActiveUIContext(setFocus);
					_content.BringToFront();
					if (setFocus)
					{
						DoUpdateSelection();
						Service.ActiveWindow = this;
					}
				}
				else
					Service.ActiveWindow = null;
			}
			else
			{
				if (!Visible)
					CreateWindowDetails();
				if (Visible)
					base.ActivateContent(setFocus, initiator);
			}
	}

	public override void ShowWithoutActivating()
	{
		// An auto-hidden window is slid out as if hovered. Otherwise it falls back to
		// ShowNoActivate.
		if (!ShowInActiveUIContext(false))
			ShowNoActivate();
	}

	public override void Close()
	{
		// The hosted control can veto closing by returning false from OnToolWindowClosing, in
		// which case nothing changes.
		IToolWindowControl toolWinControl = _toolWindowControl as IToolWindowControl;
		if ((toolWinControl != null) && !toolWinControl.OnToolWindowClosing())
			return;

		// Visibility must be read before DestroyWindowDetails hides the window, since it decides
		// whether context visibilities need recomputing.
		bool toolWinVisible = Visible;

		DestroyWindowDetails();

		if (toolWinVisible)
			if (!LinkedToCrownwood)
				UpdateContextVisibilities();

		// Only windows that are part of a same-id chain are unlinked from it and removed from the
		// service. A single instance stays registered after closing.
		if (_prevInstance != null || _nextInstance != null)
		{
			if (_prevInstance != null)
				_prevInstance._nextInstance = _nextInstance;
			if (_nextInstance != null)
				_nextInstance._prevInstance = _prevInstance;
			Service.Remove(this);
		}

        if (toolWinControl != null)
            toolWinControl.OnToolWindowClosed();
	}

	void IWindow.Close()
	{
		Close();
	}

	public void Link()
	{
		if (!_linkable)
		{
			// Hide the window to remove the content from the grid.
			DestroyWindowDetails();

			// The flag is set before the Content is re-added, and the Content is marked invisible.
			// Re-adding therefore registers it with the manager without showing it; Dock is reset
			// from the Fill used by the tab page.
			_linkable = true;

			_content.Control.Dock = DockStyle.None;
			_content.Visible = false;

			// Add the content back into the docking manager
			_dockingManager.SurpressVisibleEvents++;
			_dockingManager.Contents.Add(_content);
			_dockingManager.SurpressVisibleEvents--;
		}
	}

	public void Unlink()
	{
		if (!_linkable)
			return;

		// The manager's visible events stay suppressed across both the hide and the removal, so
		// removal does not report a visibility change of its own.
		_dockingManager.SurpressVisibleEvents++;

		// Hide it before being removed
		DestroyWindowDetails();

		// Remove the content so that it cannot be docked
		_dockingManager.Contents.Remove(_content);

		_dockingManager.SurpressVisibleEvents--;
		_linkable = false;
	}
	#endregion

	#region Methods

	/// <summary>
	/// When linked, hiding is delegated to the docking manager. When unlinked, the content control
	/// is detached from the tab page and the host is cleared, and then the service is told the
	/// window was hidden. An unlinked window that is already hidden is left alone.
	/// </summary>
	private void DestroyWindowDetails()
	{
		if (_linkable)
		{
			_dockingManager.HideContent(_content);
			return;
		}

		if (!Visible)
			return;

		if (_tabPage != null)
			_tabPage.Controls.Remove(_content.Control);

		ClearHost();
		Service.OnWindowHidden(this);
	}

	private void CreateWindowDetails()
	{
		// The tab page is built once and reused on later shows. Its title, image and tooltip come
		// from the Content.
		if (_tabPage == null)
		{
			_tabPage = new TabPage(_content.FullTitle);
			_tabPage.Tag = this;
			_tabPage.Font = WinUtils.FontTahoma;
			_tabPage.ImageList = _content.ImageList;
			_tabPage.ImageIndex = _content.ImageIndex;
			SetTabPageTooltip();
		}

		CreateToolWindowControl();

		// Attach control to the tabpage
		_tabPage.Controls.Add(_content.Control);
		_content.Control.Visible = true;
		_content.Control.Dock = DockStyle.Fill;

		_content.Control.Refresh();

		// Insert at front
		ToolWindows.ActiveLeaf.TabPages.Insert(0, _tabPage);
		ToolWindows.Visible = true;
	}

	private void CreateToolWindowControl()
	{
		// Returns early when a control exists, when a creation is already in progress
		// (re-entrancy), or when a previous attempt failed. A failure is never retried for this
		// window.
		if (_toolWindowControl != null || _creatingToolWindow || _failedToolWindow)
			return;

		if (ServiceManager.SyncInvoke.InvokeRequired)
			throw new InvalidOperationException("Cross-thread operation not valid: Cannot create ToolWindow Control from alternative thread.");

		_creatingToolWindow = true;
		try
		{
			// Only windows with a module id get a control. The module is loaded, and then asked
			// for the control by window id; a null module aborts the operation, and a null control
			// raises a message naming the caption.
			if (_moduleId != Guid.Empty)
			{
				IModule module;

				module = ServiceManager.Modules.LoadModule(_moduleId);

				if (module == null)
					throw new OperationAbortedException();

				_toolWindowControl = (Control)module.CreateToolWindowControl(_id);
				if (_toolWindowControl == null)
					throw new MessageException(String.Format(System.Globalization.CultureInfo.CurrentCulture, "Failed to initialize tool window \"{0}\".", Caption));
			}

			if (_toolWindowControl == null)
				return;

			((Control)_toolWindowControl).TabStop = true;

			IToolWindowControl toolWinControl = _toolWindowControl as IToolWindowControl;
			toolWinControl.Window = this;
			toolWinControl.Activated += _onActivatedHandler;
			toolWinControl.FloatingSizeChanged += _floatingSizeChangedHandler;

            _toolWindowControl.Dock = DockStyle.Fill;
            // The placeholder is named after the hosted control with a "cc" prefix, for example a
            // control named "Output" gives "ccOutput".
            _content.Control.Name = "cc" + _toolWindowControl.Name;
            _content.Control.Controls.Add(_toolWindowControl);
        }
		catch (Exception e)
		{
			ServiceManager.HandleException(this, e);
			_failedToolWindow = true;
		}
		finally
		{
			_creatingToolWindow = false;
		}
	}

	private void DoUpdateSelection()
	{
		// For docked content, focus is routed through the first window detail of the parent window
		// content. For unlinked windows the tab page is created if needed and passed as the
		// activation initiator.
		if (_content.ParentWindowContent != null)
		{
			_content.ParentWindowContent.WindowDetailGotFocus(_content.ParentWindowContent.WindowDetails[0]);
		}
		else
			if (!LinkedToCrownwood)
			{
				if (!Visible)
					this.CreateWindowDetails();
				base.ActivateContent(true, _tabPage);
			}
	}

	/// <summary>
	/// Obtains the list of active contexts and sets the window visibility
	/// depending on whether one of them contains the window.
	/// </summary>
	private void UpdateContextVisibilities()
	{
		// Suppressed windows keep their current visibility. A hidden window becomes Hidden. A
		// visible one is Active if any active UI context lists it among its tool windows, and
		// Shared otherwise.
		if (_noClosing)
			return;

		bool found = false;
		IUIContextCollection activeContexts = ServiceManager.UIContexts.ActiveContexts;

		if (!Visible)
		{
			VisibilityInternal = WindowVisibility.Hidden;
			return;
		}

		foreach (IUIContext context in activeContexts)
		{
			found = false;
			for (int i = 0; i < context.ToolWindows.Count; i++)
				if (context.ToolWindows[i] == this)
				{
					found = true;
					break;
				}
			if (found)
				break;
		}

		if (found)
			VisibilityInternal = WindowVisibility.Active;
		else
			VisibilityInternal = WindowVisibility.Shared;
	}

	#endregion

	#region Event handlers

	private void HostedControl_GotFocus(object sender, System.EventArgs e)
	{
		if (_toolWindowControl != null && _toolWindowControl.IsHandleCreated)
			_toolWindowControl.Focus();
	}

	/// <summary>
	/// Lazy creation happens only on a change to visible, and never while a layout is loading or
	/// the service is unloading. The control is told it was activated only if it was just created
	/// and this window isn't already the active one.
	/// </summary>
	private void TopLevelControl_VisibleChanged(object sender, EventArgs e)
	{
		if (StudioLayoutManager.IsLoading)
			return;

		Control sndr = (sender as Control);
		if (!sndr.Visible)
			return;
		if (Service.Unloading)
			return;

		if (_toolWindowControl == null)
		{
			CreateToolWindowControl();
			IToolWindowControl toolWinControl = _toolWindowControl as IToolWindowControl;
			if (toolWinControl != null && sndr.Visible && Service.ActiveWindow != this && !StudioLayoutManager.IsLoading)
				toolWinControl.OnToolWindowActivated();
		}
	}

	/// <summary>
	/// The handler is registered on the shared docking manager, so it is raised for every Content.
	/// Only this window's Content is acted on, and not while closing is suppressed.
	/// </summary>
	private void OnContentShownOrClosed(Content content, EventArgs e)
	{
		if (!_noClosing && content == _content)
			UpdateContextVisibilities();
	}

	private void OnActivatedHandler(object sender, System.EventArgs e)
	{
		if (Service.ActiveWindow != this)
			DoUpdateSelection();
	}

	private void OnFloatingSizeChanged(object sender, EventArgs e)
	{
		IToolWindowControl toolWindowControl = sender as IToolWindowControl;
		if (toolWindowControl != null)
		{
			// An empty size is ignored, so only real floating sizes are forwarded to the window
			// service.
			if (toolWindowControl.FloatingSize == Size.Empty)
				return;

            ((WindowService)Service).UpdateToolWindowFloatingSize(this, toolWindowControl.FloatingSize);
		}
	}

	/// <summary>
	/// Returns true only when the Content sits in an auto-hide panel that has both a stub and a
	/// page for it. The click flag chooses between simulating a click on that tab and a hover over
	/// it. Returning false lets callers fall back to a normal show.
	/// </summary>
	private bool ShowInActiveUIContext(bool click)
	{
		if (!IsLinked || _content == null || _content.AutoHidePanel == null)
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
    
	private void OnContentPropertyChanged(Content content, Content.Property property)
	{
		// Only full-title changes matter, and only once the tab page exists. The tab gets a
		// shortened caption computed against ToolWindows, while the full title goes to Caption,
		// the tooltip and the main form caption.
		if (_tabPage != null && property == Content.Property.FullTitle)
		{
			_tabPage.Title = MiscUtils.GetShortCaption(content.FullTitle, ToolWindows);
			Caption = content.FullTitle;
			_tabPage.ToolTip = content.FullTitle;
            Service.MainForm.UpdateCaption();
		}
	}
	#endregion

	#region Fields

	private DockingManager _dockingManager;
	private Guid _moduleId;                    // Module Guid
	private Guid _id;                                // Window Guid
	private Control _toolWindowControl;
	private Content _content;             // Docking content
	private bool _linkable;
	private bool _forceTabbedOnLoad = false;
	private bool _failedToolWindow = false;
	private bool _creatingToolWindow = false;
	private Image _icon;

	/// <summary>
	/// Read and set through IsSuppressed and SetSuppressed. While true, the closed/shown handler
	/// and UpdateContextVisibilities leave visibility untouched.
	/// </summary>
	private bool _noClosing = false;

	/// <summary>
	/// Both links are null for a window with no other instance of the same id.
	/// </summary>
	private DockedToolWindow _prevInstance = null;  // Previous tool windows with the same type
	private DockedToolWindow _nextInstance = null;  // Next tool window with the same type

	private EventHandler _onActivatedHandler;
	private EventHandler _floatingSizeChangedHandler;

	#endregion
}
