/*
 * Manages the shell's tool windows and document tabs on top of a docking layout and a
 * tabbed-groups control. EnsureCacheLoaded finds the main form, builds the docking layout,
 * subscribes to docking, option and service events, and registers the Standard window commands.
 * The tabbed groups control is created lazily on the first document window or GetTabGroups call. A
 * most-recently-used list of windows (tabControlPages) is shared by the Recent Window,
 * Next/Previous Document and page-removal logic. Docking and tab events feed back into
 * SetActiveWindow. BeginLayoutSuspend and EndLayoutSuspend bracket bulk layout changes with a
 * nesting counter.
 */
using Crownwood.DotNetMagic.Controls;
using Crownwood.DotNetMagic.Docking;

using DevExpress.XtraBars;

using Devart.Common;
using Devart.Shell;

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

/// <summary>
/// Window service for the shell; each explicit IWorkspaceHost and IWindowService member forwards to
/// the public member of the same name.
/// </summary>
public sealed class ShellWindowManager : WindowManager, IWorkspaceHost, IWindowService
{
	/// <summary>
	/// Win32 message that turns painting of a window on (1) or off (0), sent to the host control
	/// around layout suspension.
	/// </summary>
	private const int WM_SETREDRAW = 11;
	/// <summary>
	/// Win32 key-down message, built by hand to forward Ctrl+Tab to a tab control.
	/// </summary>
	private const int WM_KEYDOWN = 256;
	/// <summary>
	/// Win32 ShowWindow code that shows a window without activating it.
	/// </summary>
	private const int SW_SHOWNA = 8;

	/// <summary>
	/// Most-recently-used list of IWindow objects, most recent at index 0; null until
	/// InitializeTabbedGroups runs, so readers check for null.
	/// </summary>
	private System.Collections.ArrayList tabControlPages;
	private Hashtable documentTabbing;
	/// <summary>
	/// Every tab control the tabbed groups create, added and removed through the groups' events, so
	/// that VisualStyle_StyleChanged can restyle each one.
	/// </summary>
	private List<Crownwood.DotNetMagic.Controls.TabControl> documentTabcontrols;
	private ImageList imageList;
	private IMainForm mdiFormController;
	private BarManager barManager;
	private DevExpress.Utils.ToolTipController toolTipController;
	private DockingLayout dockingManager;
	private TabbedGroups tabbedGroups;
	/// <summary>
	/// Maps each RecentWindowN command to its N, which is its position in tabControlPages.
	/// </summary>
	private Hashtable recentWindowCommand;
	/// <summary>
	/// Upper bound on the Recent Window entries shown, read from the Shell option
	/// WindowMenuItemsCount.
	/// </summary>
	private int recentWindowsCount;
	/// <summary>
	/// Cursor into tabControlPages while Next/Previous Document cycles; reset to 0 when Ctrl is
	/// released.
	/// </summary>
	private int pageIndex;
	/// <summary>
	/// Tab page whose tooltip was last set, so the tooltip is only changed when the hovered page
	/// changes.
	/// </summary>
	private Crownwood.DotNetMagic.Controls.TabPage tabToolTip;
	/// <summary>
	/// Cached result of IsAllWindowsAutoHide; AddToolWindow reads the field directly to give a new
	/// window the current mode.
	/// </summary>
	private bool isAllWindowsAutoHide;
	/// <summary>
	/// True while Ctrl is held; while set, document cycling does not reorder the recent-window
	/// list.
	/// </summary>
	private bool isShowTabOnCtrl;
	/// <summary>
	/// Set during a Next/Previous Document activation so UpdateTabbedGroups leaves the
	/// recent-window order alone.
	/// </summary>
	private bool isShortcutHandling;
	/// <summary>
	/// Set during RestoreTabbedWindows so OnTabGotFocus ignores focus changes caused by relinking.
	/// </summary>
	private bool isRestoringWindows;
	private bool isDisposingWindows;
	private bool isActivateFloat;
	/// <summary>
	/// Window that was current when the outermost BeginLayoutSuspend ran; reactivated by the
	/// matching EndLayoutSuspend.
	/// </summary>
	private IWindow surpressActivateWindow;
	/// <summary>
	/// True when the saved window was a visible document window, which forces it to be reactivated
	/// at the end of suspension.
	/// </summary>
	private bool isDocWindowUpdating;
	/// <summary>
	/// Nesting depth of BeginLayoutSuspend calls; only the outermost Begin and End do the work.
	/// </summary>
	private int surpressActivateWindows;

	#region WindowService overrides
	public ShellWindowManager()
	{
		documentTabbing = new Hashtable();
		documentTabcontrols = new List<Crownwood.DotNetMagic.Controls.TabControl>();
	}

	/// <summary>
	/// Exposes the 16x16 image list created in EnsureCacheLoaded; null before that.
	/// </summary>
	internal ImageList GetToolImages()
	{
		return imageList;
	}

	/// <summary>
	/// Exposes the live recent-window list itself, not a copy, so callers see later reordering.
	/// </summary>
	internal ArrayList GetRecentWindows()
	{
		return tabControlPages;
	}

	/// <summary>
	/// The getter recomputes the value on each read: true unless some docked tool window is not
	/// auto-hidden, and true when there are none. The result is also stored in the field.
	/// </summary>
	private bool IsAllWindowsAutoHide
	{
		get
		{
			isAllWindowsAutoHide = true;
			for (int i = 0; i < InnerList.Count; i++)
			{
				DockedToolWindow window = InnerList[i] as DockedToolWindow;
				if (window != null && !window.IsAutoHidden())
				{
					isAllWindowsAutoHide = false;
					break;
				}
			}
			return isAllWindowsAutoHide;
		}
		set
		{
			// The setter only acts on a change against the cached field, so it trusts the value
			// cached by the last read or write.
			if (isAllWindowsAutoHide != value)
			{
				isAllWindowsAutoHide = value;
				for (int i = 0; i < InnerList.Count; i++)
				{
					DockedToolWindow window = InnerList[i] as DockedToolWindow;
					if (window != null)
						window.SetAutoHidden(isAllWindowsAutoHide);
				}
				// With every tool window hidden away, focus moves to the top document, or to the
				// main form when no window is active.
				if (isAllWindowsAutoHide)
					VslActivateTopDocumentWindow();
			}
		}
	}

	private bool IsShowTabOnCtrl
	{
		get { return isShowTabOnCtrl; }
		// Changing the flag calls UpdateTabbedGroups; when Ctrl is released this moves the page
		// reached by cycling to the front of the recent list.
		set
		{
			if (isShowTabOnCtrl != value)
			{
				isShowTabOnCtrl = value;
				UpdateTabbedGroups();
			}
		}
	}

	/// <summary>
	/// Reports whether ReleaseResources has started, letting windows tell a shutdown apart from a
	/// normal close.
	/// </summary>
	internal bool IsDisposing()
	{
		return isDisposingWindows;
	}

	/// <summary>
	/// Drops a window from the recent list. When the list becomes empty, it also destroys any
	/// top-level windows of the classes PopupBase and, only if that one was found,
	/// NativePopupShadow.
	/// </summary>
	internal void RemoveRecentWindow(object window)
	{
		if (tabControlPages != null)
			tabControlPages.Remove(window);

		if (tabControlPages != null && tabControlPages.Count == 0)
		{
			IntPtr handle = UnsafeNativeMethods.FindWindowW("PopupBase", (string)null);
			if (handle != IntPtr.Zero)
			{
				UnsafeNativeMethods.DestroyWindow(handle);
				handle = UnsafeNativeMethods.FindWindowW("NativePopupShadow", (string)null);
				if (handle != IntPtr.Zero)
					UnsafeNativeMethods.DestroyWindow(handle);
			}
		}
	}

