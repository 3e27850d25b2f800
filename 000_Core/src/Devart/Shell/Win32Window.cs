using System;
using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// A native window known by its handle only, as an IWin32Window: the owner of dialogs when the
  /// main window is not a .NET control, or the sender of an error raised in a window procedure. A
  /// zero handle stands for no window (the desktop).
  /// </summary>
  public class Win32Window : IWin32Window
  {
    private readonly IntPtr handle;

    public Win32Window(IntPtr handle)
    {
      this.handle = handle;
    }

    public IntPtr Handle
    {
      get { return handle; }
    }
  }
}
