/*
 * Fields of a window message: target handle, message code, parameters, time and point.
 */
using System;

namespace SytaTor.UI
{
	internal struct MSG
	{
		public IntPtr Handle;

		public int Message;

		public IntPtr WParam;

		public IntPtr LParam;

		public int Time;

		public int X;

		public int Y;
	}
}
