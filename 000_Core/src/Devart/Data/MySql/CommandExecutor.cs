using System;
using System.Collections;
using System.Collections.Generic;

namespace Devart.Data.MySql
{
  /// <summary>
  /// Runs a MySQL command's statements on its session and keeps their results in order: each
  /// statement that the statement preparer gives (with its parameters' values in the text) is
  /// sent, and every result it brings (a result set read whole, or the count of rows it changed)
  /// is queued for the command's reader, which takes them with NextResult.
  /// </summary>
  internal class CommandExecutor : IDisposable
  {
    private readonly MySqlConnectionBase session;
    private readonly string commandText;
    private readonly SqlStatementPreparer preparer;
    private readonly Queue<ExecutionResult> pending = new Queue<ExecutionResult>();
    private ExecutionResult current;
    private bool executed;
    private int statementCount;

    public CommandExecutor(MySqlConnectionBase session, string commandText, SqlStatementPreparer preparer)
    {
      this.session = session;
      this.commandText = commandText;
      this.preparer = preparer;
    }

    public string GetCommandText()
    {
      return commandText;
    }

    /// <summary>Sends the statements (once) and reads all their results.</summary>
    public void Execute()
    {
      if (executed)
        return;
      executed = true;
      preparer.Reset();
      int length;
      ArrayList parameters;
      byte[] statement;
      while ((statement = preparer.GetStatementBytes(out length, out parameters)) != null)
      {
        statementCount++;
        do
        {
          ResultSetBaseType rows = session.ExecuteQuery(statement, length, true, commandText);
          pending.Enqueue(new ExecutionResult(rows, rows == null ? session.GetAffectedRows() : -1));
        }
        while (session.HasMoreResults());
      }
    }

    public void BeginFetch()
    {
      Execute();
    }

    /// <summary>Whether the command ran more than one statement.</summary>
    public bool IsChainResult()
    {
      return statementCount > 1;
    }

    /// <summary>Takes the next result; false when there is none.</summary>
    public bool NextResult()
    {
      Execute();
      if (current != null)
        current.Dispose();
      current = pending.Count > 0 ? pending.Dequeue() : null;
      return current != null;
    }

    public ExecutionResult GetCurrent()
    {
      return current;
    }

    public bool IsLastResultSet()
    {
      return pending.Count == 0;
    }

    public int GetPendingCount()
    {
      return pending.Count;
    }

    /// <summary>The results are read whole as they come: nothing waits on the wire.</summary>
    public void BufferNext()
    {
      Execute();
    }

    public void BufferStatement()
    {
      Execute();
    }

    /// <summary>Keeps the result at the given place in the queue for the next reader (the queue already holds every result).</summary>
    public void CacheBuffered(int index)
    {
      Execute();
    }

    /// <summary>Drops the results not read yet, and what the session still has of them.</summary>
    public void SkipResults(bool ignoreErrors)
    {
      while (pending.Count > 0)
        pending.Dequeue().Dispose();
      if (session.HasMoreResults())
        session.DrainResults(ignoreErrors);
    }

    public void Dispose()
    {
      SkipResults(true);
      if (current != null)
      {
        current.Dispose();
        current = null;
      }
    }
  }
}
