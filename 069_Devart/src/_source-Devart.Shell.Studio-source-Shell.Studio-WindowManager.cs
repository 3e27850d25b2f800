/*
 * Tracks the shell's windows as a collection and carries out the window service: changing the
 * active window, modal-dialog bookkeeping, and a cache of registered tool windows. Setting
 * ActiveWindow switches UI contexts, raises deactivate and activate events, refreshes the property
 * browser and status bar, and notifies the document or hosted tool control. EnterModalMode and
 * LeaveModalMode must be called in matched, nested pairs; they share a nesting counter, a stack of
 * bar-manager forms and one thread hook. Tool-window entries are read from the registry into
 * toolList, written to a cache stream by SaveToCache and read back by LoadFromCache in the same
 * field order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Controls;
using System.Drawing;
using System.Collections;
using Microsoft.Win32;
using System.IO;
using DevExpress.XtraBars;
using Crownwood.DotNetMagic.Common;
using Devart.Shell.Utils;

[System.Reflection.DefaultMember("Item")]
public abstract partial class WindowManager : System.Collections.CollectionBase, IWindowService, ICacheable
{
	protected WindowManager()
	{
		// The hook delegate and the thread-safe show delegate are kept in fields so they stay
		// alive while native code or a pending BeginInvoke still refers to them.
		myModalControls = new List<Control>();
		hookModal = IntPtr.Zero;
		hook = new UnsafeNativeMethods.Hook(OnHook);
		showWindowThreadSafeDelegate = new WindowShowDelegate(DoShowWindow);
	}

	internal static void ReplaceListItems(ref ArrayList list, object value, bool isCollection)
	{
		// Leaves the list untouched when it already holds exactly this single value. Example: list
		// [x], value x, isCollection false returns at once.
		if (!isCollection && list != null && list.Count == 1 && list[0] == value)
			return;

		if (list != null)
			list.Clear();

		// A null value leaves an existing list cleared but not null; a null list with a null value
		// stays null.
		if (value != null)
		{
			if (list == null)
				list = new ArrayList();

			if (isCollection)
			{
				// With isCollection set, value is expected to be an ICollection whose items
				// replace the list contents.
				list.AddRange(value as ICollection);
				return;
			}
			list.Add(value);
		}
	}

	#region IWindowService Members

	IWindow IWindowService.this[int index]
	{
		get { return (IWindow)this.List[index]; }
	}

	IWindow IWindowService.ActiveDocumentWindow
	{
		get { return GetActiveWindow() as DocumentDialog; }
	}

	IWindow IWindowService.ActiveWindow
	{
		get
		{
			return activeWindow;
		}
		set
		{
			// Re-assigning the current window does nothing, so no events fire twice.
			if (activeWindow == value)
				return;

			//Reduce flickering by suppressing UI context changes
			ServiceManager.UIContexts.SetUIContextChangesSuspense(true);
			try
			{
				IWindow oldActiveWindow = activeWindow;
				activeWindow = value;

				// While suspended, only the field, status bar and document or tool notification
				// change; no UI contexts switch and no activation events are raised.
				if (!activeWindowSuspendChange)
				{
					if (oldActiveWindow != null)
					{
						if (!activeWindowSuspendActiveUIContextChange)
						{
							// The old context is turned off only when the new window has a context
							// of its own (or there is none) and that context differs, so moving to
							// a window without a context leaves the previous one active.
							if ((value == null) || (IsWindowWithUIContext(value)))
							{
								string uiContext = GetActiveUIContextForWindow(oldActiveWindow, null);
								if (!string.IsNullOrEmpty(uiContext) && (uiContext != GetActiveUIContextForWindow(value, null)))
									ServiceManager.UIContexts.SetUIContextActive(uiContext, false);
							}
						}
						RaiseWindowDeactivated(oldActiveWindow);
					}
					if (value != null)
					{
						OnWindowActivateShowActiveUIContext(value, null, true);
						RaiseWindowActivated(value);
					}

					if ((ServiceManager.Shell.IdeType != IdeType.Visual) && (ServiceManager.TryGetService(typeof(IPropertyBrowserService).GUID) != null))
					{
						ServiceManager.PropertyBrowser.UpdateSelectedObject(false);
					}
				}

				if (value != null)
				{
					OnWindowActivateSetStatusBarInfo(value);
				}
				IDocumentWindow documentWindow = (value as IDocumentWindow);
				if (documentWindow != null)
				{
					documentWindow.Document.OnActivate();
				}
				else
				{
					IToolWindow toolWindow = (value as IToolWindow);
					if ((toolWindow != null) && (toolWindow.HostedControl != null))
					{
						((IToolWindowControl)toolWindow.HostedControl).OnToolWindowActivated();
					}
				}
			}
			finally
			{
				ServiceManager.UIContexts.SetUIContextChangesSuspense(false);
			}
		}
	}

	IWin32Window IWindowService.DialogOwner
	{
		get
		{
			IWin32Window result = null;
			IntPtr parent = IntPtr.Zero;

			// The main window handle is only read on the UI thread; from other threads, or when
			// the main window is missing or disabled, a thread window is searched for instead.
			if (ServiceManager.SyncInvoke == null || !((ISynchronizeInvoke)ServiceManager.SyncInvoke).InvokeRequired)
			{
				parent = ServiceManager.MainWindow.Handle;
			}

			if (parent == IntPtr.Zero || !UnsafeNativeMethods.IsWindow(parent) || !UnsafeNativeMethods.IsWindowEnabled(parent))
			{
				//Try to find any appropriate window
				object win = new Win32Window(IntPtr.Zero);
				// The callback overwrites win for every visible, enabled window of this thread, so
				// the last such window in enumeration order wins.
				UnsafeNativeMethods.EnumThreadWindows(UnsafeNativeMethods.GetCurrentThreadId(),
				  new UnsafeNativeMethods.EnumWindowsCallback2(ActiveWindowFilterCallback), ref win);

				parent = ((Win32Window)win).Handle;
			}

			result = Control.FromHandle(parent);

			// Handles not owned by a WinForms control are wrapped so callers always get an
			// IWin32Window.
			if (result == null)
				result = new Win32Window(parent);
			
			return result;
		}
	}

	/// <summary>
	/// Serves two enumerations, chosen by the type of data: a Win32Window keeps the latest visible
	/// enabled window, and an IntPtr list collects hidden windows that have no parent. Returning
	/// true always continues the enumeration.
	/// </summary>
	private static bool ActiveWindowFilterCallback(IntPtr hwnd, ref object data)
	{
		if (data is Win32Window)
		{
			if (UnsafeNativeMethods.IsWindowVisible(hwnd) != 0 && UnsafeNativeMethods.IsWindowEnabled(hwnd))
			{
				data = new Win32Window(hwnd);
			}

			return true;
		}
		else if (data is IList<IntPtr>)
		{
			if (UnsafeNativeMethods.IsWindowVisible(hwnd) != 0)
				return true;

			IntPtr parent = UnsafeNativeMethods.GetParent(hwnd);

			if (parent != IntPtr.Zero)
				return true;

			((IList<IntPtr>)data).Add(hwnd);
			
			return true;
		}

		// Any other data type is a misuse of this callback.
		throw new InvalidOperationException();
	}

	string IWindowService.CurrentTheme
	{
		get
		{
			string theme = string.Empty;
			string color = string.Empty;
			string size = string.Empty;
			bool ok = ThemeHelper.GetCurrentThemeName(ref theme, ref color, ref size);
			// Returns an empty string when the theme name cannot be read.
			if (!ok)
				return string.Empty;
			return theme;
		}
	}

	WindowsLayout IWindowService.Layout
	{
		// Layout is always Default and assignments are ignored.
		get { return WindowsLayout.Default; }
		set {  }
	}

	public bool IsSuspended()
	{
		return activeWindowSuspendChange;
	}

	public void SetSuspended(bool value)
	{
		activeWindowSuspendChange = value;
	}

	public void AdjustControlsStyle(Control control)
	{
	}

	/// <summary>
	/// Shows the specified document in dialog mode.
	/// </summary>
	/// <param name="document">Document to show.</param>
	public void ShowDocumentDialog(IDocument document)
	{
		// UI context changes stay suspended for the whole modal dialog and are resumed even if
		// showing it throws.
		ServiceManager.UIContexts.SetUIContextChangesSuspense(true);
		try
		{
			IWindow oldOwnerWin = GetActiveWindow();
			using (DocumentDialog form = new DocumentDialog(document, oldOwnerWin))
			{
				// The document is registered before the modal loop starts; the form is disposed
				// once ShowDialog returns.
				ServiceManager.Documents.Add(document);
				form.ShowDialog();
			}
		}
		finally
		{
			ServiceManager.UIContexts.SetUIContextChangesSuspense(false);
		}
	}

	public IDocumentWindow CreateDocumentWindowPane(IDocument document)
	{
		return new DocumentWindowPane(document);
	}

	/// <summary>
	/// Ensures the window is visible and activated.
	/// </summary>
	/// <param name="window">Window to ensure visibility and activation of.</param>
	/// <param name="forceActivate">Force activation of the window's control.</param>
	public void ShowWindowThreadSafe(IWindow window, bool forceActivate)
	{
		if (ServiceManager.SyncInvoke.InvokeRequired)
		{
			// Marshalled asynchronously, so from a worker thread this returns before the window is
			// shown.
			ServiceManager.SyncInvoke.BeginInvoke(showWindowThreadSafeDelegate, new object[] { window, forceActivate });
			return;
		}

		DoShowWindow(window, forceActivate);
	}

	public void EnterModalMode(IntPtr owner)
	{
		if (ServiceManager.SyncInvoke != null && ServiceManager.SyncInvoke.InvokeRequired)
			return;

		// The thread hook is installed only on the outermost modal level and shared by nested
		// levels.
		if (nestedModalCounter == 0)
		{
			hookModal = UnsafeNativeMethods.SetWindowsHookEx(10, hook, 0,
			  UnsafeNativeMethods.GetCurrentThreadId());
		}
		nestedModalCounter++;

		Control modal = Control.FromHandle(owner);
		ModalDialogHost dockingLayout = modal as ModalDialogHost;
		if (ServiceManager.Globals.GetVariableExists("BarManager"))
		{
			BarManager barManager = ServiceManager.Globals["BarManager"] as BarManager;
			if (barManager != null)
			{
				// The bar manager's current form is pushed here and restored by LeaveModalMode in
				// reverse order. Example: two nested calls leave counter 2 and stack [F0, F1]; the
				// first Leave restores F1, the second restores F0.
				myModalControls.Add(barManager.Form);
				// The bar manager is re-parented unless the owner is a dialog host that is not the
				// shell main window.
				if ((dockingLayout == null) || dockingLayout.IsShellMainWindow())
				{
					barManager.Form = modal;
				}
			}
		}
	}

	public void LeaveModalMode()
	{
		if (ServiceManager.SyncInvoke != null && ServiceManager.SyncInvoke.InvokeRequired)
			return;

		if (ServiceManager.WasMainWindowEverCreated && ServiceManager.MainWindow.Handle == IntPtr.Zero)
		{
			//We have lost the main window, so we do self-destruction
			UnsafeNativeMethods.TerminateProcess(UnsafeNativeMethods.GetCurrentProcess(), 0);
		}

		nestedModalCounter--;
		if (nestedModalCounter < 0)
			throw new InvalidOperationException();

		// After the decrement the counter equals the stack index of the form pushed by the
		// matching EnterModalMode.
		int index = nestedModalCounter;

		BarManager barManager = null;
		if (index >= 0 && ServiceManager.Globals.GetVariableExists("BarManager"))
		{
			barManager = ServiceManager.Globals["BarManager"] as BarManager;
			if (barManager != null)
			{
				Control oldOwner = myModalControls[index];
				ModalDialogHost dockingLayout = oldOwner as ModalDialogHost;
				if ((dockingLayout == null) || dockingLayout.IsShellMainWindow())
				{
					barManager.Form = oldOwner;
				}
				myModalControls.RemoveAt(index);
			}
		}

		if (barManager != null)
		{
			// Still modal while at least one outer level remains.
			barManager.SelectionInfo.ModalDialogActive = (index > 0);
		}

		// The hook is removed only when the outermost level ends.
		if (nestedModalCounter == 0)
		{
			UnsafeNativeMethods.UnhookWindowsHookEx(hookModal);
			hookModal = IntPtr.Zero;
		}
	}

	event WindowEventHandler IWindowService.WindowCreated
	{
		// Synchronized accessors lock on this instance while changing the delegate field.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		add { InternalOnWindowCreated += value; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		remove { InternalOnWindowCreated -= value; }
	}

	event DocumentWindowEventHandler IWindowService.WindowActiveViewChanged
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		add { InternalOnWindowActiveViewChanging += value; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		remove { InternalOnWindowActiveViewChanging -= value; }
	}

	event WindowEventHandler IWindowService.WindowActivated
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		add { InternalOnWindowActivated += value; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		remove { InternalOnWindowActivated -= value; }
	}

	event WindowEventHandler IWindowService.WindowDeactivated
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		add { InternalOnWindowDeactivated += value; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		remove { InternalOnWindowDeactivated -= value; }
	}

	event WindowEventHandler IWindowService.TabbedWindowClosed
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		add { InternalTabbedWindowClose += value; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		remove { InternalTabbedWindowClose -= value; }
	}

	#endregion

	/// <summary>
	/// Target of the thread-safe show delegate; forceActivate selects Activate over ShowNoActivate.
	/// </summary>
	private void DoShowWindow(IWindow window, bool forceActivate)
	{
		if (forceActivate)
		{
			window.Activate();
		}
		else
		{
			window.ShowNoActivate();
		}
	}

	internal virtual void ResizeFloatingToolWindow(IToolWindow tool, Size value)
	{
		Control control = tool.HostedControl;
		IntPtr hwnd = control.Handle;
		// Walks up the parent chain to the first window whose style has bit 0x80000 set; if that
		// window is the main window, the tool is not floating and nothing is resized.
		while (hwnd != IntPtr.Zero)
		{
			int style = UnsafeNativeMethods.GetWindowLong(hwnd, -16);
			if ((style & 0x80000) != 0)
			{
				if (hwnd == ServiceManager.MainWindow.Handle)
					hwnd = IntPtr.Zero;

				break;
			}

			hwnd = UnsafeNativeMethods.GetParent(hwnd);
		}

		if (hwnd != IntPtr.Zero)
		{
			NativeMethods.RECT winRect = new NativeMethods.RECT();
			UnsafeNativeMethods.GetWindowRect(hwnd, ref winRect);
			// Keeps the current position and width and sets the height to the control's floating
			// height plus the tool-window caption height.
			UnsafeNativeMethods.SetWindowPos(hwnd, IntPtr.Zero, winRect.left, winRect.top,
			  winRect.right - winRect.left, ((IToolWindowControl)control).FloatingSize.Height +
			  SystemInformation.ToolWindowCaptionHeight, 0x200 | 0x4 | 0x2);
		}
	}

	internal void NotifyActiveViewChanged(IDocumentWindow documentWindow, IDocumentView oldDocView, IDocumentView newDocView)
	{
		// The old view's context is set inactive first, then the new view's context is set active.
		OnWindowActivateShowActiveUIContext(documentWindow, oldDocView, false);
		if (newDocView != null)
		{
			OnWindowActivateShowActiveUIContext(documentWindow, newDocView, true);
		}

		// Listeners receive the window and both views after the contexts have been switched; the
		// status bar is refreshed last.
		if (InternalOnWindowActiveViewChanging != null)
			InternalOnWindowActiveViewChanging(documentWindow, oldDocView, newDocView);

		OnWindowActivateSetStatusBarInfo(documentWindow);
	}

	/// <summary>
	/// Called once, on the first LoadFromCache.
	/// </summary>
	protected virtual void EnsureCacheLoaded()
	{ }

	/// <summary>
	/// Raises the WindowCreated event of IWindowService interface.
	/// </summary>
	protected void RaiseWindowCreated(IWindow window)
	{
		if (InternalOnWindowCreated != null)
			InternalOnWindowCreated(window);
	}

	/// <summary>
	/// Raises the WindowActivated event of IWindowService interface.
	/// </summary>
	protected void RaiseWindowActivated(IWindow window)
	{
		if (InternalOnWindowActivated != null)
			InternalOnWindowActivated(window);
	}

	/// <summary>
	/// Raises the WindowDeactivated event of IWindowService interface.
	/// </summary>
	protected void RaiseWindowDeactivated(IWindow window)
	{
		if (InternalOnWindowDeactivated != null)
			InternalOnWindowDeactivated(window);
	}

	/// <summary>
	/// Raises the TabbedWindowClosed event of IWindowService interface.
	/// </summary>
	internal void RaiseTabbedWindowClosed(IWindow window)
	{
		if (InternalTabbedWindowClose != null)
			InternalTabbedWindowClose(window);
	}

	/// <summary>
	/// Linear scan that returns the first tool window with a matching Id, or null.
	/// </summary>
	public virtual IToolWindow FindToolWindow(Guid typeId)
	{
		int count = this.List.Count;
		for (int index = 0; index < count; index++)
		{
			IToolWindow wnd = this.List[index] as IToolWindow;
			if (wnd != null && wnd.Id == typeId)
			{
				return wnd;
			}
		}
		return null;
	}


	public IWindow GetWindowFromControl(Control control)
	{
		Control parent = control;
		IWindow window = null;
		// The nearest enclosing view or window host decides the result; null when no ancestor is a
		// host.
		while (parent != null)
		{
			if (parent is DocumentViewHost)
			{
				window = (parent as DocumentViewHost).GetToolWindow().Window;
			}
			else if (parent is DocumentWindowHost)
			{
				window = (parent as DocumentWindowHost).GetDocumentWindow();
			}
			if (window != null)
				break;
			parent = parent.Parent;
		}
		return window;
	}

	public virtual void Unload()
	{
		// Dispose all windows
		int n = this.List.Count;
		// Every element is cast to IDisposable, so each stored window is expected to implement it.
		for (int i = 0; i < n; i++)
		{
			((IDisposable)this.List[i]).Dispose();
		}
		this.List.Clear();
	}

	public void RemoveWindow(IWindow value)
	{
		// Compares references and removes only the first match.
		for (int i = 0; i < this.Count; i++)
		{
			if (GetWindow(i) == value)
			{
				RemoveAt(i);
				return;
			}
		}
	}

	#region Private Members

	private int OnHook(int code, IntPtr wParam, IntPtr lParam)
	{
		// On hook code 4, hidden parentless windows of this thread are re-placed in Z order after
		// the window in wParam, with the flags passed keeping their position and size.
		if (code == 4)
		{
			object data = new List<IntPtr>();
			UnsafeNativeMethods.EnumThreadWindows(UnsafeNativeMethods.GetCurrentThreadId(),
			  new UnsafeNativeMethods.EnumWindowsCallback2(ActiveWindowFilterCallback), ref data);

			foreach (IntPtr childHwnd in ((IList<IntPtr>)data))
			{
				UnsafeNativeMethods.SetWindowPos(childHwnd, wParam, 0, 0, 0, 0, 0x80 | 0x10 | 0x2 | 0x1);
			}
		}

		// Passes every event to the next hook in the chain.
		return UnsafeNativeMethods.CallNextHookEx(hookModal, code, wParam, lParam);
	}

	private bool IsWindowWithUIContext(IWindow value)
	{
		IToolWindow toolWindow = value as IToolWindow;
		if (toolWindow != null)
		{
			// A non-linkable tool window always counts as having a context; a linkable one only
			// when its created control reports a non-null UIContext.
			return (!toolWindow.Linkable ||
				(
					toolWindow.IsControlCreated &&
					toolWindow.HostedControl is IToolWindowControl &&
					((IToolWindowControl)toolWindow.HostedControl).UIContext != null
				));
		}
		return (value is IDocumentWindow);
	}

	private string GetActiveUIContextForWindow(IWindow wnd, IDocumentView viewIfNeedForWindow)
	{
		// Null when a tool window's control is not created or a document window has no active
		// view.
		string uiContext = null;

		if (wnd is IToolWindow)
		{
			IToolWindowControl toolControl = null;
			if ((wnd as IToolWindow).IsControlCreated)
				toolControl = (wnd as IToolWindow).HostedControl as IToolWindowControl;
			if (toolControl != null)
				uiContext = toolControl.UIContext;
		}
		else if (wnd is IDocumentWindow)
		{
			// Without an explicit view, the document window's active view supplies the context.
			if (viewIfNeedForWindow == null)
				viewIfNeedForWindow = ((IDocumentWindow)wnd).ActiveView;

			if (viewIfNeedForWindow != null)
				uiContext = viewIfNeedForWindow.UIContext;
		}

		return uiContext;
	}

	private void OnWindowActivateShowActiveUIContext(IWindow wnd, IDocumentView viewIfNeedForWindow, bool value)
	{
		ServiceManager.UIContexts.SetUIContextActive(
		  GetActiveUIContextForWindow(wnd, viewIfNeedForWindow), value);

	}
	 
	/// <summary>
	/// The activation setter and NotifyActiveViewChanged pass the window becoming active.
	/// </summary>
	private void OnWindowActivateSetStatusBarInfo(IWindow oldActiveWindow)
	{
		ServiceManager.StatusBar.Clear();

		IStatusBarUser obj = null;

		// The status-bar user is looked up in order: active view control, document, then the
		// parent of a dependent document.
		if (oldActiveWindow is IDocumentWindow)
		{
			obj = ((IDocumentWindow)oldActiveWindow).ActiveView.Control as IStatusBarUser;
			if (obj == null)
				obj = (((IDocumentWindow)oldActiveWindow).Document as IStatusBarUser);
			if (obj == null && (((IDocumentWindow)oldActiveWindow).Document is IDependedDocument))
				obj = (((IDependedDocument)((IDocumentWindow)oldActiveWindow).Document).ParentDocument) as IStatusBarUser;
		}
		else if (oldActiveWindow is IToolWindow)
			obj = ((IToolWindow)oldActiveWindow).HostedControl as IStatusBarUser;

		AsyncOperationQueue asyncService = null;
		if (ServiceManager.IsServiceLoaded(typeof(IAsyncOperationService)))
			asyncService = (AsyncOperationQueue)ServiceManager.AsyncOperations;

		// Pending async operations take the status text; otherwise it shows the Ready text.
		// SetInfo runs afterwards, so a window's own info is written after either.
		if (asyncService != null && asyncService.GetOperations().Count > 0)
			asyncService.ProposeOperationDescription();
		else
			ServiceManager.StatusBar.SetText(GlossaryRes.Ready);

		if (obj != null && obj.UseStatusBar)
			obj.SetInfo();
	}

	private void AddToolEntry(Guid ctrlID, Guid typeId, string caption, Image icon)
	{
		if (toolList == null)
		{
			toolList = new ArrayList();
		}

		toolList.Add(new CachedWindowEntry(ctrlID, typeId, caption, icon));
	}

	protected void LoadToolWindowsFromRegistry()
	{
		RegistryKey regItems = null;
		try
		{
			regItems = Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.RegistryRoot + @"ToolWindows", false);
		}
		catch (Exception e)
		{
			ErrorLogger.HandleException(e);
			return;
		}

		// A missing ToolWindows key means there is nothing to load.
		if (regItems == null)
			return;

		string[] keyNames = null;
		try
		{
			keyNames = regItems.GetSubKeyNames();
		}
		catch (Exception e)
		{
			ErrorLogger.HandleException(e);
		}

		try
		{
			if (keyNames != null)
			{
				foreach (string key in keyNames)
				{
					Guid id = Guid.Empty;
					try
					{
						// Each subkey name must be a GUID; other names are logged and skipped.
						id = new Guid(key);
					}
					catch (Exception e)
					{
						ErrorLogger.HandleException(e);
						continue;
					}

					RegistryKey run = null;
					try
					{
						run = regItems.OpenSubKey(key, false);
					}
					catch (Exception e)
					{
						ErrorLogger.HandleException(e);
					}

					if (run != null)
					{
						try
						{
							Guid typeId = new Guid(run.GetValue("Module", "") as string);
							// IconId defaults to -1 when absent; a bad Module GUID or IconId drops
							// only that entry.
							int iconId = int.Parse(run.GetValue("IconId", "-1") as string);
							AddToolEntry(id, typeId, InstanceCounter.GetNameValue(run, "Caption", ""), ServiceManager.Images.GetImage(iconId));
						}
						catch (Exception e)
						{
							ErrorLogger.HandleException(e);
						}
						finally
						{
							// Each subkey is closed even when reading its values fails; the parent
							// key is closed in the outer finally.
							run.Close();
						}
					}
				}
			}
		}
		finally
		{
			regItems.Close();
		}
	}

	public void DiscardLoadedData()
	{
		// Iterates backwards so RemoveAt does not shift entries still to be visited; only tool
		// windows are disposed and removed. Going through InnerList skips the CollectionBase
		// remove hooks.
		for (int i = InnerList.Count - 1; i >= 0; i--)
		{
			if (InnerList[i] is IToolWindow)
			{
				if (InnerList[i] is IDisposable)
				{
					((IDisposable)InnerList[i]).Dispose();
				}
				InnerList.RemoveAt(i);
			}
		}
	}

	public void LoadFromCache(Stream session)
	{
		if (!toolsInitialized)
		{
			toolsInitialized = true;
			EnsureCacheLoaded();
		}

		// Reads the layout SaveToCache writes: an Int32 count, then per entry two GUIDs, a string
		// and an image.
		int cnt = CacheSerializer.ReadInt32(session);
		for (int i = 0; i < cnt; i++)
		{
			Guid ctrlID = CacheSerializer.ReadGuid(session);
			Guid typeID = CacheSerializer.ReadGuid(session);
			string caption = CacheSerializer.ReadUntrimmedString(session);
			Image icon = CacheSerializer.ReadImage(session);
			AddCachedToolEntry(ctrlID, typeID, caption, icon);
		}
	}

	public void SaveToCache(Stream session)
	{
		LoadToolWindowsFromRegistry();
		// Writes a count of zero when no entries were loaded, so the reader still finds a valid
		// header.
		CacheSerializer.WriteInt32(session, this.toolList == null ? 0 : this.toolList.Count);
		if (this.toolList != null)
		{
			foreach (CachedWindowEntry entry in toolList)
			{
				CacheSerializer.WriteGuid(session, entry.ctrlId);
				CacheSerializer.WriteGuid(session, entry.typeId);
				CacheSerializer.WriteString(session, entry.caption);
				CacheSerializer.WriteImage(session, entry.icon);
			}
		}
	}


	#endregion

	#region Private Fields
	/// <summary>
	/// Set through SetSuspended; checked by the ActiveWindow setter.
	/// </summary>
	private bool activeWindowSuspendChange;
	private IWindow activeWindow;
	private bool activeWindowSuspendActiveUIContextChange = false;
	/// <summary>
	/// Stack of bar-manager forms saved by EnterModalMode, indexed by nesting depth.
	/// </summary>
	private List<Control> myModalControls;
	/// <summary>
	/// Depth of nested modal mode; zero means the hook is not installed.
	/// </summary>
	private int nestedModalCounter;
	private IntPtr hookModal;
	private UnsafeNativeMethods.Hook hook;
	private bool toolsInitialized;
	private WindowShowDelegate showWindowThreadSafeDelegate;
	/// <summary>
	/// CachedWindowEntry items from the registry; null until the first entry is added.
	/// </summary>
	private ArrayList toolList;

	private WindowEventHandler InternalOnWindowCreated;
	private DocumentWindowEventHandler InternalOnWindowActiveViewChanging;
	private WindowEventHandler InternalOnWindowActivated;
	private WindowEventHandler InternalOnWindowDeactivated;
	private WindowEventHandler InternalTabbedWindowClose;
	#endregion
}
