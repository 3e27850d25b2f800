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

    /// <summary>
    /// Shows <paramref name="window"/> from any thread: on the shell's thread, activated or not. Nothing
    /// happens for no window.
    /// </summary>
    public static void ShowWindowThreadSafe(this IWindowService windows, IWindow window, bool activate)
    {
      if (window == null)
        return;
      System.ComponentModel.ISynchronizeInvoke invoker = ServiceManager.SyncInvoke;
      MethodInvoker show = delegate
      {
        if (activate)
          window.Show();
        else
          window.ShowNoActivate();
      };
      if (invoker != null && invoker.InvokeRequired)
        invoker.BeginInvoke(show, null);
      else
        show();
    }
  }
}
