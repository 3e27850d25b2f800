namespace Devart.Shell
{
  /// <summary>
  /// The shell's events: one shared instance of each event type, which parts of the program
  /// publish and subscribe to without knowing each other.
  /// </summary>
  public interface IEventsService
  {
    TEvent GetEvent<TEvent>() where TEvent : EventBase, new();
  }
}
