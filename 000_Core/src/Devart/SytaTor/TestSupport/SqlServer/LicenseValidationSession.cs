using System;
using System.Data;
using System.Diagnostics;
using Devart.SytaTor.Data;

namespace Devart.SytaTor.TestSupport.SqlServer
{
  /// <summary>
  /// A session on one server that runs tests of the unit test framework (tSQLt) one by one on a
  /// connection of its own and reads each result back from the framework's result table.
  /// </summary>
  internal class LicenseValidationSession : IDisposable
  {
    private readonly IDataConnectionSupport _connection;
    private IDbConnectionExtension _session;

    public LicenseValidationSession(IDataConnectionSupport connection)
    {
      _connection = connection;
    }

    public void Init()
    {
      if (_connection == null)
        throw new InvalidOperationException("The tests are not on a server.");
      if (!_connection.IsOpen)
        _connection.Open();
      _session = _connection.LockIDbConnection();
    }

    public TestResult RunTest(IDbObjectModel test)
    {
      IDbObjectReference testClass = test.Parent;
      string database = QuoteName(testClass.Parent.Name);
      string name = QuoteName(testClass.Name) + "." + QuoteName(test.Name);
      var watch = Stopwatch.StartNew();
      string runError = null;
      try
      {
        Execute("EXEC " + database + ".tSQLt.Run @TestName = @name;", name, false);
      }
      catch (Exception x)
      {
        // The framework raises an error after a failed test; the result table tells what it was.
        runError = x.Message;
      }
      watch.Stop();
      using (IDataReader reader = (IDataReader)Execute("SELECT TOP 1 Result, Msg FROM " + database + ".tSQLt.TestResult WHERE Name = @name ORDER BY Id DESC;", name, true))
      {
        if (!reader.Read())
          return new TestResult(TestStatus.Error, runError, watch.Elapsed.TotalMilliseconds);
        string message = reader.IsDBNull(1) ? runError : reader.GetString(1);
        return new TestResult(ToStatus(reader.GetString(0)), message, watch.Elapsed.TotalMilliseconds);
      }
    }

    internal static TestStatus ToStatus(string result)
    {
      switch (result)
      {
        case "Success":
          return TestStatus.Succeded;
        case "Failure":
          return TestStatus.Failed;
        case "Error":
          return TestStatus.Error;
        default:
          return TestStatus.Aborted;
      }
    }

    private object Execute(string commandText, string name, bool read)
    {
      IDbCommand command = _session.CreateCommand();
      command.CommandText = commandText;
      IDbDataParameter parameter = command.CreateParameter();
      parameter.ParameterName = "@name";
      parameter.Value = name;
      command.Parameters.Add(parameter);
      if (read)
        return command.ExecuteReader();
      command.ExecuteNonQuery();
      return null;
    }

    private static string QuoteName(string name)
    {
      return "[" + name.Replace("]", "]]") + "]";
    }

    public void Dispose()
    {
      if (_session != null)
        _connection.UnlockIDbConnection(_session);
      _session = null;
    }
  }
}
