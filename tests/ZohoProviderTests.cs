using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Devart.Shell;
using Xunit;
using ZohoService;

namespace Tests
{
  // The Zoho provider's connection string (107's ZohoConnectionStringBuilder), as a connection reads it.
  public class ZohoProviderTests
  {
    static DbConnectionStringBuilder Builder(string connectionString)
    {
      Type type = typeof(IOptionGroup).Assembly.GetType("Devart.Data.Zoho.ZohoConnectionStringBuilder", true);
      return (DbConnectionStringBuilder)Activator.CreateInstance(type, connectionString);
    }

    static object Version(DbConnectionStringBuilder builder)
    {
      return builder.GetType().GetProperty("APIVersion").GetValue(builder).ToString();
    }

    [Fact]
    public void ApiVersionSetOnABuilderIsReadBackFromItsConnectionString()
    {
      DbConnectionStringBuilder builder = Builder("Domain=127.0.0.1:8080;Client Id=c");
      Assert.Equal("v1", Version(builder));
      builder.GetType().GetProperty("APIVersion").SetValue(builder, Enum.Parse(builder.GetType().GetProperty("APIVersion").PropertyType, "v2"));
      DbConnectionStringBuilder copy = Builder(builder.ConnectionString);
      Assert.Equal("v2", Version(copy));
      Assert.Equal("127.0.0.1:8080", copy.GetType().GetProperty("Domain").GetValue(copy));
      Assert.Equal("v2", Version(Builder("API Version=ver2.0")));
      Assert.ThrowsAny<Exception>(() => Builder("API Version=3"));
    }

    // API 1 (the default) connected to the CRM stand-in (stubs/ZohoService), named by the Domain setting.
    static DbConnection Open(CrmService service, int port, string connectionString = null)
    {
      service.AddModule("Leads", new[] { "Lead Owner", "OwnerLookup", "false" }, new[] { "Last Name", "Text", "true" }, new[] { "Company", "Text", "false" }, new[] { "Email", "Email", "false" });
      Type type = typeof(IOptionGroup).Assembly.GetType("Devart.Data.Zoho.ZohoConnection2", true);
      var connection = (DbConnection)Activator.CreateInstance(type, connectionString ?? "Domain=http://127.0.0.1:" + port + ";Security Token=tok");
      connection.Open();
      return connection;
    }

    static int Execute(DbConnection connection, string sql)
    {
      using (DbCommand command = connection.CreateCommand())
      {
        command.CommandText = sql;
        return command.ExecuteNonQuery();
      }
    }

    [Fact]
    public void InsertsUpdatesAndDeletesLeads()
    {
      int port = Ports.Next();
      using (var service = new CrmService(port, "tok"))
      using (DbConnection connection = Open(service, port))
      {
        Assert.Equal(1, Execute(connection, "INSERT INTO Leads (\"Last Name\", Company) VALUES ('Cy', 'Cy Co')"));
        Dictionary<string, string> lead = service.Records("Leads").Single();
        Assert.Equal("Cy Co", lead["Company"]);
        Assert.Equal(1, Execute(connection, "UPDATE Leads SET Company = 'Cy Ltd' WHERE LEADID = '" + lead["LEADID"] + "'"));
        Assert.Equal("Cy Ltd", service.Records("Leads").Single()["Company"]);
        Assert.Equal(1, Execute(connection, "DELETE FROM Leads WHERE LEADID = '" + lead["LEADID"] + "'"));
        Assert.Empty(service.Records("Leads"));
        using (DbCommand command = connection.CreateCommand())
        {
          command.CommandText = "CALL getdeleted('Leads', NULL)";
          using (DbDataReader reader = command.ExecuteReader())
          {
            Assert.True(reader.Read());
            Assert.Equal(lead["LEADID"], reader.GetValue(0).ToString());
          }
        }
      }
    }

    // API 1 (the default) against the CRM stand-in (stubs/ZohoService), named by the Domain setting.
    [Fact]
    public void ConnectsListsModulesAndSelectsWithAFilter()
    {
      int port = Ports.Next();
      using (var service = new CrmService(port, "tok"))
      {
        using (DbConnection connection = Open(service, port))
        {
          service.Records("Leads").Add(new Dictionary<string, string> { { "LEADID", "1" }, { "Last Name", "Ann" }, { "Company", "Ann Ltd" }, { "Email", "ann@example.com" } });
          service.Records("Leads").Add(new Dictionary<string, string> { { "LEADID", "2" }, { "Last Name", "Bob" }, { "Company", "Bob Inc" }, { "Email", "bob@example.com" } });
          Assert.Contains(connection.GetSchema("Tables").Rows.Cast<DataRow>(), row => Array.IndexOf(row.ItemArray, "Leads") >= 0);
          using (DbCommand command = connection.CreateCommand())
          {
            command.CommandText = "SELECT LEADID, Company FROM Leads WHERE Email = 'bob@example.com'";
            using (DbDataReader reader = command.ExecuteReader())
            {
              Assert.True(reader.Read());
              Assert.Equal("2", reader.GetString(0));
              Assert.Equal("Bob Inc", reader.GetString(1));
              Assert.False(reader.Read());
            }
          }
        }
      }
    }

