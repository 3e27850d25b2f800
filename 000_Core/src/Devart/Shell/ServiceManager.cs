using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;
using Devart.Shell.Analytics;
using Devart.Shell.Debugger;
using Devart.Shell.LanguageService;

namespace Devart.Shell
{
  /// <summary>
  /// The shell's service locator. A service is known by an id, the GUID of its interface, and is
  /// registered in one of these ways: as a ready instance (AddService), as provided by a module
  /// that is loaded through the module manager and asked for the service
  /// (RegisterService(serviceId, moduleId)), by a factory, or by an implementation type. The
  /// instance is created on the first GetService and kept until the services are unloaded;
  /// TryGetService never creates one. Each creation raises ServiceCreated and runs the actions
  /// waiting in DoWhenServiceCreated.
  /// </summary>
  public static class ServiceManager
  {
    #region Fields

    private static readonly object syncRoot = new object();
    private static readonly Dictionary<Guid, ServiceInfo> services = new Dictionary<Guid, ServiceInfo>();
    // Ids in the order their instances came, so they are unloaded in reverse order.
    private static readonly List<Guid> bootSequence = new List<Guid>();
    private static readonly List<ServiceSubscription> subscriptions = new List<ServiceSubscription>();
    private static ServiceCreatedEventHandler serviceCreated;
    private static bool isUnloading;

    private static IWin32Window mainWindow;
    private static bool wasMainWindowEverCreated;
    private static Control marshalingControl;
    private static ISynchronizeInvokeEx syncInvoke;
    private static CultureInfo cultureInfo;
    private static CultureInfo originalCulture;
    private static RegionInfo originalRegionInfo;

    #endregion

    static ServiceManager()
    {
      AddServiceContainer();
    }

    #region Registration

    /// <summary>
    /// Registers a ready instance for the service id; a registration already made for the id is
    /// replaced. Raises ServiceCreated.
    /// </summary>
    public static void AddService(Guid serviceId, object service)
    {
      if (service == null)
        throw new ArgumentNullException("service");
      RegisterService(new ServiceInfo(serviceId, service, service is ICacheable));
    }

    /// <summary>
    /// Registers a service that the given module gives: the module is loaded through the module
    /// manager on the first request and asked for the service. An instance already created for
    /// the id is kept.
    /// </summary>
    public static void RegisterService(Guid serviceId, Guid moduleId)
    {
      RegisterService(serviceId, moduleId, false);
    }

    public static void RegisterService(Guid serviceId, Guid moduleId, bool cacheable)
    {
      CheckServiceId(serviceId);
      lock (syncRoot)
      {
        ServiceInfo info;
        if (services.TryGetValue(serviceId, out info) && info.Instance != null)
          info.SetModule(moduleId, cacheable);
        else
          services[serviceId] = new ServiceInfo(serviceId, moduleId, cacheable);
      }
    }

    /// <summary>
    /// Registers a service that the factory creates, called with the service id on the first
    /// request.
    /// </summary>
    public static void RegisterService(Guid serviceId, Func<Guid, object> factory)
    {
      if (factory == null)
        throw new ArgumentNullException("factory");
      CheckServiceId(serviceId);
      lock (syncRoot)
        services[serviceId] = new ServiceInfo(serviceId, factory, false);
    }

    /// <summary>
    /// Registers the implementation type for the service interface; it is created on the first
    /// request. The other service interfaces named by the type's [Service] attribute are
    /// registered too and give the same instance.
    /// </summary>
    public static void RegisterService<TService, TImplementation>()
      where TImplementation : TService
    {
      Type implementation = typeof(TImplementation);
      Guid serviceId = typeof(TService).GUID;
      CheckServiceId(serviceId);
      lock (syncRoot)
      {
        services[serviceId] = new ServiceInfo(serviceId, implementation);
        foreach (ServiceAttribute attribute in implementation.GetCustomAttributes(typeof(ServiceAttribute), false))
          foreach (Type serviceType in attribute.ServiceTypes)
          {
            if (serviceType == null || serviceType.GUID == serviceId || serviceType.GUID == Guid.Empty || !serviceType.IsAssignableFrom(implementation))
              continue;
            services[serviceType.GUID] = new ServiceInfo(serviceType.GUID, id => GetService(serviceId),
              typeof(ICacheable).IsAssignableFrom(implementation));
          }
      }
    }

