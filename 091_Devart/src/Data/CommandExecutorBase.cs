/*
 * Runs commands and keeps the executor alive until every result it has tracked is disposed.
 * Subclasses implement Execute and ReleaseCore. ExecuteRowCount runs Execute once per row of a row
 * source, ExecuteAsync runs it through a delegate's BeginInvoke, and ExecuteAndDiscard runs it and
 * disposes the result at once. Dispose only records the request while tracked results are open.
 * OnResultDisposed finishes the release when the last one closes, so through Dispose,
 * ReleaseCore(true) runs at most once.
 */
using System;

namespace Devart.Data
{
  internal abstract class CommandExecutorBase : Command, IDisposable
  {
    private bool disposed = false;
    private bool disposeRequested = false;
    private int openResults = 0;

    public abstract ExecutionResult Execute(CommandContext A_0, ResultSettings A_1 = ResultSettings.Default);

    protected abstract void ReleaseCore(bool A_0);

    public virtual ExecutionResult ExecuteRowCount(p A_0)
    {
      int num = 0;
      // Calls Execute again for each row ReadRow accepts and adds up the positions. For example,
      // rows giving 1, 0 and 2 produce a RowsAffectedResult of 3.
      while (A_0.ReadRow())
      {
        using (ExecutionResult result = this.Execute((CommandContext) A_0))
          num += result.GetPosition();
      }
      return ((ExecutionResult) new RowsAffectedResult(num));
    }

    public virtual ai<ExecutionResult> ExecuteAsync(CommandContext A_0, ResultSettings A_1)
    {
      return (ai<ExecutionResult>) new AsyncInvocation<CommandContext, ResultSettings, ExecutionResult>(new Func<CommandContext, ResultSettings, ExecutionResult>(this.Execute), A_0, A_1);
    }

    public void ExecuteAndDiscard(CommandContext A_0 = null, ResultSettings A_1 = ResultSettings.Default)
    {
      using (this.Execute(A_0, A_1))
      {
      }
    }

    public void Dispose()
    {
      this.disposeRequested = true;
      // While results are still open, disposal waits for OnResultDisposed. A second call after
      // release does nothing.
      if (this.openResults > 0 || this.disposed)
        return;
      this.disposed = true;
      this.ReleaseCore(true);
    }

    protected static T Await<T>(ai<T> A_0)
    {
      A_0.WaitForCompletion();
      return A_0.GetResult();
    }

    protected ExecutionResult Track(ExecutionResult A_0)
    {
      // Each result passed here raises the open count by one. The count only drops when that
      // result raises its disposed event.
      ++this.openResults;
      A_0.AddDisposed(new EventHandler(this.OnResultDisposed));
      return A_0;
    }

    private void OnResultDisposed(object A_0, EventArgs A_1)
    {
      --this.openResults;
      // Disposal resumes only when the count reaches zero and Dispose was already requested.
      if (this.openResults > 0 || !this.disposeRequested)
        return;
      this.Dispose();
    }

    private sealed class AsyncInvocation<TArg1, TArg2, TResult> : ai<TResult>
    {
      private IAsyncResult asyncResult;
      private Func<TArg1, TArg2, TResult> function;

      public AsyncInvocation(Func<TArg1, TArg2, TResult> A_0, TArg1 A_1, TArg2 A_2)
      {
        this.function = A_0;
        this.asyncResult = A_0.BeginInvoke(A_1, A_2, (AsyncCallback) null, (object) null);
      }

      [System.Runtime.CompilerServices.SpecialName]
      public TResult GetResult()
      {
        // EndInvoke blocks until Execute finishes and rethrows any exception Execute threw.
        return this.function.EndInvoke(this.asyncResult);
      }

      public void WaitForCompletion()
      {
        this.asyncResult.AsyncWaitHandle.WaitOne();
      }
    }
  }
}
