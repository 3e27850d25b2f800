// Stand-in for the DevExpress.Utils.Taskbar core interop: the Windows shell's task bar list (ITaskbarList3), with the
// members the task bar assistant calls.
using System;
using System.Runtime.InteropServices;

namespace DevExpress.Utils.Taskbar17.Core
{
  [ComImport, Guid("56FDF344-FD6D-11d0-958A-006097C9A090"), ClassInterface(ClassInterfaceType.None)]
  internal class TaskbarList
  {
  }

  [ComImport, Guid("ea1afb91-9e28-4b86-90e9-9e9f8a5eefaf"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  internal interface ITaskbarList3
  {
    void HrInit();
    void AddTab(IntPtr hwnd);
    void DeleteTab(IntPtr hwnd);
    void ActivateTab(IntPtr hwnd);
    void SetActiveAlt(IntPtr hwnd);
    void MarkFullscreenWindow(IntPtr hwnd, [MarshalAs(UnmanagedType.Bool)] bool fullscreen);
    void SetProgressValue(IntPtr hwnd, ulong completed, ulong total);
    void SetProgressState(IntPtr hwnd, int state);
  }
}
