namespace Devart.SytaTor
{
  /// <summary>
  /// Where a model stands on a server: the connection it is read through, named by a moniker (the connection
  /// string).
  /// </summary>
  public class ServerLocation : IServerLocation
  {
    public ServerLocation(string moniker, IDataConnectionSupport connection)
    {
      Moniker = moniker;
      Connection = connection;
    }

    public LocationType Type => LocationType.Server;

    public string Moniker { get; }

    public IDataConnectionSupport Connection { get; }

    public System.Guid ProviderId => Connection == null ? System.Guid.Empty : Connection.Provider;
  }
}
