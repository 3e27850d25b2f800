using System;

namespace Devart.Shell
{
  /// <summary>
  /// Generic forms of the container's registration and resolution by type.
  /// </summary>
  public static class IocContainerExtentions
  {
    public static void Register<TComponent, TService>(this IIocContainer container)
    {
      if (container == null)
        throw new ArgumentNullException("container");
      container.Register(typeof(TComponent), typeof(TService));
    }

    public static void Register<TComponent, TService>(this IIocContainer container, string serviceName)
    {
      if (container == null)
        throw new ArgumentNullException("container");
      container.Register(typeof(TComponent), typeof(TService), serviceName);
    }

    public static void RegisterSingletone<TComponent, TService>(this IIocContainer container)
    {
      if (container == null)
        throw new ArgumentNullException("container");
      container.RegisterSingletone(typeof(TComponent), typeof(TService));
    }

    public static void RegisterSingletone<TComponent, TService>(this IIocContainer container, string serviceName)
    {
      if (container == null)
        throw new ArgumentNullException("container");
      container.RegisterSingletone(typeof(TComponent), typeof(TService), serviceName);
    }

    public static T Resolve<T>(IIocContainer container, params object[] args)
    {
      if (container == null)
        throw new ArgumentNullException("container");
      return (T)container.Resolve(typeof(T), args);
    }

    public static T Resolve<T>(IIocContainer container, string serviceName, params object[] args)
      where T : class
    {
      if (container == null)
        throw new ArgumentNullException("container");
      return (T)container.Resolve(typeof(T), serviceName, args);
    }
  }
}
