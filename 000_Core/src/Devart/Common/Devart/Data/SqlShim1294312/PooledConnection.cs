using System;
using System.Data;
using System.Data.Common;

namespace Devart.Common.Devart.Data.SqlShim1294312
{
  /// <summary>
  /// One open session of a cloud provider (080 WrappedConnection), made by a ConnectionFactory for a
  /// ConnectionRequest and kept by the factory's pool between uses: its options, the public connection it is lent
  /// to, its state and the server version it reports.
  /// </summary>
  internal abstract class PooledConnection : IDisposable
  {
    private WeakReference owner;
    private readonly DateTime created = DateTime.UtcNow;

    public ConnectionOptions ConnectionOptions { get; set; }

    protected ConnectionOptions Params
    {
      get { return ConnectionOptions; }
    }

    internal DateTime Created
    {
      get { return created; }
    }

    public abstract ConnectionState GetState();

    public abstract string GetServerVersion();

    public abstract string GetVersionString();

    public abstract DbTransaction BeginDbTransaction(IsolationLevel il);

    /// <summary>Called when the session is lent to a connection (options) or given back (null).</summary>
    protected abstract void OnStateChanged(object options);

    /// <summary>The public connection the session is lent to (null when it is in the pool).</summary>
    protected DbConnection CreateProviderConnection()
    {
      return owner == null ? null : owner.Target as DbConnection;
    }

    internal void SetOwner(DbConnection connection)
    {
      owner = connection == null ? null : new WeakReference(connection);
      OnStateChanged(connection == null ? null : ConnectionOptions);
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
    }
  }
}
