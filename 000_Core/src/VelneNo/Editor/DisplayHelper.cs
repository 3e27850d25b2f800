using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace VelneNo.Editor
{
  /// <summary>
  /// Native window helpers of the editor: screen resolution, window text/class, message sending,
  /// the print dialog's hook, and the native (flat or standard) scroll bars of RichTextScrollManager
  /// (flat = the "native scrolling" that b(handle) turns on).
  /// </summary>
  internal static class DisplayHelper
  {
    private const int SB_HORZ = 0;
    private const int SB_VERT = 1;
    private const int SIF_RANGE = 0x1;
    private const int SIF_PAGE = 0x2;
    private const int SIF_POS = 0x4;
    private const int SIF_TRACKPOS = 0x10;
    private const int WH_CALLWNDPROC = 4;
    private const int SWP_NOZORDER = 0x4;
    private const int SWP_NOACTIVATE = 0x10;

    [StructLayout(LayoutKind.Sequential)]
    private struct ScrollInfo
    {
      public int cbSize;
      public int fMask;
      public int nMin;
      public int nMax;
      public int nPage;
      public int nPos;
      public int nTrackPos;
    }

    [DllImport("user32.dll")]
    private static extern int SetScrollInfo(IntPtr hwnd, int bar, ref ScrollInfo info, bool redraw);

    [DllImport("user32.dll")]
    private static extern bool GetScrollInfo(IntPtr hwnd, int bar, ref ScrollInfo info);

    [DllImport("comctl32.dll", EntryPoint = "FlatSB_SetScrollInfo")]
    private static extern int FlatSB_SetScrollInfo(IntPtr hwnd, int bar, ref ScrollInfo info, bool redraw);

    [DllImport("comctl32.dll", EntryPoint = "FlatSB_GetScrollInfo")]
    private static extern bool FlatSB_GetScrollInfo(IntPtr hwnd, int bar, ref ScrollInfo info);

    [DllImport("comctl32.dll")]
    private static extern bool InitializeFlatSB(IntPtr hwnd);

    [DllImport("comctl32.dll")]
    private static extern int UninitializeFlatSB(IntPtr hwnd);

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    private static extern int GetWindowTextLength(IntPtr hwnd);

    [DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "GetWindowText")]
    private static extern int NativeGetWindowText(IntPtr hwnd, StringBuilder text, int maxCount);

    [DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "SetWindowText")]
    private static extern bool NativeSetWindowText(IntPtr hwnd, string text);

    [DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "GetClassName")]
    private static extern int NativeGetClassName(IntPtr hwnd, StringBuilder className, int maxCount);

    [DllImport("user32.dll", EntryPoint = "EnumChildWindows")]
    private static extern bool NativeEnumChildWindows(IntPtr parent, ChildEnumProc proc, IntPtr lparam);

    [DllImport("user32.dll", EntryPoint = "CallNextHookEx")]
    private static extern IntPtr NativeCallNextHookEx(IntPtr hook, int code, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll")]
    private static extern IntPtr SetWindowsHookEx(int idHook, DialogHookProc proc, IntPtr module, int threadId);

    [DllImport("user32.dll")]
    private static extern bool UnhookWindowsHookEx(IntPtr hook);

    [DllImport("kernel32.dll")]
    private static extern int GetCurrentThreadId();

    [DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "SendMessage")]
    private static extern IntPtr NativeSendMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    private static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll")]
    private static extern bool SetWindowPos(IntPtr hwnd, IntPtr after, int x, int y, int cx, int cy, int flags);

    [DllImport("user32.dll", EntryPoint = "SetCursor")]
    private static extern IntPtr NativeSetCursor(IntPtr cursor);

    /// <summary>
    /// The screen's resolution in dots per inch (horizontal, vertical).
    /// </summary>
    public static Size GetScreenResolution()
    {
      using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
        return new Size((int)graphics.DpiX, (int)graphics.DpiY);
    }

    public static int GetScrollBarWidth(bool horizontal)
    {
      return horizontal ? SystemInformation.HorizontalScrollBarHeight : SystemInformation.VerticalScrollBarWidth;
    }

    public static string GetWindowText(IntPtr hwnd)
    {
      StringBuilder text = new StringBuilder(GetWindowTextLength(hwnd) + 1);
      NativeGetWindowText(hwnd, text, text.Capacity);
      return text.ToString();
    }

    public static void SetWindowText(IntPtr hwnd, string text)
    {
      NativeSetWindowText(hwnd, text);
    }

    public static string GetClassName(IntPtr hwnd)
    {
      StringBuilder className = new StringBuilder(256);
      NativeGetClassName(hwnd, className, className.Capacity);
      return className.ToString();
    }

    public static bool EnumChildWindows(IntPtr parent, ChildEnumProc proc, IntPtr lparam)
    {
      return NativeEnumChildWindows(parent, proc, lparam);
    }

    /// <summary>
    /// Installs a window-procedure hook on the current thread; returns the hook's handle.
    /// </summary>
    public static IntPtr SetWindowsHook(DialogHookProc proc)
    {
      return SetWindowsHookEx(WH_CALLWNDPROC, proc, IntPtr.Zero, GetCurrentThreadId());
    }

    public static void UnhookWindowsHook(IntPtr hook)
    {
      UnhookWindowsHookEx(hook);
    }

    public static IntPtr CallNextHookEx(IntPtr hook, int code, IntPtr wParam, IntPtr lParam)
    {
      return NativeCallNextHookEx(hook, code, wParam, lParam);
    }

    public static IntPtr SendMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
    {
      return NativeSendMessage(hwnd, msg, wParam, lParam);
    }

    /// <summary>
    /// Sends a message and waits for it to be handled.
    /// </summary>
    public static IntPtr c(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
    {
      return NativeSendMessage(hwnd, msg, wParam, lParam);
    }

    /// <summary>
    /// Posts a message: it is handled after the current one (SuggestionForm.RequestClose).
    /// </summary>
    public static bool b(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
    {
      return PostMessage(hwnd, msg, wParam, lParam);
    }

    /// <summary>
    /// Moves and sizes a window without activating it or changing its z-order.
    /// </summary>
    public static bool b(IntPtr hwnd, int x, int y, int width, int height)
    {
      return SetWindowPos(hwnd, IntPtr.Zero, x, y, width, height, SWP_NOZORDER | SWP_NOACTIVATE);
    }

    public static void SetCursor(IntPtr cursor)
    {
      NativeSetCursor(cursor);
    }

    /// <summary>
    /// Turns the window's flat (native) scroll bars on; false when that fails.
    /// </summary>
    public static bool b(IntPtr hwnd)
    {
      try
      {
        return InitializeFlatSB(hwnd);
      }
      catch (DllNotFoundException)
      {
        return false;
      }
      catch (EntryPointNotFoundException)
      {
        return false;
      }
    }

    /// <summary>
    /// Turns the window's flat scroll bars off again.
    /// </summary>
    public static void a(IntPtr hwnd)
    {
      UninitializeFlatSB(hwnd);
    }

    /// <summary>
    /// The scroll action of a WM_VSCROLL/WM_HSCROLL wParam (its low word).
    /// </summary>
    public static ScrollEventType a(int wParam)
    {
      return (ScrollEventType)(wParam & 0xFFFF);
    }

    /// <summary>
    /// Sets a native scroll bar's range to 0..max with the given page; a negative page hides it.
    /// </summary>
    public static void a(IntPtr hwnd, bool flat, int max, int page, bool vertical)
    {
      ScrollInfo info = NewInfo(SIF_RANGE | SIF_PAGE);
      info.nMin = 0;
      info.nMax = page < 0 ? 0 : max;
      info.nPage = page < 0 ? 0 : page;
      SetInfo(hwnd, flat, vertical, ref info);
    }

    /// <summary>
    /// Sets a native scroll bar's position.
    /// </summary>
    public static void a(IntPtr hwnd, bool flat, int position, bool vertical)
    {
      ScrollInfo info = NewInfo(SIF_POS);
      info.nPos = position;
      SetInfo(hwnd, flat, vertical, ref info);
    }

    /// <summary>
    /// How far a native scroll bar can move (range less page); 0 when its content fits.
    /// </summary>
    public static int a(IntPtr hwnd, bool flat, bool vertical)
    {
      ScrollInfo info = NewInfo(SIF_RANGE | SIF_PAGE);
      if (!GetInfo(hwnd, flat, vertical, ref info))
        return 0;
      return Math.Max(0, info.nMax - info.nMin + 1 - Math.Max(info.nPage, 1));
    }

    /// <summary>
    /// The position of a native scroll bar's thumb while it is dragged.
    /// </summary>
    public static int b(IntPtr hwnd, bool flat, bool vertical)
    {
      ScrollInfo info = NewInfo(SIF_TRACKPOS);
      if (!GetInfo(hwnd, flat, vertical, ref info))
        return 0;
      return info.nTrackPos;
    }

    private static ScrollInfo NewInfo(int mask)
    {
      ScrollInfo info = new ScrollInfo();
      info.cbSize = Marshal.SizeOf(typeof(ScrollInfo));
      info.fMask = mask;
      return info;
    }

    private static void SetInfo(IntPtr hwnd, bool flat, bool vertical, ref ScrollInfo info)
    {
      // Off Windows there is no native scroll bar to set (user32 has no SetScrollInfo under Mono).
      if (Environment.OSVersion.Platform != PlatformID.Win32NT)
        return;
      int bar = vertical ? SB_VERT : SB_HORZ;
      if (flat)
        FlatSB_SetScrollInfo(hwnd, bar, ref info, true);
      else
        SetScrollInfo(hwnd, bar, ref info, true);
    }

    private static bool GetInfo(IntPtr hwnd, bool flat, bool vertical, ref ScrollInfo info)
    {
      int bar = vertical ? SB_VERT : SB_HORZ;
      if (flat)
        return FlatSB_GetScrollInfo(hwnd, bar, ref info);
      return GetScrollInfo(hwnd, bar, ref info);
    }
  }
}
