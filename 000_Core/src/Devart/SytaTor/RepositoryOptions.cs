using System;
using Devart.SytaTor.Repository;

namespace Devart.SytaTor
{
  /// <summary>
  /// What a repository is made with: the source of its objects and the handler of its errors.
  /// </summary>
  public class RepositoryOptions
  {
    public RepositoryOptions(IDbObjectSourceConnection connection)
    {
      Connection = connection;
    }

    public IDbObjectSourceConnection Connection { get; private set; }

    public IErrorHandler ErrorHandler { get; set; }

    /// <summary>Whether the script builder also collects the objects that routine bodies name.</summary>
    public bool DetectDependencies { get; set; }

    /// <summary>The document that is told of the errors met while the repository reads its sources.</summary>
    public DbObjects.IErrorTarget ErrorTarget { get; set; }
  }
}
