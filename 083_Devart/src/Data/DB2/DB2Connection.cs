using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.EnterpriseServices;
using System.Transactions;

using IBM.Data.DB2;
using Devart.Common;

namespace Devart.Data.DB2
{
  /// <summary>
  /// A DB2 connection.
  /// </summary>
  [DesignTimeVisible(true)]
  [ToolboxItem(true),
  DesignerSerializer("Devart.Data.DB2.Design.DB2ConnectionSerializer, Devart.Data.DB2.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design"),
  Designer("Devart.Data.DB2.Design.DB2ConnectionDesigner, Devart.Data.DB2.Design"),
  TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design"),
  LoaderDescription("DbConnection_Description")]
  internal class DB2Connection : CRConnection, IDbConnection, ICloneable
  {
    private static readonly object InfoMessageKey = new object();
    private static readonly object ConnectionEventKey = new object();
    private static object ErrorKey = new object();

    private static object LockObject = new object();

    private DB2Transaction _Transaction = null;
    private Db2Command _LastExecutedCmd = null;

    #region Constructors and destructors

    public DB2Connection()
      : base(Db2ConnectionFactory.Instance)
    {
    }

    public DB2Connection(String connString)
      : this()
    {
      ConnectionString = connString;
    }

    internal DB2Connection(DB2Connection conn)
      : base(conn)
    {
    }

    #endregion

    #region Pooling

    /// <summary>
    /// Clears the connection pool.
    /// </summary>
    public static void ClearPool()
    {
      // Clears every pool held by the shared factory instance, not only the pool this connection
      // belongs to.
      Db2ConnectionFactory.Instance.ClearAll();
    }

    /// <summary>
    /// Returns the specified connection to the connection pool.
    /// </summary>
    /// <param name="connection"></param>
    public static void ReleaseToPool(DB2Connection connection)
    {
      Db2ConnectionFactory.Instance.Release(connection.GetInternalConnection());
    }

    #endregion

    #region Methods overrided

    /// <summary>
    /// Opens a database connection with the settings specified by the ConnectionString.
    /// </summary>
    public override void Open()
    {
      try
      {
        base.Open();
        // Runs only when base.Open returned without throwing; it delivers events the native
        // connection queued during opening.
        GetNativeConnection().FlushPendingEvents();
      }
      catch (Db2BulkException exception)
      {
        RaiseErrorEvent(exception);
        ReleaseCompletedTransaction();
        Db2Monitor.TraceError(exception, this);
        throw;
      }
    }

    /// <summary>
    /// Creates and returns a Db2Command object associated with the connection.
    /// </summary>
    /// <returns></returns>
    IDbCommand IDbConnection.CreateCommand()
    {
      return CreateDbCommand();
    }

    /// <summary>
    /// Creates and returns a Db2Command object associated with the connection.
    /// </summary>
    /// <returns></returns>
    public Db2Command CreateDb2Command()
    {
      return (Db2Command)CreateDbCommand();
    }

    /// <summary>
    /// An internal method.
    /// </summary>
    /// <returns></returns>
    protected override DbCommand CreateDbCommand()
    {
      Db2Command command = (Db2Command)base.CreateDbCommand();
      Db2ConnectionSettings settings = ConnectionSettings;
      // Without settings the command keeps the base command's timeout.
      if (settings != null)
        command.CommandTimeout = settings.GetCommandTimeout();
      return command;
    }

    /// <summary>
    /// Switches the current database to the database specified in the given string.
    /// </summary>
    /// <param name="databaseName"></param>
    public override void ChangeDatabase(string databaseName)
    {
      CheckConnectionOpen();

      using (GetErrorContext().Enter())
      {
        try
        {
          GetNativeConnection().ChangeDatabase2(databaseName);
          // The settings are updated only after the server switch succeeds, so a failed switch
          // leaves the configured database name as it was.
          ConnectionSettings.SetDatabase(databaseName);
        }
        catch (Exception exception)
        {
          // The wrapped exception is used only for logging; the caller receives the original
          // exception.
          Exception e = Db2BulkException.Wrap(exception);
          GetErrorContext().Evaluate(this, ErrorScope.Execute, ErrorAction.Abort, e);
          throw;
        }
      }
    }

    /// <summary>
    /// Begins a database transaction.
    /// </summary>
    /// <returns></returns>
    IDbTransaction IDbConnection.BeginTransaction()
    {
      return BeginTransaction();
    }

    /// <summary>
    /// Begins a database transaction with the specified isolation level.
    /// </summary>
    /// <param name="il"></param>
    /// <returns></returns>
    IDbTransaction IDbConnection.BeginTransaction(System.Data.IsolationLevel il)
    {
      return BeginTransaction(il);
    }

