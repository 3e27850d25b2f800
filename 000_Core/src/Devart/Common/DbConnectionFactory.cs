using System;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>Opens internal connections for public connections and keeps them in pools, one pool a connection string.</summary>
  internal abstract class DbConnectionFactory : IDisposable
  {
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
    }

    protected abstract PgSqlConnectionStringBase CreateConnectionOptions(string connectionString, PgSqlConnectionStringBase previous);

    protected abstract PoolOptions CreateConnectionPoolEntry(PgSqlConnectionStringBase options);

    public abstract DbProviderFactory GetDbProviderFactory();

    protected abstract ConnectionInfo CreateDataReader(InternalConnection connection);

    protected abstract InternalConnection CreateConnectionWrapper(PgSqlConnectionStringBase options, object poolGroup, ConnectionOwner owner);

    internal abstract MonitorBase GetMonitor();

    protected internal abstract bool CheckConnectionAlive(InternalConnection connection);
  }
}
