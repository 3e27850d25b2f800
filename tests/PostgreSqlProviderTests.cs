using System;
using System.Data;
using System.Linq;
using Devart.Shell;
using Xunit;

namespace Tests
{
  // The studio's PostgreSQL provider (101, Devart.Data.PostgreSql) as a caller uses it through ADO.NET, against the
  // PostgreSQL server that .ci/run installs and starts (127.0.0.1:5432, database and user studio_test). Without the
  // server the tests fail.
  public class PostgreSqlProviderTests
  {
    const string ConnectionString = "Host=127.0.0.1;Port=5432;User Id=studio_test;Password=studio_test;Database=studio_test;Pooling=false";

    static IDbConnection Connect()
    {
      Type connection = typeof(IOptionGroup).Assembly.GetType("Devart.Data.PostgreSql.PgSqlConnection", true);
      var result = (IDbConnection)Activator.CreateInstance(connection, ConnectionString);
      result.Open();
      return result;
    }

    static IDbCommand Command(IDbConnection connection, string text, params object[] nameValues)
    {
      IDbCommand command = connection.CreateCommand();
      command.CommandText = text;
      for (int i = 0; i < nameValues.Length; i += 2)
      {
        IDbDataParameter parameter = command.CreateParameter();
        parameter.ParameterName = (string)nameValues[i];
        parameter.Value = nameValues[i + 1];
        command.Parameters.Add(parameter);
      }
      return command;
    }

    [Fact]
    public void RowsAreInsertedWithParametersAndReadBackWithTheirColumns()
    {
      using (IDbConnection connection = Connect())
      {
        Assert.Equal(ConnectionState.Open, connection.State);
        using (IDbCommand create = Command(connection, "CREATE TEMP TABLE dept (deptno integer PRIMARY KEY, dname varchar(20), budget numeric(10,2))"))
          create.ExecuteNonQuery();
        using (IDbCommand insert = Command(connection, "INSERT INTO dept VALUES (:no, :name, :budget)", "no", 10, "name", "Accounting", "budget", 1500.5m))
          Assert.Equal(1, insert.ExecuteNonQuery());
        using (IDbCommand insert = Command(connection, "INSERT INTO dept VALUES (:no, :name, :budget)", "no", 20, "name", "Research", "budget", 20.25m))
          insert.ExecuteNonQuery();
        using (IDbCommand select = Command(connection, "SELECT deptno, dname, budget FROM dept WHERE deptno > :min ORDER BY deptno", "min", 15))
        using (IDataReader reader = select.ExecuteReader())
        {
          DataTable schema = reader.GetSchemaTable();
          Assert.Equal(new[] { "deptno", "dname", "budget" }, new[] { schema.Rows[0]["ColumnName"], schema.Rows[1]["ColumnName"], schema.Rows[2]["ColumnName"] });
          Assert.Equal(typeof(int), reader.GetFieldType(0));
          Assert.True(reader.Read());
          Assert.Equal(20, reader.GetInt32(0));
          Assert.Equal("Research", reader.GetString(1));
          Assert.Equal(20.25m, reader.GetDecimal(2));
          Assert.False(reader.Read());
        }
      }
    }

    [Fact]
    public void AServerErrorComesBackAsAnExceptionAndTheConnectionStaysUsable()
    {
      using (IDbConnection connection = Connect())
      {
        using (IDbCommand wrong = Command(connection, "SELECT * FROM no_such_table"))
          Assert.Contains("no_such_table", Assert.ThrowsAny<Exception>(() => wrong.ExecuteReader()).Message);
        using (IDbCommand scalar = Command(connection, "SELECT :a + 1", "a", 41))
          Assert.Equal(42, Convert.ToInt32(scalar.ExecuteScalar()));
      }
    }

    [Fact]
    public void AScriptRunsEachOfItsStatementsAndTheReaderNamesTheBaseTableOfItsColumns()
    {
      using (IDbConnection connection = Connect())
      {
        Type script = typeof(IOptionGroup).Assembly.GetType("Devart.Data.PostgreSql.PgSqlScript", true);
        using (var run = (IDisposable)Activator.CreateInstance(script, "CREATE TEMP TABLE emp (empno integer, ename varchar(10));\n" +
          "INSERT INTO emp VALUES (1, 'King; Jr');\nINSERT INTO emp VALUES (2, 'Ford')", connection))
          script.GetMethod("Execute").Invoke(run, null);
        using (IDbCommand select = Command(connection, "SELECT ename, empno FROM emp ORDER BY empno"))
        using (IDataReader reader = select.ExecuteReader(CommandBehavior.KeyInfo))
        {
          DataRow name = reader.GetSchemaTable().Rows[0];
          Assert.Equal(new object[] { "ename", "ename", "emp" }, new[] { name["ColumnName"], name["BaseColumnName"], name["BaseTableName"] });
          Assert.True(reader.Read());
          Assert.Equal("King; Jr", reader.GetString(0));
          Assert.True(reader.Read());
        }
      }
    }

