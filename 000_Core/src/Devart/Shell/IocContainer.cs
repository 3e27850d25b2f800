using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Devart.Shell
{
  /// <summary>
  /// The shell's container of components. A component is registered for a service type (and an
  /// optional name), as a new instance for every request or as one shared instance. Resolving
  /// looks in this container and then in its parents; constructor parameters that are not given
  /// are resolved from the container. Containers form a tree: each module or provider has a child
  /// container with its own id. The registrations are kept in the shell's cache by type name.
  /// </summary>
  public class IocContainer : IIocContainerBuilder, IIocContainerHierarchyItem, IDisposable
  {
    private readonly Guid id;
    private readonly IocContainer parent;
    private readonly Dictionary<RegistrationKey, Registration> registrations = new Dictionary<RegistrationKey, Registration>();
    private readonly List<IocContainer> children = new List<IocContainer>();
    private readonly object syncRoot = new object();
    private bool disposed;

    public IocContainer()
      : this(Guid.Empty, null)
    {
    }

    public IocContainer(Guid id, IocContainer parent)
    {
      this.id = id;
      this.parent = parent;
      if (parent != null)
        parent.AddChild(this);
      if (parent != null)
        this.SetDefaultNativeContainer(); // a component of a child container gets that container, not the root
    }

    #region Hierarchy

    public Guid Id
    {
      get { return this.id; }
    }

    public IIocContainer Parent
    {
      get { return this.parent; }
    }

    /// <summary>The container of the given id: this one or one below it; null when there is none.</summary>
    public IIocContainer this[Guid id]
    {
      get { return this.Find(id); }
    }

    public ICollection<IIocContainer> GetChilden()
    {
      lock (this.syncRoot)
        return this.children.Cast<IIocContainer>().ToList();
    }

    /// <summary>The child container of the given id, created when there is none yet.</summary>
    public IIocContainerBuilder CreateContainer(Guid id)
    {
      lock (this.syncRoot)
      {
        IocContainer existing = this.children.FirstOrDefault(c => c.id == id);
        if (existing != null)
          return existing;
      }
      return new IocContainer(id, this);
    }

    /// <summary>
    /// Takes in a container built elsewhere (the start's container of the modules' exported registrations): its
    /// registrations become this one's and its children this one's children, so that this container's children are
    /// the providers' containers (035's provider list reads them as such).
    /// </summary>
    public void RegisterContainer(IocContainer container)
    {
      if (container == null)
        throw new ArgumentNullException("container");
      lock (container.syncRoot)
        lock (this.syncRoot)
          foreach (KeyValuePair<RegistrationKey, Registration> entry in container.registrations.Where(p => !p.Value.IsNative))
            this.registrations[entry.Key] = entry.Value;
      foreach (IocContainer child in container.GetChilden().Cast<IocContainer>())
        this.AddChild(child);
    }

    /// <summary>Registers this container as the IIocContainer and IIocContainerBuilder that components receive.</summary>
    public void SetDefaultNativeContainer()
    {
      this.RegisterInstance(typeof(IIocContainer), null, this);
      this.RegisterInstance(typeof(IIocContainerBuilder), null, this);
    }

    private void AddChild(IocContainer child)
    {
      lock (this.syncRoot)
      {
        this.children.RemoveAll(c => c.id == child.id);
        this.children.Add(child);
      }
    }

    private IocContainer Find(Guid id)
    {
      if (this.id == id)
        return this;
      IocContainer[] current;
      lock (this.syncRoot)
        current = this.children.ToArray();
      foreach (IocContainer child in current)
      {
        IocContainer found = child.Find(id);
        if (found != null)
          return found;
      }
      return null;
    }

    #endregion

    #region Registration

    public void Register(Type component, Type service)
    {
      this.Register(component, service, null, false);
    }

    public void Register(Type component, Type service, string serviceName)
    {
      this.Register(component, service, serviceName, false);
    }

    public void RegisterSingletone(Type component, Type service)
    {
      this.Register(component, service, null, true);
    }

    public void RegisterSingletone(Type component, Type service, string serviceName)
    {
      this.Register(component, service, serviceName, true);
    }

    public bool IsRegistered<T>()
    {
      return this.FindRegistration(new RegistrationKey(typeof(T), null)) != null;
    }

    public bool IsRegistered<T>(string serviceName)
    {
      return this.FindRegistration(new RegistrationKey(typeof(T), serviceName)) != null;
    }

    private void Register(Type component, Type service, string serviceName, bool singleton)
    {
      if (component == null)
        throw new ArgumentNullException("component");
      if (service == null)
        throw new ArgumentNullException("service");
      if (!service.IsAssignableFrom(component))
        throw new ArgumentException(string.Format("{0} does not implement {1}.", component.FullName, service.FullName), "component");
      lock (this.syncRoot)
        this.registrations[new RegistrationKey(service, serviceName)] = new Registration(component, singleton);
    }

    private void RegisterInstance(Type service, string serviceName, object instance)
    {
      Registration registration = new Registration(instance.GetType(), true);
      registration.Instance = instance;
      registration.IsNative = true;
      lock (this.syncRoot)
        this.registrations[new RegistrationKey(service, serviceName)] = registration;
    }

    private Registration FindRegistration(RegistrationKey key)
    {
      for (IocContainer container = this; container != null; container = container.parent)
      {
        lock (container.syncRoot)
        {
          Registration registration;
          if (container.registrations.TryGetValue(key, out registration))
            return registration;
        }
      }
      return null;
    }

    #endregion

    #region Resolution

    public IIocDependency<T> CreateDependency<T>() where T : class
    {
      return new IocDependency<T>(this);
    }

    public T Resolve<T>(params object[] args)
    {
      return (T)this.Resolve(typeof(T), null, args);
    }

    public object Resolve(Type serviceType, params object[] args)
    {
      return this.Resolve(serviceType, null, args);
    }

    public T Resolve<T>(string serviceName, params object[] args) where T : class
    {
      return (T)this.Resolve(typeof(T), serviceName, args);
    }

    /// <summary>
    /// The component registered for the service (and name). A shared component is created once;
    /// other components are created for each call, from the constructor that takes
    /// <paramref name="args"/> followed by services of this container.
    /// </summary>
    public object Resolve(Type serviceType, string serviceName, params object[] args)
    {
      if (serviceType == null)
        throw new ArgumentNullException("serviceType");
      if (this.disposed)
        throw new ObjectDisposedException(this.GetType().Name);
      Registration registration = this.FindRegistration(new RegistrationKey(serviceType, serviceName));
      // A class registered nowhere (a command line provider, a tool window or option page named by its type) is built with this container's services.
      if (registration == null && string.IsNullOrEmpty(serviceName) && serviceType.IsClass && !serviceType.IsAbstract)
        return this.CreateInstance(serviceType, args);
      if (registration == null)
        throw new InvalidOperationException(string.Format("No component is registered for {0}{1}.", serviceType.FullName,
          string.IsNullOrEmpty(serviceName) ? string.Empty : " (" + serviceName + ")"));
      if (!registration.Singleton)
        return this.CreateInstance(registration.Component, args);
      lock (registration)
      {
        if (registration.Instance == null)
          registration.Instance = this.CreateInstance(registration.Component, args);
        return registration.Instance;
      }
    }

    private object CreateInstance(Type component, object[] args)
    {
      object[] given = args ?? new object[0];
      ConstructorInfo[] constructors = component.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
        .Where(c => !c.IsPrivate)
        .OrderByDescending(c => c.GetParameters().Length)
        .ToArray();
      foreach (ConstructorInfo constructor in constructors)
      {
        object[] values;
        if (this.TryBind(constructor.GetParameters(), given, out values))
          return constructor.Invoke(values);
      }
      throw new InvalidOperationException(string.Format("No constructor of {0} can be called with the given arguments and the registered services.", component.FullName));
    }

    private bool TryBind(ParameterInfo[] parameters, object[] given, out object[] values)
    {
      values = new object[parameters.Length];
      if (given.Length > parameters.Length)
        return false;
      int next = 0;
      for (int i = 0; i < parameters.Length; i++)
      {
        Type type = parameters[i].ParameterType;
        object arg = next < given.Length ? given[next] : null;
        // A given argument goes to the next parameter it fits; a parameter before it that it does not
        // fit (the container itself, a service) is taken from the container.
        if (next < given.Length && (arg == null ? !type.IsValueType || Nullable.GetUnderlyingType(type) != null : type.IsInstanceOfType(arg)))
        {
          values[i] = arg;
          next++;
        }
        else if (this.FindRegistration(new RegistrationKey(type, null)) != null)
        {
          values[i] = this.Resolve(type, null, null);
        }
        else if (parameters[i].IsOptional)
        {
          values[i] = parameters[i].DefaultValue;
        }
        else
        {
          return false;
        }
      }
      return next == given.Length;
    }

    #endregion

    #region Cache

    /// <summary>Writes the registrations of this container and its children (not the shared instances).</summary>
    public void SaveToCache(Stream stream)
    {
      BinaryWriter writer = new BinaryWriter(stream);
      this.Write(writer);
      writer.Flush();
    }

    /// <summary>Reads the registrations written by SaveToCache into this container and new children.</summary>
    public void LoadFromCache(Stream stream)
    {
      BinaryReader reader = new BinaryReader(stream);
      this.Read(reader);
    }

    /// <summary>Drops the registrations that came from the modules, and the child containers.</summary>
    public void DiscardLoadedData()
    {
      lock (this.syncRoot)
      {
        foreach (RegistrationKey key in this.registrations.Where(p => !p.Value.IsNative).Select(p => p.Key).ToList())
          this.registrations.Remove(key);
        foreach (IocContainer child in this.children)
          child.Dispose();
        this.children.Clear();
      }
    }

    private void Write(BinaryWriter writer)
    {
      KeyValuePair<RegistrationKey, Registration>[] entries;
      IocContainer[] current;
      lock (this.syncRoot)
      {
        entries = this.registrations.Where(p => !p.Value.IsNative).ToArray();
        current = this.children.ToArray();
      }
      writer.Write(entries.Length);
      foreach (KeyValuePair<RegistrationKey, Registration> entry in entries)
      {
        writer.Write(entry.Key.Service.AssemblyQualifiedName);
        writer.Write(entry.Key.Name ?? string.Empty);
        writer.Write(entry.Value.Component.AssemblyQualifiedName);
        writer.Write(entry.Value.Singleton);
      }
      writer.Write(current.Length);
      foreach (IocContainer child in current)
      {
        writer.Write(child.id.ToByteArray());
        child.Write(writer);
      }
    }

    private void Read(BinaryReader reader)
    {
      int count = reader.ReadInt32();
      for (int i = 0; i < count; i++)
      {
        string serviceName = reader.ReadString();
        string name = reader.ReadString();
        string componentName = reader.ReadString();
        bool singleton = reader.ReadBoolean();
        Type service = Type.GetType(serviceName, false);
        Type component = Type.GetType(componentName, false);
        // A type that no longer loads drops only its own registration.
        if (service != null && component != null)
          this.Register(component, service, name.Length == 0 ? null : name, singleton);
      }
      int childCount = reader.ReadInt32();
      for (int i = 0; i < childCount; i++)
      {
        Guid childId = new Guid(reader.ReadBytes(16));
        ((IocContainer)this.CreateContainer(childId)).Read(reader);
      }
    }

    #endregion

    #region IDisposable

    /// <summary>Disposes the shared instances created by this container, and the child containers.</summary>
    public void Dispose()
    {
      if (this.disposed)
        return;
      this.disposed = true;
      IocContainer[] current;
      Registration[] owned;
      lock (this.syncRoot)
      {
        current = this.children.ToArray();
        owned = this.registrations.Values.Where(r => !r.IsNative && r.Instance != null).ToArray();
      }
      foreach (IocContainer child in current)
        child.Dispose();
      foreach (Registration registration in owned)
      {
        IDisposable disposable = registration.Instance as IDisposable;
        registration.Instance = null;
        if (disposable != null)
          disposable.Dispose();
      }
    }

    #endregion

    private struct RegistrationKey : IEquatable<RegistrationKey>
    {
      public RegistrationKey(Type service, string name)
      {
        this.Service = service;
        this.Name = string.IsNullOrEmpty(name) ? null : name;
      }

      public readonly Type Service;

      public readonly string Name;

      public bool Equals(RegistrationKey other)
      {
        return this.Service == other.Service && string.Equals(this.Name, other.Name, StringComparison.Ordinal);
      }

      public override bool Equals(object obj)
      {
        return obj is RegistrationKey && this.Equals((RegistrationKey)obj);
      }

      public override int GetHashCode()
      {
        return (this.Service.GetHashCode() * 397) ^ (this.Name == null ? 0 : this.Name.GetHashCode());
      }
    }

    private sealed class Registration
    {
      public Registration(Type component, bool singleton)
      {
        this.Component = component;
        this.Singleton = singleton;
      }

      public Type Component { get; private set; }

      public bool Singleton { get; private set; }

      public object Instance { get; set; }

      /// <summary>Registered by the container itself, not by a module; not cached.</summary>
      public bool IsNative { get; set; }
    }
  }
}