	/// <summary>
	/// Runs once the base cache is loaded. All docking, event and command setup depends on the
	/// IMainForm service; without it only the image list is created and the other fields stay null.
	/// </summary>
	protected override void EnsureCacheLoaded()
	{
		base.EnsureCacheLoaded();

		imageList = new ImageList();
		imageList.ColorDepth = ColorDepth.Depth32Bit;
		imageList.ImageSize = new Size(16, 16);
		imageList.TransparentColor = System.Drawing.Color.Fuchsia;

		this.mdiFormController = ServiceManager.GetService(typeof(IMainForm)) as IMainForm;
		if (this.mdiFormController != null)
		{
			barManager = (BarManager)this.mdiFormController.GetUIContext();
			toolTipController = this.mdiFormController.GetToolTipController();
			ServiceManager.VisualStyle.StyleChanged += new EventHandler(VisualStyle_StyleChanged);

			// The layout's style is mapped from the shell visual style, and
			// VisualStyle_StyleChanged keeps it in sync later.
			dockingManager = new DockingLayout(mdiFormController.GetHostControl(), VisualStyleMapper.Convert(ServiceManager.VisualStyle.Style));
			dockingManager.InnerControl = mdiFormController.GetClientArea();
			dockingManager.InnerMinimum = new Size(50, 50);
			dockingManager.OuterControl = mdiFormController.GetMdiContainer();
			dockingManager.AllowRedocking = true;
			dockingManager.AllowResize = true;
			dockingManager.InsideFill = false;
			dockingManager.ContentAutoHideClosed += dockingManager_ContentAutoHideClosed;
			dockingManager.ContentHidden += dockingManager_ContentHiddenEvent;
			dockingManager.ContentHiding += dockingManager_ContentHidingEvent;
			dockingManager.DoubleClickDock += dockingManager_DoubleClickDockEvent;
			dockingManager.FloatingFormActivated += dockingManager_FloatingFormEvent;
			dockingManager.WindowActivated += dockingManager_WindowEvent;
			dockingManager.LayoutChanged += new EventHandler(FocusFormCaption);

			ServiceManager.ServiceCreated += new ServiceCreatedEventHandler(ServiceManager_ServiceCreated);
			ServiceManager.Shell.ModulesUnloading += new ModulesUnloadingEventHandler(Host_ModulesUnloading);

			// Called once by hand to seed recentWindowsCount before subscribing for later changes.
			Options_OptionsChanged("Shell");
			ServiceManager.Options.OptionsChanged += new OptionsChangedEventHandler(Options_OptionsChanged);

			ICommandTarget commandTarget = ServiceManager.UIShell as ICommandTarget;

			ICommandService commands = ServiceManager.Commands;

			recentWindowCommand = new Hashtable();

			// Registers RecentWindow0, RecentWindow1 and so on in the Standard group until the
			// first missing name. Each command is mapped to its number, so the Recent Window
			// entries must be numbered from 0 without gaps.
			for (int i = 0;; i++)
			{
				ICommand command = commands.FindCommand("RecentWindow" + i, "Standard");
				if (command == null) 
					break;

				commandTarget.RegisterCommandHandlers(command.Name, command.Group, new CommandHandler(RecentWindow_Click), new CommandHandler(RecentWindow_Update));
				recentWindowCommand.Add(command, i);
			}
			commandTarget.RegisterCommandHandlers("Close", "Standard", new CommandHandler(WindowClose_Click), new CommandHandler(WindowClose_Update));
			commandTarget.RegisterCommandHandlers("CloseAllButThis", "Standard", new CommandHandler(WindowCloseAllButThis_Click), new CommandHandler(WindowCloseAllWindows_Update));
			commandTarget.RegisterCommandHandlers("HideWindow", "Standard", new CommandHandler(HideWindow_Click), new CommandHandler(HideWindow_Update));
			commandTarget.RegisterCommandHandlers("Dockable", "Standard", new CommandHandler(Dockable_Click), new CommandHandler(Dockable_Update));
			commandTarget.RegisterCommandHandlers("Tabbed", "Standard", new CommandHandler(Tabbed_Click), new CommandHandler(Tabbed_Update));
			commandTarget.RegisterCommandHandlers("AutoHide", "Standard", new CommandHandler(AutoHide_Click), new CommandHandler(AutoHide_Update));
			commandTarget.RegisterCommandHandlers("AutoHideAll", "Standard", new CommandHandler(AutoHideAll_Click), new CommandHandler(AutoHideAll_Update));
			commandTarget.RegisterCommandHandlers("NewHorizontalGroup", "Standard", new CommandHandler(NewHorizontalGroup_Click), new CommandHandler(DocumentGroupsMovment_Update));
			commandTarget.RegisterCommandHandlers("NewVerticalGroup", "Standard", new CommandHandler(NewVerticalGroup_Click), new CommandHandler(DocumentGroupsMovment_Update));
			commandTarget.RegisterCommandHandlers("NextGroup", "Standard", new CommandHandler(NextGroup_Click), new CommandHandler(DocumentGroupsMovment_Update));
			commandTarget.RegisterCommandHandlers("PreviousGroup", "Standard", new CommandHandler(PrevGroup_Click), new CommandHandler(DocumentGroupsMovment_Update));

			commandTarget.RegisterCommandHandlers("CloseAllWindows", "Standard", new CommandHandler(CloseAllWindows_Click), new CommandHandler(CloseAllWindows_Update));
			commandTarget.RegisterCommandHandlers("Windows", "Standard", new CommandHandler(Windows_Click), new CommandHandler(CloseAllWindows_Update));
			// Next and Previous Document share one handler, which tells them apart by command
			// name, and they have no update handler.
			commandTarget.RegisterCommandHandlers("NextDocument", "Standard", new CommandHandler(DocumentActivate_Click), null);
			commandTarget.RegisterCommandHandlers("PrevDocument", "Standard", new CommandHandler(DocumentActivate_Click), null);
			commandTarget.RegisterCommandHandlers("Prominent", "Standard", new CommandHandler(ProminentGroup_Click), new CommandHandler(ProminentGroup_Update));
			commandTarget.RegisterCommandHandlers("Rebalance", "Standard", new CommandHandler(EqualGroups_Click), new CommandHandler(EqualGroups_Update));
		}

	}

	/// <summary>
	/// New tool windows start in the current all-auto-hide mode, taken from the cached field.
	/// </summary>
	protected override IToolWindow AddToolWindow(Guid classID, Guid persistID, string caption, System.Drawing.Image image)
	{
		DockedToolWindow window = new DockedToolWindow(this, classID, persistID, caption, image);
		window.SetAutoHidden(isAllWindowsAutoHide);
		List.Add(window);

		return window;
	}

	/// <summary>
	/// Keeps the recent-window list in step whenever a window leaves the collection.
	/// </summary>
	protected override void OnRemoveComplete(int index, object value)
	{
		RemoveRecentWindow(value);
	}

	/// <summary>
	/// A zero width or height means keep the current value. For a window in a floating form, height
	/// becomes the requested client height plus the tool-window caption height, and width only ever
	/// grows; for example (0, 300) sets the height to 300 plus the caption and leaves the width
	/// alone. A docked window only has its stored floating size changed.
	/// </summary>
	internal override void ResizeFloatingToolWindow(IToolWindow window, Size size)
	{
		Control c = window.HostedControl;
		FloatingForm form = c.FindForm() as FloatingForm;
		if (form != null)
		{
			if (size.Height != 0)
				form.Height = size.Height + SystemInformation.ToolWindowCaptionHeight;

			if (size.Width != 0)
			{
				if (form.ClientSize.Width < size.Width)
					form.Width = size.Width;
			}
		}
		else
			SetWindowSize(window as DockedToolWindow, size);
	}
	#endregion

	#region DockingWindowService Internal Implementation

