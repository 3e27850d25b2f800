using System.Runtime.InteropServices;

namespace Devart.Shell
{
  /// <summary>
  /// The shell's events: one shared instance of each event type, which parts of the program
  /// publish and subscribe to without knowing each other.
  /// </summary>
  [Guid("4E92A5DE-BB4B-418D-950B-FCDA2D5CD8BD")]
  public interface IEventsService
  {
    TEvent GetEvent<TEvent>() where TEvent : EventBase, new();
  }
}
