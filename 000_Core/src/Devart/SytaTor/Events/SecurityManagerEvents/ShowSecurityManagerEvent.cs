using Devart.Shell;

namespace Devart.SytaTor.Events.SecurityManagerEvents
{
  /// <summary>
  /// Asks the security manager's module to show its tool window, on the connection the payload
  /// names (or the current one).
  /// </summary>
  public class ShowSecurityManagerEvent : CompositePresentationEvent<ShowSecurityManagerEventArgs>
  {
  }
}
