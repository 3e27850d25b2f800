using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using Devart.Data.MySql;
using Devart.SytaTor.Data;
using Statement = Devart.Data.SqlServer.SqlScript.SqlStatement;

namespace Devart.SytaTor.MySql
{
  /// <summary>
  /// A MySQL script of the studio (MySqlDataConnectionSupport.CreateScript): split into its statements at the
  /// delimiter (';' until a DELIMITER line names another) outside quotes, back-quoted names and comments, and run
  /// statement by statement on a MySQL connection. 095's own script component (MySqlScript) is left out with its
  /// executor of another version.
  /// </summary>
  internal class MySqlStatementScript : IDbScript
  {
    private static readonly Regex DelimiterLine = new Regex(@"\G[ \t]*DELIMITER[ \t]+(\S+)[^\n]*\n?", RegexOptions.IgnoreCase);
    private string scriptText;
    private ArrayList statements;
    private int next;
    private volatile bool canceled;
    private MySqlCommand running;

    public MySqlStatementScript(string scriptText)
    {
      ScriptText = scriptText;
    }

    public IDbConnectionExtension Connection { get; set; }

    public int CommandTimeout { get; set; }

    public string ScriptText
    {
      get { return scriptText; }
      set { scriptText = value ?? string.Empty; statements = null; next = 0; }
    }

    public IList Statements
    {
      get { return statements ?? (statements = Split(scriptText)); }
    }

    public event EventHandler<DbStatementExecuteEventArgs> StatementExecute;

    public event EventHandler<ScriptErrorEventArgs> Error;

    public void Open(TextReader reader)
    {
      ScriptText = reader.ReadToEnd();
    }

    /// <summary>
    /// Tells each statement to StatementExecute; one the handler leaves unhandled (StatementPrepare) runs here, a
    /// Canceled one stops the script. An error goes to Error, which may ignore it; otherwise it is thrown.
    /// </summary>
    public void Execute()
    {
      canceled = false;
      foreach (Statement statement in Statements)
      {
        if (canceled)
          return;
        var e = new DbStatementExecuteEventArgs(statement, statement.Text, statement.StatementType, statement.Offset, statement.LineNumber, 1);
        if (StatementExecute != null)
          StatementExecute(this, e);
        if (e.StatementStatus == SqlStatementStatus.Canceled)
          return;
        if (e.StatementStatus != SqlStatementStatus.StatementPrepare)
          continue;
        try
        {
          Command(statement).ExecuteNonQuery();
        }
        catch (Exception ex)
        {
          var error = new ScriptErrorEventArgs(ex, statement.LineNumber + 1, 1);
          if (Error != null)
            Error(this, error);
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
      reader = Command((Statement)Statements[next++]).ExecuteReader();
      return true;
    }

    public void Cancel()
    {
      canceled = true;
      MySqlCommand command = running;
      if (command != null)
        command.Cancel();
    }

    private MySqlCommand Command(Statement statement)
    {
      running = new MySqlCommand(statement.Text) { Connection = (MySqlConnection)Connection, CommandTimeout = CommandTimeout };
      return running;
    }

    /// <summary>The statements of <paramref name="text"/>, each with its offset and line (from 0, as the SQL document's executor adds them); empty ones are dropped.</summary>
    internal static ArrayList Split(string text)
    {
      var list = new ArrayList();
      string delimiter = ";";
      int start = 0, i = 0;
      while (i <= text.Length)
      {
        Match line = (i == 0 || text[i - 1] == '\n') && i < text.Length ? DelimiterLine.Match(text, i) : Match.Empty;
        if (line.Success)
        {
          Add(list, text, start, i);
          delimiter = line.Groups[1].Value;
          start = i = line.Index + line.Length;
          continue;
        }
        if (i == text.Length || string.CompareOrdinal(text, i, delimiter, 0, delimiter.Length) == 0)
        {
          Add(list, text, start, i);
          start = i = i + Math.Max(delimiter.Length, 1);
          continue;
        }
        i = Skip(text, i);
      }
      return list;
    }

    /// <summary>The position after a quoted string or name, or a comment, at <paramref name="i"/>; else the next one.</summary>
    private static int Skip(string text, int i)
    {
      char c = text[i];
      if (c == '\'' || c == '"' || c == '`')
      {
        for (int j = i + 1; j < text.Length; j++)
          if (text[j] == '\\' && c != '`')
            j++;
          else if (text[j] == c)
            return j + 1;
        return text.Length;
      }
      if (c == '#' || (c == '-' && i + 2 < text.Length && text[i + 1] == '-' && char.IsWhiteSpace(text[i + 2])))
      {
        int end = text.IndexOf('\n', i);
        return end < 0 ? text.Length : end;
      }
      if (c == '/' && i + 1 < text.Length && text[i + 1] == '*')
      {
        int end = text.IndexOf("*/", i + 2, StringComparison.Ordinal);
        return end < 0 ? text.Length : end + 2;
      }
      return i + 1;
    }

    private static void Add(ArrayList list, string text, int start, int end)
    {
      string statement = text.Substring(start, end - start);
      string trimmed = statement.Trim();
      if (trimmed.Length == 0)
        return;
      int offset = start + statement.IndexOf(trimmed, StringComparison.Ordinal);
      int lineNumber = 0;
      for (int k = 0; k < offset; k++)
        if (text[k] == '\n')
          lineNumber++;
      list.Add(new Statement(trimmed, offset, lineNumber));
    }
  }
}
