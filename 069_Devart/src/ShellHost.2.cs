/*
 * Hosts the IDE shell: it reads a per-user instance id and the service-to-module map from the
 * registry, registers core services and command handlers, and opens, saves and closes files and
 * projects. A UI cache file persists the state of services that implement ICacheable. SaveUiCache
 * writes one entry per service, TryLoadUiCache reads the entries back into cacheStreams, and each
 * entry is handed to its service once, either right away if the service is already loaded or later
 * through OnServiceCreated. Commands go through commandRouter. The static handlers find the active
 * document, window or project through ServiceManager each time they run.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using DevExpress.XtraBars;
using Devart.Shell;
using Devart.Ole.UndoManager;

[Guid("011FC400-086D-48e2-A9C1-C015EA7FD660")]
public partial class ShellHost : IShell, IService, IModule, ICommandTarget, IFilterCommands, IOptionProvider, IDisposable, IUIShell
{
	/// <summary>
	/// Set in Initialize to a folder under the user's application-data directory, then read through
	/// IShell.ConfigFolder.
	/// </summary>
	private string configFolder;
	private ShellSettings settings;
	/// <summary>
	/// Maps a service GUID to the cached payload read for that service. An entry is removed once
	/// LoadServiceFromCache hands it over, and all entries are dropped by ClearCacheStreams when a
	/// load fails.
	/// </summary>
	private Hashtable cacheStreams;
	/// <summary>
	/// Built lazily by RegisterServiceFactories on the first GetService or CreateToolWindowControl
	/// call. It maps a GUID to a ServiceFactory delegate.
	/// </summary>
	private Hashtable serviceFactories;
	/// <summary>
	/// Created on first read of IShell.TemporaryDirectory and recreated if it has disappeared.
	/// Dispose passes it to TempPathHelper.e.
	/// </summary>
	private string temporaryDirectory;
	private CultureInfo culture;
	private CommandRouter commandRouter;
	/// <summary>
	/// Read from the default value of the bf() subkey under HKEY_CURRENT_USER. If that subkey does
	/// not exist and no exception occurs, it stays null.
	/// </summary>
	private string instanceId;
	private IdeClosingEventHandler ideClosingHandler;
	private ModulesUnloadingEventHandler modulesUnloadingHandler;

	public ShellHost(ShellSettings shellSettings)
	{
		// The cache table must exist before Initialize runs, because services created during
		// start-up are fed from it through OnServiceCreated.
		cacheStreams = new Hashtable();
		settings = shellSettings;
		culture = CultureInfo.GetCultureInfo("en-us");
		commandRouter = new CommandRouter();
		RegistryKey key = null;
		try
		{
			instanceId = null;
			// The key is opened read-only first. It is reopened writable only when a new id has to
			// be stored.
			key = Registry.CurrentUser.OpenSubKey(bf(), false);
			if (key != null)
			{
				instanceId = key.GetValue(null) as string;
				if (string.IsNullOrEmpty(instanceId))
				{
					// The "N" format gives 32 hex digits with no hyphens. The new value is written
					// back so later runs reuse the same id.
					instanceId = Guid.NewGuid().ToString("N");
					key.Close();
					// The reassigned key replaces the read-only one, so the finally block closes
					// the writable key and no handle leaks.
					key = Registry.CurrentUser.OpenSubKey(bf(), true);
					key.SetValue(null, instanceId);
				}
			}
		}
		catch
		{
			// On any registry failure, an id that was already read is kept. Otherwise a fresh
			// in-memory id is used that is not persisted.
			if (string.IsNullOrEmpty(instanceId))
				instanceId = Guid.NewGuid().ToString("N");
		}
		finally
		{
			if (key != null)
				key.Close();
		}
	}

	internal string GetInstanceId()
	{
		// Returns null when the registry subkey was missing at construction time.
		return instanceId;
	}


	public virtual void Initialize()
	{
		// Reports int.MaxValue bytes of unmanaged memory pressure to the garbage collector.
		GC.AddMemoryPressure(int.MaxValue);
		// Runs first so that a missing services key aborts start-up with a MessageException before
		// any folder is created or any service is registered.
		LoadRegisteredServices();
		// Passes whether the host IDE type is anything other than Visual Studio.
		ErrorReporting.a(settings.e != IdeType.VisualStudio);
		ErrorReporting.f().AddErrorHandler(new ErrorHandlerAdapter(this));
		configFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), settings.c);
		if (!Directory.Exists(configFolder))
			Directory.CreateDirectory(configFolder);
		ErrorLogger.c();
		// The subscription is made before RegisterServices and OnStarted, so every service created
		// from here on receives its cached data through OnServiceCreated.
		ServiceManager.ServiceCreated += OnServiceCreated;
		RegisterServices();
		OnStarted();
	}

	/// <summary>
	/// Installs a SyncInvokeService only if none is set, so an existing instance is kept. Every
	/// call adds one more UnhandledError subscription, so calling it twice reports each error
	/// twice.
	/// </summary>
	public virtual void ConfigureSyncInvoke()
	{
		if (ServiceManager.SyncInvoke == null)
			ServiceManager.SyncInvoke = new SyncInvokeService();
		ServiceManager.SyncInvoke.UnhandledError += OnSyncInvokeUnhandledError;
	}


	protected virtual string GetOpenDialogCaption()
	{
		return null;
	}


	/// <summary>
	/// Registers this object under both the IShell and IUIShell GUIDs and records it as the module
	/// instance for ShellHost's GUID. ResetServices calls it again after clearing all services, so
	/// an override must be safe to run more than once.
	/// </summary>
	protected virtual void RegisterServices()
	{
		ServiceManager.AddService(typeof(IShell).GUID, this);
		ServiceManager.AddService(typeof(IUIShell).GUID, this);
		ServiceManager.AddService(typeof(IGlobalsService).GUID, new GlobalsService());
		ServiceManager.AddService(typeof(IModuleManager).GUID, CreateModuleManager());
		ServiceManager.AddService(typeof(IErrorReportService).GUID, ErrorReporting.f());
		ServiceManager.Modules.SetModuleInstance(typeof(ShellHost).GUID, this);
	}

	protected virtual void OnStarted()
	{}

	/// <summary>
	/// The ModuleManager is fetched before RemoveAllServices and then has e() called on it. The
	/// core services are then registered again, so the shell stays reachable after a reset.
	/// </summary>
	protected virtual void ResetServices()
	{
		ModuleManager modules = (ModuleManager)ServiceManager.Modules;
		ServiceManager.RemoveAllServices();
		modules.e();
		RegisterServices();
	}


	/// <summary>
	/// Every handler receives the same cancel variable by reference, in subscription order. A later
	/// handler can therefore overwrite a true set by an earlier one, and only the final value is
	/// returned.
	/// </summary>
	protected virtual bool RaiseIdeClosing()
	{
		bool cancel = false;
		if (ideClosingHandler != null)
			ideClosingHandler(ref cancel);
		return cancel;
	}

	protected virtual void RaiseModulesUnloading()
	{
		if (modulesUnloadingHandler != null)
			modulesUnloadingHandler();
	}


	/// <summary>
	/// Both conditions must hold. For example, a Community build whose product implements
	/// ILaysenseInfo but is not activated returns false. The same build with a product that lacks
	/// ILaysenseInfo returns true.
	/// </summary>
	protected internal virtual bool IsProductLicensed(IProductInfo productInfo)
	{
		ILaysenseInfo laysenseInfo = productInfo as ILaysenseInfo;
		return (a2().BuildType == BuildType.Professional || a2().BuildType == BuildType.Community) && (laysenseInfo == null || laysenseInfo.LaysenseStatus == LaysenseStatus.LaysenseIsActivated);
	}


	/// <summary>
	/// Reads HKEY_LOCAL_MACHINE under bf() + "Services". Each subkey is named by a service GUID and
	/// holds a "Module" value with the GUID of the module that provides the service. A missing or
	/// unreadable root key stops start-up. Problems with single entries are logged and that entry
	/// is skipped.
	/// </summary>
	private void LoadRegisteredServices()
	{
		RegistryKey servicesKey = null;
		try
		{
			servicesKey = Registry.LocalMachine.OpenSubKey(bf() + "Services", false);
		}
		catch (Exception ex)
		{
			ErrorLogger.a(ex);
		}
		// Covers both an absent key (OpenSubKey returns null) and an exception caught above.
		if (servicesKey == null)
			throw new MessageException(ErrorsRes.AppStartupFailed);
		string[] subKeyNames = null;
		try
		{
			subKeyNames = servicesKey.GetSubKeyNames();
		}
		catch (Exception ex)
		{
			ErrorLogger.a(ex);
		}
		try
		{
			if (subKeyNames != null)
			{
				foreach (string subKeyName in subKeyNames)
				{
					Guid serviceId = Guid.Empty;
					try
					{
						// A subkey name that is not a GUID is logged and skipped. It does not stop
						// the remaining entries.
						serviceId = new Guid(subKeyName);
					}
					catch (Exception ex)
					{
						ErrorLogger.a(ex);
						continue;
					}
					RegistryKey serviceKey = null;
					try
					{
						serviceKey = servicesKey.OpenSubKey(subKeyName, false);
					}
					catch (Exception ex)
					{
						ErrorLogger.a(ex);
					}
					if (serviceKey != null)
					{
						try
						{
							// A missing "Module" value reaches the Guid constructor as null and
							// throws. That exception is logged by the catch below, so the service
							// is not registered.
							Guid moduleId = new Guid(serviceKey.GetValue("Module", null) as string);
							// An all-zero module GUID is skipped instead of being registered.
							if (moduleId != Guid.Empty)
								ServiceManager.RegisterService(serviceId, moduleId);
						}
						catch (Exception ex)
						{
							ErrorLogger.a(ex);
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
			// Runs even if the loop throws, so the root services key is always released once it
			// was opened.
			servicesKey.Close();
		}
	}

	/// <summary>
	/// Each factory creates its object on demand. Most return a new instance on every call, while
	/// the IPopupService entry returns the existing ICommandBarService. Derived classes can add
	/// entries by overriding this method and calling RegisterServiceFactory.
	/// </summary>
	protected virtual void RegisterServiceFactories()
	{
		serviceFactories = new Hashtable();
		RegisterServiceFactory(typeof(IAsyncOperationService).GUID, CreateAsyncOperationService);
		RegisterServiceFactory(typeof(IImageRepository).GUID, CreateImageRepository);
		RegisterServiceFactory(typeof(IMessageService).GUID, CreateMessageService);
		RegisterServiceFactory(typeof(IWaitService).GUID, CreateWaitService);
		RegisterServiceFactory(typeof(IPopupService).GUID, GetPopupService);
		RegisterServiceFactory(typeof(ILanguagesSupplierService).GUID, CreateLanguagesSupplierService);
	}


	protected void RegisterServiceFactory(Guid serviceId, ServiceFactory factory)
	{
		// Indexer assignment replaces any factory already stored for the same GUID instead of
		// throwing.
		serviceFactories[serviceId] = factory;
	}


	protected virtual object CreateModuleManager()
	{
		return new ModuleManager();
	}


	private object CreateAsyncOperationService()
	{
		return new AsyncOperationService();
	}

	private object CreateImageRepository()
	{
		return ImageRepositoryFactory.c();
	}

	private object CreateMessageService()
	{
		return new MessageService();
	}

	private object CreateWaitService()
	{
		return new WaitService();
	}

	private object GetPopupService()
	{
		return ServiceManager.GetService(typeof(ICommandBarService));
	}

	private object CreateLanguagesSupplierService()
	{
		return new LanguagesSupplierService();
	}


	/// <summary>
	/// When the file exists it is deleted, and OpenWrite then creates a new one. When it does not
	/// exist, an empty file is created first. In both cases writing starts from an empty file.
	/// </summary>
	private FileStream CreateCacheFileForWrite()
	{
		string path = Path.Combine(a8(), "uicache.dat");
		if (File.Exists(path))
			File.Delete(path);
		else
			File.Create(path).Close();
		return File.OpenWrite(path);
	}

	private FileStream OpenCacheFileForRead()
	{
		string path = Path.Combine(a8(), "uicache.dat");
		if (File.Exists(path))
			return File.OpenRead(path);
		// A missing cache file gives null, which TryLoadUiCache treats as a failed load.
		return null;
	}


	/// <summary>
	/// Tries the cache once. On failure or exception it discards the partial entries, has every
	/// loaded ICacheable service drop its loaded data, rewrites the cache from the current services
	/// with a reset, and tries again. An exception on the retry becomes a start-up
	/// MessageException. A retry that just returns false leaves the cache empty and does not throw.
	/// </summary>
	protected void LoadUiCache()
	{
		bool failed = false;
		try
		{
			failed = !TryLoadUiCache();
		}
		catch (Exception ex)
		{
			ErrorLogger.a(ex);
			failed = true;
		}
		finally
		{
			// Partial entries from a rejected file must not reach services, so they are dropped
			// before the rebuild.
			if (failed)
				ClearCacheStreams();
		}
		if (failed)
		{
			foreach (Guid serviceId in ServiceManager.ListServices())
			{
				if (ServiceManager.IsServiceLoaded(serviceId))
				{
					ICacheable cacheable = ServiceManager.GetService(serviceId) as ICacheable;
					if (cacheable != null)
						cacheable.DiscardLoadedData();
				}
			}
			// Passing true makes SaveUiCache call ResetServices afterwards, so services are
			// recreated and can be fed from the fresh file on the second attempt.
			SaveUiCache(true);
			GC.Collect();
			try
			{
				failed = !TryLoadUiCache();
			}
			catch (Exception ex)
			{
				failed = true;
				ErrorLogger.a(ex);
				throw new MessageException(ErrorsRes.AppStartupFailed, ex);
			}
			finally
			{
				if (failed)
					ClearCacheStreams();
			}
		}
	}

	/// <summary>
	/// Returns false without loading anything into services if the file is missing, a header field
	/// differs from its expected constant, the hash differs from ComputeCacheHash, or the trailing
	/// value is missing or wrong. Entries are read before the trailer is checked, so a false result
	/// can leave cacheStreams partly filled. The caller clears them.
	/// </summary>
	private bool TryLoadUiCache()
	{
		FileStream stream = OpenCacheFileForRead();
		if (stream == null)
			return false;
		try
		{
			CacheHeader header = (CacheHeader)ad.a(stream, typeof(CacheHeader));
			// Both header fields must match the constants SaveUiCache writes. Any other file is
			// rejected.
			if (header.a != 1178814805)
				return false;
			if (header.b != 261)
				return false;
			// The stored hash must equal the one computed now. After a version or build change the
			// whole cache is rejected and rebuilt.
			if (ad.e(stream) != ComputeCacheHash())
				return false;
			int entrySize = Marshal.SizeOf(typeof(CacheEntryHeader));
			// Reads entries only while more than one entry header's worth of bytes remains. For
			// example, with an 8-byte header, position 92 and length 100, 92 + 8 < 100 fails, and
			// the rest is left for the trailer check.
			while (stream.Position + entrySize < stream.Length)
			{
				CacheEntryHeader entry = (CacheEntryHeader)ad.a(stream, typeof(CacheEntryHeader));
				// If a GUID occurs twice, the later payload replaces the earlier one.
				cacheStreams[entry.a] = ad.h(stream);
			}
			// A stream that ends right after the entries has no trailer and is treated as
			// truncated.
			if (stream.Position >= stream.Length)
				return false;
			if (ad.e(stream) != 639968291)
				return false;
			// Only services that already exist are fed here. Services created later get their
			// entry through OnServiceCreated.
			foreach (Guid serviceId in ServiceManager.ListLoadedServices())
				LoadServiceFromCache(serviceId, ServiceManager.GetService(serviceId));
		}
		finally
		{
			if (stream != null)
				stream.Close();
		}
		return true;
	}

	/// <summary>
	/// Disposes every remaining payload first and then empties the table. The table is not modified
	/// during the enumeration.
	/// </summary>
	private void ClearCacheStreams()
	{
		foreach (Guid serviceId in cacheStreams.Keys)
		{
			MemoryStream data = cacheStreams[serviceId] as MemoryStream;
			if (data != null)
			{
				data.Close();
				data.Dispose();
			}
		}
		cacheStreams.Clear();
	}


	/// <summary>
	/// Writes, in order: the two-constant header, the ComputeCacheHash value, one entry header plus
	/// payload for each service that TryGetService returns as ICacheable, and a trailing constant.
	/// TryLoadUiCache reads the file in the same order. If reset is true, ResetServices runs in the
	/// finally block, even when writing fails.
	/// </summary>
	protected void SaveUiCache(bool reset)
	{
		ModuleManager modules = (ModuleManager)ServiceManager.Modules;
		FileStream stream = null;
		try
		{
			// Called on the module manager before the file is recreated.
			modules.b();
			stream = CreateCacheFileForWrite();
			CacheHeader header = new CacheHeader(1178814805, 261);
			ad.a(stream, (object)header);
			ad.a(stream, ComputeCacheHash());
			foreach (Guid serviceId in ServiceManager.ListServices())
			{
				ICacheable cacheable = ServiceManager.TryGetService(serviceId) as ICacheable;
				if (cacheable != null)
				{
					MemoryStream data = new MemoryStream();
					try
					{
						// If one service fails to serialize, it is logged and left out. The others
						// are still written and the file stays readable.
						cacheable.SaveToCache(data);
					}
					catch (Exception ex)
					{
						ErrorLogger.a(ex);
						continue;
					}
					// The entry header carries the service GUID and the payload length, taken
					// after SaveToCache has filled the stream.
					CacheEntryHeader entry = new CacheEntryHeader(serviceId, (int)data.Length);
					ad.a(stream, (object)entry);
					ad.a(stream, (Stream)data);
					data.Close();
				}
			}
			ad.a(stream, 639968291);
			stream.Close();
		}
		finally
		{
			if (stream != null)
				stream.Close();
			if (reset)
				ResetServices();
		}
	}

	/// <summary>
	/// Hands a service its cached payload at most once. The payload is disposed and removed even
	/// when LoadFromCache throws, and the exception goes to ServiceManager.HandleException. A
	/// service created again later therefore gets no cached data.
	/// </summary>
	private void LoadServiceFromCache(Guid serviceId, object service)
	{
		if (service is ICacheable)
		{
			MemoryStream data = cacheStreams[serviceId] as MemoryStream;
			if (data != null)
			{
				try
				{
					((ICacheable)service).LoadFromCache(data);
				}
				catch (Exception ex)
				{
					ServiceManager.HandleException(this, ex);
				}
				finally
				{
					data.Close();
					data.Dispose();
					cacheStreams.Remove(serviceId);
				}
			}
		}
	}


	/// <summary>
	/// Combines hashes of bi(), the major and minor parts of a0(), a4(), the product version string
	/// (empty if null) and the build type. Multiplication binds tighter than XOR, so the result is
	/// (t*v) ^ (x*p) ^ b ^ constant, and overflow wraps in the default unchecked context. For
	/// example, t=3, v=5, x=2, p=7, b=1 gives 15 ^ 14 ^ 1 = 0, so the result equals the constant.
	/// </summary>
	protected virtual int ComputeCacheHash()
	{
		int typeHash = bi().ToString().GetHashCode();
		// Only Major and Minor are hashed, so a change to the build or revision number alone does
		// not invalidate the cache.
		int versionHash = (new Version(a0().Major, a0().Minor)).GetHashCode();
		int valueHash = a4().GetHashCode();
		int productVersionHash = (a2().GetString(ProductInfoString.Version) ?? string.Empty).GetHashCode();
		int buildTypeHash = a2().BuildType.ToString().GetHashCode();
		return typeHash * versionHash ^ valueHash * productVersionHash ^ buildTypeHash ^ 331865858;
	}

	string IShell.ApplicationName
	{
		get
		{
			return settings.b;
		}
	}

	IdeType IShell.IdeType
	{
		get
		{
			return settings.e;
		}
	}

	Version IShell.IdeVersion
	{
		get
		{
			return settings.f;
		}
	}

	string IShell.IdeEdition
	{
		get
		{
			return settings.g;
		}
	}

	string IShell.RegistryRoot
	{
		get
		{
			return settings.d;
		}
	}

	string IShell.ConfigFolder
	{
		get
		{
			return configFolder;
		}
	}

	IProductInfo IShell.ProductInfo
	{
		get
		{
			return settings.a;
		}
	}

	/// <summary>
	/// Always en-US, fixed in the constructor. Assigning to it throws NotSupportedException.
	/// </summary>
	CultureInfo IShell.LocaleInfo
	{
		get
		{
			return culture;
		}
		set
		{
			throw new NotSupportedException();
		}
	}

	string IShell.TemporaryDirectory
	{
		get
		{
			// The directory is also recreated when it was deleted from outside. A fresh path is
			// then taken from TempPathHelper.a, and later reads return that path.
			if (string.IsNullOrEmpty(temporaryDirectory) || !Directory.Exists(temporaryDirectory))
			{
				temporaryDirectory = TempPathHelper.a();
				Directory.CreateDirectory(temporaryDirectory);
			}
			return temporaryDirectory;
		}
	}


	event IdeClosingEventHandler IShell.IdeClosing
	{
		// Synchronized accessors lock on this instance, so concurrent subscribe and unsubscribe
		// calls cannot lose a handler.
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			ideClosingHandler += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			ideClosingHandler -= value;
		}
	}

	event ModulesUnloadingEventHandler IShell.ModulesUnloading
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			modulesUnloadingHandler += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			modulesUnloadingHandler -= value;
		}
	}

	public void Unload()
	{}


	public virtual void Attach()
	{}


	public virtual void Detach()
	{}


	/// <summary>
	/// Uses the same factory table as GetService. It returns null when no factory matches the id or
	/// when the created object is not an IToolWindowControl.
	/// </summary>
	public virtual IToolWindowControl CreateToolWindowControl(Guid windowId)
	{
		if (serviceFactories == null)
			RegisterServiceFactories();
		ServiceFactory factory = serviceFactories[windowId] as ServiceFactory;
		if (factory != null)
			return factory() as IToolWindowControl;
		return null;
	}


	/// <summary>
	/// The four GetService results are discarded. The calls request those services before the
	/// "Standard" command group is registered and its commands are added, and that group must exist
	/// before RegisterStandardCommands names it.
	/// </summary>
	public virtual void SetupUI()
	{
		ServiceManager.GetService(typeof(IOptionService));
		ServiceManager.GetService(typeof(IWindowService));
		ServiceManager.GetService(typeof(IOutputService));
		ServiceManager.GetService(typeof(IDocumentService));
		ServiceManager.Commands.RegisterCommandGroup("Standard", typeof(ShellHost).GUID);
		RegisterStandardCommands();
	}


	/// <summary>
	/// Returns null for an unknown id. For the "Create" factories, each call builds a new object
	/// instead of returning a shared one.
	/// </summary>
	public virtual object GetService(Guid serviceId)
	{
		if (serviceFactories == null)
			RegisterServiceFactories();
		ServiceFactory factory = serviceFactories[serviceId] as ServiceFactory;
		if (factory != null)
			return factory();
		return null;
	}


	public virtual IOptionGroup CreateOptionGroup(string name)
	{
		return null;
	}

	public virtual IOptionPage CreateOptionPage(string name)
	{
		return null;
	}


	/// <summary>
	/// An empty context means this target declares no shortcut scope of its own.
	/// </summary>
	string ICommandTarget.ShortcutContext
	{
		get
		{
			return string.Empty;
		}
	}
	/// <summary>
	/// This and the four members below only forward to commandRouter, which holds the handler table
	/// and the filter list.
	/// </summary>
	public void RegisterCommandHandlers(string commandName, string groupName, CommandHandler invokeHandler, CommandHandler updateHandler)
	{
		commandRouter.a(commandName, groupName, invokeHandler, updateHandler);
	}

	public CommandStatus UpdateCommand(ICommand command, object argument)
	{
		return commandRouter.b(command, argument);
	}

	public CommandStatus InvokeCommand(ICommand command, object argument)
	{
		return commandRouter.a(command, argument);
	}

	public void AddCommandsFilter(ICommandTarget filter)
	{
		commandRouter.b(filter);
	}

	public void RemoveCommandsFilter(ICommandTarget filter)
	{
		commandRouter.a(filter);
	}


	protected virtual void InitializeCommandHandlers()
	{
		RegisterStandardCommandHandlers();
	}

	/// <summary>
	/// Feeds the new service its cached entry first. When the image repository appears and a
	/// "BarManager" global already exists, that bar manager takes the repository's ImageList.
	/// </summary>
	protected virtual void OnServiceCreated(Guid serviceId, object service)
	{
		LoadServiceFromCache(serviceId, service);
		if (serviceId == typeof(IImageRepository).GUID && ServiceManager.Globals.GetVariableExists("BarManager"))
			SetBarManagerImages(service);
	}

	private void SetBarManagerImages(object imageRepository)
	{
		BarManager barManager = ServiceManager.Globals["BarManager"] as BarManager;
		barManager.Images = ((IImageRepository)imageRepository).ImageList;
	}

	private void OnSyncInvokeUnhandledError(object sender, SyncInvokeCompleteEventArgs e)
	{
		ServiceManager.HandleException(sender, e.Exception);
	}

	/// <summary>
	/// Order matters here. The ModuleManager is captured before RemoveAllServices and has e()
	/// called on it after. The logger and error reporting are shut down next. SyncInvoke is
	/// disposed and set to null, so a later ConfigureSyncInvoke creates a new one.
	/// </summary>
	public virtual void Dispose()
	{
		if (!string.IsNullOrEmpty(temporaryDirectory))
			TempPathHelper.e(temporaryDirectory);
		ModuleManager modules = ServiceManager.Modules as ModuleManager;
		ServiceManager.RemoveAllServices();
		if (modules != null)
			modules.e();
		ErrorLogger.a();
		ErrorReporting.c();
		if (ServiceManager.SyncInvoke != null)
		{
			((IDisposable)ServiceManager.SyncInvoke).Dispose();
			ServiceManager.SyncInvoke = null;
		}
	}


	/// <summary>
	/// Always reports NoVisualElements, and SetGuiMode always throws, so the mode can never change.
	/// </summary>
	GUIMode IUIShell.GUIMode
	{
		get
		{
			return GUIMode.NoVisualElements;
		}
	}

	public virtual void SetGuiMode(GUIMode mode)
	{
		throw new InvalidOperationException("The GUI mode changing is not allowed.");
	}


	/// <summary>
	/// When settings.h.e is set, the file is first offered to the project workspace. If the
	/// workspace does not take it, it is opened in an editor, and the result is true only if a
	/// window was returned.
	/// </summary>
	public bool OpenFile(string fileName, Encoding encoding)
	{
		if (settings.h.e)
		{
			IProjectWorkspace workspace = (IProjectWorkspace)ServiceManager.Projects;
			if (workspace != null && workspace.OpenProject(fileName))
				return true;
		}
		return OpenEditor(fileName, null, Guid.Empty, encoding, null, null) != null;
	}

	/// <summary>
	/// Returns true without reopening when the file is already an open project that is not new.
	/// Otherwise the open projects and documents are closed first, and a cancelled close returns
	/// false. A file that cannot be turned into a project shows an error and returns false.
	/// </summary>
	public bool OpenProject(string fileName)
	{
		if (!settings.h.e)
			return false;
		if (string.IsNullOrEmpty(fileName))
			return false;
		IProjectService projectService = ServiceManager.Projects;
		if (projectService == null)
			return false;
		IProject project = projectService.Projects[fileName];
		if (project != null && !project.IsNew)
			return true;
		if (!CloseProject(null, SaveOptions.None))
			return false;
		project = projectService.CreateProject(Guid.Empty, fileName, false);
		if (project == null)
		{
			ServiceManager.Messages.ShowError(null, string.Format(CultureInfo.CurrentCulture, ShellSR.FileCouldNotBeOpenedAsProject, fileName));
			return false;
		}
		return OpenWorkspaceProject(project);
	}

	/// <summary>
	/// Returns true when the project is already open. Otherwise it closes everything first and adds
	/// the project, returning false when the close is cancelled or when the feature flag, the
	/// project or the workspace is missing.
	/// </summary>
	public bool OpenWorkspaceProject(IProject project)
	{
		if (!settings.h.e)
			return false;
		if (project == null)
			return false;
		IProjectWorkspace workspace = (IProjectWorkspace)ServiceManager.Projects;
		if (workspace == null)
			return false;
		if (workspace.IsProjectOpened(project))
			return true;
		if (!CloseProject(null, SaveOptions.None))
			return false;
		return workspace.AddProject(project);
	}

	bool IUIShell.OpenProject(IProject project)
	{
		return OpenWorkspaceProject(project);
	}


	/// <summary>
	/// Refuses a file that is open as a project, showing a message and returning null. Otherwise it
	/// gets the document from the document manager, which may change viewName through the ref
	/// argument. A new window is created when the document has none. An existing window is switched
	/// to the named view. The window is then activated.
	/// </summary>
	public IDocumentWindow OpenEditor(string fileName, string viewName, Guid editorId, Encoding encoding, IHierarchy hierarchy, INode node)
	{
		DocumentManager documentManager = ServiceManager.Documents as DocumentManager;
		if (documentManager == null)
			return null;
		IProjectService projectService = ServiceManager.Projects;
		if (projectService != null && projectService.Projects[fileName] != null)
		{
			ServiceManager.Messages.ShowCustomMessage(null, string.Format(CultureInfo.CurrentCulture, ShellSR.FileOpenedAsProject, fileName), null, new string[] {GlossaryRes.OkButton}, 0, 0, MessageBoxIcon.Asterisk);
			return null;
		}
		IDocument document = documentManager.a(fileName, ref viewName, editorId, false, encoding, hierarchy, node, false);
		if (document == null)
			return null;
		IDocumentWindow window = document.Window;
		if (window == null)
			window = ServiceManager.Windows.CreateDocumentWindow(document);
		else
		{
			if (!string.IsNullOrEmpty(viewName))
			{
				// The logical view name is mapped to a physical view. A name that maps to no view
				// throws ArgumentException instead of leaving the current view active.
				IDocumentView view = document.Views[document.MapLogicalView(viewName)];
				if (view == null)
					throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Invalid argument \"{0}\" in method \"{1}\".", "viewName", "OpenEditor"));
				window.ActiveView = view;
			}
		}
		((IWindow)window).Activate();
		return window;
	}


	/// <summary>
	/// With a project, only that project and the documents whose Hierarchy is that project (and
	/// whose Item is set) are saved. With null, every open project is saved when settings.h.e
	/// allows, and every document is saved. The collected list is then passed to documents.a in a
	/// single call.
	/// </summary>
	public bool SaveProject(IProject project, SaveOptions options)
	{
		DocumentService documents = (DocumentService)ServiceManager.Documents;
		ArrayList items = new ArrayList();
		IProjectService projectService = settings.h.e? ServiceManager.Projects: null;
		if (project != null)
			items.Add(new SaveItem(project, options, null));
		else
		{
			if (projectService != null)
			{
				foreach (IProject openProject in projectService.Projects)
					items.Add(new SaveItem(openProject, options, null));
			}
		}
		foreach (IDocument document in documents)
		{
			if (project == null || document.Item != null && document.Hierarchy == project)
				items.Add(new SaveItem(document, options, null));
		}
		return documents.a((IList)items, options, false, false);
	}

	/// <summary>
	/// The project argument is overwritten with null, so every open project and every document are
	/// collected whatever is passed in. Without a document service it returns true. A
	/// RemoveProject(null) that returns false aborts the close. The closing call to documents.a
	/// passes true for both flags, where SaveProject passes false.
	/// </summary>
	public bool CloseProject(IProject project, SaveOptions options)
	{
		project = null;
		DocumentService documents = (DocumentService)ServiceManager.TryGetService<IDocumentService>();
		ArrayList items = new ArrayList();
		if (documents == null)
		{
			if (project == null)
				return true;
			throw new InvalidOperationException("Document service is not initialized.");
		}
		IProjectWorkspace workspace = null;
		// The project service is used only if it is already loaded. Closing therefore never
		// creates it.
		if (settings.h.e && ServiceManager.IsServiceLoaded(typeof(IProjectService)))
			workspace = (IProjectWorkspace)ServiceManager.Projects;
		if (workspace != null)
		{
			if (!workspace.RemoveProject(null))
				return false;
			if (project != null)
				items.Add(new SaveItem(project, options, null));
			else
			{
				foreach (IProject openProject in ((IProjectService)workspace).Projects)
					items.Add(new SaveItem(openProject, options, null));
			}
		}
		foreach (IDocument document in documents)
		{
			if (project == null || document.Item != null && document.Hierarchy == project)
				items.Add(new SaveItem(document, options, null));
		}
		return documents.a((IList)items, options, true, true);
	}


	/// <summary>
	/// Packs the templates, project and node into the form data, lets ConfigureNewItemForm adjust
	/// it, and returns the result of NewItemDialogHelper.a.
	/// </summary>
	public bool ShowNewItemDialog(string[] templates, IProject project, INode node)
	{
		NewItemFormData data = new NewItemFormData();
		data.a = templates;
		data.b = project;
		data.c = node;
		ConfigureNewItemForm(ref data);
		return NewItemDialogHelper.a(ref data);
	}

	/// <summary>
	/// With a project, the caption is formatted with the project's name, the button text is Add, k
	/// is false and the au template set is used. Without a project, the new-file caption, the
	/// Create button, k set to true and the at template set are used.
	/// </summary>
	protected virtual void ConfigureNewItemForm(ref NewItemFormData data)
	{
		if (data.b != null)
		{
			data.d = string.Format(CultureInfo.CurrentCulture, ShellSR.NewItemForm_TextProject, data.b.Name);
			data.h = GlossaryRes.AddButton;
			data.k = false;
			data.n = NewItemTemplates.au;
		}
		else
		{
			data.d = ShellSR.NewFileForm_Text;
			data.h = GlossaryRes.CreateButton;
			data.k = true;
			data.n = NewItemTemplates.at;
		}
	}


	/// <summary>
	/// Returns null when there is no DocumentService or the dialog is not confirmed with OK. On OK
	/// it returns the trimmed file names and sets encoding from the dialog.
	/// </summary>
	public string[] SelectDocumentFilesViaOpenDialog(string initialDirectory, out Encoding encoding)
	{
		string[] fileNames = null;
		encoding = null;
		DocumentService documents = ServiceManager.Documents as DocumentService;
		if (documents != null)
		{
			OpenFileDialogHelper dialog = new OpenFileDialogHelper();
			dialog.a(OpenFileDialogMode.Multiselect);
			dialog.h(((DocumentManager)documents).a(FilterUsages.OpenDialog));
			dialog.a(1);
			dialog.b(true);
			dialog.f(true);
			// When initialDirectory is null, the value from documents.h() is used instead.
			dialog.d(initialDirectory ?? documents.h());
			string caption = GetOpenDialogCaption();
			if (string.IsNullOrEmpty(caption))
				caption = ShellSR.OpenFileDialogCaption;
			dialog.f(caption);
			DialogResult result;
			IWindowService windowService = ServiceManager.TryGetService<IWindowService>();
			// Modal mode is entered before the dialog and left in finally, so an exception inside
			// the dialog cannot leave the window service in modal mode.
			if (windowService != null)
				windowService.EnterModalMode(IntPtr.Zero);
			try
			{
				result = dialog.a(windowService != null ? windowService.DialogOwner : ServiceManager.MainWindow);
			}
			finally
			{
				if (windowService != null)
					windowService.LeaveModalMode();
			}
			if (result == DialogResult.OK)
			{
				encoding = dialog.p();
				int count = dialog.i().Length;
				fileNames = new string[count];
				for (int index = 0; index < count; index++)
					fileNames[index] = dialog.i()[index].Trim();
				// The directory of the first selected file is passed to documents.c.
				documents.c(Path.GetDirectoryName(fileNames[0]));
			}
		}
		return fileNames;
	}


	/// <summary>
	/// Adds the "Standard" commands and the plain-text editor popup. Each settings.h flag that
	/// gates a command here also gates its handler in RegisterStandardCommandHandlers, so the two
	/// methods must change together. settings.i.i only chooses between two texts for NewFile.
	/// </summary>
	protected void RegisterStandardCommands()
	{
		ICommandService commands = ServiceManager.Commands;
		ICommandBarService commandBars = ServiceManager.CommandBars;
		if (settings.i.i)
			commands.AddCommand("NewFile", "Standard", "File", ShellSR.NewFileCmdText, ShellSR.NewFileCmdTooltip, 43, CommandBehaviour.None);
		else
			commands.AddCommand("NewFile", "Standard", "File", ShellSR.NewFileCmdText2, ShellSR.NewFileCmdTooltip, 43, CommandBehaviour.None);
		commands.AddCommand("Open", "Standard", "File", ShellSR.OpenFileCmdText, ShellSR.OpenFileCmdTooltip, 1, CommandBehaviour.OmitSuspendLevel);
		commands.AddCommand("Close", "Standard", "File", ShellSR.FileCloseCmdText, ShellSR.FileCloseCmdTooltip, -1, CommandBehaviour.SkipDispatchingWhenSuspended);
		commands.AddCommand("Save", "Standard", "File", ShellSR.SaveFileCmdText, null, 2, CommandBehaviour.SkipDispatchingWhenSuspended);
		commands.AddCommand("SaveAs", "Standard", "File", ShellSR.FileSaveAsCmdText, ShellSR.FileSaveAsCmdTooltip, -1, CommandBehaviour.SkipDispatchingWhenSuspended);
		commands.AddCommand("SaveAll", "Standard", "File", ShellSR.SaveAllCmdText, ShellSR.SaveAllCmdTooltip, 3, CommandBehaviour.SkipAsWhenSuspended);
		commands.AddCommand("PageSetup", "Standard", "File", ShellSR.FilePageSetupCmdText, ShellSR.FilePageSetupCmdTooltip, 4, CommandBehaviour.ScopeToSelection);
		commands.AddCommand("Print", "Standard", "File", ShellSR.FilePrintCmdText, ShellSR.FilePrintCmdTooltip, 5, CommandBehaviour.SkipAsWhenSuspended);
		commands.AddCommand("Exit", "Standard", "File", ShellSR.ExitCmdText, ShellSR.ExitCmdTooltip, -1, CommandBehaviour.None);
		commands.AddCommand("Cut", "Standard", "Edit", ShellSR.CutCmdText, ShellSR.CutCmdTooltip, 6, CommandBehaviour.SkipAsWhenSuspended);
		commands.AddCommand("Copy", "Standard", "Edit", ShellSR.CopyCmdText, ShellSR.CopyCmdTooltip, 7, CommandBehaviour.SkipAsWhenSuspended);
		commands.AddCommand("Paste", "Standard", "Edit", ShellSR.PasteCmdText, ShellSR.PasteCmdTooltip, 8, CommandBehaviour.SkipAsWhenSuspended);
		commands.AddCommand("Delete", "Standard", "Edit", ShellSR.EditDeleteCmdText, ShellSR.EditDeleteCmdTooltip, 9, CommandBehaviour.SkipDispatchingWhenSuspended);
		commands.AddCommand("Rename", "Standard", "Edit", ShellSR.RenameCmdText, ShellSR.RenameCmdTooltip, -1, CommandBehaviour.ScopeToSelection | CommandBehaviour.SkipDispatchingWhenSuspended);
		commands.AddCommand("Undo", "Standard", "Edit", ShellSR.UndoCmdText, ShellSR.UndoCmdTooltip, 10, CommandBehaviour.SkipDispatchingWhenSuspended);
		commands.AddCommand("Redo", "Standard", "Edit", ShellSR.RedoCmdText, ShellSR.RedoCmdTooltip, 11, CommandBehaviour.SkipDispatchingWhenSuspended);
		commands.AddCommand("SelectAll", "Standard", "Edit", ShellSR.SelectAllCmdText, ShellSR.SelectAllCmdTooltip, -1, CommandBehaviour.ScopeToSelection);
		commands.AddCommand("ClearAll", "Standard", "Edit", ShellSR.ClearAllCmdText, ShellSR.ClearAllCmdTooltip, -1, CommandBehaviour.ScopeToSelection);
		commands.AddCommand("GoToError", "Standard", "Edit", ShellSR.GoToErrorCmdText, ShellSR.GoToErrorCmdTooltip, -1, CommandBehaviour.ScopeToSelection);
		if (settings.h.f)
		{
			commands.AddCommand("Find", "Standard", "Edit", ShellSR.EditFindCmdText, ShellSR.EditFindCmdTooltip, 12, CommandBehaviour.None);
			commands.AddCommand("FindNext", "Standard", "Edit", ShellSR.EditFindNextCmdText, ShellSR.EditFindNextCmdTooltip, -1, CommandBehaviour.SkipAsWhenSuspended);
			commands.AddCommand("FindNextSelected", "Standard", "Edit", null, null, -1, CommandBehaviour.SkipAsWhenSuspended);
			commands.AddCommand("FindPrevious", "Standard", "Edit", ShellSR.EditFindPreviousCmdText, ShellSR.EditFindPreviousCmdTooltip, -1, CommandBehaviour.SkipAsWhenSuspended);
			commands.AddCommand("FindPreviousSelected", "Standard", "Edit", null, null, -1, CommandBehaviour.SkipAsWhenSuspended);
			commands.AddCommand("IncSearch", "Standard", "Edit", ShellSR.EditIncSearchCmdText, ShellSR.EditIncSearchCmdTooltip, -1, CommandBehaviour.SkipAsWhenSuspended);
			commands.AddCommand("IncSearchReverse", "Standard", "Edit", ShellSR.EditReverseIncSearchCmdText, ShellSR.EditReverseIncSearchCmdTooltip, -1, CommandBehaviour.SkipAsWhenSuspended);
			commands.AddCommand("IncSearchFromBegin", "Standard", "Edit", ShellSR.EditIncSearchFromBeginCmdText, ShellSR.EditIncSearchFromBeginCmdTooltip, -1, CommandBehaviour.SkipAsWhenSuspended);
			commands.AddCommand("Replace", "Standard", "Edit", ShellSR.EditFindReplaceCmdText, ShellSR.EditFindReplaceCmdTooltip, 13, CommandBehaviour.None);
			commands.AddCommand("FindInFiles", "Standard", "Edit", ShellSR.EditFindInFilesCmdText, ShellSR.EditFindInFilesCmdTooltip, 14, CommandBehaviour.None);
			commands.AddCommand("ReplaceInFiles", "Standard", "Edit", ShellSR.EditReplaceInFilesCmdText, ShellSR.EditReplaceInFilesCmdTooltip, 15, CommandBehaviour.None);
			commands.AddCommand("ShowFindResults", "Standard", "View", ShellSR.ViewFindTextResultsCmdText, ShellSR.ViewFindTextResultsCmdTooltip, 30, CommandBehaviour.None);
		}
		commands.AddCommand("AddFolder", "Standard", "Edit", ShellSR.AddFolderCmdText, ShellSR.AddFolderCmdTooltip, 41, CommandBehaviour.SkipAsWhenSuspended);
		commands.AddCommand("SyncDocOutline", "Standard", "View", ShellSR.SyncDocOutlineCmdText, ShellSR.SyncDocOutlineCmdTooltip, -1, CommandBehaviour.ScopeToSelection);
		commands.AddCommand("Refresh", "Standard", "View", ShellSR.RefreshCmdText, ShellSR.RefreshCmdTooltip, 53, CommandBehaviour.SkipAsWhenSuspended);
		commands.AddCommand("StopRefresh", "Standard", "View", ShellSR.StopRefreshCmdText, ShellSR.StopRefreshCmdTooltip, 54, CommandBehaviour.SkipAsWhenSuspended);
		commands.AddCommand("HierarchyNavigationBackward", "Standard", "View", ShellSR.HierarchyNavigationBackwardCmdText, ShellSR.HierarchyNavigationBackwardCmdToolTip, 64, CommandBehaviour.SkipAsWhenSuspended);
		commands.AddCommand("HierarchyNavigationForward", "Standard", "View", ShellSR.HierarchyNavigationForwardCmdText, ShellSR.HierarchyNavigationForwardCmdToolTip, 65, CommandBehaviour.SkipAsWhenSuspended);
		commands.AddCommand("ShowStartPage", "Standard", "View", ShellSR.ViewStartPageCmdText, ShellSR.ViewStartPageCmdTooltip, 25, CommandBehaviour.None);
		if (settings.h.b)
			commands.AddCommand("ShowDocOutline", "Standard", "View", ShellSR.ViewDocOutlineCmdText, ShellSR.ViewDocOutlineCmdTooltip, 32, CommandBehaviour.None);
		if (settings.h.d)
			commands.AddCommand("ShowOutput", "Standard", "View", ShellSR.ViewOutputCmdText, ShellSR.ViewOutputCmdTooltip, 27, CommandBehaviour.None);
		if (settings.h.c)
			commands.AddCommand("ShowErrorList", "Standard", "View", ShellSR.ViewErrorListCmdText, ShellSR.ViewErrorListCmdTooltip, 28, CommandBehaviour.None);
		if (settings.h.g)
			commands.AddCommand("ShowProperties", "Standard", "View", ShellSR.PropertiesCmdText, ShellSR.PropertiesCmdTooltip, 26, CommandBehaviour.OmitSuspendLevel);
		commands.AddCommand("CustomizeUI", "Standard", "Tools", ShellSR.ViewCustomizeCmdText, ShellSR.ViewCustomizeCmdTooltip, -1, CommandBehaviour.None);
		commands.AddCommand("ResetToolbars", "Standard", "Tools", ShellSR.ToolsResetToolbarsCmdText, ShellSR.ToolsResetToolbarsCmdTooltip, -1, CommandBehaviour.None);
		if (settings.h.a)
			commands.AddCommand("SettingsWizard", "Standard", "Tools", ShellSR.ManageSettingCmdText, ShellSR.ManageSettingCmdTooltip, -1, CommandBehaviour.None);
		if (settings.h.i)
			commands.AddCommand("Options", "Standard", "Tools", ShellSR.ViewOptionsCmdText, ShellSR.ViewOptionsCmdTooltip, 20, CommandBehaviour.None);
		commands.AddCommand("F1Help", "Standard", "Help", ShellSR.HelpCmdText, ShellSR.HelpCmdTooltip, 33, CommandBehaviour.None);
		commands.AddCommand("Feedback", "Standard", "Help", ShellSR.FeedbackCmdText, ShellSR.FeedbackCmdTooltip, -1, CommandBehaviour.None);
		commands.AddCommand("CheckUpdates", "Standard", "Help", ShellSR.CheckUpdatesCmdText, string.Empty, -1, CommandBehaviour.OmitWhenSuspended);
		commands.AddCommand("About", "Standard", "Help", ShellSR.AboutCmdText, ShellSR.AboutCmdTooltip, -1, CommandBehaviour.OmitSuspendLevel);
		commands.AddCommand("NoCommands", "Standard", null, ShellSR.NoCommandsCmdText, ShellSR.NoCommandsCmdText, -1, CommandBehaviour.SkipAsWhenSuspended);
		commands.AddCommand("NextDocView", "Standard", "Window", null, null, -1, CommandBehaviour.OmitWhenSuspended);
		commands.AddCommand("PrevDocView", "Standard", "Window", null, null, -1, CommandBehaviour.OmitWhenSuspended);
		commands.AddCommand("NextDocument", "Standard", "Window", null, null, -1, CommandBehaviour.OmitWhenSuspended);
		commands.AddCommand("PrevDocument", "Standard", "Window", null, null, -1, CommandBehaviour.OmitWhenSuspended);
		commands.AddCommand("UndoListPopup", "Standard", null, null, null, -1, CommandBehaviour.ListOptionalVisible);
		commands.AddCommand("RedoListPopup", "Standard", null, null, null, -1, CommandBehaviour.ListOptionalVisible);
		commands.AddCommand("HideWindow", "Standard", "Window", ShellSR.WindowHideCmdText, ShellSR.WindowHideCmdTooltip, -1, CommandBehaviour.SkipAsWhenSuspended);
		commands.AddCommand("Dockable", "Standard", "Window", ShellSR.WindowDockableCmdText, ShellSR.WindowDockableCmdTooltip, -1, CommandBehaviour.SkipAsWhenSuspended);
		commands.AddCommand("Tabbed", "Standard", "Window", ShellSR.WindowTabbedCmdText, ShellSR.WindowTabbedCmdTooltip, -1, CommandBehaviour.SkipAsWhenSuspended);
		commands.AddCommand("AutoHide", "Standard", "Window", ShellSR.WindowAutoHideCmdText, ShellSR.WindowAutoHideCmdTooltip, -1, CommandBehaviour.SkipAsWhenSuspended);
		commands.AddCommand("AutoHideAll", "Standard", "Window", ShellSR.WindowAutoHideAllCmdText, ShellSR.WindowAutoHideAllCmdTooltip, -1, CommandBehaviour.None);
		commands.AddCommand("NewHorizontalGroup", "Standard", "Window", ShellSR.WindowNewHorizontalGroupCmdText, ShellSR.WindowNewHorizontalGroupCmdTooltip, 17, CommandBehaviour.SkipAsWhenSuspended);
		commands.AddCommand("NewVerticalGroup", "Standard", "Window", ShellSR.WindowNewVerticalGroupCmdText, ShellSR.WindowNewVerticalGroupCmdTooltip, 18, CommandBehaviour.SkipAsWhenSuspended);
		commands.AddCommand("NextGroup", "Standard", "Window", ShellSR.WindowNextGroupCmdText, ShellSR.WindowNextGroupCmdTooltip, -1, CommandBehaviour.SkipAsWhenSuspended);
		commands.AddCommand("PreviousGroup", "Standard", "Window", ShellSR.WindowPreviousGroupCmdText, ShellSR.WindowPreviousGroupCmdTooltip, -1, CommandBehaviour.SkipAsWhenSuspended);
		commands.AddCommand("CloseAllWindows", "Standard", "Window", ShellSR.WindowCloseAllCmdText, ShellSR.WindowCloseAllCmdTooltip, 19, CommandBehaviour.SkipAsWhenSuspended);
		commands.AddCommand("ResetWindowsLayout", "Standard", "Window", ShellSR.WindowResetLayoutCmdText, ShellSR.WindowResetLayoutCmdTooltip, -1, CommandBehaviour.None);
		commands.AddCommand("Windows", "Standard", "Window", ShellSR.WindowWindowsCmdText, ShellSR.WindowWindowsCmdTooltip, -1, CommandBehaviour.SkipAsWhenSuspended);
		commands.AddCommand("Prominent", "Standard", "Window", ShellSR.WindowProminentCmdText, ShellSR.WindowProminentCmdTooltip, -1, CommandBehaviour.ScopeToSelection);
		commands.AddCommand("Rebalance", "Standard", "Window", ShellSR.WindowRebalanceCmdText, ShellSR.WindowRebalanceCmdTooltip, -1, CommandBehaviour.ScopeToSelection);
		commands.AddCommand("CloseAllButThis", "Standard", null, ShellSR.CloseAllButThis, ShellSR.CloseAllButThisTooltip, -1, CommandBehaviour.SkipDispatchingWhenSuspended);
		commands.AddCommand("CopyFullPath", "Standard", null, ShellSR.CopyFullPathCmdText, ShellSR.CopyFullPathCmdTooltip, -1, CommandBehaviour.ScopeToSelection);
		commands.AddCommand("OpenContaningFolder", "Standard", null, ShellSR.OpenContainingFolderCmdText, ShellSR.OpenContainingFolderCmdTooltip, -1, CommandBehaviour.ScopeToSelection);
		// The popup bar is created before the controls that name it as their parent.
		commandBars.AddCommandBar(CommandBarType.Popup, "PopupPlainTextEditor", null, null, -1, false, null, null, Guid.Empty);
		commandBars.AddBarControl(CommandBarControlType.Button, "Cut", "Standard", "PopupPlainTextEditor", 1010, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "Copy", "Standard", "PopupPlainTextEditor", 1020, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "Paste", "Standard", "PopupPlainTextEditor", 1030, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "SelectAll", "Standard", "PopupPlainTextEditor", 1510, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "ClearAll", "Standard", "PopupPlainTextEditor", 1520, null);
		commandBars.AddBarControl(CommandBarControlType.Button, "GoToError", "Standard", "PopupPlainTextEditor", 2010, null);
	}

	/// <summary>
	/// Handlers are registered on this object through its ICommandTarget interface, so they go into
	/// commandRouter. The Find handlers and the FindCommandHelper.a registration exist only when
	/// settings.h.f is set, which matches the commands added earlier.
	/// </summary>
	protected void RegisterStandardCommandHandlers()
	{
		ICommandTarget target = this;
		target.RegisterCommandHandlers("Open", "Standard", OnOpenFile, null);
		target.RegisterCommandHandlers("NewFile", "Standard", OnNewFile, null);
		target.RegisterCommandHandlers("SaveAs", "Standard", OnSaveAs, OnUpdateSaveAs);
		target.RegisterCommandHandlers("SaveAll", "Standard", OnSaveAll, OnUpdateSaveAll);
		if (settings.h.f)
		{
			target.RegisterCommandHandlers("Find", "Standard", OnFind, null);
			target.RegisterCommandHandlers("Replace", "Standard", OnReplace, null);
			target.RegisterCommandHandlers("FindInFiles", "Standard", OnFindInFiles, null);
			target.RegisterCommandHandlers("ReplaceInFiles", "Standard", OnReplaceInFiles, null);
			target.RegisterCommandHandlers("ShowFindResults", "Standard", OnShowFindResults, null);
			target.RegisterCommandHandlers("IncSearch", "Standard", OnIncSearch, OnUpdateIncSearch);
			target.RegisterCommandHandlers("IncSearchReverse", "Standard", OnIncSearchReverse, OnUpdateIncSearch);
			target.RegisterCommandHandlers("IncSearchFromBegin", "Standard", OnIncSearchFromBegin, OnUpdateIncSearch);
			FindCommandHelper.a((ICommandTarget)this);
		}
		target.RegisterCommandHandlers("ShowStartPage", "Standard", OnShowStartPage, null);
		if (settings.h.g)
			target.RegisterCommandHandlers("ShowProperties", "Standard", OnShowProperties, null);
		if (settings.h.d)
			target.RegisterCommandHandlers("ShowOutput", "Standard", OnShowOutput, null);
		if (settings.h.c)
			target.RegisterCommandHandlers("ShowErrorList", "Standard", OnShowErrorList, null);
		if (settings.h.b)
			target.RegisterCommandHandlers("ShowDocOutline", "Standard", OnShowDocOutline, null);
		if (settings.h.a)
			target.RegisterCommandHandlers("SettingsWizard", "Standard", OnSettingsWizard, null);
		if (settings.h.i)
			target.RegisterCommandHandlers("Options", "Standard", OnOptions, null);
		target.RegisterCommandHandlers("UndoListPopup", "Standard", OnUndoRedoList, OnUpdateUndoRedoList);
		target.RegisterCommandHandlers("RedoListPopup", "Standard", OnUndoRedoList, OnUpdateUndoRedoList);
		RegisterUndoRedoHandlers(target);
	}


	/// <summary>
	/// Static so that other command targets can register the same undo, redo, clipboard, save and
	/// view-switch handlers on themselves.
	/// </summary>
	internal static void RegisterUndoRedoHandlers(ICommandTarget target)
	{
		target.RegisterCommandHandlers("Undo", "Standard", OnUndo, OnUpdateUndo);
		target.RegisterCommandHandlers("Redo", "Standard", OnRedo, OnUpdateRedo);
		target.RegisterCommandHandlers("Cut", "Standard", OnClipboard, OnUpdateClipboard);
		target.RegisterCommandHandlers("Copy", "Standard", OnClipboard, OnUpdateClipboard);
		target.RegisterCommandHandlers("Paste", "Standard", OnClipboard, OnUpdateClipboard);
		target.RegisterCommandHandlers("Save", "Standard", OnSave, OnUpdateSave);
		target.RegisterCommandHandlers("NextDocView", "Standard", OnSwitchDocView, null);
		target.RegisterCommandHandlers("PrevDocView", "Standard", OnSwitchDocView, null);
	}


	/// <summary>
	/// Files are opened in dialog order, and the loop stops at the first one that fails. UI-context
	/// changes stay suspended during the batch, and the finally block resumes them even if opening
	/// throws.
	/// </summary>
	private static void OnOpenFile(ICommand command, ref CommandStatus status, object argument)
	{
		IUIShell shell = ServiceManager.UIShell;
		Encoding encoding;
		string[] fileNames = shell.SelectDocumentFilesViaOpenDialog(null, out encoding);
		if (fileNames != null)
		{
			ServiceManager.CommandBars.SetUIContextChangesSuspense(true);
			try
			{
				foreach (string fileName in fileNames)
				{
					if (!shell.OpenFile(fileName, encoding))
						break;
				}
			}
			finally
			{
				ServiceManager.CommandBars.SetUIContextChangesSuspense(false);
			}
		}
	}

	private static void OnNewFile(ICommand command, ref CommandStatus status, object argument)
	{
		ServiceManager.UIShell.ShowNewItemDialog(null, null, null);
	}

	/// <summary>
	/// The conditional has the lowest precedence, so the command is enabled when the active
	/// document implements IPersistFileFormat. Otherwise it is enabled when the project window is
	/// active and has a current project. When the project window is active, the project's name is
	/// shown even if a document is also open.
	/// </summary>
	private static void OnUpdateSaveAs(ICommand command, ref CommandStatus status, object argument)
	{
		IDocument document = ServiceManager.Documents.ActiveDocument;
		IProjectService projectService = ServiceManager.TryGetService<IProjectService>();
		bool projectActive = projectService != null && ServiceManager.Windows.ActiveWindow == projectService.Window && projectService.CurrentProject != null;
		command.Enabled = document != null && document is IPersistFileFormat? true: projectActive;
		string name = "";
		if (command.Enabled)
		{
			if (projectActive)
				name = ServiceManager.Projects.CurrentProject.Name;
			else
				name = TempPathHelper.i(document.Moniker);
		}
		else
			name = ShellSR.SelectedItem;
		name = TempPathHelper.a(name, 40);
		command.Text = string.Format(CultureInfo.CurrentCulture, ShellSR.SaveAsCmdText, name);
	}

	/// <summary>
	/// The current project is saved when there is no active document or the project window is
	/// active. Otherwise the active document is saved, both with SaveAs and PromptSave.
	/// </summary>
	private static void OnSaveAs(ICommand command, ref CommandStatus status, object argument)
	{
		IProjectService projectService = ServiceManager.TryGetService<IProjectService>();
		IDocumentService documents = ServiceManager.Documents;
		IDocument document = documents.ActiveDocument;
		if (projectService != null)
		{
			if (document == null || ServiceManager.Windows.ActiveWindow == projectService.Window)
			{
				if (projectService.CurrentProject != null)
				{
					ServiceManager.UIShell.SaveProject(projectService.CurrentProject, SaveOptions.SaveAs|SaveOptions.PromptSave);
					return;
				}
			}
		}
		if (document != null)
			documents.SaveDocument(document, SaveOptions.SaveAs|SaveOptions.PromptSave, null);
	}

	private static void OnUpdateSaveAll(ICommand command, ref CommandStatus status, object argument)
	{
		IProjectService projectService = ServiceManager.TryGetService<IProjectService>();
		IDocumentService documents = ServiceManager.TryGetService<IDocumentService>();
		// Enabled when at least one document is open or at least one project exists.
		command.Enabled = (documents != null && ((ICollection)documents).Count > 0) || (projectService != null && ((ICollection<IProject>)projectService.Projects).Count > 0);
	}

	private static void OnSaveAll(ICommand command, ref CommandStatus status, object argument)
	{
		ServiceManager.UIShell.SaveProject(null, SaveOptions.None);
	}


	/// <summary>
	/// Reports Inapplicable instead of disabling when there is no active document or its window is
	/// not the active one. Documents without an OLE undo manager use CanUndo. An OLE manager
	/// enables the command only when GetLastUndoDescription returns S_OK (0), meaning a unit is on
	/// the undo stack.
	/// </summary>
	private static void OnUpdateUndo(ICommand command, ref CommandStatus status, object argument)
	{
		IDocument document = ServiceManager.Documents.ActiveDocument;
		if (document == null || document.Window != ServiceManager.Windows.ActiveWindow)
		{
			status = CommandStatus.Inapplicable;
			return;
		}
		IOleUndoManager undoManager = document.UndoManager as IOleUndoManager;
		if (undoManager == null)
		{
			command.Enabled = document.CanUndo;
			return;
		}
		string description;
		command.Enabled = undoManager.GetLastUndoDescription(out description) == 0;
	}

	private static void OnUndo(ICommand command, ref CommandStatus status, object argument)
	{
		IDocument document = ServiceManager.Documents.ActiveDocument;
		if (document != null && document.Window == ServiceManager.Windows.ActiveWindow)
		{
			IOleUndoManager undoManager = (IOleUndoManager)document.UndoManager;
			if (undoManager == null)
				document.Undo();
			else
				undoManager.UndoTo(null);
		}
		else
			status = CommandStatus.Inapplicable;
	}


	/// <summary>
	/// Mirrors OnUpdateUndo for the redo stack.
	/// </summary>
	private static void OnUpdateRedo(ICommand command, ref CommandStatus status, object argument)
	{
		IDocument document = ServiceManager.Documents.ActiveDocument;
		if (document == null || document.Window != ServiceManager.Windows.ActiveWindow)
		{
			status = CommandStatus.Inapplicable;
			return;
		}
		IOleUndoManager undoManager = document.UndoManager as IOleUndoManager;
		if (undoManager == null)
		{
			command.Enabled = document.CanRedo;
			return;
		}
		string description;
		command.Enabled = undoManager.GetLastRedoDescription(out description) == 0;
	}

	private static void OnRedo(ICommand command, ref CommandStatus status, object argument)
	{
		IDocument document = ServiceManager.Documents.ActiveDocument;
		if (document != null && document.Window == ServiceManager.Windows.ActiveWindow)
		{
			IOleUndoManager undoManager = (IOleUndoManager)document.UndoManager;
			if (undoManager == null)
				document.Redo();
			else
				undoManager.RedoTo(null);
		}
		else
			status = CommandStatus.Inapplicable;
	}


	private static void OnFind(ICommand command, ref CommandStatus status, object argument)
	{
		FindCommandHelper.a(FindCommandKind.a);
	}

	private static void OnReplace(ICommand command, ref CommandStatus status, object argument)
	{
		FindCommandHelper.a(FindCommandKind.b);
	}

	private static void OnFindInFiles(ICommand command, ref CommandStatus status, object argument)
	{
		FindCommandHelper.a(FindCommandKind.c);
	}

	private static void OnReplaceInFiles(ICommand command, ref CommandStatus status, object argument)
	{
		FindCommandHelper.a(FindCommandKind.d);
	}


	/// <summary>
	/// Always reports Enabled, even when the active editor has no search provider and nothing
	/// happens. The three incremental-search handlers differ only in the two flags they pass:
	/// false/false, true/false and false/true.
	/// </summary>
	private static void OnIncSearch(ICommand command, ref CommandStatus status, object argument)
	{
		ITextSearchProvider provider = ServiceManager.TextEditors.ActiveEditor as ITextSearchProvider;
		if (provider != null)
			FindCommandHelper.a(provider.SearchTarget as ISearchable, false, false);
		status = CommandStatus.Enabled;
	}

	private static void OnIncSearchReverse(ICommand command, ref CommandStatus status, object argument)
	{
		ITextSearchProvider provider = ServiceManager.TextEditors.ActiveEditor as ITextSearchProvider;
		if (provider != null)
			FindCommandHelper.a(provider.SearchTarget as ISearchable, true, false);
		status = CommandStatus.Enabled;
	}

	private static void OnIncSearchFromBegin(ICommand command, ref CommandStatus status, object argument)
	{
		ITextSearchProvider provider = ServiceManager.TextEditors.ActiveEditor as ITextSearchProvider;
		if (provider != null)
			FindCommandHelper.a(provider.SearchTarget as ISearchable, false, true);
		status = CommandStatus.Enabled;
	}

	private static void OnUpdateIncSearch(ICommand command, ref CommandStatus status, object argument)
	{
		ITextSearchProvider provider = ServiceManager.TextEditors.ActiveEditor as ITextSearchProvider;
		command.Enabled = provider != null;
	}


	private static void OnShowStartPage(ICommand command, ref CommandStatus status, object argument)
	{
		IToolWindow window = ServiceManager.Windows.FindToolWindow(ToolWindowKind.a);
		if (window != null)
			((IWindow)window).Activate();
	}

	private static void OnShowProperties(ICommand command, ref CommandStatus status, object argument)
	{
		ServiceManager.PropertyBrowser.Window.Activate();
	}

	private static void OnShowOutput(ICommand command, ref CommandStatus status, object argument)
	{
		ServiceManager.Output.Window.Activate();
	}

	private static void OnShowErrorList(ICommand command, ref CommandStatus status, object argument)
	{
		ServiceManager.ErrorList.Window.Activate();
	}

	private static void OnShowDocOutline(ICommand command, ref CommandStatus status, object argument)
	{
		IToolWindow window = ServiceManager.Windows.FindToolWindow(ToolWindowKind.c);
		if (window != null)
			((IWindow)window).Activate();
	}

	private static void OnShowFindResults(ICommand command, ref CommandStatus status, object argument)
	{
		FindCommandHelper.a((SearchTarget)null, true);
	}

	private static void OnSettingsWizard(ICommand command, ref CommandStatus status, object argument)
	{
		SettingsWizardDialog dialog = new SettingsWizardDialog();
		dialog.be();
	}

	private static void OnOptions(ICommand command, ref CommandStatus status, object argument)
	{
		ServiceManager.Options.EditOptions(argument as string);
	}

	/// <summary>
	/// Rebuilds the popup list on every update. It fetches one unit at a time until Next stops
	/// returning S_OK or fetches nothing, and adds each description that can be read. The command
	/// is shown and enabled only when the list has at least one entry.
	/// </summary>
	private static void OnUpdateUndoRedoList(ICommand command, ref CommandStatus status, object argument)
	{
		IDocument document = ServiceManager.Documents.ActiveDocument;
		if (document == null || document.Window != ServiceManager.Windows.ActiveWindow)
		{
			status = CommandStatus.Inapplicable;
			return;
		}
		bool hasItems = false;
		IOleUndoManager undoManager = document.UndoManager as IOleUndoManager;
		if (undoManager != null)
		{
			IListCommand listCommand = command as IListCommand;
			if (listCommand != null)
			{
				listCommand.Items.Clear();
				int result;
				IEnumOleUndoUnits units;
				if (command.Name == "UndoListPopup")
					result = undoManager.EnumUndoable(out units);
				else
					result = undoManager.EnumRedoable(out units);
				if (result == 0)
				{
					IOleUndoUnit[] unit = new IOleUndoUnit[1];
					int fetched;
					while (units.Next(1, unit, out fetched) == 0 && fetched > 0)
					{
						string description;
						if (unit[0].GetDescription(out description) == 0)
							listCommand.Items.Add(description);
					}
				}
				hasItems = listCommand.Items.Count > 0;
			}
		}
		command.Enabled = hasItems;
		command.Visible = hasItems;
	}

	/// <summary>
	/// Picking list entry i fetches i + 1 units and undoes or redoes through the last one. For
	/// example, with SelectedIndex 2, three units are fetched and UndoTo on the third undoes all
	/// three. COM enumerators return S_OK from Next only when every requested unit was fetched, so
	/// a short fetch does nothing.
	/// </summary>
	private static void OnUndoRedoList(ICommand command, ref CommandStatus status, object argument)
	{
		IDocument document = ServiceManager.Documents.ActiveDocument;
		IOleUndoManager undoManager = document.UndoManager as IOleUndoManager;
		if (undoManager != null)
		{
			IListCommand listCommand = command as IListCommand;
			IEnumOleUndoUnits units;
			bool isUndo = command.Name == "UndoListPopup";
			int result;
			if (isUndo)
				result = undoManager.EnumUndoable(out units);
			else
				result = undoManager.EnumRedoable(out units);
			if (result == 0)
			{
				IOleUndoUnit[] selectedUnits = new IOleUndoUnit[listCommand.SelectedIndex + 1];
				int fetched;
				if (units.Next(selectedUnits.Length, selectedUnits, out fetched) == 0 && fetched > 0)
				{
					if (isUndo)
						undoManager.UndoTo(selectedUnits[selectedUnits.Length - 1]);
					else
						undoManager.RedoTo(selectedUnits[selectedUnits.Length - 1]);
				}
			}
		}
	}


	/// <summary>
	/// Looks for the clipboard user in this order: the focused text editor (only checked if the
	/// text editor service is loaded), the active document view's control, then the active tool
	/// window's hosted control. A text editor is accepted without a focus check. Any other control
	/// must contain the focus, or the command reports Inapplicable.
	/// </summary>
	private static void OnUpdateClipboard(ICommand command, ref CommandStatus status, object argument)
	{
		bool editorFocused = false;
		IClipboardUser clipboardUser = null;
		ITextEditor editor = null;
		if (ServiceManager.IsServiceLoaded(typeof(ITextEditorService)))
			editor = ServiceManager.TextEditors.ActiveEditor;
		if (editor != null && ((Control)editor).Focused)
		{
			clipboardUser = editor;
			editorFocused = true;
		}
		else
		{
			IWindow window = ServiceManager.Windows.ActiveWindow;
			if (window is IDocumentWindow && ((IDocumentWindow)window).ActiveView != null)
				clipboardUser = ((IDocumentWindow)window).ActiveView.Control as IClipboardUser;
			else if (window is IToolWindow)
				clipboardUser = ((IToolWindow)window).HostedControl as IClipboardUser;
		}
		bool enabled = false;
		editorFocused |= clipboardUser is ITextEditor;
		if (clipboardUser != null && (editorFocused || (clipboardUser as Control).ContainsFocus))
		{
			string name = command.Name;
			if (name == "Paste")
				enabled = clipboardUser.CanPaste;
			else if (name == "Copy")
				enabled = clipboardUser.CanCopy;
			else if (name == "Cut")
				enabled = clipboardUser.CanCut;
			// A command name other than Paste, Copy or Cut stays visible but disabled.
			command.Visible = true;
			command.Enabled = enabled;
			status = CommandStatus.Enabled;
		}
		else
			status = CommandStatus.Inapplicable;
	}

	/// <summary>
	/// Uses the same lookup order as OnUpdateClipboard but without the focus check, relying on the
	/// update handler having already gated the command.
	/// </summary>
	private static void OnClipboard(ICommand command, ref CommandStatus status, object argument)
	{
		IClipboardUser clipboardUser = null;
		ITextEditor editor = ServiceManager.TextEditors.ActiveEditor;
		if (editor != null && ((Control)editor).Focused)
			clipboardUser = editor;
		else
		{
			IWindow window = ServiceManager.Windows.ActiveWindow;
			if (window is IDocumentWindow && ((IDocumentWindow)window).ActiveView != null)
				clipboardUser = ((IDocumentWindow)window).ActiveView.Control as IClipboardUser;
			else if (window is IToolWindow)
				clipboardUser = ((IToolWindow)window).HostedControl as IClipboardUser;
		}
		string name = command.Name;
		status = CommandStatus.Enabled;
		if (clipboardUser != null)
		{
			if (name == "Paste")
				clipboardUser.Paste();
			else if (name == "Copy")
				clipboardUser.Copy();
			else if (name == "Cut")
				clipboardUser.Cut();
		}
		else
			status = CommandStatus.Inapplicable;
	}


	/// <summary>
	/// An active project window hides the active document, so the project is targeted instead. A
	/// document is savable when it is modified, or when it is new and a file document. A new
	/// document is labelled by its Name, any other by its Moniker, falling back to the Name when
	/// that label is empty. The project case is visible only for a null argument or an
	/// IProjectItem.
	/// </summary>
	private static void OnUpdateSave(ICommand command, ref CommandStatus status, object argument)
	{
		IDocument document = ServiceManager.Documents.ActiveDocument;
		IProject project = null;
		IProjectService projectService = ServiceManager.TryGetService<IProjectService>();
		if (projectService != null)
		{
			project = projectService.CurrentProject;
			if (ServiceManager.Windows.ActiveWindow == projectService.Window)
				document = null;
		}
		bool enabled = false;
		bool visible = true;
		string name = "";
		if (document != null)
		{
			enabled = document != null && (document.Modified || document.IsNew && ServiceManager.Documents.IsFileDocument(document.Moniker));
			if (enabled)
			{
				name = TempPathHelper.a(document.IsNew? document.Name: document.Moniker, 40);
				if (document != null && string.IsNullOrEmpty(name))
					name = TempPathHelper.a(document.Name, 40);
			}
		}
		else if (project != null)
		{
			name = TempPathHelper.a(project.Name, 40);
			enabled = project.IsNew || project.Modified;
			visible = argument == null || argument is IProjectItem;
		}
		// When nothing is targeted, the name is empty, so the text ends with a trailing space.
		command.Text = ShellSR.SaveFileCmdText + " " + name;
		command.Enabled = enabled;
		command.Visible = visible;
	}

	/// <summary>
	/// Chooses between document and project exactly as OnUpdateSave does, so the action matches the
	/// label shown.
	/// </summary>
	private static void OnSave(ICommand command, ref CommandStatus status, object argument)
	{
		IDocument document = ServiceManager.Documents.ActiveDocument;
		IProject project = null;
		IProjectService projectService = ServiceManager.TryGetService<IProjectService>();
		if (projectService != null)
		{
			project = projectService.CurrentProject;
			if (ServiceManager.Windows.ActiveWindow == projectService.Window)
				document = null;
		}
		if (document != null)
			ServiceManager.Documents.SaveDocument(document, SaveOptions.None, null);
		else if (project != null)
			ServiceManager.UIShell.SaveProject(project, SaveOptions.None);
	}

	/// <summary>
	/// Steps forward for NextDocView and backward otherwise, wrapping around, and stops at the
	/// first visible view within count - 1 steps. For example, with 3 views, none visible, and the
	/// active one at 0, the steps go to 1 and then 2, and view 2 is selected. If the active view is
	/// not found, current starts at -1, so a forward step lands on 0.
	/// </summary>
	private static void OnSwitchDocView(ICommand command, ref CommandStatus status, object argument)
	{
		IDocumentWindow window = ServiceManager.Windows.ActiveWindow as IDocumentWindow;
		if (window == null)
		{
			status = CommandStatus.Inapplicable;
			return;
		}
		IDocumentViewCollection views = window.Document.Views;
		int count = ((ICollection)views).Count;
		int current = -1;
		for (int index = 0; index < count; index++)
		{
			if (window.ActiveView == views[index])
			{
				current = index;
				break;
			}
		}
		int step = (command.Name == "NextDocView")? 1: -1;
		for (int attempt = 1; attempt < count; attempt++)
		{
			current += step;
			if (current >= count)
				current = 0;
			else
			{
				if (current < 0)
					current += count;
			}
			if (views[current].Visible)
				break;
		}
		// With a single view the loop never runs, so current may still be -1. Math.Max turns that
		// into view 0.
		if (count > 0)
			window.ActiveView = views[Math.Max(current, 0)];
	}
}
