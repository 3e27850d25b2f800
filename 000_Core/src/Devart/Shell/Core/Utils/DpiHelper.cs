using System;
using System.Runtime.InteropServices;

namespace Devart.Shell.Core.Utils
{
  /// <summary>
  /// Makes the windows created in a scope with a given DPI awareness (the popups scaled by the system
  /// rather than per monitor). Where the system has no thread DPI awareness (before Windows 10 1607,
  /// or under Mono) the scope changes nothing.
  /// </summary>
  public static class DpiHelper
  {
    public static IDisposable EnterDpiAwarenessScope(DpiAwarenessContext context)
    {
      IntPtr previous = IntPtr.Zero;
      try
      {
        previous = SetThreadDpiAwarenessContext(new IntPtr((int)context));
      }
      catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
      {
      }
      return new Scope(previous);
    }

    [DllImport("user32.dll")]
    private static extern IntPtr SetThreadDpiAwarenessContext(IntPtr dpiContext);

    private sealed class Scope : IDisposable
    {
      private IntPtr previous;

      public Scope(IntPtr previous)
      {
        this.previous = previous;
      }

      /// <summary>Gives the thread back the awareness it had before the scope.</summary>
      public void Dispose()
      {
        if (previous != IntPtr.Zero)
          SetThreadDpiAwarenessContext(previous);
        previous = IntPtr.Zero;
      }
    }
  }
}
