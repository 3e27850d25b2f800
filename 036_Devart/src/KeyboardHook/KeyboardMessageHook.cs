/*
 * Installs a keyboard hook on the calling thread only. Each key event becomes a WM_KEYDOWN or
 * WM_KEYUP Message for the active window, which Application.FilterMessage passes to the WinForms
 * message filters. Install must run before Dispose, which unhooks once and ignores later calls.
 */
namespace KeyboardHook
{
	using System;
	using System.Windows.Forms;
	using Devart.Common;
	using Hook = Devart.Common.UnsafeNativeMethods.Hook;
	internal class KeyboardMessageHook : IDisposable
	{
		private const Int32 WH_KEYBOARD = 2;
		private const Int32 HC_ACTION = 0;
		private const Int32 WM_KEYDOWN = 0x0100;
		private const Int32 WM_KEYUP = 0x0101;

		private Hook hookProc;
		private IntPtr hookHandle;
		private Boolean disposed;

		public void Install()
		{
			// The delegate is kept in a field so the garbage collector cannot reclaim it while
			// native code still holds the callback.
			this.hookProc = new Hook(this.HookCallback);
			this.hookHandle = UnsafeNativeMethods.SetWindowsHookEx(WH_KEYBOARD, this.hookProc, IntPtr.Zero, UnsafeNativeMethods.GetCurrentThreadId());
		}

		Int32 HookCallback (Int32 code, IntPtr wParam, IntPtr lParam)
		{
			Int32 result = 0;
			if (code == HC_ACTION)
			{
				// Bit 31 of lParam is the key transition state: 0 means the key is going down, 1
				// means it is being released.
				Boolean keyDown = (lParam.ToInt64() & 0x80000000) == 0;
				IntPtr activeWindow = UnsafeNativeMethods.GetActiveWindow();
				Int32 messageId = keyDown ? WM_KEYDOWN : WM_KEYUP;
				Message message = Message.Create(activeWindow, messageId, wParam, lParam);
				// A filter that handles the message makes the result -1, which swallows the key
				// and skips CallNextHookEx.
				result = Application.FilterMessage(ref message) ? -1 : 0;
			}
			if (result == 0)
			{
				result = UnsafeNativeMethods.CallNextHookEx(this.hookHandle, code, wParam, lParam);
			}
			return result;
		}

		public void Dispose ()
		{
			if (!this.disposed)
			{
				UnsafeNativeMethods.UnhookWindowsHookEx(this.hookHandle);
				this.hookHandle = IntPtr.Zero;
				this.hookProc = null;
				this.disposed = true;
			}
		}
	}
}
