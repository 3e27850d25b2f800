using System;
using Devart.Shell.Common.AsyncOperation;

namespace Devart.Shell
{
  /// <summary>
  /// An operation that works on a worker thread and reports its progress and end on the UI thread (the shell's invoker).
  /// </summary>
  public abstract class AsyncUIOperation : AsyncOperation
  {
    protected AsyncUIOperation()
      : base(ServiceManager.SyncInvoke)
    {
    }
  }
}
