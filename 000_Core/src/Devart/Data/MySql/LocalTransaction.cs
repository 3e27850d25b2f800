using System;
using Devart.Common;

namespace Devart.Data.MySql
{
  /// <summary>
  /// The checks and trace of a MySQL transaction (the rest of the class stands in 095's
  /// DataAdapter.cs): a step runs only on a transaction that is not finished and still has its
  /// connection, and is traced before and after (CollectionFactory).
  /// </summary>
  internal partial class LocalTransaction
  {
    private void CheckState()
    {
      CheckNotDisposed();
      if (connection == null)
        throw new InvalidOperationException(ErrorMessages.GetString("TransactionCompleted"));
    }

    private void BeginTrace(MySqlTrace step, MySqlConnection traced)
    {
      Trace(step, MonitorTracePoint.BeforeEvent, traced);
    }

    private void EndTrace(MySqlTrace step, MySqlConnection traced)
    {
      Trace(step, MonitorTracePoint.AfterEvent, traced);
    }

    private static void Trace(MySqlTrace step, MonitorTracePoint point, MySqlConnection traced)
    {
      switch (step)
      {
        case MySqlTrace.Commit:
          CollectionFactory.TraceCommit(point, traced);
          break;
        case MySqlTrace.Rollback:
          CollectionFactory.TraceRollback(point, traced);
          break;
        default:
          CollectionFactory.TraceTransaction(point, traced);
          break;
      }
    }
  }
}
