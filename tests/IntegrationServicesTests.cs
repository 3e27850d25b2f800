using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using Devart.SSIS.Common;
using Devart.SSIS.MySql;
using Devart.SSIS.PostgreSql;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using Xunit;

namespace Tests
{
  // The host's part for the MySQL Integration Services components (095 with 083's source base): a package
  // with the product's connection manager, the source's metadata (stubs/Microsoft.SqlServer.Dts), the design
  // time calls in the order the designer makes them, and the helper's schema work against the local MariaDB
  // (127.0.0.1:3306, studio_test).
  public class IntegrationServicesTests : IDisposable
  {
    const string ConnectionString = "Host=127.0.0.1;Port=3306;User Id=studio_test;Password=studio_test;Database=studio_test";
    const string PgConnectionString = "Host=127.0.0.1;Port=5432;User Id=studio_test;Password=studio_test;Database=studio_test;Pooling=false";
    readonly string table = "ssis_" + Guid.NewGuid().ToString("N").Substring(0, 8);
    readonly List<string> fired = new List<string>();

    public void Dispose()
    {
      using (IDbConnection connection = Connect())
        Execute(connection, "DROP TABLE IF EXISTS " + table);
    }

    static IDbConnection Connect(string provider = "MySql.MySqlConnection", string connectionString = ConnectionString)
    {
      Type type = typeof(MySqlSource).Assembly.GetType("Devart.Data." + provider, true);
      var connection = (IDbConnection)Activator.CreateInstance(type, connectionString);
      connection.Open();
      return connection;
    }

    static void Execute(IDbConnection connection, string text)
    {
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = text;
        command.ExecuteNonQuery();
      }
    }

    (MySqlSource, ComponentMetaData100) NewSource()
    {
      var source = new MySqlSource();
      var metaData = new ComponentMetaData100(source) { Name = "MySql Source" };
      metaData.Fired += (s, e) => fired.Add(e.Kind + ": " + e.Description);
      metaData.Instantiate().ProvideComponentProperties();
      return (source, metaData);
    }

    static object Helper(string name = "MySql.MySqlHelper") => typeof(MySqlSource).Assembly.GetType("Devart.SSIS." + name, true).GetField("Instance").GetValue(null);

    static object Call(object target, string method, params object[] args) => target.GetType().GetMethod(method).Invoke(target, args);

    [Fact]
    public void TheSourceSetsUpItsPropertiesAndValidatesItsConnectionAndStatement()
    {
      var (source, metaData) = NewSource();
      Assert.Equal(new[] { "DesignObject", "Retry Count", "Retry Interval", "SelectStatement", "CommandTimeout" },
        metaData.CustomPropertyCollection.Cast<IDTSCustomProperty100>().Select(p => p.Name));
      Assert.Same(source, metaData.CustomPropertyCollection["DesignObject"].Value);
      Assert.Equal(30, metaData.CustomPropertyCollection["CommandTimeout"].Value);
      Assert.Equal("Devart MySql", metaData.RuntimeConnectionCollection[0].Name);
      Assert.Equal("Source Output", metaData.OutputCollection[0].Name);
      CManagedComponentWrapper design = metaData.Instantiate();

      Assert.Equal(DTSValidationStatus.VS_NEEDSNEWMETADATA, design.Validate());
      Assert.Equal("Error: No ConnectionManager specified.", fired.Last());

      var package = new Package();
      metaData.RuntimeConnectionCollection[0].ConnectionManager = package.Connections.Add("DevartMySql", new MySqlConnectionManager { ConnectionString = ConnectionString });
      Assert.Equal(DTSValidationStatus.VS_NEEDSNEWMETADATA, design.Validate());
      Assert.Equal("Error: The SQL statement is not specified.", fired.Last());

      design.SetComponentProperty("SelectStatement", "SELECT 1");
      Assert.Equal(DTSValidationStatus.VS_ISBROKEN, design.Validate());
      // Offline the columns are not made up: the output stays empty until a connection gives the schema.
      design.ReinitializeMetaData();
      Assert.Equal(0, metaData.OutputCollection[0].OutputColumnCollection.Count);
      Assert.Throws<Microsoft.SqlServer.Dts.Pipeline.PipelineComponentHResultException>(() => design.InsertOutputColumnAt(metaData.OutputCollection[0].ID, 0, "x", ""));
    }

    [Fact]
    public void TheConnectionIsRefusedWithoutALicenceAndForAnotherKindOfManager()
    {
      var (source, metaData) = NewSource();
      var package = new Package();
      metaData.RuntimeConnectionCollection[0].ConnectionManager = package.Connections.Add("DevartMySql", new MySqlConnectionManager { ConnectionString = ConnectionString });
      Exception refused = Assert.Throws<Exception>(() => metaData.Instantiate().AcquireConnections(null));
      Assert.Equal("An error occurred with the following error message: \"Devart SSIS Data Flow Components for MySQL is not installed.\"", refused.Message);
      Assert.Equal("Error: " + refused.Message, fired.Last());

      metaData.RuntimeConnectionCollection[0].ConnectionManager = package.Connections.Add("ADO.NET", new MySqlConnectionManager());
      refused = Assert.Throws<Exception>(() => metaData.Instantiate().AcquireConnections(null));
      Assert.Equal("Unsupported connection manager type 'ADO.NET'. Only \"DevartMySql\" connection managers are supported.", refused.Message);
    }

