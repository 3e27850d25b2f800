using System.Collections.Generic;
using System.Collections.Specialized;

namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// The list of repositories that the user has set up, saved with the user's settings.
  /// </summary>
  public interface IVersionControlService
  {
    event NotifyCollectionChangedEventHandler RepositoriesChanged;

    IEnumerable<IRepositoryInfo> Repositories { get; }

    IRepositoryInfo FindRepository(string name);

    void AddRepository(IRepositoryInfo repositoryInfo);

    void RemoveRepository(IRepositoryInfo repositoryInfo);

    void SaveRepositories();
  }
}
