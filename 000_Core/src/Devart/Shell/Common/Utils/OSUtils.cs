using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Devart.Shell.Common.Utils
{
  /// <summary>
  /// Device contexts of a whole window, frame included (the code editor paints its own single
  /// border in WM_NCPAINT). Off Windows there is no user32: the context is that of a Graphics on
  /// the window (Mono's Graphics.FromHdc takes it back), released with ReleaseDC.
  /// </summary>
  public static class OSUtils
  {
    private static readonly bool OnWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
    private static readonly Dictionary<IntPtr, Graphics> monoContexts = new Dictionary<IntPtr, Graphics>();

    [DllImport("user32.dll", EntryPoint = "GetWindowDC")]
    private static extern IntPtr NativeGetWindowDC(IntPtr hWnd);

    [DllImport("user32.dll", EntryPoint = "ReleaseDC")]
    private static extern int NativeReleaseDC(IntPtr hWnd, IntPtr hDC);

    public static IntPtr GetWindowDC(IntPtr hWnd)
    {
      if (OnWindows)
        return NativeGetWindowDC(hWnd);
      Graphics graphics = Graphics.FromHwnd(hWnd);
      IntPtr hDC = graphics.GetHdc();
      monoContexts[hDC] = graphics;
      return hDC;
    }

    public static int ReleaseDC(IntPtr hWnd, IntPtr hDC)
    {
      if (OnWindows)
        return hDC != IntPtr.Zero ? NativeReleaseDC(hWnd, hDC) : 0;
      Graphics graphics;
      if (!monoContexts.TryGetValue(hDC, out graphics))
        return 0;
      monoContexts.Remove(hDC);
      graphics.ReleaseHdc(hDC);
      graphics.Dispose();
      return 1;
    }
  }
}