    /// <summary>
    /// Registers the service described by the info; when it holds an instance, ServiceCreated is
    /// raised for it.
    /// </summary>
    public static void RegisterService(ServiceInfo info)
    {
      if (info == null)
        throw new ArgumentNullException("info");
      CheckServiceId(info.Identifier);
      lock (syncRoot)
      {
        ServiceInfo old;
        if (services.TryGetValue(info.Identifier, out old) && old.Instance != null && old.Instance != info.Instance)
          ReleaseInstance(old);
        services[info.Identifier] = info;
        if (info.Instance != null)
          OnInstanceCreated(info);
      }
    }

    /// <summary>
    /// An empty id would make all such services one: Mono gives Guid.Empty as the GUID of a type
    /// without a [Guid] attribute, so each service interface carries one.
    /// </summary>
    private static void CheckServiceId(Guid serviceId)
    {
      if (serviceId == Guid.Empty)
        throw new ArgumentException("The service id is empty; the service interface needs a [Guid] attribute.", "serviceId");
    }

    public static bool IsServiceRegistered<T>()
    {
      return IsServiceRegistered(typeof(T).GUID);
    }

    public static bool IsServiceRegistered(Type serviceType)
    {
      return IsServiceRegistered(serviceType.GUID);
    }

    public static bool IsServiceRegistered(Guid serviceId)
    {
      lock (syncRoot)
        return services.ContainsKey(serviceId);
    }

    /// <summary>Whether the service's instance exists (was added or created).</summary>
    public static bool IsServiceLoaded<T>()
    {
      return IsServiceLoaded(typeof(T).GUID);
    }

    public static bool IsServiceLoaded(Type serviceType)
    {
      return IsServiceLoaded(serviceType.GUID);
    }

    public static bool IsServiceLoaded(Guid serviceId)
    {
      lock (syncRoot)
      {
        ServiceInfo info;
        return services.TryGetValue(serviceId, out info) && info.Instance != null;
      }
    }

    /// <summary>All registrations, loaded or not.</summary>
    public static ServiceInfo[] ListServices()
    {
      lock (syncRoot)
      {
        ServiceInfo[] result = new ServiceInfo[services.Count];
        services.Values.CopyTo(result, 0);
        return result;
      }
    }

    /// <summary>The ids of the services whose instances exist, in the order they came.</summary>
    public static Guid[] ListBootSequenceOfServices()
    {
      lock (syncRoot)
        return bootSequence.ToArray();
    }

    public static object ServicesAndModulesSyncRoot
    {
      get { return syncRoot; }
    }

    #endregion

    #region Lookup

    public static T GetService<T>()
      where T : class
    {
      return GetService(typeof(T).GUID) as T;
    }

    public static object GetService(Type serviceType)
    {
      return GetService(serviceType.GUID);
    }

    /// <summary>
    /// The service's instance, created on the first request; null when the service is not
    /// registered, its module or factory gives none, or the services are being unloaded.
    /// </summary>
    public static object GetService(Guid serviceId)
    {
      lock (syncRoot)
      {
        ServiceInfo info;
        if (!services.TryGetValue(serviceId, out info))
          return null;
        if (info.Instance != null || isUnloading)
          return info.Instance;
        if (info.Creating)
          throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
            "The service {0} is requested while it is being created.", serviceId.ToString("B")));

