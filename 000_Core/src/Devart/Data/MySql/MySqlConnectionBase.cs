using System;
using System.Data;
using System.Text;
using Devart.Common;

namespace Devart.Data.MySql
{
  /// <summary>
  /// A session with a MySQL server: what the protocol session (ProtocolSession) and the native
  /// client sessions share. It keeps the session's state (Ready, rows pending, broken, closed, ...)
  /// and tells the subscribers of it, of the server's notes and of its warnings. The protocol
  /// session names its members by letter, the connection and the readers by name; the named ones
  /// here answer through the others.
  /// </summary>
  internal abstract class MySqlConnectionBase
  {
    /// <summary>The server version from which the native client's bind records are extended.</summary>
    public const int ExtendedProtocolVersion = 50003;

    public delegate void InfoMessageCallback(string message);
    public delegate void WarningCallback(bool infoMessage);
    public delegate void KeepAliveCallback(RowStatus status);

    public readonly object syncRoot = new object();

    /// <summary>Rows the last statement changed (-1: none).</summary>
    protected long cal;
    /// <summary>Rows of the last result set read whole.</summary>
    protected long cam;
    /// <summary>Prepared statements waiting to be closed.</summary>
    protected int cak;
    /// <summary>The server's id of the session's thread.</summary>
    protected int caj;
    /// <summary>The current database.</summary>
    protected string can = string.Empty;
    protected int openStatementCount;

    private RowStatus status;
    private string userName = string.Empty;
    private int warningCount;
    private bool binary16AsGuid;
    private bool tinyOneAsBoolean = true;
    private bool char36AsGuid;
    private bool allowUserVariables;
    private bool ignorePrepare;
    private bool foundRows;
    private InfoMessageCallback infoMessage;
    private WarningCallback warning;
    private KeepAliveCallback keepAlive;

    #region State

    /// <summary>Sets the session's state and tells the keep-alive subscribers.</summary>
    protected void a(RowStatus value)
    {
      status = value;
      KeepAliveCallback handler = keepAlive;
      if (handler != null)
        handler(value);
    }

    protected RowStatus i()
    {
      return status;
    }

    public RowStatus GetStatus() { return status; }
    public void SetStatus(RowStatus value) { a(value); }
    public RowStatus GetRowStatus() { return status; }
    public void SetRowStatus(RowStatus value) { a(value); }

    /// <summary>
    /// Checks that a command may be sent: not while rows of a result wait to be read (2014,
    /// commands out of sync), not on a broken or closed session (2013).
    /// </summary>
    protected void f()
    {
      switch (status)
      {
        case RowStatus.b:
        case RowStatus.c:
          throw new MySqlError(2014);
        case RowStatus.d:
        case RowStatus.f:
        case RowStatus.Detached:
          throw new MySqlError(2013);
      }
    }

    public void CheckReady()
    {
      f();
    }

    /// <summary>Marks the session broken; it is not used again.</summary>
    public void Invalidate()
    {
      a(RowStatus.d);
    }

    /// <summary>Leaves the session without telling the server (its connection is taken over or killed).</summary>
    public virtual void Abandon()
    {
      ProtocolSession protocol = this as ProtocolSession;
      if (protocol != null)
        protocol.PacketStream.a();
      a(RowStatus.f);
    }

    #endregion

    #region Warnings and notes

    /// <summary>The warning count of the last OK or EOF packet; a count above 0 tells the warning subscribers.</summary>
    protected void a(int warnings)
    {
      warningCount = warnings;
      WarningCallback handler = warning;
      if (warnings > 0 && handler != null)
        handler(true);
    }

    public int GetWarningCount()
    {
      return warningCount;
    }

    /// <summary>Tells the note subscribers of a note of the server.</summary>
    protected void OnInfoMessage(string message)
    {
      InfoMessageCallback handler = infoMessage;
      if (handler != null && !string.IsNullOrEmpty(message))
        handler(message);
    }

    public void Subscribe(Delegate handler)
    {
      if (handler is InfoMessageCallback)
        infoMessage += (InfoMessageCallback)handler;
      else if (handler is WarningCallback)
        warning += (WarningCallback)handler;
      else if (handler is KeepAliveCallback)
        keepAlive += (KeepAliveCallback)handler;
    }

    public void Unsubscribe(Delegate handler)
    {
      if (handler is InfoMessageCallback)
        infoMessage -= (InfoMessageCallback)handler;
      else if (handler is WarningCallback)
        warning -= (WarningCallback)handler;
      else if (handler is KeepAliveCallback)
        keepAlive -= (KeepAliveCallback)handler;
    }

    #endregion

    #region Options of the result columns and statements

    /// <summary>Whether BINARY(16) columns are read as GUIDs.</summary>
    public bool k() { return binary16AsGuid; }
    /// <summary>Whether TINYINT(1) columns are read as booleans.</summary>
    protected bool m() { return tinyOneAsBoolean; }
    /// <summary>Whether CHAR(36) columns are read as GUIDs.</summary>
    public bool l() { return char36AsGuid; }
    /// <summary>The read timeout for the transport, in seconds.</summary>
    protected int n() { return SessionId(); }
    /// <summary>The encoding the transport starts with.</summary>
    protected Encoding o() { return GetEncoding(); }

