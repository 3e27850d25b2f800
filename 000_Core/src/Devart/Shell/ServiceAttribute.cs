using System;

namespace Devart.Shell
{
  /// <summary>
  /// Names the service interfaces that a shell service class provides. When the class is
  /// registered for one of them (ServiceManager.RegisterService&lt;TService, TImplementation&gt;),
  /// it is registered for the others too, and all give the same instance.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
  public sealed class ServiceAttribute : Attribute
  {
    private readonly Type[] serviceTypes;

    public ServiceAttribute(params Type[] serviceTypes)
    {
      this.serviceTypes = serviceTypes ?? new Type[0];
    }

    public Type[] ServiceTypes
    {
      get { return serviceTypes; }
    }
  }
}
