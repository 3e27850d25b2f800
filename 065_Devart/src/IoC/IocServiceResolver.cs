/*
 * A shared resolver for services registered with a ServiceCreatorCallback. It runs the callback on
 * the first request and keeps the result on the registration, so later requests reuse that result.
 */
using System;
using System.ComponentModel.Design;

namespace Devart.IoC
{
  public class IocServiceResolver : IIocResolver
  {

    /// <summary>
    /// Holds no state, so one instance serves every registration and container.
    /// </summary>
    private static readonly IocServiceResolver instance = new IocServiceResolver();
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private IocServiceResolver() { }

    public static IocServiceResolver Instance
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get { return instance; }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public object Resolve(IocContainer container, IocRegistration registartion)
    {
      // For these types the resolver returns the container itself.
      if (registartion.ComponentType == typeof(IServiceProvider)
        || registartion.ComponentType == typeof(IServiceContainer)
        || registartion.ComponentType == container.GetType())
        return container;

      // A callback that returns null leaves Instance null. Later requests then return null, and
      // the container's Resolve reports ComponentNotFoundException.
      object result = registartion.Instance;
      
      if (result is ServiceCreatorCallback)
      {
        // The callback receives the container when it implements IServiceContainer, otherwise
        // null, plus the requested type. Storing the result means the callback is not run again.
        result = ((ServiceCreatorCallback)result).Invoke(container as IServiceContainer, registartion.ComponentType);
        registartion.Instance = result;
      }

      return result;
    }
  }
}
