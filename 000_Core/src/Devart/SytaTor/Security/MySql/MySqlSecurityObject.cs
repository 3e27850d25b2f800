using System;
using System.Collections;
using System.Collections.Generic;
using Devart.Shell;
using Devart.SytaTor.Data;

namespace Devart.SytaTor.Security.MySql
{
  /// <summary>
  /// The security object of a MySQL connection, which the security manager resolves from the MySQL container with the
  /// connection and its server information: it makes new users and roles, and is the root of the manager's tree. Its
  /// children are the accounts that the server shows the login in information_schema.USER_PRIVILEGES (all of them to
  /// an administrator, its own to another login); a grantee without a host is a MariaDB role. Grouped by host, the
  /// users stand under their hosts.
  /// </summary>
  public class MySqlSecurityObject : IDbSecurityObject, IContainerObject
  {
    private readonly IDataConnectionSupport connection;

    public MySqlSecurityObject(IDataConnectionSupport connection, IServerInformation serverInformation)
    {
      this.connection = connection;
    }

    public string Name
    {
      get { return connection.GetDefaultName(); }
    }

    public IDbObject CreateDbObject(string objectType)
    {
      return objectType == "DatabaseRole" ? new MySqlRole(string.Empty, string.Empty, connection) : new MySqlUser(string.Empty, "%", connection);
    }

    public void InsertChild(int index, object child)
    {
      throw new NotSupportedException();
    }

    public void CreateChildren(IList list, IDbCommandExtension command, bool force, SchemaType schemaType, IAsyncOperation asyncOperation)
    {
      var hosts = new Dictionary<string, MySqlUserHost>(StringComparer.OrdinalIgnoreCase);
      connection.Open();
      QueryHelper.ExecuteReader(connection, "SELECT DISTINCT GRANTEE FROM information_schema.USER_PRIVILEGES ORDER BY GRANTEE", reader =>
      {
        while (reader.Read())
        {
          string grantee = reader.GetString(0);
          int at = grantee.LastIndexOf("'@'", StringComparison.Ordinal);
          string name = (at < 0 ? grantee : grantee.Substring(0, at)).Trim('\'');
          if (at < 0)
          {
            list.Add(new MySqlRole(name, string.Empty, connection) { IsNotCreated = false });
            continue;
          }
          var user = new MySqlUser(null, name, grantee.Substring(at + 2).Trim('\''), connection, connection.ServerInformation);
          if (schemaType != SchemaType.Host)
            list.Add(user);
          else
          {
            MySqlUserHost host;
            if (!hosts.TryGetValue(user.Host, out host))
              list.Add(hosts[user.Host] = host = new MySqlUserHost(user.Host));
            host.Users.Add(user);
          }
        }
      });
    }
  }
}
