using System;
using System.Runtime.InteropServices;

namespace Devart.Shell
{
  /// <summary>
  /// Keeps the running async operations by name, so that they can be found, waited for and
  /// cancelled when the shell closes, and gives them the UI thread to report on.
  /// </summary>
  [Guid("2DC1F7D3-E420-4388-9CAB-E9BD341DBA6F")]
  public interface IAsyncOperationService
  {
    /// <summary>The registered operation of the given name, or null.</summary>
    IAsyncOperation this[string name] { get; }

    /// <summary>The UI thread's invoker, for operations that report on it.</summary>
    ISynchronizeInvokeEx Target { get; }

    bool IsRunning(string operationName);

    void RegisterOperation(IAsyncOperation operation);

    void UnregisterOperation(IAsyncOperation operation);

    event EventHandler<AsyncOperationEventArgs> OperationRegistered;

    event EventHandler<AsyncOperationEventArgs> OperationUnregistered;
  }
}
