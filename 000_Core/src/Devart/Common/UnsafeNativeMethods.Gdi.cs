using System;
using System.Runtime.InteropServices;

namespace Devart.Common
{
	/// <summary>
	/// The GDI calls of the editor's marker highlighters (copying the painted text into a back buffer); off Windows they answer as a failed call.
	/// </summary>
	public static partial class UnsafeNativeMethods
	{
		[DllImport("gdi32.dll", EntryPoint = "BitBlt")]
		private static extern bool NativeBitBlt(IntPtr hdcDest, int xDest, int yDest, int width, int height, IntPtr hdcSrc, int xSrc, int ySrc, int rop);

		public static bool BitBlt(IntPtr hdcDest, int xDest, int yDest, int width, int height, IntPtr hdcSrc, int xSrc, int ySrc, int rop)
		{
			return OnWindows && NativeBitBlt(hdcDest, xDest, yDest, width, height, hdcSrc, xSrc, ySrc, rop);
		}
	}
}
