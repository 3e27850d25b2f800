using System;
using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// Keeps one instance of each event type, created when it is first asked for.
  /// </summary>
  public class EventAggregator : IEventAggregator
  {
    private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

    public TEvent GetEvent<TEvent>() where TEvent : EventBase, new()
    {
      lock (this.events)
      {
        EventBase existing;
        if (this.events.TryGetValue(typeof(TEvent), out existing))
          return (TEvent)existing;
        TEvent created = new TEvent();
        this.events.Add(typeof(TEvent), created);
        return created;
      }
    }
  }
}
