using System;
using System.Collections.Generic;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>
  /// Opens internal connections for public connections and keeps them in pools, one pool a connection string
  /// (PgSqlProviderFactory2 derives from it): a connection given back goes to its pool unless the pool is full or
  /// the connection outlived its lifetime; one taken from a pool is checked alive first.
  /// </summary>
  internal abstract class DbConnectionFactory : IDisposable
  {
    private readonly Dictionary<string, PgSqlConnectionStringBase> options = new Dictionary<string, PgSqlConnectionStringBase>();
    private readonly Dictionary<PgSqlConnectionStringBase, Pool> pools = new Dictionary<PgSqlConnectionStringBase, Pool>();

    private sealed class Pool
    {
      public PoolOptions Options;
      public readonly Stack<InternalConnection> Idle = new Stack<InternalConnection>();
    }

    /// <summary>The parsed options of a connection string (parsed once, then shared).</summary>
    internal PgSqlConnectionStringBase GetConnectionOptions(string connectionString)
    {
      lock (options)
      {
        PgSqlConnectionStringBase result;
        if (!options.TryGetValue(connectionString, out result))
        {
          result = CreateConnectionOptions(connectionString, null);
          options[connectionString] = result;
        }
        return result;
      }
    }

    /// <summary>An internal connection for the owner: an idle pooled one that is still alive, else a new one.</summary>
    internal InternalConnection GetConnection(ConnectionOwner owner, PgSqlConnectionStringBase connectionOptions)
    {
      Pool pool = GetPool(connectionOptions);
      if (pool != null)
      {
        while (true)
        {
          InternalConnection idle;
          lock (pool)
          {
            if (pool.Idle.Count == 0)
              break;
            idle = pool.Idle.Pop();
          }
          if (CheckConnectionAlive(idle))
            return Activate(idle, owner);
          idle.Dispose();
        }
      }
      return Activate(CreateConnectionWrapper(connectionOptions, pool, owner), owner);
    }

    private static InternalConnection Activate(InternalConnection connection, ConnectionOwner owner)
    {
      DbConnectionImpl session = connection as DbConnectionImpl;
      if (session != null)
      {
        try
        {
          session.Activate(owner);
        }
        catch
        {
          session.Dispose();
          throw;
        }
      }
      return connection;
    }

    /// <summary>Takes back a connection that its owner closed.</summary>
    internal void ReleaseConnection(InternalConnection connection, PgSqlConnectionStringBase connectionOptions)
    {
      Pool pool = connection.IsBroken ? null : GetPool(connectionOptions);
      if (pool != null)
      {
        bool expired = pool.Options.ConnectionLifetime > 0 && (DateTime.UtcNow - connection.Created).TotalSeconds > pool.Options.ConnectionLifetime;
        lock (pool)
        {
          if (!expired && (pool.Options.MaxPoolSize <= 0 || pool.Idle.Count < pool.Options.MaxPoolSize))
          {
            pool.Idle.Push(connection);
            return;
          }
        }
      }
      connection.Dispose();
    }

    /// <summary>Closes the idle connections of every pool (and forgets the pools when erasing).</summary>
    public void ClearPool(bool isErase)
    {
      List<Pool> all;
      lock (pools)
      {
        all = new List<Pool>(pools.Values);
        if (isErase)
          pools.Clear();
      }
      foreach (Pool pool in all)
        Clear(pool);
    }

    /// <summary>Closes the idle connections of the pool of a connection's connection string.</summary>
    public void ClearPool(CoreConnection connection)
    {
      if (connection.Options == null)
        return;
      Pool pool;
      lock (pools)
        pools.TryGetValue(connection.Options, out pool);
      if (pool != null)
        Clear(pool);
    }

    private static void Clear(Pool pool)
    {
      List<InternalConnection> idle;
      lock (pool)
      {
        idle = new List<InternalConnection>(pool.Idle);
        pool.Idle.Clear();
      }
      foreach (InternalConnection connection in idle)
        connection.Dispose();
    }

    private Pool GetPool(PgSqlConnectionStringBase connectionOptions)
    {
      lock (pools)
      {
        Pool pool;
        if (!pools.TryGetValue(connectionOptions, out pool))
        {
          PoolOptions poolOptions = CreateConnectionPoolEntry(connectionOptions);
          if (poolOptions == null)
            return null;
          pool = new Pool { Options = poolOptions };
          pools[connectionOptions] = pool;
        }
        return pool;
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
        ClearPool(true);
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
