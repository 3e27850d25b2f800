using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32.SafeHandles;

namespace Devart.Common
{
  /// <summary>
  /// The Windows API calls of the shell: windows, focus, messages, hooks, keyboard, console and
  /// process. Where callers hand a handle in as a number (0) as well as an IntPtr, both forms are
  /// declared.
  /// </summary>
  public static partial class UnsafeNativeMethods
  {
    /// <summary>
    /// Off Windows (the studio under Mono) there is no user32 or kernel32: the calls that the
    /// shell makes on its way answer there as Windows answers a call that fails (no hook, no
    /// handle, 0); whether a window is enabled is read from its WinForms control, and a message
    /// sent or posted to a window goes to Mono's own windowing layer.
    /// </summary>
    private static readonly bool OnWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

    public const int HC_ACTION = 0;
    public const int WH_KEYBOARD = 2;
    public const int WH_CALLWNDPROC = 4;
    public const int WM_CREATE = 0x0001;
    public const int WM_DESTROY = 0x0002;
    public const int WM_CLOSE = 0x0010;
    public const int WM_LBUTTONDOWN = 0x0201;
    public const int WM_LBUTTONUP = 0x0202;
    public const int WM_RBUTTONDOWN = 0x0204;
    public const int WM_RBUTTONUP = 0x0205;

    /// <summary>
    /// A window procedure, set on a window with SetWindowLong(Ptr) to subclass it.
    /// </summary>
    public delegate int WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

    /// <summary>
    /// A hook procedure of SetWindowsHookEx.
    /// </summary>
    public delegate int Hook(int code, IntPtr wParam, IntPtr lParam);

    /// <summary>
    /// A callback of EnumThreadWindows; the data is the object handed to the call.
    /// </summary>
    public delegate bool EnumWindowsCallback2(IntPtr hwnd, ref object data);

    /// <summary>
    /// A hook handle that removes its hook when released. It converts to and from the IntPtr that
    /// SetWindowsHookEx answers.
    /// </summary>
    public sealed class SafeHookHandle : SafeHandle
    {
      public SafeHookHandle()
        : base(IntPtr.Zero, true)
      {
      }

      public SafeHookHandle(IntPtr handle)
        : base(IntPtr.Zero, true)
      {
        SetHandle(handle);
      }

      /// <summary>
      /// A handle of no hook, which CallNextHookEx accepts.
      /// </summary>
      public static SafeHookHandle Zero
      {
        get { return new SafeHookHandle(); }
      }

      public override bool IsInvalid
      {
        get { return handle == IntPtr.Zero; }
      }

      public static implicit operator SafeHookHandle(IntPtr handle)
      {
        return new SafeHookHandle(handle);
      }

      public static implicit operator IntPtr(SafeHookHandle handle)
      {
        return handle == null ? IntPtr.Zero : handle.DangerousGetHandle();
      }

      protected override bool ReleaseHandle()
      {
        return UnhookWindowsHookEx(handle);
      }

      /// <summary>Hands the hook's message on to the next hook of the chain.</summary>
      public int CallNextHook(int code, IntPtr wParam, IntPtr lParam)
      {
        return CallNextHookEx(this, code, wParam, lParam);
      }
    }

    [DllImport("user32.dll", EntryPoint = "SetWindowsHookEx", SetLastError = true)]
    private static extern IntPtr NativeSetWindowsHookEx(int idHook, Hook lpfn, IntPtr hMod, int dwThreadId);

    public static IntPtr SetWindowsHookEx(int idHook, Hook lpfn, IntPtr hMod, int dwThreadId)
    {
      if (OnWindows)
        return NativeSetWindowsHookEx(idHook, lpfn, hMod, dwThreadId);
      return idHook == WH_KEYBOARD ? MonoKeyboardHook.Set(lpfn) : default(IntPtr);
    }

    /// <summary>
    /// Off Windows there are no hooks: a keyboard hook of the UI thread is a message filter that
    /// hands the thread's key messages to the hook procedure as Windows would (virtual key, and
    /// the transition bit 31 set on key up); a non-zero answer swallows the key.
    /// </summary>
    private sealed class MonoKeyboardHook : System.Windows.Forms.IMessageFilter
    {
      private static readonly System.Collections.Generic.Dictionary<IntPtr, MonoKeyboardHook> hooks = new System.Collections.Generic.Dictionary<IntPtr, MonoKeyboardHook>();
      private static int lastHandle;
      private readonly Hook hook;

      private MonoKeyboardHook(Hook hook)
      {
        this.hook = hook;
      }

      public static IntPtr Set(Hook hook)
      {
        MonoKeyboardHook filter = new MonoKeyboardHook(hook);
        IntPtr handle = new IntPtr(++lastHandle);
        hooks[handle] = filter;
        System.Windows.Forms.Application.AddMessageFilter(filter);
        return handle;
      }

      public static bool Remove(IntPtr handle)
      {
        MonoKeyboardHook filter;
        if (!hooks.TryGetValue(handle, out filter))
          return false;
        hooks.Remove(handle);
        System.Windows.Forms.Application.RemoveMessageFilter(filter);
        return true;
      }

