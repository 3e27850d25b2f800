using System;
using System.Data;
using System.Linq;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;
using Devart.SytaTor.Repository.Describe;
using Devart.SytaTor.SqlServer;
using Moq;
using Xunit;

namespace Tests
{
  /// <summary>
  /// 027's SQL Server describers on 007's describe context, read as its mapper reads them (BeforeFetch, each row,
  /// AfterFetch), on rows of my own where the server's answer would stand (no server can be had).
  /// </summary>
  public class SqlServerDescribeTests
  {
    private static IServerReader Create(string name, params object[] args) =>
      (IServerReader)Activator.CreateInstance(typeof(ServerReaderContext).Assembly.GetType("Devart.Data.Complete.Descriptions.SqlServer." + name), args);

    private static void Fetch(IServerReader reader, DataTable rows)
    {
      reader.BeforeFetch();
      using (IDataReader data = rows.CreateDataReader())
        while (data.Read())
          reader.Read(data);
      reader.AfterFetch();
    }

    // Columns typed by the first row's values (null: object), as the server's would be.
    private static DataTable Rows(string columns, params object[][] rows)
    {
      var table = new DataTable();
      string[] names = columns.Split(',');
      for (int i = 0; i < names.Length; i++)
        table.Columns.Add(names[i], rows[0][i] == null ? typeof(object) : rows[0][i].GetType());
      foreach (object[] row in rows)
        table.Rows.Add(row.Select(v => v ?? DBNull.Value).ToArray());
      return table;
    }

    private static ServerReaderContext CreateContext(string database)
    {
      var container = new IocContainer();
      container.SetDefaultNativeContainer();
      container.Register<DbObjectUIDGenerator, IDbObjectUIDGenerator>();
      container.Register<SqlServerNameConverter, ISchemaObjectNameConverter>();
      var model = new DbObjectModel(DbObjectType.Database, database) { UID = "db:" + database };
      var context = new ServerReaderContext(container);
      typeof(ServerReaderContext).GetProperty("Info").SetValue(context, new ModelLoadUpInfo(model));
      context.SetRootModel(model);
      return context;
    }

    [Fact]
    public void APartitionFunctionIsDescribedWithItsTypeRangeAndProperty()
    {
      ServerReaderContext context = CreateContext("shop");
      IServerReader function = Create("PartitionFunctionDescriber", "[pf_years]");
      IServerReader range = Create("PartitionFunctionRangeDescriber", "pf_years");
      IServerReader property = Create("PartitionFunctionExtendedPropertiesDescriber", "pf_years");
      foreach (IServerReader reader in new[] { function, range, property })
        context.AddReader(reader);
      range.GetType().GetMethod("AddDependsOn").Invoke(range, new object[] { function.Name });
      Assert.Contains("pf.name = N'pf_years'", function.GetQuery("shop"));

      Fetch(function, Rows("name,is_right_range,type_length,precision,scale,type_name,is_user_defined,type_schema_name",
        new object[] { "pf_years", true, 5, 10, 2, "decimal", false, "sys" }));
      Fetch(range, Rows("name,partition_value", new object[] { "pf_years", 2020 }, new object[] { "pf_years", 2021 }));
      Fetch(property, Rows("function_name,name,property_value,collation,basetype,precision,scale,maxlength",
        new object[] { "pf_years", "MS_Description", "Yearly", null, "varchar", 0, 0, 6 }));

      var model = context.Models.OfType<SqlPartitionFunctionModel>().Single();
      Assert.Equal(PartitionSide.Right, model.RangeSide);
      Assert.Equal(new object[] { 2020, 2021 }, model.Values);
      var type = model.References.OfType<DataTypeReference>().Single(); // beside its parent
      Assert.Equal("decimal", type.Name);
      Assert.Equal(new[] { 10, 2 }, type.Sizes);
      Assert.Equal("db:shop", model.ParentUID);
      var extended = context.Models.OfType<SqlExtendedPropertyModel>().Single();
      Assert.Equal("Yearly", extended.Value);
      Assert.Equal("pf_years", extended.Parent.Name);
      Assert.Equal(new[] { 6 }, ((DataTypeReference)extended.DataType).Sizes);
    }

    // The extended properties of an object, of its indexes and of its parameters are asked for under its name and its schema.
    [Fact]
    public void ExtendedPropertiesAreAskedForUnderTheObjectsNameAndSchema()
    {
      ServerReaderContext context = CreateContext("shop");
      foreach (IServerReader reader in new[] { Create("ObjectExtendedPropertiesDescriber", DbObjectType.Table, "sales", "orders"),
        Create("IndexExtendedPropertiesDescriber", DbObjectType.Table, "sales", "orders"), Create("ParameterExtendedPropertiesDescriber", "sales", "orders") })
      {
        context.AddReader(reader);
        string query = reader.GetQuery("shop");
        Assert.Contains("o.name = N'orders'", query);
        Assert.Contains("SCHEMA_NAME(o.schema_id) = N'sales'", query);
      }
    }

