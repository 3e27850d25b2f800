using System;
using System.Runtime.InteropServices;

namespace Devart.Shell.ErrorReport
{
  /// <summary>
  /// A file attached to a simple MAPI message, laid out as the native MapiFileDesc structure that
  /// MAPISendMail reads: do not reorder, add or remove fields. lpszPathName is the full path of
  /// the file; lpszFileName, when set, is the name the recipient sees.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public struct __MapiFileDesc
  {
    public uint ulReserved;

    public uint flFlags;

    public uint nPosition;

    [MarshalAs(UnmanagedType.LPStr)]
    public string lpszPathName;

    [MarshalAs(UnmanagedType.LPStr)]
    public string lpszFileName;

    public IntPtr lpFileType;
  }
}
