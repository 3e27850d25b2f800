using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Shell;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using SugarService;
using Xunit;

namespace Tests
{
  // The Sugar provider (105, Devart.Data.Sugar) as a caller uses it through ADO.NET, against the CRM service
  // stand-in (stubs/SugarService) on 127.0.0.1, named by the Server setting.
  public class SugarProviderTests : IDisposable
  {
    readonly int port = Ports.Next();
    readonly CrmService service;

    public SugarProviderTests()
    {
      service = new CrmService(port, "admin", "secret");
      service.AddModule("Accounts", "id", "id", "name", "name", "industry", "varchar");
      service.Records("Accounts").Add(new Dictionary<string, object> { { "id", "a1" }, { "name", "Alpha" }, { "industry", "Energy" } });
      service.Records("Accounts").Add(new Dictionary<string, object> { { "id", "b2" }, { "name", "Beta" }, { "industry", "Retail" } });
    }

    public void Dispose()
    {
      service.Dispose();
    }

    IDbConnection Connect(string password = "secret", string connectionString = null)
    {
      Type type = typeof(IOptionGroup).Assembly.GetType("Devart.Data.Sugar.SugarConnection2", true);
      var connection = (IDbConnection)Activator.CreateInstance(type, connectionString ?? "Server=http://127.0.0.1:" + port + "/;User Id=admin;Password=" + password);
      connection.Open();
      return connection;
    }

    [Fact]
    public void ListsItsTablesAndRefusesAWrongPassword()
    {
      using (var connection = (System.Data.Common.DbConnection)Connect())
      {
        DataTable tables = connection.GetSchema("Tables");
        Assert.Contains(tables.Rows.Cast<DataRow>(), row => Array.IndexOf(row.ItemArray, "Accounts") >= 0);
      }
      Exception refused = Assert.ThrowsAny<Exception>(() => Connect("wrong"));
      Assert.Contains("valid username and password", refused.Message);
    }

