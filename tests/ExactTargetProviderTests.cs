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
    readonly int port = 21000 + new Random().Next(1000);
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

    IDbConnection Connect(string password = "secret1")
    {
      Type type = typeof(IOptionGroup).Assembly.GetType("Devart.Data.ExactTarget.ExactTargetConnection2", true);
      var connection = (IDbConnection)Activator.CreateInstance(type, "User=admin;Password=" + password + ";Url=http://127.0.0.1:" + port + "/Service.asmx");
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
  }
}