    [Fact]
    public void TheConnectionManagerSavesThePasswordApartFromItsConnectionString()
    {
      var manager = new MySqlConnectionManager { ConnectionString = ConnectionString };
      Assert.DoesNotContain("Password", manager.ConnectionString);
      Assert.Equal(DTSExecResult.Success, manager.Validate(null));

      var document = new XmlDocument();
      manager.SaveToXML(document, null);
      Assert.Equal("MySqlConnectionManager", document.DocumentElement.Name);
      XmlElement password = (XmlElement)document.DocumentElement.SelectSingleNode("Password");
      Assert.Equal("studio_test", password.InnerText);
      Assert.Equal("1", password.GetAttribute("Sensitive"));

      var loaded = new MySqlConnectionManager();
      loaded.LoadFromXML(document.DocumentElement, null);
      Assert.Equal(manager.ConnectionString, loaded.ConnectionString);
      var again = new XmlDocument();
      loaded.SaveToXML(again, null);
      Assert.Equal(document.OuterXml, again.OuterXml);
      XmlElement other = new XmlDocument().CreateElement("OtherManager");
      Assert.Throws<Exception>(() => loaded.LoadFromXML(other, null));
    }

    [Fact]
    public void ARetryCountOfOneCallsALostOperationOnceMore()
    {
      var (source, metaData) = NewSource();
      metaData.CustomPropertyCollection["Retry Count"].Value = 1;
      metaData.CustomPropertyCollection["Retry Interval"].Value = 0;
      const System.Reflection.BindingFlags inside = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
      using (IDbConnection connection = Connect())
      {
        typeof(PipelineComponentBase).GetField("connection", inside).SetValue(source, connection);
        int calls = 0;
        Func<int> call = () => ++calls == 1 ? throw new InvalidOperationException("lost", new System.Net.Sockets.SocketException(10054)) : calls;
        Assert.Equal(2, typeof(PipelineComponentBase).GetMethod("FailoverCall", inside).MakeGenericMethod(typeof(int)).Invoke(source, new object[] { call }));
      }
    }

    [Fact]
    public void TheHelperGivesEachColumnOfAQueryItsDataFlowType()
    {
      object helper = Helper();
      using (IDbConnection connection = Connect())
      {
        Execute(connection, "CREATE TABLE " + table + " (id INT PRIMARY KEY, name VARCHAR(100), note VARCHAR(5000), amount DECIMAL(65,30), price DECIMAL(10,2), made DATETIME, took TIME, data BLOB, flags BIT(3))");
        var schema = (DataTable)Call(helper, "GetQuerySchema", "SELECT * FROM " + table, connection, false);
        var mapped = new List<string>();
        foreach (DataRow row in schema.Rows)
        {
          object[] args = { null, null, null, null, null, null, row };
          Call(helper, "MapColumnMetadata", args);
          mapped.Add(string.Format("{0}:{1}:{2}:{3}:{4}", args[0], args[1], args[2], args[4], args[3]));
        }
        Assert.Equal(new[] {
          "id:DT_I4:0:0:0", "name:DT_WSTR:100:0:0", "note:DT_NTEXT:0:0:0", "amount:DT_NUMERIC:0:29:28", "price:DT_NUMERIC:0:10:2",
          "made:DT_DBTIMESTAMP:0:0:0", "took:DT_DBTIME:0:0:0", "data:DT_IMAGE:0:0:0", "flags:DT_I8:0:0:0" }, mapped);

        Assert.Contains(table, (string[])Call(helper, "GetTableNames", connection));
        Assert.Equal("`order`", Call(helper, "QuoteIdentifier", "order"));
        Assert.Equal("`my table`", Call(helper, "QuoteIdentifier", "my table"));
        Assert.Equal("my table", Call(helper, "UnquoteIdentifier", "`my table`"));
        Assert.True((bool)Call(helper, "IsRetryableException", new InvalidOperationException("lost", new System.Net.Sockets.SocketException(10054))));
        Assert.False((bool)Call(helper, "IsRetryableException", new InvalidOperationException("bad")));
      }
    }

    [Fact]
    public void ThePostgreSqlSourceValidatesAndIsRefusedWithoutALicence()
    {
      var source = new PgSqlSource();
      var metaData = new ComponentMetaData100(source) { Name = "PostgreSql Source" };
      metaData.Fired += (s, e) => fired.Add(e.Kind + ": " + e.Description);
      CManagedComponentWrapper design = metaData.Instantiate();
      design.ProvideComponentProperties();
      Assert.Equal("Devart PostgreSql", metaData.RuntimeConnectionCollection[0].Name);
      metaData.RuntimeConnectionCollection[0].ConnectionManager = new Package().Connections.Add("DevartPostgreSql", new PgSqlConnectionManager { ConnectionString = PgConnectionString });
      Assert.DoesNotContain("Password", new PgSqlConnectionManager { ConnectionString = PgConnectionString + ";Proxy Password=hidden" }.ConnectionString);
      Assert.Equal(DTSValidationStatus.VS_NEEDSNEWMETADATA, design.Validate());
      Assert.Equal("Error: The SQL statement is not specified.", fired.Last());
      Exception refused = Assert.Throws<Exception>(() => design.AcquireConnections(null));
      Assert.Equal("An error occurred with the following error message: \"Devart SSIS Data Flow Components for PostgreSQL is not installed.\"", refused.Message);
    }

