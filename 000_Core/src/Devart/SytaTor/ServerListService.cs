using System;
using System.Collections.Generic;

namespace Devart.SytaTor
{
  /// <summary>
  /// The server list that a provider's connection editor reads (037's SqlDataConnectionEditor resolves it from the
  /// provider's container): the servers that 035's ServerListProvider keeps for the user, its scans, and the changes
  /// and ends of those scans passed on to the editor.
  /// </summary>
  public sealed class ServerListService : IServerListProvider, IServersListChanging
  {
    public ServerListService()
    {
      ServerListProvider.ServersCollectionChanged += (sender, e) => ServersCollectionChanged?.Invoke(this, e);
      ServerListProvider.ServersCollectionLoaded += (sender, e) => ServersCollectionLoaded?.Invoke(this, e);
    }

    public event ServersListChanged ServersCollectionChanged;

    public event EventHandler ServersCollectionLoaded;

    public Dictionary<string, List<string>> GetServers(Guid providerId)
    {
      return ServerListProvider.GetServers(providerId);
    }

    public void ScanServers(IEnumerable<Guid> providerIdList)
    {
      ServerListProvider.ScanServers(providerIdList);
    }

    public bool IsScanningServers(IEnumerable<Guid> providerIdList)
    {
      return ServerListProvider.IsScanningServers(providerIdList);
    }
  }
}
