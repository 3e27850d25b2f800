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

    /// <summary>The operation with the value it hands on.</summary>
    public AsyncOperationEventArgs(IAsyncOperation operation, object parameter)
      : this(operation)
    {
      Parameter = parameter;
    }

    public IAsyncOperation AsyncOperation
    {
      get { return this.operation; }
    }

    /// <summary>A value that the operation hands on with the event (for example, its results).</summary>
    public object Parameter { get; set; }
  }
}
