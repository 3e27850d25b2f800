/*
 * Edge coordinates with sequential layout, which keeps this field order for native interop.
 */
using System.Runtime.InteropServices;

namespace SytaTor.UI
{
	[StructLayout(LayoutKind.Sequential)]
	internal struct RECT
	{
		public int Left;

		public int Top;

		public int Right;

		public int Bottom;
	}
}
