namespace Devart.SytaTor
{
  /// <summary>
  /// Strings of source control that no resource file holds: each property answers its own key, the same each time.
  /// </summary>
  public static partial class SourceControlSR
  {
    public static string CommandLineDisplayName
    {
      get { return "CommandLineDisplayName"; }
    }

    public static string ErrorGitLocationNotFound
    {
      get { return "ErrorGitLocationNotFound"; }
    }

    public static string WorkingFolderDisplayName
    {
      get { return "WorkingFolderDisplayName"; }
    }
  }
}
