using System;

namespace Devart.Data.MySql
{
  /// <summary>One result of a MySQL statement: its rows (null for a statement that returns none) and the count of rows it changed (-1 for a result set).</summary>
  internal sealed class ExecutionResult : IDisposable
  {
    private readonly ResultSetBaseType rows;
    private readonly long recordsAffected;

    public ExecutionResult(ResultSetBaseType rows, long recordsAffected)
    {
      this.rows = rows;
      this.recordsAffected = recordsAffected;
    }

    public ResultSetBaseType GetRows()
    {
      return rows;
    }

    public long GetRecordsAffected()
    {
      return recordsAffected;
    }

    public void Dispose()
    {
      if (rows != null)
        rows.Dispose();
    }
  }
}
