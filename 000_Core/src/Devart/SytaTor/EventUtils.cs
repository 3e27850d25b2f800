using System;
using System.ComponentModel;

namespace Devart.SytaTor
{
  /// <summary>Raises an event from a worker thread on the threads of its handlers.</summary>
  public static class EventUtils
  {
    /// <summary>
    /// Calls each handler of the event and waits for it: a handler of a control (an
    /// ISynchronizeInvoke that needs it) on the control's thread, the others on this thread.
    /// </summary>
    public static void FireSync<T>(EventHandler<T> handler, object sender, T e) where T : EventArgs
    {
      if (handler == null)
        return;
      foreach (Delegate one in handler.GetInvocationList())
      {
        ISynchronizeInvoke target = one.Target as ISynchronizeInvoke;
        if (target != null && target.InvokeRequired)
          target.Invoke(one, new object[] { sender, e });
        else
          ((EventHandler<T>)one)(sender, e);
      }
    }
  }
}
