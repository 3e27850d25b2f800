using System.Collections.Generic;
using Devart.SytaTor.Repository;

namespace Devart.SytaTor
{
  /// <summary>
  /// Reads the models of a source (a server, a folder of scripts) for a repository.
  /// </summary>
  public interface IObjectMapper
  {
    IList<IDbObjectModel> Load(IPropertiesCache cache, RepositoryOptions options, IProgress progress = null);

    IList<IDbObjectModel> LoadUp(IList<ModelLoadUpInfo> loadUpList, IPropertiesCache cache, RepositoryOptions options, IProgress progress = null);

    void Save(IList<IDbObjectModel> originalObjects, IList<IDbObjectModel> modifiedObjects = null);
  }
}
