/*
 * Installs a keyboard hook on the calling UI thread and turns key presses into named events sent
 * to the manager of the current host, which subclasses choose by setting currentHost. Each hook
 * call goes through a KeyboardHookState object run via SafeInvoke, so exceptions go to
 * ServiceManager.HandleException and never reach native code. A key is swallowed only when the
 * host marks the raised event handled. Holding Control alone starts a timer whose tick raises
 * "TransparentOn", and any other key or the release of Control raises "TransparentOff".
 * InstallHooks runs from Fd3 and Dispose removes the hooks.
 */
using System;
using System.Windows.Forms;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Utils;

namespace yj
{
	internal abstract class HostInputHook : zjt, IDisposable
	{
		protected class HostInfo
		{
			IntPtr handle;
			Devart.SytaTor.ZalbeLia.IHostManager hostManager;

			public HostInfo(IntPtr handle, Devart.SytaTor.ZalbeLia.IHostManager hostManager)
			{
				this.handle = handle;
				this.hostManager = hostManager;
			}

			public IntPtr GetHandle()
			{
				return handle;
			}

			public Devart.SytaTor.ZalbeLia.IHostManager GetHostManager()
			{
				return hostManager;
			}
		}

		/// <summary>
		/// Host whose window currently has focus, or null; key processing is skipped entirely while
		/// it is null.
		/// </summary>
		protected HostInfo currentHost;
		bool hooked = false;
		/// <summary>
		/// The delegate is kept in a field so it stays reachable for as long as native code holds
		/// the hook pointer.
		/// </summary>
		UnsafeNativeMethods.Hook keyboardHook;
		IntPtr keyboardHookHandle = IntPtr.Zero;
		Timer transparencyTimer = null;
		bool transparent = false;

		protected void InstallHooks()
		{
			// The hooks are bound to the current thread id, so installing off the UI thread is
			// refused; the flag makes repeated calls from several Fd3 registrations a no-op.
			if (hooked || ServiceManager.SyncInvoke.InvokeRequired)
				return;
			SetHooks(true);
			hooked = true;
		}

		protected virtual void SetHooks(bool install)
		{
			if (install)
			{
				keyboardHook = new UnsafeNativeMethods.Hook(KeyboardHookProc);
				keyboardHookHandle = UnsafeNativeMethods.SetWindowsHookEx(NativeMethods.WH_KEYBOARD, keyboardHook,
					0, UnsafeNativeMethods.GetCurrentThreadId());

				transparencyTimer = new Timer();
				transparencyTimer.Tick += OnTransparencyTimerTick;
			}
			else
			{
				// Removal only happens once hooks were installed, and clearing the flag makes a
				// second Dispose harmless.
				if (hooked)
				{
					UnsafeNativeMethods.UnhookWindowsHookEx(keyboardHookHandle);
					transparencyTimer.Tick -= OnTransparencyTimerTick;
					transparencyTimer.Stop();
					transparencyTimer.Dispose();
					hooked = false;
				}
			}
		}

		/// <summary>
		/// The event is skipped when the host reports it raises this event id itself; otherwise the
		/// manager runs it and the handler's Handled flag becomes the result, where true makes the
		/// hook swallow the key.
		/// </summary>
		protected bool RaiseEvent(HostInfo host, Devart.SytaTor.ZalbeLiaEventArgs args)
		{
			if (!host.GetHostManager().Host.IsHostRaiseEvent(args.EventId))
			{
				host.GetHostManager().DoEvent(args);
				return args.Handled;
			}

			return false;
		}

		protected bool RaiseNamedEvent(HostInfo host, String eventId)
		{
			return RaiseEvent(host, new Devart.SytaTor.ZalbeLiaEventArgs(eventId));
		}

		protected bool RaiseValueEvent<T>(HostInfo host, T value, String eventId)
		{
			return RaiseEvent(host, new Devart.SytaTor.ZalbeLiaEventArgs<T>(value, eventId));
		}

		/// <summary>
		/// Exceptions are routed to the shared handler because they would otherwise unwind through
		/// a native hook callback.
		/// </summary>
		protected void SafeInvoke(Action action)
		{
			try
			{
				if (action != null)
					action();

			}
			catch (Exception exc)
			{
				ServiceManager.HandleException(this, exc);
			}
		}

		void OnTransparencyTimerTick(object sender, EventArgs e)
		{
			SafeInvoke(EnableTransparency);
		}

		bool IsControlKey(Keys key)
		{
			return key == Keys.Control || key == Keys.ControlKey;
		}

