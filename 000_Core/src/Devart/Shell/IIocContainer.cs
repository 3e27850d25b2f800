using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// A container of services: components are registered for the service types they provide and
  /// resolved by service type (and optional name). Containers form a tree: each module or
  /// provider has its own child container, found by its id.
  /// </summary>
  [Guid("566A50B6-942C-4A22-8B01-CE9732A194CD")]
  public interface IIocContainer
  {
    Guid Id { get; }

    /// <summary>The child container of the given id.</summary>
    IIocContainer this[Guid id] { get; }

    bool IsRegistered<T>();

    bool IsRegistered<T>(string serviceName);

    /// <summary>A dependency that resolves the service when it is first used.</summary>
    IIocDependency<T> CreateDependency<T>() where T : class;

    T Resolve<T>(params object[] args);

    object Resolve(Type serviceType, params object[] args);

    T Resolve<T>(string serviceName, params object[] args) where T : class;

    object Resolve(Type serviceType, string serviceName, params object[] args);

    /// <summary>Creates a child container of the given id.</summary>
    IIocContainerBuilder CreateContainer(Guid id);

    void Register(Type component, Type service);

    void Register(Type component, Type service, string serviceName);

    /// <summary>Registers a component of which one instance serves every request.</summary>
    void RegisterSingletone(Type component, Type service);

    void RegisterSingletone(Type component, Type service, string serviceName);

    /// <summary>The containers created below this one (see CreateContainer).</summary>
    ICollection<IIocContainer> GetChilden();
  }
}
