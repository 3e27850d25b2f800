using System;

namespace Devart.Shell
{
  /// <summary>The ids of the studio's own tool windows that its controls look up (the same values as the shell's ToolWindows).</summary>
  public static class PredefinedToolWindowTypes
  {
    /// <summary>The object search's results window.</summary>
    public static readonly Guid FindObjectResults = ToolWindows.FindObjectResults;
  }
}
