using System.Collections.Generic;

namespace Devart.SytaTor.Compare
{
  /// <summary>
  /// Finds which objects each object depends on (the engine is not in the tree); resolved by the kind of source
  /// ("Database", "Folder") from the provider's container. Triggers are read through the connection when one is given.
  /// </summary>
  public interface IDependencyBuilder
  {
    void Initialize(string[] databases, IDictionary<string, IList<IDbObject>> objectsByType, IDataConnectionSupport connection, IServerInformation serverInformation, object state, ISchemaComparisonOptions options);

    IDictionary<IDbObject, IList<DependencyInfo>> BuildDependencies();
  }
}
