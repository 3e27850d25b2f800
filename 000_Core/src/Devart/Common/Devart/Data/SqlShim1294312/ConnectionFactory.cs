using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Devart.Common.Devart.Data.SqlShim1294312
{
  /// <summary>
  /// A cloud provider's connection layer (080 Devart.Data.ProviderFactoryBase derives from it): parses and caches
  /// the connection options, makes a session (PooledConnection) for a connection that opens, keeps the sessions
  /// given back in a pool per options while the options' pool settings allow it, and answers the schema
  /// collections through the provider's ConnectionOwner.
  /// </summary>
  internal abstract class ConnectionFactory
  {
    private readonly Dictionary<string, ConnectionOptions> optionsCache = new Dictionary<string, ConnectionOptions>();
    private readonly Dictionary<ConnectionOptions, Stack<PooledConnection>> pools = new Dictionary<ConnectionOptions, Stack<PooledConnection>>();

    public abstract DbProviderFactory GetDbProviderFactory();

    internal abstract MonitorLogger GetServiceProvider();

    protected abstract ConnectionOptions CreateConnectionCore(string connectionString, ConnectionOptions options);

    protected abstract PooledConnection CreateCommandResult(ConnectionOptions options, object owner, ConnectionRequest request);

    /// <summary>The pool settings of the options, or null when their sessions are not pooled.</summary>
    protected abstract PoolSettings TryCreateRowUpdateInfo(ConnectionOptions options);

    protected abstract ConnectionOwner CreateProviderServices(PooledConnection connection);

    /// <summary>The monitor that traces this provider's connections and commands (null when none is on).</summary>
    public MonitorLogger GetContext()
    {
      return GetServiceProvider();
    }

    /// <summary>The parsed options of a connection string, parsed once per distinct string.</summary>
    public ConnectionOptions GetOptions(string connectionString)
    {
      string key = connectionString ?? string.Empty;
      lock (optionsCache)
      {
        ConnectionOptions options;
        if (!optionsCache.TryGetValue(key, out options))
        {
          options = CreateConnectionCore(key, null);
          optionsCache[key] = options;
        }
        return options;
      }
    }

    /// <summary>A session for the connection: a pooled one of the same options, else a new one.</summary>
    internal PooledConnection Open(ConnectionRequest request)
    {
      ConnectionOptions options = request.GetOptions();
      PooledConnection connection = null;
      lock (pools)
      {
        Stack<PooledConnection> pool;
        if (pools.TryGetValue(options, out pool) && pool.Count > 0)
          connection = pool.Pop();
      }
      if (connection == null)
        connection = CreateCommandResult(options, request, request);
      connection.SetOwner(request);
      return connection;
    }

    /// <summary>Takes a session back: into its pool when its options pool sessions, else it is closed.</summary>
    internal void Release(PooledConnection connection)
    {
      if (connection == null)
        return;
      connection.SetOwner(null);
      ConnectionOptions options = connection.ConnectionOptions;
      if (options != null && connection.GetState() == ConnectionState.Open && TryCreateRowUpdateInfo(options) != null)
      {
        lock (pools)
        {
          Stack<PooledConnection> pool;
          if (!pools.TryGetValue(options, out pool))
            pools[options] = pool = new Stack<PooledConnection>();
          pool.Push(connection);
        }
        return;
      }
      connection.Dispose();
    }

    /// <summary>Closes the pooled sessions of every options.</summary>
    public void ClearAllPools()
    {
      List<PooledConnection> idle = new List<PooledConnection>();
      lock (pools)
      {
        foreach (Stack<PooledConnection> pool in pools.Values)
          idle.AddRange(pool);
        pools.Clear();
      }
      foreach (PooledConnection connection in idle)
        connection.Dispose();
    }

    internal DataTable GetSchema(DbConnection connection, PooledConnection pooledConnection, string collectionName, string[] restrictions)
    {
      return CreateProviderServices(pooledConnection).GetSchemaTable(connection, pooledConnection, collectionName, restrictions);
    }
  }
}
