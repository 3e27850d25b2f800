using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Devart.Common
{
  /// <summary>
  /// What FindFirstFile/FindNextFile (kernel32) fill in for one directory entry. A class, so that
  /// one instance is passed by reference and filled in place ([In, Out]).
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
  public class WIN32_FIND_DATA
  {
    public FileAttributes dwFileAttributes;
    public uint ftCreationTime_dwLowDateTime;
    public uint ftCreationTime_dwHighDateTime;
    public uint ftLastAccessTime_dwLowDateTime;
    public uint ftLastAccessTime_dwHighDateTime;
    public uint ftLastWriteTime_dwLowDateTime;
    public uint ftLastWriteTime_dwHighDateTime;
    public int nFileSizeHigh;
    public int nFileSizeLow;
    public int dwReserved0;
    public int dwReserved1;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
    public string cFileName;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
    public string cAlternateFileName;

    public override string ToString()
    {
      return "File name=" + cFileName;
    }
  }
}