    // API 2 against its stand-in (stubs/ZohoService CrmServiceV2), reached through the Proxy Host and Proxy Port settings.
    [Fact]
    public void Api2SignsInListsSelectsWithAFilterInsertsUpdatesAndDeletes()
    {
      int port = Ports.Next();
      using (var service = new CrmServiceV2(port, "refresh", "client", "secret"))
      {
        service.AddModule("Leads", new[] { "Owner", "ownerlookup" }, new[] { "Created_By", "ownerlookup" }, new[] { "Modified_By", "ownerlookup" }, new[] { "Last_Name", "text" }, new[] { "Company", "text" }, new[] { "Email", "email" });
        service.Records("Leads").Add(new Dictionary<string, object> { { "id", "11" }, { "Last_Name", "Ann" }, { "Company", "Ann Ltd" }, { "Email", "ann@example.com" } });
        service.Records("Leads").Add(new Dictionary<string, object> { { "id", "12" }, { "Last_Name", "Bob" }, { "Company", "Bob Inc" }, { "Email", "bob@example.com" } });
        Type type = typeof(IOptionGroup).Assembly.GetType("Devart.Data.Zoho.ZohoConnection2", true);
        using (var connection = (DbConnection)Activator.CreateInstance(type, "API Version=2;Refresh Token=refresh;Client Id=client;Client Secret=secret;Proxy Host=127.0.0.1;Proxy Port=" + port))
        {
          connection.Open();
          Assert.Contains(connection.GetSchema("Tables").Rows.Cast<DataRow>(), row => row.ItemArray.Contains("Leads"));
          using (DbCommand command = connection.CreateCommand())
          {
            command.CommandText = "SELECT Id, Company FROM Leads WHERE Email = 'bob@example.com'";
            using (DbDataReader reader = command.ExecuteReader())
            {
              Assert.True(reader.Read());
              Assert.Equal("12", reader.GetValue(0).ToString());
              Assert.Equal("Bob Inc", reader.GetString(1));
              Assert.False(reader.Read());
            }
          }
          Assert.Equal(1, Execute(connection, "INSERT INTO Leads (\"Last Name\", Company) VALUES ('Cy', 'Cy Co')"));
          string id = (string)service.Records("Leads").Last()["id"];
          Assert.Equal("Cy Co", service.Records("Leads").Last()["Company"]);
          Assert.Equal(1, Execute(connection, "UPDATE Leads SET Company = 'Cy Ltd' WHERE Id = " + id));
          Assert.Equal("Cy Ltd", service.Records("Leads").Last()["Company"]);
          Assert.Equal(1, Execute(connection, "DELETE FROM Leads WHERE Id = " + id));
          Assert.Equal(2, service.Records("Leads").Count);
          using (DbCommand command = connection.CreateCommand())
          {
            command.CommandText = "CALL getdeleted('Leads', NULL)";
            using (DbDataReader reader = command.ExecuteReader())
            {
              Assert.True(reader.Read());
              Assert.Equal(id, reader.GetValue(0).ToString());
            }
          }
        }
      }
    }
    // A last full page of 200 deleted ids is followed by an empty answer (204), which ends the paging.
    [Fact]
    public void Api2GetDeletedEndsAfterAFullLastPage()
    {
      int port = Ports.Next();
      using (var service = new CrmServiceV2(port, "refresh", "client", "secret"))
      {
        service.AddModule("Leads", new[] { "Owner", "ownerlookup" }, new[] { "Created_By", "ownerlookup" }, new[] { "Modified_By", "ownerlookup" }, new[] { "Last_Name", "text" }, new[] { "Company", "text" });
        for (int i = 1; i <= 200; i++)
          service.Records("Leads").Add(new Dictionary<string, object> { { "id", i.ToString() }, { "Last_Name", "L" + i }, { "Company", "C" } });
        Type type = typeof(IOptionGroup).Assembly.GetType("Devart.Data.Zoho.ZohoConnection2", true);
        using (var connection = (DbConnection)Activator.CreateInstance(type, "API Version=2;Refresh Token=refresh;Client Id=client;Client Secret=secret;Proxy Host=127.0.0.1;Proxy Port=" + port))
        {
          connection.Open();
          Assert.Equal(200, Execute(connection, "DELETE FROM Leads WHERE Company = 'C'"));
          var ids = System.Threading.Tasks.Task.Run(() =>
          {
            var read = new List<string>();
            using (DbCommand command = connection.CreateCommand())
            {
              command.CommandText = "CALL getdeleted('Leads', NULL)";
              using (DbDataReader reader = command.ExecuteReader())
                while (reader.Read())
                  read.Add(reader.GetValue(0).ToString());
            }
            return read;
          });
          Assert.True(ids.Wait(TimeSpan.FromSeconds(60)));
          Assert.Equal(200, ids.Result.Count);
        }
      }
    }

