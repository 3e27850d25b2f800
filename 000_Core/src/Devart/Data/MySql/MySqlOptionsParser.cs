using System;
using System.Collections.Generic;
using Devart.Common;

namespace Devart.Data.MySql
{
  /// <summary>
  /// Reads MySQL connection strings into options (once for each string) and keeps the pools of
  /// physical connections, one for each connection string: Open hands a connection a pooled
  /// session that is still alive, or opens a new one; Release puts the session back in its pool,
  /// leaves it to the system transaction it is enlisted in, or closes it.
  /// </summary>
  internal sealed class MySqlOptionsParser
  {
    public static readonly MySqlOptionsParser Instance = new MySqlOptionsParser();

    private readonly Dictionary<string, MySqlOptions> options = new Dictionary<string, MySqlOptions>(StringComparer.Ordinal);
    private readonly Dictionary<string, MySqlPoolGroup> pools = new Dictionary<string, MySqlPoolGroup>(StringComparer.Ordinal);

    private MySqlOptionsParser()
    {
    }

    public MySqlOptions GetOptions(string connectionString)
    {
      string key = connectionString ?? string.Empty;
      lock (options)
      {
        MySqlOptions result;
        if (!options.TryGetValue(key, out result))
        {
          result = new MySqlOptions(key);
          options[key] = result;
        }
        return result;
      }
    }

    public MySqlPoolGroup GetPoolGroup(DbConnectionOptions connectionOptions)
    {
      string key = connectionOptions.ToConnectionString(true);
      lock (pools)
      {
        MySqlPoolGroup pool;
        if (!pools.TryGetValue(key, out pool))
        {
          pool = new MySqlPoolGroup((MySqlOptions)connectionOptions);
          pools[key] = pool;
        }
        return pool;
      }
    }

    public InternalConnection Open(LoaderHost connection)
    {
      MySqlOptions connectionOptions = (MySqlOptions)connection.GetConnectionOptions();
      MySqlPoolGroup pool = connection.GetPoolGroup();
      if (pool != null)
      {
        MySqlConnectionImpl pooled;
        while ((pooled = pool.Take()) != null)
        {
          if (pooled.IsConnectionAlive())
          {
            pooled.Activate(connection, connectionOptions);
            return pooled;
          }
          pooled.Dispose();
        }
      }
      return new MySqlConnectionImpl(connectionOptions, (MySqlConnection)connection);
    }

    public void Release(LoaderHost connection, InternalConnection inner)
    {
      if (inner == null || inner is ClosedInnerConnection)
        return;
      inner.Deactivate();
      if (inner.GetEnlistedTransaction() != null)
      {
        inner.SetPendingClose(true);
        return;
      }
      MySqlPoolGroup pool = connection.GetPoolGroup();
      MySqlConnectionImpl session = inner as MySqlConnectionImpl;
      if (pool != null && session != null && !inner.IsBroken() && !inner.IsCloseRequired)
        pool.Return(session);
      else
        inner.Dispose();
    }

    /// <summary>Closes the idle sessions of the connection's pool.</summary>
    public void ClearPool(LoaderHost connection)
    {
      MySqlPoolGroup pool;
      lock (pools)
      {
        pools.TryGetValue(connection.GetConnectionOptions().ToConnectionString(true), out pool);
      }
      if (pool != null)
        pool.Clear();
    }

    /// <summary>Closes the idle sessions of every pool; cleanActive also forgets the pools, so sessions in use are closed when let go.</summary>
    public void ClearAllPools(bool cleanActive)
    {
      List<MySqlPoolGroup> all;
      lock (pools)
      {
        all = new List<MySqlPoolGroup>(pools.Values);
        if (cleanActive)
          pools.Clear();
      }
      foreach (MySqlPoolGroup pool in all)
        pool.Clear();
    }
  }
}
