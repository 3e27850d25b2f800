using System;

namespace Devart.Shell
{
  /// <summary>
  /// Whether the studio runs under a UI test driver, which finds windows through their
  /// accessible objects: then the completion's popups build theirs before they are first shown.
  /// The mode is told by the environment variable UI_AUTOTEST (no file names the switch).
  /// Built with 022 only.
  /// </summary>
  public static class AccessibilitySettings
  {
    public static bool IsInUIAutotestMode()
    {
      return !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UI_AUTOTEST"));
    }
  }
}