    [Fact]
    public void SelectWithFilterReadsTheMatchingAccount()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "SELECT id, name, industry FROM Accounts WHERE name = 'Beta'";
        using (IDataReader reader = command.ExecuteReader())
        {
          Assert.True(reader.Read());
          Assert.Equal("b2", reader.GetString(0));
          Assert.Equal("Retail", reader.GetString(2));
          Assert.False(reader.Read());
        }
      }
    }

    [Fact]
    public void SelectWithADateParameterGivenAsTextReadsTheMatchingRecord()
    {
      service.AddModule("Meetings", "id", "id", "name", "name", "date_start", "date");
      service.Records("Meetings").Add(new Dictionary<string, object> { { "id", "m1" }, { "name", "Kick-off" }, { "date_start", "2020-01-02" } });
      service.Records("Meetings").Add(new Dictionary<string, object> { { "id", "m2" }, { "name", "Review" }, { "date_start", "2020-03-04" } });
      using (IDbConnection connection = Connect())
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "SELECT id, name FROM Meetings WHERE date_start = @day";
        IDbDataParameter day = command.CreateParameter();
        day.ParameterName = "day";
        day.DbType = DbType.Date;
        day.Value = "2020-03-04";
        command.Parameters.Add(day);
        using (IDataReader reader = command.ExecuteReader())
        {
          Assert.True(reader.Read());
          Assert.Equal("m2", reader.GetString(0));
          Assert.False(reader.Read());
        }
      }
    }

    [Fact]
    public void InsertUpdateAndDeleteChangeTheServiceRecords()
    {
      List<Dictionary<string, object>> accounts = service.Records("Accounts");
      using (IDbConnection connection = Connect())
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "INSERT INTO Accounts (name, industry) VALUES ('Gamma', 'Energy')";
        Assert.Equal(1, command.ExecuteNonQuery());
        Dictionary<string, object> gamma = accounts.Single(r => (string)r["name"] == "Gamma");

        command.CommandText = "UPDATE Accounts SET industry = 'Retail' WHERE id = '" + gamma["id"] + "'";
        Assert.Equal(1, command.ExecuteNonQuery());
        Assert.Equal("Retail", gamma["industry"]);

        command.CommandText = "DELETE FROM Accounts WHERE id = 'a1'";
        Assert.Equal(1, command.ExecuteNonQuery());
        Assert.DoesNotContain(accounts, r => (string)r["id"] == "a1");
      }
    }
    // 105's Integration Services connection manager (on 080's CommonConnectionManager) in a package of the host
    // (stubs/Microsoft.SqlServer.Dts): the password kept apart and saved as sensitive; the helper gives it to a
    // component's connection, which reads the stand-in; the manager's own connection needs the licence.
    [Fact]
    public void TheIntegrationServicesConnectionManagerKeepsThePasswordApartAndGivesItToAComponent()
    {
      var manager = new Devart.SSIS.Sugar.SugarConnectionManager { ConnectionString = "Server=http://127.0.0.1:" + port + "/;User Id=admin;Password=secret" };
      Assert.DoesNotContain("secret", manager.ConnectionString);
      Assert.Equal(Microsoft.SqlServer.Dts.Runtime.DTSExecResult.Success, manager.Validate(null));
      var document = new System.Xml.XmlDocument();
      manager.SaveToXML(document, null);
      Assert.Equal("secret", document.SelectSingleNode("SugarConnectionManager/Password[@Sensitive='1']").InnerText);
      var loaded = new Devart.SSIS.Sugar.SugarConnectionManager();
      loaded.LoadFromXML(document.DocumentElement, null);
      Assert.Equal(manager.ConnectionString, loaded.ConnectionString);
      Assert.Equal("Devart SSIS Data Flow Components for Sugar is not installed.", Assert.Throws<InvalidOperationException>(() => loaded.AcquireConnection(null)).Message);
      var connectionManager = new Microsoft.SqlServer.Dts.Runtime.Package().Connections.Add("QuadeNiaugar", loaded);
      object helper = loaded.GetType().Assembly.GetType("Devart.SSIS.Sugar.SugarComponentInfo", true).GetField("Instance").GetValue(null);
      var builder = (System.Data.Common.DbConnectionStringBuilder)Activator.CreateInstance(loaded.GetType().Assembly.GetType("Devart.Data.Sugar.SugarConnectionStringBuilder", true), loaded.ConnectionString);
      helper.GetType().GetMethod("ApplyConnectionManagerSettings").Invoke(helper, new object[] { connectionManager, builder });
      using (IDbConnection connection = Connect(connectionString: builder.ConnectionString))
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "SELECT id FROM Accounts WHERE name = 'Beta'";
        Assert.Equal("b2", command.ExecuteScalar());
      }
    }

    // 105's destination on its loader (SugarLoader): the buffer's rows are sent as records (email1 as the record's
    // primary e-mail), their new ids handed on; an update finds the record by its id, and one with an id the service
    // lacks goes to the error output with the service's message.
    [Fact]
    public void TheIntegrationServicesDestinationSendsTheRowsAsRecordsAndRedirectsAnUnknownId()
    {
      service.AddModule("Prospects", "id", "id", "last_name", "name", "email1", "varchar");
      using (IDbConnection connection = Connect())
      {
        Func<string[], int, (ComponentMetaData100, List<(int, DataType)>)> destination = (names, output) =>
        {
          var component = new Devart.SSIS.Sugar.SugarDestination();
          var metaData = new ComponentMetaData100(component) { Name = "Destination" };
          CManagedComponentWrapper design = metaData.Instantiate();
          design.ProvideComponentProperties();
          design.SetComponentProperty("ObjectName", "Prospects");
          if (output == 0)
            design.SetComponentProperty("Action", Devart.SSIS.SqlShim.DestinationAction.Update);
          CloudProviderTests.Hand(component, connection);
          design.ReinitializeMetaData();
          var columns = names.Select((name, i) => CloudProviderTests.Map(metaData.InputCollection[0], name, 1000 + i)).ToList();
          metaData.InputCollection[0].ErrorRowDisposition = DTSRowDisposition.RD_RedirectRow;
          ((Output100)metaData.OutputCollection[output]).IsAttached = true;
          columns.Add((metaData.OutputCollection[output].OutputColumnCollection[0].LineageID, metaData.OutputCollection[output].OutputColumnCollection[0].DataType));
          return (metaData, columns);
        };
        var (inserting, insertColumns) = destination(new[] { "last_name", "email1" }, 1);
        PipelineBuffer buffer = CloudProviderTests.Run(inserting.Component, inserting.InputCollection[0].ID, insertColumns, new object[] { "Smith", "smith@example.com" }, new object[] { "Jones", null });
        List<Dictionary<string, object>> records = service.Records("Prospects");
        Assert.Equal(new[] { "Smith", "Jones" }, records.Select(r => (string)r["last_name"]));
        Assert.Equal("smith@example.com", ((Dictionary<string, object>)((System.Collections.IList)records[0]["email"])[0])["email_address"]);
        Assert.False(records[1].ContainsKey("email"));
        buffer.CurrentRow = 1;
        Assert.Equal(records[1]["id"] + ":" + inserting.OutputCollection[1].ID, buffer[2] + ":" + buffer.GetRowOutput(1));

        var (updating, updateColumns) = destination(new[] { "id", "last_name" }, 0);
        buffer = CloudProviderTests.Run(updating.Component, updating.InputCollection[0].ID, updateColumns, new object[] { records[0]["id"], "Smythe" }, new object[] { Guid.NewGuid().ToString(), "Nobody" });
        Assert.Equal(new[] { "Smythe", "Jones" }, records.Select(r => (string)r["last_name"]));
        Assert.Equal(new[] { updating.OutputCollection[1].ID, updating.OutputCollection[0].ID }, new[] { 0, 1 }.Select(buffer.GetRowOutput));
        buffer.CurrentRow = 1;
        Assert.Contains("Could not find record.", (string)buffer[2]);
      }
    }

    // 105's lookup through its connection manager in a package of the host: a key's record gives the copied column,
    // a key with no record goes to no match.
    [Fact]
    public void TheIntegrationServicesLookupFindsABugByItsName()
    {
      service.AddModule("Bugs", "id", "id", "name", "name", "bug_number", "int");
      service.Records("Bugs").Add(new Dictionary<string, object> { { "id", "c3" }, { "name", "Crash" }, { "bug_number", 7 } });
      var manager = new Devart.SSIS.Sugar.SugarConnectionManager { ConnectionString = "Server=http://127.0.0.1:" + port + "/;User Id=admin;Password=secret" };
      Assert.Equal(new object[] { "7", null }, IntegrationServicesTests.LookUp(manager, "QuadeNiaugar", new Devart.SSIS.Sugar.SugarLookup(), "Bugs", "name", "bug_number", "Crash", "Hang"));
    }
  }
}