	/// <summary>
	/// Creates the recent-window list and the tabbed-groups control inside the main form's client
	/// area. It is called lazily from CreateDocumentWindow and GetTabGroups and needs
	/// EnsureCacheLoaded to have found the main form.
	/// </summary>
	private void InitializeTabbedGroups()
	{
		tabControlPages = new System.Collections.ArrayList();
		tabbedGroups = new TabbedGroups();
		tabbedGroups.BeginInit();

		tabbedGroups.Dock = DockStyle.Fill;

		// Configure the appearance
		tabbedGroups.IDE2005StyleNormal = IDE2005Style.DockingWindow;
		tabbedGroups.IDE2005StyleProminent = IDE2005Style.DockingWindow;
		tabbedGroups.IDE2005StyleSelected = IDE2005Style.DockingWindow;

		tabbedGroups.OfficeStyleNormal = OfficeStyle.DockingInactive;
		tabbedGroups.OfficeStyleProminent = OfficeStyle.DockingInactive;
		tabbedGroups.OfficeStyleSelected = OfficeStyle.DockingInactive;

		// The control's own shortcuts are cleared; the same actions are available through the
		// Standard commands registered in EnsureCacheLoaded.
		tabbedGroups.CloseShortcut = Keys.None;
		tabbedGroups.ProminentShortcut = Keys.None;
		tabbedGroups.ProminentShortcut = Keys.None;
		tabbedGroups.RebalanceShortcut = Keys.None;
		tabbedGroups.MovePreviousShortcut = Keys.None;
		tabbedGroups.MoveNextShortcut = Keys.None;
		tabbedGroups.SplitVerticalShortcut = Keys.None;
		tabbedGroups.SplitHorizontalShortcut = Keys.None;

		tabbedGroups.Font = CommandBarFontCache.Font;
		tabbedGroups.Style = dockingManager.Style;
		// Starts hidden; CreateDocumentWindow makes it visible.
		tabbedGroups.Visible = false;
		
		tabbedGroups.TabControlCreated += new TabbedGroups.TabControlCreatedHandler(tabbedGroups_TabControlCreated);
		tabbedGroups.TabControlRemoved += tabbedGroups_TabControlRemoved;
		tabbedGroups.PageChanged += tabbedGroups_PageChanged;
		tabbedGroups.PageRemoving += tabbedGroups_PageRemoving;
		tabbedGroups.PageCloseRequest += tabbedGroups_PageCloseRequest;
		tabbedGroups.PageContextMenu += tabbedGroups_PageContextMenu;

		mdiFormController.GetClientArea().Controls.Add(this.tabbedGroups);

		tabbedGroups.EndInit();

		// After this the main form gets focus when the last document closes.
		ServiceManager.Documents.DocumentClosed += Documents_CollectionChanged;
	}

	private void BuildWindowMenu()
	{
		for (int i = 0; i < Count; i++)
		{
			IToolWindow toolWindow = GetWindowAt(i) as IToolWindow;

			if (toolWindow == null || toolWindow.AutoHides || toolWindow.IsControlCreated || !toolWindow.Visible ||
				((DockedToolWindow)toolWindow).GetContent().ParentWindowContent.CurrentContent != ((DockedToolWindow)toolWindow).GetContent())
			{
				continue;
			}

			Control c = toolWindow.HostedControl;
		}
	}

	/// <summary>
	/// Gives every tool window that is not an MDI child a saved tabbed state (Tabbed set,
	/// TabbedVisible copied from Visible) and links it to docking; MDI children have Tabbed
	/// cleared. The active window and the visible-event suppression are restored in finally even if
	/// linking throws.
	/// </summary>
	private void InitWindows()
	{
		dockingManager.SurpressVisibleEvents++;
		IWindow activeWindow = GetCurrentWindow();
		isActivateFloat = true;

		try
		{
			for (int i = 0; i < this.Count; ++i)
			{
				DockedToolWindow toolWindow = GetWindowAt(i) as DockedToolWindow;
				if (toolWindow == null)
					continue;

				if (!toolWindow.IsMdiChildWindow())
				{
					toolWindow.GetContent().Tabbed = true;
					toolWindow.GetContent().TabbedVisible = toolWindow.Visible;

					toolWindow.LinkToDocking();
				}
				else
					toolWindow.GetContent().Tabbed = false;
			}
		}
		finally
		{
			SetActiveWindow(activeWindow);
			isActivateFloat = false;
			dockingManager.SurpressVisibleEvents--;
		}
	}

	/// <summary>
	/// Merges the requested size into the content's floating size, keeping any zero component; for
	/// example, stored (200, 150) with a request of (0, 300) becomes (200, 300).
	/// </summary>
	private void SetWindowSize(DockedToolWindow toolWindow, Size size)
	{
		Size windowSize = toolWindow.GetContent().FloatingSize;
		if (size.Height != 0)
			windowSize.Height = size.Height;
		if (size.Width != 0)
			windowSize.Width = size.Width;
		toolWindow.GetContent().FloatingSize = windowSize;
	}

	/// <summary>
	/// Moves the window of the active tab to the front of the recent list, except during Ctrl-held
	/// cycling, so cycling walks a stable order.
	/// </summary>
	private void UpdateTabbedGroups()
	{
		if (tabbedGroups != null)
		{
			Crownwood.DotNetMagic.Controls.TabPage activePage = tabbedGroups.ActiveTabPage;

			if (!isShortcutHandling && (tabControlPages != null) && (activePage != null)) {
				IWindow docWindow = activePage.Tag as IWindow;

				tabControlPages.Remove(docWindow);
				tabControlPages.Insert(0, docWindow);
			}
		}
	}

	/// <summary>
	/// GetActiveWindow falls back to the selected tab of the active leaf, so a document is usually
	/// found; otherwise the active window is cleared and the main form gets focus.
	/// </summary>
	private void VslActivateTopDocumentWindow()
	{
		IWindow window = GetActiveWindow();
		if (window != null)
		{
			window.Activate();
			return;
		}

		SetActiveWindow(null);
		((Form)mdiFormController).Focus();
	}

	/// <summary>
	/// Enumeration callback: every visible, enabled window of the thread is shown without
	/// activation. Returning true continues the enumeration.
	/// </summary>
	private static bool ShowWindowCallback(IntPtr hWnd, ref object lParam)
	{
		if (UnsafeNativeMethods.IsWindowVisible(hWnd) != 0 && UnsafeNativeMethods.IsWindowEnabled(hWnd))
			UnsafeNativeMethods.ShowWindow(hWnd, SW_SHOWNA);
		return true;
	}

	/// <summary>
	/// Closes each visible docked tool window that is not an MDI child.
	/// </summary>
	private void CloseAllDocumentWindows() {
		for (int i = 0; i < Count; i++)
		{
			DockedToolWindow toolWindow = GetWindowAt(i) as DockedToolWindow;

			if (toolWindow == null || toolWindow.IsMdiChildWindow() || !toolWindow.Visible)
				continue;

			// For a window with a leader or a following window, the index is stepped back so the
			// same slot is examined again after Close.
			if (toolWindow.GetLeader() != null || toolWindow.GetNextWindow() != null)
				i--;

			toolWindow.Close();
		}
	}
	#endregion

	#region DockingWindowService overrides
	public override WindowsLayout GetWindowsLayout()
	{
		return LayoutManager.GetWindowsLayout();
	}

	/// <summary>
	/// The layout is applied first; only then does the main form restore its tool windows.
	/// </summary>
	public override void SetWindowsLayout(WindowsLayout value)
	{
		LayoutManager.ApplyWindowsLayout(value);
		mdiFormController.RestoreToolWindows();
	}

	/// <summary>
	/// Prefers the base class's active window; otherwise it uses the window tagged on the selected
	/// tab of the active leaf, or null if there is no leaf or selection.
	/// </summary>
	public override IWindow GetActiveWindow()
	{
		IWindow window = base.GetActiveWindow();
		if (window != null)
			return window;

		if (this.tabbedGroups != null && this.tabbedGroups.ActiveLeaf != null)
		{
			Crownwood.DotNetMagic.Controls.TabControl tabControl = tabbedGroups.ActiveLeaf.TabControl;
			if (tabControl != null && tabControl.SelectedTab != null)
				return (IWindow)tabControl.SelectedTab.Tag;
		}
		return null;
	}

