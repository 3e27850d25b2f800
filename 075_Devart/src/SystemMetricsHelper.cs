/*
 * Reads scrollbar metrics from the system once, when the type is first initialized, and exposes
 * them as static values. The scroll button height is different: it is read again on every access
 * and is four pixels smaller when large fonts are active.
 */
using System;
using System.Runtime.CompilerServices;

using Devart.Common;
using Devart.Shell.Utils;

public static class SystemMetricsHelper
{
    private const int SM_CXVSCROLL = 2;

    private const int SM_CXHTHUMB = 10;

    /// <summary>
    /// A major OS version above 5 keeps the full thumb width as the minimum; any other version
    /// halves it, so 16 becomes 8.
    /// </summary>
    private static readonly int thumbDivisor = Environment.OSVersion.Version.Major > 5 ? 1 : 2;

    public static readonly int ScrollThumbH = UnsafeNativeMethods.GetSystemMetrics(SM_CXHTHUMB);

    public static readonly int MinScrollThumb = ScrollThumbH / thumbDivisor;

    public static int ScrollButtonHeight
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            if (WinUtils.SystemHasLargeFonts)
                return UnsafeNativeMethods.GetSystemMetrics(SM_CXVSCROLL) - 4;
            else
                return UnsafeNativeMethods.GetSystemMetrics(SM_CXVSCROLL);
        }
    }
}
