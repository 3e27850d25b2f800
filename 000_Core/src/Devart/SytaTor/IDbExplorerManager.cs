using System.Collections.Generic;

namespace Devart.SytaTor
{
  /// <summary>
  /// The database explorer's manager, as the source control document asks it (when the container holds one)
  /// to refresh the nodes of the objects an undo wrote back to the database. No built part registers one yet.
  /// </summary>
  public interface IDbExplorerManager
  {
    void RefreshNodes(IDataConnectionSupport connection, IEnumerable<IDbObject> objects);
  }
}
