using System;
using System.Collections.Generic;
using System.Data.Common;
using System.ComponentModel;
using System.Data;
using System.Text;

namespace Devart.Common
{
  /// <summary>
  /// A script of SQL statements run on a connection (PgSqlScript derives from it): the tokenizer splits the script
  /// at the semicolons that stand outside strings, quoted names and comments; each statement is handed to the
  /// provider (ExecuteReader, where the script's handlers may skip it, stop the script or run it themselves) and
  /// otherwise run as a command of the provider's (CreateCommand) with the script's timeout.
  /// </summary>
  internal abstract class ScriptBase : Component
  {
    private readonly Tokenizer tokenizer;
    private DbConnection connection;
    private string scriptText;
    private int commandTimeout;
    private int recordsAffected;

    /// <summary>Whether the connection's command timeout was taken (SyncFromServer).</summary>
    protected bool timeoutApplied;

    protected ScriptBase(Tokenizer tokenizer)
    {
      this.tokenizer = tokenizer;
    }

    protected DbConnection GetConnection()
    {
      return connection;
    }

    protected void SetConnection(DbConnection value)
    {
      connection = value;
      timeoutApplied = false;
    }

    protected void SetCommandTimeout(int value)
    {
      commandTimeout = value;
    }

    /// <summary>The script's text.</summary>
    public virtual string ConnectionString()
    {
      return scriptText;
    }

    public virtual void ConnectionString(string value)
    {
      scriptText = value;
    }

    /// <summary>The rows the last statement run affected.</summary>
    protected virtual int GetRecordsAffected()
    {
      return recordsAffected;
    }

    /// <summary>Runs every statement of the script in order.</summary>
    public void Execute()
    {
      if (connection == null)
        throw new InvalidOperationException("The connection property has not been initialized.");
      SyncFromServer();
      bool opened = connection.State != ConnectionState.Open;
      if (opened)
        connection.Open();
      try
      {
        foreach (ScriptStatement statement in Statements())
        {
          IDataReader reader;
          ScriptAction action = ExecuteReader(statement, out reader);
          if (action == ScriptAction.Stop)
            break;
          if (action == ScriptAction.Skip)
            continue;
          if (reader != null)
          {
            reader.Close();
            recordsAffected = reader.RecordsAffected;
            continue;
          }
          using (IDbCommand command = CreateCommand())
          {
            command.CommandText = statement.Text();
            if (commandTimeout > 0)
              command.CommandTimeout = commandTimeout;
            recordsAffected = command.ExecuteNonQuery();
          }
        }
      }
      finally
      {
        if (opened)
          connection.Close();
      }
    }

    private IEnumerable<ScriptStatement> Statements()
    {
      tokenizer.Reset();
      StringBuilder text = new StringBuilder();
      int start = -1, end = 0, line = 0, column = 0;
      Token previous = null;
      for (Token token = tokenizer.NextToken(); token.Kind != SqlTokenKind.EndOfFile; token = tokenizer.NextToken())
      {
        if (token.Kind == SqlTokenKind.Symbol && token.ToString() == ";")
        {
          if (text.Length > 0)
            yield return new ScriptStatement(Source(text, start, end), start, end, line, column);
          text.Length = 0;
          start = -1;
          previous = null;
          continue;
        }
        if (start < 0)
        {
          start = token.Origin;
          line = token.Column;
          column = token.Origin - token.OriginOffset;
        }
        else if (previous != null && token.Origin > previous.End)
          text.Append(' ');
        text.Append(TokenText(token));
        end = token.End;
        previous = token;
      }
      if (text.Length > 0)
        yield return new ScriptStatement(Source(text, start, end), start, end, line, column);
    }

    /// <summary>The statement as the script's text holds it (a script read from a stream: its tokens joined).</summary>
    private string Source(StringBuilder tokens, int start, int end)
    {
      string source = tokenizer.GetText();
      return source != null && end <= source.Length ? source.Substring(start, end - start) : tokens.ToString();
    }

    private static string TokenText(Token token)
    {
      switch (token.Kind)
      {
        case SqlTokenKind.String:
          return "'" + token.ToString().Replace("'", "''") + "'";
        case SqlTokenKind.Quoted:
          return "\"" + token.ToString().Replace("\"", "\"\"") + "\"";
        default:
          return token.ToString();
      }
    }

    protected abstract System.Data.IDbCommand CreateCommand();

    protected abstract void SyncFromServer();

    protected abstract ScriptAction ExecuteReader(ScriptStatement statement, out System.Data.IDataReader reader);
  }
}
