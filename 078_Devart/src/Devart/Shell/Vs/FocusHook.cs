/*
 * A WH_CALLWNDPROC hook is installed for the thread that constructs the object and raises
 * WindowFocused when a sent message is WM_SETFOCUS. Dispose removes the hook once. ProcessMessage
 * always returns false, so CallNextHookEx is skipped only when handling throws.
 */
namespace Devart.Shell.Vs {
using System;
using System.Runtime.InteropServices;
using Devart.Shell;

internal sealed class FocusHook: IDisposable {
  private const int WH_CALLWNDPROC = 4;
  private const int WM_SETFOCUS = 0x0007;
  private nint hookHandle;
  /// <summary>
  /// The delegate is held in a field so it stays reachable for as long as native code can call it
  /// through the hook.
  /// </summary>
  private Devart.Common.UnsafeNativeMethods.Hook hookProc;
  private bool processing;
  private bool disposed;

  public FocusHook() {
    hookProc = new Devart.Common.UnsafeNativeMethods.Hook(HookProc);
    hookHandle = Devart.Common.UnsafeNativeMethods.SetWindowsHookEx(WH_CALLWNDPROC, hookProc, 0,
      Devart.Common.UnsafeNativeMethods.GetCurrentThreadId());
  }

  public void Dispose() {
    if (!disposed) {
      Devart.Common.UnsafeNativeMethods.UnhookWindowsHookEx(hookHandle);
      hookHandle = IntPtr.Zero;
      disposed = true;
    }
  }

  private int HookProc(int Code, nint wParam, nint lParam) {
    int result = 0;
    bool callNext = true;
    // Only action code 0 is handled. The processing flag stops a WindowFocused handler that moves
    // focus from re-entering this block.
    if (Code == 0 && !processing && lParam != IntPtr.Zero) {
      try {
        processing = true;
        Devart.Common.NativeMethods.CWPSTRUCT message =
          (Devart.Common.NativeMethods.CWPSTRUCT)Marshal.PtrToStructure(lParam,
          typeof(Devart.Common.NativeMethods.CWPSTRUCT));
        callNext = !ProcessMessage(message);
      } catch (Exception e) {
        ServiceManager.HandleException(this, e);
        callNext = false;
      } finally {
        processing = false;
      }
    }
    if (callNext) {
      result = Devart.Common.UnsafeNativeMethods.CallNextHookEx(hookHandle, Code, wParam, lParam);
    } else {
      result = -1;
    }
    return result;
  }

  private bool ProcessMessage(Devart.Common.NativeMethods.CWPSTRUCT msg) {
    if (msg.message == WM_SETFOCUS) {
      OnWindowFocused();
    }
    return false;
  }

  private void OnWindowFocused() {
    if (WindowFocused != null) {
      WindowFocused(this, EventArgs.Empty);
    }
  }

  public event EventHandler WindowFocused;
}
}
