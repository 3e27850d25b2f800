using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Devart.Common
{
	/// <summary>
	/// A window's client area (078's document pane sizes itself and its host pane to it). The rectangle is filled as the
	/// native RECT (left, top, right, bottom); a client area starts at 0, 0, so its Width and Height are the area's size.
	/// Off Windows the Windows Forms control of the handle gives its client rectangle.
	/// </summary>
	public static partial class UnsafeNativeMethods
	{
		[DllImport("user32.dll", EntryPoint = "GetClientRect")]
		private static extern bool NativeGetClientRect(IntPtr hWnd, ref Rectangle rect);

		public static bool GetClientRect(IntPtr hWnd, ref Rectangle rect)
		{
			if (OnWindows)
				return NativeGetClientRect(hWnd, ref rect);
			var control = Control.FromHandle(hWnd);
			if (control == null)
				return false;
			rect = control.ClientRectangle;
			return true;
		}
	}
}
