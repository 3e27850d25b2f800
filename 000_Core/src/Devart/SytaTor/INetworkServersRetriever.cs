using System;
using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// A provider's background search for its servers on the network (and in lists it imports), registered in the
  /// provider's container; the studio's server list starts one a provider and keeps what it found, by group.
  /// </summary>
  public interface INetworkServersRetriever : IServersListChanging
  {
    Guid ProviderId { get; set; }

    /// <summary>The servers found, by group name.</summary>
    IDictionary<string, IList<string>> Servers { get; }

    bool IsLoading { get; }

    event EventHandler<AsyncOperationEventArgs> Completed;

    event EventHandler<AsyncOperationEventArgs> Done;

    void Start(bool inCurrentThread);
  }
}
