namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// The settings that link a scripts folder to a repository: the kind of system, a name, the
  /// folder in the repository and the local working folder.
  /// </summary>
  public interface IRepositoryInfo
  {
    VersionControlType VersionControl { get; }

    string Name { get; set; }

    string RemoteFolder { get; set; }

    string LocalFolder { get; set; }
  }
}
