/*
 * Hands out typed events from one aggregator that lasts as long as the service; Load and Unload do
 * nothing.
 */
namespace Devart.Shell
{
	class EventsService : IEventsService, IService, IEventAggregator
	{
		EventAggregator m_events = new EventAggregator();

		#region Public Members
		public TEvent GetEvent<TEvent>() where TEvent : EventBase, new()
		{
			return m_events.GetEvent<TEvent>();
		}
		#endregion

		public void Load()
		{
		}

		public void Unload()
		{
		}
	}
}
