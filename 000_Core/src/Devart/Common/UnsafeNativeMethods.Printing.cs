using System;
using System.Runtime.InteropServices;

namespace Devart.Common
{
	/// <summary>
	/// The printer calls of the diagram's print options (the driver's settings dialog over a printer's DEVMODE). Off Windows
	/// the printer's mode is plain managed memory (locking answers its address, freeing releases it) and no driver dialog
	/// is there, so DocumentProperties answers as a failed call.
	/// </summary>
	public static partial class UnsafeNativeMethods
	{
		[DllImport("kernel32.dll", EntryPoint = "GlobalLock")]
		private static extern IntPtr NativeGlobalLock(IntPtr hMem);

		[DllImport("kernel32.dll", EntryPoint = "GlobalUnlock")]
		private static extern bool NativeGlobalUnlock(IntPtr hMem);

		[DllImport("kernel32.dll", EntryPoint = "GlobalFree")]
		private static extern IntPtr NativeGlobalFree(IntPtr hMem);

		[DllImport("winspool.drv", EntryPoint = "DocumentPropertiesW", CharSet = CharSet.Unicode)]
		private static extern int NativeDocumentProperties(IntPtr hwnd, IntPtr hPrinter, string deviceName, IntPtr devModeOutput, IntPtr devModeInput, int mode);

		public static IntPtr GlobalLock(IntPtr hMem)
		{
			return OnWindows ? NativeGlobalLock(hMem) : hMem;
		}

		public static bool GlobalUnlock(IntPtr hMem)
		{
			return OnWindows ? NativeGlobalUnlock(hMem) : hMem != IntPtr.Zero;
		}

		public static IntPtr GlobalFree(IntPtr hMem)
		{
			if (OnWindows)
				return NativeGlobalFree(hMem);
			if (hMem != IntPtr.Zero)
				Marshal.FreeHGlobal(hMem);
			return IntPtr.Zero;
		}

		/// <summary>Shows the printer driver's settings for a DEVMODE; 1 when the user accepted them, below 0 on failure.</summary>
		public static int DocumentProperties(IntPtr hwnd, IntPtr hPrinter, string deviceName, IntPtr devModeOutput, IntPtr devModeInput, int mode)
		{
			return OnWindows ? NativeDocumentProperties(hwnd, hPrinter, deviceName, devModeOutput, devModeInput, mode) : -1;
		}
	}
}
