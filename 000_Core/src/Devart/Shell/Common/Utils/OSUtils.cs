using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Devart.Shell.Common.Utils
{
  /// <summary>
  /// Device contexts of a whole window, frame included (the code editor paints its own single
  /// border in WM_NCPAINT). Off Windows there is no user32: the context is that of Mono's own
  /// non-client paint of the window (its internal XplatUI; Mono's Graphics.FromHdc takes it back),
  /// which ReleaseDC ends, so that the window takes its next paints.
  /// </summary>
  public static class OSUtils
  {
    private static readonly bool OnWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
    private static readonly Dictionary<IntPtr, PaintEventArgs> monoContexts = new Dictionary<IntPtr, PaintEventArgs>();

    [DllImport("user32.dll", EntryPoint = "GetWindowDC")]
    private static extern IntPtr NativeGetWindowDC(IntPtr hWnd);

    [DllImport("user32.dll", EntryPoint = "ReleaseDC")]
    private static extern int NativeReleaseDC(IntPtr hWnd, IntPtr hDC);

    public static IntPtr GetWindowDC(IntPtr hWnd)
    {
      if (OnWindows)
        return NativeGetWindowDC(hWnd);
      PaintEventArgs paint = (PaintEventArgs)MonoPaint("PaintEventStart", hWnd);
      IntPtr hDC = paint.Graphics.GetHdc();
      monoContexts[hDC] = paint;
      return hDC;
    }

    public static int ReleaseDC(IntPtr hWnd, IntPtr hDC)
    {
      if (OnWindows)
        return hDC != IntPtr.Zero ? NativeReleaseDC(hWnd, hDC) : 0;
      PaintEventArgs paint;
      if (!monoContexts.TryGetValue(hDC, out paint))
        return 0;
      monoContexts.Remove(hDC);
      paint.Graphics.ReleaseHdc(hDC);
      MonoPaint("PaintEventEnd", hWnd, paint);
      return 1;
    }

    private static object MonoPaint(string method, IntPtr hWnd, params object[] paint)
    {
      const int WM_NCPAINT = 0x85;
      MethodInfo call = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI").GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
      object[] args = new object[3 + paint.Length];
      args[0] = Message.Create(hWnd, WM_NCPAINT, IntPtr.Zero, IntPtr.Zero);
      args[1] = hWnd;
      args[2] = false;
      paint.CopyTo(args, 3);
      return call.Invoke(null, args);
    }
  }
}
