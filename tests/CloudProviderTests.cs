using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BigcommerceService;
using Devart.Shell;
using Xunit;

namespace Tests
{
  // The Bigcommerce provider (080, Devart.Data.Bigcommerce) as a caller uses it through ADO.NET, against the store
  // service stand-in (stubs/BigcommerceService) on 127.0.0.1; basic sign-in, so the requests go to the Server setting.
  public class CloudProviderTests : IDisposable
  {
    readonly int port = 18000 + new Random().Next(1000);
    readonly StoreService store;

    public CloudProviderTests()
    {
      store = new StoreService(port);
      store.Add("products", new Dictionary<string, string> { { "id", "1" }, { "name", "Lamp" } });
      store.Add("products", new Dictionary<string, string> { { "id", "2" }, { "name", "Desk" } });
    }

    public void Dispose()
    {
      store.Dispose();
    }

    IDbConnection Connect()
    {
      Type type = typeof(IOptionGroup).Assembly.GetType("Devart.Data.Bigcommerce.BigcommerceConnection2", true);
      var connection = (IDbConnection)Activator.CreateInstance(type, "Server=http://127.0.0.1:" + port + "/;User Id=u;Authentication Token=t;Authentication Type=Basic");
      connection.Open();
      return connection;
    }

    [Fact]
    public void SelectWithFilterReadsTheMatchingProduct()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "SELECT Id, Name FROM Products WHERE Name = 'Desk'";
        using (IDataReader reader = command.ExecuteReader())
        {
          Assert.True(reader.Read());
          Assert.Equal("Desk", reader.GetString(1));
          Assert.False(reader.Read());
        }
      }
    }

    [Fact]
    public void ListsTheStoreTables()
    {
      using (var connection = (System.Data.Common.DbConnection)Connect())
      {
        DataTable tables = connection.GetSchema("Tables");
        Assert.Contains(tables.Rows.Cast<DataRow>(), row => Array.IndexOf(row.ItemArray, "Products") >= 0);
      }
    }
  }
}