    // A table of the public schema (not a temporary one), so that the catalog query of KeyInfo finds it.
    static string CreateDepartments(IDbConnection connection)
    {
      string table = "dept_" + Guid.NewGuid().ToString("N").Substring(0, 8);
      using (IDbCommand create = Command(connection, "CREATE TABLE " + table + " (deptno integer PRIMARY KEY, dname varchar(20) NOT NULL, loc varchar(20))"))
        create.ExecuteNonQuery();
      foreach (object[] row in new[] { new object[] { 10, "Accounting", "NEW YORK" }, new object[] { 20, "Research", "DALLAS" } })
        using (IDbCommand insert = Command(connection, "INSERT INTO " + table + " VALUES (:no, :name, :loc)", "no", row[0], "name", row[1], "loc", row[2]))
          insert.ExecuteNonQuery();
      return table;
    }

    static void Drop(IDbConnection connection, string table)
    {
      using (IDbCommand drop = Command(connection, "DROP TABLE IF EXISTS " + table))
        drop.ExecuteNonQuery();
    }

    [Fact]
    public void ADataTableFillsItselfFromItsSelectCommandAndSendsItsChangesBack()
    {
      using (IDbConnection connection = Connect())
      {
        string table = CreateDepartments(connection);
        try
        {
          Type type = typeof(IOptionGroup).Assembly.GetType("Devart.Data.PostgreSql.PgSqlDataTable", true);
          var data = (DataTable)Activator.CreateInstance(type, "SELECT deptno, dname, loc FROM " + table + " ORDER BY deptno", connection);
          type.GetMethod("Open", Type.EmptyTypes).Invoke(data, null);
          Assert.Equal(2, data.Rows.Count);
          Assert.Equal("Research", data.Rows[1]["dname"]);
          Assert.Equal(new[] { data.Columns["deptno"] }, data.PrimaryKey);
          data.Rows[1]["loc"] = "BOSTON";
          data.Rows.Add(30, "Sales", "CHICAGO");
          data.Rows[0].Delete();
          Assert.Equal(3, type.GetMethod("Update", Type.EmptyTypes).Invoke(data, null));
          using (IDbCommand rows = Command(connection, "SELECT string_agg(deptno || ':' || loc, ',' ORDER BY deptno) FROM " + table))
            Assert.Equal("20:BOSTON,30:CHICAGO", rows.ExecuteScalar());
        }
        finally
        {
          Drop(connection, table);
        }
      }
    }

    [Fact]
    public void KeyInfoMarksTheKeyAndRequiredColumnsInTheReadersSchema()
    {
      using (IDbConnection connection = Connect())
      {
        string table = CreateDepartments(connection);
        try
        {
          using (IDbCommand select = Command(connection, "SELECT dname, deptno AS no, upper(loc) FROM " + table))
          using (IDataReader reader = select.ExecuteReader(CommandBehavior.KeyInfo))
          {
            DataTable schema = reader.GetSchemaTable();
            Assert.Equal(new object[] { "dname", "no", "upper" }, new[] { schema.Rows[0]["ColumnName"], schema.Rows[1]["ColumnName"], schema.Rows[2]["ColumnName"] });
            Assert.Equal(new object[] { false, true, false }, new[] { schema.Rows[0]["IsKey"], schema.Rows[1]["IsKey"], schema.Rows[2]["IsKey"] });
            Assert.Equal(new object[] { false, false }, new[] { schema.Rows[0]["AllowDBNull"], schema.Rows[1]["AllowDBNull"] });
            Assert.Equal(table, schema.Rows[1]["BaseTableName"]);
          }
        }
        finally
        {
          Drop(connection, table);
        }
      }
    }

