using System;
using System.Runtime.InteropServices;

namespace VelneNo.Editor
{
  /// <summary>
  /// The message a WH_CALLWNDPROC hook sees (the native CWPSTRUCT layout).
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public struct CwpStruct
  {
    public IntPtr LParam;
    public IntPtr WParam;
    public int Message;
    public IntPtr Hwnd;
  }
}
