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

    public AsyncStarter(object owner, ThreadStart work)
    {
      this.work = work;
      Name = owner == null ? GetType().Name : owner.GetType().Name + "Worker";
    }

    protected override void DoWork()
    {
      work();
    }

    public void Dispose()
    {
      Cancel();
      WaitForCompletion();
    }
  }
}
