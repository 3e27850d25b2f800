/*
 * Installs three hooks on the current thread (call-window-procedure, mouse and get-message) and
 * turns what they see into named events for whichever attached host window has focus. AttachHost
 * registers each host's window handle in a dictionary. A SETFOCUS seen by the window-procedure
 * hook looks that handle up, rebuilds its ancestor table and makes it the active control, and
 * KILLFOCUS clears it. Mouse moves are stored and reported later by a 25 ms timer, and a leave
 * notification is requested once per tracking cycle so WM_MOUSELEAVE reaches the message hook.
 * Each callback wraps its work in Invoke and then passes the message on with CallNextHookEx,
 * except the mouse hook when a handler reports the message handled.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Devart.Shell;
using Devart.SytaTor.ZalbeLia;
using Devart.Common;

namespace InputHooks
{
	internal class InputHookMonitor : HookHostBase
	{
		/// <summary>
		/// Per-host state: whether a leave notification is currently requested, and the host
		/// window's ancestors keyed by handle with their depth from the top.
		/// </summary>
		private class WindowHostState : HostWindow
		{
			private bool isCapturing = false;
			private Dictionary<IntPtr, int> parents;

			public WindowHostState(IntPtr mainControl, IHostManager host)
				: base(mainControl, host)
			{
				ParentDepths = new Dictionary<IntPtr, int>();
			}

			public bool IsTrackingMouse
			{
				get { return isCapturing; }
				set { isCapturing = value; }
			}

			public Dictionary<IntPtr, int> ParentDepths
			{
				get { return parents; }
				set { parents = value; }
			}
		}

		/// <summary>
		/// The delegate fields keep each callback referenced while its native hook is installed,
		/// since the hook holds no managed reference that would stop the garbage collector from
		/// reclaiming the delegate.
		/// </summary>
		private UnsafeNativeMethods.Hook wndProcHookProc;
		private IntPtr wndProcHook;

		private UnsafeNativeMethods.Hook mouseProc;
		private IntPtr mouseHook;

		private UnsafeNativeMethods.Hook messageProc;
		private IntPtr messageHook;

		/// <summary>
		/// Latest mouse-move data, overwritten on every move over the active host and read by the
		/// timer tick.
		/// </summary>
		private NativeMethods.MOUSEHOOKSTRUCTEX mouseMoveParameter;
		private Dictionary<IntPtr, WindowHostState> hostControlsByHandle = new Dictionary<IntPtr, WindowHostState>();
		private Timer mouseMoveTimer = new Timer();

		/// <summary>
		/// Casts the base class's ActiveControl to the per-host state type this class assigns to
		/// it.
		/// </summary>
		private WindowHostState ActiveHostControl
		{
			get { return (WindowHostState)ActiveControl; }
		}

		protected override void SetHooksEnabled(bool value)
		{
			if (value)
			{
				// Passing no module handle and the current thread id scopes each hook to this
				// thread only.
				wndProcHookProc = new UnsafeNativeMethods.Hook(WndProcHookProc);
				wndProcHook = UnsafeNativeMethods.SetWindowsHookEx(NativeMethods.WH_CALLWNDPROC, wndProcHookProc, IntPtr.Zero, UnsafeNativeMethods.GetCurrentThreadId());

				mouseProc = new UnsafeNativeMethods.Hook(MouseProc);
				mouseHook = UnsafeNativeMethods.SetWindowsHookEx(NativeMethods.WH_MOUSE, mouseProc, IntPtr.Zero, UnsafeNativeMethods.GetCurrentThreadId());

				messageProc = new UnsafeNativeMethods.Hook(MessageProc);
				messageHook = UnsafeNativeMethods.SetWindowsHookEx(NativeMethods.WH_GETMESSAGE, messageProc, IntPtr.Zero, UnsafeNativeMethods.GetCurrentThreadId());
				mouseMoveTimer.Tick += mouseMoveTimer_Tick;
				// At 25 ms, moves are reported at most about forty times a second; the stored move
				// is the latest one seen before the timer fires.
				mouseMoveTimer.Interval = 25;
			}
			else
			{
				UnsafeNativeMethods.UnhookWindowsHookEx(wndProcHook);
				UnsafeNativeMethods.UnhookWindowsHookEx(mouseHook);
				UnsafeNativeMethods.UnhookWindowsHookEx(messageHook);
				mouseMoveTimer.Tick -= mouseMoveTimer_Tick;
				mouseMoveTimer.Dispose();
			}

			base.SetHooksEnabled(value);
		}

		/// <summary>
		/// True for the host window itself or any of its ancestors; windows inside the host are not
		/// matched.
		/// </summary>
		private bool IsMyControl(IntPtr handleControl, WindowHostState childControl)
		{
			if (handleControl == childControl.MainControl)
				return true;

			return childControl.ParentDepths.ContainsKey(handleControl);
		}

		/// <summary>
		/// Walks GetParent upward from the host, then stores each ancestor with its depth counted
		/// from the top. Example: collected [P1 immediate, P2, P3 top] gives P3 depth 0, P2 depth
		/// 1, P1 depth 2.
		/// </summary>
		private void UpdateParentDictionary(WindowHostState childControl)
		{
			childControl.ParentDepths.Clear();
			List<IntPtr> parentsList = new List<IntPtr>();

			IntPtr parent = childControl.MainControl;
			while (parent != IntPtr.Zero)
			{
				parent = UnsafeNativeMethods.GetParent(parent);
				if (parent != IntPtr.Zero)
					parentsList.Add(parent);
			}

			for (int i = parentsList.Count - 1; i >= 0; i--)
			{
				IntPtr hwndParent = parentsList[i];
				int reverseIndex = parentsList.Count - 1 - i;
				childControl.ParentDepths.Add(hwndParent, reverseIndex);
			}
		}

		/// <summary>
		/// Focus loss and move or resize of the active host or an ancestor raise events; menu-loop
		/// messages raise events whatever window they target.
		/// </summary>
		private void wndProcHookHandle(NativeMethods.CWPSTRUCT message)
		{
			if (IsMyControl(message.hWnd, ActiveHostControl))
			{
				if (message.message == (uint)WindowsMessage.KILLFOCUS)
				{
					// Clearing the flag makes the next mouse move request a fresh leave
					// notification.
					ActiveHostControl.IsTrackingMouse = false;
					EventSinkInvoke(ActiveControl, "LostFocus");
				}
				else if (message.message == (uint)WindowsMessage.WINDOWPOSCHANGED)
				{
					NativeMethods.WINDOWPOS wp = (NativeMethods.WINDOWPOS)System.Runtime.InteropServices.Marshal.PtrToStructure(message.lParam, typeof(NativeMethods.WINDOWPOS));
					// A change that moves or resizes the window raises the event.
					if ((wp.flags & NativeMethods.SWP_NOSIZE) == 0 || (wp.flags & NativeMethods.SWP_NOMOVE) == 0)
					{
						EventSinkInvoke(ActiveControl, "PositionChanging");
					}
				}
			}

			if (message.message == (uint)WindowsMessage.ENTERMENULOOP)
			{
				EventSinkInvoke(ActiveControl, "EnterMenu");
				return;
			}
			if (message.message == (uint)WindowsMessage.EXITMENULOOP)
			{
				EventSinkInvoke(ActiveControl, "ExitMenu");
			}
		}

		private int WndProcHookProc(int code, IntPtr w, IntPtr lParam)
		{
			Invoke(new Action(() =>
			{
				if (code == NativeMethods.HC_ACTION)
				{
					NativeMethods.CWPSTRUCT message = (NativeMethods.CWPSTRUCT)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(NativeMethods.CWPSTRUCT));
					if (ActiveHostControl != null)
						wndProcHookHandle(message);

					// Runs after wndProcHookHandle, so LostFocus is raised for the control losing
					// focus before ActiveControl is changed or cleared.
					if (message.message == (uint)WindowsMessage.SETFOCUS)
					{
						WindowHostState ch;
						if (hostControlsByHandle.TryGetValue(message.hWnd, out ch))
						{
							// Rebuilt on each focus so the ancestor table reflects the window's
							// current parents.
							UpdateParentDictionary(ch);
							ActiveControl = ch;
						}
					}
					else if (message.message == (uint)WindowsMessage.KILLFOCUS)
					{
						// Only focus leaving the host window itself clears it; KILLFOCUS on an
						// ancestor does not.
						if (ActiveHostControl != null && ActiveHostControl.MainControl == message.hWnd)
							ActiveControl = null;
					}
				}
			}));

			return UnsafeNativeMethods.CallNextHookEx(wndProcHook, code, w, lParam);
		}

		private void SetChildCursor(HostWindow childControl)
		{
			// TME_LEAVE asks Windows to post WM_MOUSELEAVE when the cursor leaves the window; the
			// request ends after one notification, which is why MessageProc resets
			// IsTrackingMouse.
			NativeMethods.TRACKMOUSEEVENT ev = new NativeMethods.TRACKMOUSEEVENT();
			ev.dwFlags = NativeMethods.TME_LEAVE;
			ev.hwndTrack = childControl.MainControl;
			ev.cbSize = Marshal.SizeOf(ev);

			UnsafeNativeMethods.TrackMouseEvent(ref ev);
		}

		/// <summary>
		/// Offsets from the window rectangle plus one pixel. Example: point (300, 200) over a
		/// window whose left and top are (100, 50) gives (199, 149).
		/// </summary>
		private void ConvertToClientCoordinates(NativeMethods.POINT coordinates, IntPtr window, out int x, out int y)
		{
			NativeMethods.RECT r = new NativeMethods.RECT();
			UnsafeNativeMethods.GetWindowRect(window, ref r);
			x = coordinates.x - r.left - 1;
			y = coordinates.y - r.top - 1;
		}

		private MouseEventArgs MouseMoveEventArgsParse(NativeMethods.MOUSEHOOKSTRUCTEX mouseStruct)
		{
			var buttons = Control.MouseButtons;
			int x = mouseStruct.mouseHookStruct.pt.x;
			int y = mouseStruct.mouseHookStruct.pt.y;
			ConvertToClientCoordinates(mouseStruct.mouseHookStruct.pt, mouseStruct.mouseHookStruct.hwnd, out x, out y);
			return new MouseEventArgs(buttons, 0, x, y, 0);
		}

		private MouseEventArgs MouseWeelEventArgsParse(NativeMethods.MOUSEHOOKSTRUCTEX mouseStruct)
		{
			var buttons = Control.MouseButtons;
			var x = mouseStruct.mouseHookStruct.pt.x;
			var y = mouseStruct.mouseHookStruct.pt.y;
			var delta = UnsafeNativeMethods.HiWord((int)mouseStruct.mouseData);
			return new MouseEventArgs(buttons, 0, x, y, delta);
		}

		/// <summary>
		/// Wheel messages go to the active control whatever window the hook reports; clicks and
		/// moves count only when aimed at the host window. A true result makes MouseProc swallow
		/// the message.
		/// </summary>
		private bool MouseProcHandle(long wParam, NativeMethods.MOUSEHOOKSTRUCTEX mouse)
		{
			if ((int)wParam == (int)WindowsMessage.MOUSEWHEEL)
			{
				return EventSinkInvoke(ActiveControl, MouseWeelEventArgsParse(mouse), "MouseWheel");
			}

			if (mouse.mouseHookStruct.hwnd == ActiveControl.MainControl)
			{
				if ((int)wParam == (int)WindowsMessage.LBUTTONDOWN ||
					(int)wParam == (int)WindowsMessage.RBUTTONDOWN)
				{
					return EventSinkInvoke(ActiveControl, "MouseButtonDown");
				}

				if ((int) wParam == (int) WindowsMessage.MOUSEMOVE)
				{
					if (!ActiveHostControl.IsTrackingMouse)
					{
						SetChildCursor(ActiveControl);
						ActiveHostControl.IsTrackingMouse = true;
					}

					// Only the newest move is kept, so a burst of moves within one timer interval
					// collapses into a single MouseMove event.
					mouseMoveParameter = mouse;
					if (!mouseMoveTimer.Enabled)
					{
						mouseMoveTimer.Start();
					}
				}
			}

			return false;
		}

		private void mouseMoveTimer_Tick(object sender, EventArgs e)
		{
			// Returning without stopping leaves the timer running, so the stored move is delivered
			// on the first tick after the popup menu closes.
			if (((IPopupService)ServiceManager.CommandBars).PopupMenuVisible)
			{
				return;
			}

			mouseMoveTimer.Stop();

			if (ActiveControl != null)
			{
				EventSinkInvoke(ActiveControl, MouseMoveEventArgsParse(mouseMoveParameter), "MouseMove");
			}
		}

		private int MouseProc(int code, IntPtr wParam, IntPtr lParam)
		{
			bool handled = false;

			Invoke(new Action(() =>
			{
				if (code == NativeMethods.HC_ACTION)
				{
					if (ActiveHostControl != null)
					{
						var mouse = (NativeMethods.MOUSEHOOKSTRUCTEX)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(NativeMethods.MOUSEHOOKSTRUCTEX));
						handled = MouseProcHandle(wParam.ToInt64(), mouse);
					}
				}
			}));

			// Returning nonzero without calling the next hook keeps the message from reaching the
			// target window procedure.
			if (handled)
				return 1;

			return UnsafeNativeMethods.CallNextHookEx(mouseHook, code, wParam, lParam);
		}

		private int MessageProc(int code, IntPtr wParam, IntPtr lParam)
		{
			Invoke(new Action(() =>
			{
				if (code == NativeMethods.HC_ACTION)
				{
					if (ActiveHostControl != null)
					{
						var message = (NativeMethods.Message)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(NativeMethods.Message));
						// Ends the tracking cycle: the flag is cleared so the next move re-arms
						// tracking, and the pending move timer is stopped so no MouseMove follows
						// MouseLeave.
						if (message.message == (uint)WindowsMessage.MOUSELEAVE && (message.hwnd == ActiveHostControl.MainControl))
						{
							ActiveHostControl.IsTrackingMouse = false;
							mouseMoveTimer.Stop();
							EventSinkInvoke(ActiveControl, "MouseLeave");
						}
					}
				}
			}));

			return UnsafeNativeMethods.CallNextHookEx(messageHook, code, wParam, lParam);
		}

		public override void AttachHost(IHostManager host)
		{
			base.AttachHost(host);

			IntPtr handle = ((IWin32Window)host.Host).Handle;
			WindowHostState child = new WindowHostState(handle, host);
			hostControlsByHandle.Add(handle, child);
			// A host that already has focus becomes active at once, since no SETFOCUS arrives for
			// it; registering the same handle twice makes Dictionary.Add throw.
			if (UnsafeNativeMethods.GetFocus() == handle)
			{
				UpdateParentDictionary(child);
				ActiveControl = child;
			}
		}

		public override void DetachHost(IHostManager host)
		{
			// Clearing the active control first keeps hook events from reaching a host that is
			// being detached.
			if (ActiveControl != null && ActiveControl.HostManager == host)
				ActiveControl = null;

			hostControlsByHandle.Remove(((IWin32Window)host.Host).Handle);
		}
	}
}
