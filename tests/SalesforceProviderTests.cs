using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Devart.Shell;
using SalesforceService;
using Xunit;

namespace Tests
{
  // The Salesforce provider (102-104, Devart.Data.Salesforce) as a caller uses it through ADO.NET, against the partner
  // SOAP service stand-in (stubs/SalesforceService), reached through the Host setting.
  public class SalesforceProviderTests : IDisposable
  {
    readonly int port = Ports.Next();
    readonly PartnerApi service;

    public SalesforceProviderTests()
    {
      service = new PartnerApi(port, "ann@example.com", "secret1token");
      service.AddObject("Account", "001", new[] { "Name", "string" }, new[] { "Industry", "string" }, new[] { "Employees", "int" });
      service.Add("Account", new Dictionary<string, string> { { "Name", "Ann Ltd" }, { "Industry", "Retail" }, { "Employees", "12" } });
      service.Add("Account", new Dictionary<string, string> { { "Name", "Bob Inc" }, { "Industry", "Energy" }, { "Employees", "40" } });
    }

    public void Dispose()
    {
      service.Dispose();
    }

    DbConnection Connect(string password)
    {
      Type type = typeof(IOptionGroup).Assembly.GetType("Devart.Data.Salesforce.SalesforceConnection2", true);
      var connection = (DbConnection)Activator.CreateInstance(type, "User Id=ann@example.com;Password=" + password + ";Security Token=token;Host=127.0.0.1:" + port);
      connection.Open();
      return connection;
    }

    static int Execute(DbConnection connection, string text)
    {
      using (DbCommand command = connection.CreateCommand())
      {
        command.CommandText = text;
        return command.ExecuteNonQuery();
      }
    }

    [Fact]
    public void ListsSelectsWithAFilterInsertsUpdatesAndDeletes()
    {
      using (DbConnection connection = Connect("secret1"))
      {
        Assert.Contains(connection.GetSchema("Tables").Rows.Cast<DataRow>(), row => row.ItemArray.Contains("Account"));
        using (DbCommand command = connection.CreateCommand())
        {
          command.CommandText = "SELECT Id, Name, Employees FROM Account WHERE Industry = 'Energy'";
          using (DbDataReader reader = command.ExecuteReader())
          {
            Assert.True(reader.Read());
            Assert.Equal("Bob Inc", reader.GetString(1));
            Assert.Equal(40, Convert.ToInt32(reader.GetValue(2)));
            Assert.False(reader.Read());
          }
        }
        Assert.Equal(1, Execute(connection, "INSERT INTO Account (Name, Industry) VALUES ('Cy Co', 'Retail')"));
        Dictionary<string, string> cy = service.Records("Account").Last();
        Assert.Equal("Cy Co", cy["Name"]);
        Assert.Equal(1, Execute(connection, "UPDATE Account SET Industry = 'Media' WHERE Id = '" + cy["Id"] + "'"));
        Assert.Equal("Media", cy["Industry"]);
        Assert.Equal(1, Execute(connection, "DELETE FROM Account WHERE Name = 'Ann Ltd'"));
        Assert.Equal(new[] { "Bob Inc", "Cy Co" }, service.Records("Account").Select(r => r["Name"]));
      }
    }

    [Fact]
    public void AWrongPasswordGivesTheServiceFault()
    {
      Exception error = Record.Exception(() => Connect("wrong").Dispose());
      Assert.Contains("Invalid username, password, security token", error.Message);
    }
  }
}
