using Devart.SytaTor.VersionControl;

namespace Devart.SytaTor
{
  /// <summary>
  /// Metadata read from the scripts of a repository's revision.
  /// </summary>
  public interface ISourceControlMetadataProvider : IScriptFolderMetadataProvider
  {
    IRepositoryInfo RepositoryInfo { get; set; }

    string RevisionId { get; set; }

    string ServerVersion { get; set; }
  }
}
