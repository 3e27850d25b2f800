using System;
using System.Runtime.InteropServices;

namespace Devart.Shell.Common.Utils
{
  /// <summary>
  /// Device contexts of a whole window, frame included (the code editor paints its own single
  /// border in WM_NCPAINT). Off Windows there is no user32: GetWindowDC answers as a failed call
  /// (IntPtr.Zero) and ReleaseDC as a context that was not released (0).
  /// </summary>
  public static class OSUtils
  {
    private static readonly bool OnWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

    [DllImport("user32.dll", EntryPoint = "GetWindowDC")]
    private static extern IntPtr NativeGetWindowDC(IntPtr hWnd);

    [DllImport("user32.dll", EntryPoint = "ReleaseDC")]
    private static extern int NativeReleaseDC(IntPtr hWnd, IntPtr hDC);

    public static IntPtr GetWindowDC(IntPtr hWnd)
    {
      return OnWindows ? NativeGetWindowDC(hWnd) : IntPtr.Zero;
    }

    public static int ReleaseDC(IntPtr hWnd, IntPtr hDC)
    {
      return OnWindows && hDC != IntPtr.Zero ? NativeReleaseDC(hWnd, hDC) : 0;
    }
  }
}