      public bool PreFilterMessage(ref System.Windows.Forms.Message m)
      {
        const int WM_KEYDOWN = 0x100, WM_KEYUP = 0x101, WM_SYSKEYDOWN = 0x104, WM_SYSKEYUP = 0x105;
        if (m.Msg != WM_KEYDOWN && m.Msg != WM_KEYUP && m.Msg != WM_SYSKEYDOWN && m.Msg != WM_SYSKEYUP)
          return false;
        int flags = 1;
        if (m.Msg == WM_KEYUP || m.Msg == WM_SYSKEYUP)
          flags |= unchecked((int)0xC0000000);
        if (m.Msg == WM_SYSKEYDOWN || m.Msg == WM_SYSKEYUP)
          flags |= 0x20000000;
        return hook(HC_ACTION, m.WParam, new IntPtr(flags)) != 0;
      }
    }

    [DllImport("user32.dll", EntryPoint = "SetWindowsHookEx", SetLastError = true)]
    private static extern IntPtr NativeSetWindowsHookEx(int idHook, Hook lpfn, int hMod, int dwThreadId);

    public static IntPtr SetWindowsHookEx(int idHook, Hook lpfn, int hMod, int dwThreadId)
    {
      return OnWindows ? NativeSetWindowsHookEx(idHook, lpfn, hMod, dwThreadId) : default(IntPtr);
    }

    [DllImport("user32.dll", EntryPoint = "UnhookWindowsHookEx")]
    private static extern bool NativeUnhookWindowsHookEx(IntPtr hhk);

    public static bool UnhookWindowsHookEx(IntPtr hhk)
    {
      return OnWindows ? NativeUnhookWindowsHookEx(hhk) : MonoKeyboardHook.Remove(hhk);
    }

    [DllImport("user32.dll", EntryPoint = "CallNextHookEx")]
    private static extern int NativeCallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

    public static int CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam)
    {
      return OnWindows ? NativeCallNextHookEx(hhk, nCode, wParam, lParam) : default(int);
    }

    [DllImport("user32.dll", EntryPoint = "CallNextHookEx")]
    private static extern int NativeCallNextHookEx(SafeHookHandle hhk, int nCode, IntPtr wParam, IntPtr lParam);

    public static int CallNextHookEx(SafeHookHandle hhk, int nCode, IntPtr wParam, IntPtr lParam)
    {
      return OnWindows ? NativeCallNextHookEx(hhk, nCode, wParam, lParam) : default(int);
    }

