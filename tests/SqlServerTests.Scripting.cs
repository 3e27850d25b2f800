using System;
using System.Data;
using System.Data.OleDb;
using Devart.Data.SqlServer;
using Devart.SytaTor;
using Devart.SytaTor.DbObjects.SqlServer;
using Xunit;

namespace Tests
{
  // Script a SQL Server object (CREATE, ALTER, DROP) from its model.
  public class SqlServerScriptingTests
  {
    static SqlColumn Column(string name, string type, bool nullable = true)
    {
      return new SqlColumn(null, name, (SqlColumnType)type, null, null) { Nullable = nullable };
    }

    [Fact]
    public void TableIsScriptedFromItsModel()
    {
      var table = new SqlTable(null, "Order]s", "Shop", "dbo", null, null);
      table.Columns.Add(new SqlColumn(null, "Id", (SqlColumnType)"int", null, null) { IsIdentity = true });
      table.Columns.Add(Column("Name", "nvarchar(max)", false));
      table.Columns.Add(Column("Price", "decimal(10, 2)"));
      Assert.Equal("CREATE TABLE [dbo].[Order]]s] (\r\n  [Id] int IDENTITY NOT NULL,\r\n  [Name] nvarchar(max) NOT NULL,\r\n  [Price] decimal(10, 2) NULL\r\n)", table.GetDdlText(null));
      Assert.Equal("DROP TABLE [dbo].[Order]]s]", table.GetDropText(null));

      var changed = (SqlTable)table.Clone();
      changed.Columns.RemoveAt(2);
      ((SqlColumn)changed.Columns[1]).DataType = (SqlColumnType)"nvarchar(100)";
      changed.Columns.Add(Column("Note", "varchar(20)"));
      Assert.Equal("ALTER TABLE [dbo].[Order]]s] DROP COLUMN [Price]\r\n"
        + "ALTER TABLE [dbo].[Order]]s] ALTER COLUMN [Name] nvarchar(100) NOT NULL\r\n"
        + "ALTER TABLE [dbo].[Order]]s] ADD [Note] varchar(20) NULL", changed.GetAlterText(table, null));
    }

    [Fact]
    public void SourceObjectsAlterTheirLeadingCreateOnly()
    {
      var view = new SqlView(null, "Recent", "Shop", "dbo", null, null) { Text = "-- CREATE note\r\n/* create */ create VIEW dbo.Recent AS SELECT 'CREATE' AS c" };
      Assert.Equal("-- CREATE note\r\n/* create */ ALTER VIEW dbo.Recent AS SELECT 'CREATE' AS c", view.GetAlterText(view, null));
      Assert.Equal("DROP VIEW [dbo].[Recent]", view.GetDropText(null));
      var procedure = new SqlProcedure(null, "P", "Shop", "dbo", null, null) { Text = "CREATE OR ALTER PROCEDURE P AS SELECT 1" };
      Assert.Equal(procedure.Text, procedure.GetAlterText(procedure, null));
      var aggregate = new SqlFunction(null, "Concat", "Shop", "dbo", null, null) { FunctionCategory = FunctionCategory.Aggregate };
      Assert.False(aggregate.CanExecute());
      Assert.Equal("DROP AGGREGATE [dbo].[Concat]", aggregate.GetDropText(null));
    }

    [Fact]
    public void DatabaseIsScriptedAndKnowsTheSystemDatabases()
    {
      var db = new SqlDatabase(null, "Shop", null, null);
      Assert.Equal("CREATE DATABASE [Shop]", db.GetDdlText(null));
      Assert.Equal("ALTER DATABASE [Shop] MODIFY NAME = [Store]", new SqlDatabase(null, "Store", null, null).GetAlterText(db, null));
      Assert.True(SqlDatabase.IsSystemDatabase("TempDB"));
      Assert.False(db.IsSystem);
    }

    // The SQL Server map of column types: a reader's schema row of a string column (no precision or scale) and
    // OLE DB Unicode strings, whose declared length ends at 4000 characters.
    [Fact]
    public void ColumnTypesAreMappedFromSchemaRowsAndOleDbTypes()
    {
      var map = (ProviderTypesMap)Activator.CreateInstance(typeof(SqlColumn).Assembly.GetType("Devart.SytaTor.SqlServer.SqlTypesMap", true), new object[] { null });
      var schema = new DataTable();
      foreach (string name in new[] { "ProviderType", "DataTypeName", "NumericPrecision", "ColumnSize", "NumericScale" })
        schema.Columns.Add(name, typeof(object));
      var column = (SqlColumnType)map.TypeToColumnType(schema.Rows.Add(SqlType.NVarChar, "nvarchar", DBNull.Value, 50, DBNull.Value));
      Assert.Equal("nvarchar", column.Name);
      Assert.Equal(50, column.Length);
      Assert.Equal("nvarchar", map.TypeToColumnType(OleDbType.VarWChar, 4000, 0, 0).Name);
      Assert.Equal("ntext", map.TypeToColumnType(OleDbType.VarWChar, 5000, 0, 0).Name);
    }

    [Fact]
    public void ExecutionOptionsCopyKeepsFmtOnly()
    {
      var options = (SqlServerQueryExecOptionGroup)new SqlServerQueryExecOptionGroup { FmtOnly = true }.Clone();
      Assert.True(options.FmtOnly);
    }
  }
}
