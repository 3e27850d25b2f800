namespace Devart.Shell
{
  /// <summary>
  /// Strings of the shell from the Visual Studio package build (the automatic-detection entry of
  /// the encoding list, a tool window's failed control, a document's empty outline).
  /// No resource file holds these texts, so each property answers its own key, the same each time.
  /// </summary>
  public static class VsShellSR
  {
    public static string EncodingAutoDetect
    {
      get { return "EncodingAutoDetect"; }
    }

    /// <summary>The error a tool window of the host shows when its module gave it no control.</summary>
    public static string WindowService_ToolWindowControlFailed
    {
      get { return "WindowService_ToolWindowControlFailed"; }
    }

    /// <summary>The text of a document window's outline panel when its view gives no outline.</summary>
    public static string EmptyViewOutline
    {
      get { return "EmptyViewOutline"; }
    }
  }
}
