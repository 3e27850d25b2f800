using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BigcommerceService;
using Devart.Shell;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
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
    public void SelectWithAFilterTheServiceCannotRunIsFilteredLocally()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "SELECT Id, Name FROM Products WHERE Name > 'E'";
        using (IDataReader reader = command.ExecuteReader())
        {
          Assert.True(reader.Read());
          Assert.Equal("Lamp", reader.GetString(1));
          Assert.False(reader.Read());
        }
      }
    }

    [Fact]
    public void InsertUpdateAndDeleteChangeTheStoreRecords()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "INSERT INTO Products (Name, \"Type\", Price, Weight, Categories, Availability) VALUES ('Chair', 'physical', 12.5, 2, '[1]', 'available')";
        Assert.Equal(1, command.ExecuteNonQuery());
        Dictionary<string, object> chair = store.Records("products").Single(r => (string)r["name"] == "Chair");
        Assert.Equal(3L, Convert.ToInt64(chair["id"]));
        Assert.Equal(12.5m, Convert.ToDecimal(chair["price"]));
        Assert.Equal(1, Convert.ToInt32(((System.Collections.IList)chair["categories"])[0]));

        command.CommandText = "UPDATE Products SET Price = 15, IsVisible = 1 WHERE Id = 3";
        Assert.Equal(1, command.ExecuteNonQuery());
        Assert.Equal(15m, Convert.ToDecimal(chair["price"]));
        Assert.Equal(true, chair["is_visible"]);

        command.CommandText = "DELETE FROM Products WHERE Name = 'Lamp'";
        Assert.Equal(1, command.ExecuteNonQuery());
        Assert.Equal(new[] { "Desk", "Chair" }, store.Records("products").Select(r => (string)r["name"]));
      }
    }

    [Fact]
    public void CustomerGroupSendsItsCategoriesOnlyForSpecificAccess()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "INSERT INTO CustomerGroups (Name, CategoryAccess_Type, CategoryAccess_Categories) VALUES ('Gold', 'specific', '[4,5]')";
        command.ExecuteNonQuery();
        command.CommandText = "INSERT INTO CustomerGroups (Name, CategoryAccess_Type, CategoryAccess_Categories) VALUES ('Basic', 'all', '[4]')";
        command.ExecuteNonQuery();
      }
      var access = store.Records("customer_groups").Select(r => (Dictionary<string, object>)r["category_access"]).ToList();
      Assert.Equal("specific", access[0]["type"]);
      Assert.Equal(new[] { 4, 5 }, ((System.Collections.IEnumerable)access[0]["categories"]).Cast<object>().Select(Convert.ToInt32));
      Assert.Equal(new[] { "type" }, access[1].Keys);
    }

    [Fact]
    public void ChildRecordIsInsertedUnderItsParent()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "INSERT INTO ProductsBulkPricingRules (ProductId, \"Min\", \"Type\", TypeValue) VALUES (2, 5, 'price', 2.5)";
        Assert.Equal(1, command.ExecuteNonQuery());
      }
      Dictionary<string, object> rule = store.Records("products/2/discount_rules").Single();
      Assert.Equal(5, Convert.ToInt32(rule["min"]));
      Assert.False(rule.ContainsKey("product_id"));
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

    [Fact]
    public void TheIntegrationServicesSourceValidatesAndItsManagerKeepsTheTokenApartAndNeedsALicence()
    {
      var metaData = new ComponentMetaData100(new Devart.SSIS.Bigcommerce.BigcommerceSource()) { Name = "Source" };
      var fired = new List<string>();
      metaData.Fired += (s, e) => fired.Add(e.Kind + ": " + e.Description);
      CManagedComponentWrapper design = metaData.Instantiate();
      design.ProvideComponentProperties();
      Assert.Equal("BigCommerceConnectionManager", metaData.RuntimeConnectionCollection[0].Name);
      Assert.Equal(DTSValidationStatus.VS_ISBROKEN, design.Validate());
      Assert.Equal("Error: No ConnectionManager specified.", fired.Last());

      var manager = new Devart.SSIS.Bigcommerce.BigcommerceConnectionManager { AuthenticationType = Devart.Data.Bigcommerce.AuthenticationType.Basic, Server = "http://127.0.0.1:" + port + "/", UserId = "u", AuthenticationToken = "t" };
      Assert.Equal(DTSExecResult.Success, manager.Validate(null));
      Assert.Contains("User Id=u;Authentication Token=;", manager.ConnectionString);
      metaData.RuntimeConnectionCollection[0].ConnectionManager = new Package().Connections.Add("DevartBigCommerce", manager);
      design.SetComponentProperty("SelectStatement", "SELECT Id, Name FROM Products WHERE Name = 'Desk'");
      Assert.Equal(DTSValidationStatus.VS_NEEDSNEWMETADATA, design.Validate());
      Exception refused = Assert.ThrowsAny<Exception>(() => design.AcquireConnections(null));
      Assert.Contains("for BigCommerce is not installed", refused.Message);
    }

    [Fact]
    public void TheIntegrationServicesLookupAsksForItsObjectAndNeedsALicence()
    {
      var metaData = new ComponentMetaData100(new Devart.SSIS.Bigcommerce.BigcommerceLookup()) { Name = "Lookup" };
      var fired = new List<string>();
      metaData.Fired += (s, e) => fired.Add(e.Kind + ": " + e.Description);
      CManagedComponentWrapper design = metaData.Instantiate();
      design.ProvideComponentProperties();
      Assert.Equal(DTSValidationStatus.VS_ISBROKEN, design.Validate());
      Assert.Equal("Error: No ConnectionManager specified.", fired.Last());
      var manager = new Devart.SSIS.Bigcommerce.BigcommerceConnectionManager { AuthenticationType = Devart.Data.Bigcommerce.AuthenticationType.Basic, Server = "http://127.0.0.1:" + port + "/", UserId = "u", AuthenticationToken = "t" };
      metaData.RuntimeConnectionCollection[0].ConnectionManager = new Package().Connections.Add("DevartBigCommerce", manager);
      Assert.Equal(DTSValidationStatus.VS_ISBROKEN, design.Validate());
      Assert.Contains("Lookup", fired.Last());
      Assert.Contains("for BigCommerce is not installed", Assert.ThrowsAny<Exception>(() => design.AcquireConnections(null)).Message);
    }
  }
}
