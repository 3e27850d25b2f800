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

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        Close();
      base.Dispose(disposing);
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
