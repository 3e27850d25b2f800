using System;

namespace Devart.Common
{
	/// <summary>The parent that makes a window message-only (the text compare's mouse capture window).</summary>
	public static partial class NativeMethods
	{
		public static readonly IntPtr HWND_MESSAGE = new IntPtr(-3);
	}
}
