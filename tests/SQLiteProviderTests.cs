using System;
using System.Data;
using System.IO;
using Devart.Shell;
using Xunit;

namespace Tests
{
  // The studio's SQLite provider (080, Devart.Data.SQLite) as a caller uses it through ADO.NET: a
  // database file of the test's own, on the system's libsqlite3 (Studio.exe.config maps it under Mono).
  public class SQLiteProviderTests : IDisposable
  {
    readonly string file = Path.Combine(Path.GetTempPath(), "studio-" + Guid.NewGuid().ToString("N") + ".db");

    public void Dispose()
    {
      File.Delete(file);
    }

    IDbConnection Connect()
    {
      Type connection = typeof(IOptionGroup).Assembly.GetType("Devart.Data.SQLite.SQLiteConnection", true);
      // FailIfMissing=false: the first connection creates the file.
      var result = (IDbConnection)Activator.CreateInstance(connection, "Data Source=" + file + ";FailIfMissing=false");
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
    public void ATableIsCreatedAndItsRowsAreInsertedAndSelectedWithParameters()
    {
      using (IDbConnection connection = Connect())
      {
        using (IDbCommand create = Command(connection, "CREATE TABLE dept (deptno INTEGER PRIMARY KEY, dname TEXT, budget REAL)"))
          create.ExecuteNonQuery();
        using (IDbCommand insert = Command(connection, "INSERT INTO dept (deptno, dname, budget) VALUES (:no, :name, :budget)", "no", 10, "name", "Accounting", "budget", 1500.5))
          Assert.Equal(1, insert.ExecuteNonQuery());
        using (IDbCommand insert = Command(connection, "INSERT INTO dept (deptno, dname, budget) VALUES (:no, :name, :budget)", "no", 20, "name", "O'Brien & Sons", "budget", DBNull.Value))
          Assert.Equal(1, insert.ExecuteNonQuery());
      }

      // The rows are in the file: a new connection reads them back, filtered by a parameter.
      using (IDbConnection connection = Connect())
      using (IDbCommand select = Command(connection, "SELECT deptno, dname, budget FROM dept WHERE deptno >= :min ORDER BY deptno", "min", 10))
      using (IDataReader reader = select.ExecuteReader())
      {
        Assert.True(reader.Read());
        Assert.Equal(10L, Convert.ToInt64(reader.GetValue(0)));
        Assert.Equal("Accounting", reader.GetString(1));
        Assert.Equal(1500.5, Convert.ToDouble(reader.GetValue(2)));
        Assert.True(reader.Read());
        Assert.Equal("O'Brien & Sons", reader.GetString(1));
        Assert.True(reader.IsDBNull(2));
        Assert.False(reader.Read());
      }
    }

    [Fact]
    public void RowsAreSkippedWithoutALimitAndTruncatedToTenDecimals()
    {
      using (IDbConnection connection = Connect())
      {
        foreach (string text in new[] { "CREATE TABLE n (v INTEGER)", "INSERT INTO n VALUES (1)", "INSERT INTO n VALUES (2)", "INSERT INTO n VALUES (3)" })
          using (IDbCommand create = Command(connection, text))
            create.ExecuteNonQuery();
        // Skip one row, no limit: SQLite takes OFFSET only after a LIMIT.
        using (IDbCommand select = Command(connection, "SELECT v FROM n ORDER BY v"))
        using (var reader = (IDataReader)select.GetType().GetMethod("ExecuteSQLiteReader", new[] { typeof(CommandBehavior), typeof(int), typeof(int) })
          .Invoke(select, new object[] { CommandBehavior.Default, 1, 0 }))
        {
          Assert.True(reader.Read());
          Assert.Equal(2L, Convert.ToInt64(reader.GetValue(0)));
          Assert.True(reader.Read());
          Assert.False(reader.Read());
        }
        using (IDbCommand truncate = Command(connection, "SELECT Truncate(1.23456789012345, 10)"))
          Assert.Equal(1.2345678901, Convert.ToDouble(truncate.ExecuteScalar()), 12);
      }
    }

    [Fact]
    public void AMappedColumnIsFilledAgainIntoTheSameColumn()
    {
      using (IDbConnection connection = Connect())
      {
        foreach (string text in new[] { "CREATE TABLE dept (deptno INTEGER, dname TEXT)", "INSERT INTO dept VALUES (10, 'Accounting')" })
          using (IDbCommand create = Command(connection, text))
            create.ExecuteNonQuery();
        var factory = (System.Data.Common.DbProviderFactory)connection.GetType().Assembly.GetType("Devart.Data.SQLite.SQLiteProviderFactory", true).GetField("Instance").GetValue(null);
        using (var adapter = factory.CreateDataAdapter())
        {
          adapter.SelectCommand = (System.Data.Common.DbCommand)Command(connection, "SELECT deptno, dname FROM dept");
          adapter.TableMappings.Add("Table", "dept").ColumnMappings.Add("dname", "Name");
          var data = new DataSet();
          adapter.Fill(data);
          adapter.Fill(data);
          Assert.Equal(new[] { "deptno", "Name" }, new[] { data.Tables["dept"].Columns[0].ColumnName, data.Tables["dept"].Columns[1].ColumnName });
          Assert.Equal(2, data.Tables["dept"].Columns.Count);
          Assert.Equal("Accounting", data.Tables["dept"].Rows[0]["Name"]);
        }
      }
    }

    [Fact]
    public void AColumnsDeclaredTypeAndCollationAreReadFromTheLibrary()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand create = Command(connection, "CREATE TABLE dept (dname TEXT)"))
        create.ExecuteNonQuery();
      Type native = typeof(IOptionGroup).Assembly.GetType("Devart.Data.SQLite.SQLiteNative", true);
      Func<string, object[], object> call = (name, args) => native.GetMethod(name, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, args);
      Func<string, byte[]> text = value => System.Text.Encoding.UTF8.GetBytes(value + "\0");
      var open = new object[] { text(file), IntPtr.Zero };
      Assert.Equal(0, call("sqlite3_open", open));
      // The strings belong to the library: they are copied, never freed.
      var metadata = new object[] { open[1], text("main"), text("dept"), text("dname"), null, null, 0, 0, 0 };
      Assert.Equal(0, call("sqlite3_table_column_metadata", metadata));
      Assert.Equal("TEXT", System.Runtime.InteropServices.Marshal.PtrToStringAnsi((IntPtr)metadata[4]));
      Assert.Equal("BINARY", System.Runtime.InteropServices.Marshal.PtrToStringAnsi((IntPtr)metadata[5]));
      Assert.Equal(0, call("sqlite3_close", new[] { open[1] }));
    }

    [Fact]
    public void AWrongStatementIsReportedAsAnError()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand select = Command(connection, "SELECT * FROM no_such_table"))
        Assert.ThrowsAny<Exception>(() => select.ExecuteReader().Dispose());
    }
  }
}
