/*
 * Holds a handle, flags, a bounds rectangle and ten untyped integer values used when drawing an
 * item.
 */
using System;

namespace SytaTor.UI
{
	internal struct ItemDrawInfo
	{
		public nint Handle;

		public int Flags;

		public System.Drawing.Rectangle Bounds;

		public int Value1;

		public int Value2;

		public int Value3;

		public int Value4;

		public int Value5;

		public int Value6;

		public int Value7;

		public int Value8;

		public int Value9;

		public int Value10;
	}
}
