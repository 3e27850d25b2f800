using System;

namespace Devart.Common
{
	/// <summary>The parent that makes a window message-only (the text compare's mouse capture window); off Windows, where
	/// no window is message-only, none (a hidden window without a parent).</summary>
	public static partial class NativeMethods
	{
		public static readonly IntPtr HWND_MESSAGE = Environment.OSVersion.Platform == PlatformID.Win32NT ? new IntPtr(-3) : IntPtr.Zero;
	}
}
