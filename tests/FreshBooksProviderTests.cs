using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Devart.Shell;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using FreshBooksService;
using Xunit;

namespace Tests
{
  // The FreshBooks provider (088, Devart.Data.FreshBooks, its JSON API: API Version=Alpha) as a caller uses it through
  // ADO.NET, against the accounting service stand-in (stubs/FreshBooksService) on 127.0.0.1, named by the Server setting.
  public class FreshBooksProviderTests : IDisposable
  {
    readonly int port = Ports.Next();
    readonly AccountingService service;

    public FreshBooksProviderTests()
    {
      service = new AccountingService(port, "acc1");
      service.AddList("users/clients", "clients", "client");
      service.Records("users/clients").Add(new Dictionary<string, object> { { "id", 1 }, { "email", "ann@example.com" }, { "organization", "Ann Ltd" }, { "vis_state", 0 } });
      service.Records("users/clients").Add(new Dictionary<string, object> { { "id", 2 }, { "email", "bob@example.com" }, { "organization", "Bob Inc" }, { "vis_state", 0 } });
      service.Rows("client").Add(XElement.Parse("<client><client_id>1</client_id><email>ann@example.com</email><organization>Ann Ltd</organization></client>"));
      service.Rows("client").Add(XElement.Parse("<client><client_id>2</client_id><email>bob@example.com</email><organization>Bob Inc</organization></client>"));
    }

    public void Dispose()
    {
      service.Dispose();
    }

    IDbConnection Connect(string api = "API Version=Alpha;Access Token=t")
    {
      Type type = typeof(IOptionGroup).Assembly.GetType("Devart.Data.FreshBooks.FreshBooksConnection2", true);
      var connection = (IDbConnection)Activator.CreateInstance(type, "Server=http://127.0.0.1:" + port + "/;" + api);
      connection.Open();
      return connection;
    }

    [Fact]
    public void ListsItsTables()
    {
      using (var connection = (System.Data.Common.DbConnection)Connect())
      {
        DataTable tables = connection.GetSchema("Tables");
        Assert.Contains(tables.Rows.Cast<DataRow>(), row => Array.IndexOf(row.ItemArray, "Client") >= 0);
      }
    }

