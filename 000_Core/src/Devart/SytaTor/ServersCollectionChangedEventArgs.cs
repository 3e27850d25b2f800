using System;
using System.Collections.Generic;

namespace Devart.SytaTor
{
  /// <summary>Servers found or lost in one group ("Network", "Imported"...) of a server list.</summary>
  public class ServersCollectionChangedEventArgs : EventArgs
  {
    public ServersCollectionChangedEventArgs(string serverGroupName, IList<string> addedServers, IList<string> removedServers)
    {
      ServerGroupName = serverGroupName;
      AddedServers = addedServers;
      RemovedServers = removedServers;
    }

    public string ServerGroupName { get; private set; }

    /// <summary>Null when none were added.</summary>
    public IList<string> AddedServers { get; private set; }

    /// <summary>Null when none were removed.</summary>
    public IList<string> RemovedServers { get; private set; }
  }
}
