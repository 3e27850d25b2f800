// The Integration Services host's part for the data providers' data flow components, on stubs/Microsoft.SqlServer.Dts:
// a package holds each component's connection manager; a data flow runs a source into a destination over one buffer.
//   IntegrationServices.exe [table prefix]
// Flow 1: the PostgreSQL source reads a table of the local PostgreSQL into the MySQL destination, a table of the local
// MariaDB (the tree holds no PostgreSQL destination); a row whose key the table already has is redirected.
// Flow 2: the MySQL source reads a table of the local MariaDB into the Magento destination, a Magento 2 store stand-in
// (stubs/MagentoService) that the example starts on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

static class Program
{
  const string MySql = "Host=127.0.0.1;Port=3306;User Id=studio_test;Database=studio_test";
  const string PgSql = "Host=127.0.0.1;Port=5432;User Id=studio_test;Database=studio_test";
  const string Password = "studio_test";

  static int Main(string[] args)
  {
    string prefix = args.Length > 0 ? args[0] : "example_ssis";
    var package = new Package();

    // The input: a table of each server.
    using (IDbConnection pg = Open("Devart.Data.PostgreSql", PgSql + ";Password=" + Password))
    using (IDbConnection my = Open("Devart.Data.MySql", MySql + ";Password=" + Password))
    {
      Execute(pg, $"DROP TABLE IF EXISTS {prefix}_people", $"CREATE TABLE {prefix}_people (id INT PRIMARY KEY, name VARCHAR(20), born DATE)",
        $"INSERT INTO {prefix}_people VALUES (1, 'Ann', '1990-01-02'), (2, 'Bob', NULL), (3, 'Cid', '1985-05-06')");
      Execute(my, $"DROP TABLE IF EXISTS {prefix}_people", $"CREATE TABLE {prefix}_people (id INT PRIMARY KEY, name VARCHAR(20), born DATE)",
        $"INSERT INTO {prefix}_people VALUES (2, 'Bob (there before)', NULL)",
        $"DROP TABLE IF EXISTS {prefix}_groups", $"CREATE TABLE {prefix}_groups (name VARCHAR(30), tax_class INT)",
        $"INSERT INTO {prefix}_groups VALUES ('Retail', 3), ('Trade', 3), ('Wholesale', 5)");
    }

    Console.WriteLine("Flow 1: PostgreSQL source -> MySQL destination");
    var pgManager = new Devart.SSIS.PostgreSql.PgSqlConnectionManager { ConnectionString = PgSql, Password = Password };
    var myManager = new Devart.SSIS.MySql.MySqlConnectionManager { ConnectionString = MySql, Password = Password };
    var people = new Devart.SSIS.MySql.MySqlDestination();
    RunFlow(package, new Devart.SSIS.PostgreSql.PgSqlSource(), pgManager, "Devart.Data.PostgreSql", PgSql + ";Password=" + Password,
      $"SELECT id, name, born FROM {prefix}_people ORDER BY id",
      people, myManager, "Devart.Data.MySql", MySql + ";Password=" + Password, ("TableName", $"{prefix}_people"));
    using (IDbConnection my = Open("Devart.Data.MySql", MySql + ";Password=" + Password))
      Console.WriteLine($"  MariaDB {prefix}_people now: " + string.Join(", ", Rows(my, $"SELECT id, name, CAST(born AS CHAR) FROM {prefix}_people ORDER BY id")));

    // The stand-in of a Magento 2 store on a free port of 127.0.0.1.
    var listener = new TcpListener(IPAddress.Loopback, 0);
    listener.Start();
    int port = ((IPEndPoint)listener.LocalEndpoint).Port;
    listener.Stop();
    using (var store = new MagentoService.StoreService(port, "admin", "secret1"))
    {
      store.AddResource("customerGroups", "group");
      Console.WriteLine($"Flow 2: MySQL source -> Magento destination (store stand-in on 127.0.0.1:{port})");
      string magento = $"Domain=http://127.0.0.1:{port};User=admin;Service Version=2";
      RunFlow(package, new Devart.SSIS.MySql.MySqlSource(), myManager, "Devart.Data.MySql", MySql + ";Password=" + Password,
        $"SELECT name AS Name, tax_class AS TaxClassId FROM {prefix}_groups ORDER BY name",
        new Devart.SSIS.Magento.MagentoDestination(), new Devart.SSIS.Magento.MagentoConnectionManager { ConnectionString = magento, Password = "secret1" },
        "Devart.Data.Magento", magento + ";Password=secret1", ("ObjectName", "CustomerGroups"));
      Console.WriteLine("  the store's customer groups now: " + string.Join(", ", store.Records("customerGroups").Select(r => $"{r["id"]} {r["code"]} {r["tax_class_id"]}")));
    }
    return 0;
  }

