using System;
using System.Collections.Generic;

namespace Devart.SytaTor
{
  /// <summary>The servers known to the studio for the connection editors: found by the providers' searches, by group.</summary>
  public interface IServerListProvider
  {
    /// <summary>The groups of servers found for the provider, null when it was not searched yet.</summary>
    Dictionary<string, List<string>> GetServers(Guid providerId);

    /// <summary>Searches for the servers of the given providers, of all when null.</summary>
    void ScanServers(IEnumerable<Guid> providerIdList);

    bool IsScanningServers(IEnumerable<Guid> providerIdList);
  }
}
