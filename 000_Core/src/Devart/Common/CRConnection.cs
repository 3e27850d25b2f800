using System;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>
  /// A provider's public connection (SQLiteConnection derives from it): holds the connection
  /// string and its parsed options, opens an internal connection through the provider factory and
  /// gives it back on Close, and tracks the state.
  /// </summary>
  internal abstract partial class CRConnection : DBPooling
  {
    private readonly ProviderFactoryBase provider;
    private string connectionString = string.Empty;
    private ConnectionState state = ConnectionState.Closed;
    private IPoolManager poolManager;
    private object encryption;
    private string key;

    protected CRConnection(ProviderFactoryBase provider)
    {
      this.provider = provider;
    }

    /// <summary>A copy with the same provider and connection string (Clone).</summary>
    protected CRConnection(CRConnection connection) : this(connection.provider)
    {
      ConnectionString = connection.ConnectionString;
      poolManager = connection.poolManager;
    }

    public ProviderFactoryBase GetProvider()
    {
      return provider;
    }

    public IPoolManager GetPoolManager()
    {
      return poolManager;
    }

    public void SetPoolManager(IPoolManager value)
    {
      poolManager = value;
    }

    /// <summary>The parsed options of the connection string (null while it is empty).</summary>
    public ConnectionStringOptions GetExtendedOptions()
    {
      return GetOptions();
    }

    public ConnectionStringOptions GetConnectionOptions()
    {
      return GetOptions();
    }

    public override string ConnectionString
    {
      get { return connectionString; }
      set
      {
        if (state != ConnectionState.Closed)
          throw new InvalidOperationException("The connection string cannot be changed while the connection is open.");
        connectionString = value ?? string.Empty;
        SetOptions(connectionString.Length == 0 ? null : provider.GetOptions(connectionString));
      }
    }

    public override ConnectionState State
    {
      get { return state; }
    }

    protected void ChangeState(ConnectionState newState)
    {
      ConnectionState old = state;
      state = newState;
      if (old != newState)
        OnStateChange(new StateChangeEventArgs(old, newState));
    }

    public override int ConnectionTimeout
    {
      get { return GetDefaultConnectionTimeout(); }
    }

    protected virtual int GetDefaultConnectionTimeout()
    {
      return 15;
    }

    public override string DataSource
    {
      get { return GetDataSourceCore(); }
    }

    protected abstract string GetDataSourceCore();

    protected abstract void SetDataSourceCore(string value);

    /// <summary>The server version that the open internal connection reports.</summary>
    public override string ServerVersion
    {
      get
      {
        SchemaRequest connection = GetInternalConnection();
        if (connection == null)
          throw new InvalidOperationException("Connection must be opened.");
        return connection.GetRestrictions();
      }
    }

    protected internal virtual bool HasTransaction()
    {
      return false;
    }

    public override void Open()
    {
      if (state == ConnectionState.Open)
        return;
      if (GetOptions() == null)
        throw new InvalidOperationException("The connection string is not set.");
      ChangeState(ConnectionState.Connecting);
      try
      {
        SetInternalConnection(provider.Open(this));
      }
      catch
      {
        ChangeState(ConnectionState.Closed);
        throw;
      }
      ChangeState(ConnectionState.Open);
    }

    public override void Close()
    {
      if (state == ConnectionState.Closed)
        return;
      CloseReaders();
      CloseLoaders();
      SchemaRequest connection = GetInternalConnection();
      SetInternalConnection(null);
      try
      {
        provider.Release(connection);
      }
      finally
      {
        ChangeState(ConnectionState.Closed);
      }
    }

    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
    {
      throw new NotSupportedException();
    }

    /// <summary>A command of the provider's factory bound to this connection.</summary>
    protected override DbCommand CreateDbCommand()
    {
      DbCommand command = provider.GetProviderFactory().CreateCommand();
      command.Connection = this;
      return command;
    }

    public override DataTable GetSchema(string collectionName, string[] restrictionValues)
    {
      SchemaRequest connection = GetInternalConnection();
      if (connection == null)
        throw new InvalidOperationException("Connection must be opened.");
      return provider.GetSchemaProvider(connection).GetSchema(this, connection, collectionName, restrictionValues);
    }

    public override DataTable GetSchema(string collectionName)
    {
      return GetSchema(collectionName, null);
    }

    public override DataTable GetSchema()
    {
      return GetSchema("MetaDataCollections", null);
    }

    protected void OnBeforeTransaction(TraceLevel level)
    {
      if (state != ConnectionState.Open)
        throw new InvalidOperationException("Connection must be opened.");
    }

    protected void OnAfterTransaction(TraceLevel level)
    {
    }

    /// <summary>Forwards a trace event of a transaction to the connection's Trace handlers.</summary>
    protected void OnTrace(object sender, TraceEventArgs e)
    {
      TraceEventHandler handler = (TraceEventHandler)Events[TraceEvent];
      if (handler != null)
        handler(sender, e);
    }

    private readonly System.Collections.Generic.List<DataLoader> loaders = new System.Collections.Generic.List<DataLoader>();

    /// <summary>A loader takes this connection for its prepared insert (BatchInsertCommand.PrepareInsert).</summary>
    internal void LeaseParameters(DataLoader loader)
    {
      lock (loaders)
      {
        if (!loaders.Contains(loader))
          loaders.Add(loader);
      }
    }

    /// <summary>A loader gives the connection back (its Dispose).</summary>
    internal void ULeaseParameters(DataLoader loader)
    {
      lock (loaders)
      {
        loaders.Remove(loader);
      }
    }

    /// <summary>Ends the loads still open on this connection, so their pending rows are written before it closes.</summary>
    private void CloseLoaders()
    {
      DataLoader[] open;
      lock (loaders)
      {
        open = loaders.ToArray();
      }
      foreach (DataLoader loader in open)
        loader.CloseCommand();
    }

    /// <summary>
    /// The closed handler a transaction of this connection gets (ConnectionEventHandler): the
    /// provider's connection keeps its own active transaction, so the base has nothing to clear.
    /// </summary>
    protected virtual void OnTransactionClosed(object sender, TransactionClosedEventArgs e)
    {
    }

    /// <summary>
    /// Set by a connection made for an outside configuration host (the NHibernate driver's
    /// connection sets it when it is created).
    /// </summary>
    protected bool ConfigProvider { get; set; }

    private static readonly object TraceEvent = new object();

    public event TraceEventHandler Trace
    {
      add { Events.AddHandler(TraceEvent, value); }
      remove { Events.RemoveHandler(TraceEvent, value); }
    }

    protected object GetEncryption()
    {
      return encryption;
    }

    protected void SetEncryption(object value)
    {
      encryption = value;
    }

    protected string GetKey()
    {
      return key;
    }

    protected void SetKey(string value)
    {
      key = value;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        Close();
      base.Dispose(disposing);
    }
  }
}
