using System;
using System.Runtime.InteropServices;

namespace Devart.Common
{
	/// <summary>
	/// The Windows calls of the text compare (mouse capture, the desktop's device context); off Windows they answer as a failed call.
	/// </summary>
	public static partial class UnsafeNativeMethods
	{
		[DllImport("user32.dll", EntryPoint = "SetCapture")]
		private static extern IntPtr NativeSetCapture(IntPtr hWnd);

		public static IntPtr SetCapture(IntPtr hWnd)
		{
			return OnWindows ? NativeSetCapture(hWnd) : IntPtr.Zero;
		}

		[DllImport("user32.dll", EntryPoint = "ReleaseCapture")]
		private static extern bool NativeReleaseCapture();

		public static bool ReleaseCapture()
		{
			return OnWindows && NativeReleaseCapture();
		}

		[DllImport("user32.dll", EntryPoint = "GetDC")]
		private static extern IntPtr NativeGetDC(IntPtr hWnd);

		public static IntPtr GetDC(IntPtr hWnd)
		{
			return OnWindows ? NativeGetDC(hWnd) : IntPtr.Zero;
		}
	}
}
