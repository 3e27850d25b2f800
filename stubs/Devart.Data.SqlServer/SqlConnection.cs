// Stand-in for the SQL Server data provider's connection (Devart.Data.SqlServer): a connection through the
// framework's System.Data.SqlClient that keeps the password it was given, as the server's connection string
// drops it once the connection is open.
using System.Data;
using System.Data.Common;

namespace Devart.Data.SqlServer
{
  public class SqlConnection : DbConnection
  {
    private readonly System.Data.SqlClient.SqlConnection connection = new System.Data.SqlClient.SqlConnection();

    public SqlConnection()
    {
    }

    public SqlConnection(string connectionString)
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

    public override void Close() { connection.Close(); }

    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { return connection.BeginTransaction(isolationLevel); }

    protected override DbCommand CreateDbCommand() { return connection.CreateCommand(); }
  }
}
