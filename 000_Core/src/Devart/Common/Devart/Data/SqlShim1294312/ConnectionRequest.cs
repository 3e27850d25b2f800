using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Devart.Common.Devart.Data.SqlShim1294312
{
  /// <summary>
  /// A cloud provider's public connection (080 Devart.Data.DataConnection derives from it): holds the connection
  /// string and its parsed options, takes a session (PooledConnection) from its ConnectionFactory on Open and gives
  /// it back on Close, and closes the readers of its commands when it closes.
  /// </summary>
  internal abstract class ConnectionRequest : DbConnection
  {
    private readonly ConnectionFactory factory;
    private string connectionString = string.Empty;
    private ConnectionOptions options;
    private PooledConnection internalConnection;
    private IPoolManager poolManager;
    private readonly List<DbCommand> commands = new List<DbCommand>();
    private readonly List<WeakReference> readers = new List<WeakReference>();

    protected ConnectionRequest(ConnectionFactory factory)
    {
      this.factory = factory;
    }

    /// <summary>A closed copy with the same factory and connection string.</summary>
    protected ConnectionRequest(ConnectionRequest source)
      : this(source.factory)
    {
      ConnectionString = source.ConnectionString;
    }

    public override string ConnectionString
    {
      get { return connectionString; }
      set
      {
        if (internalConnection != null)
          throw new InvalidOperationException("The connection string cannot be changed while the connection is open.");
        connectionString = value ?? string.Empty;
        options = connectionString.Length == 0 ? null : factory.GetOptions(connectionString);
      }
    }

    /// <summary>The session of the open connection (null while closed).</summary>
    protected PooledConnection InternalConnection
    {
      get { return internalConnection; }
    }

    public ConnectionOptions GetOptions()
    {
      return options;
    }

    public IPoolManager GetPoolManager()
    {
      return poolManager;
    }

    public ConnectionFactory GetMonitor()
    {
      return factory;
    }

    public override ConnectionState State
    {
      get { return internalConnection == null ? ConnectionState.Closed : internalConnection.GetState(); }
    }

    public override string Database
    {
      get { return string.Empty; }
    }

    public override string DataSource
    {
      get { return string.Empty; }
    }

    public override string ServerVersion
    {
      get
      {
        if (internalConnection == null)
          throw new InvalidOperationException(ResourceMessages.GetString("ConnMustOpen"));
        return internalConnection.GetServerVersion();
      }
    }

    public override void ChangeDatabase(string databaseName)
    {
      throw new NotSupportedException();
    }

    public override void Open()
    {
      if (internalConnection != null)
        return;
      if (options == null)
        throw new InvalidOperationException("The connection string is not set.");
      internalConnection = factory.Open(this);
      OnStateChange(new StateChangeEventArgs(ConnectionState.Closed, ConnectionState.Open));
    }

    public override void Close()
    {
      if (internalConnection == null)
        return;
      lock (readers)
      {
        foreach (WeakReference reference in readers)
        {
          DbDataReader reader = reference.Target as DbDataReader;
          if (reader != null && !reader.IsClosed)
            reader.Close();
        }
        readers.Clear();
      }
      PooledConnection connection = internalConnection;
      internalConnection = null;
      try
      {
        factory.Release(connection);
      }
      finally
      {
        OnStateChange(new StateChangeEventArgs(ConnectionState.Open, ConnectionState.Closed));
      }
    }

    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
    {
      if (internalConnection == null)
        throw new InvalidOperationException(ResourceMessages.GetString("ConnMustOpen"));
      return internalConnection.BeginDbTransaction(isolationLevel);
    }

    /// <summary>A command of the provider's factory bound to this connection.</summary>
    protected override DbCommand CreateDbCommand()
    {
      DbCommand command = factory.GetDbProviderFactory().CreateCommand();
      command.Connection = this;
      return command;
    }

    public override DataTable GetSchema()
    {
      return GetSchema(null, null);
    }

    public override DataTable GetSchema(string collectionName)
    {
      return GetSchema(collectionName, null);
    }

    public override DataTable GetSchema(string collectionName, string[] restrictionValues)
    {
      if (internalConnection == null)
        throw new InvalidOperationException(ResourceMessages.GetString("ConnMustOpen"));
      return factory.GetSchema(this, internalConnection, collectionName, restrictionValues);
    }

    internal void AddCommand(DbCommand command)
    {
      lock (commands)
        commands.Add(command);
    }

    internal void RemoveCommand(DbCommand command)
    {
      lock (commands)
        commands.Remove(command);
    }

    internal void AddReader(DbDataReader reader)
    {
      lock (readers)
      {
        readers.RemoveAll(reference => !reference.IsAlive);
        readers.Add(new WeakReference(reader));
      }
    }

    internal void RemoveDataReader(DbDataReader reader)
    {
      lock (readers)
        readers.RemoveAll(reference => !reference.IsAlive || reference.Target == reader);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        Close();
      base.Dispose(disposing);
    }
  }
}
