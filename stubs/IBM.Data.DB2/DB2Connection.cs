// Stand-in for IBM.Data.DB2.DB2Connection (IBM's DB2 client). No DB2 server can be had here, so
// Open refuses as the client does for a server it cannot reach (SQL30081N, SQLSTATE 08001); what
// needs an open connection refuses while it is closed.
using System;
using System.Data;
using System.Data.Common;

namespace IBM.Data.DB2
{
  public delegate void DB2InfoMessageEventHandler(object sender, DB2InfoMessageEventArgs e);

  public class DB2InfoMessageEventArgs : EventArgs
  {
    public DB2InfoMessageEventArgs(DB2ErrorCollection errors) { Errors = errors; }
    public DB2ErrorCollection Errors { get; }
    public string Message => Errors.Count > 0 ? Errors[0].Message : string.Empty;
  }

  public class DB2Connection : DbConnection
  {
    private string connectionString = string.Empty;

    public DB2Connection() { }
    public DB2Connection(string connectionString) { ConnectionString = connectionString; }

    public event DB2InfoMessageEventHandler InfoMessage;

    public override string ConnectionString { get => connectionString; set => connectionString = value ?? string.Empty; }
    public override string Database => Option("Database");
    public override string DataSource => Option("Server");
    public override string ServerVersion => throw Closed();
    public string ServerType => throw Closed();
    public override ConnectionState State => ConnectionState.Closed;

    private string Option(string key)
    {
      var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
      return builder.TryGetValue(key, out object value) ? Convert.ToString(value) : string.Empty;
    }

    public override void Open()
    {
      string server = DataSource;
      throw new DB2Exception(new DB2Error("08001", -30081,
        "SQL30081N  A communication error has been detected. Communication protocol being used: \"TCP/IP\". Location where the error was detected: \""
        + server + "\". The server could not be reached."));
    }

    public override void Close() { }
    public override void ChangeDatabase(string databaseName) => throw Closed();
    public new DB2Transaction BeginTransaction(IsolationLevel isolationLevel) => throw Closed();
    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => throw Closed();
    public void EnlistDistributedTransaction(System.EnterpriseServices.ITransaction transaction) => throw Closed();
    protected override DbCommand CreateDbCommand() => new DB2Command(null, this);

    internal static InvalidOperationException Closed() => new InvalidOperationException("The connection is closed.");

    internal void OnInfoMessage(DB2InfoMessageEventArgs e) => InfoMessage?.Invoke(this, e);
  }
}
