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

    private static DataTable Rows(string columns, params object[][] rows)
    {
      var table = new DataTable();
      foreach (string column in columns.Split(','))
        table.Columns.Add(column, column.EndsWith("_right") || column.StartsWith("is_") ? typeof(bool) : column.EndsWith("value") ? typeof(object) : typeof(string));
      foreach (object[] row in rows)
        table.Rows.Add(row);
      return table;
    }

    [Fact]
    public void APartitionFunctionIsDescribedWithItsTypeRangeAndProperty()
    {
      var container = new IocContainer();
      container.SetDefaultNativeContainer();
      container.Register<DbObjectUIDGenerator, IDbObjectUIDGenerator>();
      container.Register<SqlServerNameConverter, ISchemaObjectNameConverter>();
      var database = new DbObjectModel(DbObjectType.Database, "shop") { UID = "db:shop" };
      var context = new ServerReaderContext(container);
      typeof(ServerReaderContext).GetProperty("Info").SetValue(context, new ModelLoadUpInfo(database));
      context.SetRootModel(database);

      IServerReader function = Create("PartitionFunctionDescriber", "[pf_years]");
      IServerReader range = Create("PartitionFunctionRangeDescriber", "pf_years");
      IServerReader property = Create("PartitionFunctionExtendedPropertiesDescriber", "pf_years");
      foreach (IServerReader reader in new[] { function, range, property })
        context.AddReader(reader);
      range.GetType().GetMethod("AddDependsOn").Invoke(range, new object[] { function.Name });
      Assert.Contains("pf.name = N'pf_years'", function.GetQuery("shop"));

      Fetch(function, Rows("name,is_right_range,type_length,precision,scale,type_name,is_user_defined,type_schema_name",
        new object[] { "pf_years", true, "5", "10", "2", "decimal", false, "sys" }));
      Fetch(range, Rows("name,partition_value", new object[] { "pf_years", 2020 }, new object[] { "pf_years", 2021 }));
      Fetch(property, Rows("function_name,name,property_value,collation,basetype,precision,scale,maxlength",
        new object[] { "pf_years", "MS_Description", "Yearly", null, "varchar", "0", "0", "6" }));

      var model = context.Models.OfType<SqlPartitionFunctionModel>().Single();
      Assert.Equal(PartitionSide.Right, model.RangeSide);
      Assert.Equal(new object[] { 2020, 2021 }, model.Values);
      var type = (DataTypeReference)model.References.Single();
      Assert.Equal("decimal", type.Name);
      Assert.Equal(new[] { 10, 2 }, type.Sizes);
      Assert.Equal("db:shop", model.ParentUID);
      var extended = context.Models.OfType<SqlExtendedPropertyModel>().Single();
      Assert.Equal("Yearly", extended.Value);
      Assert.Equal("pf_years", extended.Parent.Name);
      Assert.Equal(new[] { 6 }, ((DataTypeReference)extended.DataType).Sizes);
    }
  }
}
