/*
 * Executes data commands into readers and postpones releasing resources until every reader handed
 * out through TrackResult has been disposed. Dispose sets a flag and calls ReleaseResources only
 * when the tracked count is zero; otherwise the disposal handler of the last tracked reader calls
 * Dispose again, and the finalized flag keeps ReleaseResources to a single call.
 */
using System;

namespace Devart.Data
{
  internal abstract class CommandExecutor : ICommandExecutor, IDisposable
  {
    private bool finalized;
    private bool disposed;
    /// <summary>
    /// Number of readers from TrackResult that are not yet disposed; only TrackResult and the
    /// reader handlers change it.
    /// </summary>
    private int waiters;

    public abstract DataReader Execute(DataCommand command, ExecutionBehavior behavior = ExecutionBehavior.Default);

    public virtual DataReader ExecuteNonQuery(BatchDataCommand command)
    {
      int recordsAffected = 0;
      // Each Next() moves to the next parameter set and the counts are summed, so a batch with no
      // sets yields 0.
      while (command.Next())
      {
        using (DataReader reader = Execute(command, ExecutionBehavior.Default))
        {
          recordsAffected += reader.RecordsAffected;          
        }
      }
      return new AffectedRowsReader(recordsAffected);
    }

    public virtual AsyncResult<DataReader> BeginExecute(DataCommand command, ExecutionBehavior behavior)
    {
      return new AsyncInvocation<DataCommand, ExecutionBehavior, DataReader>(Execute, command, behavior);
    }

    public void ExecuteAndDiscard(DataCommand command = null, ExecutionBehavior behavior = ExecutionBehavior.Default)
    {
      using (Execute(command, behavior)) { }
    }

    public void Dispose()
    {
      disposed = true;
      // With two tracked readers still open, Dispose only sets the flag, and releasing waits for
      // the second reader's disposal.
      if ((waiters <= 0) && !finalized)
      {
        finalized = true;
        ReleaseResources(true);
      }
    }

    protected abstract void ReleaseResources(bool disposing);

    protected static T WaitForResult<T>(AsyncResult<T> result)
    {
      result.WaitForCompletion();
      return result.GetResult();
    }

    protected DataReader TrackResult(DataReader reader)
    {
      waiters++;
      reader.Disposed += (sender, e) =>
      {
        waiters--;
        if ((waiters <= 0) && disposed)
          Dispose();        
      };
      return reader;
    }

    private sealed class AsyncInvocation<TFirst, TSecond, TResult> : AsyncResult<TResult>
    {
      private IAsyncResult asyncResult;
      private Func<TFirst, TSecond, TResult> function;

      public AsyncInvocation(Func<TFirst, TSecond, TResult> function, TFirst first, TSecond second)
      {
        this.function = function;
        this.asyncResult = function.BeginInvoke(first, second, null, null);
      }

      public TResult GetResult()
      {
        return this.function.EndInvoke(this.asyncResult);
      }

      public void WaitForCompletion()
      {
        this.asyncResult.AsyncWaitHandle.WaitOne();
      }
    }
  }
}
