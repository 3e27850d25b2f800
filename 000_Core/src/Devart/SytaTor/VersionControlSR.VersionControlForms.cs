namespace Devart.SytaTor
{
  /// <summary>
  /// The strings of VersionControlSR that the version control dialogs (052, 053) read: each property answers its own key, the same
  /// each time.
  /// </summary>
  public static partial class VersionControlSR
  {
    public static string AllowSavingPassword
    {
      get { return "AllowSavingPassword"; }
    }

    public static string CommandLineConfig
    {
      get { return "CommandLineConfig"; }
    }

    public static string CompareHostControl_lbWarning_Text
    {
      get { return "CompareHostControl_lbWarning_Text"; }
    }

    public static string Copy
    {
      get { return "Copy"; }
    }

    public static string CreateTfsProjectFolderWarning
    {
      get { return "CreateTfsProjectFolderWarning"; }
    }

    public static string DatabaseFolder
    {
      get { return "DatabaseFolder"; }
    }

    public static string DatabaseFolderExampleCmd
    {
      get { return "DatabaseFolderExampleCmd"; }
    }

    public static string DatabaseFolderExampleSvn
    {
      get { return "DatabaseFolderExampleSvn"; }
    }

    public static string DatabaseFolderExampleTfs
    {
      get { return "DatabaseFolderExampleTfs"; }
    }

    public static string DatabaseFolderExampleVault
    {
      get { return "DatabaseFolderExampleVault"; }
    }

    public static string HeadRevisionComboboxItem
    {
      get { return "HeadRevisionComboboxItem"; }
    }

    public static string InvalidTfsAuthenticationType
    {
      get { return "InvalidTfsAuthenticationType"; }
    }

    public static string Mapping
    {
      get { return "Mapping"; }
    }

    public static string New
    {
      get { return "New"; }
    }

    public static string NoHg
    {
      get { return "NoHg"; }
    }

    public static string Password
    {
      get { return "Password"; }
    }

    public static string RenamedFrom
    {
      get { return "RenamedFrom"; }
    }

    public static string RepositoryInfo
    {
      get { return "RepositoryInfo"; }
    }

    public static string RepositoryName
    {
      get { return "RepositoryName"; }
    }

    public static string RepositoryName_Text
    {
      get { return "RepositoryName_Text"; }
    }

    public static string SaveToFile
    {
      get { return "SaveToFile"; }
    }

    public static string SaveToFolder
    {
      get { return "SaveToFolder"; }
    }

    public static string SecurityNone
    {
      get { return "SecurityNone"; }
    }

    public static string SecuritySettingsLabel
    {
      get { return "SecuritySettingsLabel"; }
    }

    public static string SelectFile
    {
      get { return "SelectFile"; }
    }

    public static string SelectSourceControlRepository
    {
      get { return "SelectSourceControlRepository"; }
    }

    public static string ServerUrl
    {
      get { return "ServerUrl"; }
    }

    public static string ServerUrlExamplePerforce
    {
      get { return "ServerUrlExamplePerforce"; }
    }

    public static string ServerUrlExampleSvn
    {
      get { return "ServerUrlExampleSvn"; }
    }

    public static string ServerUrlExampleTfs
    {
      get { return "ServerUrlExampleTfs"; }
    }

    public static string ServerUrlExampleVault
    {
      get { return "ServerUrlExampleVault"; }
    }

    public static string ServerUrlPerforce
    {
      get { return "ServerUrlPerforce"; }
    }

    public static string SourceControlRepositoryProperties
    {
      get { return "SourceControlRepositoryProperties"; }
    }

    public static string SourceControlSystem
    {
      get { return "SourceControlSystem"; }
    }

    public static string SpecifiedVersionControlSystemIsNotSupported
    {
      get { return "SpecifiedVersionControlSystemIsNotSupported"; }
    }

    public static string SpecifyRepositoryToSelectFile
    {
      get { return "SpecifyRepositoryToSelectFile"; }
    }

    public static string SpecifyRepositoryToSelectRevision
    {
      get { return "SpecifyRepositoryToSelectRevision"; }
    }

    public static string TeamProjectDoesNotExists
    {
      get { return "TeamProjectDoesNotExists"; }
    }

    public static string Test
    {
      get { return "Test"; }
    }

    public static string TfsAuthType
    {
      get { return "TfsAuthType"; }
    }

    public static string TfsBaseAuthName
    {
      get { return "TfsBaseAuthName"; }
    }

    public static string TfsClearWebCache
    {
      get { return "TfsClearWebCache"; }
    }

    public static string TfsToken
    {
      get { return "TfsToken"; }
    }

    public static string TfsTokenAuthName
    {
      get { return "TfsTokenAuthName"; }
    }

    public static string TfsWebAuthCacheClearedMessage
    {
      get { return "TfsWebAuthCacheClearedMessage"; }
    }

    public static string TfsWinAuthName
    {
      get { return "TfsWinAuthName"; }
    }

    public static string TfsWinUser
    {
      get { return "TfsWinUser"; }
    }

    public static string UserName
    {
      get { return "UserName"; }
    }

    public static string VaultRepositoryText
    {
      get { return "VaultRepositoryText"; }
    }

    public static string VaultUseSslText
    {
      get { return "VaultUseSslText"; }
    }

    public static string VstsBaseAuthName
    {
      get { return "VstsBaseAuthName"; }
    }

    public static string VstsTokenAuthName
    {
      get { return "VstsTokenAuthName"; }
    }

    public static string VstsWebAuthName
    {
      get { return "VstsWebAuthName"; }
    }

    public static string Workspace
    {
      get { return "Workspace"; }
    }
  }
}