    [Fact]
    public void ThePostgreSqlHelperMapsColumnsAndItsCommandReadsEveryRow()
    {
      object helper = Helper("PostgreSql.PostgreSqlHelper");
      using (IDbConnection connection = Connect("PostgreSql.PgSqlConnection", PgConnectionString))
      {
        try
        {
          Execute(connection, "CREATE TABLE " + table + " (id INT PRIMARY KEY, name VARCHAR(100), price NUMERIC(10,2), made TIMESTAMP, ok BOOLEAN, data BYTEA)");
          var schema = (DataTable)Call(helper, "GetQuerySchema", "SELECT * FROM " + table, connection, false);
          var mapped = new List<string>();
          foreach (DataRow row in schema.Rows)
          {
            object[] args = { null, null, null, null, null, null, row };
            Call(helper, "MapColumnMetadata", args);
            mapped.Add(string.Format("{0}:{1}:{2}:{3}:{4}", args[0], args[1], args[2], args[4], args[3]));
          }
          Assert.Equal(new[] { "id:DT_I4:0:0:0", "name:DT_WSTR:100:0:0", "price:DT_NUMERIC:0:10:2", "made:DT_DBTIMESTAMP:0:0:0", "ok:DT_BOOL:0:0:0", "data:DT_IMAGE:0:0:0" }, mapped);
          Assert.Contains("public." + table, (string[])Call(helper, "GetTableNames", connection));

          // The source's command: fetched 100 rows at a time, all 250 come through.
          var command = (System.Data.Common.DbCommand)Call(helper, "CreateCommand", connection);
          command.CommandText = "SELECT generate_series(1, 250)";
          int rows = 0;
          using (IDataReader reader = command.ExecuteReader())
            while (reader.Read())
              rows += reader.GetInt32(0) == rows + 1 ? 1 : 0;
          Assert.Equal(250, rows);
        }
        finally
        {
          Execute(connection, "DROP TABLE IF EXISTS " + table);
        }
      }
    }

    // The host's run of a source, begun behind the licence check (the connection that AcquireConnections opens after
    // it is handed in): the output's columns from the statement's schema, then PreExecute and PrimeOutput fill a buffer.
    static PipelineBuffer RunSource(PipelineComponent source, ComponentMetaData100 metaData, IDbConnection connection, string select)
    {
      CManagedComponentWrapper design = metaData.Instantiate();
      design.SetComponentProperty("SelectStatement", select);
      var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
      typeof(PipelineComponentBase).GetField("connection", flags).SetValue(source, connection);
      typeof(PipelineComponentBase).GetField("isConnected", flags).SetValue(source, true);
      design.ReinitializeMetaData();
      var columns = metaData.OutputCollection[0].OutputColumnCollection.Cast<IDTSOutputColumn100>().ToList();
      source.BufferManager = new Lineage { Columns = columns };
      source.PreExecute();
      var buffer = new PipelineBuffer(columns.Select(c => new BufferColumn { DataType = c.DataType, MaxLength = c.Length, LineageID = c.LineageID }).ToArray());
      source.PrimeOutput(1, new[] { metaData.OutputCollection[0].ID }, new[] { buffer });
      Assert.True(buffer.EndOfRowset);
      buffer.CurrentRow = -1;
      return buffer;
    }

    class Lineage : IDTSBufferManager100
    {
      public List<IDTSOutputColumn100> Columns;
      public int FindColumnByLineageID(int hBufferType, int lineageID) => Columns.FindIndex(c => c.LineageID == lineageID);
    }

    [Fact]
    public void RowsOfTheLocalServersFlowThroughTheMySqlPostgreSqlAndRedshiftSources()
    {
      var (source, metaData) = NewSource();
      using (IDbConnection connection = Connect())
      {
        Execute(connection, "CREATE TABLE " + table + " (id INT PRIMARY KEY, name VARCHAR(20))");
        Execute(connection, "INSERT INTO " + table + " VALUES (1, 'one'), (2, NULL)");
        PipelineBuffer buffer = RunSource(source, metaData, connection, "SELECT id, name FROM " + table + " ORDER BY id");
        Assert.Equal(new[] { "id", "name" }, metaData.OutputCollection[0].OutputColumnCollection.Cast<IDTSOutputColumn100>().Select(c => c.Name));
        Assert.True(buffer.NextRow());
        Assert.Equal("1:one", buffer[0] + ":" + buffer[1]);
        Assert.True(buffer.NextRow());
        Assert.True(buffer.IsNull(1));
        Assert.False(buffer.NextRow());
      }
      // Redshift's source (101) runs on the PostgreSQL connection as well.
      foreach (SourceComponentBase pgSource in new SourceComponentBase[] { new PgSqlSource(), new Devart.SSIS.Redshift.RedshiftSource() })
      {
        var pgMetaData = new ComponentMetaData100(pgSource) { Name = "PostgreSql Source" };
        pgMetaData.Instantiate().ProvideComponentProperties();
        using (IDbConnection connection = Connect("PostgreSql.PgSqlConnection", PgConnectionString))
        {
          PipelineBuffer buffer = RunSource(pgSource, pgMetaData, connection, "SELECT n, ('r' || n)::varchar(10) AS name FROM generate_series(1, 250) n");
          int rows = 0;
          while (buffer.NextRow())
            rows += buffer[0].Equals(rows + 1) && buffer[1].Equals("r" + (rows + 1)) ? 1 : 0;
          Assert.Equal(250, rows);
        }
      }
    }

