using System.Collections.Generic;

namespace Devart.SytaTor.Compare
{
  /// <summary>A side of a schema comparison given as objects already read, grouped by object type.</summary>
  public class DbObjectsMetadataProvider : IDbObjectsMetadataProvider
  {
    public DbObjectsMetadataProvider()
    {
      Objects = new Dictionary<string, IList<IDbObject>>();
    }

    public StorageTypes Type
    {
      get { return StorageTypes.DatabaseMetadataProvider; }
    }

    public string SchemaName { get; set; }

    public IDictionary<string, IList<IDbObject>> Objects { get; set; }

    public IServerInformation ServerInformation { get; private set; }

    public void SetServerInformation(IServerInformation serverInformation)
    {
      ServerInformation = serverInformation;
    }
  }
}
