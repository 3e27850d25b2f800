using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Shell;
using MagentoService;
using Xunit;

namespace Tests
{
  // The Magento provider (090, Devart.Data.Magento; Service Version=2 is the REST API) as a caller uses it through
  // ADO.NET, against the store stand-in (stubs/MagentoService), named by the Domain setting.
  public class MagentoProviderTests : IDisposable
  {
    readonly int port = 20000 + new Random().Next(1000);
    readonly StoreService store;

    public MagentoProviderTests()
    {
      store = new StoreService(port, "admin", "secret1");
      store.AddResource("customerGroups", "group");
      store.Records("customerGroups").Add(new Dictionary<string, object> { { "id", 1 }, { "code", "General" }, { "tax_class_id", 3 }, { "tax_class_name", "Retail Customer" } });
      store.Records("customerGroups").Add(new Dictionary<string, object> { { "id", 2 }, { "code", "Wholesale" }, { "tax_class_id", 3 }, { "tax_class_name", "Retail Customer" } });
    }

    public void Dispose()
    {
      store.Dispose();
    }

    IDbConnection Connect()
    {
      Type type = typeof(IOptionGroup).Assembly.GetType("Devart.Data.Magento.MagentoConnection", true);
      var connection = (IDbConnection)Activator.CreateInstance(type, "Domain=http://127.0.0.1:" + port + ";User=admin;Password=secret1;Service Version=2");
      connection.Open();
      return connection;
    }

    [Fact]
    public void ForeignKeysNameTheirTables()
    {
      using (var connection = (System.Data.Common.DbConnection)Connect())
      {
        DataTable keys = connection.GetSchema("ForeignKeys");
        Assert.Contains(keys.Rows.Cast<DataRow>(), row => (string)row["Table"] == "Customers" && (string)row["ReferencedTable"] == "CustomerGroups");
      }
    }

    [Fact]
    public void ListsItsTables()
    {
      using (var connection = (System.Data.Common.DbConnection)Connect())
      {
        DataTable tables = connection.GetSchema("Tables");
        Assert.Contains(tables.Rows.Cast<DataRow>(), row => Array.IndexOf(row.ItemArray, "CustomerGroups") >= 0);
      }
    }

    [Fact]
    public void InsertUpdateAndDeleteChangeTheCustomerGroups()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "INSERT INTO CustomerGroups (Name, TaxClassId) VALUES ('Retail', 3)";
        Assert.Equal(1, command.ExecuteNonQuery());
        Dictionary<string, object> retail = store.Records("customerGroups").Single(r => (string)r["code"] == "Retail");
        Assert.Equal(3, retail["id"]);

        command.CommandText = "UPDATE CustomerGroups SET Name = 'Shops' WHERE Id = 3";
        Assert.Equal(1, command.ExecuteNonQuery());
        Assert.Equal("Shops", retail["code"]);

        command.CommandText = "DELETE FROM CustomerGroups WHERE Id = 1";
        Assert.Equal(1, command.ExecuteNonQuery());
        Assert.Equal(new[] { "Wholesale", "Shops" }, store.Records("customerGroups").Select(r => (string)r["code"]));
      }
    }

    [Fact]
    public void SelectWithFilterReadsTheMatchingCustomerGroup()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "SELECT Id, Name, TaxClassName FROM CustomerGroups WHERE Name = 'Wholesale'";
        using (IDataReader reader = command.ExecuteReader())
        {
          Assert.True(reader.Read());
          Assert.Equal(2, Convert.ToInt32(reader.GetValue(0)));
          Assert.Equal("Wholesale", reader.GetString(1));
          Assert.Equal("Retail Customer", reader.GetString(2));
          Assert.False(reader.Read());
        }
      }
    }
  }
}
