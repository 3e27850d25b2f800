using System;

namespace Devart.Shell
{
  /// <summary>
  /// The events service's map of an event to the module that handles it (018's security manager
  /// module maps ShowSecurityManagerEvent to itself).
  /// </summary>
  public static class EventsServiceExtensions
  {
    /// <summary>
    /// Makes sure the module is loaded, so that it has subscribed before the event is published.
    /// The module manager loads a registered module once, so a module that maps itself while it
    /// registers its commands is already there.
    /// </summary>
    public static void MapModule(this IEventsService events, Type eventType, Type moduleType)
    {
      if (ServiceManager.Modules.IsModuleRegistered(moduleType.GUID))
        ServiceManager.Modules.LoadModule(moduleType.GUID);
    }
  }
}
