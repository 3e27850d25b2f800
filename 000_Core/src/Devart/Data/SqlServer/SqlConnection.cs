// Stand-in for the SQL Server data provider's connection (Devart.Data.SqlServer): a connection through the
// framework's System.Data.SqlClient that keeps the password it was given, as the server's connection string
// drops it once the connection is open; it hands on the server's info messages.
using System.Data;
using System.Data.Common;
using Devart.Common;
using Devart.SytaTor.Connectivity;
using Devart.SytaTor.Data;

namespace Devart.Data.SqlServer
{
  public class SqlConnection : DbConnection, IDbConnectionExtension
  {
    private readonly System.Data.SqlClient.SqlConnection connection = new System.Data.SqlClient.SqlConnection();

    public SqlConnection()
    {
      connection.InfoMessage += delegate(object sender, System.Data.SqlClient.SqlInfoMessageEventArgs e)
      {
        SqlInfoMessageEventHandler handler = InfoMessage;
        if (handler != null)
          handler(this, new SqlInfoMessageEventArgs(e));
      };
      connection.StateChange += delegate(object sender, StateChangeEventArgs e) { OnStateChange(e); };
    }

    /// <summary>The framework's connection that this one runs on.</summary>
    internal System.Data.SqlClient.SqlConnection InnerConnection { get { return connection; } }

    /// <summary>Whether the connection, when lost, tries to reconnect by itself.</summary>
    public bool LocalFailover { get; set; }

    public event DbConnectionErrorEventHandler Error;

    public event ConnectionLostEventHandler ConnectionLost;

    /// <summary>Tells the error to Error and, where it broke the connection, to ConnectionLost; answers the error.</summary>
    internal SqlException OnError(SqlException exception)
    {
      DbConnectionErrorEventHandler error = Error;
      if (error != null)
        error(this, new DbConnectionErrorEventArgs(exception));
      ConnectionLostEventHandler lost = ConnectionLost;
      if (lost != null && connection.State != ConnectionState.Open)
        lost(this, new ConnectionLostEventArgs(exception, 1));
      return exception;
    }

    /// <summary>Changes the password of the SQL Server login that <paramref name="connectionString"/> names.</summary>
    public static void ChangePassword(string connectionString, string newPassword)
    {
      System.Data.SqlClient.SqlConnection.ChangePassword(connectionString, newPassword);
    }

    public SqlConnection(string connectionString)
      : this()
    {
      ConnectionString = connectionString;
    }

    public string Password { get; private set; }

    public override string ConnectionString
    {
      get { return connection.ConnectionString; }
      set
      {
        connection.ConnectionString = value;
        Password = new SqlConnectionStringBuilder(value).Password;
      }
    }

    public override string Database { get { return connection.Database; } }

    public override string DataSource { get { return connection.DataSource; } }

    public override string ServerVersion { get { return connection.ServerVersion; } }

    public override ConnectionState State { get { return connection.State; } }

    public override void ChangeDatabase(string databaseName) { connection.ChangeDatabase(databaseName); }

    public override void Open() { connection.Open(); }

    /// <summary>The server's informational messages (PRINT, low severity errors).</summary>
    public event SqlInfoMessageEventHandler InfoMessage;

    /// <summary>Whether errors of the user's statements come as InfoMessage instead of an exception (batch going on).</summary>
    public bool FireInfoMessageEventOnUserErrors
    {
      get { return connection.FireInfoMessageEventOnUserErrors; }
      set { connection.FireInfoMessageEventOnUserErrors = value; }
    }

    public override void Close() { connection.Close(); }

    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { return connection.BeginTransaction(isolationLevel); }

    protected override DbCommand CreateDbCommand() { return connection.CreateCommand(); }
  }
}
