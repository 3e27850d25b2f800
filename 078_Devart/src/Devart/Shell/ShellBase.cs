/*
 * Starts and shuts down the application shell and keeps a per-user binary cache of service data
 * between runs. The constructor reads or creates a per-user product id in the registry, opens a
 * mutex named after the IDE executable, creates the config folders and registers the shell as
 * IShell. InitializeCore registers the services listed in the registry and the core services, then
 * subscribes to ServiceCreated so that each new service receives its cached data. LoadUICache
 * reads the cache file into Cache_ under a mutex named by the product id; if that fails, it saves
 * every cacheable service into a new block, recreates the core and reads once more.
 * UpdateOptionGroup saves and loads update settings under a registry subkey of the shell's root.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Threading;
using System.IO;
using System.Runtime.InteropServices;

using Microsoft.Win32;

using Devart.Shell.ErrorReport;
using Devart.Shell.LanguageService;
using Devart.Shell.Utils;
using ModuleLoaderBase = Devart.Shell.ModuleManager;

namespace Devart.Shell
{

#pragma warning disable 0649
  [Guid("011FC400-086D-48E2-A9C1-C015EA7FD660")]
  public abstract partial class ShellBase : IShell, IModule, ICommandTarget, IFilterCommands, IOptionProvider, IDisposable
  {
    /// <summary>
    /// Set by the constructor to ApplicationData plus ConfigFolderName; the UI cache file is looked
    /// up here on every access.
    /// </summary>
    string ConfigFolder_;
    string CommonConfigFolder_;

    /// <summary>
    /// ShellSign and Version form the header at the start of the cache file; a file with any other
    /// pair is deleted on load, so changing Version discards existing caches.
    /// </summary>
    const int ShellSign = 1178814805;
    /// <summary>
    /// Written after the last service entry of each cache block; a block without it at its end is
    /// rejected.
    /// </summary>
    const int StreamSign = 639968291;
    const int Version = 262;
    /// <summary>
    /// The constructor switches to a separate name for x86 products, so both bitnesses can keep a
    /// cache in the same folder.
    /// </summary>
    readonly string UICacheFileName_ = "uicache.dat";
    /// <summary>
    /// Filled by LoadUICacheImpl; TryLoadServiceData removes and disposes each entry once its
    /// service has consumed it, and CacheCleanup disposes whatever is left.
    /// </summary>
    private Hashtable Cache_ = new Hashtable(); // key is Guid of service, value is MemoryStream
    public ShellBase(ShellInitParameters parameters)
    {
      if (parameters.ProductInfo.IsX86)
        UICacheFileName_ = "uicache32.dat";

      initParameters_ = parameters;
      // The service manager gets the user's current culture, while localeInfo_ is fixed to en-us
      // regardless of it.
      ServiceManager.CultureInfo = CultureInfo.CurrentCulture;
      ServiceManager.OriginalCulture = CultureInfo.CurrentCulture;
      localeInfo_ = CultureInfo.GetCultureInfo("en-us");

      commandTargetHelper_ = new Common.CommandTargetHelper();

      RegistryKey UserRegistryKey = null;
      try
      {
        // productID_ is null here so the catch block can tell whether an id was obtained before
        // the failure.
        productID_ = null;
        // Opened read-only first; it is reopened writable only when the default value is missing.
        // If the key itself does not exist, productID_ stays null.
        UserRegistryKey = Registry.CurrentUser.OpenSubKey(GetRegistryRoot(RegistryHive.CurrentUser), false);
        if (UserRegistryKey != null)
        {
          productID_ = UserRegistryKey.GetValue(null) as string;
          if (string.IsNullOrEmpty(productID_))
          {
            // The "N" format gives 32 hex digits without hyphens; the value is stored as the key's
            // default value.
            productID_ = Guid.NewGuid().ToString("N");
            UserRegistryKey.Close();
            UserRegistryKey = Registry.CurrentUser.OpenSubKey(GetRegistryRoot(RegistryHive.CurrentUser), true);
            UserRegistryKey.SetValue(null, productID_);
          }
        }
      }
      catch
      {
        // A failure before an id was produced still leaves the shell with a fresh id for this run,
        // but that id is not written to the registry.
        if (string.IsNullOrEmpty(productID_))
          productID_ = Guid.NewGuid().ToString("N");
      }
      finally
      {
        if (UserRegistryKey != null)
          UserRegistryKey.Close();
      }

      // Prevent the somebody from running two copies of the current shell
      try
      {
        // The mutex is created without initial ownership and is kept in productLocker_ so that it
        // stays open for the shell's lifetime; failures are only traced.
        string mutexName = parameters.ProductInfo.GetString(ProductInfoString.IdeExecutableName);
        if (!string.IsNullOrEmpty(mutexName))
          productLocker_ = new Mutex(false, mutexName);
      }
      catch (Exception e)
      {
        Tracer.WriteException(e);
      }

      // Both folders are derived from ConfigFolderName, one per user and one shared by all users,
      // and are created if missing.
      ConfigFolder_ = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), initParameters_.ConfigFolderName);
      CommonConfigFolder_ = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), initParameters_.ConfigFolderName);
      CreateFolderIfNotExists(ConfigFolder_);
      CreateFolderIfNotExists(CommonConfigFolder_);

      // RecreateCore repeats this registration after it unloads all services.
      ServiceManager.AddService(typeof(IShell).GUID, this);
    }

    public IShellInitParameters InitParameters
    {
      get { return initParameters_; }
    }

    internal string ProductID
    {
      get { return productID_; }
    }

    protected virtual string RootConfigurationFile { get { return null; } }

    #region abstract members

    public abstract void Start();

    #endregion

    #region virtual members

    public virtual void InitializeCore()
    {
      // Reports Int32.MaxValue bytes of unmanaged memory pressure to the garbage collector, which
      // takes it into account when scheduling collections.
      GC.AddMemoryPressure(Int32.MaxValue);
      DetectServices();
      RegisterCoreServices();

      // From here on, every service that ServiceManager creates is passed through
      // SetupServiceObject and gets its cached stream, if any.
      ServiceManager.ServiceCreated += new ServiceCreatedEventHandler(OnServiceCreated);
    }

    public virtual void InitializeCoreSettings()
    {
      // The SyncInvoke instance is created only when none exists, but each call adds another
      // UnhandledError subscription.
      if (ServiceManager.SyncInvoke == null)
        ServiceManager.SyncInvoke = new SynchronizeInvokeEx();
      ServiceManager.SyncInvoke.UnhandledError += UnhandledSyncInvokeError;
    }

    /// <summary>
    /// Order matters: FeaturesService is registered before InitializeFeatures reads
    /// ServiceManager.Features, and the module manager is added before ServiceManager.Modules
    /// receives the shell instance.
    /// </summary>
    protected virtual void RegisterCoreServices()
    {
      ServiceManager.AddService(typeof(IGlobalsService).GUID, new GlobalsService());
      ServiceManager.RegisterService<IFeaturesService, FeaturesService>();
      InitializeFeatures((IFeaturesContainer) ServiceManager.Features);
      ServiceManager.AddService(typeof(IMefService).GUID, new MefService());
      ServiceManager.RegisterService<ICommandLineService, CommandLineService>();
      ServiceManager.RegisterService(new ServiceInfo(typeof(IIocContainer).GUID, CreateIocContainerService(), true));
      ServiceManager.AddService(typeof(IModuleManager).GUID, CreateModuleManager());

      // Register self
      ServiceManager.Modules.SetModuleInstance(typeof(ShellBase).GUID, this);

      // The registered error report service is expected to derive from
      // UnhandledExceptionBaseHelper; Initialize receives false only for the HostOnlyForTests IDE
      // type.
      UnhandledExceptionBaseHelper errorReportService = ServiceManager.GetService<IErrorReportService>() as UnhandledExceptionBaseHelper;
      errorReportService.Initialize(IdeType != IdeType.HostOnlyForTests);
      errorReportService.AddErrorHandler(new ShellErrorHandler(this));

      // If a visual style service is registered but cannot be obtained, startup stops with
      // InvalidOperationException.
      if (ServiceManager.IsServiceRegistered<IVisualStyleService>())
        if (ServiceManager.GetService<IVisualStyleService>() == null)
          throw new InvalidOperationException("The service of visual style must be registered.");
    }

    protected virtual bool OnIdeClosing()
    {
      // Each handler receives the same variable by reference and may overwrite it, so the last
      // handler's value is returned; with no handlers the result is false.
      bool r = false;
      if (ideClosing_ != null)
        ideClosing_(ref r);
      return r;
    }

    protected virtual void OnBeforeIdeClosed()
    {
      if (modulesUnloading_ != null)
        modulesUnloading_();
    }

    protected virtual void OnServiceCreated(Guid serviceId, object service)
    {
      SetupServiceObject(serviceId, service);
    }

    /// <summary>
    /// The build type is taken from this shell's ProductInfo, not from the argument. The result is
    /// true only for Alpha or Beta builds whose argument either lacks ILaysenseInfo or reports
    /// Registered; any other build type gives false.
    /// </summary>
    protected internal virtual bool IsRegisteredProduct(IProductInfo productInfo)
    {
      ILaysenseInfo info = productInfo as ILaysenseInfo;
      return (ProductInfo.BuildType == BuildType.Alpha || ProductInfo.BuildType == BuildType.Beta) &&
          (info == null || info.LaysenseStatus == LaysenseStatus.Registered);
    }

    #endregion

    #region internal members

    protected void DetectServices()
    {
      RegistryKey servicesRoot = null;
      try
      {
        // "Services" is appended directly to the root, so the root must end with a separator; a
        // root of Software\X\ gives Software\X\Services.
        servicesRoot = Registry.LocalMachine.OpenSubKey(GetRegistryRoot(RegistryHive.LocalMachine) + @"Services", false);
      }
      catch (Exception e)
      {
        Tracer.WriteException(e);
      }
      // Without a Services key no service can be registered, so startup fails with
      // AppStartupFailed.
      if (servicesRoot == null)
        throw new MessageException(ErrorsRes.AppStartupFailed);

      // Enumerate the modules, load their metadate and create ServiceInfo objects
      string[] serviceNames = null;
      try
      {
        // If enumeration fails, serviceNames stays null and no service is registered, but the root
        // key is still closed below.
        serviceNames = servicesRoot.GetSubKeyNames();
      }
      catch (Exception e)
      {
        Tracer.WriteException(e);
      }
      try
      {
        if (serviceNames != null)
        {
          foreach (string serviceIdString in serviceNames)
          {
            Guid serviceId = Guid.Empty;
            try
            {
              // Subkeys whose names are not GUIDs are traced and skipped.
              serviceId = new Guid(serviceIdString);
            }
            catch (Exception e)
            {
              Tracer.WriteException(e);
              continue;
            }

            RegistryKey serviceKey = null;
            try
            {
              serviceKey = servicesRoot.OpenSubKey(serviceIdString, false);
            }
            catch (Exception e)
            {
              Tracer.WriteException(e);
            }
            if (serviceKey != null)
            {
              try
              {
                // A missing Module value gives a null string, which the Guid constructor rejects;
                // the exception is caught below and the service is skipped.
                Guid moduleId = new Guid(serviceKey.GetValue("Module") as string);
                if (moduleId != Guid.Empty)
                {
                  // A missing Cacheable value defaults to 0, i.e. false; any nonzero DWORD means
                  // true.
                  bool cacheable = Convert.ToBoolean(serviceKey.GetValue("Cacheable", 0));
                  ServiceManager.RegisterService(serviceId, moduleId, cacheable);
                }
              }
              catch (Exception e)
              {
                Tracer.WriteException(e);
              }
              finally
              {
                serviceKey.Close();
              }
            }
          }
        }
      }
      finally
      {
        servicesRoot.Close();
      }
    }

    protected virtual void RecreateCore()
    {
      // Reset
      ModuleLoaderBase moduleManager = (ModuleLoaderBase) ServiceManager.Modules;
      // Unloads services and modules, then registers the shell and core services again, as the
      // constructor and InitializeCore did. RegisterServices from the registry are not detected
      // again here.
      ServiceManager.UnloadAllServices(false);
      moduleManager.UnloadAllModules();

      // Register self
      ServiceManager.AddService(typeof(IShell).GUID, this);
      RegisterCoreServices();
    }

    private void CreateFolderIfNotExists(string directoryName)
    {
      if (!Directory.Exists(directoryName))
        Directory.CreateDirectory(directoryName);
    }

    #region Services

    protected virtual void RegisterObjectsWithGuid()
    {
      // Maps service Guid to ObjectCreator; built lazily by GetService on first use. Overrides may
      // call this and add entries through RegisterObjectWithGuid.
      objectsGuid_ = new Hashtable();
      RegisterObjectWithGuid(typeof(IAsyncOperationService).GUID, ObtainAsyncOperationService);
      RegisterObjectWithGuid(typeof(INavigationService).GUID, ObtainNavigationService);
      RegisterObjectWithGuid(typeof(IImageRepository).GUID, CreateImageRepositoryService);
      RegisterObjectWithGuid(typeof(IOptionService).GUID, CreateOptionService);
      RegisterObjectWithGuid(typeof(ILanguagesSupplierService).GUID, CreateLLPSupplierService);
      RegisterObjectWithGuid(typeof(IUIContextsService).GUID, CreateUIContextsService);
      RegisterObjectWithGuid(typeof(IWaitService).GUID, CreateWaitService);
    }

    protected void RegisterObjectWithGuid(Guid id, ObjectCreator creator)
    {
      // Assigning through the indexer replaces any creator already stored for the same id.
      objectsGuid_[id] = creator;
    }

    protected virtual object CreateModuleManager()
    {
      return new ModuleLoaderBase();
    }

    protected virtual object CreateImageRepositoryService()
    {
      return new ImageRepository();
    }

    protected virtual object CreateIocContainerService()
    {
      return new IocContainerService();
    }

    private object ObtainNavigationService()
    {
      return new NavigationService();
    }

    private object ObtainAsyncOperationService()
    {
      return new UIAsyncOperationService();
    }

    private object CreateWaitService()
    {
      return new WaitService();
    }

    protected object CreateOptionService()
    {
      return new OptionService();
    }

    private object CreateLLPSupplierService()
    {
      return new LanguagesSupplierService();
    }

    protected virtual object CreateUIContextsService()
    {
      return new UIContextsServiceCacheable();
    }

    #endregion


    #region UI Cache

    /// <summary>
    /// The stream is positioned at the end, so each call appends a new block; a position of 0 tells
    /// CreateUICache that the file is new and still needs its header.
    /// </summary>
    private FileStream OpenOrCreateUICache()
    {
      string fileName = Path.Combine(ConfigFolder, UICacheFileName_);
      if (!File.Exists(fileName))
        File.Create(fileName).Close();

      FileStream fs = File.OpenWrite(fileName);
      fs.Seek(0, SeekOrigin.End);
      return fs;
    }

    private void DeleteCache()
    {
      string fileName = Path.Combine(ConfigFolder, UICacheFileName_);
      if (File.Exists(fileName))
        File.Delete(fileName);
    }

    /// <summary>
    /// Returns null when the file does not exist; the caller must close the stream.
    /// </summary>
    private FileStream TryOpenUICacheForRead()
    {
      string fileName = Path.Combine(ConfigFolder, UICacheFileName_);
      if (File.Exists(fileName))
        return File.OpenRead(fileName);
      else
        return null;
    }

    protected void LoadUICache()
    {
      bool mutexCreated = false;
      // The named mutex serializes cache reads and rebuilds among processes that share the same
      // product id.
      using (Mutex mutex = new Mutex(false, productID_, out mutexCreated))
      {
        bool lockMutex = false;
        try
        {
          try
          {
            // WaitOne without a timeout blocks until the mutex is acquired and returns true.
            lockMutex = mutex.WaitOne();

            if (!LoadUICacheImpl())
              CacheCleanup();
            else
              return;
          }
          catch (AbandonedMutexException e)
          {
            Tracer.WriteErrorLine("IsCreated='{0}' ProductId='{1}' MutexIndex='{2}'", mutexCreated, productID_, e.MutexIndex);
            Tracer.WriteException(e);

            // An abandoned mutex is still acquired by this thread, so lockMutex is set so that the
            // rebuild runs and the mutex is released.
            lockMutex = true;
            CacheCleanup();
          }
          catch (Exception e)
          {
            // lockMutex is already true here unless WaitOne itself threw, in which case the
            // rebuild below is skipped.
            Tracer.WriteException(e);
            CacheCleanup();
          }

          if (lockMutex)
          {
            // Each cacheable service that is already instantiated discards its loaded data before
            // its state is written again.
            foreach (ServiceInfo info in ServiceManager.ListServices())
            {
              if (info.Cacheable)
              {
                ICacheable service = ServiceManager.TryGetService(info.Identifier) as ICacheable;
                if (service != null)
                  service.DiscardLoadedData();
              }
            }
            // Appends a freshly saved block for this application code without deleting the file,
            // then unloads everything and re-registers the core services.
            CreateUICache(false, true);

            GC.Collect();

            try
            {
              // A second failure is fatal: the cache is cleaned up and startup aborts with
              // AppStartupFailed.
              if (!LoadUICacheImpl())
                CacheCleanup();
              else
                return;
            }
            catch (Exception e)
            {
              CacheCleanup();
              Tracer.WriteException(e);
              throw new MessageException(ErrorsRes.AppStartupFailed, e);
            }
          }
        }
        finally
        {
          if (lockMutex)
            mutex.ReleaseMutex();
        }
      }
    }

    private GridExtent? SearchProduct(System.IO.Stream stream, int appCode)
    {
      // Each block is a GridExtent header, whose Width holds the application code and whose Height
      // holds the length to skip, followed by the block body. The first block whose code matches
      // is returned with the stream positioned after its header. The loop stops once no more than
      // one header's size remains: with Length 100 and a header size of 8, a header starting at 92
      // is not read.
      int size = Marshal.SizeOf(typeof(GridExtent));
      while (stream.Position + size < stream.Length)
      {
        GridExtent h = (GridExtent) StreamHelper.ReadStructure(stream, typeof(GridExtent));
        if (h.Width == appCode)
          return h;
        stream.Seek(h.Height, SeekOrigin.Current);
      }
      return null;
    }

    private bool LoadUICacheImpl()
    {
      // A missing file or a missing block for this code returns false without deleting the file; a
      // bad header, a missing terminator or any exception deletes it.
      FileStream fs = TryOpenUICacheForRead();
      if (fs == null)
        return false;
      bool cleanUpNeeded = false;
      try
      {
        GridPosition sh = (GridPosition) StreamHelper.ReadStructure(fs, typeof(GridPosition));
        if (sh.X != ShellSign || sh.Y != Version)
        {
          cleanUpNeeded = true;
          return false;
        }
        // Uses the same code that CreateUICache writes, so any change in its inputs makes earlier
        // blocks unreachable and a new block gets appended.
        if (SearchProduct(fs, GetApplicationCode(true)) == null)
          return false;
        int size = Marshal.SizeOf(typeof(ProviderIndex));
        // The block body is read into its own stream. It holds entries, each a ProviderIndex
        // followed by that service's stream, and ends with StreamSign.
        Stream biStream = StreamHelper.ReadStream(fs);
        while (biStream.Position + size < biStream.Length)
        {
          ProviderIndex sh2 = (ProviderIndex) StreamHelper.ReadStructure(biStream, typeof(ProviderIndex));
          // If the same ProviderId appears twice in a block, the later stream replaces the earlier
          // one in Cache_.
          Cache_[sh2.ProviderId] = StreamHelper.ReadStream(biStream);
        }
        // The body must still contain the terminator after the last entry; if the entries use up
        // the body, the block is rejected.
        if (biStream.Position >= biStream.Length || StreamHelper.ReadInt(biStream) != StreamSign)
        {
          cleanUpNeeded = true;
          return false;
        }

        // Services in the boot sequence get their data now; services created later get theirs
        // through OnServiceCreated.
        foreach (Guid serviceId in ServiceManager.ListBootSequenceOfServices())
          SetupServiceObject(serviceId, ServiceManager.GetService(serviceId));

        Tracer.Init();
      }
      catch
      {
        cleanUpNeeded = true;
        throw;
      }
      finally
      {
        if (fs != null)
          fs.Close();
        // The file is deleted only after the stream has been closed.
        if (cleanUpNeeded)
          DeleteCache();
      }
      return true;
    }

    private void CacheCleanup()
    {
      // Disposes the streams of services that never consumed their entry, then empties the map.
      foreach (Guid id in Cache_.Keys)
      {
        MemoryStream ms = Cache_[id] as MemoryStream;
        if (ms != null)
        {
          ms.Close();
          ms.Dispose();
        }
      }
      Cache_.Clear();
    }

    protected void CreateUICache(bool reset, bool recreateCore)
    {
      MemoryStream cacheMemoryStream = new MemoryStream();
      try
      {
        // With reset, the file is removed first, so the new block starts a fresh file with a
        // header.
        if (reset)
          DeleteCache();

        // Save Core services and ShellBase
        ((ModuleLoaderBase) ServiceManager.Modules).SetupUI();

        // Save loaded services
        ServiceInfo[] si = ServiceManager.ListServices();

        // First saves every instantiated service that implements ICacheable; SaveService ignores
        // the others.
        foreach (ServiceInfo info in si)
        {
          if (info.Instance != null)
            SaveService(info.Instance as ICacheable, info.Identifier, cacheMemoryStream);
        }

        // Save Cacheble but unloaded for this session
        foreach (ServiceInfo info in si)
        {
          // Then saves the cacheable services that have no instance yet, obtaining each through
          // ServiceManager.GetService.
          if (info.Cacheable && info.Instance == null)
          {
            Guid serviceId = info.Identifier;
            ICacheable cacheable = ServiceManager.GetService(serviceId) as ICacheable;

            SaveService(cacheable, serviceId, cacheMemoryStream);
          }
        }

        // then copy all the content to the cache file
        StreamHelper.WriteInt(cacheMemoryStream, StreamSign);
        using (FileStream fs = OpenOrCreateUICache())
        {
          // Only a new or emptied file gets the ShellSign/Version header before the block.
          if (fs.Position == 0)
            StreamHelper.WriteStructure(fs, new GridPosition(ShellSign, Version));

          // The block header carries the application code and the size of the buffered body, which
          // SearchProduct compares and skips by.
          GridExtent ch = new GridExtent(GetApplicationCode(true), StreamHelper.ObtainStreamSize(cacheMemoryStream));
          StreamHelper.WriteStructure(fs, ch);
          StreamHelper.WriteStream(fs, cacheMemoryStream);
        }
      }
      finally
      {
        cacheMemoryStream.Close();
        // The core is recreated even when saving throws.
        if (recreateCore)
          RecreateCore();
      }
    }

    private void SaveService(ICacheable cacheable, Guid serviceId, Stream memoryStream)
    {
      if (cacheable == null)
        return;
      // Writes into a separate buffer first, so a failing SaveToCache leaves no partial entry in
      // the block; the failure is traced and the service is left out.
      using (MemoryStream dst = new MemoryStream())
      {
        try
        {
          cacheable.SaveToCache(dst);
        }
        catch (Exception e)
        {
          Tracer.WriteException(e);
          return;
        }
        // Each entry is a ProviderIndex with the service id and the data length, followed by the
        // data.
        StreamHelper.WriteStructure(memoryStream, new ProviderIndex(serviceId, (int) dst.Length));
        StreamHelper.WriteStream(memoryStream, dst);
      }
    }

    private void SetupServiceObject(Guid serviceId, object service)
    {
      try
      {
        TryLoadServiceData(serviceId, service);
      }
      catch (Exception e)
      {
        // Errors go to ServiceManager.HandleException, so one failing service does not stop the
        // boot-sequence loop or the creation of other services.
        ServiceManager.HandleException(this, e);
      }
    }

    private void TryLoadServiceData(Guid serviceId, object service)
    {
      ICacheable cacheableService = service as ICacheable;
      if (cacheableService != null)
      {
        // Cached data is used at most once per service id: the stream is disposed and removed even
        // when LoadFromCache throws, so a later instance of the same service gets nothing.
        MemoryStream ms = Cache_[serviceId] as MemoryStream;
        if (ms != null)
        {
          try
          {
            cacheableService.LoadFromCache(ms);
          }
          finally
          {
            ms.Dispose();
            Cache_.Remove(serviceId);
          }
        }
      }
    }

    protected virtual int GetApplicationCode(bool useProductVersion = true)
    {
      // Hashes of the IDE type, the IDE major.minor version (build and revision are ignored), the
      // product version, the application name, the product name and the build type; a null product
      // name counts as an empty string.
      int ideTypeComponent = IdeType.ToString().GetHashCode();
      int ideVersionComponent = new Version(IdeVersion.Major, IdeVersion.Minor).GetHashCode();
      // With useProductVersion false this term is 0, which leaves the XOR unchanged.
      int productVersionComponent = useProductVersion ? ProductInfo.Version.GetHashCode() : 0;
      int appNameCpmponent = ApplicationName.GetHashCode();
      int productNameComponent = (ProductInfo.GetString(ProductInfoString.ProductName) ?? string.Empty).GetHashCode();
      int buildTypeComponent = ProductInfo.BuildType.ToString().GetHashCode();

      // Multiplication binds tighter than XOR: the result is (ideType*ideVersion) ^ productVersion
      // ^ (appName*productName) ^ buildType ^ seed, with unchecked int overflow.
      return ideTypeComponent * ideVersionComponent ^
        productVersionComponent ^
        appNameCpmponent * productNameComponent ^
        buildTypeComponent ^
        331865858; // seed
    }
    #endregion

    #endregion


    /// <summary>
    /// Stored per user as the default value of the registry root; it also names the cache mutex.
    /// </summary>
    string productID_;

    private ShellInitParameters initParameters_;
    private CultureInfo localeInfo_; // локаль поддерживаемая куксом. С этой локалью будут работать сервисы.
    /// <summary>
    /// Null until GetService first runs RegisterObjectsWithGuid.
    /// </summary>
    Hashtable objectsGuid_ = null;
    Common.CommandTargetHelper commandTargetHelper_;
    /// <summary>
    /// Created lazily by TemporaryDirectory and deleted by Dispose.
    /// </summary>
    string tempDir_ = null;
    private Mutex productLocker_;
    IdeClosingEventHandler ideClosing_;
    ModulesUnloadingEventHandler modulesUnloading_;

    public string ApplicationName { get { return initParameters_.ApplicationName; } }
    public IdeType IdeType { get { return initParameters_.IdeType; } }
    public Version IdeVersion { get { return initParameters_.IdeVersion; } }
    public string IdeEdition { get { return initParameters_.IdeEdition; } }
    /// <summary>
    /// Cache file paths are combined from this property on every call, so a derived shell that sets
    /// it changes where the next cache read or write happens.
    /// </summary>
    public string ConfigFolder { get { return ConfigFolder_; } protected set { ConfigFolder_ = value; } }
    public string CommonConfigFolder { get { return CommonConfigFolder_; } }
    public IProductInfo ProductInfo { get { return initParameters_.ProductInfo; } }
    public CultureInfo LocaleInfo
    {
      get { return localeInfo_; }
      set
      {
        if (value != localeInfo_)
          localeInfo_ = value;
      }
    }

    public string TemporaryDirectory
    {
      get
      {
        // A new path is generated and created when none exists yet or when the directory has been
        // removed since.
        if (string.IsNullOrEmpty(tempDir_) || !Directory.Exists(tempDir_))
        {
          tempDir_ = FileUtils.GenerateTempDirectoryPath();
          Directory.CreateDirectory(tempDir_);
        }
        return tempDir_;
      }
    }

    public event IdeClosingEventHandler IdeClosing
    {
      // The handler is combined into or removed from the backing delegate, and the result is
      // stored with Interlocked.Exchange; OnIdeClosing and OnBeforeIdeClosed raise the two events.
      add { System.Threading.Interlocked.Exchange(ref ideClosing_, (IdeClosingEventHandler) Delegate.Combine(ideClosing_, value)); }
      remove { System.Threading.Interlocked.Exchange(ref ideClosing_, (IdeClosingEventHandler) Delegate.Remove(ideClosing_, value)); }
    }

    public event ModulesUnloadingEventHandler ModulesUnloading
    {
      add { System.Threading.Interlocked.Exchange(ref modulesUnloading_, (ModulesUnloadingEventHandler) Delegate.Combine(modulesUnloading_, value)); }
      remove { System.Threading.Interlocked.Exchange(ref modulesUnloading_, (ModulesUnloadingEventHandler) Delegate.Remove(modulesUnloading_, value)); }
    }

    /// <summary>
    /// Function GetRegistryRoot builds key which refers to the registry of concrete IDE.
    /// </summary>
    public virtual string GetRegistryRoot(RegistryHive registryHive)
    {
      // Returns the same root for every hive; overrides can return a different root per hive.
      return initParameters_.RegistryRoot;
    }

    #region IShell Members

    public virtual void Attach()
    {
    }

    public virtual void Detach()
    {
    }

    /// <summary>
    /// Создаёт toolwindow
    /// </summary>
    /// <remarks>
    /// Данный метод предусмотрен для того, чтобы добавить необходимое поведение на core services
    /// </remarks>
    public virtual IToolWindowControl CreateToolWindowControl(Guid windowId)
    {
      // Returns null when no creator is registered for windowId or the created object is not an
      // IToolWindowControl.
      return GetService(windowId) as IToolWindowControl;
    }

    /// <summary>
    /// Настраивает Shell под конкретную версию IDE.
    /// </summary>
    public virtual void SetupUI()
    {
    }

    /// <summary>
    /// Метод создаёт объект для конкретной версии куска, например. локальное меню. 
    /// Может использоваться только после того как произойдёт Start у продукта.
    /// Если модуль не создает запрошенный id, то reutrn null.
    /// </summary>
    public virtual object GetService(Guid serviceId)
    {
      // The table is built on the first call; each call then runs the creator again, and the
      // creators shown construct a new object each time. Unknown ids give null.
      if (objectsGuid_ == null)
        RegisterObjectsWithGuid();
      ObjectCreator creator = objectsGuid_[serviceId] as ObjectCreator;
      if (creator != null)
        return creator();
      return null;
    }

    /// <summary>
    /// Создает группу опций по строковому ID
    /// </summary>
    public virtual IOptionGroup CreateOptionGroup(string id)
    {
      return null;
    }

    /// <summary>
    /// Создаёт страницу с опциями по строковому ID
    /// </summary>
    /// <param name="id">Строковой ID страницы</param>
    public virtual IOptionPage CreateOptionPage(string id)
    {
      return null;
    }

    public String ShortcutContext
    {
      get { return String.Empty; }
    }

    public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
    {
      // Command registration, update, invocation and filters are all delegated to the shared
      // CommandTargetHelper.
      commandTargetHelper_.RegisterCommandHandlers(commandName, commandGroup, invoke, update);
    }

    public CommandStatus UpdateCommand(ICommand command, object instance)
    {
      return commandTargetHelper_.UpdateCommand(command, instance);
    }

    public CommandStatus InvokeCommand(ICommand command, object instance)
    {
      return commandTargetHelper_.InvokeCommand(command, instance);
    }

    public void AddCommandsFilter(ICommandTarget target)
    {
      commandTargetHelper_.AddCommandsFilter(target);
    }
    public void RemoveCommandsFilter(ICommandTarget target)
    {
      commandTargetHelper_.RemoveCommandsFilter(target);
    }

    #endregion

    private void UnhandledSyncInvokeError(object sender, SyncInvokeCompleteEventArgs e)
    {
      // Errors raised through SyncInvoke are forwarded with their original sender.
      ServiceManager.HandleException(sender, e.Exception);
    }

    #region IDisposable Members

    public virtual void Dispose()
    {
      // The temporary directory is removed only if it was ever requested.
      if (!string.IsNullOrEmpty(tempDir_))
        FileUtils.DeleteTemporaryDirectory(tempDir_);

      // The module manager and the error report service are obtained before UnloadAllServices
      // runs.
      ModuleLoaderBase moduleManager = ServiceManager.Modules as ModuleLoaderBase;
      UnhandledExceptionBaseHelper errorReportService = ServiceManager.GetService<IErrorReportService>() as UnhandledExceptionBaseHelper;

      // it's time to unload all
      ServiceManager.UnloadAllServices(true);

      if (moduleManager != null)
        moduleManager.UnloadAllModules();

      Tracer.Close();
      // The error report service is terminated after the tracer is closed.
      errorReportService.Terminate();

      if (ServiceManager.SyncInvoke != null)
      {
        ((IDisposable) ServiceManager.SyncInvoke).Dispose();
        // Setting SyncInvoke to null lets a later InitializeCoreSettings create a new instance.
        ServiceManager.SyncInvoke = null;
      }
    }

    #endregion
  }

  public class UpdateOptionGroup : SimpleOptionGroup
  {
    /// <summary>
    /// Appended to the shell's CurrentUser registry root.
    /// </summary>
    const string OptionsRegKey = @"\Updates";

    public UpdateOptionGroup()
    {
      this.AddOption("LastCheckUpdates", string.Empty);
      this.AddOption("ProductUserLogin", string.Empty);
      this.AddOption("ProductUserPassword", string.Empty);
      this.AddOption("ProductSaveLoginInfo", false);
      this.AddOption("ProductSaveInstallation", false);
      this.AddOption("ProductJustDownload", false);
      this.AddOption("ProductUpdatePath", string.Empty);
      this.AddOption("DownloadedProductVersion", string.Empty);
      this.AddOption("IsRegisteredProduct", false);
      // The update folder defaults to the user's Personal folder; the other options default to
      // empty strings or false, except CanAutoUpdate, which defaults to true.
      this.AddOption("ProductUpdateFolder", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
      this.AddOption("CanAutoUpdate", true);
    }

    public static void SaveUpdateOptions(UpdateOptionGroup options)
    {
      // Opened writable; if the key is missing it is created, otherwise all of its values are
      // deleted so that no old value outlives the save. Subkeys are left untouched.
      RegistryKey updKey = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + OptionsRegKey, true);
      if (updKey == null)
        updKey = Registry.CurrentUser.CreateSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + OptionsRegKey);
      else
      {
        // clearing registry
        foreach (string oldValName in updKey.GetValueNames())
          updKey.DeleteValue(oldValName, false);
      }
      if (updKey != null)
      {
        try
        {
          // The key is closed even if Save throws.
          options.Save(updKey);
        }
        finally
        {
          updKey.Close();
        }
      }
    }

    public static UpdateOptionGroup LoadUpdateOptions()
    {
      // When the key is absent, the defaults from the constructor are returned; otherwise the
      // stored values are loaded onto them.
      UpdateOptionGroup opts = new UpdateOptionGroup();
      RegistryKey updKey = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + OptionsRegKey);
      if (updKey != null)
      {
        try
        {
          opts.Load(updKey);
        }
        finally
        {
          updKey.Close();
        }
      }
      return opts;
    }
  }
}
