/*
 * Window position data: handle, insert-after handle, coordinates, size and flags.
 */
using System;

namespace SytaTor.UI
{
	internal struct WINDOWPOS
	{
		public IntPtr Handle;

		public IntPtr InsertAfter;

		public int X;

		public int Y;

		public int Width;

		public int Height;

		public uint Flags;
	}
}
