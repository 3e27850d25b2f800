using System;
using System.Data;
using System.Data.Common;
using System.Transactions;
using Devart.Common;

namespace Devart.Data.MySql
{
  /// <summary>
  /// The base of the MySQL connection (MySqlConnection): its connection string and the options
  /// read from it, its state, and the physical connection under it (InternalConnection), which
  /// Open takes from the options' pool or opens (MySqlOptionsParser) and Close hands back. Only
  /// one command runs on it at a time: a command registers before it runs and is let go when its
  /// reader closes.
  /// </summary>
  internal abstract class LoaderHost : DbConnection
  {
    private readonly MySqlOptionsParser parser;
    private readonly ConnectionMonitor monitor;
    private readonly CommandLogger logger = new CommandLogger();
    private string connectionString = string.Empty;
    private MySqlOptions options;
    private InternalConnection inner = ClosedInnerConnection.Instance;
    private ConnectionState state = ConnectionState.Closed;
    private bool? pooling;
    private string instanceName = string.Empty;
    private object userData;
    private SessionEventHandler sessionHandlers;
    private DbCommand runningCommand;
    private readonly System.Collections.Generic.List<BulkLoaderBase> loaders = new System.Collections.Generic.List<BulkLoaderBase>();

    protected LoaderHost(MySqlOptionsParser parser)
    {
      this.parser = parser;
      monitor = new ConnectionMonitor(this);
    }

    protected LoaderHost(LoaderHost source)
      : this(source.parser)
    {
      ConnectionString = source.ConnectionString;
      pooling = source.pooling;
    }

    public override string ConnectionString
    {
      get { return connectionString; }
      set
      {
        if (state != ConnectionState.Closed)
          throw new InvalidOperationException(ErrorMessages.GetString("ConnectionStringChangeWhileOpen"));
        connectionString = value ?? string.Empty;
        options = null;
      }
    }

    /// <summary>The options of the connection string (read once for each string).</summary>
    public DbConnectionOptions GetConnectionOptions()
    {
      if (options == null)
        options = parser.GetOptions(connectionString);
      return options;
    }

    public DbConnectionOptions GetSettings()
    {
      return GetConnectionOptions();
    }

    public bool GetPooling()
    {
      return pooling.HasValue ? pooling.Value : ((MySqlOptions)GetConnectionOptions()).GetPooling();
    }

    public void SetPoolingValue(bool value)
    {
      pooling = value;
    }

    /// <summary>The pool this connection's sessions go back to; null without pooling.</summary>
    public MySqlPoolGroup GetPoolGroup()
    {
      return GetPooling() ? parser.GetPoolGroup(GetConnectionOptions()) : null;
    }

    public InternalConnection GetInnerConnection()
    {
      return inner;
    }

    /// <summary>Puts another physical connection under this one; closed, the connection also reports itself closed.</summary>
    public void SetInternalConnection(InternalConnection value, bool closed)
    {
      inner = value ?? ClosedInnerConnection.Instance;
      if (closed)
        SetState(ConnectionState.Closed);
    }

    public override ConnectionState State
    {
      get { return state; }
    }

    public void SetState(ConnectionState value)
    {
      if (state == value)
        return;
      ConnectionState original = state;
      state = value;
      OnStateChange(new StateChangeEventArgs(original, value));
    }

    public override void Open()
    {
      if (state == ConnectionState.Open)
        throw new InvalidOperationException(ErrorMessages.GetString("ConnectionAlreadyOpen"));
      if (connectionString.Length == 0)
        throw new InvalidOperationException(ErrorMessages.GetString("ConnectionStringNotInit"));

      SetState(ConnectionState.Connecting);
      try
      {
        inner = parser.Open(this);
        SetState(ConnectionState.Open);
      }
      catch
      {
        inner = ClosedInnerConnection.Instance;
        SetState(ConnectionState.Closed);
        throw;
      }

      Transaction ambient = Transaction.Current;
      if (ambient != null && ((MySqlOptions)GetConnectionOptions()).GetEnlist())
        inner.Enlist(ambient);
    }

    /// <summary>A loader open on this connection (MySqlLoader): Close ends it first, so its buffered rows are sent.</summary>
    internal void AddLoader(BulkLoaderBase loader)
    {
      loaders.Add(loader);
    }

