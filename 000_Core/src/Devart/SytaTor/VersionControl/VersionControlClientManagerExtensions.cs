using System;
using System.Threading;
using System.Threading.Tasks;

namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// Lends a manager's connected client off the calling thread; disposing the lease releases the
  /// client to the manager for reuse.
  /// </summary>
  public static class VersionControlClientManagerExtensions
  {
    public static Task<ILease<IVersionControlClient>> LeaseClientAsync(this IVersionControlClientManager manager, IRepositoryInfo info, bool canWait = false, CancellationToken cancellation = default(CancellationToken))
    {
      return Task.Run<ILease<IVersionControlClient>>(() => new ClientLease(manager, manager.GetClient(info)), cancellation);
    }

    private sealed class ClientLease : ILease<IVersionControlClient>
    {
      private IVersionControlClientManager manager;

      public ClientLease(IVersionControlClientManager manager, IVersionControlClient client)
      {
        this.manager = manager;
        Value = client;
      }

      public IVersionControlClient Value { get; private set; }

      public void Dispose()
      {
        if (manager != null)
          manager.ReleaseClient(Value);
        manager = null;
      }
    }
  }
}
