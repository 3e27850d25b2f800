using System;

namespace Devart.Shell
{
  /// <summary>
  /// A call that ran on the UI thread, and the exception it threw (null when it completed).
  /// </summary>
  public class SyncInvokeCompleteEventArgs : EventArgs
  {
    private readonly Delegate method;
    private readonly Exception exception;

    public SyncInvokeCompleteEventArgs(Delegate method, Exception exception)
    {
      this.method = method;
      this.exception = exception;
    }

    public Delegate Method
    {
      get { return this.method; }
    }

    public Exception Exception
    {
      get { return this.exception; }
    }
  }
}