    // A sequence loaded under its schema with its owner and type; the assembly files' query keeps its SQL Server 2008
    // part only where the server is 2008 or later (or not known).
    [Fact]
    public void ASequenceIsLoadedUnderItsSchemaAndQueriesFollowTheServerVersion()
    {
      ServerReaderContext context = CreateContext("shop");
      var sequence = (IServerReader)Activator.CreateInstance(typeof(ServerReaderContext).Assembly.GetType("Metadata.Sequences.SequenceLoader"), "seq_orders", "sales");
      context.AddReader(sequence);
      Assert.Contains("sq.name = N'seq_orders' AND schemas.name = N'sales'", sequence.GetQuery("shop"));

      Fetch(sequence, Rows("name,schema_name,owner,start_value,increment,minimum_value,maximum_value,is_cycling,is_cached,cache_size,type_schema_name,type_name,type_scale,is_user_defined,type_length,type_precision",
        new object[] { "seq_orders", "sales", "clerk", 1m, 5m, 1m, 1000m, true, false, null, "sys", "decimal", (byte)0, false, (short)9, (byte)18 }));

      var model = context.Models.OfType<SqlSequenceModel>().Single();
      Assert.Equal("sales", model.Parent.Name);
      Assert.Equal("clerk", model.Owner.Name);
      Assert.Equal(5m, model.IncrementBy);
      Assert.Null(model.Cache);
      Assert.Equal(new[] { 18, 0 }, ((DataTypeReference)model.DataType).Sizes);

      var files = (IServerReader)Activator.CreateInstance(typeof(ServerReaderContext).Assembly.GetType("AssemblyFiles.AssemblyFileFetcher"), "Geo");
      context.AddReader(files);
      Assert.Contains("a.is_user_defined = 1", files.GetQuery("shop"));
      context.ServerInfo = Mock.Of<IServerInformation>(i => i.ServerVersionNumber == 9000000);
      Assert.DoesNotContain("is_user_defined", files.GetQuery("shop"));
      Assert.Contains("WHERE a.name = N'Geo'", files.GetQuery("shop"));
    }

    // An ordinary bigint sequence (its bounds come as sql_variant holding bigint) that has no owner of its own.
    [Fact]
    public void ABigintSequenceWithoutAnOwnerIsLoaded()
    {
      ServerReaderContext context = CreateContext("shop");
      var sequence = (IServerReader)Activator.CreateInstance(typeof(ServerReaderContext).Assembly.GetType("Metadata.Sequences.SequenceLoader"), "seq_ids", "sales");
      context.AddReader(sequence);

      Fetch(sequence, Rows("name,schema_name,owner,start_value,increment,minimum_value,maximum_value,is_cycling,is_cached,cache_size,type_schema_name,type_name,type_scale,is_user_defined,type_length,type_precision",
        new object[] { "seq_ids", "sales", null, 1L, 1L, long.MinValue, long.MaxValue, false, true, 50, "sys", "bigint", (byte)0, false, (short)8, (byte)19 }));

      var model = context.Models.OfType<SqlSequenceModel>().Single();
      Assert.Null(model.Owner);
      Assert.Equal(long.MaxValue, model.MaxValue);
      Assert.Equal(1m, model.IncrementBy);
    }

    // The route that every database holds, AutoCreatedLocal, has no remote service, broker instance, lifetime or mirror.
    [Fact]
    public void TheLocalRouteIsReadAsASystemRoute()
    {
      ServerReaderContext context = CreateContext("shop");
      var route = (IServerReader)Activator.CreateInstance(typeof(ServerReaderContext).Assembly.GetType("o9CP.SqlRouteModelHandler"), "AutoCreatedLocal");
      context.AddReader(route);

      Fetch(route, Rows("route_id,name,remote_service_name,broker_instance,lifetime,address,mirror_address,owner",
        new object[] { 65536, "AutoCreatedLocal", null, null, null, "LOCAL", null, "dbo" }));

      var model = context.Models.OfType<SqlRouteModel>().Single();
      Assert.True(model.IsSystem);
      Assert.Equal("LOCAL", model.Address);
      Assert.Null(model.ServiceName);
      Assert.Equal("dbo", model.References.Single(r => r.Description == "Owner").Name);
    }

    // o9CP's readers (the go-to-definition provider's readers of one object): a schema with its owner, then a rule read
    // under it through the reader it depends on; on a SQL Server 2000 the rule is read from sysobjects.
    [Fact]
    public void ARuleIsReadUnderTheSchemaThatItsSchemaReaderRead()
    {
      ServerReaderContext context = CreateContext("shop");
      var schema = (IServerReader)Activator.CreateInstance(typeof(ServerReaderContext).Assembly.GetType("o9CP.SchemaReader"), "[sales]");
      var rule = (IServerReader)Activator.CreateInstance(typeof(ServerReaderContext).Assembly.GetType("o9CP.SqlRuleModelHandler"), "r_positive", "sales");
      context.AddReader(schema);
      context.AddReader(rule);
      rule.GetType().GetMethod("AddDependsOn").Invoke(rule, new object[] { schema.Name });
      Assert.Contains("s.name = N'sales'", schema.GetQuery("shop"));
      Assert.Contains("o.name = N'r_positive' AND schemas.name = N'sales'", rule.GetQuery("shop"));

      Fetch(schema, Rows("name,principal_name", new object[] { "sales", "clerk" }));
      Fetch(rule, Rows("schema_name,rule_name,bound_object_expression", new object[] { "sales", "r_positive", "@value > 0" }));

      var salesSchema = context.Models.OfType<SqlSchemaModel>().Single();
      Assert.Equal("clerk", salesSchema.References.Single(r => r.Description == "Owner").Name);
      var model = context.Models.OfType<SqlRuleModel>().Single();
      Assert.Equal("@value > 0", model.Expression);
      Assert.Equal(salesSchema.UID, model.ParentUID);
      Assert.Equal("sales", model.Parent.Name);
      context.ServerInfo = Mock.Of<IServerInformation>(i => i.ServerVersionNumber == 8000000);
      Assert.Contains("FROM sysobjects AS o", rule.GetQuery("shop"));
    }
  }
}
