// Stand-in for the SQL Server data provider's connection string builder (Devart.Data.SqlServer): the keys of a
// SQL Server connection string, with the database and password as properties.
using System.Data.Common;

namespace Devart.Data.SqlServer
{
  public class SqlConnectionStringBuilder : DbConnectionStringBuilder
  {
    public SqlConnectionStringBuilder()
    {
    }

    public SqlConnectionStringBuilder(string connectionString)
    {
      ConnectionString = connectionString;
    }

    public string InitialCatalog
    {
      get { return Get("Initial Catalog"); }
      set { this["Initial Catalog"] = value; }
    }

    public string Password
    {
      get { return Get("Password"); }
      set { this["Password"] = value; }
    }

    private string Get(string key)
    {
      object value;
      return TryGetValue(key, out value) ? (string)value : string.Empty;
    }
  }
}
