using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Devart.Common
{
	/// <summary>
	/// The visual style calls that the query builder's criteria captions draw their collapse glyphs with. The rectangle is
	/// passed in the RECT layout (left, top, right, bottom), as the caller fills it. Off Windows the library is missing and
	/// the call raises DllNotFoundException, which the caller catches to draw the glyph itself.
	/// </summary>
	public static partial class UnsafeNativeMethods
	{
		[DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
		public static extern IntPtr OpenThemeData(IntPtr hwnd, string classList);

		[DllImport("uxtheme.dll")]
		public static extern int DrawThemeBackground(IntPtr theme, IntPtr hdc, int partId, int stateId, ref Rectangle rect, IntPtr clipRect);
	}
}