  static IDbConnection Open(string invariantName, string connectionString)
  {
    DbConnection connection = DbProviderFactories.GetFactory(invariantName).CreateConnection();
    connection.ConnectionString = connectionString;
    connection.Open();
    return connection;
  }

  static void Execute(IDbConnection connection, params string[] statements)
  {
    foreach (string text in statements)
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = text;
        command.ExecuteNonQuery();
      }
  }

  static IEnumerable<string> Rows(IDbConnection connection, string select)
  {
    var rows = new List<string>();
    using (IDbCommand command = connection.CreateCommand())
    {
      command.CommandText = select;
      using (IDataReader reader = command.ExecuteReader())
        while (reader.Read())
          rows.Add("(" + string.Join(" ", Enumerable.Range(0, reader.FieldCount).Select(i => Show(reader.GetValue(i)))) + ")");
    }
    return rows;
  }

  static string Show(object value) => value == null || value is DBNull ? "NULL" : value is DateTime d ? d.ToString("yyyy-MM-dd") : value.ToString();

  // One component as the host sets it up: its metadata, its connection manager from the package, the connection.
  static (ComponentMetaData100, CManagedComponentWrapper) Place(Package package, PipelineComponent component, ConnectionManagerBase manager, string invariantName, string connectionString)
  {
    var metaData = new ComponentMetaData100(component) { Name = component.GetType().Name };
    metaData.Fired += (s, e) => { if (e.Kind != "Information" || Environment.GetEnvironmentVariable("SSIS_INFO") != null) Console.WriteLine($"  {metaData.Name} {e.Kind}: {e.Description}"); };
    CManagedComponentWrapper design = metaData.Instantiate();
    design.ProvideComponentProperties();
    var kind = (DtsConnectionAttribute)Attribute.GetCustomAttribute(manager.GetType(), typeof(DtsConnectionAttribute));
    metaData.RuntimeConnectionCollection[0].ConnectionManager = package.Connections.Add(kind.ConnectionType, manager);
    // The licence check stays in force: without an installed product the component's connection is refused.
    try
    {
      design.AcquireConnections(null);
    }
    catch (Exception e)
    {
      Console.WriteLine($"  {metaData.Name}.AcquireConnections: {e.Message}");
    }
    // The run begins behind that check: the host hands in the connection that its manager would open.
    IDbConnection connection = Open(invariantName, connectionString);
    for (Type type = component.GetType(); type != null; type = type.BaseType)
    {
      type.GetField("connection", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)?.SetValue(component, connection);
      type.GetField("isConnected", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)?.SetValue(component, true);
    }
    return (metaData, design);
  }

  class BufferManager : IDTSBufferManager100
  {
    public Dictionary<int, int> Index = new Dictionary<int, int>();
    public int FindColumnByLineageID(int hBufferType, int lineageID) => Index[lineageID];
  }

  static void RunFlow(Package package, PipelineComponent source, ConnectionManagerBase sourceManager, string sourceProvider, string sourceConnection, string select,
    PipelineComponent destination, ConnectionManagerBase destinationManager, string destinationProvider, string destinationConnection, params (string, object)[] settings)
  {
    var (sourceMeta, sourceDesign) = Place(package, source, sourceManager, sourceProvider, sourceConnection);
    sourceDesign.SetComponentProperty("SelectStatement", select);
    sourceDesign.ReinitializeMetaData();
    IDTSOutput100 output = sourceMeta.OutputCollection[0];
    var outputColumns = output.OutputColumnCollection.Cast<IDTSOutputColumn100>().ToList();
    // Lineage ids are the data flow's, one range for all of its components.
    for (int i = 0; i < outputColumns.Count; i++)
      outputColumns[i].LineageID = 1000 + i;

    var (destinationMeta, destinationDesign) = Place(package, destination, destinationManager, destinationProvider, destinationConnection);
    foreach (var (name, value) in settings)
      destinationDesign.SetComponentProperty(name, value);
    destinationDesign.ReinitializeMetaData();
    // The path from the source's output to the destination's input: each upstream column is offered, and mapped onto
    // the destination's column of the same name.
    IDTSInput100 input = destinationMeta.InputCollection[0];
    ((Input100)input).IsAttached = true;
    input.ErrorRowDisposition = DTSRowDisposition.RD_RedirectRow;
    IDTSVirtualInput100 virtualInput = input.GetVirtualInput();
    foreach (IDTSOutputColumn100 column in outputColumns)
    {
      var offered = (VirtualInputColumn100)((VirtualInputColumnCollection100)virtualInput.VirtualInputColumnCollection).New();
      offered.Name = column.Name;
      offered.LineageID = column.LineageID;
      offered.SetDataTypeProperties(column.DataType, column.Length, column.Precision, column.Scale, column.CodePage);
      IDTSInputColumn100 used = destinationDesign.SetUsageType(input.ID, virtualInput, column.LineageID, DTSUsageType.UT_READONLY);
      used.ExternalMetadataColumnID = input.ExternalMetadataColumnCollection[column.Name].ID;
    }
    foreach (IDTSOutput100 downstream in destinationMeta.OutputCollection)
      ((Output100)downstream).IsAttached = true;
    Console.WriteLine($"  {destinationMeta.Name}.Validate: {destinationDesign.Validate()}");

    // One buffer of the data flow: the source's columns, then the destination's outputs' columns.
    var columns = outputColumns.Select(c => new BufferColumn { DataType = c.DataType, MaxLength = c.Length, LineageID = c.LineageID }).ToList();
    foreach (IDTSOutput100 downstream in destinationMeta.OutputCollection)
      foreach (IDTSOutputColumn100 c in downstream.OutputColumnCollection)
        columns.Add(new BufferColumn { DataType = c.DataType, MaxLength = c.Length, LineageID = c.LineageID });
    var buffers = new BufferManager();
    for (int i = 0; i < columns.Count; i++)
      buffers.Index[columns[i].LineageID] = i;
    var buffer = new PipelineBuffer(columns.ToArray());

    source.BufferManager = buffers;
    source.PreExecute();
    source.PrimeOutput(1, new[] { output.ID }, new[] { buffer });
    source.PostExecute();
    Console.WriteLine($"  rows read ({buffer.RowCount}): " + string.Join(", ", Enumerable.Range(0, buffer.RowCount).Select(i => Row(buffer, i, outputColumns.Count))));

    // The engine hands the rows on in a buffer of their own, then an empty one that ends the rowset.
    var rows = new PipelineBuffer(columns.ToArray());
    for (int r = 0; r < buffer.RowCount; r++)
    {
      buffer.CurrentRow = r;
      rows.AddRow();
      for (int i = 0; i < outputColumns.Count; i++)
        rows[i] = buffer[i];
    }
    buffer = rows;
    buffer.CurrentRow = -1;
    destination.BufferManager = buffers;
    destination.PreExecute();
    destination.ProcessInput(input.ID, buffer);
    var end = new PipelineBuffer(columns.ToArray());
    end.SetEndOfRowset();
    destination.ProcessInput(input.ID, end);
    destination.PostExecute();
    IDTSOutput100 errorOutput = destinationMeta.OutputCollection[0];
    var redirected = Enumerable.Range(0, buffer.RowCount).Where(i => buffer.GetRowOutput(i) == errorOutput.ID).ToList();
    var written = Enumerable.Range(0, buffer.RowCount).Except(redirected).ToList();
    Console.WriteLine($"  rows written ({written.Count}): " + string.Join(", ", written.Select(i => Row(buffer, i, outputColumns.Count))));
    int description = buffers.Index[errorOutput.OutputColumnCollection["ErrorDescription"].LineageID];
    Console.WriteLine($"  rows redirected ({redirected.Count}): " + (redirected.Count == 0 ? "none" :
      string.Join(", ", redirected.Select(i => { buffer.CurrentRow = i; return Row(buffer, i, outputColumns.Count) + " " + buffer[description]; }))));
    sourceDesign.ReleaseConnections();
    destinationDesign.ReleaseConnections();
  }

  static string Row(PipelineBuffer buffer, int row, int count)
  {
    buffer.CurrentRow = row;
    return "(" + string.Join(" ", Enumerable.Range(0, count).Select(i => Show(buffer[i]))) + ")";
  }
}
