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
