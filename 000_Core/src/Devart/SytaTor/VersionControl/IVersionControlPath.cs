using System.Collections.Generic;

namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// Splits a repository or local path into its segments and joins segments again in the form
  /// that a path type asks for.
  /// </summary>
  public interface IVersionControlPath
  {
    IList<string> SplitPath(string path);

    string CombinePaths(IEnumerable<string> paths, RepositoryPathType pathType);

    string TranslatePath(string path, RepositoryPathType pathType);
  }
}
