using System;
using System.Globalization;

namespace Devart.Shell
{
  /// <summary>
  /// A service registered in the ServiceManager: its id (the GUID of its interface), whether its
  /// state goes to the UI cache, its instance once created, and how the instance is made: given
  /// ready, by the module that provides the service, by a factory or from an implementation type.
  /// </summary>
  public class ServiceInfo : IServiceHolder
  {
    private readonly Guid identifier;
    private Guid moduleId;
    private bool cacheable;
    private object instance;
    private readonly Func<Guid, object> factory;
    private readonly Type implementationType;

    /// <summary>A service given as a ready instance.</summary>
    public ServiceInfo(Guid identifier, object instance, bool cacheable)
    {
      this.identifier = identifier;
      this.instance = instance;
      this.cacheable = cacheable;
    }

    /// <summary>A service that the module of <paramref name="moduleId"/> gives.</summary>
    public ServiceInfo(Guid identifier, Guid moduleId, bool cacheable)
    {
      this.identifier = identifier;
      this.moduleId = moduleId;
      this.cacheable = cacheable;
    }

    /// <summary>A service that the factory creates when it is first asked for.</summary>
    public ServiceInfo(Guid identifier, Func<Guid, object> factory, bool cacheable)
    {
      this.identifier = identifier;
      this.factory = factory;
      this.cacheable = cacheable;
    }

    /// <summary>A service created from its implementation type when it is first asked for.</summary>
    public ServiceInfo(Guid identifier, Type implementationType)
    {
      this.identifier = identifier;
      this.implementationType = implementationType;
      this.cacheable = typeof(ICacheable).IsAssignableFrom(implementationType);
    }

    public Guid Identifier
    {
      get { return identifier; }
    }

    /// <summary>The module that gives the service; empty for the other kinds of registration.</summary>
    public Guid ModuleId
    {
      get { return moduleId; }
    }

    public bool Cacheable
    {
      get { return cacheable; }
    }

    /// <summary>The instance, or null while it is not created (or after it was unloaded).</summary>
    public object Instance
    {
      get { return instance; }
      internal set { instance = value; }
    }

    public bool Loaded
    {
      get { return instance != null; }
    }

    internal bool Creating { get; set; }

    internal void SetModule(Guid moduleId, bool cacheable)
    {
      this.moduleId = moduleId;
      this.cacheable = cacheable;
    }

    /// <summary>Makes the instance; null when the module or factory gives none.</summary>
    internal object CreateInstance()
    {
      if (factory != null)
        return factory(identifier);
      if (implementationType != null)
        return Activator.CreateInstance(implementationType, true);
      if (moduleId == Guid.Empty)
        return null;
      IModuleManager modules = ServiceManager.Modules;
      if (modules == null)
        throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
          "The service {0} cannot be created: the module manager is not registered.", identifier.ToString("B")));
      IModule module = modules.LoadModule(moduleId);
      return module != null ? module.GetService(identifier) : null;
    }
  }
}
