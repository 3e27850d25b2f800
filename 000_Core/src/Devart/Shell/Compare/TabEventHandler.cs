namespace Devart.Shell.Compare
{
  /// <summary>Handles a Tab key that leaves a control, forward or (with Shift) backward.</summary>
  public delegate void TabEventHandler(object sender, TabEventArgs e);
}
