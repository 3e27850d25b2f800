using System;
using System.Data;
using System.Linq;
using Devart.Shell;
using MarketoService;
using Xunit;

namespace Tests
{
  // The Marketo provider (093/094, Devart.Data.Marketo) as a caller uses it through ADO.NET, against the REST service
  // stand-in (stubs/MarketoService): its Proxy Host and Proxy Port settings send the requests for the Domain's
  // "{domain}.mktorest.com" to the stand-in on 127.0.0.1.
  public class MarketoProviderTests : IDisposable
  {
    readonly int port = 22000 + new Random().Next(1000);
    readonly RestService service;

    public MarketoProviderTests()
    {
      service = new RestService(port, "client1", "secret1");
      service.AddList(1001, "Newsletter", "Spring");
      service.AddList(1002, "Webinar", "Autumn");
    }

    public void Dispose()
    {
      service.Dispose();
    }

    IDbConnection Connect()
    {
      Type type = typeof(IOptionGroup).Assembly.GetType("Devart.Data.Marketo.MarketoConnection", true);
      var connection = (IDbConnection)Activator.CreateInstance(type, "Client Id=client1;Client secret=secret1;Domain=123-abc-456;Proxy Host=127.0.0.1;Proxy Port=" + port);
      connection.Open();
      return connection;
    }

    [Fact]
    public void ListsTablesAndSelectsWithAFilter()
    {
      using (var connection = (System.Data.Common.DbConnection)Connect())
      {
        DataTable tables = connection.GetSchema("Tables");
        Assert.Contains(tables.Rows.Cast<DataRow>(), row => row.ItemArray.Contains("Lists"));
        using (IDbCommand command = connection.CreateCommand())
        {
          command.CommandText = "SELECT Id, Name, ProgramName FROM Lists WHERE Name = 'Webinar'";
          using (IDataReader reader = command.ExecuteReader())
          {
            Assert.True(reader.Read());
            Assert.Equal(1002, Convert.ToInt32(reader.GetValue(0)));
            Assert.Equal("Autumn", reader.GetString(2));
            Assert.False(reader.Read());
          }
        }
        Assert.Contains(service.Requests, r => r.StartsWith("GET /rest/v1/lists.json") && r.Contains("name=Webinar"));
      }
    }

    [Fact]
    public void InsertUpdateAndDeleteChangeThePrograms()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "INSERT INTO Programs (Name, \"Type\", Channel, Folder_Id, Folder_Type) VALUES ('Spring Sale', 'Default', 'Email Blast', 12, 'Folder')";
        Assert.Equal(1, command.ExecuteNonQuery());
        var program = service.Programs.Single();
        Assert.Equal("Spring Sale", program["name"]);
        Assert.Equal(12, ((System.Collections.Generic.Dictionary<string, object>)program["folder"])["id"]);

        command.CommandText = "UPDATE Programs SET Description = 'Offers' WHERE Id = " + program["id"];
        Assert.Equal(1, command.ExecuteNonQuery());
        Assert.Equal("Offers", program["description"]);

        command.CommandText = "DELETE FROM Programs WHERE Id = " + program["id"];
        Assert.Equal(1, command.ExecuteNonQuery());
        Assert.Empty(service.Programs);
      }
    }
  }
}
