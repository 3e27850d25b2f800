/*
 * Reads scroll bar sizes from Windows system metrics once, in the static constructor, and exposes
 * them as static fields.
 */
using System;
using Devart.Common;

public static class SystemMetricsHelper
{
    private const int SM_CXHTHUMB = 10;
    private const int SM_CXVSCROLL = 2;

    static SystemMetricsHelper()
    {
        // Scale width & height values depending on Windows version
        int scale = Environment.OSVersion.Version.Major > 5 ? 1 : 2;

        ScrollThumbH = UnsafeNativeMethods.GetSystemMetrics(SM_CXHTHUMB);
        // Integer division: a thumb of 17 on major version 5 gives 8.
        MinScrollThumb = ScrollThumbH / scale;

        ScrollButtonHeight = UnsafeNativeMethods.GetSystemMetrics(SM_CXVSCROLL);
    }

    #region Public Fields

    public static readonly int ScrollThumbH;
    public static readonly int MinScrollThumb;
    public static int ScrollButtonHeight;

    #endregion
}
