using System;
using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// Base of the shell's events: keeps the subscriptions and calls them when the event is
  /// published. Subscriptions whose subscriber was collected are dropped.
  /// </summary>
  public abstract class EventBase
  {
    private readonly List<EventSubscription> subscriptions = new List<EventSubscription>();

    protected EventBase()
    {
    }

    protected void AddSubscription(EventSubscription subscription)
    {
      if (subscription == null)
        throw new ArgumentNullException("subscription");
      lock (this.subscriptions)
        this.subscriptions.Add(subscription);
    }

    /// <summary>Removes the subscriptions of the given handler; true when one was removed.</summary>
    protected bool RemoveSubscription(Delegate handler)
    {
      lock (this.subscriptions)
        return this.subscriptions.RemoveAll(s => s.Matches(handler)) > 0;
    }

    protected bool ContainsSubscription(Delegate handler)
    {
      lock (this.subscriptions)
        return this.subscriptions.Exists(s => s.Matches(handler));
    }

    /// <summary>Calls every live subscription with <paramref name="payload"/>.</summary>
    protected void InternalPublish(object payload)
    {
      EventSubscription[] current;
      lock (this.subscriptions)
      {
        this.subscriptions.RemoveAll(s => !s.IsAlive);
        current = this.subscriptions.ToArray();
      }
      foreach (EventSubscription subscription in current)
        subscription.Invoke(payload);
    }
  }
}
