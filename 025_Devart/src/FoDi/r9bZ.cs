/*
 * Installs a Windows keyboard hook on the current thread and turns key presses into named ZalbeLia
 * events for the host manager of the window held in n9ba. Holding Ctrl alone starts a timer whose
 * tick raises "TransparentOn". Pressing any other key, or releasing Ctrl with no modifiers, stops
 * the timer and raises "TransparentOff" if transparency was on. l9Fy installs the hook, and
 * Dispose calls W9F0(false) to remove it. Exceptions inside callbacks go to
 * ServiceManager.HandleException.
 */
namespace FoDi
{
	using Devart.Common;
	using Devart.SytaTor;
	using Devart.SytaTor.ZalbeLia;
	using Devart.Shell;
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;

	internal abstract class r9bZ : n9bg, IDisposable
	{
		protected class L9bX
		{
			private IntPtr handle;

			private IHostManager hostManager;

			public L9bX(IntPtr handle, IHostManager hostManager)
			{
				this.handle = handle;
				this.hostManager = hostManager;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public IntPtr a9b7()
			{
				return this.handle;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public IHostManager b9bW()
			{
				return this.hostManager;
			}
		}

		private const int WH_KEYBOARD = 2;

		private bool hookInstalled;

		private UnsafeNativeMethods.Hook hookProc;

		private UnsafeNativeMethods.SafeHookHandle hookHandle;

		/// <summary>
		/// Target window for key events. While it is null, the hook lets every key through.
		/// </summary>
		protected r9bZ.L9bX n9ba;

		private Timer transparencyTimer;

		private bool isTransparent;

		public abstract void u9Fd(IHostManager hostManager);

		public r9bZ()
		{
		}

		protected void W9bP()
		{
			// Returns without installing when the hook is already installed or when the call comes
			// from a thread that needs an invoke.
			if (this.hookInstalled || ((ISynchronizeInvoke)ServiceManager.SyncInvoke).InvokeRequired)
			{
				return;
			}
			this.W9F0(true);
			this.hookInstalled = true;
		}

		protected virtual void W9F0(bool install)
		{
			if (install)
			{
				// The delegate is stored in a field so it stays alive while native code holds a
				// pointer to it.
				this.hookProc = new UnsafeNativeMethods.Hook(this.KeyboardHookProc);
				this.hookHandle = UnsafeNativeMethods.SetWindowsHookEx(WH_KEYBOARD, this.hookProc, IntPtr.Zero, UnsafeNativeMethods.GetCurrentThreadId());
				this.transparencyTimer = new Timer();
				this.transparencyTimer.Tick += new EventHandler(this.OnTransparencyTimerTick);
				return;
			}
			if (this.hookInstalled)
			{
				this.hookHandle.Dispose();
				this.transparencyTimer.Tick -= new EventHandler(this.OnTransparencyTimerTick);
				this.transparencyTimer.Dispose();
			}
		}

		/// <summary>
		/// Sends the event only when the host does not raise this event itself. It returns the
		/// Handled flag, or false when the host raises the event.
		/// </summary>
		protected bool e9bq(r9bZ.L9bX window, ZalbeLiaEventArgs args)
		{
			if (!window.b9bW().Host.IsHostRaiseEvent(args.EventId))
			{
				window.b9bW().DoEvent(args);
				return args.Handled;
			}
			return false;
		}

		protected bool W9bA(r9bZ.L9bX window, string eventId)
		{
			return this.e9bq(window, new ZalbeLiaEventArgs(eventId));
		}

		protected bool G9bF<T>(r9bZ.L9bX window, T value, string eventId)
		{
			return this.e9bq(window, new ZalbeLiaEventArgs<T>(value, eventId));
		}

		/// <summary>
		/// Runs the action and passes any exception to the shared handler instead of letting it
		/// escape. This matters inside the native hook callback.
		/// </summary>
		protected void O9bC(Action action)
		{
			try
			{
				if (action != null)
				{
					action();
				}
			}
			catch (Exception exception)
			{
				ServiceManager.HandleException(this, exception);
			}
		}

		private void OnTransparencyTimerTick(object sender, EventArgs e)
		{
			this.O9bC(new Action(this.MakeTransparent));
		}

		private bool IsControlKey(Keys key)
		{
			return key == Keys.Control || key == Keys.ControlKey;
		}

		private void ResetTransparency(r9bZ.L9bX window)
		{
			this.transparencyTimer.Stop();
			if (this.isTransparent)
			{
				this.isTransparent = false;
				this.W9bA(window, "TransparentOff");
			}
		}

		/// <summary>
		/// Returns true while Ctrl is held with only Ctrl as modifier. If transparency is not on,
		/// it stops and restarts the timer. Any other key resets transparency and returns false.
		/// </summary>
		private bool HandleControlKey(r9bZ.L9bX window, Keys key, Keys modifiers)
		{
			if (this.IsControlKey(key) && this.IsControlKey(modifiers))
			{
				if (!this.isTransparent)
				{
					this.ResetTransparency(window);
					this.transparencyTimer.Start();
				}
				return true;
			}
			this.ResetTransparency(window);
			return false;
		}

		private bool OnKeyDown(Keys key, Keys modifiers)
		{
			r9bZ.L9bX window = this.n9ba;
			if (this.HandleControlKey(window, key, modifiers))
			{
				// A Ctrl-only press is never reported as handled, so it still reaches the window.
				return false;
			}
			switch (key)
			{
			case Keys.Return:
				// A true result means the host handled the event, and the key is then swallowed.
				return this.G9bF<char>(window, '\n', "Enter");
			case Keys.Tab:
				return this.G9bF<char>(window, '\t', "Tab");
			case Keys.Escape:
				return this.W9bA(window, "Escape");
			case Keys.Space:
				return this.W9bA(window, "Space");
			case Keys.Prior:
				return this.W9bA(window, "PageUp");
			case Keys.Next:
				return this.W9bA(window, "PageDown");
			case Keys.Left:
				return this.W9bA(window, "LeftArrow");
			case Keys.Up:
				return this.W9bA(window, "UpArrow");
			case Keys.Right:
				return this.W9bA(window, "RightArrow");
			case Keys.Down:
				return this.W9bA(window, "DownArrow");
			case Keys.Insert:
				return this.W9bA(window, "Insert");
			default:
				return false;
			}
		}

		private bool OnKeyUp(Keys key, Keys modifiers)
		{
			if (this.IsControlKey(key) && modifiers == Keys.None)
			{
				this.ResetTransparency(this.n9ba);
			}
			return false;
		}

		private int KeyboardHookProc(int code, IntPtr wParam, IntPtr lParam)
		{
			bool handled = false;
			this.O9bC(() =>
			{
				if (code == 0 && this.n9ba != null)
				{
					// Code 0 is the hook's action code; other codes are passed on untouched. Bit
					// 31 of lParam is the transition flag, and a clear bit means the key is being
					// pressed.
					bool keyDown = (lParam.ToInt64() & 2147483648L) == 0L;
					Keys key = (Keys)((int)wParam);
					Keys modifierKeys = Control.ModifierKeys;
					handled = (keyDown ? this.OnKeyDown(key, modifierKeys) : this.OnKeyUp(key, modifierKeys));
				}
			});
			if (handled)
			{
				// Returning nonzero keeps the key from reaching later hooks and the window.
				// Unhandled keys are forwarded with CallNextHook.
				return 1;
			}
			return this.hookHandle.CallNextHook(code, wParam, lParam);
		}

		public virtual void l9Fy(IHostManager hostManager)
		{
			this.W9bP();
		}

		public virtual void Dispose()
		{
			this.W9F0(false);
		}

		private void MakeTransparent()
		{
			if (this.n9ba != null)
			{
				this.isTransparent = true;
				// Stopping the timer makes it fire only once per Ctrl hold.
				this.transparencyTimer.Stop();
				this.W9bA(this.n9ba, "TransparentOn");
			}
		}
	}
}
