using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Shell;
using ExactTargetService;
using Xunit;

namespace Tests
{
  // The ExactTarget provider (085, Devart.Data.ExactTarget) as a caller uses it through ADO.NET, against the SOAP
  // service stand-in (stubs/ExactTargetService), named by the Url setting.
  public class ExactTargetProviderTests : IDisposable
  {
    readonly int port = Ports.Next();
    readonly PartnerService service;

    public ExactTargetProviderTests()
    {
      service = new PartnerService(port, "admin", "secret1");
      service.AddObject("Subscriber", new[] { "ID", "Int32" }, new[] { "EmailAddress", "String" }, new[] { "SubscriberKey", "String" }, new[] { "Status", "SubscriberStatus" });
      service.Records("Subscriber").Add(new Dictionary<string, string> { { "ID", "1" }, { "EmailAddress", "ann@example.com" }, { "SubscriberKey", "ann" }, { "Status", "Active" } });
      service.Records("Subscriber").Add(new Dictionary<string, string> { { "ID", "2" }, { "EmailAddress", "bob@example.com" }, { "SubscriberKey", "bob" }, { "Status", "Unsubscribed" } });
    }

    public void Dispose()
    {
      service.Dispose();
    }

    IDbConnection Connect(string password = "secret1", string connectionString = null)
    {
      Type type = typeof(IOptionGroup).Assembly.GetType("Devart.Data.ExactTarget.ExactTargetConnection2", true);
      var connection = (IDbConnection)Activator.CreateInstance(type, connectionString ?? "User=admin;Password=" + password + ";Url=http://127.0.0.1:" + port + "/Service.asmx");
      connection.Open();
      return connection;
    }

    [Fact]
    public void TablesListTheServiceObjects()
    {
      using (var connection = (System.Data.Common.DbConnection)Connect())
      {
        DataTable tables = connection.GetSchema("Tables");
        Assert.Contains(tables.Rows.Cast<DataRow>(), row => row.ItemArray.Contains("Subscriber"));
      }
    }

    [Fact]
    public void AWrongPasswordGivesTheServiceFault()
    {
      using (IDbConnection connection = Connect("wrong"))
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "SELECT ID FROM Subscriber";
        Exception error = Record.Exception(() => command.ExecuteReader().Dispose());
        Assert.Contains("Login Failed", error.Message);
      }
    }

    [Fact]
    public void SelectWithFilterReadsTheMatchingSubscriber()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "SELECT ID, EmailAddress, Status FROM Subscriber WHERE SubscriberKey = 'bob'";
        using (IDataReader reader = command.ExecuteReader())
        {
          Assert.True(reader.Read());
          Assert.Equal(2, Convert.ToInt32(reader.GetValue(0)));
          Assert.Equal("bob@example.com", reader.GetString(1));
          Assert.Equal("Unsubscribed", reader.GetString(2));
          Assert.False(reader.Read());
        }
      }
    }

    [Fact]
    public void InsertUpdateAndDeleteChangeTheSubscribers()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "INSERT INTO Subscriber (EmailAddress, SubscriberKey) VALUES ('cy@example.com', 'cy')";
        Assert.Equal(1, command.ExecuteNonQuery());
        Dictionary<string, string> cy = service.Records("Subscriber").Single(r => r["SubscriberKey"] == "cy");
        Assert.Equal("3", cy["ID"]);

        command.CommandText = "UPDATE Subscriber SET EmailAddress = 'cyd@example.com' WHERE ID = 3";
        Assert.Equal(1, command.ExecuteNonQuery());
        Assert.Equal("cyd@example.com", cy["EmailAddress"]);

        command.CommandText = "DELETE FROM Subscriber WHERE ID = 1";
        Assert.Equal(1, command.ExecuteNonQuery());
        Assert.Equal(new[] { "bob", "cy" }, service.Records("Subscriber").Select(r => r["SubscriberKey"]));
      }
    }
    // 085's Integration Services connection manager (on 080's CommonConnectionManager) in a package of the host
    // (stubs/Microsoft.SqlServer.Dts): the password kept apart and saved as sensitive; the helper gives it to a
    // component's connection, which it checks against the stand-in; the manager's own connection needs the licence.
    [Fact]
    public void TheIntegrationServicesConnectionManagerKeepsThePasswordApartAndGivesItToAComponent()
    {
      var manager = new Devart.SSIS.ExactTarget.ExactTargetConnectionManager { ConnectionString = "User=admin;Password=secret1;Url=http://127.0.0.1:" + port + "/Service.asmx" };
      Assert.DoesNotContain("secret1", manager.ConnectionString);
      Assert.Equal(Microsoft.SqlServer.Dts.Runtime.DTSExecResult.Success, manager.Validate(null));
      var document = new System.Xml.XmlDocument();
      manager.SaveToXML(document, null);
      Assert.Equal("secret1", document.SelectSingleNode("ExactTargetConnectionManager/Password[@Sensitive='1']").InnerText);
      var loaded = new Devart.SSIS.ExactTarget.ExactTargetConnectionManager();
      loaded.LoadFromXML(document.DocumentElement, null);
      Assert.Equal(manager.ConnectionString, loaded.ConnectionString);
      Assert.Equal("Devart SSIS Data Flow Components for ExactTarget is not installed.", Assert.Throws<InvalidOperationException>(() => loaded.AcquireConnection(null)).Message);
      var connectionManager = new Microsoft.SqlServer.Dts.Runtime.Package().Connections.Add("DevartExactTarget", loaded);
      object helper = loaded.GetType().Assembly.GetType("Devart.SSIS.ExactTarget.ExactTargetConnectionManagerInfo", true).GetField("Instance").GetValue(null);
      var builder = (System.Data.Common.DbConnectionStringBuilder)Activator.CreateInstance(loaded.GetType().Assembly.GetType("Devart.Data.ExactTarget.ExactTargetConnectionStringBuilder", true), loaded.ConnectionString);
      helper.GetType().GetMethod("ApplyConnectionManagerSettings").Invoke(helper, new object[] { connectionManager, builder });
      using (IDbConnection connection = Connect(connectionString: builder.ConnectionString))
      {
        service.AddObject("List", new[] { "ID", "Int32" }, new[] { "ListName", "String" });
        helper.GetType().GetMethod("OnConnectionOpened").Invoke(helper, new object[] { connection });
        using (IDbCommand command = connection.CreateCommand())
        {
          command.CommandText = "SELECT SubscriberKey FROM Subscriber WHERE EmailAddress = 'bob@example.com'";
          Assert.Equal("bob", command.ExecuteScalar());
        }
      }
    }

    // 085's lookup through its connection manager in a package of the host: a subscriber's key by its e-mail address.
    [Fact]
    public void TheIntegrationServicesLookupFindsASubscriberByItsAddress()
    {
      var manager = new Devart.SSIS.ExactTarget.ExactTargetConnectionManager { ConnectionString = "User=admin;Password=secret1;Url=http://127.0.0.1:" + port + "/Service.asmx" };
      Assert.Equal(new object[] { "bob", null }, IntegrationServicesTests.LookUp(manager, "DevartExactTarget", new Devart.SSIS.ExactTarget.ExactTargetLookup(), "Subscriber", "EmailAddress", "SubscriberKey", "bob@example.com", "cid@example.com"));
    }
  }
}
