using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Shell;
using MailChimpService;
using Xunit;

namespace Tests
{
  // The MailChimp provider (091, Devart.Data.MailChimp, API 2.0 by default) as a caller uses it through ADO.NET, against
  // the service stand-in (stubs/MailChimpService): its Proxy Host and Proxy Port settings send the requests for the API
  // key's data centre to the stand-in on 127.0.0.1.
  public class MailChimpProviderTests : IDisposable
  {
    readonly int port = Ports.Next();
    readonly ChimpService service;

    public MailChimpProviderTests()
    {
      service = new ChimpService(port, "0123abcd-us7");
      service.AddFolder("News", "campaign");
      service.AddFolder("Layouts", "template");
    }

    public void Dispose()
    {
      service.Dispose();
    }

    IDbConnection Connect(string settings = "")
    {
      Type type = typeof(IOptionGroup).Assembly.GetType("Devart.Data.MailChimp.MailChimpConnection3", true);
      var connection = (IDbConnection)Activator.CreateInstance(type, "API Key=0123abcd-us7;Proxy Host=127.0.0.1;Proxy Port=" + port + settings);
      connection.Open();
      return connection;
    }

    [Fact]
    public void ListsTheServiceTables()
    {
      using (var connection = (System.Data.Common.DbConnection)Connect())
      {
        DataTable tables = connection.GetSchema("Tables");
        Assert.Contains(tables.Rows.Cast<DataRow>(), row => Array.IndexOf(row.ItemArray, "Folders") >= 0);
      }
    }

    // The compact spelling of the API key option, which the connection string builder accepts too.
    [Fact]
    public void ConnectsWithTheCompactApiKeySpelling()
    {
      Type type = typeof(IOptionGroup).Assembly.GetType("Devart.Data.MailChimp.MailChimpConnection3", true);
      using (var connection = (IDbConnection)Activator.CreateInstance(type, "APIKey=0123abcd-us7;Proxy Host=127.0.0.1;Proxy Port=" + port))
      using (IDbCommand command = connection.CreateCommand())
      {
        connection.Open();
        command.CommandText = "SELECT Name FROM Folders WHERE \"Type\" = 'campaign'";
        Assert.Equal("News", command.ExecuteScalar());
      }
    }

    [Fact]
    public void SelectWithFilterReadsTheFoldersOfThatType()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "SELECT Id, Name FROM Folders WHERE \"Type\" = 'template'";
        using (IDataReader reader = command.ExecuteReader())
        {
          Assert.True(reader.Read());
          Assert.Equal("Layouts", reader.GetString(1));
          Assert.False(reader.Read());
        }
      }
    }

    [Fact]
    public void InsertUpdateAndDeleteChangeTheFolders()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "INSERT INTO Folders (Name, \"Type\") VALUES ('Sales', 'campaign')";
        Assert.Equal(1, command.ExecuteNonQuery());
        Dictionary<string, object> sales = service.Folders.Single(f => (string)f["name"] == "Sales");
        Assert.Equal(3, sales["folder_id"]);

        command.CommandText = "UPDATE Folders SET Name = 'Offers' WHERE Id = 3 AND \"Type\" = 'campaign'";
        Assert.Equal(1, command.ExecuteNonQuery());
        Assert.Equal("Offers", sales["name"]);

        command.CommandText = "DELETE FROM Folders WHERE Name = 'News'";
        Assert.Equal(1, command.ExecuteNonQuery());
        Assert.Equal(new[] { "Layouts", "Offers" }, service.Folders.Select(f => (string)f["name"]));
      }
    }

    // API 3.0: the campaign folders read with a filter (applied on the rows read), inserted, renamed and deleted.
    [Fact]
    public void ApiVersion3ListsReadsAndChangesTheCampaignFolders()
    {
      using (IDbConnection connection = Connect(";API Version=v3"))
      using (IDbCommand command = connection.CreateCommand())
      {
        Assert.Contains(((System.Data.Common.DbConnection)connection).GetSchema("Tables").Rows.Cast<DataRow>(), row => row.ItemArray.Contains("CampaignFolders"));
        command.CommandText = "SELECT Id, Name FROM CampaignFolders WHERE Name = 'News'";
        using (IDataReader reader = command.ExecuteReader())
        {
          Assert.True(reader.Read());
          Assert.Equal("1", reader.GetString(0));
          Assert.False(reader.Read());
        }
        command.CommandText = "INSERT INTO CampaignFolders (Name) VALUES ('Sales')";
        Assert.Equal(1, command.ExecuteNonQuery());
        command.CommandText = "UPDATE CampaignFolders SET Name = 'Offers' WHERE Id = '3'";
        Assert.Equal(1, command.ExecuteNonQuery());
        Assert.Equal("Offers", service.Folders.Single(f => (int)f["folder_id"] == 3)["name"]);
        command.CommandText = "DELETE FROM CampaignFolders WHERE Id = '1'";
        Assert.Equal(1, command.ExecuteNonQuery());
        Assert.DoesNotContain(service.Folders, f => (string)f["name"] == "News");
      }
    }
  }
}
