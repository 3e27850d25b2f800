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
    readonly int port = Ports.Next();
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

    [Fact]
    public void SelectWithThreeConditionsJoinedByAndReadsOnlyTheRowsMatchingAll()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "SELECT Name FROM CustomerGroups WHERE TaxClassName = 'Retail Customer' AND TaxClassId = 3 AND Name = 'Wholesale'";
        using (IDataReader reader = command.ExecuteReader())
        {
          Assert.True(reader.Read());
          Assert.Equal("Wholesale", reader.GetString(0));
          Assert.False(reader.Read());
        }
      }
    }

    // A customer inserted without a gender is sent with the store's code for Not Specified.
    [Fact]
    public void InsertingACustomerWithoutAGenderSendsNotSpecified()
    {
      store.AddResource("customers", "customer");
      using (IDbConnection connection = Connect())
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "INSERT INTO Customers (Email, FirstName, LastName) VALUES ('ann@example.com', 'Ann', 'Lee')";
        Assert.Equal(1, command.ExecuteNonQuery());
        Assert.Equal("3", Convert.ToString(store.Records("customers").Single()["gender"]));
      }
    }

    // 090's Integration Services connection manager, its helper joined onto 080's ComponentBase: the manager asks a
    // REST (Service Version 2) connection for its password, keeps the password out of its connection string, saves it
    // as a sensitive element and reads it back, and refuses its own connection without a licence; the helper gives it
    // to a component's connection, which reads the stand-in.
    [Fact]
    public void TheIntegrationServicesConnectionManagerKeepsThePasswordApartAndGivesItToAComponent()
    {
      var manager = new Devart.SSIS.Magento.MagentoConnectionManager { ConnectionString = "Domain=http://127.0.0.1:" + port + ";User=admin;Service Version=2" };
      var errors = new FreshBooksProviderTests.Errors();
      Assert.Equal(Microsoft.SqlServer.Dts.Runtime.DTSExecResult.Failure, manager.Validate(errors));
      Assert.Equal("No login password specified.", errors.Last);
      manager.Password = "secret1";
      Assert.Equal(Microsoft.SqlServer.Dts.Runtime.DTSExecResult.Success, manager.Validate(errors));
      Assert.DoesNotContain("secret1", manager.ConnectionString);
      var document = new System.Xml.XmlDocument();
      manager.SaveToXML(document, null);
      var loaded = new Devart.SSIS.Magento.MagentoConnectionManager();
      loaded.LoadFromXML(document.DocumentElement, null);
      Assert.Contains("is not installed", Assert.ThrowsAny<Exception>(() => loaded.AcquireConnection(null)).Message);
      var connectionManager = new Microsoft.SqlServer.Dts.Runtime.Package().Connections.Add("DevartMagento", loaded);
      object helper = loaded.GetType().Assembly.GetType("Devart.SSIS.Magento.MagentoHelper", true).GetField("Instance").GetValue(null);
      var builder = (System.Data.Common.DbConnectionStringBuilder)Activator.CreateInstance(loaded.GetType().Assembly.GetType("Devart.Data.Magento.MagentoConnectionStringBuilder", true), loaded.ConnectionString);
      helper.GetType().GetMethod("ApplyConnectionManagerSettings").Invoke(helper, new object[] { connectionManager, builder });
      var connection = (IDbConnection)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("Devart.Data.Magento.MagentoConnection", true), builder.ConnectionString);
      using (connection)
      using (IDbCommand command = connection.CreateCommand())
      {
        connection.Open();
        command.CommandText = "SELECT TaxClassName FROM CustomerGroups WHERE Name = 'Wholesale'";
        Assert.Equal("Retail Customer", command.ExecuteScalar());
      }
    }

    // 090's lookup through its connection manager in a package of the host: a customer group's id by its name.
    [Fact]
    public void TheIntegrationServicesLookupFindsACustomerGroupByItsName()
    {
      var manager = new Devart.SSIS.Magento.MagentoConnectionManager { ConnectionString = "Domain=http://127.0.0.1:" + port + ";User=admin;Password=secret1;Service Version=2" };
      Assert.Equal(new object[] { "2", null }, IntegrationServicesTests.LookUp(manager, "DevartMagento", new Devart.SSIS.Magento.MagentoLookup(), "CustomerGroups", "Name", "Id", "Wholesale", "Retail"));
    }

    // The Magento 1 SOAP API (Service Version 1, 090's MagentoConnection2) against the SOAP stand-in: it signs in with
    // the API key, lists its tables, selects customers with a filter, inserts, updates and deletes.
    [Fact]
    public void SoapApiListsSelectsInsertsUpdatesAndDeletesCustomers()
    {
      using (var soap = new SoapService(port + 1000, "admin", "key1"))
      using (var connection = (System.Data.Common.DbConnection)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("Devart.Data.Magento.MagentoConnection", true), "Domain=http://127.0.0.1:" + (port + 1000) + ";User=admin;API Key=key1"))
      {
        soap.AddEntity("customerCustomer", "customer_id");
        soap.Records("customerCustomer").Add(new Dictionary<string, string> { { "customer_id", "1" }, { "email", "ann@example.com" }, { "firstname", "Ann" }, { "lastname", "Lee" }, { "group_id", "1" } });
        soap.Records("customerCustomer").Add(new Dictionary<string, string> { { "customer_id", "2" }, { "email", "bob@example.com" }, { "firstname", "Bob" }, { "lastname", "Ray" }, { "group_id", "1" } });
        connection.Open();
        Assert.Contains(connection.GetSchema("Tables").Rows.Cast<DataRow>(), row => row.ItemArray.Contains("Customers"));
        using (IDbCommand command = connection.CreateCommand())
        {
          command.CommandText = "SELECT customer_id, firstname FROM Customers WHERE email = 'bob@example.com'";
          using (IDataReader reader = command.ExecuteReader())
          {
            Assert.True(reader.Read());
            Assert.Equal("2", Convert.ToString(reader.GetValue(0)));
            Assert.Equal("Bob", reader.GetValue(1));
            Assert.False(reader.Read());
          }
          command.CommandText = "INSERT INTO Customers (email, firstname, lastname, group_id) VALUES ('cid@example.com', 'Cid', 'Roe', 1)";
          Assert.Equal(1, command.ExecuteNonQuery());
          command.CommandText = "UPDATE Customers SET lastname = 'Moe' WHERE customer_id = '3'";
          Assert.Equal(1, command.ExecuteNonQuery());
          command.CommandText = "DELETE FROM Customers WHERE customer_id = '1'";
          Assert.Equal(1, command.ExecuteNonQuery());
        }
        Assert.Equal(new[] { "Bob Ray", "Cid Moe" }, soap.Records("customerCustomer").Select(r => r["firstname"] + " " + r["lastname"]));
      }
    }

    // An IN on an expression is left to local execution over the SOAP API's list.
    [Fact]
    public void SoapApiSelectsWithAnInOnAnExpression()
    {
      using (var soap = new SoapService(port + 1000, "admin", "key1"))
      using (var connection = (IDbConnection)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("Devart.Data.Magento.MagentoConnection", true), "Domain=http://127.0.0.1:" + (port + 1000) + ";User=admin;API Key=key1"))
      using (IDbCommand command = connection.CreateCommand())
      {
        soap.AddEntity("customerCustomer", "customer_id");
        soap.Records("customerCustomer").Add(new Dictionary<string, string> { { "customer_id", "1" }, { "email", "ann@example.com" }, { "firstname", "Ann" }, { "lastname", "Lee" }, { "group_id", "1" } });
        soap.Records("customerCustomer").Add(new Dictionary<string, string> { { "customer_id", "2" }, { "email", "bob@example.com" }, { "firstname", "Bob" }, { "lastname", "Ray" }, { "group_id", "1" } });
        connection.Open();
        command.CommandText = "SELECT lastname FROM Customers WHERE UPPER(firstname) IN ('BOB')";
        Assert.Equal("Ray", command.ExecuteScalar());
      }
    }
  }
}
