namespace Devart.Shell
{
  /// <summary>
  /// Hands out the one instance of each event type.
  /// </summary>
  public interface IEventAggregator
  {
    TEvent GetEvent<TEvent>() where TEvent : EventBase, new();
  }
}