    /// <summary>
    /// Begins a database transaction with the specified isolation level.
    /// </summary>
    /// <param name="isolationLevel"></param>
    /// <returns></returns>
    protected override DbTransaction BeginDbTransaction(System.Data.IsolationLevel isolationLevel)
    {
      return BeginTransactionInternal(isolationLevel);
    }

    /// <summary>
    /// Requires an open connection backed by a Db2ProxyConnection; provider DB2Exceptions are
    /// converted to Db2BulkException, and other exceptions pass through unchanged.
    /// </summary>
    private DB2Transaction BeginTransactionInternal(System.Data.IsolationLevel isolationLevel)
    {
      try
      {
        CheckConnectionOpen();

        Db2ProxyConnection connection = GetInternalConnection() as Db2ProxyConnection;
        if (connection == null)
          throw new InvalidOperationException(ResourceMessages.GetString("ConnectionNotInit"));

        IDbTransaction it = null;
        it = connection.BeginDbTransaction(isolationLevel);
        CommonHelpers.CheckNotNull(it, "nativeTransaction");

        // The Changing event fires before _Transaction is assigned and Changed fires after it, so
        // IsTransactionActive is false for Changing listeners and true for Changed listeners.
        base.OnBeforeTransaction(TraceLevel.Error);
        _Transaction = new DB2Transaction(this, it);
        base.OnAfterTransaction(TraceLevel.Error);
        // The ending and ended handlers are attached only after the state events, so a listener on
        // those events sees a transaction with no handlers yet.
        _Transaction.SetTraceHandler(new TraceEventHandler(base.OnTrace));
        _Transaction.SetConnectionHandler(new ConnectionEventHandler(OnTransactionClosed));
        return _Transaction;
      }
      catch (IBM.Data.DB2.DB2Exception e)
      {
        throw Db2BulkException.Wrap(e);
      }
    }

    /// <summary>
    /// Begins a database transaction.
    /// </summary>
    /// <returns></returns>
    public new DB2Transaction BeginTransaction()
    {
      // The parameterless overload always uses ReadCommitted.
      return BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
    }

    /// <summary>
    /// Begins a database transaction with the specified isolation level.
    /// </summary>
    /// <param name="il"></param>
    /// <returns></returns>
    public new DB2Transaction BeginTransaction(System.Data.IsolationLevel il)
    {
      DB2Transaction transaction = null;
      using (GetErrorContext().Enter(true))
      {
        // Retries for as long as the log manager returns anything other than Abort, so the log
        // manager alone decides how many attempts are made.
        while (true)
        {
          try
          {
            transaction = (DB2Transaction)base.BeginTransaction(il);
            break;
          }
          catch (Exception e)
          {
            Exception even = Db2BulkException.Wrap(e);
            ErrorAction action = GetErrorContext().Evaluate(this, ErrorScope.Connect, ErrorAction.Retry, even);
            if (action != ErrorAction.Abort)
              continue;

            // On Abort, the wrapped exception is thrown when wrapping produced a new object;
            // otherwise the original is rethrown with its stack trace intact.
            if (even != e)
              throw even;

            throw;
          }
        }
      }
      return transaction;
    }

    public void EnlistDistributedTransaction(ITransaction transaction)
    {
      CheckConnectionOpen();
      GetNativeConnection().EnlistDistributedTransaction(transaction);
    }

    public override void EnlistTransaction(Transaction transaction)
    {
      CheckConnectionOpen();
      GetNativeConnection().EnlistTransaction2(transaction);
    }

    /// <summary>
    /// An internal method.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    internal void RaiseInfoMessage(object sender, Db2InfoMessageEventArgs e)
    {
      // Handlers receive the last executed command as sender, which is null if no command has been
      // set.
      Db2InfoMessageEventHandler h = (Db2InfoMessageEventHandler)Events[InfoMessageKey];
      if (h != null)
        h(_LastExecutedCmd, e);
    }

    /// <summary>
    /// An internal method.
    /// </summary>
    /// <param name="t"></param>
    internal void ClearTransaction(DB2Transaction t)
    {
      // Clears the field only when it still refers to this transaction, so ending an older
      // transaction cannot drop a newer one.
      if (_Transaction == t)
        _Transaction = null;
    }

    #region Private methods

    private void CheckConnectionOpen()
    {
      if (State != System.Data.ConnectionState.Open)
        throw new InvalidOperationException(ResourceMessages.GetString("ConnMustOpen"));
    }

    private void UpdateConnectionString(string name, object value)
    {
      // The current password is written into the builder before the change is applied, so the
      // rebuilt string carries it; for "Password" the next line overwrites it.
      DB2ConnectionStringBuilder cs = new DB2ConnectionStringBuilder(ConnectionString);
      cs["Password"] = GetPassword();
      cs[name] = value;
      ConnectionString = cs.ConnectionString;
    }

    #endregion

    #endregion

    #region ICloneable Members