        object instance;
        info.Creating = true;
        try
        {
          instance = info.CreateInstance();
        }
        finally
        {
          info.Creating = false;
        }
        // The creation may have added the service itself.
        if (info.Instance != null || instance == null)
          return info.Instance;
        ServiceInfo current;
        if (!services.TryGetValue(serviceId, out current))
          return null;
        if (!ReferenceEquals(current, info))
          return GetService(serviceId);
        info.Instance = instance;
        OnInstanceCreated(info);
        return instance;
      }
    }

    /// <summary>The service's instance if it exists; never creates it.</summary>
    public static T TryGetService<T>()
      where T : class
    {
      return TryGetService(typeof(T).GUID) as T;
    }

    /// <summary>
    /// The service's instance if it exists, asked for by <paramref name="requester"/>; the
    /// requester does not change the lookup.
    /// </summary>
    public static T TryGetService<T>(object requester)
      where T : class
    {
      return TryGetService<T>();
    }

    public static object TryGetService(Type serviceType)
    {
      return TryGetService(serviceType.GUID);
    }

    public static object TryGetService(Guid serviceId)
    {
      lock (syncRoot)
      {
        ServiceInfo info;
        return services.TryGetValue(serviceId, out info) ? info.Instance : null;
      }
    }

    /// <summary>The IoC container of a module or provider, below the shell's root container.</summary>
    public static IIocContainer GetContainer(Guid containerId)
    {
      IIocContainer root = Container;
      return root != null ? root[containerId] : null;
    }

    #endregion

    #region Creation callbacks

    /// <summary>Raised when a service's instance is added or created.</summary>
    public static event ServiceCreatedEventHandler ServiceCreated
    {
      add { lock (syncRoot) serviceCreated += value; }
      remove { lock (syncRoot) serviceCreated -= value; }
    }

    /// <summary>
    /// Runs <paramref name="action"/> on the service now if it exists and else when it is
    /// created, and again each time it is created anew; <paramref name="inverseAction"/> runs when
    /// that instance is unloaded or replaced, and when the returned handle is disposed.
    /// </summary>
    public static IDisposable DoWhenServiceCreated<T>(Action<T> action, Action<T> inverseAction = null)
      where T : class
    {
      if (action == null)
        throw new ArgumentNullException("action");
      ServiceSubscription subscription = new ServiceSubscription(typeof(T).GUID,
        service => action((T)service),
        inverseAction == null ? null : new Action<object>(service => inverseAction((T)service)),
        typeof(T));
      lock (syncRoot)
      {
        subscriptions.Add(subscription);
        ServiceInfo info;
        if (services.TryGetValue(subscription.ServiceId, out info) && info.Instance != null)
          subscription.Attach(info.Instance);
      }
      return subscription;
    }

    private static void OnInstanceCreated(ServiceInfo info)
    {
      bootSequence.Remove(info.Identifier);
      bootSequence.Add(info.Identifier);
      ServiceCreatedEventHandler handler = serviceCreated;
      if (handler != null)
        handler(info.Identifier, info.Instance);
      foreach (ServiceSubscription subscription in subscriptions.ToArray())
        if (subscription.ServiceId == info.Identifier)
          subscription.Attach(info.Instance);
    }

    private static void ReleaseInstance(ServiceInfo info)
    {
      foreach (ServiceSubscription subscription in subscriptions.ToArray())
        if (subscription.ServiceId == info.Identifier)
          subscription.Detach();
      bootSequence.Remove(info.Identifier);
    }

    #endregion

    #region Unloading

    /// <summary>Set while the services are being unloaded, and after the final unloading.</summary>
    public static bool IsUnloading
    {
      get { return isUnloading; }
    }

    /// <summary>
    /// Unloads the instances in the reverse order of their creation: the subscribers are detached,
    /// then IService.Unload is called. The registrations stay, so a service is created again when
    /// next requested, unless <paramref name="final"/> is set (the program is closing): then
    /// IsUnloading stays set and no instance is created any more.
    /// </summary>
    public static void UnloadAllServices(bool final)
    {
      lock (syncRoot)
      {
        isUnloading = true;
        try
        {
          Guid[] ids = bootSequence.ToArray();
          for (int i = ids.Length - 1; i >= 0; i--)
          {
            ServiceInfo info;
            if (services.TryGetValue(ids[i], out info) && info.Instance != null)
              UnloadInstance(info);
          }
          bootSequence.Clear();
        }
        finally
        {
          isUnloading = final;
          AddServiceContainer();
        }
      }
    }

    /// <summary>Unloads every instance and forgets all registrations.</summary>
    public static void RemoveAllServices()
    {
      lock (syncRoot)
      {
        UnloadAllServices(false);
        services.Clear();
        bootSequence.Clear();
        AddServiceContainer();
      }
    }

    private static void UnloadInstance(ServiceInfo info)
    {
      object instance = info.Instance;
      ReleaseInstance(info);
      // The instance is dropped first, so a service asked for while unloading is not found.
      info.Instance = null;
      IService service = instance as IService;
      if (service != null)
      {
        try
        {
          service.Unload();
        }
        catch (Exception e)
        {
          TraceException(instance, e);
        }
      }
    }

    #endregion

    #region Exceptions

    /// <summary>Set by the error report service; HandleException passes exceptions to it.</summary>
    public static ExceptionHandler HandleExceptionDelegate { get; set; }

    /// <summary>Set by the error report service; TraceException passes exceptions to it.</summary>
    public static ExceptionHandler TraceExceptionDelegate { get; set; }

    /// <summary>Reports the exception through the error report service, or traces it when none is set.</summary>
    public static void HandleException(object sender, Exception exception)
    {
      ExceptionHandler handler = HandleExceptionDelegate;
      if (handler != null)
        handler(sender, exception);
      else
        TraceException(sender, exception);
    }

    /// <summary>Reports the exception on the UI thread, waiting until it is handled.</summary>
    public static void HandleExceptionThreadSafe(object sender, Exception exception)
    {
      ISynchronizeInvokeEx invoker = syncInvoke;
      if (invoker != null && !invoker.IsDisposed && invoker.InvokeRequired)
        invoker.Invoke(new ExceptionHandler(HandleException), new object[] { sender, exception });
      else
        HandleException(sender, exception);
    }

    public static void TraceException(object sender, Exception exception)
    {
      ExceptionHandler handler = TraceExceptionDelegate;
      if (handler != null)
        handler(sender, exception);
      else
        Trace.TraceError("{0}: {1}", sender != null ? sender.GetType().FullName : "null", exception);
    }

    #endregion

    #region Threads, windows and cultures

    /// <summary>Runs calls on the UI thread; set by the shell when it starts.</summary>
    public static ISynchronizeInvokeEx SyncInvoke
    {
      get { return syncInvoke; }
      set { syncInvoke = value; }
    }

    /// <summary>
    /// A control made on the thread that first asks for it (the UI thread), through which calls
    /// from other threads are marshalled; made again once disposed.
    /// </summary>
    public static Control MarshalingControl
    {
      get
      {
        lock (syncRoot)
        {
          if (marshalingControl == null || marshalingControl.IsDisposed)
          {
            marshalingControl = new Control();
            marshalingControl.CreateControl();
          }
          return marshalingControl;
        }
      }
    }

    /// <summary>The owner of the program's dialogs: the main form, or the IDE's main window.</summary>
    public static IWin32Window MainWindow
    {
      get { return mainWindow; }
      set
      {
        mainWindow = value;
        if (value is Control || (value != null && value.Handle != IntPtr.Zero))
          wasMainWindowEverCreated = true;
      }
    }

    /// <summary>Whether a real main window was ever set.</summary>
    public static bool WasMainWindowEverCreated
    {
      get { return wasMainWindowEverCreated; }
    }

    /// <summary>The culture the services work with; the current culture until set.</summary>
    public static CultureInfo CultureInfo
    {
      get { return cultureInfo ?? CultureInfo.CurrentCulture; }
      set { cultureInfo = value; }
    }

    /// <summary>The culture the program started with, before the shell changed it.</summary>
    public static CultureInfo OriginalCulture
    {
      get { return originalCulture ?? CultureInfo.CurrentCulture; }
      set { originalCulture = value; }
    }

    /// <summary>The region the program started with, before the shell changed the culture.</summary>
    public static RegionInfo OriginalRegionInfo
    {
      get { return originalRegionInfo ?? RegionInfo.CurrentRegion; }
      set { originalRegionInfo = value; }
    }

    #endregion

    #region Services

    public static IShell Shell
    {
      get { return GetService<IShell>(); }
    }

    public static IUIShell UIShell
    {
      get { return GetService<IUIShell>(); }
    }

    public static IModuleManager Modules
    {
      get { return GetService<IModuleManager>(); }
    }

    /// <summary>The shell's root IoC container.</summary>
    public static IIocContainer Container
    {
      get { return GetService<IIocContainer>(); }
    }

    public static IGlobalsService Globals
    {
      get { return GetService<IGlobalsService>(); }
    }

    public static IOptionService Options
    {
      get { return GetService<IOptionService>(); }
    }

    public static IFeaturesService Features
    {
      get { return GetService<IFeaturesService>(); }
    }

    public static IMessageService Messages
    {
      get { return GetService<IMessageService>(); }
    }

    public static IImageRepository Images
    {
      get { return GetService<IImageRepository>(); }
    }

    public static IVisualStyleService VisualStyle
    {
      get { return GetService<IVisualStyleService>(); }
    }

    public static ICommandService Commands
    {
      get { return GetService<ICommandService>(); }
    }

    public static ICommandBarService CommandBars
    {
      get { return GetService<ICommandBarService>(); }
    }

    public static IShortcutManager Shortcuts
    {
      get { return GetService<IShortcutManager>(); }
    }

    public static IUIContextsService UIContexts
    {
      get { return GetService<IUIContextsService>(); }
    }

    public static IWindowService Windows
    {
      get { return GetService<IWindowService>(); }
    }

    public static IDocumentService Documents
    {
      get { return GetService<IDocumentService>(); }
    }

    public static IProjectService Projects
    {
      get { return GetService<IProjectService>(); }
    }

    public static ITextEditorService TextEditors
    {
      get { return GetService<ITextEditorService>(); }
    }

    public static ILanguagesSupplierService Languages
    {
      get { return GetService<ILanguagesSupplierService>(); }
    }

    public static IOutputService Output
    {
      get { return GetService<IOutputService>(); }
    }

    public static IErrorListService ErrorList
    {
      get { return GetService<IErrorListService>(); }
    }

    public static IStatusBarService StatusBar
    {
      get { return GetService<IStatusBarService>(); }
    }

    public static IPropertyBrowserService PropertyBrowser
    {
      get { return GetService<IPropertyBrowserService>(); }
    }

    public static IWaitService Wait
    {
      get { return GetService<IWaitService>(); }
    }

    public static IAsyncOperationService AsyncOperations
    {
      get { return GetService<IAsyncOperationService>(); }
    }

    public static IFileChangeService FileChange
    {
      get { return GetService<IFileChangeService>(); }
    }

    public static IEventsService Events
    {
      get { return GetService<IEventsService>(); }
    }

    public static IHelpService Help
    {
      get { return GetService<IHelpService>(); }
    }

    public static IDebuggerService Debugger
    {
      get { return GetService<IDebuggerService>(); }
    }

    public static IAnalyticsService Analytics
    {
      get { return GetService<IAnalyticsService>(); }
    }

    #endregion

    #region Service container

    /// <summary>The registrations, seen as IServiceContainer, are a service themselves.</summary>
    private static void AddServiceContainer()
    {
      Guid id = typeof(IServiceContainer).GUID;
      services[id] = new ServiceInfo(id, new RegisteredServices(), false);
      bootSequence.Remove(id);
      bootSequence.Add(id);
    }

    private sealed class RegisteredServices : IServiceContainer
    {
      public IEnumerable<IServiceHolder> Services
      {
        get { return ListServices(); }
      }

      public IEnumerable<IServiceHolder> GetBootSequenceOfServices()
      {
        List<IServiceHolder> result = new List<IServiceHolder>();
        lock (syncRoot)
        {
          foreach (Guid id in bootSequence)
          {
            ServiceInfo info;
            if (services.TryGetValue(id, out info))
              result.Add(info);
          }
        }
        return result;
      }
    }

    #endregion

    #region Subscription

    /// <summary>A DoWhenServiceCreated request; disposing it cancels the request.</summary>
    private sealed class ServiceSubscription : IDisposable
    {
      private readonly Action<object> action;
      private readonly Action<object> inverseAction;
      private readonly Type serviceType;
      private object attachedTo;

      public ServiceSubscription(Guid serviceId, Action<object> action, Action<object> inverseAction, Type serviceType)
      {
        this.ServiceId = serviceId;
        this.action = action;
        this.inverseAction = inverseAction;
        this.serviceType = serviceType;
      }

      public Guid ServiceId { get; private set; }

      public void Attach(object service)
      {
        if (ReferenceEquals(service, attachedTo) || !serviceType.IsInstanceOfType(service))
          return;
        Detach();
        attachedTo = service;
        Run(action, service);
      }

      public void Detach()
      {
        object service = attachedTo;
        attachedTo = null;
        if (service != null && inverseAction != null)
          Run(inverseAction, service);
      }

      public void Dispose()
      {
        lock (syncRoot)
        {
          if (subscriptions.Remove(this))
            Detach();
        }
      }

      private void Run(Action<object> callback, object service)
      {
        try
        {
          callback(service);
        }
        catch (Exception e)
        {
          HandleException(service, e);
        }
      }
    }

    #endregion
  }
}
