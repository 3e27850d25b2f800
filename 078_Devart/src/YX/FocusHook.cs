using System;
using System.Runtime.InteropServices;
using Devart.Common;
using Devart.Shell;

namespace YX
{
	internal sealed class FocusHook : IDisposable
	{
		#region Fields

		private const int WM_SETFOCUS = 0x0007;

		private IntPtr hook = IntPtr.Zero;
		private UnsafeNativeMethods.Hook proc;
		private bool isProcessing = false;
		private bool disposed = false;

		#endregion Fields

		#region Constructor

		/// <summary>
		/// WinAPI wrapper constructor
		/// </summary>
		public FocusHook()
		{
			// The delegate is kept in a field so the garbage collector does not collect it while
			// native code still holds the callback.
			proc = new UnsafeNativeMethods.Hook(CallWndProc);
			// Hook type 4 on the current thread only: it sees messages sent to windows of this
			// thread before they are processed.
			hook = UnsafeNativeMethods.SetWindowsHookEx(4,//WH_CALLWNDPROC,
				proc, 0, UnsafeNativeMethods.GetCurrentThreadId());
		}
		#endregion Constructor

		#region Methods

		/// <summary>
		/// Dispose the hook 
		/// </summary>
		public void Dispose()
		{
			// Unhooks only once, so repeated Dispose calls are harmless.
			if (disposed == false)
			{
				UnsafeNativeMethods.UnhookWindowsHookEx(hook);
				hook = IntPtr.Zero;
				disposed = true;
			}
		}

		#region Hook

		/// <summary>
		/// This hook method, called when intercepting WM_SETFOCUS
		/// </summary>
		private int CallWndProc(int nCode, IntPtr wParam, IntPtr lParam)
		{
			int rc = 0;
			bool enableCallNext = true;

			// Negative nCode must be passed straight on; isProcessing stops re-entry when a
			// FocusReceived handler sends messages of its own.
			if (nCode == 0 &&
				isProcessing == false && lParam != IntPtr.Zero)
			{
				try
				{
					isProcessing = true;

					NativeMethods.CWPSTRUCT args = (NativeMethods.CWPSTRUCT)
						 Marshal.PtrToStructure(lParam, typeof(NativeMethods.CWPSTRUCT));
					enableCallNext = !ProcessCwpStruct(args);
				}
				catch (Exception ex)
				{
					ServiceManager.HandleException(this, ex);
					// After an exception the rest of the hook chain is not called for this
					// message.
					enableCallNext = false;
				}
				finally
				{
					isProcessing = false;
				}
			}

			if (enableCallNext == true)
			{
				rc = UnsafeNativeMethods.CallNextHookEx(hook, nCode, wParam, lParam);
			}
			else
			{
				rc = -1;
			}
			return rc;
		}

		/// <summary>
		/// Get WM_SETFOCUS and raise the FocusReceived event
		/// </summary>
		/// <returns> true if the callback procedure is processed, otherwise, false</returns>
		private bool ProcessCwpStruct(NativeMethods.CWPSTRUCT args)
		{
			if (args.message == WM_SETFOCUS)
			{
				OnFocusReceived();
			}

			// Always false, so the message always continues down the hook chain.
			return false;
		}

		/// <summary>
		/// Occurs when a window of the thread receives the focus.
		/// </summary>
		private void OnFocusReceived()
		{
			if (FocusReceived != null)
				FocusReceived(this, EventArgs.Empty);
		}
		#endregion Hook

		#endregion Methods
		#region Events

		//Occurs when a window of the thread receives the focus.
		public event EventHandler FocusReceived;
		#endregion Events
	}
}