    object ICloneable.Clone()
    {
      return CloneConnection();
    }

    public DB2Connection CloneConnection()
    {
      // Built through the internal copy constructor, which passes this connection to the base.
      DB2Connection newConnection = new DB2Connection(this);
      return newConnection;
    }

    #endregion

    #region Properties

    protected override DbProviderFactory DbProviderFactory
    {
      get { return Db2ProviderRegistry.Instance; }
    }

    /// <summary>
    /// The DB2 user id.
    /// </summary>
    public string GetUserId()
    {
      Db2ConnectionSettings settings = ConnectionSettings;
      if (settings == null)
        return String.Empty;
      return settings.GetUserId();
    }

    public void SetUserId(string value)
    {
      // Setting an unchanged value does nothing and leaves the connection open; a different value
      // closes the connection before the connection string is rewritten.
      if (value != GetUserId())
      {
        Close();
        UpdateConnectionString("User ID", value);
      }
    }

    /// <summary>
    /// The password for the database user.
    /// </summary>
    public string GetPassword()
    {
      Db2ConnectionSettings settings = ConnectionSettings;
      if (settings == null)
        return String.Empty;
      return settings.GetPassword();
    }

    public void SetPassword(string value)
    {
      if (value != GetPassword())
      {
        Close();
        UpdateConnectionString("Password", value);
      }
    }

    /// <summary>
    /// The name or network address of the instance of DB2 to which to connect.
    /// </summary>
    public override string DataSource
    {
      get
      {
        // A null or empty server name is reported as "localhost".
        if (string.IsNullOrEmpty(GetServer()))
          return "localhost";
        return GetServer();
      }
    }

    /// <summary>
    /// The name or network address of the instance of DB2 to which to connect.
    /// </summary>
    public string GetServer()
    {
      Db2ConnectionSettings settings = ConnectionSettings;
      if (settings == null)
        return String.Empty;
      return settings.GetHost();
    }

    public void SetServer(string value)
    {
      if (value != GetServer())
      {
        Close();
        UpdateConnectionString("Server", value);
      }
    }

    protected override string GetDataSourceCore()
    {
      return DataSource;
    }

    protected override void SetDataSourceCore(string value)
    {
      SetServer(value);
    }

    /// <summary>
    /// The name of the database.
    /// </summary>
    public override string Database
    {
      get { return GetDatabaseName(); }
    }

    public void SetDatabase(string value)
    {
      SetDatabaseName(value);
    }

    protected string GetDatabaseName()
    {
      // A live proxy connection takes precedence, so a name switched by ChangeDatabase is returned
      // ahead of the configured one.
      Db2ProxyConnection connection = GetInternalConnection() as Db2ProxyConnection;
      if (connection != null)
        return connection.GetDatabaseName();
      Db2ConnectionSettings settings = ConnectionSettings;
      if (settings == null)
        return String.Empty;
      return settings.GetDatabase();
    }

    protected void SetDatabaseName(string value)
    {
      if (value != GetDatabaseName())
      {
        Close();
        UpdateConnectionString("Database", value);
      }
    }

    /// <summary>
    /// Gets the length of time that they server attempts to connect for.
    /// </summary>
    /// <returns>The length of time (in seconds) that they server attempts to connect for.</returns>
    /// <remarks>
    /// The time in seconds to wait for a connection to the server before terminating the
    /// attempt and generating an error. Using ConnectionTimeout=0 specifies an indefinite
    /// wait, which is highly discouraged because it could make the application hang. The
    /// default is 15 seconds.
    /// </remarks>
    public override int ConnectionTimeout
    {
      get { return base.ConnectionTimeout; }
    }

    protected override int GetDefaultConnectionTimeout()
    {
      Db2ConnectionSettings settings = ConnectionSettings;
      // Falls back to 15 seconds both when the setting is absent and when no settings exist; the
      // last line covers the no-settings case.
      if (settings != null)
        return settings.GetConnectionTimeout("Connect Timeout", 15);
      return 15;
    }

    /// <summary>
    /// Gets or sets string used to open a database.
    /// </summary>
    public override string ConnectionString
    {
      get { return base.ConnectionString; }
      set
      {
        // Assigning an identical string skips the base setter entirely.
        if (ConnectionString != value)
        {
          base.ConnectionString = value;
        }
      }
    }

    /// <summary>
    /// Indicates the state of the DB2Connection during the most recent network operation performed on the connection.
    /// </summary>
    public new ConnectionState State
    {
      get { return base.State; }
    }

    /// <summary>
    /// An internal method.
    /// </summary>
    /// <param name="state"></param>
    public void SetConnectionState(ConnectionState state)
    {
      // ChangeState is called only when the requested state differs from the current one.
      if (state != base.State)
        base.ChangeState(state);
    }

