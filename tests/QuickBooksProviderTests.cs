using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Shell;
using QuickBooksService;
using Xunit;

namespace Tests
{
  // The QuickBooks provider (099, Devart.Data.QuickBooks) as a caller uses it through ADO.NET, against the service
  // stand-in (stubs/QuickBooksService): its Proxy Host and Proxy Port settings send the requests for the service's host to
  // the stand-in on 127.0.0.1.
  public class QuickBooksProviderTests : IDisposable
  {
    readonly int port = Ports.Next();
    readonly AccountingService service;

    public QuickBooksProviderTests()
    {
      service = new AccountingService(port, "4620816365", "ck-1", "at-1");
      service.Add("Customer", new Dictionary<string, object> { { "DisplayName", "Acme" }, { "CompanyName", "Acme Inc" } });
      service.Add("Customer", new Dictionary<string, object> { { "DisplayName", "Brook" }, { "CompanyName", "Brook Ltd" } });
    }

    public void Dispose()
    {
      service.Dispose();
    }

    IDbConnection Connect()
    {
      Type type = typeof(IOptionGroup).Assembly.GetType("Devart.Data.QuickBooks.QuickBooksConnection2", true);
      var connection = (IDbConnection)Activator.CreateInstance(type, "Company Id=4620816365;Access Token=at-1;Access Token Secret=ats;Consumer Key=ck-1;Consumer Secret=cs;Proxy Host=127.0.0.1;Proxy Port=" + port);
      connection.Open();
      return connection;
    }

    [Fact]
    public void ListsTheServiceTables()
    {
      using (var connection = (System.Data.Common.DbConnection)Connect())
      {
        DataTable tables = connection.GetSchema("Tables");
        Assert.Contains(tables.Rows.Cast<DataRow>(), row => Array.IndexOf(row.ItemArray, "Customer") >= 0);
      }
    }

    [Fact]
    public void SelectWithFilterReadsThatCustomer()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "SELECT Id, CompanyName FROM Customer WHERE DisplayName = 'Brook'";
        using (IDataReader reader = command.ExecuteReader())
        {
          Assert.True(reader.Read());
          Assert.Equal("2", reader.GetString(0));
          Assert.Equal("Brook Ltd", reader.GetString(1));
          Assert.False(reader.Read());
        }
      }
    }

    [Fact]
    public void SelectReadsTheNameOfAReference()
    {
      service.Add("Department", new Dictionary<string, object> { { "Name", "Retail" }, { "ParentRef", new Dictionary<string, object> { { "value", "7" }, { "name", "Sales" } } } });
      using (IDbConnection connection = Connect())
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "SELECT ParentRefName FROM Department WHERE Name = 'Retail'";
        Assert.Equal("Sales", command.ExecuteScalar());
      }
    }

    [Fact]
    public void InsertUpdateAndDeleteChangeTheCustomers()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "INSERT INTO Customer (DisplayName, CompanyName) VALUES ('Cole', 'Cole & Sons')";
        Assert.Equal(1, command.ExecuteNonQuery());
        Dictionary<string, object> cole = service.Entities("Customer").Single(c => (string)c["DisplayName"] == "Cole");
        Assert.Equal("Cole & Sons", cole["CompanyName"]);

        command.CommandText = "UPDATE Customer SET CompanyName = 'Cole Ltd' WHERE Id = '" + cole["Id"] + "'";
        Assert.Equal(1, command.ExecuteNonQuery());
        Assert.Equal("Cole Ltd", service.Entities("Customer").Single(c => (string)c["DisplayName"] == "Cole")["CompanyName"]);

        command.CommandText = "DELETE FROM Customer WHERE DisplayName = 'Acme'";
        Assert.Equal(1, command.ExecuteNonQuery());
        Assert.False(Convert.ToBoolean(service.Entities("Customer").Single(c => (string)c["DisplayName"] == "Acme")["Active"]));
      }
    }

    // 099's Integration Services connection manager, its helper joined onto 080's ComponentBase: the manager asks for
    // each key, keeps the tokens and keys out of its connection string, saves them as sensitive elements and reads
    // them back, and refuses its own connection without a licence; the helper gives them to a component's connection,
    // which reads the stand-in.
    [Fact]
    public void TheIntegrationServicesConnectionManagerKeepsTheKeysApartAndGivesThemToAComponent()
    {
      var manager = new Devart.SSIS.QuickBooks.QuickBooksConnectionManager { ConnectionString = "Proxy Host=127.0.0.1;Proxy Port=" + port, CompanyId = "4620816365", AccessToken = "at-1", AccessTokenSecret = "ats", ConsumerKey = "ck-1" };
      var errors = new FreshBooksProviderTests.Errors();
      Assert.Equal(Microsoft.SqlServer.Dts.Runtime.DTSExecResult.Failure, manager.Validate(errors));
      Assert.Equal("No consumer secret specified.", errors.Last);
      manager.ConsumerSecret = "cs";
      Assert.Equal(Microsoft.SqlServer.Dts.Runtime.DTSExecResult.Success, manager.Validate(errors));
      Assert.DoesNotContain("at-1", manager.ConnectionString);
      var document = new System.Xml.XmlDocument();
      manager.SaveToXML(document, null);
      Assert.Equal("at-1", document.SelectSingleNode("QuickBooksConnectionManager/AccessToken[@Sensitive='1']").InnerText);
      var loaded = new Devart.SSIS.QuickBooks.QuickBooksConnectionManager();
      loaded.LoadFromXML(document.DocumentElement, null);
      Assert.Contains("is not installed", Assert.ThrowsAny<Exception>(() => loaded.AcquireConnection(null)).Message);
      var connectionManager = new Microsoft.SqlServer.Dts.Runtime.Package().Connections.Add("DevartQuickBooks", loaded);
      object helper = loaded.GetType().Assembly.GetType("Devart.SSIS.QuickBooks.QuickBooksHelper", true).GetField("Instance").GetValue(null);
      var builder = (System.Data.Common.DbConnectionStringBuilder)Activator.CreateInstance(loaded.GetType().Assembly.GetType("Devart.Data.QuickBooks.QuickBooksConnectionStringBuilder", true), loaded.ConnectionString);
      helper.GetType().GetMethod("ApplyConnectionManagerSettings").Invoke(helper, new object[] { connectionManager, builder });
      var connection = (IDbConnection)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("Devart.Data.QuickBooks.QuickBooksConnection2", true), builder.ConnectionString);
      using (connection)
      using (IDbCommand command = connection.CreateCommand())
      {
        connection.Open();
        command.CommandText = "SELECT CompanyName FROM Customer WHERE DisplayName = 'Brook'";
        Assert.Equal("Brook Ltd", command.ExecuteScalar());
      }
    }
  }
}
