using System;
using System.Threading.Tasks;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// The SQL document's profiler (002's SqlProfiler, the async operation its profiling mode runs on its executor) for a
  /// provider whose container registers the query profiler part's IQueryProfiler (006's MySQL profiler) and no
  /// SqlProfiler of its own: a run profiles the executor's statement through that profiler, whose errors go to the
  /// executor's error list, and hands its result on with Completed (the run that the document's Profiler view, 005's
  /// IQueryProfilerControl, adds) on the UI thread.
  /// </summary>
  internal class QueryProfilerOperation : SqlProfiler
  {
    private readonly IQueryProfiler queryProfiler;
    private IQueryProfilerElement result;

    public QueryProfilerOperation(IQueryProfiler queryProfiler)
    {
      this.queryProfiler = queryProfiler;
      Target = ServiceManager.SyncInvoke; // its events on the UI thread, as the document's executor's, where the document shows the run
      this.queryProfiler.ErrorOccurred += (sender, error) => SqlExecutor.ErrorProvider.AddError(ErrorCategory.Error,
        error is Exception ? ((Exception)error).Message : Convert.ToString(error), SqlExecutor.Moniker, new TextSpan());
    }

    /// <summary>The statement is checked by the query profiler (006: one statement besides USE, of a kind it profiles).</summary>
    protected override bool VerifyStatement(ISqlStatement statement)
    {
      return true;
    }

    /// <summary>The query profiler's own run (a task of its own, so that a run in the calling thread does not wait on it).</summary>
    protected override void DoWork()
    {
      queryProfiler.ConnectionSupport = SqlExecutor.ConnectionSupport;
      queryProfiler.CurrentDatabase = ((SqlExecutor)SqlExecutor).Database;
      string query = SqlExecutor.IsFragmentaryExecute ? ((SqlExecutor)SqlExecutor).FragmentText : SqlExecutor.Sql;
      result = Task.Run(() => queryProfiler.Profile(query, planOnly)).Result;
      if (result == null)
        throw new OperationCanceledException(); // refused, failed (told by the profiler) or cancelled
    }

    protected override void DoCancel()
    {
      queryProfiler.Cancel();
    }

    /// <summary>Not called: DoWork gives the query profiler's result.</summary>
    protected override ProfilerHistoryElement GetProfilerInfo()
    {
      return null;
    }

    protected override void OnCompleted(AsyncOperationEventArgs e)
    {
      e.Parameter = result;
      base.OnCompleted(e);
    }
  }
}
