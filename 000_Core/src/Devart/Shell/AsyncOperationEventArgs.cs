using System;

namespace Devart.Shell
{
  /// <summary>
  /// An operation registered with or unregistered from the async operation service.
  /// </summary>
  public class AsyncOperationEventArgs : EventArgs
  {
    private readonly IAsyncOperation operation;

    public AsyncOperationEventArgs(IAsyncOperation operation)
    {
      this.operation = operation;
    }

    public IAsyncOperation AsyncOperation
    {
      get { return this.operation; }
    }
  }
}
