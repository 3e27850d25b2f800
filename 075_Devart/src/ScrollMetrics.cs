/*
 * Reads scroll bar sizes from GetSystemMetrics; the thumb values are captured once, at type
 * initialization.
 */
using System;
using Devart.Common;
using Devart.Shell.Utils;

/// <summary>
/// Provides system scroll bar metrics.
/// </summary>
public static class ScrollMetrics
{
	private const int SM_CXVSCROLL = 2;
	private const int SM_CXHTHUMB = 10;

	public static int ScrollBarWidth
	{
		get
		{
			if (WinUtils.SystemHasLargeFonts)
				return UnsafeNativeMethods.GetSystemMetrics(SM_CXVSCROLL) - 4;
			return UnsafeNativeMethods.GetSystemMetrics(SM_CXVSCROLL);
		}
	}

	/// <summary>
	/// Static initializers run in textual order, so this field and horizontalThumbWidth must stay
	/// above thumbSize, or it would be computed from zeros.
	/// </summary>
	private static readonly int thumbDivider = Environment.OSVersion.Version.Major > 5 ? 1 : 2;

	public static readonly int horizontalThumbWidth = UnsafeNativeMethods.GetSystemMetrics(SM_CXHTHUMB);

	public static readonly int thumbSize = horizontalThumbWidth / thumbDivider;
}