	/// <summary>
	/// Returns null for a null document and reuses the window the document already has. Otherwise
	/// the document is added to the document list before its window is built.
	/// </summary>
	public override IDocumentWindow CreateDocumentWindow(IDocument document)
	{
		if (document == null)
			return null;

		if (this.tabbedGroups == null)
			InitializeTabbedGroups();
		
		this.tabbedGroups.Visible = true;
		DocumentWindow wnd = document.Window as DocumentWindow;
		if (wnd == null)
		{
			((IList)ServiceManager.Documents).Add(document);
			try
			{
				wnd = new DocumentWindow(this, document);
			}
			catch
			{
				if (((IList)ServiceManager.Documents).Contains(document))
					((IList)ServiceManager.Documents).Remove(document);
				throw;
			}

			this.tabbedGroups.Visible = true;
			// The new window is activated before it joins the collection and before WindowCreated
			// is raised.
			wnd.Activate();
			List.Add(wnd);
			RaiseWindowCreated(wnd);
		}

		return wnd;
	}

	IDocumentWindow IWindowService.CreateDocumentWindow(IDocument document)
	{
		return CreateDocumentWindow(document);
	}

	/// <summary>
	/// Uses an existing tool window with this persist ID as a template; the new instance copies its
	/// module ID, caption and image. Returns null when there is no template.
	/// </summary>
	public override IToolWindow CreateToolWindow(Guid persistID)
	{
		DockedToolWindow window = FindToolWindow(persistID) as DockedToolWindow;
		if (window == null)
			return null;

		window = new DockedToolWindow(this, persistID, window.GetModuleId(), window.Caption, window.GetImage());
		List.Add(window);
		return window;
	}

	IToolWindow IWindowService.CreateToolWindow(Guid persistID)
	{
		return CreateToolWindow(persistID);
	}
	
	/// <summary>
	/// Marks disposal, detaches from visual-style changes, and disposes every tool window, but only
	/// when the main form was found during setup.
	/// </summary>
	public override void ReleaseResources()
	{
		isDisposingWindows = true;
		IVisualStyleService visualStyleService = ServiceManager.TryGetService<IVisualStyleService>();
		if (visualStyleService != null)
			visualStyleService.StyleChanged -= VisualStyle_StyleChanged;

		if (mdiFormController != null)
		foreach (IWindow window in this)
		{
			IToolWindow toolWindow = window as IToolWindow;
			if (toolWindow != null)
				((IDisposable)toolWindow).Dispose();
		}
	}
	#endregion

	#region IWorkspaceHost Members

	public object GetDockingManager()
	{
		return dockingManager;
	}

	object IWorkspaceHost.GetDockingManager()
	{
		return GetDockingManager();
	}

	/// <summary>
	/// Creates the tabbed groups on first request, so callers always get a control once setup has
	/// found the main form.
	/// </summary>
	public object GetTabGroups()
	{
		if (tabbedGroups == null)
			InitializeTabbedGroups();
		return this.tabbedGroups;
	}

	object IWorkspaceHost.GetTabGroups()
	{
		return GetTabGroups();
	}

	public IMainForm GetHost()
	{
		return mdiFormController;
	}

	IMainForm IWorkspaceHost.GetHost()
	{
		return GetHost();
	}
	#endregion

	/// <summary>
	/// Only the outermost call saves the current window and remembers whether it is a visible
	/// document window. It then suppresses visible events, relinks tool windows through
	/// InitWindows, and stops the host control from painting. Nested calls only raise the depth.
	/// </summary>
	public void BeginLayoutSuspend()
	{
		if (surpressActivateWindows == 0)
		{
			surpressActivateWindow = GetCurrentWindow();
			isDocWindowUpdating = (surpressActivateWindow is IDocumentWindow) && surpressActivateWindow.Visible;

			dockingManager.SurpressVisibleEvents++;
			InitWindows();
			UnsafeNativeMethods.SendMessage(mdiFormController.GetHostControl().Handle, WM_SETREDRAW, 0, 0);
			isActivateFloat = true;
		}
		surpressActivateWindows++;
	}

	void IWorkspaceHost.BeginLayoutSuspend()
	{
		BeginLayoutSuspend();
	}

	/// <summary>
	/// The depth never drops below zero. When it reaches zero, tabbed windows are restored and the
	/// saved window is reactivated. If another window became current, that one is activated last,
	/// so it ends up active. Painting is turned back on and the whole form is invalidated so it
	/// redraws at once.
	/// </summary>
	public void EndLayoutSuspend()
	{
		if (surpressActivateWindows > 0)
			surpressActivateWindows--;

		if (surpressActivateWindows == 0)
		{
			RestoreTabbedWindows();

			// && binds tighter than ||. A saved document window that was visible is always
			// reactivated; any other saved window is reactivated only if it is visible now.
			if (isDocWindowUpdating || surpressActivateWindow != null && surpressActivateWindow.Visible)
				surpressActivateWindow.Activate();
			
			isActivateFloat = false;

			if (GetCurrentWindow() != null && GetCurrentWindow() != surpressActivateWindow)
				GetCurrentWindow().Activate();
			
			dockingManager.SurpressVisibleEvents--;
			UnsafeNativeMethods.SendMessage(mdiFormController.GetHostControl().Handle, WM_SETREDRAW, 1, 0);
			((Form)mdiFormController).Invalidate(true);
			surpressActivateWindow = null;
		}
	}

	void IWorkspaceHost.EndLayoutSuspend()
	{
		EndLayoutSuspend();
	}

	/// <summary>
	/// Undoes InitWindows: each tool window that is not an MDI child is hidden, loses its saved
	/// tabbed state and is relinked. Visible events are suppressed meanwhile.
	/// </summary>
	public void HideTabbedWindows()
	{
		dockingManager.SurpressVisibleEvents++;
		for (int i = 0; i < Count; i++)
		{
			DockedToolWindow window = GetWindowAt(i) as DockedToolWindow;
			if ((window == null) || window.IsMdiChildWindow())
				continue;

			window.Visible = false;
			window.GetContent().Tabbed = false;
			window.GetContent().TabbedVisible = false;
			window.LinkToDocking();
		}
		dockingManager.SurpressVisibleEvents--;
	}

	void IWorkspaceHost.HideTabbedWindows()
	{
		HideTabbedWindows();
	}

	/// <summary>
	/// For each window with a saved tabbed state, unlinks it from docking and restores its
	/// visibility. Each one that comes back visible and is not current goes to the end of the
	/// recent list. OnTabGotFocus ignores focus changes while this runs.
	/// </summary>
	public void RestoreTabbedWindows()
	{
		isRestoringWindows = true;

		dockingManager.SurpressVisibleEvents++;
		for (int i = 0; i < Count; i++)
		{
			DockedToolWindow window = GetWindowAt(i) as DockedToolWindow;
			if ((window != null) && window.GetContent().Tabbed)
			{
				window.UnlinkFromDocking();
				
				window.Visible = window.GetContent().TabbedVisible;
				if (window.Visible && GetCurrentWindow() != window)
				{
					tabControlPages.Remove(window);
					tabControlPages.Add(window);
				}
			}
		}
		dockingManager.SurpressVisibleEvents--;
		isRestoringWindows = false;
		BuildWindowMenu();
	}

	void IWorkspaceHost.RestoreTabbedWindows()
	{
		RestoreTabbedWindows();
	}

