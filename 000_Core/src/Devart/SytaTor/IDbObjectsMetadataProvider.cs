using System.Collections.Generic;

namespace Devart.SytaTor
{
  /// <summary>
  /// Metadata given by objects already read (grouped by object type), for a schema comparison's side.
  /// </summary>
  public interface IDbObjectsMetadataProvider : IMetadataProvider
  {
    IDictionary<string, IList<IDbObject>> Objects { get; set; }

    void SetServerInformation(IServerInformation serverInformation);
  }
}
