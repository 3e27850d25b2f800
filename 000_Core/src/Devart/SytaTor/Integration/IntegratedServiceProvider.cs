using System;
using Devart.SytaTor.ZalbeLia.Integration;

namespace Devart.SytaTor.Integration
{
  /// <summary>
  /// The host IDE's services (DTE2, the add-in object, the shell's interop services) as the add-ins ask for them by type.
  /// </summary>
  public class IntegratedServiceProvider : IIntegratedServiceProvider
  {
    private readonly IServiceProvider host;

    public IntegratedServiceProvider(IServiceProvider host)
    {
      this.host = host;
    }

    public T GetService<T>()
    {
      return (T)host.GetService(typeof(T));
    }
  }
}
