using System;

namespace Devart.Shell
{
  /// <summary>
  /// An event whose subscribers receive a payload of type <typeparamref name="TPayload"/>.
  /// </summary>
  public class CompositePresentationEvent<TPayload> : EventBase
  {
    public CompositePresentationEvent()
    {
    }

    /// <summary>Subscribes on the publisher's thread, holding the subscriber weakly.</summary>
    public void Subscribe(Action<TPayload> action)
    {
      this.Subscribe(action, ThreadOption.PublisherThread, false);
    }

    public void Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive)
    {
      this.Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);
    }

    public void Subscribe(Action<TPayload> action, ThreadOption threadOption)
    {
      this.Subscribe(action, threadOption, false);
    }

    public void Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
    {
      if (action == null)
        throw new ArgumentNullException("action");
      this.AddSubscription(new EventSubscription(action, threadOption, keepSubscriberReferenceAlive));
    }

    public void Unsubscribe(Action<TPayload> action)
    {
      this.RemoveSubscription(action);
    }

    public bool Contains(Action<TPayload> action)
    {
      return this.ContainsSubscription(action);
    }

    public void Publish(TPayload payload)
    {
      this.InternalPublish(payload);
    }
  }
}
