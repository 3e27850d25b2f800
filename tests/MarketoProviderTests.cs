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
    readonly int port = Ports.Next();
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

    string Settings => "Client Id=client1;Client secret=secret1;Domain=123-abc-456;Proxy Host=127.0.0.1;Proxy Port=" + port;

    IDbConnection Connect(string settings = null)
    {
      Type type = typeof(IOptionGroup).Assembly.GetType("Devart.Data.Marketo.MarketoConnection", true);
      var connection = (IDbConnection)Activator.CreateInstance(type, settings ?? Settings);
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
    // A snippet's content is fetched by its id: after the fetch for the second snippet fails, reading it again fetches it
    // again instead of giving the first snippet's content.
    [Fact]
    public void ASnippetsContentIsFetchedAgainAfterAFailedFetch()
    {
      service.AddSnippet(2001, "Header", "<p>One</p>");
      service.AddSnippet(2002, "Footer", "<p>Two</p>", true);
      using (IDbConnection connection = Connect())
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "SELECT Id, HTML FROM Snippets";
        using (IDataReader reader = command.ExecuteReader())
        {
          Assert.True(reader.Read());
          Assert.Equal("<p>One</p>", reader.GetString(1));
          Assert.True(reader.Read());
          Assert.Contains("System error", Assert.ThrowsAny<Exception>(() => reader.GetString(1)).Message);
          Assert.Equal("<p>Two</p>", reader.GetString(1));
        }
      }
    }

    // The bulk extract's CSV reader: a record's CRLF split by the 4096-char read, and a last record with no line break.
    [Fact]
    public void TheBulkExtractReaderReadsACrlfSplitByTheBufferAndALastRecordWithoutLineBreak()
    {
      Type type = typeof(IOptionGroup).Assembly.GetType("Devart.Data.Marketo.MarketoDataReader+CsvResultReader", true);
      byte[] csv = System.Text.Encoding.ASCII.GetBytes(new string('x', 4093) + ",1\r\nb,2");
      using (var reader = (IDisposable)Activator.CreateInstance(type, new System.IO.MemoryStream(csv), 2))
      {
        Func<bool> next = () => (bool)type.GetMethod("ReadNextRecord").Invoke(reader, null);
        Func<int, string> field = i => (string)type.GetMethod("GetField").Invoke(reader, new object[] { i });
        Assert.True(next());
        Assert.Equal("1", field(1));
        Assert.True(next());
        Assert.Equal("b", field(0));
        Assert.Equal("2", field(1));
        Assert.False(next());
      }
    }

    // 093's Integration Services connection manager (on 080's CommonConnectionManager) in a package of the host
    // (stubs/Microsoft.SqlServer.Dts): the client keys kept apart and saved as sensitive; the helper gives them to a
    // component's connection, which reads the stand-in; the manager's own connection needs the licence.
    [Fact]
    public void TheIntegrationServicesConnectionManagerKeepsTheKeysApartAndGivesThemToAComponent()
    {
      var manager = new Devart.SSIS.Marketo.MarketoConnectionManager { ConnectionString = Settings };
      Assert.DoesNotContain("secret1", manager.ConnectionString);
      Assert.Equal(Microsoft.SqlServer.Dts.Runtime.DTSExecResult.Success, manager.Validate(null));
      var document = new System.Xml.XmlDocument();
      manager.SaveToXML(document, null);
      Assert.Equal("secret1", document.SelectSingleNode("MarketoConnectionManager/ClientSecret[@Sensitive='1']").InnerText);
      var loaded = new Devart.SSIS.Marketo.MarketoConnectionManager();
      loaded.LoadFromXML(document.DocumentElement, null);
      Assert.Equal(manager.ConnectionString, loaded.ConnectionString);
      Assert.Equal("Devart SSIS Data Flow Components for Marketo is not installed.", Assert.Throws<InvalidOperationException>(() => loaded.AcquireConnection(null)).Message);
      var connectionManager = new Microsoft.SqlServer.Dts.Runtime.Package().Connections.Add("DevartMarketo", loaded);
      object helper = loaded.GetType().Assembly.GetType("Devart.SSIS.Marketo.MarketoComponentInfo", true).GetField("Instance").GetValue(null);
      var builder = (System.Data.Common.DbConnectionStringBuilder)Activator.CreateInstance(loaded.GetType().Assembly.GetType("Devart.Data.Marketo.MarketoConnectionStringBuilder", true), loaded.ConnectionString);
      helper.GetType().GetMethod("ApplyConnectionManagerSettings").Invoke(helper, new object[] { connectionManager, builder });
      using (IDbConnection connection = Connect(builder.ConnectionString))
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "SELECT Name FROM Lists WHERE Name = 'Webinar'";
        Assert.Equal("Webinar", command.ExecuteScalar());
      }
    }

    // 093's lookup through its connection manager in a package of the host: a list's id by its name.
    [Fact]
    public void TheIntegrationServicesLookupFindsAListByItsName()
    {
      var manager = new Devart.SSIS.Marketo.MarketoConnectionManager { ConnectionString = Settings };
      Assert.Equal(new object[] { null, "1002" }, IntegrationServicesTests.LookUp(manager, "DevartMarketo", new Devart.SSIS.Marketo.MarketoLookup(), "Lists", "Name", "Id", "Other", "Webinar"));
    }
  }
}
