namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// The kinds of version control a repository link can use; the second names are the ones that
  /// some callers use for the same kinds. A kind's Description is the name the repository dialog lists
  /// (VersionControlUtils.GetVersionControlTypeDisplayName; the working folder and command line take theirs from the strings).
  /// </summary>
  public enum VersionControlType
  {
    [System.ComponentModel.Description("Subversion")] Svn,
    [System.ComponentModel.Description("Team Foundation Server")] Tfs,
    [System.ComponentModel.Description("Vault")] Vault,
    WorkingFolder,
    [System.ComponentModel.Description("Perforce")] Perforce,
    [System.ComponentModel.Description("Git")] Git,
    [System.ComponentModel.Description("Mercurial")] Mercurial,
    CommandLine,
    [System.ComponentModel.Description("Conversation")] Conversation,
    [System.ComponentModel.Description("Scripts Archive")] ScriptsArchive,
    [System.ComponentModel.Description("Subversion")] Subversion = Svn,
    [System.ComponentModel.Description("Team Foundation Server")] TFS = Tfs,
    [System.ComponentModel.Description("Team Foundation Server")] TeamFoundationServer = Tfs,
    [System.ComponentModel.Description("Vault")] VaultWebservice = Vault,
    [System.ComponentModel.Description("Git")] DVCS = Git,
    [System.ComponentModel.Description("Git")] GIT = Git
  }
}
