/*
 * Turns window and mouse messages of the current thread into named events for the focused
 * registered host. Enabling installs a call-window-procedure hook, a mouse hook and a get-message
 * hook on the calling thread and wires a 25 ms timer; disabling disposes the hook handles and the
 * timer. Hosts are registered by window handle in l9Fy and removed in u9Fd, and the focus messages
 * seen by the call-window-procedure hook choose which host n9ba holds. The mouse and get-message
 * hooks act only while n9ba is set. Mouse moves are stored and reported on the next timer tick,
 * while wheel, button-down and leave messages are reported at once.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Collections.Generic;
using Devart.Common;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;

namespace FoDi
{
	/// <summary>
	/// WinForms messages provider
	/// </summary>
	internal class WinFormsMessagesProvider : r9bZ
	{
		/// <summary>
		/// Each hook delegate is kept in a field so it stays reachable while native code holds the
		/// callback; each handle is passed to CallNextHookEx and disposed on disable.
		/// </summary>
		private UnsafeNativeMethods.Hook callWndProcHook;
		private UnsafeNativeMethods.SafeHookHandle callWndProcHookHandle;

		private UnsafeNativeMethods.Hook mouseHook;
		private UnsafeNativeMethods.SafeHookHandle mouseHookHandle;

		private UnsafeNativeMethods.Hook getMessageHook;
		private UnsafeNativeMethods.SafeHookHandle getMessageHookHandle;

		/// <summary>
		/// Read by OnMouseMoveTimerTick to build the MouseMove arguments.
		/// </summary>
		private NativeMethods.MOUSEHOOKSTRUCTEX lastMouseHookData;
		/// <summary>
		/// Keyed by hostManager.Host.Handle; the focus hook looks up the focused window here.
		/// </summary>
		private Dictionary<IntPtr, WinFormsHost> hosts = new Dictionary<IntPtr, WinFormsHost>();

		/// <summary>
		/// Started on a stored move and stopped on the next tick, so the moves between ticks yield
		/// one MouseMove with the last position.
		/// </summary>
		private Timer mouseMoveTimer = new Timer();

		private WinFormsHost GetActiveHost()
		{
			return (WinFormsHost)this.n9ba;
		}

		/// <summary>
		/// The hooks get module handle zero and the caller's thread id, so they see only messages
		/// of the thread that enables them.
		/// </summary>
		protected override void W9F0(bool enable)
		{
			if (enable)
			{
				this.callWndProcHook = new UnsafeNativeMethods.Hook(this.CallWndProcHookProc);
				this.callWndProcHookHandle = UnsafeNativeMethods.SetWindowsHookEx(UnsafeNativeMethods.HookType.WH_CALLWNDPROC, this.callWndProcHook, IntPtr.Zero, UnsafeNativeMethods.GetCurrentThreadId());

				this.mouseHook = new UnsafeNativeMethods.Hook(this.MouseHookProc);
				this.mouseHookHandle = UnsafeNativeMethods.SetWindowsHookEx(UnsafeNativeMethods.HookType.WH_MOUSE, this.mouseHook, IntPtr.Zero, UnsafeNativeMethods.GetCurrentThreadId());

				this.getMessageHook = new UnsafeNativeMethods.Hook(this.GetMessageHookProc);
				this.getMessageHookHandle = UnsafeNativeMethods.SetWindowsHookEx(UnsafeNativeMethods.HookType.WH_GETMESSAGE, this.getMessageHook, IntPtr.Zero, UnsafeNativeMethods.GetCurrentThreadId());

				this.mouseMoveTimer.Tick += new EventHandler(this.OnMouseMoveTimerTick);
				this.mouseMoveTimer.Interval = 25;
			}
			else
			{
				this.callWndProcHookHandle?.Dispose();
				this.mouseHookHandle?.Dispose();
				this.getMessageHookHandle?.Dispose();

				// Removing a new delegate instance works because delegate removal matches by
				// target and method.
				this.mouseMoveTimer.Tick -= new EventHandler(this.OnMouseMoveTimerTick);
				this.mouseMoveTimer.Dispose();
			}

			base.W9F0(enable);
		}

		/// <summary>
		/// Counts the host window itself and any ancestor recorded by UpdateParentWindows, so
		/// messages to a containing frame also match.
		/// </summary>
		private bool IsHostWindow(IntPtr handle, WinFormsHost host)
		{
			return handle == host.a9b7() || host.GetParentWindows().ContainsKey(handle);
		}

		/// <summary>
		/// Walks GetParent up from the host handle until it returns zero, then stores each ancestor
		/// with its depth counted from the outermost one. For example, host H with parent P and
		/// grandparent G collects [P, G], and the map becomes G at depth 0 and P at depth 1.
		/// </summary>
		private void UpdateParentWindows(WinFormsHost host)
		{
			host.GetParentWindows().Clear();

			List<IntPtr> parents = new List<IntPtr>();

			IntPtr handle = host.a9b7();

			while (handle != IntPtr.Zero)
			{
				handle = UnsafeNativeMethods.GetParent(handle);

				if (handle != IntPtr.Zero)
				{
					parents.Add(handle);
				}
			}

			for (int i = parents.Count - 1; i >= 0; i--)
			{
				IntPtr parent = parents[i];
				int depth = parents.Count - 1 - i;
				host.GetParentWindows().Add(parent, depth);
			}
		}

		/// <summary>
		/// The caller ensures n9ba is set. Only messages for the active host or its ancestors raise
		/// LostFocus or PositionChanging, but messages 0x211 and 0x212 raise EnterMenu or ExitMenu
		/// for any window of the thread.
		/// </summary>
		private void ProcessHostMessage(NativeMethods.CWPSTRUCT msg)
		{
			if (this.IsHostWindow(msg.hWnd, this.GetActiveHost()))
			{
				if (msg.message == 0x8)
				{
					// Clearing the flag makes the next move over the host request leave tracking
					// again.
					this.GetActiveHost().SetMouseTracking(false);
					this.W9bA(this.n9ba, "LostFocus");
				}
				else if (msg.message == 0x47)
				{
					NativeMethods.WINDOWPOS windowPos = (NativeMethods.WINDOWPOS)Marshal.PtrToStructure(msg.lParam, typeof(NativeMethods.WINDOWPOS));

					// Skips pure z-order or activation changes; the event is raised unless
					// both SWP_NOSIZE (0x1) and SWP_NOMOVE (0x2) are set.
					if ((windowPos.flags & (0x1 | 0x2)) != (0x1 | 0x2))
					{
						this.W9bA(this.n9ba, "PositionChanging");
					}
				}

			}

			if (msg.message == 0x211)
			{
				W9bA(this.n9ba, "EnterMenu");
				return;
			}

			if (msg.message == 0x212)
			{
				W9bA(this.n9ba, "ExitMenu");
			}
		}

		/// <summary>
		/// Always chains to the next hook, so no message is blocked here. Host events run before
		/// the focus bookkeeping, so LostFocus from message 0x8 still reaches the active host
		/// before n9ba is cleared.
		/// </summary>
		private int CallWndProcHookProc(int code, IntPtr wParam, IntPtr lParam)
		{
			this.O9bC(() =>
			{
				if (code == (int)UnsafeNativeMethods.HookCodes.HC_ACTION)
				{
					NativeMethods.CWPSTRUCT msg = (NativeMethods.CWPSTRUCT)Marshal.PtrToStructure(lParam, typeof(NativeMethods.CWPSTRUCT));

					if (this.n9ba != null)
					{
						this.ProcessHostMessage(msg);
					}

					// A 0x7 message for a registered window refreshes its ancestor map and makes
					// it active; any other window leaves n9ba unchanged.
					if (msg.message == 0x7)
					{
						WinFormsHost host;

						if (this.hosts.TryGetValue(msg.hWnd, out host))
						{
							UpdateParentWindows(host);
							this.n9ba = host;
						}
					}
					else if (msg.message == 0x8)
					{
						// n9ba is cleared only when the window is the active host itself, not one
						// of its ancestors.
						if (this.n9ba != null && this.n9ba.a9b7() == msg.hWnd)
						{
							this.n9ba = null;
						}
					}
				}
			});

			return UnsafeNativeMethods.CallNextHookEx(this.callWndProcHookHandle, code, wParam, lParam);
		}

		/// <summary>
		/// Registers the host window with TrackMouseEvent using flag 0x2; cbSize is filled from the
		/// marshalled size of the struct, which the API requires.
		/// </summary>
		private void TrackMouseLeave(L9bX host)
		{
			NativeMethods.TRACKMOUSEEVENT trackMouseEvent = new NativeMethods.TRACKMOUSEEVENT();
			trackMouseEvent.dwFlags = 0x2;
			trackMouseEvent.hwndTrack = host.a9b7();
			trackMouseEvent.cbSize = Marshal.SizeOf(trackMouseEvent);

			UnsafeNativeMethods.TrackMouseEvent(ref trackMouseEvent);
		}

		/// <summary>
		/// Measures from the window's outer rectangle and subtracts one more pixel on each axis.
		/// For example, point (500, 300) with rect left 100 and top 50 gives (399, 249).
		/// </summary>
		private void ScreenToWindow(NativeMethods.POINT point, IntPtr window, out int x, out int y)
		{
			NativeMethods.RECT rect = new NativeMethods.RECT();
			UnsafeNativeMethods.GetWindowRect(window, ref rect);

			x = point.x - rect.left - 1;
			y = point.y - rect.top - 1;
		}

		/// <summary>
		/// Buttons come from the current Control.MouseButtons state rather than from the hooked
		/// message; clicks and delta are zero.
		/// </summary>
		private MouseEventArgs CreateMouseMoveArgs(NativeMethods.MOUSEHOOKSTRUCTEX hookData)
		{
			MouseButtons buttons = Control.MouseButtons;

			int clicks = 0;
			int x = hookData.mouseHookStruct.pt.x;
			int y = hookData.mouseHookStruct.pt.y;

			this.ScreenToWindow(hookData.mouseHookStruct.pt, hookData.mouseHookStruct.hwnd, out x, out y);

			return new MouseEventArgs(buttons, clicks, x, y, 0);
		}

		/// <summary>
		/// Unlike moves, wheel arguments keep the screen position from the hook data, and the delta
		/// comes from HiWord of mouseData.
		/// </summary>
		private MouseEventArgs CreateMouseWheelArgs(NativeMethods.MOUSEHOOKSTRUCTEX hookData)
		{
			MouseButtons buttons = Control.MouseButtons;

			int clicks = 0;
			int x = hookData.mouseHookStruct.pt.x;
			int y = hookData.mouseHookStruct.pt.y;
			int delta = UnsafeNativeMethods.HiWord((int)hookData.mouseData);

			return new MouseEventArgs(buttons, clicks, x, y, delta);
		}

		/// <summary>
		/// Returns whether the mouse hook discards the message. Wheel messages go to the active
		/// host wherever the pointer is, and G9bF's result decides. Messages 0x201 and 0x204 count
		/// only on the host window itself, and W9bA's result decides. Moves are never discarded.
		/// </summary>
		private bool ProcessMouseMessage(long message, NativeMethods.MOUSEHOOKSTRUCTEX hookData)
		{
			if (message == 0x20A)
			{
				return G9bF<MouseEventArgs>(n9ba, this.CreateMouseWheelArgs(hookData), "MouseWheel");
			}
			else if (hookData.mouseHookStruct.hwnd == n9ba.a9b7())
			{
				if (message == 0x201 || message == 0x204)
				{
					return W9bA(this.n9ba, "MouseButtonDown");
				}
				else if (message == 0x200)
				{
					// The flag keeps leave tracking from being requested on every move until a
					// leave or a focus loss clears it.
					if (!this.GetActiveHost().IsMouseTracking())
					{
						this.TrackMouseLeave(this.n9ba);
						this.GetActiveHost().SetMouseTracking(true);
					}

					// Every move is stored, so the tick reports the latest position.
					this.lastMouseHookData = hookData;

					// The timer runs from the first stored move until the next tick, which raises
					// one MouseMove however many moves arrived.
					if (!this.mouseMoveTimer.Enabled)
					{
						this.mouseMoveTimer.Start();
					}
				}
			}

			return false;
		}

		/// <summary>
		/// While the CommandBars popup menu is visible, the tick returns before stopping the timer,
		/// so it keeps ticking and reports the pending move once the menu closes. If no host is
		/// active by then, the stored move is dropped.
		/// </summary>
		private void OnMouseMoveTimerTick(object sender, EventArgs e)
		{
			if (((IPopupService)ServiceManager.CommandBars).PopupMenuVisible)
			{
				return;
			}

			this.mouseMoveTimer.Stop();

			if (this.n9ba != null)
			{
				this.G9bF<MouseEventArgs>(this.n9ba, this.CreateMouseMoveArgs(this.lastMouseHookData), "MouseMove");
			}
		}

		/// <summary>
		/// wParam carries the mouse message number. When drop is set, 1 is returned and
		/// CallNextHookEx is skipped.
		/// </summary>
		private int MouseHookProc(int code, IntPtr wParam, IntPtr lParam)
		{
			bool drop = false;

			this.O9bC(() =>
			{
				if (code == (int)UnsafeNativeMethods.HookCodes.HC_ACTION && this.n9ba != null)
				{
					NativeMethods.MOUSEHOOKSTRUCTEX hookData = (NativeMethods.MOUSEHOOKSTRUCTEX)Marshal.PtrToStructure(lParam, typeof(NativeMethods.MOUSEHOOKSTRUCTEX));

					drop = this.ProcessMouseMessage(wParam.ToInt64(), hookData);
				}
			});

			if (drop)
			{
				return 1; // return nonzero to discard a message
			}
			else
			{
				return UnsafeNativeMethods.CallNextHookEx(this.mouseHookHandle, code, wParam, lParam);
			}
		}

		/// <summary>
		/// Acts only when code equals PM_NOREMOVE and a host is active. Message 0x2a3 on the active
		/// host window clears tracking and stops the timer, so a MouseMove still waiting is
		/// cancelled before MouseLeave is raised.
		/// </summary>
		private int GetMessageHookProc(int code, IntPtr wParam, IntPtr lParam)
		{
			this.O9bC(() =>
			{
				if (code == (int)UnsafeNativeMethods.PM.PM_NOREMOVE && this.n9ba != null)
				{
					NativeMethods.Message msg = (NativeMethods.Message)Marshal.PtrToStructure(lParam, typeof(NativeMethods.Message));

					if (msg.message == 0x2a3 && msg.hwnd == this.n9ba.a9b7())
					{
						this.GetActiveHost().SetMouseTracking(false);
						this.mouseMoveTimer.Stop();
						this.W9bA(this.n9ba, "MouseLeave");
					}
				}
			});

			return UnsafeNativeMethods.CallNextHookEx(this.getMessageHookHandle, code, wParam, lParam);
		}

		/// <summary>
		/// The base registration runs first, and a duplicate handle makes Dictionary.Add throw. If
		/// the new window already has focus, it becomes active without waiting for a 0x7 message.
		/// </summary>
		public override void l9Fy(IHostManager hostManager)
		{
			base.l9Fy(hostManager);

			IntPtr handle = hostManager.Host.Handle;
			WinFormsHost host = new WinFormsHost(handle, hostManager);

			this.hosts.Add(handle, host);

			if (UnsafeNativeMethods.GetFocus() == handle)
			{
				UpdateParentWindows(host);
				this.n9ba = host;
			}
		}

		/// <summary>
		/// Clears n9ba when it belongs to the manager being removed, then drops the handle entry;
		/// Dictionary.Remove ignores an unknown handle.
		/// </summary>
		public override void u9Fd(IHostManager hostManager)
		{
			if (this.n9ba != null)
			{
				if (this.n9ba.b9bW() == hostManager)
				{
					this.n9ba = null;
				}
			}
			this.hosts.Remove(hostManager.Host.Handle);
		}

		/// <summary>
		/// Holds per-host state: whether leave tracking is pending, and the ancestor handles with
		/// their depths that UpdateParentWindows fills.
		/// </summary>
		private class WinFormsHost : L9bX
		{
			private bool mouseTracking;
			private Dictionary<IntPtr, int> parentWindows;

			public WinFormsHost(IntPtr handle, IHostManager hostManager)
				: base(handle, hostManager)
			{
				this.SetParentWindows(new Dictionary<IntPtr, int>());
			}

			public bool IsMouseTracking()
			{
				return this.mouseTracking;
			}

			public void SetMouseTracking(bool value)
			{
				this.mouseTracking = value;
			}

			public Dictionary<IntPtr, int> GetParentWindows()
			{
				return this.parentWindows;
			}

			public void SetParentWindows(Dictionary<IntPtr, int> value)
			{
				this.parentWindows = value;
			}
		}
	}
}
