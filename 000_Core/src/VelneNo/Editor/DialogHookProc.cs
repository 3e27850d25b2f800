using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// A window-procedure hook (DisplayHelper.SetWindowsHook; lParam points at a CwpStruct).
  /// </summary>
  public delegate IntPtr DialogHookProc(int hookcode, IntPtr wParam, IntPtr lParam);
}
