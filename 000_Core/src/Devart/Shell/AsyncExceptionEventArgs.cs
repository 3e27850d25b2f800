using System;

namespace Devart.Shell
{
  /// <summary>
  /// An async operation that failed, and the exception it threw. A handler sets Handled when it
  /// has reported the failure itself.
  /// </summary>
  public class AsyncExceptionEventArgs : AsyncOperationEventArgs
  {
    private readonly Exception exception;

    public AsyncExceptionEventArgs(IAsyncOperation operation, Exception exception)
      : base(operation)
    {
      this.exception = exception;
    }

    public Exception Exception
    {
      get { return this.exception; }
    }

    public bool Handled { get; set; }
  }
}
