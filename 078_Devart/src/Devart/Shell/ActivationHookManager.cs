/*
 * Installs a WH_CALLWNDPROC hook for the creating thread and raises FocusChanged whenever a
 * WM_SETFOCUS message is about to reach a window on that thread. HookProc reads each message,
 * passes it to PreFilterMessage and then chains to the next hook. Dispose removes the hook.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using Devart.Common;

namespace Devart.Shell
{
	/// <summary>
	/// Summary description for ActivationHook.
	/// </summary>
	internal sealed class ActivationHookManager : IDisposable
	{
		private IntPtr hookHandle;
		/// <summary>
		/// Keeps the delegate given to native code referenced, so the garbage collector cannot
		/// collect it while the hook is installed.
		/// </summary>
		private UnsafeNativeMethods.Hook hookProc;
		/// <summary>
		/// Set while a message is being filtered, so messages sent by FocusChanged handlers skip
		/// filtering and go straight to the next hook.
		/// </summary>
		private bool inHook;
		private bool isDisposed;

		#region Contructor and destructor

		public ActivationHookManager()
		{
			hookProc = new UnsafeNativeMethods.Hook(HookProc);
			hookHandle = UnsafeNativeMethods.SetWindowsHookEx(
				UnsafeNativeMethods.WH_CALLWNDPROC,
				hookProc,
				0,
				UnsafeNativeMethods.GetCurrentThreadId()); 
		}

		public void Dispose()
		{
			if (!isDisposed)
			{
				UnsafeNativeMethods.UnhookWindowsHookEx(hookHandle);
				hookHandle = IntPtr.Zero;
				isDisposed = true;
			}
		}
		#endregion

		private int HookProc(int ncode, IntPtr wParam, IntPtr lParam)
		{
			int Result = 0;
			bool doDefault = true;
			if (ncode == UnsafeNativeMethods.HC_ACTION && !inHook && lParam != IntPtr.Zero)
			{
				try
				{
					inHook = true;
					NativeMethods.CWPSTRUCT hookStr = 
						(NativeMethods.CWPSTRUCT)Marshal.PtrToStructure(lParam, typeof(NativeMethods.CWPSTRUCT));
					doDefault = !PreFilterMessage(hookStr);
				}
				catch (Exception ex)
				{
					ServiceManager.HandleException(this, ex);
					doDefault = false;
				}
				finally
				{
					inHook = false;
				}
			}

			if (doDefault)
			{
				Result = UnsafeNativeMethods.CallNextHookEx(hookHandle, ncode, wParam, lParam);
			}
			else
				Result = -1; 

			return Result;
		}

		private bool PreFilterMessage(NativeMethods.CWPSTRUCT hookStr)
		{
			if (hookStr.message == NativeMethods.WM_SETFOCUS) 
			{
				OnFocusChanged();
			}
			return false;
		}

		private void OnFocusChanged()
		{
			if(FocusChanged != null)
				FocusChanged(this, EventArgs.Empty);
		}

		public event EventHandler FocusChanged;
	}
}
