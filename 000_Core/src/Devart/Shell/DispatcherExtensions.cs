using System;

namespace Devart.Shell
{
  /// <summary>
  /// Runs an action on the UI thread through the shell's synchronizing invoker, directly when the
  /// caller is already on it.
  /// </summary>
  public static class DispatcherExtensions
  {
    /// <summary>Runs the action on the UI thread and waits for it.</summary>
    public static void InvokeIfRequired(this ISynchronizeInvokeEx dispatcher, Action action)
    {
      InvokeIfRequired(dispatcher, action, true);
    }

    /// <summary>
    /// Runs the action on the UI thread: waiting for it when <paramref name="synchronous"/> is true,
    /// returning at once otherwise.
    /// </summary>
    public static void InvokeIfRequired(this ISynchronizeInvokeEx dispatcher, Action action, bool synchronous)
    {
      if (dispatcher == null)
        throw new ArgumentNullException("dispatcher");
      dispatcher.InvokeIfRequired(action, synchronous);
    }
  }
}