    /// <summary>
    /// Gets the string representing the version of the server to which the client is connected.
    /// </summary>
    public override string ServerVersion
    {
      get
      {
        return GetNativeConnection().GetServerVersion();
      }
    }

    /// <summary>
    /// Gets the type of the server to which the client is connected.
    /// </summary>
    public string GetServerType()
    {
      // Throws InvalidOperationException when no proxy connection has been initialized.
      return GetNativeConnection().GetNativeConnection().ServerType;
    }

    /// <summary>
    /// Gets a value that indicates whether the connection is pooled.
    /// </summary>
    public bool IsPooled()
    {
      return ConnectionSettings.j();
    }

    public void SetPooling(bool value)
    {
      ConnectionSettings.a("Pooling", value ? "true" : "false");
    }

    protected override void Reopen()
    {
      // The proxy's connection string is refreshed before Close and Open, so the reopened
      // connection uses the current settings.
      Db2ProxyConnection connection = GetInternalConnection() as Db2ProxyConnection;
      if (connection != null)
        connection.UpdateConnectionString();

      Close();
      Open();
    }

    protected override void HandleFailure(Exception ex)
    {
      RaiseErrorEvent(ex);
      ReleaseCompletedTransaction();
    }

    protected override bool IsRetryable(Exception ex)
    {
      // Only a Db2BulkException that reports itself retryable returns true; raw provider
      // exceptions and all other types are never retried.
      Db2BulkException db2e = ex as Db2BulkException;
      if (db2e != null && db2e.IsRetryable())
        return true;
      return false;
    }

    /// <summary>
    /// An internal method.
    /// </summary>
    protected internal override bool HasTransaction()
    {
      return _Transaction != null;
    }

    internal void ReleaseCompletedTransaction()
    {
      // When the current transaction reports its connection as zombied, a Dispose2 state change is
      // raised; _Transaction itself is not cleared here.
      if (CurrentTransaction() != null && CurrentTransaction().IsConnectionZombied())
      {
        base.OnBeforeTransaction(TraceLevel.Info);
        base.OnAfterTransaction(TraceLevel.Info);
      }
    }

    internal void RaiseErrorEvent(Exception ex)
    {
      Db2ErrorEventArgs e = new Db2ErrorEventArgs(ex);
      Db2ErrorEventHandler h = (Db2ErrorEventHandler)Events[ErrorKey];
      if (h != null)
        h(this, e);
    }

    /// <summary>
    /// Adds a handler of informational messages.
    /// </summary>
    public void AddInfoMessageHandler(Db2InfoMessageEventHandler value)
    {
      Events.AddHandler(InfoMessageKey, value);
    }

    public void RemoveInfoMessageHandler(Db2InfoMessageEventHandler value)
    {
      Events.RemoveHandler(InfoMessageKey, value);
    }

    public void AddConnectionEventHandler(ConnectionEventHandler value)
    {
      Events.AddHandler(ConnectionEventKey, value);
    }

    public void RemoveConnectionEventHandler(ConnectionEventHandler value)
    {
      Events.RemoveHandler(ConnectionEventKey, value);
    }

    /// <summary>
    /// Adds a handler of errors.
    /// </summary>
    public void AddErrorHandler(Db2ErrorEventHandler value)
    {
      Events.AddHandler(ErrorKey, value);
    }

    public void RemoveErrorHandler(Db2ErrorEventHandler value)
    {
      Events.RemoveHandler(ErrorKey, value);
    }

    #endregion

    #region Internals

    /// <summary>
    /// An internal method.
    /// </summary>
    internal DB2Transaction CurrentTransaction()
    {
      return _Transaction;
    }

    internal Db2ConnectionSettings ConnectionSettings
    {
      get { return (Db2ConnectionSettings)GetOptions(); }
      set { base.SetOptions(value); }
    }

    internal Db2ProxyConnection GetNativeConnection()
    {
      Db2ProxyConnection connection = GetInternalConnection() as Db2ProxyConnection;
      if (connection == null)
        throw new InvalidOperationException(ResourceMessages.GetString("ConnectionNotInit"));
      return connection;
    }

    internal Db2Command GetActiveCommand()
    {
      return _LastExecutedCmd;
    }

    internal void SetActiveCommand(Db2Command value)
    {
      // LockObject is static, so this assignment is serialized across every connection in the
      // process, not just this one.
      object lck = LockObject;
      System.Threading.Monitor.Enter(lck);
      try
      {
        _LastExecutedCmd = value;
      }
      finally
      {
        System.Threading.Monitor.Exit(lck);
      }
    }

    public string GetSetting()
    {
      return GetKey();
    }

    public void SetSetting(string value)
    {
      SetKey(value);
    }

    public object GetSettingValue()
    {
      return GetEncryption();
    }

    public void SetSettingValue(object value)
    {
      base.SetEncryption(value);
    }

    #endregion
  }
}
