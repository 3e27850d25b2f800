/*
 * A type-keyed dependency container. IocContainer maps each component type to one IocRegistration,
 * whose resolver produces the object. DefaultIocResolver builds implementations by reflection: it
 * picks the constructor with the most parameters the container can resolve and resolves those
 * parameters recursively. Lookups fall back to a parent container when the local one has no usable
 * registration. A per-container list of types being resolved makes a type unresolvable inside its
 * own construction, which keeps self-references from recursing. Disposing disposes cached
 * IDisposable instances and turns later Add and Remove calls into no-ops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;


namespace Devart.IoC
{
  /// <summary>
  /// CreateDefaultResolver makes one resolver per registration, so the cached constructor and
  /// parameters belong to a single implementor type.
  /// </summary>
  public class DefaultIocResolver: IIocResolver
  {

    private readonly IocContainer container;
    /// <summary>
    /// Null until the first Resolve, then reused. It is replaced only when resolving its arguments
    /// fails.
    /// </summary>
    private ConstructorInfo constructor;
    private ParameterInfo[] parameters;
    
    
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public DefaultIocResolver(IocContainer container)
    {
      this.container = container;
    }


    /// <summary>
    /// Checks against the container that created this resolver. An empty array passes, so a
    /// parameterless constructor always qualifies.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private bool IsParamsResolvable(ParameterInfo[] parameters)
    {
      foreach (var param in parameters)
        if (!container.CanResolve(param.ParameterType))
          return false;

      return true;
    }

    /// <summary>
    /// Order of checks: a stored instance wins first. Otherwise the cached or newly found
    /// constructor gets its arguments from the container passed in. A singleton result is stored on
    /// the registration, so later calls return at the first check.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public object Resolve(IocContainer container, IocRegistration registration)
    {
      if (registration.Instance != null)
        return registration.Instance;

      if (constructor == null && registration.ImplementorType != null)
        constructor = FindResolvableConstructor(registration.ImplementorType, out parameters);

      // The search returns null when no constructor has every parameter resolvable.
      if (constructor == null)
        throw new ComponentNotResolvableException(registration.ComponentType);

      // Each argument is resolved by its parameter type. A type registered nowhere makes
      // container.Resolve throw ComponentNotFoundException.
      object[] args = new object[parameters.Length];
      try
      {
        for (int i = 0; i < args.Length; i++)
          args[i] = container.Resolve(parameters[i].ParameterType);
      }
      catch (ComponentNotFoundException)
      {
        // The cached constructor's arguments no longer all resolve, for example after a Remove.
        // The search is redone, and if it picks the same constructor the original exception
        // propagates instead of looping.
        var failed = constructor;
        constructor = FindResolvableConstructor(registration.ImplementorType, out parameters);
        if (constructor == failed)
          throw;
        // Recurses with the newly chosen constructor now cached.
        return Resolve(container, registration);
      }
      
      var inst = constructor.Invoke(args);
      // Any other lifestyle leaves Instance null, so the next Resolve builds a new object.
      if (registration.Lifestyle == IocLifestyle.Singletone)
        registration.Instance = inst;
      return inst;
    }

    /// <summary>
    /// Picks the constructor with the most parameters that are all resolvable, including non-public
    /// constructors. Among equal counts the later one in reflection order wins, because only
    /// strictly shorter ones are skipped. Example: with constructors () and (ILog) and ILog
    /// registered, the result is (ILog); without ILog it is (). If none qualifies, the result is
    /// null and parameters is an empty array.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private ConstructorInfo FindResolvableConstructor(Type implementorType, out ParameterInfo[] parameters)
    {
      ConstructorInfo optimalConstructor = null;
      
      ConstructorInfo[] constructors = implementorType.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
      
      parameters = new ParameterInfo[] { };
      foreach (var ctorInfo in constructors)
      {
        var curParameters = ctorInfo.GetParameters();
        // Once a candidate exists, shorter constructors cannot beat it, so their parameters are
        // not checked.
        if (curParameters.Length < parameters.Length && optimalConstructor != null)
          continue;

        if (!IsParamsResolvable(curParameters))
          continue;

        parameters = curParameters;
        optimalConstructor = ctorInfo;
      }

      return optimalConstructor;
    }
  }

  /// <summary>
  /// Thrown by IocContainer.Resolve when neither this container nor any parent yields an object.
  /// DefaultIocResolver catches it to retry with another constructor.
  /// </summary>
  public class ComponentNotFoundException : IocException
  {
    private readonly Type componentType;
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public ComponentNotFoundException(Type componentType)
      : base("IoC Component " + componentType + " not found.")
    {
      this.componentType = componentType;
    }

    public Type ComponentType
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get { return componentType; }
    }
  }

  /// <summary>
  /// Thrown by DefaultIocResolver when the implementor type has no constructor whose parameters can
  /// all be resolved.
  /// </summary>
  public class ComponentNotResolvableException : IocException
  {
    private readonly Type componentType;
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public ComponentNotResolvableException(Type componentType)
      : base("Can't resolve IoC Component " + componentType + ".")
    {
      this.componentType = componentType;
    }

    public Type ComponentType
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get { return componentType; }
    }
  }

  /// <summary>
  /// Common base, so callers can catch both container failures together.
  /// </summary>
  public class IocException : Exception
  {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public IocException(string message)
      : base(message)
    {
    }
  }

  

  /// <summary>
  /// Only Resolve runs under _lock. Add, Remove, Clear, CanResolve and the check in TryResolve read
  /// or change registrations without taking it.
  /// </summary>
  public class IocContainer : IDisposable
  {
    /// <summary>
    /// Consulted after local registrations in both CanResolve and ResolveCore. It is protected so
    /// IocServiceProvider can see whether one is set.
    /// </summary>
    protected IocContainer parent;
    /// <summary>
    /// Set once by Dispose(bool). Afterwards AddCore and Remove return without changing anything.
    /// </summary>
    private bool disposed;
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public IocContainer():this(null)
    {

    }


    /// <summary>
    /// Holds one registration per component type; AddCore rejects duplicates instead of
    /// overwriting.
    /// </summary>
    readonly Dictionary<Type, IocRegistration> registrations = new Dictionary<Type, IocRegistration>();
    readonly object _lock = new object();
    /// <summary>
    /// Types whose resolution is in progress on this container. CanResolve and ResolveCore treat
    /// them as absent here, so a constructor asking for its own component type is not chosen and
    /// the lookup falls to the parent.
    /// </summary>
    List<Type> resolveCycleDetectionStack = new List<Type>();
    
    /// <summary>
    /// Registers itself under IocContainer, so components can take the container as a constructor
    /// argument. Dispose skips this self entry.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public IocContainer(IocContainer parent)
    {
      this.parent = parent;
      Add(typeof(IocContainer), this);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    ~IocContainer()
    {
      Dispose(false);
    }

    /// <summary>
    /// Сеттер для родительского контейнера
    /// </summary>
    /// <remarks>
    /// Предполагается использование данного функционала только в hosted
    /// приложениях когда регистрация глобальных сервисов должна проходить
    /// до инициализации в общем хосте.
    /// </remarks>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public void SetParent(IocContainer parent)
    {
      // Only attaching a second non-null parent is refused; passing null always detaches.
      if (parent != null && this.parent != null)
        throw new InvalidOperationException("Parent container cannot be changed");

      this.parent = parent;
    }
    
    /// <summary>
    /// Defaults to the singleton lifestyle, so the implementation is built once, on first Resolve.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void Add(Type componentType, Type implementorType)
    {
      Add(componentType, implementorType, IocLifestyle.Singletone);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void Add(Type componentType, Type implementorType, IocLifestyle lifestyle)
    {
      if (implementorType == null)
        throw new ArgumentNullException("implementorType");


      // Each registration gets its own resolver, because DefaultIocResolver caches its chosen
      // constructor.
      AddCore(componentType, implementorType, null, CreateDefaultResolver(), lifestyle);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void Add(Type componentType, IIocResolver resolver, IocLifestyle lifestyle)
    {
      if(resolver == null)
        throw new ArgumentNullException("resolver");

      // Stores no implementor type or instance, so the given resolver alone decides what Resolve
      // returns.
      AddCore(componentType, null, null, resolver, lifestyle);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void Add(Type componentType, object implementor)
    {
      if (implementor == null)
        throw new ArgumentNullException("implementor");

      // The instance is stored on the registration, so the default resolver returns it directly
      // without reflection.
      AddCore(componentType, null, implementor, CreateDefaultResolver(), IocLifestyle.Singletone);
    }

    /// <summary>
    /// Removing a type that is not registered does nothing. A cached instance is dropped without
    /// being disposed.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void Remove(Type componentType)
    {
      if (componentType == null)
        throw new ArgumentNullException("componentType");

      if (disposed)
        return;

      registrations.Remove(componentType);
    }

 

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void Clear()
    {
      // Drops every registration, including the container's own self entry, without disposing any
      // cached instance.
      registrations.Clear();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual bool CanResolve(Type componentType)
    {
      if (componentType == null)
        throw new ArgumentNullException("componentType");

      // A type currently on the cycle list counts as absent locally, though a parent may still
      // supply it.
      if (registrations.ContainsKey(componentType) && !resolveCycleDetectionStack.Contains(componentType))
        return true;

      if (parent != null)
        if (parent.CanResolve(componentType))
          return true;
      return false;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public T Resolve<T>()
    {
      return (T)Resolve(typeof(T));
    }
    
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public T TryResolve<T>()
    {
      return (T)TryResolve(typeof(T));
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public object Resolve(Type componentType)
    {
      // The lock is reentrant for the same thread, so it covers the whole chain of nested Resolve
      // calls made by resolvers while building arguments.
      lock (_lock)
      {
        if (componentType == null)
          throw new ArgumentNullException("componentType");

        var result = ResolveCore(componentType);
        // A resolver that returns null is reported the same way as a missing registration.
        if (result == null)
          throw new ComponentNotFoundException(componentType);

        return result;
      }
    }

    /// <summary>
    /// Returns null instead of throwing when no level has the type. A type that is registered but
    /// cannot be constructed still throws.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public object TryResolve(Type componentType)
    {
      if (!CanResolve(componentType))
        return null;

      return Resolve(componentType);
    }

    /// <summary>
    /// Reads only attributes declared directly on each type. A type with several attributes is
    /// registered once per component type. A component that is already registered throws
    /// ArgumentException, which stops the scan and leaves earlier registrations in place.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void ScanAssembly(Assembly assembly, bool exportedOnly)
    {
      Type[] types;
      if (exportedOnly)
        types = assembly.GetExportedTypes();
      else
        types = assembly.GetTypes();
   
      foreach (Type type in types)
      {

        var comps = (IocRegisterAttribute[])type.GetCustomAttributes(typeof(IocRegisterAttribute), false);
        foreach (var comp in comps)
          Add(comp.ComponentType, type, comp.Lifestyle);
      }
    }
  
    /// <summary>
    /// Returns null rather than throwing when nothing matches. A parent's Resolve throws on its own
    /// miss, so from a child a missing type arrives as the parent's ComponentNotFoundException.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected virtual object ResolveCore(Type componentType)
    {
      if (registrations.ContainsKey(componentType) && !resolveCycleDetectionStack.Contains(componentType))
      {
        // The type is popped whether the resolver returns or throws.
        resolveCycleDetectionStack.Add(componentType);
        try
        {
          var reg = registrations[componentType];
          return reg.Resolver.Resolve(this, reg);
        }
        finally
        {
          resolveCycleDetectionStack.Remove(componentType);
        }
      }

      // The parent receives the request through its public Resolve, so the parent's lock and its
      // own cycle list apply.
      if (parent != null)
        return parent.Resolve(componentType);

      return null;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected virtual IIocResolver CreateDefaultResolver()
    {
      // Override point; the resolver is bound to this container for its resolvability checks.
      return new DefaultIocResolver(this);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected void AddCore(Type componentType, Type implementorType, object instance, IIocResolver resolver, IocLifestyle lifestyle)
    {
      if (componentType == null)
        throw new ArgumentNullException("componentType");

      if (resolver == null)
        throw new ArgumentNullException("resolver");

      // The duplicate and null checks run before the disposed check, so bad arguments throw even
      // after disposal.
      if (registrations.ContainsKey(componentType))
        throw new ArgumentException("Service already registered", "componentType");

      if (disposed)
        return;

      registrations.Add(componentType, new IocRegistration()
      {
        ComponentType = componentType,
        ImplementorType = implementorType,
        Lifestyle = lifestyle,
        Resolver = resolver,
        Instance = instance
      });

      
    }

    /// <summary>
    /// The flag is set before instances are disposed, so a component that disposes the container
    /// again returns immediately. From the finalizer disposing is false, and registered instances
    /// are not touched.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected virtual void Dispose(bool disposing)
    {
      if (disposed)
        return;
      disposed = true;

      if (disposing)
      {
        // The self registration holds this, so skipping it keeps the container from recursing into
        // its own Dispose.
        foreach (var r in registrations.Values)
          if (r.Instance is IDisposable && r.Instance != this)
            (r.Instance as IDisposable).Dispose();

        registrations.Clear();
      }

    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void Dispose()
    {
      Dispose(true);
    }


  
  }
}
