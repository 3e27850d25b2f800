using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// Callback of DisplayHelper.EnumChildWindows (EnumChildWindows' WNDENUMPROC): false stops.
  /// </summary>
  public delegate bool ChildEnumProc(IntPtr hwnd, IntPtr lparam);
}
