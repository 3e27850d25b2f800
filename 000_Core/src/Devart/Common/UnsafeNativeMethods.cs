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
  public static class UnsafeNativeMethods
  {
    /// <summary>
    /// Off Windows (the studio under Mono) there is no user32 or kernel32: the calls that the
    /// shell makes on its way answer there as Windows answers a call that fails (no hook, no
    /// handle, 0); whether a window is enabled is read from its WinForms control.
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
    }

    [DllImport("user32.dll", EntryPoint = "SetWindowsHookEx", SetLastError = true)]
    private static extern IntPtr NativeSetWindowsHookEx(int idHook, Hook lpfn, IntPtr hMod, int dwThreadId);

    public static IntPtr SetWindowsHookEx(int idHook, Hook lpfn, IntPtr hMod, int dwThreadId)
    {
      return OnWindows ? NativeSetWindowsHookEx(idHook, lpfn, hMod, dwThreadId) : default(IntPtr);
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
      return OnWindows ? NativeUnhookWindowsHookEx(hhk) : default(bool);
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

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, ref NativeMethods.COPYDATASTRUCT lParam);

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    public static extern bool PostMessage(IntPtr hWnd, int msg, int wParam, int lParam);

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    public static extern bool PeekMessage(ref NativeMethods.Message msg, IntPtr hWnd, uint messageFilterMin, uint messageFilterMax, uint flags);

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    public static extern bool PeekMessage(ref NativeMethods.Message msg, int hWnd, uint messageFilterMin, uint messageFilterMax, uint flags);

    [DllImport("user32.dll")]
    public static extern IntPtr GetFocus();

    [DllImport("user32.dll")]
    public static extern IntPtr SetFocus(IntPtr hWnd);

    [DllImport("user32.dll")]
    public static extern IntPtr GetActiveWindow();

    [DllImport("user32.dll")]
    public static extern IntPtr GetForegroundWindow();

    [DllImport("user32.dll")]
    public static extern bool SetForegroundWindow(IntPtr hWnd);

    [DllImport("user32.dll")]
    public static extern IntPtr GetDesktopWindow();

    [DllImport("user32.dll")]
    public static extern IntPtr GetParent(IntPtr hWnd);

    [DllImport("user32.dll", EntryPoint = "SetParent", SetLastError = true)]
    private static extern IntPtr NativeSetParent(IntPtr hWndChild, IntPtr hWndNewParent);

    public static IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent)
    {
      return OnWindows ? NativeSetParent(hWndChild, hWndNewParent) : default(IntPtr);
    }

    [DllImport("user32.dll")]
    public static extern IntPtr GetAncestor(IntPtr hWnd, int flags);

    [DllImport("user32.dll")]
    public static extern bool IsWindow(IntPtr hWnd);

    [DllImport("user32.dll", EntryPoint = "IsWindowEnabled")]
    private static extern bool NativeIsWindowEnabled(IntPtr hWnd);

    public static bool IsWindowEnabled(IntPtr hWnd)
    {
      if (OnWindows)
        return NativeIsWindowEnabled(hWnd);
      System.Windows.Forms.Control control = System.Windows.Forms.Control.FromHandle(hWnd);
      return control != null && control.Enabled;
    }

    [DllImport("user32.dll")]
    public static extern int IsWindowVisible(IntPtr hWnd);

    [DllImport("user32.dll")]
    public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    [DllImport("user32.dll")]
    public static extern bool ShowScrollBar(IntPtr hWnd, int wBar, bool bShow);

    [DllImport("user32.dll", SetLastError = true)]
    public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);

    [DllImport("user32.dll")]
    public static extern bool GetWindowRect(IntPtr hWnd, ref NativeMethods.RECT rect);

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll")]
    public static extern bool RedrawWindow(IntPtr hWnd, IntPtr lprcUpdate, IntPtr hrgnUpdate, uint flags);

    [DllImport("user32.dll")]
    public static extern bool DestroyWindow(IntPtr hWnd);

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    public static extern IntPtr FindWindowW(string lpClassName, string lpWindowName);

    [DllImport("user32.dll")]
    public static extern int GetWindowThreadProcessId(IntPtr hWnd, ref int processId);

    [DllImport("user32.dll")]
    public static extern bool EnumThreadWindows(int threadId, EnumWindowsCallback2 callback, ref object data);

    [DllImport("user32.dll", EntryPoint = "GetSystemMetrics")]
    private static extern int NativeGetSystemMetrics(int index);

    public static int GetSystemMetrics(int index)
    {
      return OnWindows ? NativeGetSystemMetrics(index) : default(int);
    }

    [DllImport("user32.dll")]
    public static extern bool MessageBeep(uint type);

    [DllImport("user32.dll")]
    public static extern IntPtr GetSystemMenu(IntPtr hWnd, bool revert);

    [DllImport("user32.dll")]
    public static extern int EnableMenuItem(IntPtr hMenu, uint itemId, uint enable);

    [DllImport("user32.dll")]
    public static extern bool SetProcessDPIAware();

    [DllImport("user32.dll")]
    public static extern bool DestroyIcon(IntPtr hIcon);

    [DllImport("user32.dll")]
    public static extern short GetAsyncKeyState(int virtualKey);

    [DllImport("user32.dll")]
    public static extern int GetKeyboardState(byte[] keyState);

    [DllImport("user32.dll")]
    public static extern uint GetKeyboardLayout(uint threadId);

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

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void _fpreset();

    [DllImport("user32.dll")]
    public static extern bool GetCursorPos(ref System.Drawing.Point point);

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    public static extern int GetClassName(int hWnd, StringBuilder className, int maxCount);

    [DllImport("user32.dll")]
    public static extern bool IsWindowUnicode(IntPtr hWnd);

    [DllImport("user32.dll", EntryPoint = "SetWindowLongPtrW")]
    public static extern IntPtr SetWindowLongPtrW(IntPtr hWnd, int index, WndProc newProc);

    [DllImport("user32.dll", EntryPoint = "SetWindowLongPtrW")]
    public static extern IntPtr SetWindowLongPtrW(IntPtr hWnd, int index, IntPtr newLong);

    [DllImport("user32.dll", EntryPoint = "SetWindowLongPtrA")]
    public static extern IntPtr SetWindowLongPtrA(IntPtr hWnd, int index, WndProc newProc);

    [DllImport("user32.dll", EntryPoint = "SetWindowLongPtrA")]
    public static extern IntPtr SetWindowLongPtrA(IntPtr hWnd, int index, IntPtr newLong);

    [DllImport("user32.dll", EntryPoint = "SetWindowLongW")]
    public static extern IntPtr SetWindowLongW(IntPtr hWnd, int index, WndProc newProc);

    [DllImport("user32.dll", EntryPoint = "SetWindowLongW")]
    public static extern IntPtr SetWindowLongW(IntPtr hWnd, int index, int newLong);

    [DllImport("user32.dll", EntryPoint = "SetWindowLongA")]
    public static extern IntPtr SetWindowLongA(IntPtr hWnd, int index, WndProc newProc);

    [DllImport("user32.dll", EntryPoint = "SetWindowLongA")]
    public static extern IntPtr SetWindowLongA(IntPtr hWnd, int index, int newLong);

    [DllImport("user32.dll", EntryPoint = "DefWindowProcW")]
    public static extern int DefWindowProcW(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll", EntryPoint = "DefWindowProcA")]
    public static extern int DefWindowProcA(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll", EntryPoint = "CallWindowProcW")]
    public static extern int CallWindowProcW(IntPtr prevWndProc, IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll", EntryPoint = "CallWindowProcA")]
    public static extern int CallWindowProcA(IntPtr prevWndProc, IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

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

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

    [DllImport("user32.dll")]
    public static extern bool EnumWindows(EnumWindowsCallback2 callback, ref object data);

    [DllImport("user32.dll")]
    public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

    [DllImport("kernel32.dll")]
    public static extern uint GetCurrentProcessId();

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
    public static extern int EnumFontFamiliesEx(IntPtr hdc, ref NativeMethods.LogFont logFont, FONTENUMPROC callback, int lParam, int flags);
  }
}
