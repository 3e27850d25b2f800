using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Devart.Common
{
  /// <summary>
  /// Structures and constants of the Windows API that the shell exchanges with the system, and the
  /// device context calls.
  /// </summary>
  public static class NativeMethods
  {
    public static readonly IntPtr HWND_TOP = IntPtr.Zero;
    public static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);

    public const int WM_SETFOCUS = 0x0007;
    public const int WM_GETMINMAXINFO = 0x0024;
    public const int WM_KEYDOWN = 0x0100;

    public const uint SWP_NOSIZE = 0x0001;
    public const uint SWP_NOMOVE = 0x0002;

    public const int SC_CLOSE = 0xF060;

    public const uint PM_REMOVE = 0x0001;

    public const int MB_ICONERROR = 0x10;
    public const int MB_ICONQUESTION = 0x20;
    public const int MB_ICONWARNING = 0x30;
    public const int MB_ICONINFORMATION = 0x40;

    public const uint MF_BYCOMMAND = 0x0000;
    public const uint MF_ENABLED = 0x0000;
    public const uint MF_GRAYED = 0x0001;

    public const uint SHGFI_ICON = 0x000000100;
    public const uint SHGFI_LARGEICON = 0x000000000;
    public const uint SHGFI_SMALLICON = 0x000000001;
    public const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;
    public const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;

    /// <summary>
    /// A message of the thread's queue (MSG).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Message
    {
      public IntPtr hWnd;
      public int message;
      public IntPtr wParam;
      public IntPtr lParam;
      public int time;
      public int pt_x;
      public int pt_y;
    }

    /// <summary>
    /// The message that a WH_CALLWNDPROC hook is given (CWPSTRUCT).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CWPSTRUCT
    {
      public IntPtr lParam;
      public IntPtr wParam;
      public int message;
      public IntPtr hWnd;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
      public int left;
      public int top;
      public int right;
      public int bottom;
    }

    /// <summary>
    /// The sizes and positions of WM_GETMINMAXINFO.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MINMAXINFO
    {
      public Point ptReserved;
      public Point ptMaxSize;
      public Point ptMaxPosition;
      public Point ptMinTrackSize;
      public Point ptMaxTrackSize;
    }

    /// <summary>
    /// The data of WM_COPYDATA.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct COPYDATASTRUCT
    {
      public IntPtr dwData;
      public int cbData;
      public IntPtr lpData;
    }

    /// <summary>
    /// The processor and memory layout of the system (SYSTEM_INFO).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SYSTEMINFO
    {
      public ushort wProcessorArchitecture;
      public ushort wReserved;
      public uint dwPageSize;
      public IntPtr lpMinimumApplicationAddress;
      public IntPtr lpMaximumApplicationAddress;
      public IntPtr dwActiveProcessorMask;
      public int dwNumberOfProcessors;
      public int dwProcessorType;
      public int dwAllocationGranularity;
      public short wProcessorLevel;
      public short wProcessorRevision;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct MEMORYSTATUSEX
    {
      public uint dwLength;
      public uint dwMemoryLoad;
      public ulong ullTotalPhys;
      public ulong ullAvailPhys;
      public ulong ullTotalPageFile;
      public ulong ullAvailPageFile;
      public ulong ullTotalVirtual;
      public ulong ullAvailVirtual;
      public ulong ullAvailExtendedVirtual;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct SHFILEINFO
    {
      public IntPtr hIcon;
      public int iIcon;
      public uint dwAttributes;
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
      public string szDisplayName;
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
      public string szTypeName;
    }

    [DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
    public static extern IntPtr CreateDC(string lpszDriver, string lpszDevice, string lpszOutput, IntPtr lpInitData);

    [DllImport("gdi32.dll")]
    public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

    [DllImport("user32.dll")]
    public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
  }
}
