using System;

namespace Devart.SytaTor
{
  /// <summary>A server list that tells of servers as they are found and of the end of its search.</summary>
  public interface IServersListChanging
  {
    event ServersListChanged ServersCollectionChanged;

    event EventHandler ServersCollectionLoaded;
  }
}
