using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using BigQueryService;
using Devart.Shell;
using Xunit;

namespace Tests
{
  // The BigQuery provider (081/082, Devart.Data.BigQuery) as a caller uses it through ADO.NET, against the service
  // stand-in (stubs/BigQueryService): its Proxy Host and Proxy Port settings send the requests for www.googleapis.com
  // (the token refresh and the warehouse API) to the stand-in on 127.0.0.1.
  public class BigQueryProviderTests : IDisposable
  {
    readonly int port = Ports.Next();
    readonly WarehouseService service;

    public BigQueryProviderTests()
    {
      service = new WarehouseService(port, "acme", "client", "secret", "refresh");
      service.AddTable("shop", "people", "id:INTEGER", "name:STRING", "age:INTEGER");
      service.AddRow("shop", "people", 1, "Ann", 31);
      service.AddRow("shop", "people", 2, "Bob", 25);
      service.AddRow("shop", "people", 3, "Cid", 40);
      service.PageSize = 1;
    }

    public void Dispose()
    {
      service.Dispose();
    }

    DbConnection Connect(string refreshToken = "refresh")
    {
      Type type = typeof(IOptionGroup).Assembly.GetType("Devart.Data.BigQuery.BigQueryConnection", true);
      var connection = (DbConnection)Activator.CreateInstance(type, "Refresh Token=" + refreshToken + ";Client Id=client;Client Secret=secret;Project Id=acme;DataSet Id=shop;Proxy Host=127.0.0.1;Proxy Port=" + port);
      connection.Open();
      return connection;
    }

    [Fact]
    public void ListsTheDataSetTables()
    {
      using (DbConnection connection = Connect())
      {
        DataTable tables = connection.GetSchema("Tables");
        Assert.Contains(tables.Rows.Cast<DataRow>(), row => (string)row["DataSet"] == "shop" && (string)row["Name"] == "people");
      }
    }

    [Fact]
    public void InformationSchemaListsTheColumnsOfATable()
    {
      using (DbConnection connection = Connect())
      using (DbCommand command = connection.CreateCommand())
      {
        command.CommandText = "SELECT COLUMN_NAME FROM SYS_COLUMNS WHERE TABLE_NAME = 'people'";
        using (DbDataReader reader = command.ExecuteReader())
        {
          var names = new System.Collections.Generic.List<string>();
          while (reader.Read())
            names.Add(reader.GetString(0));
          Assert.Equal(new[] { "id", "name", "age" }, names);
        }
      }
    }

    [Fact]
    public void InformationSchemaFiltersOnTwoColumnsJoinedByOrKeepRowsMatchingEither()
    {
      using (DbConnection connection = Connect())
      using (DbCommand command = connection.CreateCommand())
      {
        command.CommandText = "SELECT COLUMN_NAME FROM SYS_COLUMNS WHERE TABLE_NAME = 'people' OR COLUMN_NAME = 'id'";
        using (DbDataReader reader = command.ExecuteReader())
        {
          var names = new System.Collections.Generic.List<string>();
          while (reader.Read())
            names.Add(reader.GetString(0));
          Assert.Equal(new[] { "id", "name", "age" }, names);
        }
      }
    }

    [Fact]
    public void ACommandThatEndsWithALineCommentPreparesAndRuns()
    {
      using (DbConnection connection = Connect())
      using (DbCommand command = connection.CreateCommand())
      {
        command.CommandText = "SELECT name FROM shop.people WHERE age > 30 --";
        command.Prepare();
        using (DbDataReader reader = command.ExecuteReader())
        {
          Assert.True(reader.Read());
          Assert.Equal("Ann", reader.GetString(0));
        }
      }
    }

    [Fact]
    public void SelectWithFilterReadsTheMatchingRowsPageByPage()
    {
      using (DbConnection connection = Connect())
      using (DbCommand command = connection.CreateCommand())
      {
        command.CommandText = "SELECT name, age FROM shop.people WHERE age > @age";
        DbParameter age = command.CreateParameter();
        age.ParameterName = "@age";
        age.DbType = DbType.Int64;
        age.Value = 26L;
        command.Parameters.Add(age);
        using (DbDataReader reader = command.ExecuteReader())
        {
          Assert.True(reader.Read());
          Assert.Equal("Ann", reader.GetString(0));
          Assert.Equal(31L, reader.GetInt64(1));
          Assert.True(reader.Read());
          Assert.Equal("Cid", reader.GetString(0));
          Assert.False(reader.Read());
        }
      }
    }

    [Fact]
    public void InsertUpdateAndDeleteChangeTheTable()
    {
      using (DbConnection connection = Connect())
      using (DbCommand command = connection.CreateCommand())
      {
        command.CommandText = "INSERT INTO people (id, name, age) VALUES (4, 'Dee', 22)";
        Assert.Equal(1, command.ExecuteNonQuery());
        command.CommandText = "UPDATE people SET age = 23 WHERE name = 'Dee'";
        Assert.Equal(1, command.ExecuteNonQuery());
        Assert.Equal("23", service.Rows("shop", "people").Single(r => r["name"] == "Dee")["age"]);
        command.CommandText = "DELETE FROM people WHERE age < 30";
        Assert.Equal(2, command.ExecuteNonQuery());
        Assert.Equal(new[] { "Ann", "Cid" }, service.Rows("shop", "people").Select(r => r["name"]));
      }
    }

    [Fact]
    public void AWrongRefreshTokenFailsToOpen()
    {
      Assert.ThrowsAny<DbException>(() => Connect("stale").Dispose());
    }
  }
}
