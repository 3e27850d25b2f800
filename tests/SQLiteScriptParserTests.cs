using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Reflection;
using Devart.Shell;
using Xunit;

namespace Tests
{
  // The SQL parser that the studio's SQLite provider uses (080 Devart.Common.Lexer under
  // Devart.Data.SQLite.SQLiteScript, as SQLiteDump restores a script): a script is split into its
  // statements, each with its offset, line and column, and a statement the server rejects as a
  // syntax error is reported with that statement's position.
  public class SQLiteScriptParserTests : IDisposable
  {
    static readonly Assembly Studio = typeof(IOptionGroup).Assembly;
    const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
    readonly string file = Path.Combine(Path.GetTempPath(), "studio-" + Guid.NewGuid().ToString("N") + ".db");
    readonly ArrayList errors = new ArrayList();

    public void Dispose()
    {
      File.Delete(file);
    }

    static object Call(object target, string name, params object[] args)
    {
      return target.GetType().GetMethod(name, All).Invoke(target, args);
    }

    // Takes each error the script reports and lets the script go on.
    void OnError(object sender, EventArgs e)
    {
      errors.Add(e);
      Call(e, "SetHandled", true);
    }

    [Fact]
    public void AScriptIsSplitIntoStatementsAndASyntaxErrorIsReportedAtItsStatement()
    {
      Type connectionType = Studio.GetType("Devart.Data.SQLite.SQLiteConnection", true);
      Type scriptType = Studio.GetType("Devart.Data.SQLite.SQLiteScript", true);
      using (var connection = (IDbConnection)Activator.CreateInstance(connectionType, "Data Source=" + file + ";FailIfMissing=false"))
      {
        connection.Open();

        // A trigger's body, CASE ... END inside it too, stays one statement.
        string valid = "CREATE TABLE t (a INTEGER, b TEXT);\n-- a comment; not a statement\nCREATE TRIGGER tr AFTER INSERT ON t BEGIN\n"
          + "  UPDATE t SET b = CASE WHEN new.a > 1 THEN 'big' ELSE new.b END WHERE a = new.a;\nEND;\nINSERT INTO t VALUES (1, 'x;y');\n  SELECT a, b FROM t";
        using (var script = (IDisposable)Activator.CreateInstance(scriptType, valid, connection))
        {
          var statements = (IList)Call(script, "GetStatements");
          Assert.Equal(4, statements.Count);
          int[][] expected = { new[] { 0, 1, 1 }, new[] { valid.IndexOf("CREATE TRIGGER"), 3, 1 }, new[] { valid.IndexOf("INSERT INTO"), 6, 1 }, new[] { valid.IndexOf("SELECT a"), 7, 3 } };
          for (int i = 0; i < 4; i++)
          {
            Assert.Equal(expected[i][0], Call(statements[i], "GetStartOffset"));
            Assert.Equal(expected[i][1], Call(statements[i], "GetLine"));
            Assert.Equal(expected[i][2], Call(statements[i], "GetColumn"));
          }
          Assert.EndsWith("ELSE new.b END WHERE a = new.a;\nEND", (string)Call(statements[1], "GetText"));
          Assert.Equal("INSERT INTO t VALUES (1, 'x;y')", Call(statements[2], "GetText"));
          Call(script, "Execute");
        }

        string invalid = "INSERT INTO t VALUES (2, 'z');\n\n   SELEC a FROM t;\nINSERT INTO t VALUES (3, 'w')";
        using (var script = (IDisposable)Activator.CreateInstance(scriptType, invalid, connection))
        {
          Type handlerType = Studio.GetType("Devart.Common.ClientEventHandler", true);
          Call(script, "AddError", Delegate.CreateDelegate(handlerType, this, GetType().GetMethod("OnError", All)));
          Call(script, "Execute");
        }
        object error = Assert.Single(errors);
        Assert.Contains("syntax error", ((Exception)Call(error, "GetException")).Message);
        Assert.Equal("SELEC a FROM t", Call(error, "GetStatementText"));
        Assert.Equal((long)invalid.IndexOf("SELEC"), Call(error, "GetStartOffset"));
        Assert.Equal(3, Call(error, "GetLine"));
        Assert.Equal(4, Call(error, "GetColumn"));

        // The statements around the wrong one ran, and the trigger with them.
        using (IDbCommand rows = connection.CreateCommand())
        {
          rows.CommandText = "SELECT group_concat(b, '|') FROM (SELECT b FROM t ORDER BY a)";
          Assert.Equal("x;y|big|big", rows.ExecuteScalar());
        }
      }
    }
  }
}