	/// <summary>
	/// Closes tool windows whose visibility is Hidden, and every window that has a leader or a
	/// following window. Remaining windows are then relinked through InitWindows.
	/// </summary>
	public void CloseHiddenWindows()
	{
		{
			for (int i = 0; i < Count; i++)
			{
				DockedToolWindow window = GetWindowAt(i) as DockedToolWindow;
				if (window == null)
					continue;

				bool close;
				close = window.GetVisibility() == WindowVisibility.Hidden;
				if (window.GetLeader() != null || window.GetNextWindow() != null)
				{
					// The index is stepped back so the same slot is examined again after Close.
					i--;
					close = true;
				}
				if (close)
					window.Close();
			}
		}
		InitWindows();
	}

	void IWorkspaceHost.CloseHiddenWindows()
	{
		CloseHiddenWindows();
	}

	#region Commands handlers

	/// <summary>
	/// Entry N is shown only if it is below both the list length and the configured count; for
	/// example, with 5 recent windows and a count of 3, RecentWindow3 is hidden. A shown entry
	/// reads "&amp;1 Caption" for N = 0, is checked when it is the active window, and puts an
	/// access key on its number.
	/// </summary>
	private void RecentWindow_Update(ICommand command, ref CommandStatus status, object commandArgument)
	{
		int index = (int)recentWindowCommand[command];
		if (tabControlPages == null || index >= Math.Min(tabControlPages.Count, recentWindowsCount))
		{
			command.Enabled = false;
			command.Visible = false;
			return;
		}

		IWindow window = (IWindow)tabControlPages[index];

		command.Checked = GetActiveWindow() == window;
		command.Enabled = true;
		command.Visible = true;
		command.Text = string.Format(CultureInfo.CurrentCulture, "&{0} {1}", index + 1, window.Caption);
		command.ToolTip = window.Caption;
	}

	/// <summary>
	/// Rechecks the index against the current list, since it may have shrunk after the last update.
	/// </summary>
	private void RecentWindow_Click(ICommand command, ref CommandStatus status, object commandArgument)
	{
		int index = (int)recentWindowCommand[command];
		if (index < tabControlPages.Count)
			((IWindow)tabControlPages[index]).Activate();
	}

	private void WindowClose_Update(ICommand command, ref CommandStatus status, object commandArgument)
	{
		command.Enabled = GetActiveWindow() != null;
	}

	/// <summary>
	/// Tool windows close themselves; document windows are closed through the document service so
	/// document bookkeeping stays consistent.
	/// </summary>
	private void WindowClose_Click(ICommand command, ref CommandStatus status, object commandArgument)
	{
		IDocumentService documentService = ServiceManager.Documents;
		IWindow window = GetActiveWindow();
		if (window is IToolWindow)
		{
			window.Close();
		}
		else if (window is IDocumentWindow)
		{
			documentService.CloseDocuments(new IDocument[] { ((IDocumentWindow)window).Document }, SaveOptions.None);
		}
	}

	private void HideWindow_Update(ICommand command, ref CommandStatus status, object commandArgument)
	{
		IToolWindow toolWindow = GetCurrentWindow() as IToolWindow;
		command.Enabled = command.Visible = toolWindow != null && toolWindow.Visible;
	}

	/// <summary>
	/// Relies on HideWindow_Update, which hides the command unless the current window is a visible
	/// tool window.
	/// </summary>
	private void HideWindow_Click(ICommand command, ref CommandStatus status, object commandArgument)
	{
		GetCurrentWindow().Visible = false;
	}

	/// <summary>
	/// Dockable and Tabbed act as a pair on Linkable: Dockable is checked when it is true, Tabbed
	/// when it is false.
	/// </summary>
	private void Dockable_Update(ICommand command, ref CommandStatus status, object commandArgument)
	{
		IToolWindow toolWindow = GetCurrentWindow() as IToolWindow;
		command.Enabled = command.Visible = toolWindow != null && toolWindow.Visible;
		command.Checked = command.Enabled && toolWindow.Linkable;
	}

	private void Dockable_Click(ICommand command, ref CommandStatus status, object commandArgument)
	{
		((IToolWindow)GetCurrentWindow()).Linkable = true;
	}

	private void Tabbed_Update(ICommand command, ref CommandStatus status, object commandArgument)
	{
		IToolWindow toolWindow = GetCurrentWindow() as IToolWindow;
		command.Enabled = command.Visible = toolWindow != null && toolWindow.Visible;
		command.Checked = command.Enabled && !toolWindow.Linkable;
	}

	private void Tabbed_Click(ICommand command, ref CommandStatus status, object commandArgument)
	{
		((IToolWindow)GetCurrentWindow()).Linkable = false;
	}

	/// <summary>
	/// Auto-hide is offered only for visible dockable (Linkable) tool windows.
	/// </summary>
	private void AutoHide_Update(ICommand command, ref CommandStatus status, object commandArgument)
	{
		IToolWindow toolWindow = GetCurrentWindow() as IToolWindow;
		command.Enabled = command.Visible = toolWindow != null && toolWindow.Visible && toolWindow.Linkable;
		command.Checked = command.Enabled && toolWindow.AutoHides;
	}

	private void AutoHide_Click(ICommand command, ref CommandStatus status, object commandArgument)
	{
		((IToolWindow)GetCurrentWindow()).AutoHides = !((IToolWindow)GetCurrentWindow()).AutoHides;
	}

	/// <summary>
	/// Enabled while at least one docked tool window is not auto-hidden.
	/// </summary>
	private void AutoHideAll_Update(ICommand command, ref CommandStatus status, object commandArgument)
	{
		command.Enabled = !IsAllWindowsAutoHide;
	}

	private void AutoHideAll_Click(ICommand command, ref CommandStatus status, object commandArgument)
	{
		IsAllWindowsAutoHide = true;
	}

	/// <summary>
	/// Group commands need the groups to exist, to be unlocked, and to have a selected tab in the
	/// active leaf. New groups also need at least two pages in that leaf, and Next/Previous need a
	/// neighbouring leaf.
	/// </summary>
	private void DocumentGroupsMovment_Update(ICommand command, ref CommandStatus status, object commandArgument) {
		bool issueActiveLeaf = tabbedGroups != null && !tabbedGroups.LayoutLock &&
			!(tabbedGroups.ActiveLeaf.TabControl.SelectedIndex == -1);
		bool issueActiveLeaf2 = issueActiveLeaf &&
			(tabbedGroups.ActiveLeaf.TabControl.TabPages.Count > 1);
		string commandName = command.Name;
		if (commandName == "NewHorizontalGroup" || commandName == "NewVerticalGroup")
			command.Visible = command.Enabled = issueActiveLeaf2;
		if (commandName == "NextGroup")
			command.Visible = command.Enabled = issueActiveLeaf && tabbedGroups.NextLeaf(tabbedGroups.ActiveLeaf) != null;
		else if (commandName == "PreviousGroup")
			command.Visible = command.Enabled = issueActiveLeaf && tabbedGroups.PreviousLeaf(tabbedGroups.ActiveLeaf) != null;
	}

	private void NewHorizontalGroup_Click(ICommand command, ref CommandStatus status, object commandArgument)
	{
		Crownwood.DotNetMagic.Controls.TabGroupLeaf group = tabbedGroups.ActiveLeaf;
		group.NewVerticalGroup(group, false);
	}

	private void NewVerticalGroup_Click(ICommand command, ref CommandStatus status, object commandArgument)
	{
		Crownwood.DotNetMagic.Controls.TabGroupLeaf group = tabbedGroups.ActiveLeaf;
		group.NewHorizontalGroup(group, false);
	}

	private void NextGroup_Click(ICommand command, ref CommandStatus status, object commandArgument)
	{
		Crownwood.DotNetMagic.Controls.TabGroupLeaf group = tabbedGroups.ActiveLeaf;
		group.OnMoveNext(group, null);
	}

	private void PrevGroup_Click(ICommand command, ref CommandStatus status, object commandArgument)
	{
		Crownwood.DotNetMagic.Controls.TabGroupLeaf group = tabbedGroups.ActiveLeaf;
		group.OnMovePrevious(group, null);
	}

