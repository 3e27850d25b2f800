using System;

namespace Devart.Shell.Studio
{
  /// <summary>
  /// IWindow.Show for the studio's windows (the rest of the class is in 071_DevartShell's
  /// Studio/StudioWindow.cs).
  /// </summary>
  internal abstract partial class StudioWindow
  {
    /// <summary>Shows the window and makes it the active one, as Activate does.</summary>
    public void Show()
    {
      Activate();
    }
  }
}
