using System.Collections.Generic;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>
  /// A provider's factory of the connection layer (the SQLite provider's SQLiteProviderFactory2
  /// derives from it): parses and caches connection options, creates internal connections for an
  /// owning connection, and holds the shared-cache setting and the shared connections.
  /// </summary>
  internal abstract partial class ProviderFactoryBase
  {
    private readonly Dictionary<string, ConnectionStringOptions> optionsCache = new Dictionary<string, ConnectionStringOptions>();
    private readonly Dictionary<ConnectionStringOptions, SchemaRequest> shared = new Dictionary<ConnectionStringOptions, SchemaRequest>();
    private readonly Dictionary<ConnectionStringOptions, Stack<SchemaRequest>> pooled = new Dictionary<ConnectionStringOptions, Stack<SchemaRequest>>();
    private bool sharedCache;
    private readonly CommandDefaults commandDefaults = new CommandDefaults();

    protected abstract ConnectionStringOptions CreateOptions(string connectionString, ConnectionStringOptions options);

    protected abstract ConnectionPoolInfo CreateConnectionInfo(ConnectionStringOptions options);

    public abstract DbProviderFactory GetProviderFactory();

    protected abstract SchemaProviderBase CreateCommand(SchemaRequest request);

    protected abstract SchemaRequest CreateConnection(ConnectionStringOptions options, object owner, ConnectionContext context);

    internal abstract MonitorBase GetMetaData();

    /// <summary>The parsed options of a connection string, parsed once per distinct string.</summary>
    public ConnectionStringOptions GetOptions(string connectionString)
    {
      string key = connectionString ?? string.Empty;
      lock (optionsCache)
      {
        ConnectionStringOptions options;
        if (!optionsCache.TryGetValue(key, out options))
        {
          options = CreateOptions(key, null);
          optionsCache[key] = options;
        }
        return options;
      }
    }

    public ConnectionPoolInfo GetPoolInfo(ConnectionStringOptions options)
    {
      return CreateConnectionInfo(options);
    }

    public SchemaProviderBase GetSchemaProvider(SchemaRequest request)
    {
      return CreateCommand(request);
    }

    /// <summary>
    /// Opens an internal connection for the owning connection: a connection shared through
    /// ShareConnection for the same options, else a new one.
    /// </summary>
    public SchemaRequest Open(ConnectionContext context)
    {
      ConnectionStringOptions options = context.GetOptions();
      lock (shared)
      {
        SchemaRequest connection;
        if (options != null && shared.TryGetValue(options, out connection) && connection.State == System.Data.ConnectionState.Open)
          return connection;
        Stack<SchemaRequest> idle;
        if (options != null && pooled.TryGetValue(options, out idle) && idle.Count > 0)
        {
          connection = idle.Pop();
          connection.SetOwner(context);
          return connection;
        }
      }
      SchemaRequest result = CreateConnection(options, context, context);
      result.SetOwner(context);
      return result;
    }

    /// <summary>
    /// Gives an internal connection back: a shared one stays open; with pooling on, open ones are kept for the next
    /// Open with the same options up to the pool's minimum size (so an in-memory database outlives its last owner);
    /// others are closed.
    /// </summary>
    public void Release(SchemaRequest connection)
    {
      if (connection == null)
        return;
      lock (shared)
      {
        if (shared.ContainsValue(connection))
          return;
        ConnectionStringOptions options = connection.GetOptions();
        ConnectionPoolInfo pool = options == null ? null : GetPoolInfo(options);
        if (pool != null && connection.State == System.Data.ConnectionState.Open)
        {
          Stack<SchemaRequest> idle;
          if (!pooled.TryGetValue(options, out idle))
            pooled[options] = idle = new Stack<SchemaRequest>();
          if (idle.Count < pool.MinPoolSize)
          {
            connection.SetOwner(null);
            idle.Push(connection);
            return;
          }
        }
      }
      connection.Close();
    }

    /// <summary>The settings each new command of this provider gets with its first connection.</summary>
    public CommandDefaults GetCommandDefaults()
    {
      return commandDefaults;
    }

    public bool GetSharedCache()
    {
      return sharedCache;
    }

    public virtual void SetSharedCache(bool enabled)
    {
      sharedCache = enabled;
    }

    /// <summary>
    /// Makes the open internal connection of the given connection the one that later connections
    /// with the same options use.
    /// </summary>
    public void ShareConnection(ConnectionContext connection)
    {
      SchemaRequest internalConnection = connection.GetInternalConnection();
      if (internalConnection == null || connection.GetOptions() == null)
        throw new System.InvalidOperationException("Connection must be opened.");
      lock (shared)
      {
        shared[connection.GetOptions()] = internalConnection;
      }
    }
  }
}