    // Redshift (101) runs on the PostgreSQL connection: its connection manager keeps the password and the AWS keys apart,
    // with the bucket and its region; its helper maps a query's columns on the local PostgreSQL; the source asks for its
    // statement and is refused without a licence.
    [Fact]
    public void TheRedshiftComponentsWorkOnThePostgreSqlConnection()
    {
      var manager = new Devart.SSIS.Redshift.RedshiftConnectionManager { ConnectionString = PgConnectionString, S3Bucket = "stage", S3BucketRegion = Devart.Data.PostgreSql.AmazonS3BucketRegion.EU, AWSSecretKey = "key" };
      Assert.DoesNotContain("Password", manager.ConnectionString);
      var document = new XmlDocument();
      manager.SaveToXML(document, null);
      var loaded = new Devart.SSIS.Redshift.RedshiftConnectionManager();
      loaded.LoadFromXML(document.DocumentElement, null);
      Assert.Equal(Devart.Data.PostgreSql.AmazonS3BucketRegion.EU, loaded.S3BucketRegion);
      Assert.Equal("key", loaded.AWSSecretKey);

      object helper = Helper("Redshift.RedshiftComponent");
      using (IDbConnection connection = Connect("PostgreSql.PgSqlConnection", PgConnectionString))
      {
        var schema = (DataTable)Call(helper, "GetQuerySchema", "SELECT 1::int AS id, 'x'::varchar(20) AS name", connection, false);
        object[] args = { null, null, null, null, null, null, schema.Rows[1] };
        Call(helper, "MapColumnMetadata", args);
        Assert.Equal("name:DT_WSTR:20", args[0] + ":" + args[1] + ":" + args[2]);
      }

      var metaData = new ComponentMetaData100(new Devart.SSIS.Redshift.RedshiftSource()) { Name = "Redshift Source" };
      metaData.Fired += (s, e) => fired.Add(e.Kind + ": " + e.Description);
      CManagedComponentWrapper design = metaData.Instantiate();
      design.ProvideComponentProperties();
      Assert.Equal("Devart Redshift", metaData.RuntimeConnectionCollection[0].Name);
      metaData.RuntimeConnectionCollection[0].ConnectionManager = new Package().Connections.Add("DevartRedshift", loaded);
      Assert.Equal(DTSValidationStatus.VS_NEEDSNEWMETADATA, design.Validate());
      Assert.Equal("Error: The SQL statement is not specified.", fired.Last());
      Exception refused = Assert.Throws<Exception>(() => design.AcquireConnections(null));
      Assert.Equal("An error occurred with the following error message: \"Devart SSIS Data Flow Components for Redshift is not installed.\"", refused.Message);
    }

    // A cloud provider's destination (080's DestinationComponent) as the designer sets it up for an insert into the
    // object, handed the open connection; its rows run through the host's buffer, each new id to the output.
    static (ComponentMetaData100, PipelineBuffer) Load(Devart.SSIS.SqlShim.DestinationComponent destination, IDbConnection connection, string objectName, string[] names, object[][] rows, params (string, object)[] settings)
    {
      var metaData = new ComponentMetaData100(destination) { Name = "Destination" };
      CManagedComponentWrapper design = metaData.Instantiate();
      design.ProvideComponentProperties();
      design.SetComponentProperty("ObjectName", objectName);
      foreach (var (name, value) in settings)
        design.SetComponentProperty(name, value);
      CloudProviderTests.Hand(destination, connection);
      design.ReinitializeMetaData();
      var columns = names.Select((name, i) => CloudProviderTests.Map(metaData.InputCollection[0], name, 1000 + i)).ToList();
      ((Output100)metaData.OutputCollection[1]).IsAttached = true;
      if (metaData.OutputCollection[1].OutputColumnCollection.Count > 0)
        columns.Add((metaData.OutputCollection[1].OutputColumnCollection[0].LineageID, metaData.OutputCollection[1].OutputColumnCollection[0].DataType));
      return (metaData, CloudProviderTests.Run(destination, metaData.InputCollection[0].ID, columns, rows));
    }

