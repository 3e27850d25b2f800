using System;

namespace Devart.Shell
{
  /// <summary>
  /// The IoC container of a database provider, by the provider's id.
  /// </summary>
  public static class ProviderContainerExtensions
  {
    public static IIocContainer GetContainer(this Guid providerId)
    {
      return ServiceManager.GetContainer(providerId);
    }
  }
}
