/*
 * Wraps a core connection for PostgreSQL. Open runs the base open, then takes the
 * PostgreSqlConnection from InternalConnection to apply session settings and, on servers older
 * than "07.04", to align the server's transaction state with AutoCommit. Most settable properties
 * rewrite the connection string through SetConnectionStringValue, and many call Close first, so
 * the change applies on the next Open. The SSH, SSL and proxy option objects are built lazily from
 * the parsed options and push their own changes back into the string. Commit and Rollback send
 * plain SQL and route failures through the failover manager and the Error event.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.Common;

using Devart.Common;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// Represents a PostgreSQL database connection.
  /// </summary>
  [ResourceKey("PgSqlConnection_Description")]
  [TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
  [Designer("Devart.Data.PostgreSql.Design.PgSqlConnectionDesigner, Devart.Data.PostgreSql.Design")]
  [DesignerSerializer("Devart.Data.PostgreSql.Design.PgSqlConnectionSerializer, Devart.Data.PostgreSql.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [DesignTimeVisible(true)]
  [ToolboxItem(true)]
  internal partial class PgSqlConnection : CoreConnection, IDbConnection, IDisposable, ICloneable
  {
    /// <summary>
    /// These are keys into the inherited Events handler list. Each object exists only so that the
    /// add and remove accessors and the matching On* raiser find the same slot.
    /// </summary>
    private static readonly object EventInfoMessage = new object();
    private static readonly object EventNotification = new object();
    private static readonly object EventError = new object();

    /// <summary>
    /// This is the transaction tracked for this connection. BeginDbTransaction returns it instead
    /// of starting a new one, HasActiveTransaction reports it, and SyncAutoCommit commits or begins
    /// depending on it.
    /// </summary>
    private PgTransaction FTransaction;
    /// <summary>
    /// This is the timeout given to the COMMIT statement, while Rollback passes 0 instead. The
    /// property setter rejects negative values.
    /// </summary>
    private int FCommitTimeout;
    /// <summary>
    /// The listener is created on the first GetListener call and is stopped and cleared in Close.
    /// </summary>
    private NotificationListener FListener;
    /// <summary>
    /// These three lazily built caches back SslOptions, SshOptions and ProxyOptions. Null means the
    /// next read rebuilds the object from the parsed options.
    /// </summary>
    private ClientInfo FSslOptions;
    private ClientCertificateOptions FSshTunnelOptions;
    private ProtocolLog FProxyOptions;
    /// <summary>
    /// It starts as true, so SyncAutoCommit begins a transaction only after AutoCommit has been set
    /// to false.
    /// </summary>
    private bool FAutoCommit = true;

    public PgSqlConnection()
      : base(PgSqlProviderFactory2.Instance)
    {
    }

    /// <summary>
    /// Chaining to the parameterless constructor puts the provider factory in place before the
    /// string is assigned.
    /// </summary>
    public PgSqlConnection(string connectionString)
      : this()
    {
      ConnectionString = connectionString;
    }

    /// <summary>
    /// Clone uses this constructor, which passes the source connection to the base constructor.
    /// </summary>
    internal PgSqlConnection(PgSqlConnection connection)
      : base(connection)
    {
    }

    internal PostgreSqlConnection GetInternalConnection()
    {
      // The lock is taken on the connection object itself. The method throws the ConnMustOpen
      // message when no PostgreSqlConnection is attached, so callers can treat the result as
      // non-null.
      lock (this)
      {
        PostgreSqlConnection connection = InternalConnection as PostgreSqlConnection;
        if (connection == null)
          throw new InvalidOperationException(global::Devart.Common.Devart.Data.PostgreSql94180.ExceptionMessages.GetString("ConnMustOpen"));
        return connection;
      }
    }

    public override void Open()
    {
      // Calling Open on a connection that is already open does nothing.
      if (State != ConnectionState.Open)
      {
        try
        {
          base.Open();
          PostgreSqlConnection connection = GetInternalConnection();
          // Session settings are applied here only when pooling is off.
          if (!connection.Options.PoolingEnabled())
            connection.ApplySessionSettings();
          // The normalized server version is compared with "07.04". Only older servers get their
          // transaction state synchronized right after opening.
          if (connection.NormalizedVersion.CompareTo("07.04") < 0)
            SyncAutoCommit();
        }
        catch (PgSqlException ex)
        {
          // With LocalFailover set, the Error event is skipped here. The exception is rethrown
          // either way.
          if (!LocalFailover)
            OnError(this, ex.ErrorData);
          throw;
        }
      }
    }

    public static void ClearPool()
    {
      ClearPool(false);
    }

    public static void ClearPool(bool isErase)
    {
      PgSqlProviderFactory2.Instance.ClearPool(isErase);
    }

    public static void ClearPool(PgSqlConnection connection)
    {
      PgSqlProviderFactory2.Instance.ClearPool(connection);
    }

    /// <summary>
    /// This method brings the server into line with FAutoCommit. When it is true, any tracked
    /// transaction is committed; when it is false, a transaction is begun if none is tracked. The
    /// first GetInternalConnection call throws before anything is sent if the connection is not
    /// open. Any failure is passed to HandleFatalError on the internal connection before it is
    /// rethrown.
    /// </summary>
    private void SyncAutoCommit()
    {
      GetInternalConnection();
      try
      {
        if (FAutoCommit)
        {
          if (FTransaction != null)
            Commit();
        }
        else if (FTransaction == null)
          BeginTransaction();
      }
      catch (Exception ex)
      {
        GetInternalConnection().HandleFatalError(ex);
        throw ex;
      }
    }

    protected override DbCommand CreateValidationCommand()
    {
      // The validation command always uses the extended protocol and the ValidationQuery from the
      // options.
      PgSqlCommand command = CreateCommand();
      command.SetUseExtendedProtocol(true);
      command.CommandText = Options.ValidationQuery;
      return command;
    }

    public new PgTransaction BeginTransaction()
    {
      return BeginTransaction(IsolationLevel.Unspecified);
    }

    public new PgTransaction BeginTransaction(IsolationLevel isolationLevel)
    {
      // The EnterTransaction(true) scope covers every retry. The loop ends only when the base call
      // succeeds or the failover manager answers Raise. Any other answer, including the Retry
      // default passed in, starts the transaction again.
      using (FailoverManager.EnterTransaction(true))
      {
        while (true)
        {
          try
          {
            return (PgTransaction)base.BeginTransaction(isolationLevel);
          }
          catch (Exception ex)
          {
            FailoverAction action = FailoverManager.HandleException(this, FailoverOperation.TransactionStart, FailoverAction.Retry, ex);
            if (action == FailoverAction.Raise)
              throw;
          }
        }
      }
    }

    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
    {
      // When a transaction is already tracked, it is returned as is and the requested isolation
      // level is not used.
      if (FTransaction != null)
        return FTransaction;
      return base.BeginDbTransaction(isolationLevel);
    }

    public int CommitTimeout
    {
      get { return FCommitTimeout; }
      set
      {
        // Zero is accepted and only negative values throw.
        if (value < 0)
          throw new ArgumentException(string.Format("Invalid CommitTimeout value {0}; the value must be >= 0.", value));
        FCommitTimeout = value;
      }
    }

    public void Commit()
    {
      // The open check runs before anything is traced or sent. The COMMIT then goes out with
      // CommitTimeout, between the before and after trace points.
      ConnectionStringHelper.CheckOpen(this);
      MonitorTrace.TraceConnectionClose(MonitorTracePoint.BeforeEvent, this);
      ExecuteTransactionEnd("COMMIT", CommitTimeout);
      MonitorTrace.TraceConnectionClose(MonitorTracePoint.AfterEvent, this);
    }

    public void Rollback()
    {
      ConnectionStringHelper.CheckOpen(this);
      MonitorTrace.TraceConnectionOpen(MonitorTracePoint.BeforeEvent, this);
      // Rollback passes a timeout of 0 rather than CommitTimeout.
      ExecuteTransactionEnd("ROLLBACK", 0);
      MonitorTrace.TraceConnectionOpen(MonitorTracePoint.AfterEvent, this);
    }

    /// <summary>
    /// The statement is sent as a one-off command inside a failover scope. On failure the steps run
    /// in this order: the exception is traced, the internal connection handles it as a fatal error,
    /// and the failover manager receives it as a TransactionEnd failure with Raise as the default.
    /// Then the Error event fires only for a PgSqlException, and the original exception is
    /// rethrown. The command is disposed in every case.
    /// </summary>
    private void ExecuteTransactionEnd(string sql, int timeout)
    {
      using (FailoverManager.Enter())
      {
        PgSqlCommand command = new PgSqlCommand(sql, this);
        command.CommandTimeout = timeout;
        try
        {
          command.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
          MonitorTrace.TraceException(ex, this);
          PostgreSqlConnection connection = GetInternalConnection();
          PgSqlException pgEx = ex as PgSqlException;
          connection.HandleFatalError(ex);
          FailoverManager.HandleException(this, FailoverOperation.TransactionEnd, FailoverAction.Raise, ex);
          if (pgEx != null)
            OnError(this, pgEx.ErrorData);
          throw;
        }
        finally
        {
          command.Dispose();
        }
      }
    }

    IDbCommand IDbConnection.CreateCommand()
    {
      // This explicit interface form returns the same command as CreateDbCommand, typed as
      // IDbCommand.
      return CreateDbCommand();
    }

    public PgSqlCommand CreateCommand()
    {
      return (PgSqlCommand)CreateDbCommand();
    }

    protected override DbCommand CreateDbCommand()
    {
      // Each new command gets the connection's defaults: the extended protocol from
      // UnpreparedExecute, CommandTimeout, and keep-connection-open from DefaultFetchAll. If
      // Options is not a PgSqlConnectionOptions, the command keeps the base defaults.
      PgSqlCommand cmd = (PgSqlCommand)base.CreateDbCommand();

      PgSqlConnectionOptions connectionOptions = Options as PgSqlConnectionOptions;
      if (connectionOptions != null)
      {
        cmd.SetUseExtendedProtocol(connectionOptions.UnpreparedExecute());
        cmd.CommandTimeout = connectionOptions.CommandTimeout();
        cmd.SetKeepConnectionOpen(connectionOptions.DefaultFetchAll());
      }

      return cmd;
    }

    /// <summary>
    /// Clones a connection object.
    /// </summary>
    /// <returns>Object that is a clone of the connection object and all its contents.</returns>
    public object Clone()
    {
      return new PgSqlConnection(this);
    }

    public bool Ping()
    {
      // GetInternalConnection throws on a closed connection, so Ping raises
      // InvalidOperationException there rather than returning false.
      PostgreSqlConnection connection = GetInternalConnection();
      if (connection != null)
        return connection.TryValidate();
      return false;
    }

    /// <summary>
    /// The connection string is rebuilt from the current one, with the current Password written in
    /// before the new key, and then assigned back. Because the ConnectionString setter clears the
    /// SSH, SSL and proxy caches, every call drops those cached objects.
    /// </summary>
    private void SetConnectionStringValue(string key, object value)
    {
      PgSqlConnectionStringBuilder builder = new PgSqlConnectionStringBuilder(ConnectionString);
      builder["Password"] = Password;
      builder[key] = value;
      ConnectionString = builder.ConnectionString;
    }

    protected override DbProviderFactory DbProviderFactory
    {
      // This returns PgSqlProviderFactory, not the PgSqlProviderFactory2 that the constructor
      // passes to the base class.
      get { return PgSqlProviderFactory.Instance; }
    }

    protected internal override bool HasActiveTransaction()
    {
      return FTransaction != null;
    }

    protected override bool IsFatalError(Exception e)
    {
      // Only a PgSqlException can be fatal, and PgSqlUtils.IsFatalError decides whether it is.
      PgSqlException pgEx = e as PgSqlException;
      return (pgEx != null && PgSqlUtils.IsFatalError(pgEx));
    }

    public override void Close()
    {
      // The listener is stopped and dropped before the base Close runs. The finally block makes
      // the base Close run even if Stop throws.
      try
      {
        if (FListener != null)
        {
          FListener.Stop();
          FListener = null;
        }
      }
      finally
      {
        base.Close();
      }
    }

    internal NotificationListener GetListener()
    {
      // One listener exists per connection and lasts until Close.
      if (FListener == null)
      {
        FListener = new NotificationListener(this);
      }
      return FListener;
    }

    #region Connection Properties

    public string UserId
    {
      get
      {
        // When Options is not a PgSqlConnectionOptions, the getter returns "". The other
        // option-backed getters use the same fallback.
        PgSqlConnectionOptions options = Options as PgSqlConnectionOptions;
        if (options == null)
          return "";
        return options.UserId();
      }
      set
      {
        // Assigning the current value does nothing. Otherwise the connection is closed before the
        // key is written, so the new value applies on the next Open. Password, Host, Unicode and
        // Charset follow the same pattern.
        if (UserId != value)
        {
          Close();
          SetConnectionStringValue("User Id", value);
        }
      }
    }

    public string Password
    {
      get
      {
        PgSqlConnectionOptions options = Options as PgSqlConnectionOptions;
        if (options == null)
          return "";
        return options.Password();
      }
      set
      {
        if (Password != value)
        {
          Close();
          SetConnectionStringValue("Password", value);
        }
      }
    }

    public string Host
    {
      get
      {
        PgSqlConnectionOptions options = Options as PgSqlConnectionOptions;
        if (options == null)
          return "";
        return options.Host();
      }
      set
      {
        if (Host != value)
        {
          Close();
          SetConnectionStringValue("Host", value);
        }
      }
    }

    public override string DataSource
    {
      // DataSource reports the Host value.
      get { return Host; }
    }

    public new string Database
    {
      get { return DatabaseValue; }
      set { DatabaseValue = value; }
    }

    public string Schema
    {
      get
      {
        // Outside design mode, while not closed, the server is asked for current_schema().
        // Otherwise the Initial Schema value from the options is returned.
        if (!DesignMode && State != ConnectionState.Closed)
          using (PgSqlCommand command = new PgSqlCommand("select current_schema()", this))
            return Convert.ToString(command.ExecuteScalar());
        PgSqlConnectionOptions options = Options as PgSqlConnectionOptions;
        if (options == null)
          return "";
        return options.Schema();
      }
      set
      {
        // The comparison reads Schema, so on an open connection it queries the server first.
        if (Schema != value)
        {
          // On an open connection, search_path is changed in place through a bound parameter,
          // without closing. For example, "sales" runs set_config('search_path', 'sales', false),
          // and false makes the setting last for the session rather than the current transaction.
          if (!DesignMode && State != ConnectionState.Closed)
          {
            using (DbCommand command = new PgSqlCommand("select set_config('search_path', :path, false)", this))
            {
              DbParameter parameter = command.CreateParameter();
              parameter.ParameterName = "path";
              parameter.Value = value;
              command.Parameters.Add(parameter);
              command.ExecuteNonQuery();
            }
            return;
          }
          // When closed, or in design mode, the value goes to the Initial Schema key instead.
          Close();
          SetConnectionStringValue("Initial Schema", value);
        }
      }
    }

    protected override string DatabaseValue
    {
      get
      {
        PostgreSqlConnection connection = InternalConnection as PostgreSqlConnection;
        if (connection != null)
          return connection.Host;
        PgSqlConnectionOptions options = Options as PgSqlConnectionOptions;
        if (options == null)
          return "";
        return options.Database();
      }
      set
      {
        if (Database != value)
        {
          // Unlike most setters, an open connection is closed, updated and reopened, so
          // ChangeDatabase leaves it open. A closed connection only gets the new Database key.
          if (State == ConnectionState.Open)
          {
            Close();
            SetConnectionStringValue("Database", value);
            Open();
            return;
          }
          SetConnectionStringValue("Database", value);
        }
      }
    }

    public int Port
    {
      get
      {
        PgSqlConnectionOptions options = Options as PgSqlConnectionOptions;
        // When options are unavailable, the getter falls back to 5432.
        if (options == null)
          return 5432;
        return options.Port();
      }
      set
      {
        if (Port != value)
        {
          Close();
          // Setting 5432 removes the Port key instead of writing it. For example, Port = 5432 on a
          // string holding Port=5433 leaves the string with no Port entry.
          if (value == 5432)
          {
            PgSqlConnectionStringBuilder builder = new PgSqlConnectionStringBuilder(ConnectionString);
            builder["Password"] = Password;
            builder.Remove("Port");
            ConnectionString = builder.ConnectionString;
            return;
          }
          SetConnectionStringValue("Port", value);
        }
      }
    }

    public new int ConnectionTimeout
    {
      get { return base.ConnectionTimeout; }
      set
      {
        // Unlike the other setters, this one does not call Close before writing the key.
        if (base.ConnectionTimeout != value)
          SetConnectionStringValue("Connection Timeout", value);
      }
    }

    protected override int ConnectionTimeoutValue
    {
      get
      {
        PgSqlConnectionOptions options = Options as PgSqlConnectionOptions;
        // When options are unavailable, the timeout falls back to 15.
        if (options == null)
          return 15;
        return options.ConnectionTimeout();
      }
    }

    public new string ServerVersion
    {
      get { return base.ServerVersion; }
    }

    public bool AutoCommit
    {
      get { return AutoCommitValue; }
      set { AutoCommitValue = value; }
    }

    internal bool AutoCommitValue
    {
      get { return FAutoCommit; }
      set
      {
        // Only a real change does anything. On an open connection it also runs SyncAutoCommit, so
        // setting false begins a transaction at once.
        if (FAutoCommit != value)
        {
          FAutoCommit = value;
          if (State == ConnectionState.Open)
            SyncAutoCommit();
        }
      }
    }

    public bool Unicode
    {
      get
      {
        PostgreSqlConnection connection = InternalConnection as PostgreSqlConnection;
        if (connection != null)
        {
          // While an internal connection is attached, the result comes from the server-reported
          // client encoding. "utf8" gives true because of ToUpper, while "UNICODE" gives false.
          if (connection.ClientEncoding.ToUpper() == "UTF8")
            return true;
          return false;
        }
        PgSqlConnectionOptions options = Options as PgSqlConnectionOptions;
        if (options == null)
          return false;
        return options.Unicode();
      }
      set
      {
        if (Unicode != value)
        {
          Close();
          SetConnectionStringValue("Unicode", value);
        }
      }
    }

    public string Charset
    {
      get
      {
        PostgreSqlConnection connection = InternalConnection as PostgreSqlConnection;
        // While attached, the getter reports the live client encoding rather than the Character
        // Set key.
        if (connection != null)
          return connection.ClientEncoding;
        PgSqlConnectionOptions options = Options as PgSqlConnectionOptions;
        if (options == null)
          return "";
        return options.CharacterSet();
      }
      set
      {
        if (Charset != value)
        {
          Close();
          SetConnectionStringValue("Character Set", value);
        }
      }
    }

    public ProtocolVersion Protocol
    {
      get
      {
        PostgreSqlConnection connection = InternalConnection as PostgreSqlConnection;
        // While attached, the getter reports the negotiated protocol level rather than the
        // configured one.
        if (connection != null)
          return connection.ProtocolLevel;
        PgSqlConnectionOptions options = Options as PgSqlConnectionOptions;
        if (options == null)
          return ProtocolVersion.Undefined;
        return options.Protocol();
      }
    }

    internal bool IsProtocol20
    {
      // This is a bitwise test: any protocol value without the Ver30 bit counts as protocol 2.0.
      get { return (Protocol & ProtocolVersion.Ver30) == 0; }
    }

    /// <summary>
    /// Gets or sets a string that contains the connection string for the database.
    /// </summary>
    public override string ConnectionString
    {
      get { return base.ConnectionString; }
      set
      {
        base.ConnectionString = value;
        // Clearing the three caches after the base assignment makes the option objects rebuild
        // from the new string on their next read.
        FSshTunnelOptions = null;
        FSslOptions = null;
        FProxyOptions = null;
      }
    }
    #endregion

    /// <summary>
    /// Gets a value indicating the state of the connection.
    /// </summary>
    public new ConnectionState State
    {
      get { return base.State; }
      // The setter forwards to the base SetState.
      set { base.SetState(value); }
    }

    internal void OnNotification(int processId, string channel, string payload)
    {
      // The handler is fetched from the Events list under its key object. Nothing happens when no
      // handler is attached.
      LogMessageEventHandler notificationHandler = (LogMessageEventHandler)Events[EventNotification];
      if (notificationHandler != null)
        notificationHandler(this, new NotificationEventArgs(processId, channel, payload));
    }

    internal void OnInfoMessage(Notice notice)
    {
      PgSqlInfoMessageEventHandler infoMessageEventHandler = (PgSqlInfoMessageEventHandler)Events[EventInfoMessage];
      if (infoMessageEventHandler != null)
        infoMessageEventHandler(this, new PgSqlInfoMessageEventArgs(notice));
    }

    internal void OnError(object sender, PgError error)
    {
      ConnectionErrorEventHandler errorHandler = (ConnectionErrorEventHandler)Events[EventError];
      if (errorHandler != null)
        errorHandler(sender, new PgSqlErrorEventArgs2(error));
    }

    internal void OnSchemaNotice(string catalog, string schema, string[] tableNames, string[] columnNames)
    {
      PgSqlSchemaEventArgs e = new PgSqlSchemaEventArgs(catalog, schema, tableNames, columnNames);
      // The event is copied to a local before the null check so that an unsubscribe between the
      // check and the call cannot null it.
      NoticeEventHandler handler = SchemaNotice;
      if (handler != null)
        handler(this, e);
    }

    internal void OnServerConnecting(string host, string user, int port, string algorithm, string source, string target, ref ConnectionContext context)
    {
      // Context is passed by ref. A handler may replace e.Context, and that value is written back
      // only when a handler was attached.
      ConnectionEventArgs e = new ConnectionEventArgs(host, user, port, algorithm, source, target, context);
      CopyProgressEventHandler handler = ServerConnecting;
      if (handler != null)
      {
        handler(this, e);
        context = e.Context;
      }
    }

    #region Events

    [ResourceKey("PgSqlConnection_InfoMessage")]
    public event PgSqlInfoMessageEventHandler InfoMessage
    {
      add { Events.AddHandler(EventInfoMessage, value); }
      remove { Events.RemoveHandler(EventInfoMessage, value); }
    }

    public event LogMessageEventHandler Notification
    {
      add { Events.AddHandler(EventNotification, value); }
      remove { Events.RemoveHandler(EventNotification, value); }
    }

    public event ConnectionErrorEventHandler Error
    {
      add { Events.AddHandler(EventError, value); }
      remove { Events.RemoveHandler(EventError, value); }
    }

    public event ConnectionLostEventHandler ConnectionLost
    {
      // The ConnectionLost add and remove accessors go through the inherited helpers rather than
      // the Events list.
      add { AddConnectionLostHandler(value); }
      remove { RemoveConnectionLostHandler(value); }
    }

    public event NoticeEventHandler SchemaNotice;

    public event CopyProgressEventHandler ServerConnecting;

    #endregion

    public override void ChangeDatabase(string databaseName)
    {
      // This goes through the Database setter, so an open connection is reopened on the new
      // database.
      Database = databaseName;
    }

    protected override void Reconnect()
    {
      // The internal connection is terminated first, if one is attached, and then Close and Open
      // run.
      PostgreSqlConnection connection = InternalConnection as PostgreSqlConnection;
      if (connection != null)
        connection.Terminate();
      Close();
      Open();
    }

    protected override void OnConnectionError(Exception e)
    {
      // Only a PgSqlException raises the Error event.
      PgSqlException pgEx = e as PgSqlException;
      if (pgEx != null)
        OnError(this, pgEx.ErrorData);
    }

    public bool LocalFailover
    {
      get { return LocalFailoverValue; }
      set { LocalFailoverValue = value; }
    }

    internal PgTransaction ActiveTransaction
    {
      get { return FTransaction; }
      set { FTransaction = value; }
    }

    #region SSH options

    public ClientCertificateOptions SshOptions
    {
      get
      {
        // The options object is built once from the parsed SSH options, or empty when options are
        // unavailable. It is subscribed to OnSshOptionChanged so later edits flow into the
        // connection string.
        if (FSshTunnelOptions == null)
        {
          PgSqlConnectionOptions options = Options as PgSqlConnectionOptions;
          if (options == null)
            FSshTunnelOptions = new ClientCertificateOptions();
          else
            FSshTunnelOptions = new ClientCertificateOptions(options.SshHost(), options.SshPort(), options.SshUser(), options.SshPassword(), options.SshCipherList(), options.SshPrivateKey(), options.SshPassphrase(), options.SshAuthenticationType(), options.SshHostKey(), options.SshStrictHostKeyChecking());
          FSshTunnelOptions.AddChangedHandler(new SshOptionsChangedHandler(OnSshOptionChanged));
        }
        return FSshTunnelOptions;
      }
      set
      {
        // Only a different instance triggers work. The old object is unsubscribed, the new one is
        // subscribed, and every SSH key is rewritten from it.
        if (!ReferenceEquals(FSshTunnelOptions, value))
        {
          if (FSshTunnelOptions != null)
            FSshTunnelOptions.RemoveChangedHandler(new SshOptionsChangedHandler(OnSshOptionChanged));
          if (value != null)
            value.AddChangedHandler(new SshOptionsChangedHandler(OnSshOptionChanged));
          FSshTunnelOptions = value;
          ApplySshOptions();
        }
      }
    }

    /// <summary>
    /// Each SetConnectionStringValue call clears FSshTunnelOptions through the ConnectionString
    /// setter. That is why the object is read into a local before the first write and handed to
    /// RestoreSshOptions at the end.
    /// </summary>
    private void ApplySshOptions()
    {
      Close();
      ClientCertificateOptions options = FSshTunnelOptions;
      // With no options object, the hosts, users and keys are written as empty strings, the port
      // as 22, the authentication type as Password and strict checking as false.
      SetConnectionStringValue("SSH Host", options == null ? string.Empty : options.GetSshHost());
      SetConnectionStringValue("SSH User", options == null ? string.Empty : options.GetSshUser());
      SetConnectionStringValue("SSH Port", options == null ? 22 : options.GetSshPort());
      SetConnectionStringValue("SSH Password", options == null ? string.Empty : options.GetSshPassword());
      SetConnectionStringValue("SSH Cipher List", options == null ? string.Empty : options.GetSshCipherList());
      SetConnectionStringValue("SSH Private Key", options == null ? string.Empty : options.GetSshPrivateKey());
      SetConnectionStringValue("SSH Passphrase", options == null ? string.Empty : options.GetSshPassphrase());
      SetConnectionStringValue("SSH Authentication Type", options == null ? SshAuthenticationType.Password : options.GetSshAuthenticationType());
      SetConnectionStringValue("SSH Host Key", options == null ? string.Empty : options.GetSshHostKey());
      SetConnectionStringValue("SSH Strict Host Key Checking", options != null && options.GetStrictHostKeyChecking());
      RestoreSshOptions(options);
    }

    /// <summary>
    /// A single changed key is written directly, using the same save-and-restore pattern as
    /// ApplySshOptions.
    /// </summary>
    private void OnSshOptionChanged(string key, object value)
    {
      Close();
      ClientCertificateOptions options = FSshTunnelOptions;
      SetConnectionStringValue(key, value);
      RestoreSshOptions(options);
    }

    private void RestoreSshOptions(ClientCertificateOptions options)
    {
      // A null object or one that IsDefault reports true for is cached again. Any other object is
      // uncached and unsubscribed, so the next read builds a fresh one from the string.
      if (options == null || options.IsDefault())
      {
        FSshTunnelOptions = options;
        return;
      }
      FSshTunnelOptions = null;
      options.RemoveChangedHandler(new SshOptionsChangedHandler(OnSshOptionChanged));
    }

    private void ResetSshOptions()
    {
      // Clearing the cache first makes ApplySshOptions write the null-object defaults.
      FSshTunnelOptions = null;
      ApplySshOptions();
    }

    private bool ShouldSerializeSshOptions()
    {
      // The result is the cached object's IsDefault value, or false when nothing is cached.
      if (FSshTunnelOptions != null)
        return FSshTunnelOptions.IsDefault();
      return false;
    }

    #endregion

    #region SSL options

    public ClientInfo SslOptions
    {
      get
      {
        // This follows the SSH options pattern, with IsEmpty used in place of IsDefault when
        // restoring.
        if (FSslOptions == null)
        {
          PgSqlConnectionOptions options = Options as PgSqlConnectionOptions;
          if (options == null)
            FSslOptions = new ClientInfo();
          else
            FSslOptions = new ClientInfo(options.SslCipherList(), options.SslCaCert(), options.SslCert(), options.SslKey(), options.SslMode(), options.SslTlsProtocol());
          FSslOptions.AddChangedHandler(new SslOptionsChangedHandler(OnSslOptionChanged));
        }
        return FSslOptions;
      }
      set
      {
        if (!ReferenceEquals(FSslOptions, value))
        {
          if (FSslOptions != null)
            FSslOptions.RemoveChangedHandler(new SslOptionsChangedHandler(OnSslOptionChanged));
          if (value != null)
            value.AddChangedHandler(new SslOptionsChangedHandler(OnSslOptionChanged));
          FSslOptions = value;
          ApplySslOptions();
        }
      }
    }

    private void ApplySslOptions()
    {
      Close();
      ClientInfo options = FSslOptions;
      // With no options object, SSLMode is written as Disable and the other SSL keys as empty
      // strings.
      SetConnectionStringValue("SSLMode", options == null ? SslMode.Disable : options.GetSslMode());
      SetConnectionStringValue("SSL Cipher List", options == null ? string.Empty : options.GetSslCipherList());
      SetConnectionStringValue("SSL CA Cert", options == null ? string.Empty : options.GetSslCaCert());
      SetConnectionStringValue("SSL Cert", options == null ? string.Empty : options.GetSslCert());
      SetConnectionStringValue("SSL Key", options == null ? string.Empty : options.GetSslKey());
      SetConnectionStringValue("SSL TLS Protocol", options == null ? string.Empty : options.GetSslTlsProtocol());
      RestoreSslOptions(options);
    }

    private void OnSslOptionChanged(string key, object value)
    {
      Close();
      ClientInfo options = FSslOptions;
      SetConnectionStringValue(key, value);
      RestoreSslOptions(options);
    }

    private void RestoreSslOptions(ClientInfo options)
    {
      if (options == null || options.IsEmpty())
      {
        FSslOptions = options;
        return;
      }
      FSslOptions = null;
      options.RemoveChangedHandler(new SslOptionsChangedHandler(OnSslOptionChanged));
    }

    private void ResetSslOptions()
    {
      FSslOptions = null;
      ApplySslOptions();
    }

    private bool ShouldSerializeSslOptions()
    {
      if (FSslOptions != null)
        return FSslOptions.IsEmpty();
      return false;
    }

    #endregion

    #region Proxy options

    public ProtocolLog ProxyOptions
    {
      get
      {
        // This follows the SSH options pattern for the proxy settings.
        if (FProxyOptions == null)
        {
          PgSqlConnectionOptions options = Options as PgSqlConnectionOptions;
          if (options != null)
            FProxyOptions = new ProtocolLog(options.ProxyHost(), options.ProxyPort(), options.ProxyUser(), options.ProxyPassword());
          else
            FProxyOptions = new ProtocolLog();
          FProxyOptions.AddChangedHandler(new ProxyOptionsChangedHandler(OnProxyOptionChanged));
        }
        return FProxyOptions;
      }
      set
      {
        if (!ReferenceEquals(FProxyOptions, value))
        {
          if (FProxyOptions != null)
            FProxyOptions.RemoveChangedHandler(new ProxyOptionsChangedHandler(OnProxyOptionChanged));
          if (value != null)
            value.AddChangedHandler(new ProxyOptionsChangedHandler(OnProxyOptionChanged));
          FProxyOptions = value;
          ApplyProxyOptions();
        }
      }
    }

    private void ApplyProxyOptions()
    {
      Close();
      ProtocolLog options = FProxyOptions;
      SetConnectionStringValue("Proxy Host", options == null ? string.Empty : options.GetHost());
      // With no options object, the proxy port is written as 3128 and the other proxy keys as
      // empty strings.
      SetConnectionStringValue("Proxy Port", options == null ? 3128 : options.GetPort());
      SetConnectionStringValue("Proxy User", options == null ? string.Empty : options.GetUser());
      SetConnectionStringValue("Proxy Password", options == null ? string.Empty : options.GetPassword());
      RestoreProxyOptions(options);
    }

    private void OnProxyOptionChanged(string key, object value)
    {
      Close();
      ProtocolLog options = FProxyOptions;
      SetConnectionStringValue(key, value);
      RestoreProxyOptions(options);
    }

    private void RestoreProxyOptions(ProtocolLog options)
    {
      if (options == null || options.IsDefault())
      {
        FProxyOptions = options;
        return;
      }
      FProxyOptions = null;
      options.RemoveChangedHandler(new ProxyOptionsChangedHandler(OnProxyOptionChanged));
    }

    private void ResetProxyOptions()
    {
      FProxyOptions = null;
      ApplyProxyOptions();
    }

    private bool ShouldSerializeProxyOptions()
    {
      if (FProxyOptions != null)
        return FProxyOptions.IsDefault();
      return false;
    }

    #endregion

    public string Name
    {
      get { return NameValue; }
      set { NameValue = value; }
    }

    public object Tag
    {
      get { return TagValue; }
      // The value is stored in the inherited TagValue.
      set { base.TagValue = value; }
    }
  }
}