    public void SetAllowUserVariables(bool value) { allowUserVariables = value; }
    public bool GetAllowUserVariables() { return allowUserVariables; }
    public void SetIgnorePrepare(bool value) { ignorePrepare = value; }
    public bool GetIgnorePrepare() { return ignorePrepare; }
    public void SetFoundRows(bool value) { foundRows = value; }
    public bool GetFoundRows() { return foundRows; }

    #endregion

    #region The session's commands

    public abstract void Connect(string host, string user, string password, string database, int port, string pipeOrSocket, int clientFlags, SshOptions ssh, SslSettings ssl, LoginInfo proxy, global::Devart.Common.ConnectionOptions options, HttpTunnelOptions httpTunnel, int flags);

    public abstract void Disconnect();

    /// <summary>Kills the server's thread of the given id (COM_PROCESS_KILL).</summary>
    public abstract void SendInt32Command(int value);

    public abstract void ClearServerFlag();

    /// <summary>Reads the response of a command (its OK packet or what remains of its rows).</summary>
    public abstract void ReadResponse(byte[] buffer, bool ignoreErrors);

    /// <summary>Reads and drops what remains of the results of the last command.</summary>
    public virtual void DrainResults(bool ignoreErrors)
    {
      if (status == RowStatus.b || status == RowStatus.c || status == RowStatus.e)
        a(RowStatus.a);
    }

    public abstract void ChangeDatabase(string database);

    public abstract bool Ping();

    public abstract ResultSetBase CreateStatement(byte[] sql, int length);

    public abstract ResultSetBaseType ExecuteQuery(byte[] sql, int length, bool buffered, string text);

    public abstract void ReleaseStatement(ResultSetBase statement);

    public virtual void RegisterStatement(ResultSetBase statement)
    {
    }

    protected abstract void CloseStatements();

    public abstract void ResetConnection(string user, string password, string database);

    public abstract void ApplyCollation(string collation);

    public abstract long LastInsertId();

    public abstract string InfoMessage();

    public abstract int ThreadId();

    public abstract string ServerVersionText();

    public abstract string ProtocolVersion();

    public abstract string ServerVersion2();

    public abstract string Statistics();

    public abstract string DataSource();

    /// <summary>The command timeout, in seconds.</summary>
    public abstract int SessionId();

    public abstract void SetSessionId(int value);

    public abstract void SetTransport(TransportType value);

    public abstract void SetCompressed(bool value);

    public abstract void SetTimeout(int value);

    public abstract bool HasMoreResults();

    public abstract Encoding GetEncoding();

    public abstract void SetEncoding(Encoding value);

    public abstract int GetCharsetId();

    public abstract void SetCharsetId(int value);

    public abstract int ServerCharsetId();

    #endregion

    #region The same under the names the connection and the readers use

    public void Close() { Disconnect(); }
    public void KillProcess(int threadId) { SendInt32Command(threadId); }
    public int GetSessionId() { return ThreadId(); }
    public int GetThreadId() { return ThreadId(); }
    public void SelectDatabase(string database) { ChangeDatabase(database); }
    public string GetDatabase() { return can; }
    public string GetServerVersion() { return ServerVersionText(); }
    /// <summary>Whether the session's strings go to the server as UTF-8 (the loader then sends a Guid as its bytes).</summary>
    public virtual bool CanEncodeStringsAsUTF8() { return GetEncoding() is UTF8Encoding; }
    /// <summary>Whether the server (5.0 or later) takes a Guid as its text form.</summary>
    public virtual bool CanWriteSqlGuid5x() { return int.Parse(ServerVersionText().Split('.')[0]) >= 5; }
    public string GetServerInfo() { return ServerVersionText(); }
    public string GetProtocolFlags() { return ServerVersionText(); }
    public string GetDatabaseInfo() { return ServerVersion2(); }
    public string GetCompatibleVersion() { return ServerVersion2(); }
    public string GetHostInfo() { return DataSource(); }
    public int GetServerCollationId() { return ServerCharsetId(); }
    public long GetAffectedRows() { return cal; }
    public bool CheckAlive() { return Ping(); }
    public void Flush() { DrainResults(true); }
    public void ReadResult(bool ignoreErrors) { ReadResponse(null, ignoreErrors); }
    /// <summary>Sends a statement and reads its reply; rows it gives are dropped.</summary>
    public void SendCommand(byte[] sql, int length, bool buffered, string text)
    {
      ResultSetBaseType rows = ExecuteQuery(sql, length, buffered, text);
      if (rows != null)
        rows.Dispose();
    }
    /// <summary>The user the session signed in as.</summary>
    public string GetUserName() { return userName; }
    public void SetUserName(string value) { userName = value ?? string.Empty; }
    /// <summary>Closed once the session is closed; open before.</summary>
    public ConnectionState State
    {
      get { return status == RowStatus.Closed ? ConnectionState.Closed : ConnectionState.Open; }
    }
    public void SetCommandTimeout(int seconds) { SetSessionId(seconds); }
    public int GetCommandTimeout() { return SessionId(); }

    #endregion
  }
}
