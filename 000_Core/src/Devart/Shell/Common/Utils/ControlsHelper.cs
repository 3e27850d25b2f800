using System;

namespace Devart.Shell.Common.Utils
{
  /// <summary>Helpers for the controls of the shell's windows.</summary>
  public static class ControlsHelper
  {
    /// <summary>The paint style name of a bar manager's controller for the shell's visual style: the style's name.</summary>
    public static string GetDevExpressStyle(Devart.Shell.VisualStyle style)
    {
      return style.ToString();
    }
  }
}
