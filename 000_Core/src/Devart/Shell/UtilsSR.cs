namespace Devart.Shell
{
  /// <summary>
  /// Messages of the shell's file, folder and download utilities.
  /// No resource file holds these texts, so each property answers its own key, the same each time.
  /// </summary>
  public static class UtilsSR
  {
    public static string AskFolderDelete
    {
      get { return "AskFolderDelete"; }
    }

    public static string EmptyFileName
    {
      get { return "EmptyFileName"; }
    }

    public static string ErrorIn
    {
      get { return "ErrorIn"; }
    }

    public static string FileNotFound
    {
      get { return "FileNotFound"; }
    }

    public static string FolderAlreadyExists
    {
      get { return "FolderAlreadyExists"; }
    }

    public static string FolderAlreadyExistsInRoot
    {
      get { return "FolderAlreadyExistsInRoot"; }
    }

    public static string FolderNameTooLong
    {
      get { return "FolderNameTooLong"; }
    }

    public static string InvalidFolderName
    {
      get { return "InvalidFolderName"; }
    }

    public static string LogDirectoryIsEmpty
    {
      get { return "LogDirectoryIsEmpty"; }
    }

    public static string LogDirectoryNotExists
    {
      get { return "LogDirectoryNotExists"; }
    }

    public static string LogDirectoryPathIsInvalid
    {
      get { return "LogDirectoryPathIsInvalid"; }
    }

    public static string Profiles_CannotLoadProfile
    {
      get { return "Profiles_CannotLoadProfile"; }
    }

    public static string UpdateDownloadError
    {
      get { return "UpdateDownloadError"; }
    }

    public static string UpdateDownload_FileNotFound
    {
      get { return "UpdateDownload_FileNotFound"; }
    }

    public static string UpdateDownload_IncorrectSecurity
    {
      get { return "UpdateDownload_IncorrectSecurity"; }
    }

    public static string UpdateDownload_InvalidUrl
    {
      get { return "UpdateDownload_InvalidUrl"; }
    }

    public static string UpdateDownload_NoPermission
    {
      get { return "UpdateDownload_NoPermission"; }
    }

    public static string UpdateDownload_ProductNotFound
    {
      get { return "UpdateDownload_ProductNotFound"; }
    }
  }
}
