using System.Collections.Generic;

namespace Devart.SytaTor.DbObjectModels.Describe
{
  /// <summary>
  /// A server as the source of a repository: its connection and the database described by default.
  /// </summary>
  public class ServerObjectSourceConnection : IDbObjectSourceConnection
  {
    public ServerObjectSourceConnection(IDataConnectionSupport connectionSupport, string databaseName)
    {
      ConnectionSupport = Guard.ArgumentNotNull(connectionSupport, "connectionSupport");
      DatabaseName = databaseName;
    }

    public IDataConnectionSupport ConnectionSupport { get; private set; }

    public string DatabaseName { get; private set; }

    /// <summary>Where the server's models come from: the connection, when it is a location.</summary>
    public ILocation Location { get { return ConnectionSupport as ILocation; } }

    public IDbObjectModel InitialServer { get; set; }

    public Dictionary<DbObjectType, string> DefaultOwners { get; } = new Dictionary<DbObjectType, string>();
  }
}
