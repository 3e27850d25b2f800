using System;

namespace Devart.Shell
{
  /// <summary>Handles ServiceManager.ServiceCreated: the service's id and its new instance.</summary>
  public delegate void ServiceCreatedEventHandler(Guid serviceId, object service);
}
