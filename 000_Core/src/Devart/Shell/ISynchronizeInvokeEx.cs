using System;
using System.ComponentModel;

namespace Devart.Shell
{
  /// <summary>
  /// Runs calls on the UI thread, with a shortcut for calls that may already be on it, and tells
  /// about exceptions thrown by calls that nobody waited for.
  /// </summary>
  public interface ISynchronizeInvokeEx : ISynchronizeInvoke
  {
    bool IsDisposed { get; }

    /// <summary>Runs a call on the UI thread and returns at once.</summary>
    new IAsyncResult BeginInvoke(Delegate method, params object[] args);

    /// <summary>Runs a call on the UI thread and waits for its result.</summary>
    new object Invoke(Delegate method, params object[] args);

    /// <summary>
    /// Runs <paramref name="action"/> on the UI thread: directly when called there, otherwise
    /// through Invoke when <paramref name="synchronous"/> is true and BeginInvoke when it is false.
    /// </summary>
    void InvokeIfRequired(Action action, bool synchronous);

    /// <summary>Raised when a call started with BeginInvoke threw.</summary>
    event EventHandler<SyncInvokeCompleteEventArgs> UnhandledError;
  }
}