	private void CloseAllWindows_Update(ICommand command, ref CommandStatus status, object commandArgument)
	{
		command.Enabled = command.Visible = tabControlPages != null && tabControlPages.Count > 0;
	}

	/// <summary>
	/// Shows the window list modally and activates whatever window the user picked, if any.
	/// </summary>
	private void Windows_Click(ICommand command, ref CommandStatus status, object commandArgument)
	{
		WindowListDialog dlg = new WindowListDialog();
		dlg.ShowDialog(GetDialogOwner());

		IWindow window = dlg.GetSelectedWindow();
		if (window != null)
			window.Activate();
	}

	/// <summary>
	/// Keeps the active document, or its parent if it is a dependent document, together with every
	/// dependent of that parent. All other documents are closed, and then the visible docked tool
	/// windows that are not MDI children.
	/// </summary>
	private void WindowCloseAllButThis_Click(ICommand command, ref CommandStatus status, object commandArgument)
	{
		IDocumentService documents = ServiceManager.Documents;
		IDocument activeDocument = documents.ActiveDocument;
		if (activeDocument is IDependedDocument)
			activeDocument = ((IDependedDocument)activeDocument).ParentDocument;

		var closingDocuments = new List<IDocument>();

		foreach (IDocument document in (IList)documents)
		{
			if (document == activeDocument)
				continue;
			if (document is IDependedDocument && ((IDependedDocument)document).ParentDocument == activeDocument)
				continue;

			closingDocuments.Add(document);
		}

		documents.CloseDocuments(closingDocuments, SaveOptions.None);
		CloseAllDocumentWindows();
	}

	/// <summary>
	/// Counts visible docked tool windows that are not MDI children and enables the command when
	/// those plus the documents exceed one. For example, one document and one such window gives 2
	/// and enables it; a single document alone does not.
	/// </summary>
	private void WindowCloseAllWindows_Update(ICommand command, ref CommandStatus status, object commandArgument)
	{
		int floatWindows = 0;
		foreach (IWindow painter in this)
		{
			DockedToolWindow toolWindow = painter as DockedToolWindow;
			if (toolWindow == null || toolWindow.IsMdiChildWindow() || !toolWindow.Visible)
				continue;

			floatWindows++;
		}
		command.Enabled = ServiceManager.Documents.Count + floatWindows > 1;
	}

	/// <summary>
	/// Tool windows are closed only when CloseDocuments reports success.
	/// </summary>
	private void CloseAllWindows_Click(ICommand command, ref CommandStatus status, object commandArgument)
	{
		if (ServiceManager.Documents.CloseDocuments(null, SaveOptions.None))
			CloseAllDocumentWindows();
	}

	private void ProminentGroup_Update(ICommand command, ref CommandStatus status, object commandArgument)
	{
		command.Enabled = command.Visible = tabbedGroups != null && !tabbedGroups.LayoutLock;
		command.Checked = command.Enabled && (tabbedGroups.ActiveLeaf != null) &&
			(tabbedGroups.ProminentLeaf == tabbedGroups.ActiveLeaf);
	}

	/// <summary>
	/// Toggles prominence: clicking on the already prominent leaf clears it.
	/// </summary>
	private void ProminentGroup_Click(ICommand command, ref CommandStatus status, object commandArgument)
	{
		if (tabbedGroups.ProminentLeaf == tabbedGroups.ActiveLeaf)
			tabbedGroups.ProminentLeaf = null;
		else
			tabbedGroups.ProminentLeaf = tabbedGroups.ActiveLeaf;
	}

	private void EqualGroups_Update(ICommand command, ref CommandStatus status, object commandArgument)
	{
		command.Enabled = command.Visible = tabbedGroups != null && !tabbedGroups.LayoutLock;
	}

	/// <summary>
	/// Any prominent leaf is cleared first so the rebalance gives the groups equal sizes.
	/// </summary>
	private void EqualGroups_Click(ICommand command, ref CommandStatus status, object commandArgument)
	{
		if (tabbedGroups.ProminentLeaf != null)
			tabbedGroups.ProminentLeaf = null;
		tabbedGroups.Rebalance();
	}

	/// <summary>
	/// Walks the recent list and wraps at both ends: with 3 entries, Next from index 2 gives 3,
	/// which wraps to 0, and Previous from 0 gives -1, which becomes 2. Nothing happens with fewer
	/// than two entries.
	/// </summary>
	private void DocumentActivate_Click(ICommand command, ref CommandStatus status, object commandArgument)
	{
		if (tabControlPages == null)
			return;

		bool next = command.Name == "NextDocument";

		if (tabControlPages.Count > 1)
		{
			if (!next)
			{
				pageIndex--;
				if (pageIndex < 0)
					pageIndex = tabControlPages.Count - 1;
			}
			else
			{
				pageIndex++;
				if (pageIndex > tabControlPages.Count - 1)
					pageIndex -= tabControlPages.Count;
			}

			// While Ctrl is held, the activation does not reorder the list, so repeated presses
			// keep walking the same order.
			isShortcutHandling = isShowTabOnCtrl;
			if (pageIndex < tabControlPages.Count)
				((IWindow)tabControlPages[pageIndex]).Activate();

			isShortcutHandling = false;
		}
	}

	#endregion

	#region TabbedGroups events handlers
	/// <summary>
	/// Records the new tab control for later restyling. Close buttons go on the tabs for visual
	/// styles ordered after Office2007; otherwise the control shows one close button with arrows.
	/// </summary>
	private void tabbedGroups_TabControlCreated(TabbedGroups sender, Crownwood.DotNetMagic.Controls.TabControl tabControl)
	{
		documentTabcontrols.Add(tabControl);

		tabControl.Appearance = Crownwood.DotNetMagic.Controls.VisualAppearance.MultiDocument;
		tabControl.IDE2005Style = IDE2005Style.DockingWindow;
		tabControl.IDE2005HeaderBorder = true;
		tabControl.IDE2005PixelBorder = true;
		tabControl.IDEPixelBorder = true;
		tabControl.IDEPixelArea = true;
		tabControl.OfficeHeaderBorder = true;
		tabControl.OfficePixelBorder = true;
		tabControl.OfficeStyle = OfficeStyle.DockingInactive;
		tabControl.CloseButtonsOnTabs = ServiceManager.VisualStyle.Style > VisualStyle.Office2007;
		tabControl.ShowClose = !tabControl.CloseButtonsOnTabs;
		tabControl.ShowArrows = tabControl.ShowClose;
		tabControl.DrawTabSeparators = false;

		tabControl.HotTrack = true;
		tabControl.ShowDropSelect = true;
		tabControl.Style = dockingManager.Style;
		tabControl.ToolTips = true;
		tabControl.TextTips = false;
		tabControl.DragOverSelect = true;
		
		tabControl.Font = CommandBarFontCache.Font;
		tabControl.PageGotFocus += OnTabGotFocus;
		tabControl.MouseMove += tabControl_MouseMove;
	}

	private void tabbedGroups_TabControlRemoved(TabbedGroups sender, Crownwood.DotNetMagic.Controls.TabControl tabControl)
	{
		documentTabcontrols.Remove(tabControl);
	}

	/// <summary>
	/// Makes the selected tab's window active, or clears the active window when no tab is selected.
	/// </summary>
	internal void OnTabGotFocus(object sender, EventArgs e)
	{
		if (isRestoringWindows)
			return;

		Crownwood.DotNetMagic.Controls.TabControl tabControl = (Crownwood.DotNetMagic.Controls.TabControl)sender;
		IWindow window = null;
		if (tabControl.SelectedTab != null)
		{
			window = tabControl.SelectedTab.Tag as IWindow;
		}
		SetActiveWindow(window);
	}