		/// <summary>
		/// Stops any pending timer, and raises "TransparentOff" only when transparency was actually
		/// on, so repeated resets raise nothing.
		/// </summary>
		void ResetTransparency(HostInfo host)
		{
			transparencyTimer.Stop();
			if (transparent)
			{
				transparent = false;
				RaiseNamedEvent(host, "TransparentOff");
			}
		}

		/// <summary>
		/// Pressing Control alone gives key ControlKey with modifier Control, so it returns true;
		/// each repeated key-down while not transparent restarts the timer. For Ctrl+C the key is
		/// C, so transparency resets and false is returned.
		/// </summary>
		bool HandleControlKey(HostInfo host, Keys key, Keys modifiers)
		{
			if (IsControlKey(key) && IsControlKey(modifiers))
			{
				if (!transparent)
				{
					ResetTransparency(host);
					transparencyTimer.Start();
				}
				return true;
			}

			ResetTransparency(host);
			return false;
		}

		bool OnKeyDown(Keys key, Keys modifiers)
		{
			// Read once so all events for this key go to the same host.
			HostInfo host = currentHost;

			// A lone Control press is never swallowed and never maps to a named event.
			if (HandleControlKey(host, key, modifiers))
				return false;

			switch (key)
			{
			case Keys.Escape:
				return RaiseNamedEvent(host, "Escape");
			case Keys.Enter:
				// Enter and Tab carry their character as the event value; the other keys raise
				// plain named events.
				return RaiseValueEvent(host, '\n', "Enter");
			case Keys.Tab:
				return RaiseValueEvent(host, '\t', "Tab");
			case Keys.Space:
				return RaiseNamedEvent(host, "Space");
			case Keys.Insert:
				return RaiseNamedEvent(host, "Insert");
			case Keys.Up:
				return RaiseNamedEvent(host, "UpArrow");
			case Keys.Down:
				return RaiseNamedEvent(host, "DownArrow");
			case Keys.Left:
				return RaiseNamedEvent(host, "LeftArrow");
			case Keys.Right:
				return RaiseNamedEvent(host, "RightArrow");
			case Keys.PageUp:
				return RaiseNamedEvent(host, "PageUp");
			case Keys.PageDown:
				return RaiseNamedEvent(host, "PageDown");
			default:
				return false;
			}
		}

		bool OnKeyUp(Keys key, Keys modifiers)
		{
			// Transparency ends only when Control is released with no modifiers still held;
			// key-ups are never swallowed.
			if (IsControlKey(key) && modifiers == Keys.None)
				ResetTransparency(currentHost);
			return false;
		}

		int KeyboardHookProc(int code, IntPtr wParam, IntPtr lParam)
		{
			var state = new KeyboardHookState();
			state.code = code;
			state.wParam = wParam;
			state.lParam = lParam;
			state.owner = this;
			state.handled = false;
			SafeInvoke(state.Process);
			if (state.handled)
				return 1;
			return UnsafeNativeMethods.CallNextHookEx(keyboardHookHandle, state.code, state.wParam, state.lParam);
		}

		public virtual void Fd3(Devart.SytaTor.ZalbeLia.IHostManager hostManager)
		{
			InstallHooks();
		}

		public abstract void Qdg(Devart.SytaTor.ZalbeLia.IHostManager hostManager);

		public virtual void Dispose()
		{
			SetHooks(false);
		}

		void EnableTransparency()
		{
			// The timer can fire after the host lost focus, in which case nothing changes.
			if (currentHost == null)
				return;
			transparent = true;
			// Stopping the timer makes "TransparentOn" fire once per Control hold.
			transparencyTimer.Stop();
			RaiseNamedEvent(currentHost, "TransparentOn");
		}
		private sealed class KeyboardHookState
		{
			public bool handled;
			public HostInputHook owner;

			public int code;
			public IntPtr wParam;
			public IntPtr lParam;

			public void Process()
			{
				if (code == NativeMethods.HC_ACTION && owner.currentHost != null)
				{
					// Bit 31 of the keyboard hook lParam is the transition state: 0 for key down,
					// 1 for key up.
					var isKeyDown = (lParam.ToInt64() & 0x80000000) == 0;
					var key = (Keys)(int)wParam;
					// Modifiers come from the current keyboard state, not from the hooked message.
					var modifiers = Control.ModifierKeys;

					Tracer.WriteInfoLine("Key: {0}; IsKeyDown: {1}", key.ToString(), isKeyDown);

					handled = isKeyDown ? owner.OnKeyDown(key, modifiers) : owner.OnKeyUp(key, modifiers);
				}
			}
		}
	}
}
