namespace Devart.Shell.Controls
{
  /// <summary>
  /// Shows a container's wait control over it while a background operation runs: the container is disabled
  /// until the operation ends.
  /// </summary>
  public static class WaitControlExtension
  {
    public static void BeginWaiting(this IWaitContainer container)
    {
      container.Enabled = false;
      WaitControl wait = container.WaitControl;
      if (wait == null)
        return;
      wait.Active = true;
      wait.Visible = true;
      wait.BringToFront();
    }

    public static void EndWaiting(this IWaitContainer container)
    {
      WaitControl wait = container.WaitControl;
      if (wait != null)
      {
        wait.Active = false;
        wait.Visible = false;
      }
      container.Enabled = true;
    }

    public static bool IsWaiting(this IWaitContainer container)
    {
      return container.WaitControl != null && container.WaitControl.Visible;
    }
  }
}
