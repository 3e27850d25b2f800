namespace Devart.Shell
{
  /// <summary>Helpers for the status bar service.</summary>
  public static class StatusBarServiceExtensions
  {
    /// <summary>Puts the status bar back to its resting text ("Ready").</summary>
    public static void ResetText(this IStatusBarService statusBar)
    {
      statusBar.SetText(GlossaryRes.Ready);
    }
  }
}
