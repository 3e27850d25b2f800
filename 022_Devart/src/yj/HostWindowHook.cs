/*
 * Extends the keyboard hook with call-window-procedure, mouse and get-message hooks on the same
 * thread, and tracks which registered host window has focus. Fd3 registers a host by its window
 * handle and makes it current if it already has focus; afterwards WM_SETFOCUS and WM_KILLFOCUS
 * seen by the call-window hook switch currentHost, and Qdg unregisters. For the current host it
 * raises focus, position, menu, mouse button, wheel, move and leave events. Mouse moves are merged
 * through a 25 ms timer, and leave notification is requested on the first move. Each hook
 * procedure copies its arguments into a state object run via SafeInvoke.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Devart.Common;
using Devart.Shell;

namespace yj
{
	internal class HostWindowHook : HostInputHook
	{
		/// <summary>
		/// Adds per-host mouse tracking state and the set of ancestor windows to the handle and
		/// manager pair.
		/// </summary>
		private class WindowHostInfo : HostInputHook.HostInfo
		{
			/// <summary>
			/// True once leave tracking is requested, until WM_MOUSELEAVE or focus loss clears it
			/// so the next move requests it again.
			/// </summary>
			bool mouseTracked;
			/// <summary>
			/// Maps each ancestor window handle to its depth, with the top-level ancestor at 0.
			/// </summary>
			Dictionary<IntPtr, int> parents;

			public WindowHostInfo(IntPtr handle, Devart.SytaTor.ZalbeLia.IHostManager hostManager) : base(handle, hostManager)
			{
				SetParents(new Dictionary<IntPtr, int>());
			}

			public bool IsMouseTracked()
			{
				return mouseTracked;
			}

			public void SetMouseTracked(bool value)
			{
				mouseTracked = value;
			}

			public Dictionary<IntPtr, int> GetParents()
			{
				return parents;
			}

			public void SetParents(Dictionary<IntPtr, int> value)
			{
				parents = value;
			}
		}

		UnsafeNativeMethods.Hook callWndProcHook;
		IntPtr callWndProcHookHandle = IntPtr.Zero;
		UnsafeNativeMethods.Hook mouseHook;
		IntPtr mouseHookHandle = IntPtr.Zero;
		UnsafeNativeMethods.Hook getMessageHook;
		IntPtr getMessageHookHandle = IntPtr.Zero;
		/// <summary>
		/// Latest move seen, read when the move timer fires.
		/// </summary>
		NativeMethods.MOUSEHOOKSTRUCTEX lastMouseMove;
		/// <summary>
		/// Registered hosts keyed by their window handle; SETFOCUS lookups use this.
		/// </summary>
		Dictionary<IntPtr, WindowHostInfo> hosts = new Dictionary<IntPtr, WindowHostInfo>();
		Timer mouseMoveTimer = new Timer();

		WindowHostInfo CurrentWindowHost()
		{
			return (WindowHostInfo)currentHost;
		}

		/// <summary>
		/// On removal these hooks are released before the base class releases the keyboard hook and
		/// its timer.
		/// </summary>
		protected override void SetHooks(bool install)
		{
			if (install)
			{
				callWndProcHook = new UnsafeNativeMethods.Hook(CallWndProcHookProc);
				callWndProcHookHandle = UnsafeNativeMethods.SetWindowsHookEx(NativeMethods.WH_CALLWNDPROC, callWndProcHook,
					0, UnsafeNativeMethods.GetCurrentThreadId());

				mouseHook = new UnsafeNativeMethods.Hook(MouseHookProc);
				mouseHookHandle = UnsafeNativeMethods.SetWindowsHookEx(NativeMethods.WH_MOUSE, mouseHook,
					0, UnsafeNativeMethods.GetCurrentThreadId());

				getMessageHook = new UnsafeNativeMethods.Hook(GetMessageHookProc);
				getMessageHookHandle = UnsafeNativeMethods.SetWindowsHookEx(NativeMethods.WH_GETMESSAGE, getMessageHook, 0, UnsafeNativeMethods.GetCurrentThreadId());

				mouseMoveTimer.Tick += new EventHandler(OnMouseMoveTimerTick);
				// Mouse moves are throttled: at most one MouseMove event per 25 ms tick, carrying
				// the latest move seen before the timer fires.
				mouseMoveTimer.Interval = 25;
			}
			else
			{
				UnsafeNativeMethods.UnhookWindowsHookEx(callWndProcHookHandle);
				UnsafeNativeMethods.UnhookWindowsHookEx(mouseHookHandle);
				UnsafeNativeMethods.UnhookWindowsHookEx(getMessageHookHandle);
				mouseMoveTimer.Tick -= new EventHandler(OnMouseMoveTimerTick);
				mouseMoveTimer.Dispose();
			}

			base.SetHooks(install);
		}

		bool BelongsToHost(IntPtr hWnd, WindowHostInfo host)
		{
			// Counting ancestors lets moves or focus changes of an enclosing window act on the
			// host too.
			return hWnd == host.GetHandle() || host.GetParents().ContainsKey(hWnd);
		}

		/// <summary>
		/// Rebuilt on each focus gain because the ancestor chain can change. For host H with parent
		/// P and grandparent G, parentList is [P, G]; the reverse loop stores G at level 0 and P at
		/// level 1.
		/// </summary>
		void CollectParents(WindowHostInfo host)
		{
			host.GetParents().Clear();
			List<IntPtr> parentList = new List<IntPtr>();
			IntPtr current = host.GetHandle();
			while (current != IntPtr.Zero)
			{
				current = UnsafeNativeMethods.GetParent(current);
				if (current != IntPtr.Zero)
					parentList.Add(current);
			}

			for (int index = parentList.Count - 1; index >= 0; index--)
			{
				IntPtr parent = parentList[index];
				int level = parentList.Count - 1 - index;
				host.GetParents().Add(parent, level);
			}
		}

		void ProcessHostMessage(NativeMethods.CWPSTRUCT message)
		{
			// Only called while a host is current; messages for the host or any of its ancestors
			// count.
			if (BelongsToHost(message.hWnd, CurrentWindowHost()))
			{
				if (message.message == NativeMethods.WM_KILLFOCUS)
				{
					CurrentWindowHost().SetMouseTracked(false);
					RaiseNamedEvent(currentHost, "LostFocus");
				}
				else
				if (message.message == NativeMethods.WM_WINDOWPOSCHANGED)
				{
					// For WM_WINDOWPOSCHANGED, lParam points to a WINDOWPOS structure.
					NativeMethods.WINDOWPOS position = (NativeMethods.WINDOWPOS)Marshal.PtrToStructure(message.lParam, typeof(NativeMethods.WINDOWPOS));

					// The event fires unless both the move and the size flags are set, so a
					// pure move or pure resize also raises it.
					if ((position.flags & (NativeMethods.SWP_NOMOVE | NativeMethods.SWP_NOSIZE)) != (NativeMethods.SWP_NOMOVE | NativeMethods.SWP_NOSIZE))
						RaiseNamedEvent(currentHost, "PositionChanging");
				}
			}

			// Menu loop events are raised for any window on the thread, not only for the host.
			if (message.message == NativeMethods.WM_ENTERMENULOOP)
			{
				RaiseNamedEvent(currentHost, "EnterMenu");
			}
			else
			if (message.message == NativeMethods.WM_EXITMENULOOP)
			{
				RaiseNamedEvent(currentHost, "ExitMenu");
			}
		}

		int CallWndProcHookProc(int code, IntPtr wParam, IntPtr lParam)
		{
			var state = new CallWndProcState();
			state.code = code;
			state.lParam = lParam;
			state.owner = this;
			SafeInvoke(state.Process);
			// A call-window hook cannot block a message, so the next hook is always called.
			return UnsafeNativeMethods.CallNextHookEx(callWndProcHookHandle, state.code, wParam, state.lParam);
		}

		/// <summary>
		/// TrackMouseEvent with TME_LEAVE is one-shot: one WM_MOUSELEAVE is posted when the pointer
		/// leaves, hence the mouseTracked flag.
		/// </summary>
		void TrackMouseLeave(HostInfo host)
		{
			NativeMethods.TRACKMOUSEEVENT trackEvent = new NativeMethods.TRACKMOUSEEVENT();
			trackEvent.dwFlags = NativeMethods.TME_LEAVE;
			trackEvent.hwndTrack = host.GetHandle();
			trackEvent.cbSize = Marshal.SizeOf(trackEvent);
			UnsafeNativeMethods.TrackMouseEvent(ref trackEvent);
		}

		/// <summary>
		/// Coordinates are relative to the window rectangle, which includes the non-client area,
		/// less one. Point (110, 220) in a window at left 100, top 200 gives (9, 19).
		/// </summary>
		void ScreenToWindow(NativeMethods.POINT point, IntPtr hWnd, out int x, out int y)
		{
			NativeMethods.RECT windowRect = new NativeMethods.RECT();
			UnsafeNativeMethods.GetWindowRect(hWnd, ref windowRect);
			x = point.x - windowRect.left - 1;
			y = point.y - windowRect.top - 1;
		}

		MouseEventArgs CreateMouseMoveArgs(NativeMethods.MOUSEHOOKSTRUCTEX hookStruct)
		{
			// Buttons are sampled when the timer fires, not when the move happened.
			MouseButtons buttons = Control.MouseButtons;
			int x = hookStruct.mouseHookStruct.pt.x;
			int y = hookStruct.mouseHookStruct.pt.y;
			ScreenToWindow(hookStruct.mouseHookStruct.pt, hookStruct.mouseHookStruct.hwnd, out x, out y);
			return new MouseEventArgs(buttons, 0, x, y, 0);
		}

		MouseEventArgs CreateMouseWheelArgs(NativeMethods.MOUSEHOOKSTRUCTEX hookStruct)
		{
			MouseButtons buttons = Control.MouseButtons;
			int x = hookStruct.mouseHookStruct.pt.x;
			int y = hookStruct.mouseHookStruct.pt.y;
			// Wheel coordinates stay in screen space; the delta comes from the high word of
			// mouseData.
			int delta = UnsafeNativeMethods.HiWord((int)hookStruct.mouseData);
			return new MouseEventArgs(buttons, 0, x, y, delta);
		}

		bool ProcessMouseMessage(Int64 message, NativeMethods.MOUSEHOOKSTRUCTEX hookStruct)
		{
			// Wheel events are raised wherever the pointer is, and can be swallowed by the host.
			if (message == NativeMethods.WM_MOUSEWHEEL)
				return RaiseValueEvent(currentHost, CreateMouseWheelArgs(hookStruct), "MouseWheel");

			// Button and move handling needs the pointer over the host window itself; child
			// windows don't match.
			if (hookStruct.mouseHookStruct.hwnd == currentHost.GetHandle())
			{
				if (message == NativeMethods.WM_LBUTTONDOWN || message == NativeMethods.WM_RBUTTONDOWN)
				{
					return RaiseNamedEvent(currentHost, "MouseButtonDown");
				}
				else
				if (message == NativeMethods.WM_MOUSEMOVE)
				{
					if (!CurrentWindowHost().IsMouseTracked())
					{
						TrackMouseLeave(currentHost);
						CurrentWindowHost().SetMouseTracked(true);
					}

					// The timer is started only when idle, so a burst of moves within 25 ms yields
					// one event with the last position; moves are never swallowed.
					lastMouseMove = hookStruct;
					if (!mouseMoveTimer.Enabled)
					{
						mouseMoveTimer.Start();
					}
				}
			}

			return false;
		}

		void OnMouseMoveTimerTick(object sender, EventArgs e)
		{
			// Stopping on each tick makes the timer one-shot until the next move restarts it.
			mouseMoveTimer.Stop();
			if (currentHost != null)
				RaiseValueEvent(currentHost, CreateMouseMoveArgs(lastMouseMove), "MouseMove");
		}

		int MouseHookProc(int code, IntPtr wParam, IntPtr lParam)
		{
			var state = new MouseHookState();
			state.code = code;
			state.wParam = wParam;
			state.lParam = lParam;
			state.owner = this;
			state.handled = false;

			SafeInvoke(state.Process);
			if (state.handled)
				return 1;

			return UnsafeNativeMethods.CallNextHookEx(mouseHookHandle, state.code, state.wParam, state.lParam);
		}

		/// <summary>
		/// Message observation only; the next hook is always called.
		/// </summary>
		int GetMessageHookProc(int code, IntPtr wParam, IntPtr lParam)
		{
			var state = new GetMessageState();
			state.code = code;
			state.lParam = lParam;
			state.owner = this;

			SafeInvoke(state.Process);
			return UnsafeNativeMethods.CallNextHookEx(getMessageHookHandle, state.code, wParam, state.lParam);
		}

		public override void Fd3(Devart.SytaTor.ZalbeLia.IHostManager hostManager)
		{
			// Hooks are installed on the first registration; later calls hit the hooked guard.
			base.Fd3(hostManager);

			// The host must be a window; a handle registered twice makes Dictionary.Add throw.
			IntPtr handle = ((System.Windows.Forms.IWin32Window)hostManager.Host).Handle;
			var host = new WindowHostInfo(handle, hostManager);
			hosts.Add(handle, host);
			if (UnsafeNativeMethods.GetFocus() == handle)
			{
				CollectParents(host);
				currentHost = host;
			}
		}

		public override void Qdg(Devart.SytaTor.ZalbeLia.IHostManager hostManager)
		{
			// The current host is cleared only if it belongs to this manager; removing an unknown
			// handle does nothing.
			if (currentHost != null && currentHost.GetHostManager() == hostManager)
				currentHost = null;

			hosts.Remove(((System.Windows.Forms.IWin32Window)hostManager.Host).Handle);
		}
		private sealed class CallWndProcState
		{
			public int code;
			public IntPtr lParam;
			public HostWindowHook owner;

			public void Process()
			{
				if (code == NativeMethods.HC_ACTION)
				{
					var message = (NativeMethods.CWPSTRUCT)Marshal.PtrToStructure(lParam, typeof(NativeMethods.CWPSTRUCT));
					// Runs before the focus switch below, so WM_KILLFOCUS raises "LostFocus" on
					// the old host before currentHost is cleared.
					if (owner.currentHost != null)
						owner.ProcessHostMessage(message);

					if (message.message == NativeMethods.WM_SETFOCUS)
					{
						WindowHostInfo host;
						// Focus moving to an unregistered window leaves currentHost unchanged.
						if (owner.hosts.TryGetValue(message.hWnd, out host))
						{
							owner.CollectParents(host);
							owner.currentHost = host;
						}
					}
					else
					if (message.message == NativeMethods.WM_KILLFOCUS)
					{
						// Only focus loss by the host window itself clears the current host, not
						// loss by an ancestor.
						if (owner.currentHost != null && owner.currentHost.GetHandle() == message.hWnd)
							owner.currentHost = null;
					}

				}
			}
		}
		private sealed class MouseHookState
		{
			public bool handled;
			public HostWindowHook owner;

			public int code;
			public IntPtr wParam;
			public IntPtr lParam;

			public void Process()
			{
				if (code == NativeMethods.HC_ACTION && owner.currentHost != null)
				{
					var hookStruct = (NativeMethods.MOUSEHOOKSTRUCTEX)Marshal.PtrToStructure(lParam, typeof(NativeMethods.MOUSEHOOKSTRUCTEX));

					// wParam of a mouse hook is the mouse message id.
					handled = owner.ProcessMouseMessage((Int64)wParam, hookStruct);
				}
			}
		}
		private sealed class GetMessageState
		{
			public int code;
			public IntPtr lParam;
			public HostWindowHook owner;

			public void Process()
			{
				if (code == NativeMethods.HC_ACTION && owner.currentHost != null)
				{
					NativeMethods.Message message = (NativeMethods.Message)Marshal.PtrToStructure(lParam, typeof(NativeMethods.Message));
					// WM_MOUSELEAVE is posted, so it is seen by this hook and not by the
					// call-window hook.
					if (message.message == NativeMethods.WM_MOUSELEAVE && message.hwnd == owner.currentHost.GetHandle())
					{
						owner.CurrentWindowHost().SetMouseTracked(false);
						// Stopping the move timer keeps a pending "MouseMove" from arriving after
						// "MouseLeave".
						owner.mouseMoveTimer.Stop();
						owner.RaiseNamedEvent(owner.currentHost, "MouseLeave");
					}
				}
			}
		}
	}
}
