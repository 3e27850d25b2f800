namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// The kinds of version control a repository link can use; the second names are the ones that
  /// some callers use for the same kinds.
  /// </summary>
  public enum VersionControlType
  {
    Svn,
    Tfs,
    Vault,
    WorkingFolder,
    Perforce,
    Git,
    Mercurial,
    CommandLine,
    Conversation,
    ScriptsArchive,
    Subversion = Svn,
    TFS = Tfs,
    TeamFoundationServer = Tfs,
    VaultWebservice = Vault,
    DVCS = Git,
    GIT = Git
  }
}
