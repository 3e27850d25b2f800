namespace Devart.SytaTor
{
  /// <summary>
  /// Strings of 020's source control module (its commands and global options) that no resource file holds: each
  /// property answers its own key, the same each time.
  /// </summary>
  public static partial class SourceControlSR
  {
    public static string ChangesHistoryCmdText
    {
      get { return "ChangesHistoryCmdText"; }
    }

    public static string ChangesHistoryCmdToolTip
    {
      get { return "ChangesHistoryCmdToolTip"; }
    }

    public static string CommitCmdText
    {
      get { return "CommitCmdText"; }
    }

    public static string CommitCmdToolTip
    {
      get { return "CommitCmdToolTip"; }
    }

    public static string DbDatabase_LinkDatabaseCmdText
    {
      get { return "DbDatabase_LinkDatabaseCmdText"; }
    }

    public static string DbDatabase_SourceControlMenuCmdText
    {
      get { return "DbDatabase_SourceControlMenuCmdText"; }
    }

    public static string DbDatabase_UnlinkDatabaseCmdText
    {
      get { return "DbDatabase_UnlinkDatabaseCmdText"; }
    }

    public static string EditLinkCmdText
    {
      get { return "EditLinkCmdText"; }
    }

    public static string GetLatestCmdText
    {
      get { return "GetLatestCmdText"; }
    }

    public static string GetLatestCmdToolTip
    {
      get { return "GetLatestCmdToolTip"; }
    }

    public static string NewSourceControlDocumentCmdText
    {
      get { return "NewSourceControlDocumentCmdText"; }
    }

    public static string NewSourceControlDocumentCmdToolTip
    {
      get { return "NewSourceControlDocumentCmdToolTip"; }
    }

    public static string Option_LinkFolderRootCaption
    {
      get { return "Option_LinkFolderRootCaption"; }
    }

    public static string Option_SourceFolderRootCaption
    {
      get { return "Option_SourceFolderRootCaption"; }
    }

    public static string DeleteLinksWithConnectionQuestion
    {
      get { return "DeleteLinksWithConnectionQuestion"; }
    }

    public static string LeaveButtonText
    {
      get { return "LeaveButtonText"; }
    }

    public static string Option_LinkFolderPathCaption
    {
      get { return "Option_LinkFolderPathCaption"; }
    }

    public static string Option_SourceFolderPathCaption
    {
      get { return "Option_SourceFolderPathCaption"; }
    }
  }
}
