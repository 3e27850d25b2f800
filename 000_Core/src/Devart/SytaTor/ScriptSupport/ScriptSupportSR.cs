namespace Devart.SytaTor.ScriptSupport
{
  /// <summary>
  /// Strings of the script support that no resource file holds: each property answers its own key, the same each time.
  /// </summary>
  public static class ScriptSupportSR
  {
    public static string FolderMapperParsingProcess
    {
      get { return "FolderMapperParsingProcess"; }
    }
  }
}
