using System;
using System.Threading;
using Devart.Shell;
using Devart.Shell.Common.AsyncOperation;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// Runs a method as an asynchronous operation of its own (a worker thread beside its owner's).
  /// </summary>
  public class AsyncStarter : AsyncOperation, IDisposable
  {
    private readonly ThreadStart work;
    private bool failed;

    public AsyncStarter(object owner, ThreadStart work)
    {
      this.work = work;
      Name = owner == null ? GetType().Name : owner.GetType().Name + "Worker";
    }

    /// <summary>Blocks until the work is over; true when it ended neither failed nor canceled.</summary>
    public bool WaitUntilDone()
    {
      WaitForCompletion();
      return !failed && !CancelRequested;
    }

    protected override void DoWork()
    {
      failed = false;
      work();
    }

    protected override void OnFailed(AsyncExceptionEventArgs e)
    {
      failed = true;
      base.OnFailed(e);
    }

    public void Dispose()
    {
      Cancel();
      WaitForCompletion();
    }
  }
}
