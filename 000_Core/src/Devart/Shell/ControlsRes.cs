namespace Devart.Shell
{
  /// <summary>
  /// Resource class of the shell controls' strings, which 071 ShellErrorHandler names through
  /// StringResourceAttribute(typeof(ControlsRes), name). No resource file holds these strings, so
  /// the class holds none and a string looked up in it answers its own name, as
  /// StringResourceAttribute.GetValue does for a name its class lacks.
  /// </summary>
  public static class ControlsRes
  {
    /// <summary>The wait overlay's caption (077 WaitControl); answers its own name, as the class holds no strings.</summary>
    public static string WaitControl_lbWait_Text
    {
      get { return "WaitControl_lbWait_Text"; }
    }
  }
}