    // 107's Integration Services connection manager (on 080's CommonConnectionManager) in a package of the
    // host (stubs/Microsoft.SqlServer.Dts): the token kept apart, saved as sensitive, and given to a component's
    // connection by the helper, which opens on the stand-in; the manager's own connection needs the licence.
    [Fact]
    public void TheIntegrationServicesConnectionManagerKeepsTheTokenApartAndGivesItToAComponent()
    {
      int port = Ports.Next();
      using (var service = new CrmService(port, "tok"))
      {
        var manager = new Devart.SSIS.Zoho.ZohoConnectionManager { ConnectionString = "Domain=http://127.0.0.1:" + port + ";Security Token=tok" };
        Assert.DoesNotContain("=tok", manager.ConnectionString);
        Assert.Equal(Microsoft.SqlServer.Dts.Runtime.DTSExecResult.Success, manager.Validate(null));
        var document = new System.Xml.XmlDocument();
        manager.SaveToXML(document, null);
        Assert.Equal("tok", document.SelectSingleNode("ZohoConnectionManager/SecurityToken[@Sensitive='1']").InnerText);
        var loaded = new Devart.SSIS.Zoho.ZohoConnectionManager();
        loaded.LoadFromXML(document.DocumentElement, null);
        Assert.Equal(manager.ConnectionString, loaded.ConnectionString);
        Assert.Equal("Devart SSIS Data Flow Components for Zoho is not installed.", Assert.Throws<InvalidOperationException>(() => loaded.AcquireConnection(null)).Message);
        var connectionManager = new Microsoft.SqlServer.Dts.Runtime.Package().Connections.Add("DevartZoho", loaded);
        object helper = loaded.GetType().Assembly.GetType("Devart.SSIS.Zoho.ZohoConnectionManagerInfo", true).GetField("Instance").GetValue(null);
        DbConnectionStringBuilder builder = Builder(loaded.ConnectionString);
        helper.GetType().GetMethod("ApplyConnectionManagerSettings").Invoke(helper, new object[] { connectionManager, builder });
        using (DbConnection connection = Open(service, port, builder.ConnectionString))
          Assert.Contains(connection.GetSchema("Tables").Rows.Cast<DataRow>(), row => Array.IndexOf(row.ItemArray, "Leads") >= 0);
      }
    }

    // API 2: >= on a number column goes to the search endpoint as greater_equal.
    [Fact]
    public void Api2SelectsWithGreaterOrEqualOnANumber()
    {
      int port = Ports.Next();
      using (var service = new CrmServiceV2(port, "refresh", "client", "secret"))
      {
        service.AddModule("Leads", new[] { "Owner", "ownerlookup" }, new[] { "Created_By", "ownerlookup" }, new[] { "Modified_By", "ownerlookup" }, new[] { "Last_Name", "text" }, new[] { "Company", "text" }, new[] { "Employees", "integer" });
        service.Records("Leads").Add(new Dictionary<string, object> { { "id", "11" }, { "Last_Name", "Ann" }, { "Company", "Ann Ltd" }, { "Employees", 5 } });
        service.Records("Leads").Add(new Dictionary<string, object> { { "id", "12" }, { "Last_Name", "Bob" }, { "Company", "Bob Inc" }, { "Employees", 60 } });
        Type type = typeof(IOptionGroup).Assembly.GetType("Devart.Data.Zoho.ZohoConnection2", true);
        using (var connection = (DbConnection)Activator.CreateInstance(type, "API Version=2;Refresh Token=refresh;Client Id=client;Client Secret=secret;Proxy Host=127.0.0.1;Proxy Port=" + port))
        {
          connection.Open();
          using (DbCommand command = connection.CreateCommand())
          {
            command.CommandText = "SELECT Company FROM Leads WHERE Employees >= 50";
            using (DbDataReader reader = command.ExecuteReader())
            {
              Assert.True(reader.Read());
              Assert.Equal("Bob Inc", reader.GetString(0));
              Assert.False(reader.Read());
            }
          }
        }
      }
    }
  }
}
