/*
 * Mouse tracking request data: structure size, flags, target window handle and hover time.
 */
using System;
using System.Drawing;

namespace SytaTor.UI
{
	internal struct TRACKMOUSEEVENT
	{
		public uint Size;

		public uint Flags;

		public IntPtr TrackHandle;

		public uint HoverTime;
	}
}
