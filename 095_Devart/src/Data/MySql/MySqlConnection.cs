/*
 * Wraps a pooled MySQL connection with session access, transactions, charset and SQL-mode setup,
 * keep-alive pinging, multi-host failover and query cancellation. Open resets the failover state,
 * opens the base connection, then ConfigConnection runs the charset and sql_mode statements before
 * the keep-alive timer starts. Most settings live in the connection string: each setter closes the
 * connection, and SetConnectionParam rebuilds the string through the ConnectionString setter. That
 * setter re-parses any parenthesized host list and clears the cached SSH, SSL, proxy and HTTP
 * objects, which their Apply and On…Changed methods then restore. ReconnectSession, the keep-alive
 * timer and SetFailoverState all close and reopen through SimpleClose and SimpleOpen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Threading;

using Devart.Common;

namespace Devart.Data.MySql
{
  [
  DesignTimeVisible(true),
  ToolboxItem(true),
  TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design"),
  DesignerSerializer("Devart.Data.MySql.Design.MySqlConnectionSerializer, Devart.Data.MySql.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design"),
  Designer("Devart.Data.MySql.Design.MySqlConnectionDesigner, Devart.Data.MySql.Design"),
  ResourceDescription("MySqlConnection_Description")
  ]
  internal partial class MySqlConnection : LoaderHost, IDbConnection, IDisposable, ICloneable
  {
    #region Fields
    /// <summary>
    /// Cached settings objects, built lazily by their Get…Settings methods and set back to null by
    /// SetBaseConnectionString whenever the base connection string changes.
    /// </summary>
    private SslSettings sslSettings;
    private SshOptions sshOptions;
    private LoginInfo proxySettings;
    private HttpOptions httpOptions;
    /// <summary>
    /// Created by CreateAndStartTimer but not started there; OnKeepAliveStateChanged starts it when
    /// the session reports Idle and stops it otherwise.
    /// </summary>
    private System.Timers.Timer keepAliveTimer;
    /// <summary>
    /// Set only while TransferSession moves this connection's session to another connection; the
    /// base reads it through IsCopyInProgress.
    /// </summary>
    private bool copyInProgress;
    /// <summary>
    /// Set by KillRunningQuery after a KILL QUERY succeeds and cleared by FinishKilledQuery.
    /// </summary>
    private bool queryKilled;
    /// <summary>
    /// Failover flags set by SetFailoverState and cleared by ResetHostState; resetHostIndex makes
    /// SwitchHost restart at the first host, keepCurrentHost makes ReconnectSession stay on the
    /// current host.
    /// </summary>
    private bool resetHostIndex;
    private bool keepCurrentHost;
    /// <summary>
    /// Database captured by SimpleClose while open, so ReconnectSession can select it again after
    /// reopening; SimpleOpen clears it after a successful open.
    /// </summary>
    private string lastDatabase;
    /// <summary>
    /// When not null, BeginDbTransaction hands this back instead of starting a new transaction, and
    /// SetFailoverState will not switch hosts.
    /// </summary>
    internal LocalTransaction activeTransaction;
    private AuthEventHandler authHandler;
    private Messages requestHandler;
    /// <summary>
    /// Server thread id of the session, read in ConfigConnection; -1 until the first open
    /// completes. KillRunningQuery and TransferSession send it to the server.
    /// </summary>
    internal int connectionId = -1;

    // MultiHost
    private List<String> HostlyConnectionParams = new List<String>();
    /// <summary>
    /// Index into HostlyConnectionParams of the next host SwitchHost will use; entry 0 holds the
    /// full multi-host string, so real hosts start at 1.
    /// </summary>
    private int HostIndex = 1;
    #endregion

    #region Constructors
    /// <summary>
    /// Every instance parses its connection string with the shared MySqlOptionsParser.
    /// </summary>
    public MySqlConnection() : base(MySqlOptionsParser.Instance)
    {
    }

    public MySqlConnection(string connectionString) : this()
    {
      ConnectionString = connectionString;
    }

    /// <summary>
    /// Used by Clone to build a copy from an existing connection through the base copy constructor.
    /// </summary>
    internal MySqlConnection(MySqlConnection source) : base(source)
    {
    }
    #endregion

    #region Override methods
    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
    }

    /// <summary>
    /// Returns the open session or throws InvalidOperationException, so callers never get null back
    /// from it.
    /// </summary>
    internal MySqlConnectionImpl GetRequiredSession()
    {
      return GetSession(true);
    }

    /// <summary>
    /// The inner connection is a MySqlConnectionImpl only while open; otherwise the cast gives
    /// null, which is returned unless checkIsOpen asks for an exception.
    /// </summary>
    internal MySqlConnectionImpl GetSession(bool checkIsOpen)
    {
      MySqlConnectionImpl result = GetInnerConnection() as MySqlConnectionImpl;
      if (result == null && checkIsOpen)
        throw new InvalidOperationException(ErrorMessages.GetString("ConnMustOpen"));

      return result;
    }

    /// <summary>
    /// Gives the live session when open and this wrapper when closed, so a caller always gets an
    /// object tied to this connection.
    /// </summary>
    internal Object GetSessionOrConnection()
    {
      MySqlConnectionImpl result = GetInnerConnection() as MySqlConnectionImpl;
      if (result == null)
        return this;
      else
        return result;
    }

    /// <summary>
    /// Lets the open session handle a failure; does nothing when the connection is closed.
    /// </summary>
    internal void ReportSessionError(Exception ex)
    {
      MySqlConnectionImpl result = GetInnerConnection() as MySqlConnectionImpl;
      if (result != null)
        result.HandleSessionError(ex);
    }

    public LocalTransaction StartTransaction()
    {
      return StartTransactionWithLevel(IsolationLevel.Unspecified);
    }

    /// <summary>
    /// Keeps retrying BeginTransaction inside the connection monitor until it succeeds or the
    /// monitor answers Raise, in which case the original exception is rethrown. The loop has no
    /// count limit, so the monitor's answer alone decides when it ends.
    /// </summary>
    public LocalTransaction StartTransactionWithLevel(IsolationLevel isolationLevel)
    {
      LocalTransaction result;

      using (GetConnectionMonitor().Enter(true))
      {
        while (true)
        {
          try
          {
            result = (LocalTransaction)BeginTransaction(isolationLevel);
            break;
          }
          catch (Exception ex)
          {
            if (GetConnectionMonitor().SignalError(this, ExceptionGroup.CreateStatement,
               ExceptionAction.Retry, ex) == ExceptionAction.Raise)
              throw;
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Returns the existing active transaction when there is one, so nested begin calls share it
    /// rather than failing.
    /// </summary>
    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
    {
      if (activeTransaction != null)
        return activeTransaction;

      return base.BeginDbTransaction(isolationLevel);
    }

    /// <summary>
    /// Sends a plain COMMIT on this connection. A failure is logged, passed to the session,
    /// signalled to the monitor and to Error handlers, then rethrown; the AfterEvent trace is
    /// written only on success.
    /// </summary>
    public void CommitTransaction()
    {
      SqlStringHelper.CheckProvider((IDbConnection)this);
      CollectionFactory.TraceCommit(MonitorTracePoint.BeforeEvent, this);
      MySqlCommand cmd = new MySqlCommand("COMMIT", this);

      using (GetConnectionMonitor().Enter())
      {
        try
        {
          cmd.ExecuteNonQuery();
        }
        catch (Exception e)
        {
          CollectionFactory.LogException(e, this);
          ReportSessionError(e);
          GetConnectionMonitor().SignalError(this, ExceptionGroup.Transactions, ExceptionAction.Raise, e);
          RaiseErrorEvent(e);
          throw;
        }
        finally
        {
          cmd.Dispose();
        }
      }
      CollectionFactory.TraceCommit(MonitorTracePoint.AfterEvent, this);
    }

    /// <summary>
    /// Mirrors CommitTransaction with a ROLLBACK statement, with the same error reporting order and
    /// the AfterEvent trace only on success.
    /// </summary>
    public void RollbackTransaction()
    {
      SqlStringHelper.CheckProvider((IDbConnection)this);
      CollectionFactory.TraceRollback(MonitorTracePoint.BeforeEvent, this);
      MySqlCommand cmd = new MySqlCommand("ROLLBACK", this);

      using (GetConnectionMonitor().Enter())
      {
        try
        {
          cmd.ExecuteNonQuery();
        }
        catch (Exception e)
        {
          CollectionFactory.LogException(e, this);
          ReportSessionError(e);
          GetConnectionMonitor().SignalError(this, ExceptionGroup.Transactions, ExceptionAction.Raise, e);
          RaiseErrorEvent(e);
          throw;
        }
        finally
        {
          cmd.Dispose();
        }
      }
      CollectionFactory.TraceRollback(MonitorTracePoint.AfterEvent, this);
    }

    IDbCommand IDbConnection.CreateCommand()
    {
      return CreateDbCommand();
    }

    public MySqlCommand CreateMySqlCommand()
    {
      return (MySqlCommand)CreateDbCommand();
    }

    /// <summary>
    /// Gives each new command the default command timeout and the check-parameters option from the
    /// connection string; when the options are not MySqlOptions the base command is returned
    /// unchanged.
    /// </summary>
    protected override DbCommand CreateDbCommand()
    {
      MySqlCommand result = (MySqlCommand)base.CreateDbCommand();
      MySqlOptions options = GetConnectionOptions() as MySqlOptions;
      if (options != null)
      {
        result.CommandTimeout = options.GetDefaultCommandTimeout();
        result.SetResultPending(options.GetCheckParameters());
      }
      return result;
    }

    /// <summary>
    /// GetRequiredSession throws when the connection is closed, so this only validates an open
    /// session.
    /// </summary>
    internal void ClearSessionState()
    {
      if (GetRequiredSession() != null)
        GetRequiredSession().ValidateSession();
    }
    #endregion

    #region ICloneable Members
    public object Clone()
    {
      return new MySqlConnection(this);
    }
    #endregion

    #region Charset support

    /// <summary>
    /// Asks the open session whether the server still answers; GetRequiredSession throws rather
    /// than returning false when the connection is closed.
    /// </summary>
    public bool PingServer()
    {
      SqlStringHelper.CheckProvider((IDbConnection)this);
      MySqlConnectionImpl session = GetRequiredSession(); // check if connection is opened
      return session != null && session.CheckSessionAlive();
    }

    /// <summary>
    /// Chooses the session charset. Unicode sends SET NAMES UTF8. A Character Set of COMPATIBILITY
    /// sends nothing. AUTO uses the charset id from the handshake when it is nonzero, otherwise it
    /// reads the server variables. Any other name is sent as given. When no statement can be sent,
    /// the chosen charset must match the server's or a MySqlDetailedError is raised.
    /// </summary>
    private void SetCharsetNames()
    {
      string queryString = null;
      string charset = null;

      if (GetUnicode())
      {
        queryString = "SET NAMES UTF8";
        charset = "UTF8";
      }
      else if (GetCharacterSet() != String.Empty)
      {
        // Comparisons use ToUpper, so auto, Auto and AUTO all take the same branch.
        if (GetCharacterSet().ToUpper() == "COMPATIBILITY")
          return;
        else if (GetCharacterSet().ToUpper() == "AUTO")
        {
          bool charsetsEqual = true;
          // A charset id of zero means the handshake gave no usable id, so the server variables
          // are queried instead.
          if (GetProtocolHandler().GetCharsetId() == 0)
            charsetsEqual = GetCharsetVariables(out charset);
          else
          {
            GetProtocolHandler().SetEncoding(CharsetMap.GetEncodingById(GetProtocolHandler().GetCharsetId()));
            return;
          }

          // When client, connection and results charsets agree, no SET NAMES is needed; only the
          // local encoding is set, falling back to the default encoding if the name cannot be
          // mapped.
          if (charsetsEqual)
          {
            try
            {
              GetProtocolHandler().SetEncoding(CharsetMap.GetEncodingByName(charset));
            }
            catch
            {
              GetProtocolHandler().SetEncoding(EncodingHelper.DefaultEncoding);
            }
            return;
          }
          else
            queryString = String.Format("SET NAMES '{0}'", EscapeLiteral(charset));
        }
        else
        {
          charset = GetCharacterSet();
          // The name goes inside a quoted literal, so EscapeLiteral doubles quotes and backslashes
          // first.
          queryString = String.Format("SET NAMES '{0}'", EscapeLiteral(charset));
        }
      }

      // The version test is a string comparison: for example "05.07" is at least "04.01" because
      // the second character 5 sorts after 4. Older servers and cases with no statement or no
      // charset go to the checking branch below.
      if (!string.IsNullOrEmpty(queryString) && !string.IsNullOrEmpty(charset)
        && String.Compare(GetRequiredSession().ServerVersionString, "04.01") >= 0)
      {
        MySqlCommand cmd = new MySqlCommand(queryString, this);
        try
        {
          bool compatibleCharset = GetCharacterSet().ToUpper() == "COMPATIBILITY";

          cmd.ExecuteNonQuery();
          // The local encoding is switched only after the server has accepted SET NAMES, so a
          // failed statement leaves the old encoding in place.
          GetProtocolHandler().SetEncoding(CharsetMap.GetEncodingByName(charset));

          if (compatibleCharset)
            GetProtocolHandler().SetCharsetId(0);
        }
        finally
        {
          cmd.Dispose();
        }
      }
      else
      {
        if (GetCharacterSet().ToUpper() == "COMPATIBILITY")
          return;
        else if (GetCharacterSet() != String.Empty || GetUnicode())
        {
          // Without SET NAMES the server keeps its handshake charset, so the requested one must
          // equal it; SimpleOpen catches this MySqlDetailedError and closes the connection.
          string serverCharset = CharsetMap.GetCharsetNameForServer(GetProtocolHandler().GetServerCollationId(),
            global::Devart.Data.MySql.Devart.Data.MySql98838.CollationHelper.GetFlagValue(GetProtocolHandler().GetProtocolFlags()));
          if (charset.ToLower() != serverCharset.ToLower())
            throw new MySqlDetailedError(
              String.Format(ErrorMessages.GetString("InvalidCharsetException",
              charset.ToLower(), serverCharset.ToLower())),
              charset.ToLower(), serverCharset.ToLower());
        }
        else
          GetProtocolHandler().SetEncoding(EncodingHelper.DefaultEncoding);
      }
    }

    /// <summary>
    /// Doubles backslashes before quotes; in the other order the backslashes added for quotes would
    /// be doubled again. Example: a'b\c becomes a''b\\c.
    /// </summary>
    private static string EscapeLiteral(string value)
    {
      return value.Replace("\\", "\\\\").Replace("'", "''");
    }

    /// <summary>
    /// Runs after every successful base open. Charset setup is skipped for pooled connections whose
    /// pool options have Reset Connection on; sql_mode is set only when the option is non-empty;
    /// finally the server thread id is stored in connectionId.
    /// </summary>
    private void ConfigConnection()
    {
      if (GetPoolGroup() == null || !((MySqlOptions)GetPoolGroup().GetOptions()).GetResetConnection())
        SetCharsetNames();

      // Set SQL MODE value, if exist
      string sqlMode = ((MySqlOptions)GetConnectionOptions()).GetSqlMode();
      if (!String.IsNullOrEmpty(sqlMode))
      {
        using (MySqlCommand cmd = new MySqlCommand(
          String.Format("SET SESSION sql_mode = '{0}'", EscapeLiteral(sqlMode)),
          this))
        {
          cmd.ExecuteNonQuery();
        }
      }
      connectionId = GetRequiredSession().Session.GetThreadId();
    }

    /// <summary>
    /// Reads every character_set% variable into a table; a duplicate variable name would make
    /// Hashtable.Add throw. Servers below 4.1 have a single character_set variable, which is
    /// returned with true.
    /// </summary>
    private bool GetCharsetVariables(out string charset)
    {
      charset = string.Empty;
      Hashtable variables = new Hashtable();

      MySqlCommand cmd = new MySqlCommand(
        "SHOW VARIABLES LIKE 'character_set%'", this);

      using (MySqlDataReader reader = cmd.ExecuteReaderDefault())
      {
        while (reader.Read())
        {
          string key = reader.GetString(0);
          string value = reader.GetString(1);
          variables.Add(key, value);
        }
      }

      if (String.Compare(GetRequiredSession().ServerVersionString, "04.01") < 0)
      {
        if (variables.Contains("character_set") && variables["character_set"] != null)
          charset = variables["character_set"].ToString();

        return true;
      }

      object charsetClient = variables["character_set_client"];
      object charsetConnection = variables["character_set_connection"];
      object charsetResults = variables["character_set_results"];

      // True only when client, connection and results charsets are all present and equal, e.g. all
      // utf8mb4.
      if (charsetClient != null && charsetConnection != null && charsetResults != null &&
        charsetClient.ToString() == charsetConnection.ToString() &&
        charsetClient.ToString() == charsetResults.ToString())
      {
        charset = charsetClient.ToString();
        return true;
      }

      // Otherwise the first present value in the order client, connection, results is returned
      // with false, telling SetCharsetNames a SET NAMES is still needed.
      if (charsetClient != null)
        charset = charsetClient.ToString();
      else if (charsetConnection != null)
        charset = charsetConnection.ToString();
      else if (charsetResults != null)
        charset = charsetResults.ToString();

      return false;
    }
    #endregion

    #region Open
    /// <summary>
    /// A public Open on a multi-host connection starts failover from a clean state: index back to
    /// the first host and both flags cleared.
    /// </summary>
    public override void Open()
    {
      // MultiHost
      if (Hostly)
        ResetHostState();
      SimpleOpen();
    }

    /// <summary>
    /// Does nothing beyond the InfoMessage wiring when already open. On failure, a charset mismatch
    /// closes the half-opened base connection, other errors raise the Error event only when pooling
    /// is off, and the exception is always rethrown. The keep-alive timer starts only after a
    /// successful open.
    /// </summary>
    private void SimpleOpen()
    {
      if (State != ConnectionState.Open)
      {
        try
        {
          base.Open();

          ConfigConnection();
          lastDatabase = null;
        }
        catch (Exception ex)
        {
          if (ex is MySqlDetailedError)
            base.Close();
          else if (!IsPooling())
            RaiseErrorEvent(ex);

          throw;
        }

        CreateAndStartTimer();
      }
      // Info message and warning callbacks are attached to the new session only when InfoMessage
      // handlers were added before opening.
      if (Events[EventInfoMessage] != null)
      {
        GetRequiredSession().Session.Subscribe(new MySqlConnectionBase.InfoMessageCallback(OnInfoMessage));
        GetRequiredSession().Session.Subscribe(new MySqlConnectionBase.WarningCallback(ReadWarnings));
      }
    }
    #endregion

    #region Close
    public override void Close()
    {
      SimpleClose();
    }

    /// <summary>
    /// Stops the keep-alive timer first and records the current database while still open, so
    /// ReconnectSession can restore it.
    /// </summary>
    private void SimpleClose()
    {
      StopKeepAliveTimer();

      if (State == ConnectionState.Open)
        lastDatabase = GetCurrentDatabase();

      base.Close();
    }
    #endregion

    #region Properties, events

    public bool IsPooling()
    {
      return GetPooling();
    }

    public void SetPooling(bool value)
    {
      SetPoolingValue(value);
    }

    public void AttachSessionHandler(SessionEventHandler value)
    {
      AddSessionEventHandler(value);
    }

    public void DetachSessionHandler(SessionEventHandler value)
    {
      RemoveSessionEventHandler(value);
    }

    public static void DisableDefaultPooling()
    {
      SetDefaultPooling(false);
    }

    /// <summary>
    /// Clears every pool of the shared parser, passing cleanActive through; DisableDefaultPooling
    /// passes false.
    /// </summary>
    public static void SetDefaultPooling(bool cleanActive)
    {
      MySqlOptionsParser.Instance.ClearAllPools(cleanActive);
    }

    public static void RemoveFromPool(MySqlConnection connection)
    {
      MySqlOptionsParser.Instance.ClearPool(connection);
    }

    /// <summary>
    /// Throws InvalidOperationException through GetRequiredSession when the connection is closed.
    /// </summary>
    internal MySqlConnectionBase GetProtocolHandler()
    {
      return GetRequiredSession().Session;
    }

    /// <summary>
    /// Rewrites one connection-string key, copying the current password in explicitly first. The
    /// result goes through the ConnectionString setter, so cached settings objects are cleared, and
    /// on a multi-host connection the getter returns the full list string, whose reassignment
    /// re-parses the hosts and moves SwitchHost to the next entry.
    /// </summary>
    private void SetConnectionParam(string name, object value)
    {
      MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder(ConnectionString);
      builder["password"] = GetPassword();
      builder[name] = value;
      ConnectionString = builder.ConnectionString;
    }

    /// <summary>
    /// Moves the source connection's server session onto this open connection. If the source holds
    /// a live session it is invalidated, handed over and closed; otherwise only the source's stored
    /// thread id is sent. Any exception is swallowed, and the source is always closed with its copy
    /// flag cleared.
    /// </summary>
    public void TransferSession(MySqlConnection source)
    {
      try
      {
        source.copyInProgress = true;
        MySqlConnectionImpl sourceSession = source.GetSession(false);
        if (sourceSession != null)
        {
          sourceSession.Invalidate();
          GetRequiredSession().TransferSession(sourceSession);
          sourceSession.CloseSession();
        }
        else
          GetRequiredSession().SendSessionId(source.connectionId);
      }
      catch
      {
      }
      finally
      {
        source.copyInProgress = false;
        source.Close();
      }
    }

    protected override DbProviderFactory DbProviderFactory
    {
      get
      {
        return MySqlProviderFactory.Instance;
      }
    }

    #region Connection properties
    /// <summary>
    /// Getters in this region read the parsed MySqlOptions and fall back to a fixed default when
    /// the options are not MySqlOptions, here the empty string.
    /// </summary>
    public string GetUserId()
    {
      MySqlOptions options = GetConnectionOptions() as MySqlOptions;
      if (options == null)
        return "";

      return options.GetUserId();
    }

    /// <summary>
    /// Setters in this region do nothing when the value is unchanged; otherwise they close the
    /// connection before rewriting the key, so the new value applies on the next Open.
    /// </summary>
    public void SetUserId(string value)
    {
      if (GetUserId() != value)
      {
        Close();
        SetConnectionParam("User Id", value);
      }
    }

    public string GetUserName()
    {
      return GetUserId();
    }

    public void SetUserName(string value)
    {
      SetUserId(value);
    }

    public string GetPassword()
    {
      MySqlOptions options = GetConnectionOptions() as MySqlOptions;
      if (options == null)
        return "";

      return options.GetPassword();
    }

    public void SetPassword(string value)
    {
      if (GetPassword() != value)
      {
        Close();
        SetConnectionParam("Password", value);
      }
    }

    public string GetHost()
    {
      return GetHostValue();
    }

    public void SetHost(string value)
    {
      if (GetHost() != value)
      {
        Close();
        SetConnectionParam("Host", value);
      }
    }

    /// <summary>
    /// For a multi-host connection this returns the Host key of the full string, i.e. the whole
    /// parenthesized list, not the host currently in use.
    /// </summary>
    private string GetHostValue()
    {
      if (Hostly) // Then show full Host
      {
        MySqlConnectionStringBuilder tempOptions = new MySqlConnectionStringBuilder(ConnectionString);
        return tempOptions.Host;
      }
      // Then show only one Host
      MySqlOptions options = GetConnectionOptions() as MySqlOptions;
      if (options == null)
        return "";

      return options.GetHost();
    }

    public bool GetEmbedded()
    {
      MySqlOptions options = GetConnectionOptions() as MySqlOptions;
      if (options == null)
        return false;

      return options.GetEmbedded();
    }

    public void SetEmbedded(bool value)
    {
      if (GetEmbedded() != value)
      {
        Close();
        SetConnectionParam("Embedded", value);
      }
    }

    /// <summary>
    /// Defaults to true when no MySqlOptions are available, unlike the other boolean getters here.
    /// </summary>
    public bool GetDirect()
    {
      MySqlOptions options = GetConnectionOptions() as MySqlOptions;
      if (options == null)
        return true;

      return options.GetDirect();
    }

    public void SetDirect(bool value)
    {
      if (GetDirect() != value)
      {
        Close();
        SetConnectionParam("Direct", value);
      }
    }

    public bool GetCompress()
    {
      MySqlOptions options = GetConnectionOptions() as MySqlOptions;
      if (options == null)
        return false;

      return options.GetCompress();
    }

    public void SetCompress(bool value)
    {
      if (GetCompress() != value)
      {
        Close();
        SetConnectionParam("Compress", value);
      }
    }

    public MySqlProtocol GetProtocol()
    {
      MySqlOptions options = GetConnectionOptions() as MySqlOptions;
      if (options == null)
        return MySqlProtocol.Tcp;

      return options.GetProtocol();
    }

    public void SetProtocol(MySqlProtocol value)
    {
      if (GetProtocol() != value)
      {
        Close();
        SetConnectionParam("Protocol", value);
      }
    }

    public int GetPort()
    {
      return GetPortValue();
    }

    public void SetPort(int value)
    {
      if (GetPort() != value)
      {
        Close();
        SetConnectionParam("Port", value);
      }
    }

    /// <summary>
    /// Like GetHostValue, a multi-host connection reports the Port key of the full string rather
    /// than the port of the current host; without options the default is 3306.
    /// </summary>
    private int GetPortValue()
    {
      if (Hostly)
      {
        MySqlConnectionStringBuilder tempOptions = new MySqlConnectionStringBuilder(ConnectionString);
        return tempOptions.Port;
      }
      MySqlOptions options = GetConnectionOptions() as MySqlOptions;
      if (options == null)
        return 3306;

      return options.GetPort();
    }

    /// <summary>
    /// An open session's charset wins over the option: utf8 or utf8mb3 gives true, any other
    /// non-empty name gives false even if Unicode=true was requested.
    /// </summary>
    public bool GetUnicode()
    {
      MySqlConnectionImpl session = GetInnerConnection() as MySqlConnectionImpl;
      string charsetName;
      if (session != null)
      {
        charsetName = session.CharacterSet;
        if (charsetName != String.Empty)
          return charsetName == "utf8" || charsetName == "utf8mb3";
      }
      MySqlOptions options = GetConnectionOptions() as MySqlOptions;
      if (options == null)
        return false;

      return options.GetUnicode();
    }

    public void SetUnicode(bool value)
    {
      if (GetUnicode() != value)
      {
        Close();
        SetConnectionParam("Unicode", value);
      }
    }

    /// <summary>
    /// Prefers the charset reported by an open session, falling back to the Character Set option.
    /// </summary>
    public string GetCharacterSet()
    {
      MySqlConnectionImpl session = GetInnerConnection() as MySqlConnectionImpl;
      if (session != null && session.CharacterSet != String.Empty)
        return session.CharacterSet;

      MySqlOptions options = GetConnectionOptions() as MySqlOptions;
      if (options == null)
        return "";

      return options.GetCharacterSet();
    }

    public void SetCharacterSet(string value)
    {
      if (GetCharacterSet() != value)
      {
        Close();
        SetConnectionParam("Character Set", value);
      }
    }

    /// <summary>
    /// Returns the fixed "4.1" when the connection is closed or the session has no protocol
    /// handler.
    /// </summary>
    public string GetEffectiveServerVersion()
    {
      if (!(GetInnerConnection() is ClosedInnerConnection) && GetRequiredSession().Session != null)
        return GetRequiredSession().Session.GetCompatibleVersion();

      return "4.1";
    }

    /// <summary>
    /// Returns the session's ServerUserName; throws through GetRequiredSession when closed.
    /// </summary>
    public string GetServerStatus()
    {
      return GetRequiredSession().ServerUserName;
    }

    /// <summary>
    /// Returns the session's ServerAddress when open and an empty string otherwise.
    /// </summary>
    public string GetServerInfo()
    {
      if (State == ConnectionState.Open)
        return GetRequiredSession().ServerAddress;
      else
        return "";
    }

    /// <summary>
    /// Closed connections report the default encoding, so callers never need a session to get an
    /// encoding.
    /// </summary>
    internal Encoding GetEncoding()
    {
      if (State == ConnectionState.Open)
        return GetProtocolHandler().GetEncoding();
      else
        return EncodingHelper.DefaultEncoding;
    }

    /// <summary>
    /// If switching fails with a connection-level error, the session is told and the connection
    /// closed so the next use reconnects; every error is rethrown.
    /// </summary>
    public override void ChangeDatabase(string value)
    {
      try
      {
        base.ChangeDatabase(value);
      }
      catch (MySqlException ex)
      {
        if (IsRecoverableException(ex))
        {
          ReportSessionError(ex);
          Close();
        }
        throw;
      }
    }
    #endregion

    #region Events
    internal void RaiseAuthEvent(string scriptText, string destinationFile, string[] errorList, string[] warningList)
    {
      AuthEventArgs args = new AuthEventArgs(scriptText, destinationFile, errorList, warningList);
      if (authHandler != null)
        authHandler(this, args);
    }

    /// <summary>
    /// The handler may change the request data; it is copied back into data only when a handler
    /// ran, so with no handler the caller's value is left as it was.
    /// </summary>
    internal void RaiseRequestEvent(string logDateTime, string threadId, int eventType, string statement, string schemaName, string clientHost, ref RequestData data)
    {
      RequestEventArgs args = new RequestEventArgs(logDateTime, threadId, eventType, statement, schemaName, clientHost, data);
      if (requestHandler != null)
      {
        requestHandler(this, args);
        data = args.GetData();
      }
    }

    // Information messages
    private void OnInfoMessage(string message)
    {
      // Server info messages carry no code here, so 0 is used.
      MySqlInfoMessageEventArgs args = new MySqlInfoMessageEventArgs();
      args.Code = 0;
      args.Message = message;

      ((MySqlInfoMessageEventHandler)Events[EventInfoMessage])(this, args);
    }

    /// <summary>
    /// Called by the session with a flag; only when it is true does this run SHOW WARNINGS and
    /// raise InfoMessage once per row, using 0 and an empty message for columns not found.
    /// </summary>
    private void ReadWarnings(bool infoMsg)
    {
      if (infoMsg && GetProtocolHandler() != null)
      {
        MySqlCommand cmd = new MySqlCommand("show warnings", this);
        using (IDataReader reader = cmd.ExecuteReaderDefault())
        {
          while (reader.Read())
          {
            MySqlInfoMessageEventArgs args = new MySqlInfoMessageEventArgs();
            int ordinal = reader.GetOrdinal("Code");
            args.Code = ordinal == -1 ? 0 : reader.GetInt32(ordinal);
            ordinal = reader.GetOrdinal("Message");
            args.Message = ordinal == -1 ? string.Empty : reader.GetString(ordinal);

            ((MySqlInfoMessageEventHandler)Events[EventInfoMessage])(this, args);
          }
        }
      }
    }

    /// <summary>
    /// MySqlException errors pass their server error code and SQLSTATE; any other exception is
    /// reported with code -1 and an empty state.
    /// </summary>
    internal void RaiseErrorEvent(Exception exception)
    {
      if (Events[EventError] != null)
      {
        if (exception is MySqlException)
        {
          ((ErrorEventHandler)Events[EventError])(this, new ErrorEventArgs(((MySqlException)exception).GetErrorCode(), exception.Message, ((MySqlException)exception).GetSqlState()));
          return;
        }
        ((ErrorEventHandler)Events[EventError])(this, new ErrorEventArgs(-1, exception.Message, string.Empty));
      }
    }

    [ResourceDescription("DbConnection_InfoMessage")]
    public event MySqlInfoMessageEventHandler InfoMessage
    {
      // The session callbacks are attached only for the first handler and only while open;
      // handlers added while closed are wired up by SimpleOpen.
      add
      {
        if (Events[EventInfoMessage] == null && GetInnerConnection() is MySqlConnectionImpl)
        {
          GetRequiredSession().Session.Subscribe(new MySqlConnectionBase.InfoMessageCallback(OnInfoMessage));
          GetRequiredSession().Session.Subscribe(new MySqlConnectionBase.WarningCallback(ReadWarnings));
        }
        Events.AddHandler(EventInfoMessage, value);
      }
      // The callbacks are detached once the last handler is removed while the connection is open.
      remove
      {
        Events.RemoveHandler(EventInfoMessage, value);
        if (Events[EventInfoMessage] == null && GetInnerConnection() is MySqlConnectionImpl)
        {
          GetRequiredSession().Session.Unsubscribe(new MySqlConnectionBase.InfoMessageCallback(OnInfoMessage));
          GetRequiredSession().Session.Unsubscribe(new MySqlConnectionBase.WarningCallback(ReadWarnings));
        }
      }
    }

    public void AddErrorHandler(ErrorEventHandler value)
    {
      Events.AddHandler(EventError, value);
    }

    public void RemoveErrorHandler(ErrorEventHandler value)
    {
      Events.RemoveHandler(EventError, value);
    }

    /// <summary>
    /// Lock-free add: combines against a snapshot and retries with CompareExchange until no other
    /// thread changed the field in between, so concurrent adds are not lost.
    /// </summary>
    public void AddAuthHandler(AuthEventHandler value)
    {
      AuthEventHandler authHandler_tmp = this.authHandler;
      AuthEventHandler authHandler_tmp2;
      do
      {
        authHandler_tmp2 = authHandler_tmp;
        AuthEventHandler authHandler_tmp3 = (AuthEventHandler)Delegate.Combine(authHandler_tmp2, value);
        authHandler_tmp = Interlocked.CompareExchange<AuthEventHandler>(ref this.authHandler, authHandler_tmp3, authHandler_tmp2);
      }
      while (authHandler_tmp != authHandler_tmp2);
    }

    /// <summary>
    /// Same compare-and-swap retry as AddAuthHandler, removing the delegate instead.
    /// </summary>
    public void RemoveAuthHandler(AuthEventHandler value)
    {
      AuthEventHandler authHandler_tmp = this.authHandler;
      AuthEventHandler authHandler_tmp2;
      do
      {
        authHandler_tmp2 = authHandler_tmp;
        AuthEventHandler authHandler_tmp3 = (AuthEventHandler)Delegate.Remove(authHandler_tmp2, value);
        authHandler_tmp = Interlocked.CompareExchange<AuthEventHandler>(ref this.authHandler, authHandler_tmp3, authHandler_tmp2);
      }
      while (authHandler_tmp != authHandler_tmp2);
    }

    /// <summary>
    /// Same compare-and-swap pattern for the request handler chain.
    /// </summary>
    public void AddRequestHandler(Messages value)
    {
      Messages requestHandler_tmp = this.requestHandler;
      Messages requestHandler_tmp2;
      do
      {
        requestHandler_tmp2 = requestHandler_tmp;
        Messages requestHandler_tmp3 = (Messages)Delegate.Combine(requestHandler_tmp2, value);
        requestHandler_tmp = Interlocked.CompareExchange<Messages>(ref this.requestHandler, requestHandler_tmp3, requestHandler_tmp2);
      }
      while (requestHandler_tmp != requestHandler_tmp2);
    }

    public void RemoveRequestHandler(Messages value)
    {
      Messages requestHandler_tmp = this.requestHandler;
      Messages requestHandler_tmp2;
      do
      {
        requestHandler_tmp2 = requestHandler_tmp;
        Messages requestHandler_tmp3 = (Messages)Delegate.Remove(requestHandler_tmp2, value);
        requestHandler_tmp = Interlocked.CompareExchange<Messages>(ref this.requestHandler, requestHandler_tmp3, requestHandler_tmp2);
      }
      while (requestHandler_tmp != requestHandler_tmp2);
    }
    #endregion

    #region ADO.Net properties
    /// <summary>
    /// With a host list, the getter returns entry 0, the string as the user wrote it, rather than
    /// the single-host string given to the base. The setter parses hosts first; for a list it
    /// applies the next host's string through SwitchHost instead of the raw value.
    /// </summary>
    public override string ConnectionString
    {
      get
      {
        if (HostlyConnectionParams.Count > 0)
          return HostlyConnectionParams[0];

        return base.ConnectionString;
      }
      set
      {
        ParseHosts(value);
        if (Hostly)
        {
          SwitchHost(false);
          return;
        }
        SetBaseConnectionString(value);
      }
    }

    /// <summary>
    /// Any new base string invalidates the cached SSH, SSL, proxy and HTTP objects so their getters
    /// rebuild them from the new options.
    /// </summary>
    private void SetBaseConnectionString(string value)
    {
      base.ConnectionString = value;
      sshOptions = null;
      sslSettings = null;
      proxySettings = null;
      httpOptions = null;
    }

    public new int ConnectionTimeout
    {
      get
      {
        return base.ConnectionTimeout;
      }
    }

    /// <summary>
    /// Unlike the other setters, this rewrites the key without closing the connection first.
    /// </summary>
    public void SetConnectionTimeout(int value)
    {
      if (ConnectionTimeout != value)
        SetConnectionParam("Connection Timeout", value);
    }

    public int GetPingInterval()
    {
      MySqlOptions options = GetConnectionOptions() as MySqlOptions;
      if (options == null)
        return 0;

      return options.GetPingInterval();
    }

    public void SetPingInterval(int value)
    {
      if (GetPingInterval() != value)
      {
        Close();
        SetConnectionParam("Ping Interval", value);
      }
    }

    /// <summary>
    /// Falls back to 15 when no MySqlOptions are available.
    /// </summary>
    protected override int GetConnectTimeout()
    {
      MySqlOptions options = GetConnectionOptions() as MySqlOptions;
      if (options == null)
        return 15;

      return options.GetConnectionTimeout();
    }

    protected override string GetDataSource()
    {
      return GetHost();
    }

    protected override void SetDataSource(string value)
    {
      SetHost(value);
    }

    /// <summary>
    /// While open, the database actually selected on the server is returned; when closed, the
    /// Database option.
    /// </summary>
    protected override string GetCurrentDatabase()
    {
      MySqlConnectionImpl session = GetInnerConnection() as MySqlConnectionImpl;
      if (session != null)
        return session.SelectedDatabase;

      MySqlOptions options = GetConnectionOptions() as MySqlOptions;
      if (options == null)
        return "";

      return options.GetDatabase();
    }

    /// <summary>
    /// When open, the change is made by closing, rewriting the Database key and reopening, so the
    /// new database is selected during ConfigConnection's open.
    /// </summary>
    protected override void SetCurrentDatabase(string value)
    {
      if (Database != value)
      {
        if (State == ConnectionState.Open)
        {
          Close();
          SetConnectionParam("Database", value);
          Open();
          return;
        }
        SetConnectionParam("Database", value);
      }
    }

    public new string Database
    {
      get
      {
        return GetCurrentDatabase();
      }
    }

    public void SetDatabaseName(string value)
    {
      SetCurrentDatabase(value);
    }

    public string GetBaseServerVersion()
    {
      return base.ServerVersion;
    }

    public new ConnectionState State
    {
      get
      {
        return base.State;
      }
    }

    public void SetConnectionState(ConnectionState state)
    {
      base.SetState(state);
    }
    #endregion

    #region SSH options
    /// <summary>
    /// Built once from the options and cached, with a change handler attached so later edits to the
    /// returned object are written back to the connection string.
    /// </summary>
    public SshOptions GetSshSettings()
    {
      if (sshOptions == null)
      {
        MySqlOptions options = GetConnectionOptions() as MySqlOptions;
        if (options == null)
          sshOptions = new SshOptions();
        else
          sshOptions = new SshOptions(options.GetSshHost(), options.GetSshPort(), options.GetSshUser(), options.GetSshPassword(),
            options.GetSshCipherList(), options.GetSshPrivateKey(), options.GetSshPassphrase(), options.GetSshAuthenticationType(),
            options.GetSshHostKey(), options.GetSshStrictHostKeyChecking());
        sshOptions.AddChangedHandler(new SshOptionCallback(OnSshOptionChanged));
      }
      return sshOptions;
    }

    /// <summary>
    /// Moves the change handler from the old object to the new one before writing all SSH keys
    /// through ApplySshOptions.
    /// </summary>
    public void SetSshSettings(SshOptions value)
    {
      if (!ReferenceEquals(sshOptions, value))
      {
        if (sshOptions != null)
          sshOptions.RemoveChangedHandler(new SshOptionCallback(OnSshOptionChanged));
        if (value != null)
          value.AddChangedHandler(new SshOptionCallback(OnSshOptionChanged));
        sshOptions = value;
        ApplySshOptions();
      }
    }

    /// <summary>
    /// Each SetConnectionParam call clears sshOptions through SetBaseConnectionString, so the
    /// object is kept in a local and put back at the end. A null object resets every key to its
    /// default, e.g. port 22. An object that is not IsAssigned is dropped and loses its handler.
    /// </summary>
    private void ApplySshOptions()
    {
      Close();

      SshOptions optionsTmp = sshOptions;
      SetConnectionParam("SSH Host", optionsTmp == null ? string.Empty : optionsTmp.GetHost());
      SetConnectionParam("SSH User", optionsTmp == null ? string.Empty : optionsTmp.GetUser());
      SetConnectionParam("SSH Port", optionsTmp == null ? 22 : optionsTmp.GetPort());
      SetConnectionParam("SSH Password", optionsTmp == null ? string.Empty : optionsTmp.GetPassword());
      SetConnectionParam("SSH Cipher List", optionsTmp == null ? string.Empty : optionsTmp.GetCipherList());
      SetConnectionParam("SSH Private Key", optionsTmp == null ? string.Empty : optionsTmp.GetPrivateKey());
      SetConnectionParam("SSH Passphrase", optionsTmp == null ? string.Empty : optionsTmp.GetPassphrase());
      SetConnectionParam("SSH Authentication Type", optionsTmp == null ? SshAuthenticationType.Password : optionsTmp.GetAuthenticationType());
      SetConnectionParam("SSH Host Key", optionsTmp == null ? string.Empty : optionsTmp.GetHostKey());
      SetConnectionParam("SSH Strict Host Key Checking", optionsTmp != null && optionsTmp.GetStrictHostKeyChecking());

      if (optionsTmp == null || optionsTmp.IsAssigned())
      {
        sshOptions = optionsTmp;
        return;
      }
      sshOptions = null;
      optionsTmp.RemoveChangedHandler(new SshOptionCallback(OnSshOptionChanged));
    }

    /// <summary>
    /// Writes the single changed key; the local copy survives the clearing done by
    /// SetConnectionParam and is put back only if still null or assigned.
    /// </summary>
    private void OnSshOptionChanged(string name, object value)
    {
      Close();

      SshOptions optionsTmp = sshOptions;

      SetConnectionParam(name, value);

      if (optionsTmp == null || optionsTmp.IsAssigned())
      {
        sshOptions = optionsTmp;
        return;
      }
      sshOptions = null;
      optionsTmp.RemoveChangedHandler(new SshOptionCallback(OnSshOptionChanged));
    }
    #endregion

    #region SSL options
    /// <summary>
    /// Built once from the SSL options and cached, with a change handler attached so edits write
    /// back to the connection string.
    /// </summary>
    public SslSettings GetSslSettings()
    {
      if (sslSettings == null)
      {
        MySqlOptions options = GetConnectionOptions() as MySqlOptions;
        if (options == null)
          sslSettings = new SslSettings();
        else
          sslSettings = new SslSettings(options.GetSslCipherList(), options.GetSslCACert(), options.GetSslCert(),
            options.GetSslKey(), options.GetSslTlsProtocol());
        sslSettings.AddChangedHandler(new SslOptionCallback(OnSslOptionChanged));
      }
      return sslSettings;
    }

    public void SetSslSettings(SslSettings value)
    {
      if (!ReferenceEquals(sslSettings, value))
      {
        if (sslSettings != null)
          sslSettings.RemoveChangedHandler(new SslOptionCallback(OnSslOptionChanged));
        if (value != null)
          value.AddChangedHandler(new SslOptionCallback(OnSslOptionChanged));
        sslSettings = value;
        ApplySslOptions();
      }
    }

    /// <summary>
    /// Same restore pattern as ApplySshOptions: the field is cleared by each key write, then
    /// restored from the local copy or dropped when no longer assigned.
    /// </summary>
    private void ApplySslOptions()
    {
      Close();

      SslSettings settingsTmp = sslSettings;
      SetConnectionParam("SSL Cipher List", settingsTmp == null ? string.Empty : settingsTmp.GetCipherList());
      SetConnectionParam("SSL CA Cert", settingsTmp == null ? string.Empty : settingsTmp.GetCACert());
      SetConnectionParam("SSL Cert", settingsTmp == null ? string.Empty : settingsTmp.GetCert());
      SetConnectionParam("SSL Key", settingsTmp == null ? string.Empty : settingsTmp.GetKey());
      SetConnectionParam("SSL TLS Protocol", settingsTmp == null ? string.Empty : settingsTmp.GetTlsProtocol());

      if (settingsTmp == null || settingsTmp.IsAssigned())
      {
        sslSettings = settingsTmp;
        return;
      }
      sslSettings = null;
      settingsTmp.RemoveChangedHandler(new SslOptionCallback(OnSslOptionChanged));
    }

    /// <summary>
    /// Writes one changed SSL key and then keeps or drops the cached object as in ApplySslOptions.
    /// </summary>
    private void OnSslOptionChanged(string name, object value)
    {
      Close();

      SslSettings settingsTmp = sslSettings;

      SetConnectionParam(name, value);

      if (settingsTmp == null || settingsTmp.IsAssigned())
      {
        sslSettings = settingsTmp;
        return;
      }
      sslSettings = null;
      settingsTmp.RemoveChangedHandler(new SslOptionCallback(OnSslOptionChanged));
    }
    #endregion

    #region Proxy options
    /// <summary>
    /// Built once from the proxy options, or empty without options, and watched for changes.
    /// </summary>
    public LoginInfo GetProxySettings()
    {
      if (proxySettings == null)
      {
        MySqlOptions options = GetConnectionOptions() as MySqlOptions;
        if (options != null)
          proxySettings = new LoginInfo(options.GetProxyHost(), options.GetProxyPort(), options.GetProxyUser(), options.GetProxyPassword());
        else
          proxySettings = new LoginInfo();
        proxySettings.AddChangedHandler(new LoginInfoCallback(OnProxyOptionChanged));
      }
      return proxySettings;
    }

    public void SetProxySettings(LoginInfo value)
    {
      if (!ReferenceEquals(proxySettings, value))
      {
        if (proxySettings != null)
          proxySettings.RemoveChangedHandler(new LoginInfoCallback(OnProxyOptionChanged));
        if (value != null)
          value.AddChangedHandler(new LoginInfoCallback(OnProxyOptionChanged));
        proxySettings = value;
        ApplyProxyOptions();
      }
    }

    /// <summary>
    /// Writes the four proxy keys, defaulting the port to 3128 when the object is null, then
    /// restores or drops the cached object as in the SSH case.
    /// </summary>
    private void ApplyProxyOptions()
    {
      Close();

      LoginInfo proxyTmp = proxySettings;
      SetConnectionParam("Proxy Host", proxyTmp == null ? string.Empty : proxyTmp.GetHost());
      SetConnectionParam("Proxy Port", proxyTmp == null ? 3128 : proxyTmp.GetPort());
      SetConnectionParam("Proxy User", proxyTmp == null ? string.Empty : proxyTmp.GetUser());
      SetConnectionParam("Proxy Password", proxyTmp == null ? string.Empty : proxyTmp.GetPassword());

      if (proxyTmp == null || proxyTmp.IsAssigned())
      {
        proxySettings = proxyTmp;
        return;
      }
      proxySettings = null;
      proxyTmp.RemoveChangedHandler(new LoginInfoCallback(OnProxyOptionChanged));
    }

    /// <summary>
    /// Writes one changed proxy key and keeps the cached object only if it is null or still
    /// assigned.
    /// </summary>
    private void OnProxyOptionChanged(string name, object value)
    {
      Close();

      LoginInfo proxyTmp = proxySettings;

      SetConnectionParam(name, value);

      if (proxyTmp == null || proxyTmp.IsAssigned())
      {
        proxySettings = proxyTmp;
        return;
      }
      proxySettings = null;
      proxyTmp.RemoveChangedHandler(new LoginInfoCallback(OnProxyOptionChanged));
    }
    #endregion

    #region HTTP options
    /// <summary>
    /// Built once from the HTTP tunnel options, or with defaults without options, and watched for
    /// changes.
    /// </summary>
    public HttpOptions GetHttpSettings()
    {
      if (httpOptions == null)
      {
        MySqlOptions options = GetConnectionOptions() as MySqlOptions;
        if (options != null)
          httpOptions = new HttpOptions(options.GetHttpUrl(), options.GetHttpUser(), options.GetHttpPassword(), options.GetHttpHost(),
            options.GetHttpPort(), options.GetHttpMaxConnectionAge(), options.GetHttpStrictContentLength(),
            options.GetHttpContentLength(), options.GetHttpKeepAlive(), options.GetHttpBase64());
        else
          httpOptions = new HttpOptions();
        httpOptions.AddChangedHandler(new HttpOptionCallback(OnHttpOptionChanged));
      }
      return httpOptions;
    }

    public void SetHttpSettings(HttpOptions value)
    {
      if (!ReferenceEquals(httpOptions, value))
      {
        if (httpOptions != null)
          httpOptions.RemoveChangedHandler(new HttpOptionCallback(OnHttpOptionChanged));
        if (value != null)
          value.AddChangedHandler(new HttpOptionCallback(OnHttpOptionChanged));
        httpOptions = value;
        ApplyHttpOptions();
      }
    }

    /// <summary>
    /// Writes all HTTP keys; a null object gives port 8888, max age 300, content length 65536, keep
    /// alive 1, strict content length true and Base64 false. The cached object is then restored or
    /// dropped as in the other Apply methods.
    /// </summary>
    private void ApplyHttpOptions()
    {
      Close();

      HttpOptions httpTmp = httpOptions;
      SetConnectionParam("HTTP Url", httpTmp == null ? string.Empty : httpTmp.GetUrl());
      SetConnectionParam("HTTP User", httpTmp == null ? string.Empty : httpTmp.GetUser());
      SetConnectionParam("HTTP Password", httpTmp == null ? string.Empty : httpTmp.GetPassword());
      SetConnectionParam("HTTP Base64", httpTmp != null && httpTmp.GetBase64());
      SetConnectionParam("HTTP Host", httpTmp == null ? string.Empty : httpTmp.GetHost());
      SetConnectionParam("HTTP Port", httpTmp == null ? 8888 : httpTmp.GetPort());
      SetConnectionParam("HTTP Max Connection Age", httpTmp == null ? 300 : httpTmp.GetMaxConnectionAge());
      SetConnectionParam("HTTP Strict Content Length", httpTmp == null || httpTmp.GetStrictContentLength());
      SetConnectionParam("HTTP Content Length", httpTmp == null ? 65536 : httpTmp.GetContentLength());
      SetConnectionParam("HTTP Keep Alive", httpTmp == null ? 1 : httpTmp.GetKeepAlive());

      if (httpTmp == null || httpTmp.IsAssigned())
      {
        httpOptions = httpTmp;
        return;
      }
      httpOptions = null;
      httpTmp.RemoveChangedHandler(new HttpOptionCallback(OnHttpOptionChanged));
    }

    /// <summary>
    /// Writes one changed HTTP key, then restores or drops the cached object.
    /// </summary>
    private void OnHttpOptionChanged(string name, object value)
    {
      Close();

      HttpOptions httpTmp = httpOptions;

      SetConnectionParam(name, value);

      if (httpTmp == null || httpTmp.IsAssigned())
      {
        httpOptions = httpTmp;
        return;
      }
      httpOptions = null;
      httpTmp.RemoveChangedHandler(new HttpOptionCallback(OnHttpOptionChanged));
    }
    #endregion

    #endregion

    #region Keep Alive Timer
    /// <summary>
    /// Ping Interval 0 disables keep-alive; -1 uses the server's wait or interactive timeout, and a
    /// result of 0 also disables it. Seconds are turned into milliseconds, e.g. -1 with
    /// wait_timeout 28800 gives 28,800,000. The timer starts later, when the session reports Idle.
    /// </summary>
    private void CreateAndStartTimer()
    {
      int interval = GetPingInterval();
      if (interval == 0)
        return;
      if (interval == -1)
        interval = GetWaitTimeout();
      if (interval == 0)
        return;
      interval = interval * 1000;

      MySqlConnectionBase session = GetActiveSession();
      if (session == null)
        return;
      session.Subscribe(new MySqlConnectionBase.KeepAliveCallback(OnKeepAliveStateChanged));

      keepAliveTimer = new System.Timers.Timer(interval);
      keepAliveTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnKeepAliveTimer);
      session.CheckAlive();
    }

    /// <summary>
    /// Returns early when there is no open session, leaving any existing timer untouched; otherwise
    /// detaches the state callback and disposes the timer.
    /// </summary>
    private void StopKeepAliveTimer()
    {
      MySqlConnectionBase session = GetActiveSession();
      if (session == null)
        return;
      session.Unsubscribe(new MySqlConnectionBase.KeepAliveCallback(OnKeepAliveStateChanged));

      if (keepAliveTimer != null)
      {
        keepAliveTimer.Stop();
        keepAliveTimer.Close();
        keepAliveTimer = null;
      }
    }

    private MySqlConnectionBase GetActiveSession()
    {
      MySqlConnectionImpl session = GetInnerConnection() as MySqlConnectionImpl;
      if (session == null)
        return null;

      return session.Session;
    }

    /// <summary>
    /// Drops the broken session, closes (recording the database), moves to the next host unless the
    /// failover state keeps the current one, points the string at the last database if it differs,
    /// and opens again, which also restarts the keep-alive timer.
    /// </summary>
    protected override void ReconnectSession()
    {
      MySqlConnectionImpl session = GetInnerConnection() as MySqlConnectionImpl;
      if (session != null)
        session.Invalidate();

      SimpleClose();
      if (Hostly)
        SwitchHost(keepCurrentHost);
      if (!string.IsNullOrEmpty(lastDatabase) && GetCurrentDatabase() != lastDatabase)
        SetCurrentDatabase(lastDatabase);
      SimpleOpen();
    }

    protected override void HandleException(Exception ex)
    {
      RaiseErrorEvent(ex);
    }

    protected override bool IsCopyInProgress()
    {
      return copyInProgress;
    }

    /// <summary>
    /// Reads wait_timeout, or interactive_timeout when the Interactive option is set, in seconds.
    /// Returns 0 when closed, when the query fails, or when the row name differs, which turns
    /// keep-alive off.
    /// </summary>
    private int GetWaitTimeout()
    {
      bool isInteractive = false;

      MySqlOptions options = GetConnectionOptions() as MySqlOptions;
      if (options != null)
        isInteractive = options.GetInteractive();

      if (State != ConnectionState.Open)
        return 0;

      try
      {
        MySqlCommand cmd = new MySqlCommand(
          isInteractive ?
          "SHOW VARIABLES LIKE 'interactive_timeout'" :
          "SHOW VARIABLES LIKE 'wait_timeout'",
          this);

        using (MySqlDataReader reader = cmd.ExecuteReaderDefault())
        {
          if (reader.Read())
          {
            if (reader.GetString(0).ToLower() ==
              (isInteractive ? "interactive_timeout" : "wait_timeout"))
              return reader.GetInt32(1);
          }
        }
      }
      catch
      {
        return 0; // Do not calculate the timeout
      }

      return 0;
    }

    /// <summary>
    /// Runs the timer only while the session is idle, so pings never overlap a running command.
    /// </summary>
    private void OnKeepAliveStateChanged(RowStatus status)
    {
      if (status == RowStatus.Idle)
      {
        keepAliveTimer.Start();
        return;
      }
      keepAliveTimer.Stop();
    }

    /// <summary>
    /// Runs on a timer thread and locks this connection. The state callback is detached so the ping
    /// itself does not restart the timer, and the command timeout is set to 5 for the check. On
    /// failure ReconnectSession starts a fresh timer; on success the old timeout, callback and
    /// timer are restored.
    /// </summary>
    private void OnKeepAliveTimer(object sender, System.Timers.ElapsedEventArgs e)
    {
      lock (this)
      {
        keepAliveTimer.Stop();

        GetProtocolHandler().Unsubscribe(new MySqlConnectionBase.KeepAliveCallback(OnKeepAliveStateChanged));
        int timeOut = GetProtocolHandler().GetCommandTimeout();
        GetProtocolHandler().SetCommandTimeout(5); // For check alive - set Timeout
        if (!GetProtocolHandler().CheckAlive())
        {
          ReconnectSession();
          return;
        }
        GetProtocolHandler().SetCommandTimeout(timeOut); // For check alive - unset Timeout

        GetProtocolHandler().Subscribe(new MySqlConnectionBase.KeepAliveCallback(OnKeepAliveStateChanged));
        keepAliveTimer.Start();
      }
    }
    #endregion

    protected internal override bool HasActiveTransaction()
    {
      return activeTransaction != null;
    }

    /// <summary>
    /// Only MySqlException errors classed as connection errors count as recoverable; every other
    /// exception gives false.
    /// </summary>
    protected override bool IsRecoverableException(Exception exception)
    {
      MySqlException error = exception as MySqlException;
      if (error != null && MySqlErrorInfo.IsConnectionError(error))
        return true;

      return false;
    }

    #region MultiHost
    /// <summary>
    /// True when the Host key was a parenthesized list, i.e. ParseHosts filled
    /// HostlyConnectionParams.
    /// </summary>
    private bool Hostly
    {
      get
      {
        return HostlyConnectionParams.Count > 0;
      }
    }

    /// <summary>
    /// Ignored for single-host connections and while a transaction is active. A reset request is
    /// ignored when a reset is already pending. Unless keepHost is set, the connection is closed,
    /// moved to the next host and reopened at once.
    /// </summary>
    internal void SetFailoverState(bool keepHost, bool resetIndex)
    {
      if (!Hostly)
        return;
      if (activeTransaction != null)
        return;

      keepCurrentHost = keepHost;
      if (resetHostIndex && resetIndex)
        return;

      resetHostIndex = resetIndex;
      if (!keepHost)
      {
        SimpleClose();
        SwitchHost(keepHost);
        SimpleOpen();
      }
    }

    /// <summary>
    /// Recognizes a Host of the form (a,b:3307) of at least three characters. Entry 0 keeps the
    /// full string; each non-empty item adds a copy with that host and its port, or the Port key
    /// when none is given. Example with Port 3306: [full, a:3306, b:3307]. A non-numeric port makes
    /// int.Parse throw.
    /// </summary>
    private void ParseHosts(string connectionString)
    {
      MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder(connectionString);
      string host = builder.Host.Trim();
      HostlyConnectionParams = new List<String>();
      if (host.Length >= 3 && host[0] == '(' && host[host.Length - 1] == ')')
      {
        HostlyConnectionParams.Add(builder.ConnectionString);
        int defaultPort = builder.Port;
        host = host.Substring(1, host.Length - 2);
        string[] hosts = host.Split(new char[] { ',' });
        int colonIndex = -1;
        int port = 0;
        foreach (string item in hosts)
        {
          if (item != string.Empty)
          {
            colonIndex = item.IndexOf(':');
            if (colonIndex == -1)
            {
              port = defaultPort;
              builder.Host = item.Trim();
            }
            else
            {
              port = int.Parse(item.Substring(colonIndex + 1).Trim());
              builder.Host = item.Substring(0, colonIndex).Trim();
            }
            builder.Port = port;
            HostlyConnectionParams.Add(builder.ConnectionString);
          }
        }
      }
    }

    private void ResetHostState()
    {
      resetHostIndex = false;
      keepCurrentHost = false;
      HostIndex = 1;
    }

    /// <summary>
    /// Cycles through entries 1..Count-1 and never uses entry 0. With three entries: index 1 uses a
    /// and moves to 2, then b and 3, then 3 equals Count so it wraps to 1. A pending reset also
    /// restarts at 1.
    /// </summary>
    private void SwitchHost(bool keepHost)
    {
      if (keepHost)
        return;

      if (resetHostIndex || HostIndex == HostlyConnectionParams.Count)
        HostIndex = 1;

      SetBaseConnectionString(HostlyConnectionParams[HostIndex]);
      HostIndex++;
    }
    #endregion

    #region Query cancellation
    /// <summary>
    /// Only for servers reporting version 50000 or higher. Opens a separate non-pooled,
    /// non-enlisted connection with this connection's options and sends KILL QUERY for
    /// connectionId; any failure is swallowed and leaves queryKilled unset.
    /// </summary>
    internal void KillRunningQuery()
    {
      MySqlConnectionImpl session = GetSession(false);
      if (session == null)
        return;

      if (session.ServerVersionNumber >= 50000)
      {
        try
        {
          MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder(GetConnectionOptions().ToConnectionString(false));
          builder.Pooling = false;
          builder.Enlist = false;
          using (MySqlConnection connection = new MySqlConnection(builder.ConnectionString))
          {
            connection.Open();
            new MySqlCommand("KILL QUERY " + connectionId, connection).ExecuteNonQuery();
            queryKilled = true;
          }
        }
        catch
        {
        }
      }
    }

    /// <summary>
    /// After a successful kill, clears the flag and runs one statement on this connection,
    /// discarding its result and any exception.
    /// </summary>
    internal void FinishKilledQuery()
    {
      MySqlConnectionImpl session = GetSession(false);
      if (session == null)
        return;

      if (queryKilled && session.ServerVersionNumber >= 50000)
      {
        queryKilled = false;
        MySqlCommand cmd = new MySqlCommand("SELECT * FROM fake_table LIMIT 0", this);
        try
        {
          cmd.ExecuteNonQuery();
        }
        catch
        {
        }
      }
    }
    #endregion

    public string GetInstanceName()
    {
      return GetInstanceNameValue();
    }

    public void SetInstanceName(string value)
    {
      SetInstanceNameValue(value);
    }

    public object GetUserData()
    {
      return GetUserDataValue();
    }

    public void SetUserData(object value)
    {
      base.SetUserDataValue(value);
    }

    /// <summary>
    /// Keys for the InfoMessage and Error handlers in the component's Events list, shared by all
    /// instances.
    /// </summary>
    private static readonly object EventInfoMessage = new object();
    private static readonly object EventError = new object();
  }
}