	/// <summary>
	/// Clears the tooltip tracking, since the page set may have changed. A document page makes its
	/// document active. Tool windows are restored for tool-window pages, or when the document was
	/// already active before the assignment. With no page, tool windows are restored and the host
	/// form gets focus.
	/// </summary>
	private void tabbedGroups_PageChanged(TabbedGroups sender, Crownwood.DotNetMagic.Controls.TabPage page)
	{
		tabToolTip = null;            
		if (page != null)
		{
			DocumentWindow window = page.Tag as DocumentWindow;
			IToolWindow toolWindow = page.Tag as IToolWindow; 
			bool b = false;
			if (window != null)
			{
				b = ServiceManager.Documents.ActiveDocument == window.GetDocument();
				ServiceManager.Documents.ActiveDocument = window.GetDocument(); 
			}
			if (toolWindow != null || b)
			{
				GetHost().RestoreToolWindows();
			}
		}
		else
		{
			GetHost().RestoreToolWindows();
			((Form)GetHost()).Focus();
		}
		UpdateTabbedGroups();
	}

	/// <summary>
	/// When the page being removed belongs to the most recent window, the next page chosen is the
	/// most recent other window whose page sits in the active leaf's tab control. For example, with
	/// the list [A, B, C], removing A when B is in another leaf and C is in the active leaf selects
	/// C. In every other case the library's choice stands.
	/// </summary>
	private void tabbedGroups_PageRemoving(Crownwood.DotNetMagic.Controls.TabPage page, ref Crownwood.DotNetMagic.Controls.TabPage nextPage)
	{
		if (tabControlPages != null && tabControlPages.Count > 1)
		{
			TabPageWindow window = tabControlPages[0] as TabPageWindow;
			if (window != null && window.GetTabPage() == page)
			{
				for (int i = 1; i < tabControlPages.Count; i++)
				{
					TabPageWindow nextWindow = tabControlPages[i] as TabPageWindow;
					if (nextWindow != null)
					{
						Crownwood.DotNetMagic.Controls.TabPage tabPage = nextWindow.GetTabPage();
						if (tabPage != null && tabPage.Parent == tabbedGroups.ActiveLeaf.TabControl)
						{
							nextPage = nextWindow.GetTabPage();
							return;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Closing goes through the window's own Close. The library's removal is then cancelled, so the
	/// window removes its own page; pages without a TabPageWindow tag are left to the library.
	/// </summary>
	private void tabbedGroups_PageCloseRequest(TabbedGroups sender, TGCloseRequestEventArgs e)
	{			
		TabPageWindow document = null;
		if (e.TabPage != null)
		{
			document = e.TabPage.Tag as TabPageWindow;
		}

		if (document != null)
		{
			document.Close();
			e.Cancel = true;
		}
	}

	private void tabbedGroups_PageContextMenu(TabbedGroups sender, TGContextMenuEventArgs e)
	{
		// The library's own context menu is always suppressed; a click outside any page shows
		// nothing.
		e.Cancel = e.TabPage == null;
		if (e.Cancel)
			return;

		e.Cancel = true;

		// We don't have to activate every page near opening a context menu
		if (GetCurrentWindow() != e.TabPage.Tag)
			SetActiveWindow((IWindow)e.TabPage.Tag);

		{
			// The popup depends on the kind of window now current after the activation above.
			ICommandBar bar = ServiceManager.CommandBars[(GetCurrentWindow() is IToolWindow) ? "PopupToolWindow" : "PopupDocumentWindow"];
			if (bar != null)
				bar.ShowPopup(Control.MousePosition, null);
		}
	}

	/// <summary>
	/// Updates the tooltip only when the pointer moves onto a different page; an empty string
	/// clears it off the tabs.
	/// </summary>
	private void tabControl_MouseMove(object sender, MouseEventArgs e)
	{
		Crownwood.DotNetMagic.Controls.TabControl tabControl = (Crownwood.DotNetMagic.Controls.TabControl)sender;
		Crownwood.DotNetMagic.Controls.TabPage tabPage = tabControl.TabPageFromPoint(new Point(e.X, e.Y));

		if (tabToolTip != tabPage)
		{
			if (tabPage != null)
				toolTipController.SetToolTip(tabControl, tabPage.ToolTip);
			else
				toolTipController.SetToolTip(tabControl, "");
			tabToolTip = tabPage;
		}
	}

	#endregion

	#region DockingManager events handlers
	/// <summary>
	/// Finds the tool window whose hosted control sits directly in the hidden content. It reports
	/// the close to that control only when the hide also closes the content. If the current tool
	/// window was inside the hidden content, focus moves on to the top document.
	/// </summary>
	private void dockingManager_ContentHiddenEvent(Content sender, ContentHiddenEventArgs e)
	{
		IToolWindow hidingWindow = null;
		foreach (IWindow painter in this)
		{
			hidingWindow = painter as IToolWindow;
			if ((hidingWindow != null) && hidingWindow.IsControlCreated && object.ReferenceEquals(hidingWindow.HostedControl.Parent, sender.Control))
				break;

			hidingWindow = null;
		}
		
		if ((hidingWindow != null) && e.CloseOnHide)
			((IToolWindowControl)hidingWindow.HostedControl).OnToolWindowClosed();

		if ((GetCurrentWindow() is IToolWindow) && sender.Control.Contains(((IToolWindow)GetCurrentWindow()).HostedControl))
			VslActivateTopDocumentWindow();
	}

	/// <summary>
	/// When an auto-hidden panel holding the current tool window slides shut, focus moves to the
	/// top document.
	/// </summary>
	private void dockingManager_ContentAutoHideClosed(Content sender, EventArgs e)
	{
		if ((GetCurrentWindow() is IToolWindow) && sender.Control.Contains(((IToolWindow)GetCurrentWindow()).HostedControl))
			VslActivateTopDocumentWindow();		
	}

	/// <summary>
	/// Asks the hosted control of the matching tool window whether it may close; a false answer
	/// cancels the hide. Hosted controls of tool windows are cast to IToolWindowControl.
	/// </summary>
	private void dockingManager_ContentHidingEvent(Content sender, CancelEventArgs e)
	{
		IToolWindow hidingWindow = null;
		
		foreach (IWindow painter in this)
		{
			hidingWindow = painter as IToolWindow;
			if ((hidingWindow != null) && hidingWindow.IsControlCreated && object.ReferenceEquals(hidingWindow.HostedControl.Parent, sender.Control))
				break;

			hidingWindow = null;
		}
		
		if (hidingWindow != null)
			e.Cancel = !((IToolWindowControl)hidingWindow.HostedControl).OnToolWindowClosing();
	}

	/// <summary>
	/// Clears and then re-sets the current tool window so activation runs again after the redock.
	/// The flag is reset in finally even if Activate throws.
	/// </summary>
	private void dockingManager_DoubleClickDockEvent(DockingManager manager)
	{
		if (GetCurrentWindow() is IToolWindow)
		{
			isActivateFloat = true;
			try
			{
				IWindow window = GetCurrentWindow();
				SetActiveWindow(null);
				window.Activate();
			}
			finally
			{
				isActivateFloat = false;
			}
		}
	}

	/// <summary>
	/// Activates the window tagged on the visible content of the first window in the floating
	/// form's zone.
	/// </summary>
	private void dockingManager_FloatingFormEvent(DockingManager manager, FloatingForm form)
	{
		WindowContentTabbed tabbed = (WindowContentTabbed)form.Zone.Windows[0];
		((IWindow)tabbed.CurrentContent.Tag).Activate();
	}

	/// <summary>
	/// Ignored while a layout loads. The docking window is mapped to the IWindow tagged on its
	/// visible content.
	/// </summary>
	private void dockingManager_WindowEvent(DockingManager manager, Window window)
	{
		if (LayoutManager.IsLayoutLoading())
			return;

		IWindow activeWindow = null;
		if (window != null)
		{
			WindowContentTabbed tabbed = (WindowContentTabbed)window;
			if (tabbed.CurrentContent != null)
				activeWindow = (IWindow)tabbed.CurrentContent.Tag;

			// For a floating window, every visible, enabled window of the thread is shown without
			// activation, and then the floating window itself.
			if (window.State == State.Floating)
			{
				object _window = null;
				UnsafeNativeMethods.EnumThreadWindows(UnsafeNativeMethods.GetCurrentThreadId(),
					new UnsafeNativeMethods.EnumWindowsCallback2(ShowWindowCallback), ref _window);
				UnsafeNativeMethods.ShowWindow(window.Handle, SW_SHOWNA);
			}
		}
		SetActiveWindow(activeWindow);

		// A floating tool window whose control asks for a non-empty floating size gets that size
		// stored on its content.
		if ((GetCurrentWindow() is IToolWindow) && window.State == State.Floating)
		{
			IToolWindowControl toolWindowControl = ((IToolWindow)GetCurrentWindow()).HostedControl as IToolWindowControl;
			if (toolWindowControl != null && toolWindowControl.FloatingSize != Size.Empty)
				SetWindowSize(GetCurrentWindow() as DockedToolWindow, toolWindowControl.FloatingSize);
		}
	}

	/// <summary>
	/// After a layout change, if the current tool window is auto-hidden and its control cannot take
	/// focus, the active window is set again from GetActiveWindow.
	/// </summary>
	private void FocusFormCaption(object sender, EventArgs e)
	{
		if (LayoutManager.IsLayoutLoading())
			return;

		DockedToolWindow toolWindow = GetCurrentWindow() as DockedToolWindow;
		if (toolWindow != null && toolWindow.IsAutoHidden() && (toolWindow.GetControl() != null) && !toolWindow.GetControl().CanFocus)
			SetActiveWindow(GetActiveWindow());
	}

	#endregion

	#region HostEvents handlers
	/// <summary>
	/// Does nothing while bars are being customized. When the main form is disabled, Ctrl+Tab and
	/// Ctrl+Shift+Tab are sent as a built WM_KEYDOWN to the nearest tab control above the focused
	/// control, and marked handled if that control consumes them. Every key then stops there.
	/// </summary>
	void ShortcutHolder_KeyDown(object sender, KeyEventArgs e)
	{
		if (barManager.IsCustomizing)
			return;

		if (mdiFormController.IsHandleCreated && !UnsafeNativeMethods.IsWindowEnabled(mdiFormController.Handle))
		{
			if (e.KeyData == (Keys.Control | Keys.Tab) || e.KeyData == (Keys.Control | Keys.Shift | Keys.Tab))
			{
				IntPtr focusHandle = UnsafeNativeMethods.GetFocus();
				Control control = Control.FromHandle(focusHandle);
				if (control != null)
				{
					Crownwood.DotNetMagic.Controls.TabControl tabControl = null;
					while (tabControl == null)
					{
						if (control.Parent == null)
							break;

						tabControl = control.Parent as Crownwood.DotNetMagic.Controls.TabControl;
						control = control.Parent;
					}

					if (tabControl != null)
					{
						Message message = new Message();
						message.Msg = WM_KEYDOWN;
						message.WParam = new IntPtr((int)e.KeyData);
						message.HWnd = tabControl.Handle;
						if (tabControl.PreProcessMessage(ref message))
							e.Handled = true;
					}
				}
			}
			return;
		}

		// Holding Ctrl starts the cycling mode checked by DocumentActivate_Click.
		if (e.Control)
			IsShowTabOnCtrl = true;
	}

	/// <summary>
	/// Releasing Ctrl while the main form is enabled ends cycling: the active page moves to the
	/// front of the recent list and the cursor returns to the start.
	/// </summary>
	void ShortcutHolder_KeyUp(object sender, KeyEventArgs e)
	{
		if (mdiFormController.IsHandleCreated && UnsafeNativeMethods.IsWindowEnabled(mdiFormController.Handle) && !e.Control)
		{
			IsShowTabOnCtrl = false;
			pageIndex = 0;
		}
	}

	void Options_OptionsChanged(string sectionName)
	{
		if (sectionName == "Shell")
			recentWindowsCount = (int)ServiceManager.Options.GetValue(sectionName, "WindowMenuItemsCount");
	}

	/// <summary>
	/// Detaches the docking and tab-group handlers attached during setup; the tab-group ones only
	/// if the groups were ever created.
	/// </summary>
	void Host_ModulesUnloading()
	{
		if (mdiFormController != null)
		{
			this.dockingManager.ContentAutoHideClosed -= new DockingManager.ContentHandler(this.dockingManager_ContentAutoHideClosed);
			this.dockingManager.ContentHidden -= new DockingManager.ContentHiddenHandler(this.dockingManager_ContentHiddenEvent);
			this.dockingManager.ContentHiding -= this.dockingManager_ContentHidingEvent;
			this.dockingManager.LayoutChanged -= new EventHandler(this.FocusFormCaption);
			this.dockingManager.DoubleClickDock -= new DockingManager.DoubleClickDockHandler(this.dockingManager_DoubleClickDockEvent);
			this.dockingManager.FloatingFormActivated -= new DockingManager.FloatingFormHandler(this.dockingManager_FloatingFormEvent);
			this.dockingManager.WindowActivated -= new DockingManager.WindowHandler(this.dockingManager_WindowEvent);

			if (this.tabbedGroups != null)
			{
				this.tabbedGroups.TabControlCreated -= new TabbedGroups.TabControlCreatedHandler(this.tabbedGroups_TabControlCreated);
				this.tabbedGroups.TabControlRemoved -= new TabbedGroups.TabControlRemovedHandler(this.tabbedGroups_TabControlRemoved);
				this.tabbedGroups.PageChanged -= new TabbedGroups.PageChangeHandler(this.tabbedGroups_PageChanged);
				this.tabbedGroups.PageRemoving -= new TabbedGroups.PageRemovingHandler(this.tabbedGroups_PageRemoving);
				this.tabbedGroups.PageCloseRequest -= new TabbedGroups.PageCloseRequestHandler(this.tabbedGroups_PageCloseRequest);
				this.tabbedGroups.PageContextMenu -= new TabbedGroups.PageContextMenuHandler(this.tabbedGroups_PageContextMenu);
			}
		}
	}

	/// <summary>
	/// Waits for the shortcut manager to be created, then unsubscribes itself so the key handlers
	/// are attached exactly once.
	/// </summary>
	void ServiceManager_ServiceCreated(Guid serviceType, object serviceProvider)
	{
		if (serviceProvider is IShortcutManager)
		{
			ServiceManager.ServiceCreated -= ServiceManager_ServiceCreated;
			ServiceManager.Shortcuts.KeyDown += ShortcutHolder_KeyDown;
			ServiceManager.Shortcuts.KeyUp += ShortcutHolder_KeyUp;
		}
	}

	/// <summary>
	/// Runs on DocumentClosed. When the last document has closed and no window is current, or the
	/// current one was that document's window, the main form gets focus.
	/// </summary>
	void Documents_CollectionChanged(IDocument document)
	{
		if (ServiceManager.Documents.Count == 0)
		{
			if (GetCurrentWindow() == null || GetCurrentWindow() == document.Window)
				((Form)mdiFormController).Focus();
		}
	}
	
	/// <summary>
	/// Re-applies the mapped style to the docking layout and to every tracked tab control, with the
	/// same close-button rule as tabbedGroups_TabControlCreated.
	/// </summary>
	void VisualStyle_StyleChanged(object sender, EventArgs e)
	{
		VisualStyle style = ServiceManager.VisualStyle.Style;
		dockingManager.Style = VisualStyleMapper.Convert(style);

		foreach (Crownwood.DotNetMagic.Controls.TabControl tabControl in documentTabcontrols)
		{
			tabControl.Style = VisualStyleMapper.Convert(style);
			tabControl.CloseButtonsOnTabs = style > VisualStyle.Office2007;
			tabControl.ShowClose = !tabControl.CloseButtonsOnTabs;
			tabControl.ShowArrows = tabControl.ShowClose;
		}
	}
	#endregion
}
