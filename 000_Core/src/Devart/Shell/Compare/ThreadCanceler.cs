using System;
using System.Collections.Generic;
using System.Threading;

namespace Devart.Shell.Compare
{
  /// <summary>
  /// Cancels work running on another thread without aborting it: CancelThread marks the thread,
  /// and the thread's next CheckCancel throws OperationCanceledException. ResetCancel clears the
  /// mark of the calling thread before it starts a new piece of work.
  /// </summary>
  public static class ThreadCanceler
  {
    private static readonly object sync = new object();
    private static readonly HashSet<Thread> canceled = new HashSet<Thread>();

    /// <summary>Marks the thread so that its next CheckCancel throws.</summary>
    public static void CancelThread(Thread thread)
    {
      if (thread == null)
        throw new ArgumentNullException("thread");
      lock (sync)
      {
        canceled.RemoveWhere(t => !t.IsAlive);
        canceled.Add(thread);
      }
    }

    /// <summary>Throws OperationCanceledException when the calling thread has been cancelled.</summary>
    public static void CheckCancel()
    {
      bool isCanceled;
      lock (sync)
      {
        isCanceled = canceled.Contains(Thread.CurrentThread);
      }
      if (isCanceled)
        throw new OperationCanceledException();
    }

    /// <summary>Clears the cancel mark of the calling thread.</summary>
    public static void ResetCancel()
    {
      lock (sync)
      {
        canceled.Remove(Thread.CurrentThread);
      }
    }
  }
}
