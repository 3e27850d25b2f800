/*
 * Base for command objects that run compiled queries and defer their own disposal while results
 * they handed out are still open. Track counts each result and listens for its Closed event.
 * Dispose only records the request while that count is above zero, and the last close then
 * finishes it, with _disposed making sure DisposeCore runs once.
 */
using System;
using System.Data;

namespace Devart.Data
{
  internal abstract class QuickBooksReaderBase : CommandBase, IDisposable
  {
    private bool _disposed;
    private bool _disposeRequested;
    private int _activeResults;

    public abstract DataResult Execute(CompiledQuery query, CommandBehavior behavior = CommandBehavior.Default);

    protected abstract void DisposeCore(bool disposing);

    /// <summary>
    /// Executes once per step of the row source and sums RecordsAffected, disposing each result
    /// before the next step; an empty source gives a count of 0.
    /// </summary>
    public virtual DataResult CountRows(RowSource source)
    {
      int count = 0;
      while (source.MoveNext())
      {
        using (DataResult result = Execute(source, CommandBehavior.Default))
        {
          count += result.RecordsAffected;
        }
      }
      return new CountResult(count);
    }

    public virtual AsyncResult<DataResult> ExecuteAsync(CompiledQuery query, CommandBehavior behavior)
    {
      return new AsyncInvocation<CompiledQuery, CommandBehavior, DataResult>(new Func<CompiledQuery, CommandBehavior, DataResult>(Execute), query, behavior);
    }

    /// <summary>
    /// The result is disposed at once, so nothing from it is read.
    /// </summary>
    public void ExecuteNonQuery(CompiledQuery query = null, CommandBehavior behavior = CommandBehavior.Default)
    {
      using (Execute(query, behavior))
      {
      }
    }

    public void Dispose()
    {
      _disposeRequested = true;
      if (_activeResults <= 0 && !_disposed)
      {
        _disposed = true;
        DisposeCore(true);
      }
    }

    protected static T WaitForResult<T>(AsyncResult<T> result)
    {
      result.Wait();
      return result.GetResult();
    }

    protected DataResult Track(DataResult result)
    {
      _activeResults++;
      result.Closed += new EventHandler(OnResultClosed);
      return result;
    }

    private void OnResultClosed(object sender, EventArgs e)
    {
      _activeResults--;
      if (_activeResults <= 0 && _disposeRequested)
        Dispose();
    }

    protected QuickBooksReaderBase()
    {
    }

    private sealed class AsyncInvocation<T0, T1, T2> : AsyncResult<T2>
    {
      private IAsyncResult _asyncResult;
      private Func<T0, T1, T2> _function;

      public AsyncInvocation(Func<T0, T1, T2> function, T0 arg0, T1 arg1)
      {
        _function = function;
        // The delegate starts running at construction; GetResult calls EndInvoke, which blocks
        // until it ends and rethrows any exception from Execute.
        _asyncResult = function.BeginInvoke(arg0, arg1, null, null);
      }

      public T2 GetResult()
      {
        return _function.EndInvoke(_asyncResult);
      }

      public void Wait()
      {
        _asyncResult.AsyncWaitHandle.WaitOne();
      }
    }
  }
}
