namespace Devart.Shell
{
  /// <summary>
  /// Strings of the shell from the Visual Studio package build (the automatic-detection entry of
  /// the encoding list).
  /// No resource file holds these texts, so each property answers its own key, the same each time.
  /// </summary>
  public static class VsShellSR
  {
    public static string EncodingAutoDetect
    {
      get { return "EncodingAutoDetect"; }
    }
  }
}