    // With AutoCommit off the connection holds its changes in a transaction that another session does not see; turning
    // it on again commits them.
    [Fact]
    public void ChangesWaitForTheCommitWhileAutoCommitIsOff()
    {
      using (IDbConnection writing = Connect())
      using (IDbConnection reading = Connect())
      {
        string table = CreateDepartments(writing);
        try
        {
          System.Reflection.PropertyInfo autoCommit = writing.GetType().GetProperty("AutoCommit");
          autoCommit.SetValue(writing, false);
          Command(writing, "DELETE FROM " + table).ExecuteNonQuery();
          using (IDbCommand count = Command(reading, "SELECT count(*) FROM " + table))
          {
            Assert.Equal(2, Convert.ToInt32(count.ExecuteScalar()));
            autoCommit.SetValue(writing, true);
            Assert.Equal(0, Convert.ToInt32(count.ExecuteScalar()));
          }
        }
        finally
        {
          Drop(writing, table);
        }
      }
    }

    // Numerics of eight digit groups (of four decimal digits each), with inner groups below 1000 and a last group that
    // ends in a zero, as a reader and an adapter read them.
    [Fact]
    public void ALongNumericKeepsItsDigits()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand select = Command(connection, "SELECT 1.0001000000000000000000000001::numeric AS n, 1.000100000000000000000000001::numeric AS m"))
      {
        using (IDataReader reader = select.ExecuteReader())
        {
          Assert.True(reader.Read());
          Assert.Equal(new[] { 1.0001000000000000000000000001m, 1.000100000000000000000000001m }, new[] { reader.GetDecimal(0), reader.GetDecimal(1) });
        }
        Type type = typeof(IOptionGroup).Assembly.GetType("Devart.Data.PostgreSql.PgSqlDataAdapter", true);
        DataTable data = new DataTable();
        ((System.Data.Common.DbDataAdapter)Activator.CreateInstance(type, select)).Fill(data);
        Assert.Equal(new object[] { 1.0001000000000000000000000001m, 1.000100000000000000000000001m }, data.Rows[0].ItemArray);
      }
    }

    // DbDataAdapter.Fill reads with SequentialAccess: the rows are streamed in batches of 100 from a portal.
    [Fact]
    public void AnAdapterFillsEveryStreamedRowWithItsBooleanValues()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand select = Command(connection, "SELECT n, n % 2 = 0 AS even FROM generate_series(1, 250) AS n"))
      {
        Type type = typeof(IOptionGroup).Assembly.GetType("Devart.Data.PostgreSql.PgSqlDataAdapter", true);
        var adapter = (System.Data.Common.DbDataAdapter)Activator.CreateInstance(type, select);
        DataTable data = new DataTable();
        Assert.Equal(250, adapter.Fill(data));
        Assert.Equal(new object[] { 250, true, false }, new[] { data.Rows[249]["n"], data.Rows[249]["even"], data.Rows[0]["even"] });
      }
    }
  

    // The metadata collections: a function called by name takes its parameters from "Arguments", a composite
    // type is found through "Types" and "CompositeTypeAttributes", "Schemas" tells the user's schemas, "Tables" lists a table.
    [Fact]
    public void AFunctionsParametersACompositeTypeAndTheSchemasComeFromTheMetadataCollections()
    {
      using (IDbConnection connection = Connect())
      {
        Command(connection, "CREATE OR REPLACE FUNCTION x07_add_tax(amount numeric, rate numeric, OUT total numeric) AS 'SELECT amount * (1 + rate)' LANGUAGE sql").ExecuteNonQuery();
        Command(connection, "DROP TYPE IF EXISTS x07_pair").ExecuteNonQuery();
        Command(connection, "CREATE TYPE x07_pair AS (n integer, word varchar(10))").ExecuteNonQuery();
        IDbCommand derived = Command(connection, "x07_add_tax");
        derived.CommandType = CommandType.StoredProcedure;
        derived.GetType().GetProperty("ParameterCheck").SetValue(derived, true);
        derived.Prepare();
        Assert.Equal(new object[] { "amount", ParameterDirection.Input, "rate", ParameterDirection.Input, "total", ParameterDirection.Output },
          derived.Parameters.Cast<IDataParameter>().SelectMany(p => new object[] { p.ParameterName, p.Direction }));
        ((IDataParameter)derived.Parameters["amount"]).Value = 100m;
        ((IDataParameter)derived.Parameters["rate"]).Value = 0.2m;
        derived.ExecuteNonQuery();
        Assert.Equal(new object[] { 3, 120m }, new object[] { derived.Parameters.Count, Convert.ToDecimal(((IDataParameter)derived.Parameters["total"]).Value) });
        Type composite = typeof(IOptionGroup).Assembly.GetType("Devart.Data.PostgreSql.PgSqlCompositeType", true);
        object type = composite.GetMethod("Get").Invoke(null, new object[] { "x07_pair", connection });
        object columns = composite.GetProperty("Columns").GetValue(type);
        Assert.Equal(new object[] { "public.x07_pair", 2 }, new[] { composite.GetProperty("FullName").GetValue(type), columns.GetType().GetProperty("Count").GetValue(columns) });
        DataTable schemas = ((System.Data.Common.DbConnection)connection).GetSchema("Schemas");
        Assert.Equal(new object[] { 1, 2 }, new[] { schemas.Select("name = 'pg_catalog'")[0]["nsptyp"], schemas.Select("name = 'public'")[0]["nsptyp"] });
        Command(connection, "CREATE TABLE IF NOT EXISTS x07_listed (n integer)").ExecuteNonQuery();
        Assert.Single(((System.Data.Common.DbConnection)connection).GetSchema("Tables", new[] { "public", "x07_listed" }).Rows);
      }
    }

    // The bulk loader: COPY FROM STDIN in text mode (a tab in a value escaped, a null as the literal NULL) and in
    // binary mode, the table emptied first when Truncate is set.
    [Fact]
    public void TheLoaderCopiesRowsIntoItsTableAsTextAndAsBinary()
    {
      using (IDbConnection connection = Connect())
      {
        Command(connection, "CREATE TEMP TABLE loaded (id integer, name varchar(20), amount numeric(8,2))").ExecuteNonQuery();
        Type type = typeof(IOptionGroup).Assembly.GetType("Devart.Data.PostgreSql.PgSqlLoader", true);
        Type mode = typeof(IOptionGroup).Assembly.GetType("Devart.Data.PostgreSql.PgSqlLoaderMode", true);
        foreach (string kind in new[] { "Text", "Binary" })
        {
          using (var loader = (IDisposable)Activator.CreateInstance(type, "loaded", connection))
          {
            type.GetMethod("Mode", new[] { mode }).Invoke(loader, new[] { Enum.Parse(mode, kind) });
            type.GetMethod("Truncate", new[] { typeof(bool) }).Invoke(loader, new object[] { true });
            type.GetMethod("Open").Invoke(loader, null);
            for (int i = 1; i <= 3; i++)
            {
              object[] row = { i, i == 2 ? null : kind + "\t" + i, i * 1.5m };
              for (int c = 0; c < row.Length; c++)
                type.GetMethod("SetValue").Invoke(loader, new[] { c, row[c] });
              type.GetMethod("WriteRow").Invoke(loader, null);
            }
            type.GetMethod("Load").Invoke(loader, null);
          }
          using (IDbCommand rows = Command(connection, "SELECT string_agg(id || ':' || coalesce(name, '-') || ':' || amount, ',' ORDER BY id) FROM loaded"))
            Assert.Equal("1:" + kind + "\t1:1.50,2:-:3.00,3:" + kind + "\t3:4.50", rows.ExecuteScalar());
        }
      }
    }

    // The alerter listens on its connection for the channels it names; a NOTIFY from another session reaches it with
    // its channel and payload.
    [Fact]
    public void TheAlerterHearsANotificationOfItsChannelFromAnotherSession()
    {
      using (IDbConnection listening = Connect())
      using (IDbConnection notifying = Connect())
      {
        Type type = typeof(IOptionGroup).Assembly.GetType("Devart.Data.PostgreSql.PgSqlAlerter", true);
        var alerter = (IDisposable)Activator.CreateInstance(type, listening, "x07_alert");
        var heard = new System.Collections.Concurrent.BlockingCollection<EventArgs>();
        System.Reflection.EventInfo notification = type.GetEvent("Notification");
        Action<object, EventArgs> handler = (sender, e) => heard.Add(e);
        notification.AddEventHandler(alerter, Delegate.CreateDelegate(notification.EventHandlerType, handler.Target, handler.Method));
        try
        {
          type.GetMethod("Start").Invoke(alerter, null);
          Command(notifying, "NOTIFY x07_alert, 'hello'").ExecuteNonQuery();
          EventArgs args;
          Assert.True(heard.TryTake(out args, 10000));
          Assert.Equal(new object[] { "x07_alert", "hello" }, new[] { args.GetType().GetProperty("ChannelName").GetValue(args), args.GetType().GetProperty("Payload").GetValue(args) });
        }
        finally
        {
          type.GetMethod("Unlisten").Invoke(alerter, null);
        }
      }
    }
  }
}
