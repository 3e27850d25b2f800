using System.Windows.Forms;

namespace Devart.Shell
{
  public static class WindowServiceExtensions
  {
    /// <summary>
    /// Gives a dialog's controls the shell's style. The studio's window services style no dialog
    /// controls (the window manager of 069 does nothing here either), so the controls keep the
    /// style they were made with.
    /// </summary>
    public static void AdjustControlsStyle(this IWindowService windows, Control control)
    {
    }

    /// <summary>The shell window that holds the control, or null.</summary>
    public static IWindow GetWindowFromControl(this IWindowService windows, Control control)
    {
      return Devart.Shell.Common.Utils.MiscUtils.GetWindowFromControl(control);
    }
  }
}