    [Fact]
    public void SelectWithFilterReadsTheMatchingClient()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "SELECT Id, Organization FROM Client WHERE Email = 'bob@example.com'";
        using (IDataReader reader = command.ExecuteReader())
        {
          Assert.True(reader.Read());
          Assert.Equal("Bob Inc", reader.GetString(1));
          Assert.False(reader.Read());
        }
      }
    }

    // Include Deleted asks for active and deleted records, the two vis_state filters joined in one query string.
    [Fact]
    public void IncludeDeletedReadsTheDeletedClientsToo()
    {
      service.Records("users/clients")[0]["vis_state"] = 1;
      using (IDbConnection connection = Connect("API Version=Alpha;Access Token=t;Include Deleted=true"))
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "SELECT COUNT(*) FROM Client";
        Assert.Equal(2, Convert.ToInt32(command.ExecuteScalar()));
      }
    }

    [Fact]
    public void InsertUpdateAndDeleteChangeTheServiceRecords()
    {
      List<Dictionary<string, object>> clients = service.Records("users/clients");
      using (IDbConnection connection = Connect())
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "INSERT INTO Client (Email, Organization) VALUES ('cy@example.com', 'Cy Co')";
        Assert.Equal(1, command.ExecuteNonQuery());
        Dictionary<string, object> cy = clients.Single(r => (string)r["email"] == "cy@example.com");
        Assert.Equal(3L, Convert.ToInt64(cy["id"]));

        command.CommandText = "UPDATE Client SET Organization = 'Cy Corp' WHERE Id = 3";
        Assert.Equal(1, command.ExecuteNonQuery());
        Assert.Equal("Cy Corp", cy["organization"]);

        command.CommandText = "DELETE FROM Client WHERE Id = 1";
        Assert.Equal(1, command.ExecuteNonQuery());
        Assert.Equal(1, Convert.ToInt32(clients[0]["vis_state"]));
      }
    }

    [Fact]
    public void LineIsWrittenIntoItsInvoiceReadUpdatedAndDeleted()
    {
      service.AddList("invoices/invoices", "invoices", "invoice");
      service.Records("invoices/invoices").Add(new Dictionary<string, object> { { "id", 5 }, { "vis_state", 0 } });
      using (IDbConnection connection = Connect())
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "INSERT INTO InvoiceLine (InvoiceId, Name) VALUES (5, 'Work')";
        Assert.Equal(1, command.ExecuteNonQuery());
        var line = (IDictionary<string, object>)((System.Collections.IList)service.Records("invoices/invoices")[0]["lines"])[0];
        Assert.Equal("Work", line["name"]);
        command.CommandText = "SELECT Name FROM InvoiceLine";
        using (IDataReader reader = command.ExecuteReader())
        {
          Assert.True(reader.Read());
          Assert.Equal("Work", reader.GetString(0));
        }
        command.CommandText = "UPDATE InvoiceLine SET Name = 'Design' WHERE Id = '5-1'";
        Assert.Equal(1, command.ExecuteNonQuery());
        Assert.Equal("Design", ((IDictionary<string, object>)((System.Collections.IList)service.Records("invoices/invoices")[0]["lines"])[0])["name"]);
        command.CommandText = "DELETE FROM InvoiceLine WHERE Id = '5-1'";
        Assert.Equal(1, command.ExecuteNonQuery());
        Assert.Empty((System.Collections.IList)service.Records("invoices/invoices")[0]["lines"]);
      }
    }

    // The classic XML API (the default API version) selects with a filter, inserts, updates and deletes.
    [Fact]
    public void ClassicApiListsSelectsInsertsUpdatesAndDeletes()
    {
      List<XElement> clients = service.Rows("client");
      using (IDbConnection connection = Connect("Authentication Token=t"))
      using (IDbCommand command = connection.CreateCommand())
      {
        Assert.Contains(((System.Data.Common.DbConnection)connection).GetSchema("Tables").Rows.Cast<DataRow>(), row => row.ItemArray.Contains("Client"));
        command.CommandText = "SELECT Id, Organization FROM Client WHERE Email = 'bob@example.com'";
        using (IDataReader reader = command.ExecuteReader())
        {
          Assert.True(reader.Read());
          Assert.Equal("Bob Inc", reader.GetString(1));
          Assert.False(reader.Read());
        }
        command.CommandText = "INSERT INTO Client (Email, Organization) VALUES ('cy@example.com', 'Cy Co')";
        Assert.Equal(1, command.ExecuteNonQuery());
        Assert.Equal("Cy Co", (string)clients.Single(r => (string)r.Element("client_id") == "3").Element("organization"));

        command.CommandText = "UPDATE Client SET Organization = 'Cy Corp' WHERE Id = '3'";
        Assert.Equal(1, command.ExecuteNonQuery());
        Assert.Equal("Cy Corp", (string)clients[2].Element("organization"));

        command.CommandText = "DELETE FROM Client WHERE Id = '1'";
        Assert.Equal(1, command.ExecuteNonQuery());
        Assert.Equal(new[] { "2", "3" }, clients.Select(r => (string)r.Element("client_id")));
      }
    }

    internal class Errors : Microsoft.SqlServer.Dts.Runtime.IDTSInfoEvents
    {
      public string Last;
      public void FireError(int code, string subComponent, string description, string helpFile, int helpContext) => Last = description;
      public void FireWarning(int code, string subComponent, string description, string helpFile, int helpContext) { }
      public void FireInformation(int code, string subComponent, string description, string helpFile, int helpContext, ref bool fireAgain) { }
    }

    // 088's Integration Services connection manager and destination, their helper joined onto 080's ComponentBase: the
    // manager asks a JSON API connection for a token and keeps the token out of its connection string; its own
    // connection needs the licence; the destination, handed the connection behind the licence check, inserts a row as
    // a client and hands the new id on.
    [Fact]
    public void TheIntegrationServicesManagerAsksForATokenAndTheDestinationInsertsAClient()
    {
      var errors = new Errors();
      var manager = new Devart.SSIS.FreshBooks.FreshBooksConnectionManager { ConnectionString = "Server=http://127.0.0.1:" + port + "/;API Version=Alpha;Company Name=acc1" };
      Assert.Equal(Microsoft.SqlServer.Dts.Runtime.DTSExecResult.Failure, manager.Validate(errors));
      Assert.Equal("No access token or refresh token or OAuth storage specified.", errors.Last);
      manager.AccessToken = "t";
      Assert.Equal(Microsoft.SqlServer.Dts.Runtime.DTSExecResult.Success, manager.Validate(errors));
      Assert.DoesNotContain("Access Token=t", manager.ConnectionString);
      Assert.Contains("is not installed", Assert.ThrowsAny<Exception>(() => manager.AcquireConnection(null)).Message);
      using (IDbConnection connection = Connect())
      {
        var destination = new Devart.SSIS.FreshBooks.FreshBooksDestination();
        var metaData = new ComponentMetaData100(destination) { Name = "Destination" };
        CManagedComponentWrapper design = metaData.Instantiate();
        design.ProvideComponentProperties();
        design.SetComponentProperty("ObjectName", "Client");
        CloudProviderTests.Hand(destination, connection);
        design.ReinitializeMetaData();
        var columns = new[] { "Email", "Organization" }.Select((name, i) => CloudProviderTests.Map(metaData.InputCollection[0], name, 1000 + i)).ToList();
        ((Output100)metaData.OutputCollection[1]).IsAttached = true;
        columns.Add((metaData.OutputCollection[1].OutputColumnCollection[0].LineageID, metaData.OutputCollection[1].OutputColumnCollection[0].DataType));
        PipelineBuffer buffer = CloudProviderTests.Run(metaData.Component, metaData.InputCollection[0].ID, columns, new object[] { "cy@example.com", "Cy Co" });
        Dictionary<string, object> added = service.Records("users/clients").Last();
        Assert.Equal("cy@example.com:Cy Co", added["email"] + ":" + added["organization"]);
        buffer.CurrentRow = 0;
        Assert.Equal(added["id"] + ":" + metaData.OutputCollection[1].ID, buffer[2] + ":" + buffer.GetRowOutput(0));
      }
    }
  }
}
