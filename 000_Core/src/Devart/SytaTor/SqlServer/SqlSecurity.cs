using Devart.Shell;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.DbObjects.SqlServer;
using Devart.SytaTor.Security;

namespace Devart.SytaTor.SqlServer
{
  /// <summary>
  /// The security objects of a SQL Server connection: the users and roles it keeps by name (DbSecurity.GetObject),
  /// and the server's logins (ServerSecurity.Logins), read from sys.server_principals when the list is opened.
  /// </summary>
  public class SqlSecurity : DbSecurity
  {
    private const string LoginsQuery = "SELECT name, type, is_disabled FROM sys.server_principals WHERE type IN ('S', 'U', 'G') ORDER BY name";

    public SqlSecurity(IIocContainer container, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
    {
      ServerSecurity = new SqlServerSecurity();
      ServerSecurity.Logins = new DbObjectCollection(this, "Login", (list, command, force, schemaType, asyncOperation) =>
        QueryHelper.ExecuteReader(connectionSupport, LoginsQuery, reader =>
        {
          while (reader.Read())
          {
            var login = new SqlLogin(container, reader.GetString(0), connectionSupport, serverInformation);
            string type = reader.GetString(1).Trim();
            login.LoginType = type == "S" ? SqlLoginType.SqlLogin : type == "G" ? SqlLoginType.WindowsGroup : SqlLoginType.WindowsUser;
            login.IsEnabled = !reader.GetBoolean(2);
            list.Add(login);
          }
        }));
    }

    public SqlServerSecurity ServerSecurity { get; private set; }

    /// <summary>The server-level security objects.</summary>
    public class SqlServerSecurity
    {
      public DbObjectCollection Logins { get; set; }
    }
  }
}