    [DllImport("user32.dll", EntryPoint = "CallWindowProc")]
    private static extern int NativeCallWindowProc(IntPtr prevWndProc, IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

    public static int CallWindowProc(IntPtr prevWndProc, IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
    {
      return OnWindows ? NativeCallWindowProc(prevWndProc, hWnd, msg, wParam, lParam) : default(int);
    }

    [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
    private static extern int NativeSendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

    public static int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam)
    {
      return OnWindows ? NativeSendMessage(hWnd, msg, wParam, lParam) : (int)MonoMessage("SendMessage", hWnd, msg, (IntPtr)wParam, (IntPtr)lParam);
    }

    [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
    private static extern int NativeSendMessage(IntPtr hWnd, int msg, int wParam, ref NativeMethods.COPYDATASTRUCT lParam);

    public static int SendMessage(IntPtr hWnd, int msg, int wParam, ref NativeMethods.COPYDATASTRUCT lParam)
    {
      return OnWindows ? NativeSendMessage(hWnd, msg, wParam, ref lParam) : default(int);
    }

    [DllImport("user32.dll", EntryPoint = "PostMessage", CharSet = CharSet.Auto)]
    private static extern bool NativePostMessage(IntPtr hWnd, int msg, int wParam, int lParam);

    public static bool PostMessage(IntPtr hWnd, int msg, int wParam, int lParam)
    {
      return OnWindows ? NativePostMessage(hWnd, msg, wParam, lParam) : (bool)MonoMessage("PostMessage", hWnd, msg, (IntPtr)wParam, (IntPtr)lParam);
    }

    /// <summary>
    /// Off Windows, a message to a window goes to Mono's own windowing layer (its internal
    /// XplatUI, which queues or dispatches it to the WinForms window as Windows would).
    /// </summary>
    private static object MonoMessage(string method, IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
    {
      Type xplatUI = typeof(System.Windows.Forms.Control).Assembly.GetType("System.Windows.Forms.XplatUI");
      Type msgType = typeof(System.Windows.Forms.Control).Assembly.GetType("System.Windows.Forms.Msg");
      System.Reflection.MethodInfo send = xplatUI.GetMethod(method, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public,
        null, new Type[] { typeof(IntPtr), msgType, typeof(IntPtr), typeof(IntPtr) }, null);
      object result = send.Invoke(null, new object[] { hWnd, Enum.ToObject(msgType, msg), wParam, lParam });
      return result is IntPtr ? (object)((IntPtr)result).ToInt32() : result;
    }

    /// <summary>
    /// Off Windows, the focused and the active window of the application come from Mono's
    /// windowing layer (the active window stands for the foreground one: no other application's
    /// windows are known).
    /// </summary>
    private static IntPtr MonoWindow(string method)
    {
      Type xplatUI = typeof(System.Windows.Forms.Control).Assembly.GetType("System.Windows.Forms.XplatUI");
      return (IntPtr)xplatUI.GetMethod(method, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public, null, Type.EmptyTypes, null).Invoke(null, null);
    }

    [DllImport("user32.dll", EntryPoint = "PeekMessage", CharSet = CharSet.Auto)]
    private static extern bool NativePeekMessage(ref NativeMethods.Message msg, IntPtr hWnd, uint messageFilterMin, uint messageFilterMax, uint flags);

    public static bool PeekMessage(ref NativeMethods.Message msg, IntPtr hWnd, uint messageFilterMin, uint messageFilterMax, uint flags)
    {
      return OnWindows ? NativePeekMessage(ref msg, hWnd, messageFilterMin, messageFilterMax, flags) : default(bool);
    }

    [DllImport("user32.dll", EntryPoint = "PeekMessage", CharSet = CharSet.Auto)]
    private static extern bool NativePeekMessage(ref NativeMethods.Message msg, int hWnd, uint messageFilterMin, uint messageFilterMax, uint flags);

    public static bool PeekMessage(ref NativeMethods.Message msg, int hWnd, uint messageFilterMin, uint messageFilterMax, uint flags)
    {
      return OnWindows ? NativePeekMessage(ref msg, hWnd, messageFilterMin, messageFilterMax, flags) : default(bool);
    }

    [DllImport("user32.dll", EntryPoint = "GetFocus")]
    private static extern IntPtr NativeGetFocus();

    public static IntPtr GetFocus()
    {
      return OnWindows ? NativeGetFocus() : MonoWindow("GetFocus");
    }

    [DllImport("user32.dll", EntryPoint = "SetFocus")]
    private static extern IntPtr NativeSetFocus(IntPtr hWnd);

    public static IntPtr SetFocus(IntPtr hWnd)
    {
      return OnWindows ? NativeSetFocus(hWnd) : default(IntPtr);
    }

    [DllImport("user32.dll", EntryPoint = "GetActiveWindow")]
    private static extern IntPtr NativeGetActiveWindow();

    public static IntPtr GetActiveWindow()
    {
      return OnWindows ? NativeGetActiveWindow() : MonoWindow("GetActive");
    }

    [DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
    private static extern IntPtr NativeGetForegroundWindow();

    public static IntPtr GetForegroundWindow()
    {
      return OnWindows ? NativeGetForegroundWindow() : MonoWindow("GetActive");
    }

    [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
    private static extern bool NativeSetForegroundWindow(IntPtr hWnd);

    public static bool SetForegroundWindow(IntPtr hWnd)
    {
      return OnWindows ? NativeSetForegroundWindow(hWnd) : default(bool);
    }

    [DllImport("user32.dll", EntryPoint = "GetDesktopWindow")]
    private static extern IntPtr NativeGetDesktopWindow();

    public static IntPtr GetDesktopWindow()
    {
      return OnWindows ? NativeGetDesktopWindow() : default(IntPtr);
    }

    [DllImport("user32.dll", EntryPoint = "GetParent")]
    private static extern IntPtr NativeGetParent(IntPtr hWnd);

    public static IntPtr GetParent(IntPtr hWnd)
    {
      return OnWindows ? NativeGetParent(hWnd) : default(IntPtr);
    }

    [DllImport("user32.dll", EntryPoint = "SetParent", SetLastError = true)]
    private static extern IntPtr NativeSetParent(IntPtr hWndChild, IntPtr hWndNewParent);

    public static IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent)
    {
      return OnWindows ? NativeSetParent(hWndChild, hWndNewParent) : default(IntPtr);
    }

    [DllImport("user32.dll", EntryPoint = "GetAncestor")]
    private static extern IntPtr NativeGetAncestor(IntPtr hWnd, int flags);

    public static IntPtr GetAncestor(IntPtr hWnd, int flags)
    {
      return OnWindows ? NativeGetAncestor(hWnd, flags) : default(IntPtr);
    }

    [DllImport("user32.dll", EntryPoint = "IsWindow")]
    private static extern bool NativeIsWindow(IntPtr hWnd);

    public static bool IsWindow(IntPtr hWnd)
    {
      return OnWindows ? NativeIsWindow(hWnd) : default(bool);
    }

    [DllImport("user32.dll", EntryPoint = "IsWindowEnabled")]
    private static extern bool NativeIsWindowEnabled(IntPtr hWnd);

    public static bool IsWindowEnabled(IntPtr hWnd)
    {
      if (OnWindows)
        return NativeIsWindowEnabled(hWnd);
      System.Windows.Forms.Control control = System.Windows.Forms.Control.FromHandle(hWnd);
      return control != null && control.Enabled;
    }

    [DllImport("user32.dll", EntryPoint = "IsWindowVisible")]
    private static extern int NativeIsWindowVisible(IntPtr hWnd);

    public static int IsWindowVisible(IntPtr hWnd)
    {
      return OnWindows ? NativeIsWindowVisible(hWnd) : default(int);
    }

    [DllImport("user32.dll", EntryPoint = "ShowWindow")]
    private static extern bool NativeShowWindow(IntPtr hWnd, int nCmdShow);

    public static bool ShowWindow(IntPtr hWnd, int nCmdShow)
    {
      return OnWindows ? NativeShowWindow(hWnd, nCmdShow) : default(bool);
    }

    [DllImport("user32.dll", EntryPoint = "ShowScrollBar")]
    private static extern bool NativeShowScrollBar(IntPtr hWnd, int wBar, bool bShow);

    public static bool ShowScrollBar(IntPtr hWnd, int wBar, bool bShow)
    {
      return OnWindows ? NativeShowScrollBar(hWnd, wBar, bShow) : default(bool);
    }

    [DllImport("user32.dll", EntryPoint = "SetWindowPos", SetLastError = true)]
    private static extern bool NativeSetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);

    public static bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags)
    {
      return OnWindows ? NativeSetWindowPos(hWnd, hWndInsertAfter, x, y, cx, cy, flags) : default(bool);
    }

    [DllImport("user32.dll", EntryPoint = "GetWindowRect")]
    private static extern bool NativeGetWindowRect(IntPtr hWnd, ref NativeMethods.RECT rect);

    public static bool GetWindowRect(IntPtr hWnd, ref NativeMethods.RECT rect)
    {
      return OnWindows ? NativeGetWindowRect(hWnd, ref rect) : default(bool);
    }

    [DllImport("user32.dll", EntryPoint = "GetWindowPlacement")]
    private static extern bool NativeGetWindowPlacement(IntPtr hWnd, ref NativeMethods.WINDOWPLACEMENT placement);

    /// <summary>Fills <paramref name="placement"/> (its length is set here) with the window's show state and positions.</summary>
    public static bool GetWindowPlacement(IntPtr hWnd, ref NativeMethods.WINDOWPLACEMENT placement)
    {
      placement.length = Marshal.SizeOf(typeof(NativeMethods.WINDOWPLACEMENT));
      return OnWindows ? NativeGetWindowPlacement(hWnd, ref placement) : default(bool);
    }

    [DllImport("user32.dll", EntryPoint = "GetWindowLong", CharSet = CharSet.Auto)]
    private static extern int NativeGetWindowLong(IntPtr hWnd, int nIndex);

    public static int GetWindowLong(IntPtr hWnd, int nIndex)
    {
      return OnWindows ? NativeGetWindowLong(hWnd, nIndex) : default(int);
    }

    [DllImport("user32.dll", EntryPoint = "RedrawWindow")]
    private static extern bool NativeRedrawWindow(IntPtr hWnd, IntPtr lprcUpdate, IntPtr hrgnUpdate, uint flags);

    public static bool RedrawWindow(IntPtr hWnd, IntPtr lprcUpdate, IntPtr hrgnUpdate, uint flags)
    {
      return OnWindows ? NativeRedrawWindow(hWnd, lprcUpdate, hrgnUpdate, flags) : default(bool);
    }

    [DllImport("user32.dll", EntryPoint = "DestroyWindow")]
    private static extern bool NativeDestroyWindow(IntPtr hWnd);

    public static bool DestroyWindow(IntPtr hWnd)
    {
      return OnWindows ? NativeDestroyWindow(hWnd) : default(bool);
    }

    [DllImport("user32.dll", EntryPoint = "FindWindowW", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeFindWindowW(string lpClassName, string lpWindowName);

    public static IntPtr FindWindowW(string lpClassName, string lpWindowName)
    {
      return OnWindows ? NativeFindWindowW(lpClassName, lpWindowName) : default(IntPtr);
    }

    [DllImport("user32.dll", EntryPoint = "GetWindowThreadProcessId")]
    private static extern int NativeGetWindowThreadProcessId(IntPtr hWnd, ref int processId);

    public static int GetWindowThreadProcessId(IntPtr hWnd, ref int processId)
    {
      return OnWindows ? NativeGetWindowThreadProcessId(hWnd, ref processId) : default(int);
    }

    [DllImport("user32.dll", EntryPoint = "EnumThreadWindows")]
    private static extern bool NativeEnumThreadWindows(int threadId, EnumWindowsCallback2 callback, ref object data);

    public static bool EnumThreadWindows(int threadId, EnumWindowsCallback2 callback, ref object data)
    {
      return OnWindows ? NativeEnumThreadWindows(threadId, callback, ref data) : default(bool);
    }

    [DllImport("user32.dll", EntryPoint = "GetSystemMetrics")]
    private static extern int NativeGetSystemMetrics(int index);

    public static int GetSystemMetrics(int index)
    {
      return OnWindows ? NativeGetSystemMetrics(index) : default(int);
    }

    [DllImport("user32.dll", EntryPoint = "MessageBeep")]
    private static extern bool NativeMessageBeep(uint type);

    public static bool MessageBeep(uint type)
    {
      return OnWindows ? NativeMessageBeep(type) : default(bool);
    }

    [DllImport("user32.dll", EntryPoint = "GetSystemMenu")]
    private static extern IntPtr NativeGetSystemMenu(IntPtr hWnd, bool revert);

    public static IntPtr GetSystemMenu(IntPtr hWnd, bool revert)
    {
      return OnWindows ? NativeGetSystemMenu(hWnd, revert) : default(IntPtr);
    }

    [DllImport("user32.dll", EntryPoint = "EnableMenuItem")]
    private static extern int NativeEnableMenuItem(IntPtr hMenu, uint itemId, uint enable);

    public static int EnableMenuItem(IntPtr hMenu, uint itemId, uint enable)
    {
      return OnWindows ? NativeEnableMenuItem(hMenu, itemId, enable) : default(int);
    }

    [DllImport("user32.dll")]
    public static extern bool SetProcessDPIAware();

    [DllImport("user32.dll", EntryPoint = "DestroyIcon")]
    private static extern bool NativeDestroyIcon(IntPtr hIcon);

    public static bool DestroyIcon(IntPtr hIcon)
    {
      return OnWindows ? NativeDestroyIcon(hIcon) : default(bool);
    }

    [DllImport("user32.dll", EntryPoint = "GetAsyncKeyState")]
    private static extern short NativeGetAsyncKeyState(int virtualKey);

    public static short GetAsyncKeyState(int virtualKey)
    {
      return OnWindows ? NativeGetAsyncKeyState(virtualKey) : default(short);
    }

    [DllImport("user32.dll", EntryPoint = "GetKeyboardState")]
    private static extern int NativeGetKeyboardState(byte[] keyState);

    public static int GetKeyboardState(byte[] keyState)
    {
      return OnWindows ? NativeGetKeyboardState(keyState) : default(int);
    }

    [DllImport("user32.dll", EntryPoint = "GetKeyboardLayout")]
    private static extern uint NativeGetKeyboardLayout(uint threadId);

    public static uint GetKeyboardLayout(uint threadId)
    {
      return OnWindows ? NativeGetKeyboardLayout(threadId) : default(uint);
    }

    [DllImport("user32.dll")]
    public static extern int ToUnicodeEx(uint virtualKey, uint scanCode, byte[] keyState, [Out, MarshalAs(UnmanagedType.LPArray)] char[] buffer, int bufferSize, uint flags, uint layout);

    [DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
    public static extern IntPtr CreateDC(string lpszDriver, string lpszDevice, string lpszOutput, IntPtr lpInitData);

    [DllImport("gdi32.dll")]
    public static extern int GetDeviceCaps(IntPtr hdc, int index);

    [DllImport("user32.dll")]
    public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

    [DllImport("shell32.dll")]
    public static extern int DragQueryFileW(IntPtr hDrop, int file, byte[] buffer, int size);

    [DllImport("shell32.dll")]
    public static extern void DragFinish(IntPtr hDrop);

    [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
    public static extern IntPtr SHGetFileInfo(string path, uint fileAttributes, ref NativeMethods.SHFILEINFO info, uint size, uint flags);

    [DllImport("kernel32.dll", EntryPoint = "GetCurrentThreadId")]
    private static extern int NativeGetCurrentThreadId();

    public static int GetCurrentThreadId()
    {
      return OnWindows ? NativeGetCurrentThreadId() : default(int);
    }

    [DllImport("kernel32.dll")]
    public static extern IntPtr GetCurrentProcess();

    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern int TerminateProcess(IntPtr process, uint exitCode);

    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern bool IsWow64Process(IntPtr process, ref bool wow64Process);

    [DllImport("kernel32.dll", EntryPoint = "LoadLibraryW", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern IntPtr NativeLoadLibraryW(string fileName);

    public static IntPtr LoadLibraryW(string fileName)
    {
      return OnWindows ? NativeLoadLibraryW(fileName) : default(IntPtr);
    }

    [DllImport("kernel32.dll", EntryPoint = "LoadLibraryW", SetLastError = true)]
    private static extern IntPtr NativeLoadLibraryW(IntPtr fileName);

    public static IntPtr LoadLibraryW(IntPtr fileName)
    {
      return OnWindows ? NativeLoadLibraryW(fileName) : default(IntPtr);
    }

    [DllImport("kernel32.dll")]
    public static extern uint GetLastError();

    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern bool AttachConsole(uint processId);

    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern bool AllocConsole();

    [DllImport("kernel32.dll", EntryPoint = "FreeConsole", SetLastError = true)]
    private static extern bool NativeFreeConsole();

    public static bool FreeConsole()
    {
      return OnWindows ? NativeFreeConsole() : default(bool);
    }

    [DllImport("kernel32.dll")]
    public static extern void GetSystemInfo(ref NativeMethods.SYSTEMINFO info);

    [DllImport("kernel32.dll")]
    public static extern void GetNativeSystemInfo(ref NativeMethods.SYSTEMINFO info);

    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern bool GlobalMemoryStatusEx(ref NativeMethods.MEMORYSTATUSEX buffer);

    [DllImport("msvcrt.dll", EntryPoint = "_fpreset", CallingConvention = CallingConvention.Cdecl)]
    private static extern void Native_fpreset();

    public static void _fpreset()
    {
      if (OnWindows)
        Native_fpreset();
    }

    [DllImport("user32.dll", EntryPoint = "GetCursorPos")]
    private static extern bool NativeGetCursorPos(ref System.Drawing.Point point);

    public static bool GetCursorPos(ref System.Drawing.Point point)
    {
      return OnWindows ? NativeGetCursorPos(ref point) : default(bool);
    }

    [DllImport("user32.dll", EntryPoint = "GetClassName", CharSet = CharSet.Auto)]
    private static extern int NativeGetClassName(int hWnd, StringBuilder className, int maxCount);

    public static int GetClassName(int hWnd, StringBuilder className, int maxCount)
    {
      return OnWindows ? NativeGetClassName(hWnd, className, maxCount) : default(int);
    }

    [DllImport("user32.dll", EntryPoint = "IsWindowUnicode")]
    private static extern bool NativeIsWindowUnicode(IntPtr hWnd);

    public static bool IsWindowUnicode(IntPtr hWnd)
    {
      return OnWindows ? NativeIsWindowUnicode(hWnd) : default(bool);
    }

    [DllImport("user32.dll", EntryPoint = "SetWindowLongPtrW")]
    private static extern IntPtr NativeSetWindowLongPtrW(IntPtr hWnd, int index, WndProc newProc);

    public static IntPtr SetWindowLongPtrW(IntPtr hWnd, int index, WndProc newProc)
    {
      return OnWindows ? NativeSetWindowLongPtrW(hWnd, index, newProc) : default(IntPtr);
    }

    [DllImport("user32.dll", EntryPoint = "SetWindowLongPtrW")]
    private static extern IntPtr NativeSetWindowLongPtrW(IntPtr hWnd, int index, IntPtr newLong);

    public static IntPtr SetWindowLongPtrW(IntPtr hWnd, int index, IntPtr newLong)
    {
      return OnWindows ? NativeSetWindowLongPtrW(hWnd, index, newLong) : default(IntPtr);
    }

    [DllImport("user32.dll", EntryPoint = "SetWindowLongPtrA")]
    private static extern IntPtr NativeSetWindowLongPtrA(IntPtr hWnd, int index, WndProc newProc);

    public static IntPtr SetWindowLongPtrA(IntPtr hWnd, int index, WndProc newProc)
    {
      return OnWindows ? NativeSetWindowLongPtrA(hWnd, index, newProc) : default(IntPtr);
    }

    [DllImport("user32.dll", EntryPoint = "SetWindowLongPtrA")]
    private static extern IntPtr NativeSetWindowLongPtrA(IntPtr hWnd, int index, IntPtr newLong);

    public static IntPtr SetWindowLongPtrA(IntPtr hWnd, int index, IntPtr newLong)
    {
      return OnWindows ? NativeSetWindowLongPtrA(hWnd, index, newLong) : default(IntPtr);
    }

    [DllImport("user32.dll", EntryPoint = "SetWindowLongW")]
    private static extern IntPtr NativeSetWindowLongW(IntPtr hWnd, int index, WndProc newProc);

    public static IntPtr SetWindowLongW(IntPtr hWnd, int index, WndProc newProc)
    {
      return OnWindows ? NativeSetWindowLongW(hWnd, index, newProc) : default(IntPtr);
    }

    [DllImport("user32.dll", EntryPoint = "SetWindowLongW")]
    private static extern IntPtr NativeSetWindowLongW(IntPtr hWnd, int index, int newLong);

    public static IntPtr SetWindowLongW(IntPtr hWnd, int index, int newLong)
    {
      return OnWindows ? NativeSetWindowLongW(hWnd, index, newLong) : default(IntPtr);
    }

    [DllImport("user32.dll", EntryPoint = "SetWindowLongA")]
    private static extern IntPtr NativeSetWindowLongA(IntPtr hWnd, int index, WndProc newProc);

    public static IntPtr SetWindowLongA(IntPtr hWnd, int index, WndProc newProc)
    {
      return OnWindows ? NativeSetWindowLongA(hWnd, index, newProc) : default(IntPtr);
    }

    [DllImport("user32.dll", EntryPoint = "SetWindowLongA")]
    private static extern IntPtr NativeSetWindowLongA(IntPtr hWnd, int index, int newLong);

    public static IntPtr SetWindowLongA(IntPtr hWnd, int index, int newLong)
    {
      return OnWindows ? NativeSetWindowLongA(hWnd, index, newLong) : default(IntPtr);
    }

    [DllImport("user32.dll", EntryPoint = "DefWindowProcW")]
    private static extern int NativeDefWindowProcW(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

    public static int DefWindowProcW(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
    {
      return OnWindows ? NativeDefWindowProcW(hWnd, msg, wParam, lParam) : default(int);
    }

    [DllImport("user32.dll", EntryPoint = "DefWindowProcA")]
    private static extern int NativeDefWindowProcA(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

    public static int DefWindowProcA(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
    {
      return OnWindows ? NativeDefWindowProcA(hWnd, msg, wParam, lParam) : default(int);
    }

    [DllImport("user32.dll", EntryPoint = "CallWindowProcW")]
    private static extern int NativeCallWindowProcW(IntPtr prevWndProc, IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

    public static int CallWindowProcW(IntPtr prevWndProc, IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
    {
      return OnWindows ? NativeCallWindowProcW(prevWndProc, hWnd, msg, wParam, lParam) : default(int);
    }

    [DllImport("user32.dll", EntryPoint = "CallWindowProcA")]
    private static extern int NativeCallWindowProcA(IntPtr prevWndProc, IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

    public static int CallWindowProcA(IntPtr prevWndProc, IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
    {
      return OnWindows ? NativeCallWindowProcA(prevWndProc, hWnd, msg, wParam, lParam) : default(int);
    }

    /// <summary>
    /// The desktop's and a folder's shell namespace (IShellFolder), in the order of its vtable.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("000214E6-0000-0000-C000-000000000046")]
    public interface IShellFolder
    {
      [PreserveSig]
      int ParseDisplayName(IntPtr hwnd, IntPtr pbc, [MarshalAs(UnmanagedType.LPWStr)] string pszDisplayName, ref uint pchEaten, ref IntPtr ppidl, ref int pdwAttributes);

      [PreserveSig]
      int EnumObjects(IntPtr hwnd, int grfFlags, ref IntPtr ppenumIDList);

      [PreserveSig]
      int BindToObject(IntPtr pidl, IntPtr pbc, ref Guid riid, ref IntPtr ppv);

      [PreserveSig]
      int BindToStorage(IntPtr pidl, IntPtr pbc, ref Guid riid, ref IntPtr ppv);

      [PreserveSig]
      int CompareIDs(IntPtr lParam, IntPtr pidl1, IntPtr pidl2);

      [PreserveSig]
      int CreateViewObject(IntPtr hwndOwner, ref Guid riid, ref IntPtr ppv);

      [PreserveSig]
      int GetAttributesOf(uint cidl, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] IntPtr[] apidl, ref uint rgfInOut);

      [PreserveSig]
      int GetUIObjectOf(IntPtr hwndOwner, uint cidl, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] IntPtr[] apidl, ref Guid riid, IntPtr rgfReserved, ref IntPtr ppv);

      [PreserveSig]
      int GetDisplayNameOf(IntPtr pidl, uint uFlags, IntPtr pName);

      [PreserveSig]
      int SetNameOf(IntPtr hwnd, IntPtr pidl, [MarshalAs(UnmanagedType.LPWStr)] string pszName, uint uFlags, ref IntPtr ppidlOut);
    }

    /// <summary>
    /// A shell context menu (IContextMenu): fills a menu with its commands and runs one.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("000214E4-0000-0000-C000-000000000046")]
    public interface IContextMenu
    {
      [PreserveSig]
      int QueryContextMenu(IntPtr hmenu, uint iMenu, uint idCmdFirst, uint idCmdLast, uint uFlags);

      [PreserveSig]
      int InvokeCommand(ref NativeMethods.CMINVOKECOMMANDINFOEX info);

      [PreserveSig]
      int GetCommandString(UIntPtr idcmd, uint uflags, IntPtr reserved, [MarshalAs(UnmanagedType.LPStr)] StringBuilder commandstring, int cch);
    }

    /// <summary>
    /// IContextMenu2: IContextMenu's methods (redeclared, as COM interop needs) and the handling
    /// of the menu messages for owner-drawn and on-demand submenus.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("000214F4-0000-0000-C000-000000000046")]
    public interface IContextMenu2
    {
      [PreserveSig]
      int QueryContextMenu(IntPtr hmenu, uint iMenu, uint idCmdFirst, uint idCmdLast, uint uFlags);

      [PreserveSig]
      int InvokeCommand(ref NativeMethods.CMINVOKECOMMANDINFOEX info);

      [PreserveSig]
      int GetCommandString(UIntPtr idcmd, uint uflags, IntPtr reserved, [MarshalAs(UnmanagedType.LPStr)] StringBuilder commandstring, int cch);

      [PreserveSig]
      int HandleMenuMsg(uint uMsg, IntPtr wParam, IntPtr lParam);
    }

    [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
    private static extern IntPtr NativeSendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

    public static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
    {
      return OnWindows ? NativeSendMessage(hWnd, msg, wParam, lParam) : (IntPtr)(int)MonoMessage("SendMessage", hWnd, msg, wParam, lParam);
    }

    [DllImport("user32.dll", EntryPoint = "FindWindowEx", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeFindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

    public static IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow)
    {
      return OnWindows ? NativeFindWindowEx(hwndParent, hwndChildAfter, lpszClass, lpszWindow) : default(IntPtr);
    }

    [DllImport("user32.dll", EntryPoint = "EnumWindows")]
    private static extern bool NativeEnumWindows(EnumWindowsCallback2 callback, ref object data);

    public static bool EnumWindows(EnumWindowsCallback2 callback, ref object data)
    {
      return OnWindows ? NativeEnumWindows(callback, ref data) : default(bool);
    }

    [DllImport("user32.dll", EntryPoint = "GetWindowThreadProcessId")]
    private static extern uint NativeGetWindowThreadProcessId(IntPtr hWnd, out uint processId);

    public static uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId)
    {
      if (OnWindows)
        return NativeGetWindowThreadProcessId(hWnd, out processId);
      processId = default(uint);
      return default(uint);
    }

    [DllImport("kernel32.dll", EntryPoint = "GetCurrentProcessId")]
    private static extern uint NativeGetCurrentProcessId();

    public static uint GetCurrentProcessId()
    {
      return OnWindows ? NativeGetCurrentProcessId() : default(uint);
    }

    [DllImport("user32.dll")]
    public static extern bool GetComboBoxInfo(IntPtr hWnd, ref NativeMethods.COMBOBOXINFO info);

    [DllImport("user32.dll")]
    public static extern IntPtr BeginPaint(IntPtr hWnd, ref NativeMethods.PAINTSTRUCT paintStruct);

    [DllImport("user32.dll")]
    public static extern bool EndPaint(IntPtr hWnd, ref NativeMethods.PAINTSTRUCT paintStruct);

    [DllImport("user32.dll")]
    public static extern IntPtr CreatePopupMenu();

    [DllImport("user32.dll")]
    public static extern bool DestroyMenu(IntPtr hMenu);

    [DllImport("user32.dll")]
    public static extern int GetMenuItemCount(IntPtr hMenu);

    [DllImport("user32.dll")]
    public static extern int GetMenuItemID(IntPtr hMenu, int position);

    [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetMenuStringW")]
    public static extern int GetMenuString(IntPtr hMenu, int item, StringBuilder text, int maxCount, uint flags);

    [DllImport("user32.dll")]
    public static extern uint GetMenuState(IntPtr hMenu, int item, uint flags);

    [DllImport("user32.dll")]
    public static extern IntPtr GetSubMenu(IntPtr hMenu, int position);

    [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetMenuItemInfoW")]
    public static extern bool GetMenuItemInfo(IntPtr hMenu, int item, bool byPosition, ref NativeMethods.MENUITEMINFO info);

    [DllImport("gdi32.dll", EntryPoint = "GetObjectW")]
    public static extern int GetObject(IntPtr hObject, int size, ref NativeMethods.BITMAP bitmap);

    [DllImport("shell32.dll")]
    public static extern int SHGetDesktopFolder(ref IntPtr ppshf);

    [DllImport("shlwapi.dll", CharSet = CharSet.Unicode, EntryPoint = "StrRetToBufW")]
    public static extern int StrRetToBuf(IntPtr pstr, IntPtr pidl, StringBuilder buffer, int size);

    [DllImport("shlwapi.dll")]
    public static extern int SHAutoComplete(IntPtr hwndEdit, uint flags);

    [DllImport("hhctrl.ocx", CharSet = CharSet.Unicode, EntryPoint = "HtmlHelpW")]
    public static extern IntPtr HtmlHelp(HandleRef hwndCaller, string file, int command, int data);

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "CreateFileW")]
    public static extern SafeFileHandle CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern bool GetFileInformationByHandle(SafeFileHandle file, ref NativeMethods.BY_HANDLE_FILE_INFORMATION info);

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "FindFirstFileW")]
    public static extern IntPtr FindFirstFile(string fileName, ref NativeMethods.WIN32_FIND_DATA findData);

    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern bool FindClose(IntPtr findFile);

    /// <summary>
    /// The callback of EnumFontFamiliesEx, called once a font; answering 0 stops the enumeration.
    /// </summary>
    public delegate int FONTENUMPROC(ref NativeMethods.ENUMLOGFONT lpelf, IntPtr lpntm, int fontType, IntPtr lParam);

    [DllImport("gdi32.dll", CharSet = CharSet.Unicode, EntryPoint = "EnumFontFamiliesExW")]
    private static extern int NativeEnumFontFamiliesEx(IntPtr hdc, ref NativeMethods.LogFont logFont, FONTENUMPROC callback, int lParam, int flags);

    public static int EnumFontFamiliesEx(IntPtr hdc, ref NativeMethods.LogFont logFont, FONTENUMPROC callback, int lParam, int flags)
    {
      return OnWindows ? NativeEnumFontFamiliesEx(hdc, ref logFont, callback, lParam, flags) : default(int);
    }
  }
}
