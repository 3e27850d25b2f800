using System;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>
  /// A provider's public connection on the pooling connection factory (PgSqlConnection derives from it): it keeps
  /// the connection string and its parsed options, takes an internal connection from its factory on Open (a pooled
  /// one when the options pool) and gives it back on Close, and answers the server's version and the database from
  /// the internal connection it has open.
  /// </summary>
  internal abstract class CoreConnection : ConnectionOwner
  {
    private readonly DbConnectionFactory factory;
    private string connectionString = string.Empty;
    private PgSqlConnectionStringBase options;
    private InternalConnection internalConnection;
    private ConnectionState state = ConnectionState.Closed;

    protected CoreConnection(DbConnectionFactory factory)
    {
      this.factory = factory;
    }

    protected CoreConnection(CoreConnection connection)
      : this(connection.factory)
    {
      ConnectionString = connection.connectionString;
    }

    internal DbConnectionFactory ConnectionFactory
    {
      get { return factory; }
    }

    /// <summary>The parsed options of the connection string (null while it is empty).</summary>
    internal PgSqlConnectionStringBase Options
    {
      get { return options; }
    }

    /// <summary>The internal connection while the connection is open (null while it is closed).</summary>
    internal InternalConnection InternalConnection
    {
      get { return internalConnection; }
    }

    /// <summary>A value the owner keeps with the connection (its Tag).</summary>
    protected object TagValue { get; set; }

    /// <summary>Whether the connection is a provider-specific subclass (an ORM's connection type over the provider's).</summary>
    internal bool IsProviderSpecificClass { get; private set; }

    protected void SetProviderSpecificClass(bool value)
    {
      IsProviderSpecificClass = value;
    }

    /// <summary>The connection's name (its Name).</summary>
    protected string NameValue { get; set; }

    /// <summary>Whether the connection's errors are left to its ConnectionLost handlers (its LocalFailover).</summary>
    protected bool LocalFailoverValue { get; set; }

    private ConnectionLostEventHandler connectionLost;
    private FailoverManager failoverManager;

    private readonly ConnectionProvider provider = new ConnectionProvider();

    internal ConnectionProvider Provider
    {
      get { return provider; }
    }

    /// <summary>Puts another session in the connection's hands (the closed one, when its own is taken away).</summary>
    internal void SetInnerConnection(InternalConnection connection, bool closed)
    {
      internalConnection = connection;
      if (closed)
        SetState(ConnectionState.Closed);
    }

    internal FailoverManager FailoverManager
    {
      get { return failoverManager ?? (failoverManager = new FailoverManager(this)); }
    }

    protected void AddConnectionLostHandler(ConnectionLostEventHandler value)
    {
      connectionLost += value;
    }

    protected void RemoveConnectionLostHandler(ConnectionLostEventHandler value)
    {
      connectionLost -= value;
    }

    /// <summary>Tells the ConnectionLost handlers; false when there are none.</summary>
    internal bool RaiseConnectionLost(object sender, ConnectionLostEventArgs e)
    {
      ConnectionLostEventHandler handler = connectionLost;
      if (handler == null)
        return false;
      handler(sender, e);
      return true;
    }

    internal bool IsConnectionLost(Exception e)
    {
      return IsFatalError(e);
    }

    internal void Reopen()
    {
      Reconnect();
    }

    public override string ConnectionString
    {
      get { return connectionString; }
      set
      {
        if (state != ConnectionState.Closed)
          throw new InvalidOperationException("The connection string cannot be changed while the connection is open.");
        connectionString = value ?? string.Empty;
        options = connectionString.Length == 0 ? null : factory.GetConnectionOptions(connectionString);
      }
    }

    public override ConnectionState State
    {
      get { return state; }
    }

    protected void SetState(ConnectionState value)
    {
      ConnectionState old = state;
      state = value;
      if (old != value)
        OnStateChange(new StateChangeEventArgs(old, value));
    }

    public override string ServerVersion
    {
      get
      {
        if (internalConnection == null)
          throw new InvalidOperationException("Connection must be opened.");
        return internalConnection.ServerVersion;
      }
    }

    public override string Database
    {
      get { return DatabaseValue; }
    }

    public override int ConnectionTimeout
    {
      get { return ConnectionTimeoutValue; }
    }

    public override void Open()
    {
      if (state == ConnectionState.Open)
        return;
      if (options == null)
        throw new InvalidOperationException("The connection string is not set.");
      SetState(ConnectionState.Connecting);
      try
      {
        internalConnection = factory.GetConnection(this, options);
      }
      catch (Exception e)
      {
        SetState(ConnectionState.Closed);
        OnConnectionError(e);
        throw;
      }
      SetState(ConnectionState.Open);
    }

    public override void Close()
    {
      InternalConnection connection = internalConnection;
      if (connection == null)
        return;
      internalConnection = null;
      try
      {
        factory.ReleaseConnection(connection, options);
      }
      finally
      {
        SetState(ConnectionState.Closed);
      }
    }

    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
    {
      DbConnectionImpl connection = internalConnection as DbConnectionImpl;
      if (connection == null)
        throw new InvalidOperationException("Connection must be opened.");
      return connection.BeginDbTransaction(isolationLevel);
    }

    protected override DbCommand CreateDbCommand()
    {
      DbCommand command = DbProviderFactory.CreateCommand();
      command.Connection = this;
      return command;
    }

    public override void ChangeDatabase(string databaseName)
    {
      DatabaseValue = databaseName;
    }

    /// <summary>Whether the connection is being disposed (its errors are no longer told to its handlers).</summary>
    internal bool IsFinalizing { get; private set; }

    private readonly CommandHandle commandHandle = new CommandHandle();

    /// <summary>What the connection's commands share while one runs on it.</summary>
    internal CommandHandle CommandHandle
    {
      get { return commandHandle; }
    }

    /// <summary>The command that runs on the connection now, and the reader it opened (null when none).</summary>
    internal DbCommand ActiveCommand { get; private set; }

    internal DbDataReader ActiveReader { get; private set; }

    internal void OnCommandExecuting(DbCommand command)
    {
      if (ActiveReader != null && !ActiveReader.IsClosed)
        throw new InvalidOperationException("There is already an open DataReader associated with this Connection which must be closed first.");
      ActiveCommand = command;
    }

    internal void OnCommandExecuted(DbCommand command)
    {
      if (ActiveCommand == command)
        ActiveCommand = null;
    }

    internal void OnReaderExecuted(DbDataReader reader)
    {
      ActiveReader = reader;
    }

    private IsolationLevel isolationLevel = IsolationLevel.Unspecified;

    /// <summary>The isolation level the connection's work runs at (a clone takes it over).</summary>
    internal IsolationLevel GetIsolationLevel()
    {
      return isolationLevel;
    }

    internal void SetIsolationLevel(IsolationLevel value)
    {
      isolationLevel = value;
    }

    /// <summary>Forgets a reader that was closed.</summary>
    internal void UnregisterReader(DbDataReader reader)
    {
      if (ActiveReader == reader)
        ActiveReader = null;
    }

    private ConnectionMonitor monitor;

    internal ConnectionMonitor Monitor()
    {
      return monitor ?? (monitor = new ConnectionMonitor(this));
    }

    /// <summary>Closes the connection again where it was not open before (state: as it was then).</summary>
    internal void RestoreState(ConnectionState state)
    {
      if (state != ConnectionState.Open && this.state == ConnectionState.Open)
        Close();
    }

    protected override void Dispose(bool disposing)
    {
      IsFinalizing = true;
      try
      {
        if (disposing)
          Close();
        base.Dispose(disposing);
      }
      finally
      {
        IsFinalizing = false;
      }
    }

    protected abstract DbCommand CreateValidationCommand();

    protected internal abstract bool HasActiveTransaction();

    protected abstract bool IsFatalError(Exception e);

    protected abstract string DatabaseValue { get; set; }

    protected abstract int ConnectionTimeoutValue { get; }

    protected abstract void Reconnect();

    protected abstract void OnConnectionError(Exception e);
  }
}
