/*
 * Wraps a root IocContainer as the shell's container service and forwards registration, resolution
 * and hierarchy queries to it. The root is set only by SaveToCache or LoadFromCache. Each of them
 * makes a fresh container, sets it as root and gives it its default native container. Saving also
 * builds a container from the MEF-exported module registrations and attaches it before writing the
 * tree to the stream. Every resolve runs inside a UnitOfResolve, which brackets the call with the
 * module manager's BeginLoad and EndLoad. Until a cache method runs, root is null, and only
 * IsRegistered, Dispose and DiscardLoadedData check for that.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;

namespace Devart.Shell
{
  [Export(typeof(IIocContainer))]
  [Service(typeof(IIocContainer), typeof(IIocContainerBuilder))]
  internal class IocContainerService: IIocContainer, IIocContainerBuilder, ICacheable, IIocContainerHierarchyItem 
  {
    #region fields
    /// <summary>
    /// Root of the container tree; it stays null until InitRootContainer is called from SaveToCache
    /// or LoadFromCache.
    /// </summary>
    private IocContainer root;
      #endregion

    #region ctor
    [MethodImpl(MethodImplOptions.NoInlining)]
    public IocContainerService()
    {
    }
    #endregion

    #region private
    /// <summary>
    /// Builds a new container named with the MEF service's Id. Each exported IIocModuleRegistration
    /// is run against it or against a child of root, so root must already be set when this runs.
    /// </summary>
    [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
    [MethodImpl(MethodImplOptions.NoInlining)]
    private IocContainer CreateFromMef()
    {
      IService serviceInterface = ServiceManager.GetService<IMefService>();
      // The cast throws InvalidCastException if the registered IMefService is not a MefService.
      MefService mefService = (MefService)serviceInterface;
      IEnumerable<IExportDefinition> exports = mefService.GetExports<IIocModuleRegistration>();
      
      IocContainer container = new IocContainer(mefService.Id, null);
      
      if (exports != null)
      {
        foreach (IExportDefinition exportDef in exports)
        {
          // Type.GetType returns null for a name it cannot resolve; such exports are traced and
          // skipped.
          Type moduleType = Type.GetType(exportDef.Type);
          if (moduleType == null)
          {
            Tracer.WriteInfoLine(string.Format("IocContainerService::LoadModules type is null:'{0}'.", exportDef.Type));
            continue;
          }

          // GetConstructor(Type.EmptyTypes) finds only a public parameterless constructor; a
          // module without one is skipped and nothing is traced.
          ConstructorInfo moduleConstructorInfo = moduleType.GetConstructor(Type.EmptyTypes);
          if (moduleConstructorInfo != null)
          {
            IIocModuleRegistration module = (IIocModuleRegistration)moduleConstructorInfo.Invoke(null);
            Tracer.WriteInfoLine("IocContainerService::LoadModules: '{0}'", moduleType.AssemblyQualifiedName);            
            string containerId = exportDef.GetProperty<string>("ContainerId"); // a provider's registration fills the provider's container
            // An empty or missing ContainerId sends the registration to the new module container.
            // Otherwise new Guid parses it, throwing FormatException for text that is not a GUID,
            // and root.CreateContainer supplies the child for that id.
            module.Register(string.IsNullOrEmpty(containerId) ? container : this.root.CreateContainer(new Guid(containerId)));
          }
        }
      }
      return container;
    }

    #endregion

    #region IIocContainer

    public Guid Id
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return root.Id; }
    }

    public IIocContainer this[Guid id]
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return root[id]; }
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsRegistered<T>()
    {
      return root != null && root.IsRegistered<T>(); // nothing is registered before the container is loaded (the modules' SetupUI, when the UI cache is made)
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsRegistered<T>(string serviceName)
    {
      return root != null && root.IsRegistered<T>(serviceName);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public IIocDependency<T> CreateDependency<T>()
      where T : class
    {
      // The dependency gets the current root, which is null if no cache method has run yet.
      return new IocDependency<T>(this.root);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public T Resolve<T>(params object[] args)
    {
      // Brackets resolution with module loading, so a load begun here is ended whether the resolve
      // returns or throws.
      using (new UnitOfResolve())
      {
        return this.root.Resolve<T>(args);
      }
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public object Resolve(Type serviceType, params object[] args)
    {
      using (new UnitOfResolve())
      {
        return this.root.Resolve(serviceType, args);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public T Resolve<T>(string serviceName, params object[] args) 
      where T : class
    {
      using (new UnitOfResolve())
      {
        return this.root.Resolve<T>(serviceName, args);
      }
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public object Resolve(Type serviceType, string serviceName, params object[] args)
    {
      using (new UnitOfResolve())
      {
        return this.root.Resolve(serviceType, serviceName, args);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public IIocContainerBuilder CreateContainer(Guid id)
    {
      return this.root.CreateContainer(id);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Register(Type component, Type service)
    {
      Tracer.WriteInfoLine($"RegisterInternal component={component.Name}, service={service.FullName}, false");
      this.root.Register(component, service);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RegisterSingletone(Type component, Type service)
    {
      Tracer.WriteInfoLine($"RegisterInternal component={component.Name}, service={service.FullName}, true");
      this.root.RegisterSingletone(component, service);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RegisterSingletone(Type component, Type service, string serviceName)
    {
      Tracer.WriteInfoLine($"RegisterInternal component={component.Name}, service={service.FullName}, true, {serviceName}");
      this.root.RegisterSingletone(component, service, serviceName);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Register(Type component, Type service, string serviceName)
    {
      Tracer.WriteInfoLine($"RegisterInternal component={component.Name}, service={service.FullName}, false, {serviceName}");
      this.root.Register(component, service, serviceName);
    }
    #endregion
    #region IIocContainerHierarchyItem

    public IIocContainer Parent
    {
      // This service is the top of the hierarchy, so it reports no parent.
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return null; }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ICollection<IIocContainer> GetChilden()
    {
      return root.GetChilden();
    }
    #endregion

    #region IDisposable
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Dispose()
    {
      // Disposing leaves root set, so later calls still reach the disposed container until a cache
      // method replaces it.
      if (root != null)
      {
        root.Dispose();          
      }
    }
    #endregion

    #region IService implementation
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Load()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Unload()
    {
      // Unloading disposes the root container rather than only discarding its loaded data.
      Dispose();
    }
    #endregion

    #region ICacheable implementation
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SaveToCache(Stream stream)
    {
      IocContainer rootCache = new IocContainer();
      // InitRootContainer must run before CreateFromMef, because registrations with a ContainerId
      // create their container through this.root.
      this.InitRootContainer(rootCache);
      
      // Регистрируемые модули попадают в кэш.
      IocContainer cachedModules = CreateFromMef();
      if (cachedModules != null)
      {
        // The module container is attached as a child of the new root and written out with it.
        rootCache.RegisterContainer(cachedModules);
      }
      rootCache.SaveToCache(stream);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void LoadFromCache(Stream stream)
    {
      IocContainer rootCache = new IocContainer();
      this.InitRootContainer(rootCache);
      // Root is replaced by the new container before the stream is read, and the previous root is
      // dropped without being disposed.
      rootCache.LoadFromCache(stream);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DiscardLoadedData()
    {
      if (root != null)
      {
        root.DiscardLoadedData();
      }
    }
      #endregion
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected void InitRootContainer(IocContainer container)
    {
        root = container;
        // Every new root gets its default native container before anything is registered or loaded
        // into it.
        root.SetDefaultNativeContainer();
    }

    /// <summary>
    /// Scope that pairs BeginLoad with EndLoad on the shell's module manager for the length of one
    /// resolve.
    /// </summary>
    private class UnitOfResolve: IDisposable
    {
      /// <summary>
      /// Holds the value BeginLoad returned; EndLoad is called only when it was true.
      /// </summary>
      private bool result = false;
      private IModuleManagerShell moduleManager;
      
      /// <summary>
      /// Begins module loading when a module manager is available.
      /// </summary>
      [MethodImpl( MethodImplOptions.NoInlining )]
      public UnitOfResolve()
      {
        // When ServiceManager.Modules is not an IModuleManagerShell, the scope does nothing on
        // entry or exit.
        this.moduleManager = ServiceManager.Modules as IModuleManagerShell;
        if( this.moduleManager != null )
        {
          this.result = this.moduleManager.BeginLoad();
        }
      }
      /// <summary>
      /// Ends module loading if it was begun by this instance.
      /// </summary>
      [MethodImpl( MethodImplOptions.NoInlining )]
      public void Dispose()
      {
        if( this.result )
        {
          this.moduleManager.EndLoad();
        }
      }
    }
  }
}
