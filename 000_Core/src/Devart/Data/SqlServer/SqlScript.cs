// The SQL Server data provider's script (Devart.Data.SqlServer.SqlScript), which no part of the tree holds: a script
// split into its batches at the lines that hold GO alone, run batch by batch on a connection.
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Devart.SytaTor;
using Devart.SytaTor.Data;

namespace Devart.Data.SqlServer
{
  public class SqlScript : IDbScript
  {
    private static readonly Regex GoLine = new Regex(@"^\s*GO\s*(--.*)?$", RegexOptions.IgnoreCase);
    private string scriptText;
    private ArrayList statements;
    private int next;
    private volatile bool canceled;
    private SqlCommand running;

    public SqlScript(string scriptText, SqlConnection connection)
    {
      ScriptText = scriptText;
      Connection = connection;
    }

    public IDbConnectionExtension Connection { get; set; }

    public int CommandTimeout { get; set; }

    public string ScriptText
    {
      get { return scriptText; }
      set { scriptText = value ?? string.Empty; statements = null; next = 0; }
    }

    /// <summary>One batch of the script, with where it starts (the statement the SQL document's executor reads).</summary>
    public class SqlStatement : ISqlStatement
    {
      public SqlStatement(string text, long offset, int lineNumber)
      {
        Text = text;
        Offset = offset;
        LineNumber = lineNumber;
      }

      public string Text { get; private set; }

      public long Offset { get; private set; }

      public int LineNumber { get; private set; }

      public int LinePosition { get { return 0; } }

      public int Length { get { return Text.Length; } }

      /// <summary>The kind its first word names (select, insert, create, use...), else Unknown.</summary>
      public SqlStatementType StatementType
      {
        get
        {
          Match word = Regex.Match(Text, @"^\s*([A-Za-z]+)\b");
          SqlStatementType type;
          return word.Success && Enum.TryParse(word.Groups[1].Value, true, out type) ? type : SqlStatementType.Unknown;
        }
      }

      public override string ToString() { return Text; }
    }

    /// <summary>The batches of the script (SqlStatement), in order.</summary>
    public IList Statements
    {
      get
      {
        if (statements == null)
          statements = Split(scriptText);
        return statements;
      }
    }

    public event EventHandler<DbStatementExecuteEventArgs> StatementExecute;

    public event EventHandler<ScriptErrorEventArgs> Error;

    public void Open(TextReader reader)
    {
      ScriptText = reader.ReadToEnd();
    }

    /// <summary>
    /// Tells each batch to StatementExecute; a batch the handler leaves unhandled (StatementPrepare) runs here, a
    /// Canceled one stops the script. An error goes to Error, which may ignore it; otherwise it is thrown.
    /// </summary>
    public void Execute()
    {
      canceled = false;
      foreach (SqlStatement statement in Statements)
      {
        if (canceled)
          return;
        var e = new DbStatementExecuteEventArgs(null, statement.Text, SqlStatementType.Unknown, statement.Offset, statement.LineNumber, 1);
        EventHandler<DbStatementExecuteEventArgs> handler = StatementExecute;
        if (handler != null)
          handler(this, e);
        if (e.StatementStatus == SqlStatementStatus.Canceled)
          return;
        if (e.StatementStatus != SqlStatementStatus.StatementPrepare)
          continue;
        try
        {
          running = new SqlCommand(statement.Text, (SqlConnection)Connection) { CommandTimeout = CommandTimeout };
          running.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
          var error = new ScriptErrorEventArgs(ex, statement.LineNumber, 1);
          EventHandler<ScriptErrorEventArgs> onError = Error;
          if (onError != null)
            onError(this, error);
          if (!error.Ignore)
            throw;
        }
      }
    }

    public bool ExecuteNext(out System.Data.IDataReader reader)
    {
      reader = null;
      if (canceled || next >= Statements.Count)
        return false;
      var statement = (SqlStatement)Statements[next++];
      running = new SqlCommand(statement.Text, (SqlConnection)Connection) { CommandTimeout = CommandTimeout };
      reader = running.ExecuteReader();
      return true;
    }

    public void Cancel()
    {
      canceled = true;
      SqlCommand command = running;
      if (command != null)
        command.Cancel();
    }

    private static ArrayList Split(string text)
    {
      var list = new ArrayList();
      var batch = new StringBuilder();
      int line = 0, batchLine = 1, offset = 0, batchOffset = 0;
      using (var reader = new StringReader(text))
      {
        string s;
        while ((s = reader.ReadLine()) != null)
        {
          line++;
          if (GoLine.IsMatch(s))
          {
            Add(list, batch, batchOffset, batchLine);
            batchLine = line + 1;
            batchOffset = offset + s.Length + 1;
          }
          else
            batch.AppendLine(s);
          offset += s.Length + 1;
        }
      }
      Add(list, batch, batchOffset, batchLine);
      return list;
    }

    private static void Add(ArrayList list, StringBuilder batch, int offset, int line)
    {
      string text = batch.ToString().Trim();
      if (text.Length > 0)
        list.Add(new SqlStatement(text, offset, line));
      batch.Length = 0;
    }
  }
}
