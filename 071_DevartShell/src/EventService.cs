/*
 * Hands out event objects from one EventAggregator owned by each service instance; Unload does
 * nothing.
 */
namespace Devart.Shell
{
  internal class EventService : IEventsService
  {
    public void Unload()
    {
    }
    
    public TEventType GetEvent<TEventType> ()
      where TEventType : EventBase, new ()
    {
      return aggregator.GetEvent<TEventType>();
    }

    EventAggregator aggregator = new EventAggregator();
  }
}
