using System;
using System.Collections.Generic;
using System.Data;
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

    [Fact]
    public void SelectWithFilterReadsTheMatchingCustomerGroup()
    {
      Type type = typeof(IOptionGroup).Assembly.GetType("Devart.Data.Magento.MagentoConnection", true);
      using (var connection = (IDbConnection)Activator.CreateInstance(type, "Domain=http://127.0.0.1:" + port + ";User=admin;Password=secret1;Service Version=2"))
      using (IDbCommand command = connection.CreateCommand())
      {
        connection.Open();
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
