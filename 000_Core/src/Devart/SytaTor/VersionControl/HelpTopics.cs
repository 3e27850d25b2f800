namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// The help keys of the version control dialogs under the names 053's forms read; the keys are 052's HelpKeywords.
  /// </summary>
  internal static class HelpTopics
  {
    public static string RepositoryManagerFormName { get { return P2c4.HelpKeywords.RepositoryManagerForm; } }

    public static string RepositoryEditorFormName { get { return P2c4.HelpKeywords.RepositoryEditorForm; } }

    public static string DatabaseScriptsFolderFormName { get { return P2c4.HelpKeywords.DatabaseScriptsFolderForm; } }

    public static string CreateFolderFormName { get { return P2c4.HelpKeywords.CreateFolderForm; } }

    public static string ChangesHistoryName { get { return P2c4.HelpKeywords.ChangesHistory; } }
  }
}