    internal void RemoveLoader(BulkLoaderBase loader)
    {
      loaders.Remove(loader);
    }

    public override void Close()
    {
      if (state == ConnectionState.Closed)
        return;
      foreach (BulkLoaderBase loader in loaders.ToArray())
        loader.Close();
      InternalConnection closing = inner;
      inner = ClosedInnerConnection.Instance;
      runningCommand = null;
      try
      {
        parser.Release(this, closing);
      }
      catch (Exception ex)
      {
        HandleException(ex);
      }
      SetState(ConnectionState.Closed);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        Close();
      base.Dispose(disposing);
    }

    private void CheckOpen()
    {
      if (state != ConnectionState.Open)
        throw new InvalidOperationException(ErrorMessages.GetString("ConnMustOpen"));
    }

    public override string ServerVersion
    {
      get
      {
        CheckOpen();
        return inner.ServerVersion;
      }
    }

    public override string Database
    {
      get { return GetCurrentDatabase(); }
    }

    public override string DataSource
    {
      get { return GetDataSource(); }
    }

    public override int ConnectionTimeout
    {
      get { return GetConnectTimeout(); }
    }

    public override void ChangeDatabase(string databaseName)
    {
      CheckOpen();
      inner.ChangeDatabase(databaseName);
    }

    protected override DbTransaction BeginDbTransaction(System.Data.IsolationLevel isolationLevel)
    {
      CheckOpen();
      return inner.BeginDbTransaction(isolationLevel);
    }

    /// <summary>A command of the connection's provider, on this connection.</summary>
    protected override DbCommand CreateDbCommand()
    {
      DbCommand command = DbProviderFactory.CreateCommand();
      command.Connection = this;
      return command;
    }

    protected virtual int GetConnectTimeout()
    {
      return 15;
    }

    protected abstract string GetDataSource();

    protected abstract void SetDataSource(string value);

    protected abstract string GetCurrentDatabase();

    protected abstract void SetCurrentDatabase(string value);

    /// <summary>Opens the connection again after it was lost.</summary>
    protected virtual void ReconnectSession()
    {
      Close();
      Open();
    }

    protected virtual void HandleException(Exception ex)
    {
    }

    protected virtual bool IsCopyInProgress()
    {
      return false;
    }

    protected internal virtual bool HasActiveTransaction()
    {
      return false;
    }

    protected virtual bool IsRecoverableException(Exception exception)
    {
      return false;
    }

    internal bool IsRecoverable(Exception exception)
    {
      return IsRecoverableException(exception);
    }

    internal bool IsCopying()
    {
      return IsCopyInProgress();
    }

    internal void Reconnect()
    {
      ReconnectSession();
    }

    internal void ReportError(Exception exception)
    {
      HandleException(exception);
    }

    public ConnectionMonitor GetConnectionMonitor()
    {
      return monitor;
    }

    public ConnectionMonitor GetNotifier()
    {
      return monitor;
    }

    public CommandLogger GetLogger()
    {
      return logger;
    }

    /// <summary>A command starts on the connection: no other may be running (its reader still open).</summary>
    public void CommandBeforeExecution(DbCommand command)
    {
      CheckOpen();
      if (runningCommand != null && runningCommand != command)
        throw new InvalidOperationException(ErrorMessages.GetString("DataReaderOpen"));
      runningCommand = command;
    }

    public void CommandAfterExecution(DbCommand command)
    {
      if (runningCommand == command)
        runningCommand = null;
    }

    public void DataReaderClosed(DbDataReader reader)
    {
    }

    public void AddSessionEventHandler(SessionEventHandler value)
    {
      sessionHandlers += value;
    }

    public void RemoveSessionEventHandler(SessionEventHandler value)
    {
      sessionHandlers -= value;
    }

    public string GetInstanceNameValue()
    {
      return instanceName;
    }

    public void SetInstanceNameValue(string value)
    {
      instanceName = value ?? string.Empty;
    }

    public object GetUserDataValue()
    {
      return userData;
    }

    public void SetUserDataValue(object value)
    {
      userData = value;
    }
  }
}
