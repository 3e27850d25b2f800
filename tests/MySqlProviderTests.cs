using System;
using System.Data;
using Devart.Shell;
using Xunit;

namespace Tests
{
  // The studio's MySQL provider (095, Devart.Data.MySql) as a caller uses it through ADO.NET, against
  // the MariaDB server that .ci/run starts on this machine (127.0.0.1:3306, database and user studio_test).
  public class MySqlProviderTests : IDisposable
  {
    const string ConnectionString = "Host=127.0.0.1;Port=3306;User Id=studio_test;Password=studio_test;Database=studio_test";
    readonly string table = "dept_" + Guid.NewGuid().ToString("N").Substring(0, 8);

    public void Dispose()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand drop = Command(connection, "DROP TABLE IF EXISTS " + table))
        drop.ExecuteNonQuery();
    }

    static IDbConnection Connect()
    {
      Type connection = typeof(IOptionGroup).Assembly.GetType("Devart.Data.MySql.MySqlConnection", true);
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
    public void AConnectionOpensOnTheServerAndReadsARowOfValues()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand select = Command(connection, "SELECT 1, 'x', NULL"))
      using (IDataReader reader = select.ExecuteReader())
      {
        Assert.Equal(ConnectionState.Open, connection.State);
        Assert.True(reader.Read());
        Assert.Equal(1L, Convert.ToInt64(reader.GetValue(0)));
        Assert.Equal("x", reader.GetString(1));
        Assert.True(reader.IsDBNull(2));
        Assert.False(reader.Read());
      }
    }

    [Fact]
    public void RowsAreInsertedSelectedAndCountedWithParameters()
    {
      using (IDbConnection connection = Connect())
      {
        using (IDbCommand create = Command(connection, "CREATE TABLE " + table + " (deptno INT PRIMARY KEY, dname VARCHAR(40), budget DECIMAL(10,2))"))
          create.ExecuteNonQuery();
        string insert = "INSERT INTO " + table + " (deptno, dname, budget) VALUES (:no, :name, :budget)";
        using (IDbCommand command = Command(connection, insert, "no", 10, "name", "Accounting", "budget", 1500.5m))
          Assert.Equal(1, command.ExecuteNonQuery());
        // A quote in a value and a NULL pass through the parameters as they are.
        using (IDbCommand command = Command(connection, insert, "no", 20, "name", "O'Brien & Sons", "budget", DBNull.Value))
          Assert.Equal(1, command.ExecuteNonQuery());

        using (IDbCommand select = Command(connection, "SELECT deptno, dname, budget FROM " + table + " WHERE deptno > :min", "min", 15))
        using (IDataReader reader = select.ExecuteReader())
        {
          Assert.True(reader.Read());
          Assert.Equal(20, Convert.ToInt32(reader.GetValue(0)));
          Assert.Equal("O'Brien & Sons", reader.GetString(1));
          Assert.True(reader.IsDBNull(2));
          Assert.False(reader.Read());
        }
        using (IDbCommand count = Command(connection, "SELECT COUNT(*) FROM " + table + " WHERE budget IS NOT NULL"))
          Assert.Equal(1L, Convert.ToInt64(count.ExecuteScalar()));
        using (IDbCommand budget = Command(connection, "SELECT budget FROM " + table + " WHERE deptno = :no", "no", 10))
          Assert.Equal("1500.50", Convert.ToString(budget.ExecuteScalar(), System.Globalization.CultureInfo.InvariantCulture));
      }
    }

    static object Create(string typeName, params object[] args)
    {
      return Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("Devart.Data.MySql." + typeName, true), args);
    }

    void CreateDepartments(IDbConnection connection)
    {
      using (IDbCommand create = Command(connection, "CREATE TABLE " + table + " (deptno INT AUTO_INCREMENT PRIMARY KEY, dname VARCHAR(40) NOT NULL, loc VARCHAR(20))"))
        create.ExecuteNonQuery();
      using (IDbCommand insert = Command(connection, "INSERT INTO " + table + " (dname, loc) VALUES ('Accounting', 'NEW YORK'), ('Research', NULL)"))
        insert.ExecuteNonQuery();
    }

    [Fact]
    public void TheSchemaTableDescribesEachColumnWithItsKeyAndBaseTable()
    {
      using (IDbConnection connection = Connect())
      {
        CreateDepartments(connection);
        using (IDbCommand select = Command(connection, "SELECT deptno, dname, loc, CAST(1.5 AS DECIMAL(10,2)) AS budget FROM " + table))
        using (IDataReader reader = select.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
        {
          DataTable schema = reader.GetSchemaTable();
          Assert.Equal(new[] { "deptno", "dname", "loc" }, new[] { schema.Rows[0]["ColumnName"], schema.Rows[1]["ColumnName"], schema.Rows[2]["ColumnName"] });
          Assert.Equal(typeof(int), schema.Rows[0]["DataType"]);
          Assert.Equal(new object[] { true, false }, new[] { schema.Rows[0]["IsKey"], schema.Rows[1]["IsKey"] });
          Assert.Equal(new object[] { false, true }, new[] { schema.Rows[1]["AllowDBNull"], schema.Rows[2]["AllowDBNull"] });
          Assert.Equal(table, schema.Rows[1]["BaseTableName"]);
          Assert.Equal((short)2, schema.Rows[3]["NumericScale"]);
          Assert.False(reader.Read());
        }
      }
    }

    [Fact]
    public void AnAdaptersChangesGoBackThroughTheCommandBuilder()
    {
      using (IDbConnection connection = Connect())
      {
        CreateDepartments(connection);
        var adapter = (System.Data.Common.DbDataAdapter)Create("MySqlDataAdapter", "SELECT deptno, dname, loc FROM " + table, connection);
        var builder = (System.Data.Common.DbCommandBuilder)Create("MySqlCommandBuilder", adapter);
        DataTable data = new DataTable();
        Assert.Equal(2, adapter.Fill(data));
        data.Rows[1]["loc"] = "DALLAS";
        data.Rows[0].Delete();
        data.Rows.Add(null, "Sales", "CHICAGO");
        Assert.Equal(3, adapter.Update(data));
        Assert.Contains(builder.QuoteIdentifier("loc"), builder.GetUpdateCommand().CommandText);
        using (IDbCommand count = Command(connection, "SELECT COUNT(*) FROM " + table + " WHERE loc IN ('DALLAS', 'CHICAGO') AND dname <> 'Accounting'"))
          Assert.Equal(2L, Convert.ToInt64(count.ExecuteScalar()));
      }
    }

    [Fact]
    public void ADataTableFillsItselfFromItsSelectCommandAndSendsItsChangesBack()
    {
      using (IDbConnection connection = Connect())
      {
        CreateDepartments(connection);
        var data = (DataTable)Create("MySqlDataTable", "SELECT deptno, dname, loc FROM " + table + " ORDER BY deptno", connection);
        data.GetType().GetMethod("Open", Type.EmptyTypes).Invoke(data, null);
        Assert.Equal(2, data.Rows.Count);
        Assert.Equal("Research", data.Rows[1]["dname"]);
        Assert.True(data.Columns["deptno"].AutoIncrement);
        data.Rows[1]["loc"] = "BOSTON";
        Assert.Equal(1, data.GetType().GetMethod("Update", Type.EmptyTypes).Invoke(data, null));
        using (IDbCommand loc = Command(connection, "SELECT loc FROM " + table + " WHERE dname = 'Research'"))
          Assert.Equal("BOSTON", loc.ExecuteScalar());
      }
    }

    [Fact]
    public void ARolledBackTransactionLeavesNoRowAndACommittedOneKeepsIt()
    {
      using (IDbConnection connection = Connect())
      {
        CreateDepartments(connection);
        foreach (bool commit in new[] { false, true })
        {
          using (IDbTransaction transaction = connection.BeginTransaction())
          using (IDbCommand insert = Command(connection, "INSERT INTO " + table + " (dname) VALUES (:name)", "name", "Operations"))
          {
            insert.Transaction = transaction;
            Assert.Equal(1, insert.ExecuteNonQuery());
            if (commit)
              transaction.Commit();
            else
              transaction.Rollback();
          }
          using (IDbCommand count = Command(connection, "SELECT COUNT(*) FROM " + table + " WHERE dname = 'Operations'"))
            Assert.Equal(commit ? 1L : 0L, Convert.ToInt64(count.ExecuteScalar()));
        }
      }
    }

    [Fact]
    public void APreparedCommandRunsAgainWithNewParameterValues()
    {
      using (IDbConnection connection = Connect())
      {
        CreateDepartments(connection);
        using (IDbCommand select = Command(connection, "SELECT dname FROM " + table + " WHERE deptno = :no", "no", 1))
        {
          select.Prepare();
          Assert.Equal("Accounting", select.ExecuteScalar());
          ((IDbDataParameter)select.Parameters[0]).Value = 2;
          Assert.Equal("Research", select.ExecuteScalar());
        }
      }
    }

    [Fact]
    public void ASelectFromAMissingTableRaisesTheServersError()
    {
      using (IDbConnection connection = Connect())
      using (IDbCommand select = Command(connection, "SELECT * FROM " + table + "_missing"))
      {
        Exception error = Assert.ThrowsAny<Exception>(() => select.ExecuteReader().Dispose());
        Assert.Equal("Devart.Data.MySql", error.GetType().Namespace);
        Assert.Contains(table + "_missing' doesn't exist", error.Message);
        Assert.Equal(ConnectionState.Open, connection.State);
      }
    }
  }
}
