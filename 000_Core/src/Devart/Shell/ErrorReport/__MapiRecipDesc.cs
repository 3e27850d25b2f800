using System;
using System.Runtime.InteropServices;

namespace Devart.Shell.ErrorReport
{
  /// <summary>
  /// A recipient (or the originator) of a simple MAPI message, laid out as the native
  /// MapiRecipDesc structure that MAPISendMail reads: do not reorder, add or remove fields.
  /// ulRecipClass is 0 for the originator, 1 for a primary recipient.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public struct __MapiRecipDesc
  {
    public uint ulReserved;

    public uint ulRecipClass;

    [MarshalAs(UnmanagedType.LPStr)]
    public string lpName;

    [MarshalAs(UnmanagedType.LPStr)]
    public string lpszAddress;

    public uint ulEIDSize;

    public IntPtr lpEntryID;
  }
}