    static object Scalar(IDbConnection connection, string text)
    {
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = text;
        return command.ExecuteScalar();
      }
    }

    // 095's MySQL destination on 083's destination base and the MySQL loader (on 000_Core's BulkLoaderBase): its
    // properties, the table's columns as external metadata, rows bulk loaded into a table of the local MariaDB; then a
    // duplicate key fails the bulk statement, the rows go in one by one and the bad one goes to the error output.
    [Fact]
    public void TheMySqlDestinationBulkLoadsRowsAndRedirectsADuplicateKey()
    {
      var destination = new MySqlDestination();
      var metaData = new ComponentMetaData100(destination) { Name = "MySql Destination" };
      metaData.Fired += (s, e) => fired.Add(e.Kind + ": " + e.Description);
      CManagedComponentWrapper design = metaData.Instantiate();
      design.ProvideComponentProperties();
      Assert.Equal("DesignObject,Retry Count,Retry Interval,TableName,Operation,BufferSize,BulkInsertDelayed,BulkInsertLock:BulkInsert:65536",
        string.Join(",", metaData.CustomPropertyCollection.Cast<IDTSCustomProperty100>().Select(p => p.Name)) + ":" + metaData.CustomPropertyCollection["Operation"].Value + ":" + metaData.CustomPropertyCollection["BufferSize"].Value);
      Assert.Equal(DTSValidationStatus.VS_NEEDSNEWMETADATA, design.Validate());
      Assert.Equal("Error: The name of the database object is not specified.", fired.Last());
      using (IDbConnection connection = Connect())
      {
        Execute(connection, "CREATE TABLE " + table + " (id INT PRIMARY KEY, name VARCHAR(20), born DATE)");
        design.SetComponentProperty("TableName", table);
        var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
        typeof(PipelineComponentBase).GetField("connection", flags).SetValue(destination, connection);
        typeof(PipelineComponentBase).GetField("isConnected", flags).SetValue(destination, true);
        design.ReinitializeMetaData();
        IDTSInput100 input = metaData.InputCollection[0];
        var columns = new[] { "id", "name", "born" }.Select((name, i) => CloudProviderTests.Map(input, name, 1000 + i)).ToList();
        columns.Add((metaData.OutputCollection[0].OutputColumnCollection["ErrorDescription"].LineageID, DataType.DT_WSTR));
        Assert.Equal(DTSValidationStatus.VS_ISVALID, design.Validate());

        PipelineBuffer buffer = CloudProviderTests.Run(destination, input.ID, columns, new object[] { 1, "one", new DateTime(2020, 1, 2) }, new object[] { 2, null, null });
        Assert.Equal("1:one:2020-01-02,2::", Scalar(connection, "SELECT GROUP_CONCAT(CONCAT_WS(':', id, IFNULL(name, ''), IFNULL(born, '')) ORDER BY id) FROM " + table).ToString());
        Assert.Equal(metaData.OutputCollection[1].ID, buffer.GetRowOutput(1));

        input.ErrorRowDisposition = DTSRowDisposition.RD_RedirectRow;
        buffer = CloudProviderTests.Run(destination, input.ID, columns, new object[] { 3, "three", null }, new object[] { 1, "again", null });
        Assert.Equal("1:one,2:,3:three", Scalar(connection, "SELECT GROUP_CONCAT(CONCAT_WS(':', id, IFNULL(name, '')) ORDER BY id) FROM " + table).ToString());
        buffer.CurrentRow = 1;
        Assert.Equal(metaData.OutputCollection[0].ID + ":" + metaData.OutputCollection[1].ID, buffer.GetRowOutput(1) + ":" + buffer.GetRowOutput(0));
        Assert.Contains("Duplicate entry '1'", (string)buffer[3]);
        // Input columns not yet mapped to a table column all carry external column 0; validation still answers.
        CloudProviderTests.Map(input, null, 1100);
        CloudProviderTests.Map(input, null, 1101);
        Assert.Equal(DTSValidationStatus.VS_ISVALID, design.Validate());
      }
    }

    // 101's Redshift lookup on 083's lookup base, handed a connection to the local PostgreSQL: each key is joined on one
    // column of the table and another is copied; a key the table lacks goes to No Match.
    [Fact]
    public void TheRedshiftLookupFindsARowOfThePostgreSqlTable()
    {
      var lookup = new Devart.SSIS.Redshift.RedshiftLookup();
      var metaData = new ComponentMetaData100(lookup) { Name = "Redshift Lookup" };
      CManagedComponentWrapper design = metaData.Instantiate();
      design.ProvideComponentProperties();
      using (IDbConnection connection = Connect("PostgreSql.PgSqlConnection", PgConnectionString))
        try
        {
          Execute(connection, "CREATE TABLE " + table + " (id INT, name VARCHAR(20))");
          Execute(connection, "INSERT INTO " + table + " VALUES (1, 'Ann'), (2, 'Bob')");
          design.SetComponentProperty("Lookup Object", table);
          var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
          typeof(PipelineComponentBase).GetField("connection", flags).SetValue(lookup, connection);
          typeof(PipelineComponentBase).GetField("isConnected", flags).SetValue(lookup, true);
          IDTSInput100 input = metaData.InputCollection[0];
          var columns = new List<(int, DataType)> { CloudProviderTests.Map(input, null, 1000) };
          IDTSCustomProperty100 reference = input.InputColumnCollection[0].CustomPropertyCollection.New();
          reference.Name = "ReferenceColumn";
          reference.Value = "name";
          IDTSOutput100 match = metaData.OutputCollection[0];
          IDTSOutputColumn100 column = design.InsertOutputColumnAt(match.ID, 0, "Found", "");
          design.SetOutputColumnProperty(match.ID, column.ID, "SourceColumn", "id");
          Assert.Equal(DataType.DT_I4, column.DataType);
          columns.Add((column.LineageID, column.DataType));
          PipelineBuffer buffer = CloudProviderTests.Run(lookup, input.ID, columns, new object[] { "Bob" }, new object[] { "Eve" });
          buffer.CurrentRow = 0;
          Assert.Equal(match.ID + ":2", buffer.GetRowOutput(0) + ":" + buffer[1]);
          Assert.Equal(metaData.OutputCollection[1].ID, buffer.GetRowOutput(1));
        }
        finally
        {
          Execute(connection, "DROP TABLE IF EXISTS " + table);
        }
    }

    // 099's QuickBooks destination on its loader (joined onto 080's BulkLoader): the rows reach the service stand-in
    // (stubs/QuickBooksService) as one batch of new customers, a select reads them back, and their ids go on.
    [Fact]
    public void TheQuickBooksDestinationCreatesTheRowsAsCustomers()
    {
      int port = Ports.Next();
      using (var service = new QuickBooksService.AccountingService(port, "4620816365", "ck-1", "at-1"))
      using (IDbConnection connection = Connect("QuickBooks.QuickBooksConnection2", "Company Id=4620816365;Access Token=at-1;Access Token Secret=ats;Consumer Key=ck-1;Consumer Secret=cs;Proxy Host=127.0.0.1;Proxy Port=" + port))
      {
        var (metaData, buffer) = Load(new Devart.SSIS.QuickBooks.QuickBooksDestination(), connection, "Customer", new[] { "DisplayName", "CompanyName" }, new[] { new object[] { "Cole", "Cole Ltd" }, new object[] { "Dunn", "Dunn plc" } });
        Assert.Equal("Dunn plc", Scalar(connection, "SELECT CompanyName FROM Customer WHERE DisplayName = 'Dunn'"));
        buffer.CurrentRow = 1;
        Assert.Equal(Scalar(connection, "SELECT Id FROM Customer WHERE DisplayName = 'Dunn'") + ":" + metaData.OutputCollection[1].ID, buffer[2] + ":" + buffer.GetRowOutput(1));
      }
    }

    // 090's Magento destination on MagentoLoader (080's TableLoader on the Magento connection): each row is inserted
    // through the provider's own insert into the store stand-in (stubs/MagentoService), and a select reads it back.
    [Fact]
    public void TheMagentoDestinationInsertsTheRowsAsCustomerGroups()
    {
      int port = Ports.Next();
      using (var store = new MagentoService.StoreService(port, "admin", "secret1"))
      {
        store.AddResource("customerGroups", "group");
        using (IDbConnection connection = Connect("Magento.MagentoConnection", "Domain=http://127.0.0.1:" + port + ";User=admin;Password=secret1;Service Version=2"))
        {
          Load(new Devart.SSIS.Magento.MagentoDestination(), connection, "CustomerGroups", new[] { "Name", "TaxClassId" }, new[] { new object[] { "Retail", 3 }, new object[] { "Trade", 3 } });
          Assert.Equal("Trade", Scalar(connection, "SELECT Name FROM CustomerGroups WHERE TaxClassId = 3 AND Id = 2"));
          Assert.Equal(new[] { "Retail", "Trade" }, store.Records("customerGroups").Select(r => (string)r["code"]));
        }
      }
    }

    // A cloud provider's connection manager and lookup (080's bases): the manager refuses its own connection without a
    // licence; in a package it gives the lookup's helper the secrets that its connection string leaves out, and the
    // connection so made is handed in behind the licence check. The lookup joins each key on one column of the object
    // and copies another: the copied value of each row, null for a row sent to No Match.
    internal static object[] LookUp(Devart.SSIS.SqlShim.CommonConnectionManager manager, string type, Devart.SSIS.SqlShim.LookupComponent lookup, string table, string key, string copied, params string[] keys)
    {
      Assert.Contains("is not installed", Assert.ThrowsAny<Exception>(() => manager.AcquireConnection(null)).Message);
      object helper = typeof(Devart.SSIS.SqlShim.BaseComponent).GetProperty("Helper", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(lookup);
      var factory = (System.Data.Common.DbProviderFactory)Call(helper, "GetProviderFactory");
      System.Data.Common.DbConnectionStringBuilder builder = factory.CreateConnectionStringBuilder();
      builder.ConnectionString = manager.ConnectionString;
      Call(helper, "ApplyConnectionManagerSettings", new Package().Connections.Add(type, manager), builder);
      using (IDbConnection connection = factory.CreateConnection())
      {
        connection.ConnectionString = builder.ConnectionString;
        connection.Open();
        var metaData = new ComponentMetaData100(lookup) { Name = "Lookup" };
        CManagedComponentWrapper design = metaData.Instantiate();
        design.ProvideComponentProperties();
        design.SetComponentProperty("Lookup Object", table);
        CloudProviderTests.Hand(lookup, connection);
        IDTSInput100 input = metaData.InputCollection[0];
        var columns = new List<(int, DataType)> { CloudProviderTests.Map(input, null, 1000) };
        IDTSCustomProperty100 reference = input.InputColumnCollection[0].CustomPropertyCollection.New();
        reference.Name = "ReferenceColumn";
        reference.Value = key;
        IDTSOutput100 match = metaData.OutputCollection[0];
        IDTSOutputColumn100 column = design.InsertOutputColumnAt(match.ID, 0, "Found", "");
        design.SetOutputColumnProperty(match.ID, column.ID, "SourceColumn", copied);
        columns.Add((column.LineageID, column.DataType));
        PipelineBuffer buffer = CloudProviderTests.Run(lookup, input.ID, columns, keys.Select(k => new object[] { k }).ToArray());
        return Enumerable.Range(0, keys.Length).Select(i => { buffer.CurrentRow = i; return buffer.GetRowOutput(i) == match.ID ? Convert.ToString(buffer[1]) : null; }).ToArray();
      }
    }

    // The source's statement takes package variables as "<@Name>" tokens: a "<@" that names no variable (here
    // PostgreSQL's contained-by operator) stays as written, and the tokens after it are still replaced.
    [Fact]
    public void TheStatementsVariableTokensAreReplacedPastOneThatNamesNoVariable()
    {
      var package = new Package();
      package.Variables.Add("MaxId", false, "User", 5);
      Type helpers = typeof(MySqlSource).Assembly.GetType("Devart.SSIS.SqlShim.SsisHelpers", true);
      object sql = helpers.GetMethod("ReplaceVariableTokens").Invoke(null, new object[] { package.VariableDispenser, "SELECT * FROM t WHERE tags <@ '{a,b}' AND id > <@MaxId>" });
      Assert.Equal("SELECT * FROM t WHERE tags <@ '{a,b}' AND id > 5", sql);
    }

    // A date key goes into the cloud lookup's query as an ISO literal with its fraction of a second, which the
    // providers read alike in every culture.
    [Fact]
    public void TheLookupWritesADateKeyAsAnIsoLiteral()
    {
      var info = new Devart.SSIS.SqlShim.ColumnInfo { ColumnType = typeof(DateTime) };
      var valueToString = typeof(Devart.SSIS.SqlShim.LookupComponent).GetMethod("ValueToString", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
      Assert.Equal("'2026-05-06 09:18:52.25'", valueToString.Invoke(new Devart.SSIS.MailChimp.MailChimpLookup(), new object[] { new DateTime(2026, 5, 6, 9, 18, 52, 250), info }));
    }

    [Fact]
    public void TheMailChimpLookupFindsAFolderThroughItsConnectionManager()
    {
      int port = Ports.Next();
      using (var service = new MailChimpService.ChimpService(port, "0123abcd-us7"))
      {
        service.AddFolder("News", "campaign");
        service.AddFolder("Layouts", "template");
        var manager = new Devart.SSIS.MailChimp.MailChimpConnectionManager { ConnectionString = "Proxy Host=127.0.0.1;Proxy Port=" + port };
        var errors = new FreshBooksProviderTests.Errors();
        Assert.Equal(DTSExecResult.Failure, manager.Validate(errors));
        Assert.Equal("No API key specified.", errors.Last);
        manager.APIKey = "0123abcd-us7";
        Assert.DoesNotContain("0123abcd", manager.ConnectionString);
        Assert.Equal(new object[] { "2", null }, LookUp(manager, "DevartMailChimp", new Devart.SSIS.MailChimp.MailChimpLookup(), "Folders", "Name", "Id", "Layouts", "Sofa"));
      }
    }

    [Fact]
    public void TheSalesforceLookupFindsAnAccountThroughItsConnectionManager()
    {
      int port = Ports.Next();
      using (var service = new SalesforceService.PartnerApi(port, "ann@example.com", "secret1token"))
      {
        service.AddObject("Account", "001", new[] { "Name", "string" }, new[] { "Industry", "string" });
        service.Add("Account", new Dictionary<string, string> { { "Name", "Ann Ltd" }, { "Industry", "Retail" } });
        service.Add("Account", new Dictionary<string, string> { { "Name", "Bob Inc" }, { "Industry", "Energy" } });
        var manager = new Devart.SSIS.Salesforce.SalesforceConnectionManager { ConnectionString = "User Id=ann@example.com;Password=secret1;Security Token=token;Host=127.0.0.1:" + port };
        Assert.DoesNotContain("secret1", manager.ConnectionString);
        Assert.Equal(new object[] { null, "Energy" }, LookUp(manager, "QuadeNiaalesforce", new Devart.SSIS.Salesforce.SalesforceLookup(), "Account", "Name", "Industry", "Cid Co", "Bob Inc"));
      }
    }

    // 103's source on 080's SqlShim source base, its connection handed in behind the licence check: its statement's
    // columns become the output, and the rows of the statement fill the buffer, read page by page or, with BulkQuery,
    // from a query job of the Bulk API.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheSalesforceSourceReadsTheRowsOfItsStatement(bool bulkQuery)
    {
      int port = Ports.Next();
      using (var service = new SalesforceService.PartnerApi(port, "ann@example.com", "secret1token"))
      using (var connection = (IDbConnection)Activator.CreateInstance(typeof(MySqlSource).Assembly.GetType("Devart.Data.Salesforce.SalesforceConnection2", true), "User Id=ann@example.com;Password=secret1;Security Token=token;Host=127.0.0.1:" + port))
      {
        service.AddObject("Account", "001", new[] { "Name", "string" }, new[] { "Industry", "string" });
        service.Add("Account", new Dictionary<string, string> { { "Name", "Ann Ltd" }, { "Industry", "Retail" } });
        service.Add("Account", new Dictionary<string, string> { { "Name", "Bob Inc" }, { "Industry", "Energy" } });
        connection.Open();
        var source = new Devart.SSIS.Salesforce.SalesforceSource();
        var metaData = new ComponentMetaData100(source) { Name = "Source" };
        CManagedComponentWrapper design = metaData.Instantiate();
        design.ProvideComponentProperties();
        design.SetComponentProperty("SelectStatement", "SELECT Name, Industry FROM Account WHERE Industry = 'Energy'");
        design.SetComponentProperty("BulkQuery", bulkQuery);
        CloudProviderTests.Hand(source, connection);
        design.ReinitializeMetaData();
        var columns = metaData.OutputCollection[0].OutputColumnCollection.Cast<IDTSOutputColumn100>().ToList();
        Assert.Equal(new[] { "Name", "Industry" }, columns.Select(c => c.Name));
        source.BufferManager = new CloudProviderTests.Lineage { Ids = columns.Select(c => c.LineageID).ToList() };
        source.PreExecute();
        var buffer = new PipelineBuffer(columns.Select(c => new BufferColumn { DataType = c.DataType, MaxLength = c.Length, LineageID = c.LineageID }).ToArray());
        source.PrimeOutput(1, new[] { metaData.OutputCollection[0].ID }, new[] { buffer });
        buffer.CurrentRow = -1;
        Assert.True(buffer.NextRow());
        Assert.Equal("Bob Inc:Energy", buffer[0] + ":" + buffer[1]);
        Assert.False(buffer.NextRow());
      }
    }

    // 103's destination on SalesforceLoader (joined onto 000_Core's DataLoader) through the SOAP calls: the rows become
    // accounts of the service stand-in and their new ids go on; an update by Id changes one, and a delete removes it.
    [Fact]
    public void TheSalesforceDestinationCreatesUpdatesAndDeletesAccounts()
    {
      int port = Ports.Next();
      using (var service = new SalesforceService.PartnerApi(port, "ann@example.com", "secret1token"))
      using (IDbConnection connection = Connect("Salesforce.SalesforceConnection2", "User Id=ann@example.com;Password=secret1;Security Token=token;Host=127.0.0.1:" + port))
      {
        service.AddObject("Account", "001", new[] { "Name", "string" }, new[] { "Industry", "string" });
        var (metaData, buffer) = Load(new Devart.SSIS.Salesforce.SalesforceDestination(), connection, "Account", new[] { "Name", "Industry" }, new[] { new object[] { "Ann Ltd", "Retail" }, new object[] { "Bob Inc", "Energy" } }, ("UseBulkApi", false));
        var accounts = service.Records("Account");
        Assert.Equal(new[] { "Ann Ltd:Retail", "Bob Inc:Energy" }, accounts.Select(r => r["Name"] + ":" + r["Industry"]));
        buffer.CurrentRow = 1;
        Assert.Equal(accounts[1]["Id"] + ":" + metaData.OutputCollection[1].ID, buffer[2] + ":" + buffer.GetRowOutput(1));
        Load(new Devart.SSIS.Salesforce.SalesforceDestination(), connection, "Account", new[] { "Id", "Industry" }, new[] { new object[] { accounts[1]["Id"], "Mining" } }, ("UseBulkApi", false), ("Action", Devart.SSIS.SqlShim.DestinationAction.Update));
        Assert.Equal("Mining", accounts[1]["Industry"]);
        Load(new Devart.SSIS.Salesforce.SalesforceDestination(), connection, "Account", new[] { "Id" }, new[] { new object[] { accounts[0]["Id"] } }, ("UseBulkApi", false), ("Action", Devart.SSIS.SqlShim.DestinationAction.Delete));
        Assert.Equal(new[] { "Bob Inc" }, accounts.Select(r => r["Name"]));
      }
    }

    // The same destination on its default path, the Bulk API: the rows go up as a batch of a job on the stand-in,
    // whose results hand on the new ids; an update by Id goes the same way.
    [Fact]
    public void TheSalesforceDestinationLoadsThroughTheBulkApiByDefault()
    {
      int port = Ports.Next();
      using (var service = new SalesforceService.PartnerApi(port, "ann@example.com", "secret1token"))
      using (IDbConnection connection = Connect("Salesforce.SalesforceConnection2", "User Id=ann@example.com;Password=secret1;Security Token=token;Host=127.0.0.1:" + port))
      {
        service.AddObject("Account", "001", new[] { "Name", "string" }, new[] { "Industry", "string" });
        var (metaData, buffer) = Load(new Devart.SSIS.Salesforce.SalesforceDestination(), connection, "Account", new[] { "Name", "Industry" }, new[] { new object[] { "Ann Ltd", "Retail" }, new object[] { "Bob Inc", "Energy" } });
        var accounts = service.Records("Account");
        Assert.Equal(new[] { "Ann Ltd:Retail", "Bob Inc:Energy" }, accounts.Select(r => r["Name"] + ":" + r["Industry"]));
        buffer.CurrentRow = 1;
        Assert.Equal(accounts[1]["Id"] + ":" + metaData.OutputCollection[1].ID, buffer[2] + ":" + buffer.GetRowOutput(1));
        Load(new Devart.SSIS.Salesforce.SalesforceDestination(), connection, "Account", new[] { "Id", "Industry" }, new[] { new object[] { accounts[1]["Id"], "Mining" } }, ("Action", Devart.SSIS.SqlShim.DestinationAction.Update));
        Assert.Equal("Mining", accounts[1]["Industry"]);
      }
    }

    // 082's destination on 081's BigQueryLoader (joined onto 080's TableLoader) with BulkInsert off: each row is
    // inserted through the provider's own INSERT into the warehouse stand-in, and a select reads it back.
    [Fact]
    public void TheBigQueryDestinationInsertsTheRowsThroughTheProvider()
    {
      int port = Ports.Next();
      using (var service = new BigQueryService.WarehouseService(port, "acme", "client", "secret", "refresh"))
      {
        service.AddTable("shop", "people", "id:INTEGER", "name:STRING", "age:INTEGER");
        using (IDbConnection connection = Connect("BigQuery.BigQueryConnection", "Client Id=client;Client Secret=secret;Refresh Token=refresh;Project Id=acme;DataSet Id=shop;Proxy Host=127.0.0.1;Proxy Port=" + port))
        {
          Load(new Devart.SSIS.BigQuery.BigQueryDestination(), connection, "people", new[] { "id", "name", "age" }, new[] { new object[] { 1, "Ann", 31 }, new object[] { 2, "Bob", 25 } }, ("BulkInsert", false));
          Assert.Equal(new[] { "Ann:31", "Bob:25" }, service.Rows("shop", "people").Select(r => r["name"] + ":" + r["age"]));
          Assert.Equal("25", Scalar(connection, "SELECT age FROM shop.people WHERE name = 'Bob'").ToString());
        }
      }
    }

    [Fact]
    public void TheBigQueryLookupFindsARowThroughItsConnectionManager()
    {
      int port = Ports.Next();
      using (var service = new BigQueryService.WarehouseService(port, "acme", "client", "secret", "refresh"))
      {
        service.AddTable("shop", "people", "id:INTEGER", "name:STRING", "age:INTEGER");
        service.AddRow("shop", "people", 1, "Ann", 31);
        service.AddRow("shop", "people", 2, "Bob", 25);
        var manager = new Devart.SSIS.BigQuery.BigQueryConnectionManager { ConnectionString = "Client Id=client;Client Secret=secret;Project Id=acme;DataSet Id=shop;Proxy Host=127.0.0.1;Proxy Port=" + port };
        var errors = new FreshBooksProviderTests.Errors();
        Assert.Equal(DTSExecResult.Failure, manager.Validate(errors));
        Assert.Equal("No refresh token specified.", errors.Last);
        manager.RefreshToken = "refresh";
        Assert.DoesNotContain("refresh;", manager.ConnectionString);
        Assert.Equal(new object[] { "25", null }, LookUp(manager, "DevartBigQuery", new Devart.SSIS.BigQuery.BigQueryLookup(), "shop.people", "name", "age", "Bob", "Eve"));
      }
    }
  }
}
