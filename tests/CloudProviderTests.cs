using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BigcommerceService;
using Devart.Shell;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using Xunit;

namespace Tests
{
  // The Bigcommerce provider (080, Devart.Data.Bigcommerce) as a caller uses it through ADO.NET, against the store
  // service stand-in (stubs/BigcommerceService) on 127.0.0.1; basic sign-in, so the requests go to the Server setting.
  public class CloudProviderTests : IDisposable
  {
    readonly int port = Ports.Next();
    readonly StoreService store;

    public CloudProviderTests()
    {
      store = new StoreService(port);
      store.Add("products", new Dictionary<string, string> { { "id", "1" }, { "name", "Lamp" } });
      store.Add("products", new Dictionary<string, string> { { "id", "2" }, { "name", "Desk" } });
    }

    public void Dispose()
    {
      store.Dispose();
    }

    IDbConnection Connect()
    {
      Type type = typeof(IOptionGroup).Assembly.GetType("Devart.Data.Bigcommerce.BigcommerceConnection2", true);
      var connection = (IDbConnection)Activator.CreateInstance(type, "Server=http://127.0.0.1:" + port + "/;User Id=u;Authentication Token=t;Authentication Type=Basic");
      connection.Open();
      return connection;
    }

    [Fact]
    public void SelectWithFilterReadsTheMatchingProduct()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "SELECT Id, Name FROM Products WHERE Name = 'Desk'";
        using (IDataReader reader = command.ExecuteReader())
        {
          Assert.True(reader.Read());
          Assert.Equal("Desk", reader.GetString(1));
          Assert.False(reader.Read());
        }
      }
    }

    [Fact]
    public void SelectWithAFilterTheServiceCannotRunIsFilteredLocally()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "SELECT Id, Name FROM Products WHERE Name > 'E'";
        using (IDataReader reader = command.ExecuteReader())
        {
          Assert.True(reader.Read());
          Assert.Equal("Lamp", reader.GetString(1));
          Assert.False(reader.Read());
        }
      }
    }

    // A server setting with a path keeps its port when the path is cut off.
    [Fact]
    public void ServerWithAPathKeepsItsPort()
    {
      Type type = typeof(IOptionGroup).Assembly.GetType("Devart.Data.Bigcommerce.BigcommerceConnection2", true);
      using (var connection = (IDbConnection)Activator.CreateInstance(type, "Server=http://127.0.0.1:" + port + "/shop/;User Id=u;Authentication Token=t;Authentication Type=Basic"))
      using (IDbCommand command = connection.CreateCommand())
      {
        connection.Open();
        command.CommandText = "SELECT Id FROM Products WHERE Name = 'Desk'";
        Assert.Equal(2L, Convert.ToInt64(command.ExecuteScalar()));
      }
    }

    // The columns of a star over a UNION in FROM belong to the UNION's alias (the last ones here), so a join beside it
    // reads them.
    [Fact]
    public void StarOverAUnionJoinedToATableReadsTheUnionColumns()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "SELECT * FROM (SELECT Name FROM Products WHERE Id = 1 UNION SELECT Name FROM Products WHERE Id = 2) AS u JOIN Products AS p ON p.Name = u.Name ORDER BY p.Id";
        using (IDataReader reader = command.ExecuteReader())
        {
          Assert.True(reader.Read());
          Assert.Equal("Lamp", reader.GetValue(reader.FieldCount - 1));
          Assert.True(reader.Read());
          Assert.Equal("Desk", reader.GetValue(reader.FieldCount - 1));
          Assert.False(reader.Read());
        }
      }
    }

    [Fact]
    public void InsertUpdateAndDeleteChangeTheStoreRecords()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "INSERT INTO Products (Name, \"Type\", Price, Weight, Categories, Availability) VALUES ('Chair', 'physical', 12.5, 2, '[1]', 'available')";
        Assert.Equal(1, command.ExecuteNonQuery());
        Dictionary<string, object> chair = store.Records("products").Single(r => (string)r["name"] == "Chair");
        Assert.Equal(3L, Convert.ToInt64(chair["id"]));
        Assert.Equal(12.5m, Convert.ToDecimal(chair["price"]));
        Assert.Equal(1, Convert.ToInt32(((System.Collections.IList)chair["categories"])[0]));

        command.CommandText = "UPDATE Products SET Price = 15, IsVisible = 1 WHERE Id = 3";
        Assert.Equal(1, command.ExecuteNonQuery());
        Assert.Equal(15m, Convert.ToDecimal(chair["price"]));
        Assert.Equal(true, chair["is_visible"]);

        command.CommandText = "DELETE FROM Products WHERE Name = 'Lamp'";
        Assert.Equal(1, command.ExecuteNonQuery());
        Assert.Equal(new[] { "Desk", "Chair" }, store.Records("products").Select(r => (string)r["name"]));
      }
    }

    [Fact]
    public void CustomerGroupSendsItsCategoriesOnlyForSpecificAccess()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "INSERT INTO CustomerGroups (Name, CategoryAccess_Type, CategoryAccess_Categories) VALUES ('Gold', 'specific', '[4,5]')";
        command.ExecuteNonQuery();
        command.CommandText = "INSERT INTO CustomerGroups (Name, CategoryAccess_Type, CategoryAccess_Categories) VALUES ('Basic', 'all', '[4]')";
        command.ExecuteNonQuery();
      }
      var access = store.Records("customer_groups").Select(r => (Dictionary<string, object>)r["category_access"]).ToList();
      Assert.Equal("specific", access[0]["type"]);
      Assert.Equal(new[] { 4, 5 }, ((System.Collections.IEnumerable)access[0]["categories"]).Cast<object>().Select(Convert.ToInt32));
      Assert.Equal(new[] { "type" }, access[1].Keys);
    }

    [Fact]
    public void ChildRecordIsInsertedUnderItsParent()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = "INSERT INTO ProductsBulkPricingRules (ProductId, \"Min\", \"Type\", TypeValue) VALUES (2, 5, 'price', 2.5)";
        Assert.Equal(1, command.ExecuteNonQuery());
      }
      Dictionary<string, object> rule = store.Records("products/2/discount_rules").Single();
      Assert.Equal(5, Convert.ToInt32(rule["min"]));
      Assert.False(rule.ContainsKey("product_id"));
    }

    [Fact]
    public void ListsTheStoreTables()
    {
      using (var connection = (System.Data.Common.DbConnection)Connect())
      {
        DataTable tables = connection.GetSchema("Tables");
        Assert.Contains(tables.Rows.Cast<DataRow>(), row => Array.IndexOf(row.ItemArray, "Products") >= 0);
      }
    }

    [Fact]
    public void TheIntegrationServicesSourceValidatesAndItsManagerKeepsTheTokenApartAndNeedsALicence()
    {
      var metaData = new ComponentMetaData100(new Devart.SSIS.Bigcommerce.BigcommerceSource()) { Name = "Source" };
      var fired = new List<string>();
      metaData.Fired += (s, e) => fired.Add(e.Kind + ": " + e.Description);
      CManagedComponentWrapper design = metaData.Instantiate();
      design.ProvideComponentProperties();
      Assert.Equal("BigCommerceConnectionManager", metaData.RuntimeConnectionCollection[0].Name);
      Assert.Equal(DTSValidationStatus.VS_ISBROKEN, design.Validate());
      Assert.Equal("Error: No ConnectionManager specified.", fired.Last());

      var manager = new Devart.SSIS.Bigcommerce.BigcommerceConnectionManager { AuthenticationType = Devart.Data.Bigcommerce.AuthenticationType.Basic, Server = "http://127.0.0.1:" + port + "/", UserId = "u", AuthenticationToken = "t" };
      Assert.Equal(DTSExecResult.Success, manager.Validate(null));
      Assert.Contains("User Id=u;Authentication Token=;", manager.ConnectionString);
      metaData.RuntimeConnectionCollection[0].ConnectionManager = new Package().Connections.Add("DevartBigCommerce", manager);
      design.SetComponentProperty("SelectStatement", "SELECT Id, Name FROM Products WHERE Name = 'Desk'");
      Assert.Equal(DTSValidationStatus.VS_NEEDSNEWMETADATA, design.Validate());
      Exception refused = Assert.ThrowsAny<Exception>(() => design.AcquireConnections(null));
      Assert.Contains("for BigCommerce is not installed", refused.Message);
    }

    [Fact]
    public void TheIntegrationServicesLookupAsksForItsObjectAndNeedsALicence()
    {
      var metaData = new ComponentMetaData100(new Devart.SSIS.Bigcommerce.BigcommerceLookup()) { Name = "Lookup" };
      var fired = new List<string>();
      metaData.Fired += (s, e) => fired.Add(e.Kind + ": " + e.Description);
      CManagedComponentWrapper design = metaData.Instantiate();
      design.ProvideComponentProperties();
      Assert.Equal(DTSValidationStatus.VS_ISBROKEN, design.Validate());
      Assert.Equal("Error: No ConnectionManager specified.", fired.Last());
      var manager = new Devart.SSIS.Bigcommerce.BigcommerceConnectionManager { AuthenticationType = Devart.Data.Bigcommerce.AuthenticationType.Basic, Server = "http://127.0.0.1:" + port + "/", UserId = "u", AuthenticationToken = "t" };
      metaData.RuntimeConnectionCollection[0].ConnectionManager = new Package().Connections.Add("DevartBigCommerce", manager);
      Assert.Equal(DTSValidationStatus.VS_ISBROKEN, design.Validate());
      Assert.Contains("Lookup", fired.Last());
      Assert.Contains("for BigCommerce is not installed", Assert.ThrowsAny<Exception>(() => design.AcquireConnections(null)).Message);
    }

    [Fact]
    public void TheIntegrationServicesManagerKeepsItsTokenWhenItsConnectionStringIsSetAgain()
    {
      var manager = new Devart.SSIS.Bigcommerce.BigcommerceConnectionManager { AuthenticationType = Devart.Data.Bigcommerce.AuthenticationType.Basic, Server = "http://127.0.0.1:" + port + "/", UserId = "u", AuthenticationToken = "t" };
      manager.ConnectionString = manager.ConnectionString; // handed back without the token, as a package expression does
      Assert.Equal(DTSExecResult.Success, manager.Validate(null));
    }
    // The host's run of a destination or lookup over one buffer, begun behind the licence check: the connection that
    // AcquireConnections opens after it is handed in, the buffer's columns found by their lineage ids.
    internal static void Hand(Devart.SSIS.SqlShim.BaseComponent component, IDbConnection connection) =>
      typeof(Devart.SSIS.SqlShim.BaseComponent).GetField("connection", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(component, connection);

    internal class Lineage : IDTSBufferManager100
    {
      public List<int> Ids;
      public int FindColumnByLineageID(int hBufferType, int lineageID) => Ids.IndexOf(lineageID);
    }

    internal static PipelineBuffer Run(PipelineComponent component, int inputID, List<(int LineageID, DataType Type)> columns, params object[][] rows)
    {
      component.BufferManager = new Lineage { Ids = columns.Select(c => c.LineageID).ToList() };
      component.PreExecute();
      var buffer = new PipelineBuffer(columns.Select(c => new BufferColumn { DataType = c.Type, LineageID = c.LineageID }).ToArray());
      foreach (object[] row in rows)
      {
        buffer.AddRow();
        for (int i = 0; i < row.Length; i++)
          buffer[i] = row[i];
      }
      buffer.CurrentRow = -1;
      component.ProcessInput(inputID, buffer);
      component.PostExecute();
      return buffer;
    }

    internal static (int, DataType) Map(IDTSInput100 input, string name, int lineageID)
    {
      IDTSInputColumn100 column = input.InputColumnCollection.New();
      column.LineageID = lineageID;
      if (name == null)
      {
        ((InputColumn100)column).SetDataTypeProperties(DataType.DT_WSTR, 100, 0, 0, 0);
        return (lineageID, DataType.DT_WSTR);
      }
      IDTSExternalMetadataColumn100 external = input.ExternalMetadataColumnCollection[name];
      column.ExternalMetadataColumnID = external.ID;
      return (lineageID, external.DataType);
    }

    // The destination's input mapped onto the Products columns (external metadata read from the store), each row's
    // id (or error) column last.
    (ComponentMetaData100, List<(int, DataType)>) NewDestination(IDbConnection connection, int output, params string[] names)
    {
      var destination = new Devart.SSIS.Bigcommerce.BigcommerceDestination();
      var metaData = new ComponentMetaData100(destination) { Name = "Destination" };
      CManagedComponentWrapper design = metaData.Instantiate();
      design.ProvideComponentProperties();
      design.SetComponentProperty("ObjectName", "Products");
      if (names[0] == "Id")
        design.SetComponentProperty("Action", Devart.SSIS.SqlShim.DestinationAction.Update);
      Hand(destination, connection);
      design.ReinitializeMetaData();
      var columns = names.Select((name, i) => Map(metaData.InputCollection[0], name, 1000 + i)).ToList();
      ((Output100)metaData.OutputCollection[output]).IsAttached = true;
      columns.Add((metaData.OutputCollection[output].OutputColumnCollection[0].LineageID, metaData.OutputCollection[output].OutputColumnCollection[0].DataType));
      return (metaData, columns);
    }

    [Fact]
    public void TheIntegrationServicesDestinationInsertsTheRowsAndHandsOnTheirIds()
    {
      using (IDbConnection connection = Connect())
      {
        var (metaData, columns) = NewDestination(connection, 1, "Name", "Type", "Price", "Weight", "Categories", "Availability");
        PipelineBuffer buffer = Run(metaData.Component, metaData.InputCollection[0].ID, columns,
          new object[] { "Chair", "physical", 12.5m, 2m, "[1]", "available" }, new object[] { "Shelf", "physical", 40m, 9m, "[2]", "preorder" });
        Assert.Equal(new[] { "Lamp", "Desk", "Chair", "Shelf" }, store.Records("products").Select(r => (string)r["name"]));
        Assert.Equal(40m, Convert.ToDecimal(store.Records("products")[3]["price"]));
        buffer.CurrentRow = 1;
        Assert.Equal("4:" + metaData.OutputCollection[1].ID, buffer[6] + ":" + buffer.GetRowOutput(1));
      }
    }

    // A row the provider refuses fails the component, or with its rows redirected goes to the error output with the
    // provider's message; nothing reaches the store.
    [Fact]
    public void TheIntegrationServicesDestinationFailsOrRedirectsTheRowsTheProviderRefuses()
    {
      using (IDbConnection connection = Connect())
      {
        var (metaData, columns) = NewDestination(connection, 0, "Name", "Type", "Price");
        object[] row = { "Chair", "physical", 12.5m };
        Assert.Contains("Required column 'Weight' is missing.", Assert.ThrowsAny<Exception>(() => Run(metaData.Component, metaData.InputCollection[0].ID, columns, row)).Message);

        metaData.InputCollection[0].ErrorRowDisposition = DTSRowDisposition.RD_RedirectRow;
        PipelineBuffer buffer = Run(metaData.Component, metaData.InputCollection[0].ID, columns, row);
        buffer.CurrentRow = 0;
        Assert.Equal("Required column 'Weight' is missing.:" + metaData.OutputCollection[0].ID, buffer[3] + ":" + buffer.GetRowOutput(0));
        Assert.Equal(new[] { "Lamp", "Desk" }, store.Records("products").Select(r => (string)r["name"]));
      }
    }

    // Update finds each row by its key column: a row whose key the store holds is changed, the other goes to the
    // error output.
    [Fact]
    public void TheIntegrationServicesDestinationUpdatesByTheKeyAndRedirectsARowWithAnUnknownKey()
    {
      using (IDbConnection connection = Connect())
      {
        var (metaData, columns) = NewDestination(connection, 0, "Id", "Price");
        metaData.InputCollection[0].ErrorRowDisposition = DTSRowDisposition.RD_RedirectRow;
        PipelineBuffer buffer = Run(metaData.Component, metaData.InputCollection[0].ID, columns, new object[] { 2, 99m }, new object[] { 7, 1m });
        Assert.Equal(99m, Convert.ToDecimal(store.Records("products")[1]["price"]));
        Assert.Equal(new[] { metaData.OutputCollection[1].ID, metaData.OutputCollection[0].ID }, new[] { 0, 1 }.Select(buffer.GetRowOutput));
        buffer.CurrentRow = 1;
        Assert.Contains("(404) Not Found", (string)buffer[2]);
      }
    }

    // The lookup's input column joined on the Products Name column, the matching record's Id copied to its output;
    // the buffer's columns are the name, the id, and the error description last.
    (ComponentMetaData100, List<(int, DataType)>) NewLookup(IDbConnection connection)
    {
      var lookup = new Devart.SSIS.Bigcommerce.BigcommerceLookup();
      var metaData = new ComponentMetaData100(lookup) { Name = "Lookup" };
      CManagedComponentWrapper design = metaData.Instantiate();
      design.ProvideComponentProperties();
      design.SetComponentProperty("Lookup Object", "Products");
      Hand(lookup, connection);
      IDTSInput100 input = metaData.InputCollection[0];
      var columns = new List<(int, DataType)> { Map(input, null, 1000) };
      IDTSCustomProperty100 reference = input.InputColumnCollection[0].CustomPropertyCollection.New();
      reference.Name = "ReferenceColumn";
      reference.Value = "Name";
      IDTSOutput100 match = metaData.OutputCollection[0];
      IDTSOutputColumn100 id = design.InsertOutputColumnAt(match.ID, 0, "ProductId", "");
      design.SetOutputColumnProperty(match.ID, id.ID, "SourceColumn", "Id");
      columns.Add((id.LineageID, id.DataType));
      ((Output100)metaData.OutputCollection[2]).IsAttached = true;
      columns.Add((metaData.OutputCollection[2].OutputColumnCollection[0].LineageID, DataType.DT_WSTR));
      return (metaData, columns);
    }

    [Fact]
    public void TheIntegrationServicesLookupJoinsTheMatchingRecordAndSendsTheOthersToNoMatch()
    {
      using (IDbConnection connection = Connect())
      {
        var (metaData, columns) = NewLookup(connection);
        PipelineBuffer buffer = Run(metaData.Component, metaData.InputCollection[0].ID, columns, new object[] { "Desk" }, new object[] { "Sofa" }, new object[] { "Lamp" });
        int match = metaData.OutputCollection[0].ID;
        Assert.Equal(new[] { match, metaData.OutputCollection[1].ID, match }, Enumerable.Range(0, 3).Select(buffer.GetRowOutput));
        buffer.CurrentRow = 0;
        Assert.Equal(2L, Convert.ToInt64(buffer[1]));
        buffer.CurrentRow = 2;
        Assert.Equal(1L, Convert.ToInt64(buffer[1]));
      }
    }

    // With first match off a key that two records share is ambiguous, and with NoMatchAsError a row with no match is an
    // error: redirected, both go to the error output with their message.
    [Fact]
    public void TheIntegrationServicesLookupRedirectsAnAmbiguousKeyAndANoMatchAsErrors()
    {
      store.Add("products", new Dictionary<string, string> { { "id", "3" }, { "name", "Desk" } });
      using (IDbConnection connection = Connect())
      {
        var (metaData, columns) = NewLookup(connection);
        CManagedComponentWrapper design = metaData.Instantiate();
        design.SetComponentProperty("UseFirstMatchInMultipleResults", false);
        design.SetComponentProperty("NoMatchAsError", true);
        metaData.InputCollection[0].ErrorRowDisposition = DTSRowDisposition.RD_RedirectRow;
        PipelineBuffer buffer = Run(metaData.Component, metaData.InputCollection[0].ID, columns, new object[] { "Desk" }, new object[] { "Sofa" }, new object[] { "Lamp" });
        int error = metaData.OutputCollection[2].ID;
        Assert.Equal(new[] { error, error, metaData.OutputCollection[0].ID }, Enumerable.Range(0, 3).Select(buffer.GetRowOutput));
        buffer.CurrentRow = 0;
        Assert.StartsWith("The specified lookup by column 'Name' = 'Desk' is ambiguous.", (string)buffer[2]);
        buffer.CurrentRow = 1;
        Assert.Equal("No record found in object 'Products' for lookup by column 'Name' = 'Sofa'.", buffer[2]);
      }
    }
  }
}
