using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The provider's public connection, which no file holds; written from 097's callers (OracleQueue,
  /// OracleDatabase, OracleScript, OracleProviderFactory: new OracleConnection(connectionString), State,
  /// Open, Close, CreateCommand). Its connection string is read by LoginInfo. With 097 built, Open logs on
  /// through the direct-mode provider's OracleSession (OracleConnection.Session.cs); without it, Open
  /// connects the direct-mode wire (ConnectionContext) to the listener as OracleSession.Connect does for a
  /// server name, so an unreachable listener or a refusal is the provider's own OracleException, and after
  /// an accept closes the wire and says that the logon is not built.
  /// </summary>
  internal partial class OracleConnection : DbConnection, ICloneable
  {
    private string connectionString = string.Empty;
    private LoginInfo loginInfo = new LoginInfo(null);
    private ConnectionState state = ConnectionState.Closed;

    public OracleConnection()
    {
    }

    public OracleConnection(string connectionString)
    {
      ConnectionString = connectionString;
    }

    /// <summary>Read at once, so a string that can't be read is refused here.</summary>
    public override string ConnectionString
    {
      get { return connectionString; }
      set
      {
        if (state != ConnectionState.Closed)
          throw new InvalidOperationException("The connection string cannot be changed while the connection is open.");
        LoginInfo info = new LoginInfo(value);
        if (!Enum.IsDefined(typeof(OracleConnectMode), info.ConnectMode))
          throw new ArgumentException("Connect Mode");
        loginInfo = info;
        connectionString = value ?? string.Empty;
      }
    }

    internal LoginInfo GetLoginInfo()
    {
      return loginInfo;
    }

    public override int ConnectionTimeout
    {
      get { return loginInfo.ConnectionTimeout; }
    }

    public override string Database
    {
      get { return loginInfo.ServiceName.Length != 0 ? loginInfo.ServiceName : loginInfo.Sid; }
    }

    public override string DataSource
    {
      get { return loginInfo.Server; }
    }

    public override string ServerVersion
    {
      get { throw new InvalidOperationException("Connection must be opened."); }
    }

    internal void ConnectionMustBeOpen()
    {
      if (state != ConnectionState.Open)
        throw new InvalidOperationException("Connection must be opened.");
    }

    public override ConnectionState State
    {
      get { return state; }
    }

    private void ChangeState(ConnectionState value)
    {
      ConnectionState old = state;
      state = value;
      if (old != value)
        OnStateChange(new StateChangeEventArgs(old, value));
    }

    /// <summary>
    /// The listener's addresses, as OracleSession.Connect fills them for a server name: localhost when
    /// none is given, port 1521 unless another is, the service name before the SID and "orcl" without both.
    /// </summary>
    internal List<ConnectParams> GetAddresses()
    {
      ConnectParams address = new ConnectParams();
      address.Text1 = loginInfo.Server.Trim().Length == 0 ? "localhost" : loginInfo.Server.Trim();
      address.Text2 = loginInfo.Port == 0 ? "1521" : loginInfo.Port.ToString();
      address.Text3 = "";
      address.Text4 = "";
      address.Text5 = loginInfo.ServiceName.Trim();
      if (address.Text5.Length == 0)
        address.Text4 = loginInfo.Sid.Trim().Length != 0 ? loginInfo.Sid.Trim() : "orcl";
      return new List<ConnectParams> { address };
    }

    public override void Open()
    {
      if (state == ConnectionState.Open)
        return;
      ChangeState(ConnectionState.Connecting);
      bool opened = false;
      ConnectionContext wire = new ConnectionContext();
      try
      {
        OpenSession(ref opened);
        if (opened)
          return;
        wire.SetConnectTimeout(ConnectionTimeout);
        string user = loginInfo.UserId;
        wire.Connect(GetAddresses(), user.Length == 0 || user == "/");
      }
      finally
      {
        wire.Close();
        ChangeState(opened ? ConnectionState.Open : ConnectionState.Closed);
      }
      throw new NotSupportedException("The listener accepted; the logon (OracleSession) is not built yet.");
    }

    partial void OpenSession(ref bool opened);

    partial void CloseSession();

    public override void Close()
    {
      CloseSession();
      ChangeState(ConnectionState.Closed);
    }

    public override void ChangeDatabase(string databaseName)
    {
      throw new NotSupportedException();
    }

    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
    {
      if (state != ConnectionState.Open)
        throw new InvalidOperationException("Connection must be opened.");
      throw new NotSupportedException();
    }

    public new OracleCommand CreateCommand()
    {
      return new OracleCommand(string.Empty, this);
    }

    protected override DbCommand CreateDbCommand()
    {
      return CreateCommand();
    }

    public object Clone()
    {
      return new OracleConnection(connectionString);
    }
  }
}
