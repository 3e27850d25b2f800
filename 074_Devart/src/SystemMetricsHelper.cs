/*
 * Reads scrollbar sizes from the operating system once, in the static constructor, and exposes
 * them as static fields.
 */
using System;
using System.Runtime.CompilerServices;
using Devart.Common;

public static class SystemMetricsHelper
{
	[MethodImpl(MethodImplOptions.NoInlining)] // GetSystemMetrics is O/S-dependant
	static SystemMetricsHelper()
	{
		OperatingSystem os = Environment.OSVersion;
		// A major version above 5 gives a factor of 1 and anything else gives 2, so MinScrollThumb
		// is the full thumb width or half of it, for example 16 becomes 8.
		int OSFactor = os.Version.Major > 5 /*WinXP*/ ? 1 : 2;
		ScrollThumbH = UnsafeNativeMethods.GetSystemMetrics(10 /* SM_CXHTHUMB */);
		MinScrollThumb = ScrollThumbH / OSFactor;
		ScrollButtonHeight = UnsafeNativeMethods.GetSystemMetrics(2 /* SM_CXVSCROLL */);
	}

	public static readonly int ScrollThumbH;
	public static readonly int MinScrollThumb;
	public static int ScrollButtonHeight;
}
