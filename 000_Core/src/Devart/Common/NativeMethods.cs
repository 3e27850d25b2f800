using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Devart.Common
{
  /// <summary>
  /// Structures and constants of the Windows API that the shell exchanges with the system, and the
  /// device context calls.
  /// </summary>
  public static partial class NativeMethods
  {
    /// <summary>The HRESULT of success.</summary>
    public const int S_OK = 0;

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

    /// <summary>
    /// A window's show state and positions (GetWindowPlacement); the normal-position rectangle's
    /// sides stand as separate fields, as the code editor's frame painting reads them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WINDOWPLACEMENT
    {
      public int length;
      public int flags;
      public int showCmd;
      public int ptMinPosition_x;
      public int ptMinPosition_y;
      public int ptMaxPosition_x;
      public int ptMaxPosition_y;
      public int rcNormalPosition_left;
      public int rcNormalPosition_top;
      public int rcNormalPosition_right;
      public int rcNormalPosition_bottom;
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

    /// <summary>
    /// The SHAutoComplete options of an edit control: what it suggests, and whether suggestions
    /// are forced on or off.
    /// </summary>
    [Flags]
    public enum AutoCompleteListFlags : uint
    {
      SHACF_FILESYSTEM = 0x00000001,
      SHACF_FILESYS_DIRS = 0x00000020,
      SHACF_AUTOSUGGEST_FORCE_ON = 0x10000000,
      SHACF_AUTOSUGGEST_FORCE_OFF = 0x20000000
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
      public int x;
      public int y;
    }

    /// <summary>
    /// The parts of a combo box (its edit, button and list windows and rectangles).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct COMBOBOXINFO
    {
      public int cbSize;
      public RECT rcItem;
      public RECT rcButton;
      public int stateButton;
      public IntPtr hwndCombo;
      public IntPtr hwndEdit;
      public IntPtr hwndList;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct PAINTSTRUCT
    {
      public IntPtr hdc;
      public bool fErase;
      public RECT rcPaint;
      public bool fRestore;
      public bool fIncUpdate;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
      public byte[] rgbReserved;
    }

    /// <summary>
    /// A menu item's type, state, id, submenu and bitmaps (GetMenuItemInfo); fMask names the
    /// fields asked for.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct MENUITEMINFO
    {
      public int cbSize;
      public int fMask;
      public int fType;
      public int fState;
      public int wID;
      public IntPtr hSubMenu;
      public IntPtr hbmpChecked;
      public IntPtr hbmpUnchecked;
      public IntPtr dwItemData;
      public IntPtr dwTypeData;
      public int cch;
      public IntPtr hbmpItem;
    }

    /// <summary>
    /// A bitmap's size, format and bits (GetObject).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct BITMAP
    {
      public int bmType;
      public int bmWidth;
      public int bmHeight;
      public int bmWidthBytes;
      public short bmPlanes;
      public short bmBitsPixel;
      public IntPtr bmBits;
    }

    /// <summary>
    /// The command of a shell context menu to run, with its folder and the keys held down; the
    /// ANSI and Unicode fields are both filled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CMINVOKECOMMANDINFOEX
    {
      public int cbSize;
      public int fMask;
      public IntPtr hwnd;
      public IntPtr lpVerb;
      [MarshalAs(UnmanagedType.LPStr)]
      public string lpParameters;
      [MarshalAs(UnmanagedType.LPStr)]
      public string lpDirectory;
      public int nShow;
      public int dwHotKey;
      public IntPtr hIcon;
      [MarshalAs(UnmanagedType.LPStr)]
      public string lpTitle;
      public IntPtr lpVerbW;
      [MarshalAs(UnmanagedType.LPWStr)]
      public string lpParametersW;
      [MarshalAs(UnmanagedType.LPWStr)]
      public string lpDirectoryW;
      [MarshalAs(UnmanagedType.LPWStr)]
      public string lpTitleW;
      public POINT ptInvoke;
    }

    /// <summary>
    /// What GetFileInformationByHandle tells of an open file or folder.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct BY_HANDLE_FILE_INFORMATION
    {
      public uint FileAttributes;
      public System.Runtime.InteropServices.ComTypes.FILETIME CreationTime;
      public System.Runtime.InteropServices.ComTypes.FILETIME LastAccessTime;
      public System.Runtime.InteropServices.ComTypes.FILETIME LastWriteTime;
      public uint VolumeSerialNumber;
      public uint FileSizeHigh;
      public uint FileSizeLow;
      public uint NumberOfLinks;
      public uint FileIndexHigh;
      public uint FileIndexLow;
    }

    /// <summary>
    /// One directory entry as FindFirstFile fills it in, passed by reference as a structure
    /// (Devart.Common.WIN32_FIND_DATA is the class form).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct WIN32_FIND_DATA
    {
      public uint dwFileAttributes;
      public System.Runtime.InteropServices.ComTypes.FILETIME ftCreationTime;
      public System.Runtime.InteropServices.ComTypes.FILETIME ftLastAccessTime;
      public System.Runtime.InteropServices.ComTypes.FILETIME ftLastWriteTime;
      public uint nFileSizeHigh;
      public uint nFileSizeLow;
      public uint dwReserved0;
      public uint dwReserved1;
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
      public string cFileName;
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
      public string cAlternateFileName;
    }

    /// <summary>
    /// A logical font (LOGFONT): what EnumFontFamiliesEx is asked for (charset, pitch, face).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct LogFont
    {
      public int lfHeight;
      public int lfWidth;
      public int lfEscapement;
      public int lfOrientation;
      public int lfWeight;
      public byte lfItalic;
      public byte lfUnderline;
      public byte lfStrikeOut;
      public byte lfCharSet;
      public byte lfOutPrecision;
      public byte lfClipPrecision;
      public byte lfQuality;
      public byte lfPitchAndFamily;
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
      public string lfFaceName;
    }

    /// <summary>
    /// A font that EnumFontFamiliesEx found: its logical font, full name and style.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct ENUMLOGFONT
    {
      public LogFont elfLogFont;
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
      public string elfFullName;
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
      public string elfStyle;
    }

    [DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
    public static extern IntPtr CreateDC(string lpszDriver, string lpszDevice, string lpszOutput, IntPtr lpInitData);

    [DllImport("gdi32.dll")]
    public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

    [DllImport("user32.dll")]
    public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
  }
}
