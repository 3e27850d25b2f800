using System;
using System.Runtime.CompilerServices;
using Devart.Shell;
using Devart.Shell.Utils;

namespace Devart.SytaTor
{
  /// <summary>
  /// The DatabaseProvider class allows to create new database providers.
  /// </summary>
  public class DatabaseProvider : IDatabaseProvider, IFactory
  {
    protected Guid guid;
    protected Guid moduleId;
    protected IDatabaseProviderObjectFactory factory;
    protected string displayName = string.Empty;
    protected Exception loadFailedException;
    
    /// <summary>
    /// Creates the DatabaseProvider class object.
    /// </summary>
    /// <param name="guid">
    /// GUID of the new provider's object factory.
    /// </param>
    /// <param name="moduleId">
    /// GUID of the new provider's module.
    /// </param>
    /// <param name="displayName">
    /// A friendly name of a new database provider.
    /// </param>
    [MethodImpl(MethodImplOptions.NoInlining)]public DatabaseProvider(Guid guid, Guid moduleId, string displayName)
    {
      this.guid = guid;
      this.moduleId = moduleId;
      this.displayName = displayName;
    }

    /// <summary>
    /// Specifies a name of the provider.
    /// </summary>
    /// <value>
    /// Returns the SytaTor provider's name.
    /// </value>
    public string DisplayName
    {
      [MethodImpl(MethodImplOptions.NoInlining)]get { return displayName; }
      [MethodImpl(MethodImplOptions.NoInlining)]set { displayName = value; }
    }

    /// <summary>
    /// Returns the database provider object factory.
    /// </summary>
    /// <value>
    /// Specifies the object factory object compatible with IDatabaseProviderObjectFactory.
    /// </value>
    public IDatabaseProviderObjectFactory Factory
    {
      [MethodImpl(MethodImplOptions.NoInlining)]get { return factory; }
    }

    /// <summary>
    /// Returns the database provider for the database provider object identifier.
    /// </summary>
    /// <value>
    /// Takes a value GUID GUID database provider object identifier.
    /// </value>
    public Guid Guid
    {
      [MethodImpl(MethodImplOptions.NoInlining)]get { return guid; }
    }

	  /// <summary>
    /// Returns the database provider's module.
    /// </summary>
    /// <value>
    /// Specifies the database provider GUID.
    /// </value>
    public Guid ModuleId
    {
      [MethodImpl(MethodImplOptions.NoInlining)]get { return moduleId; }
    }

	  /// <summary>
	  /// Returns true until a load attempt has recorded an exception. It never loads anything
	  /// itself.
	  /// </summary>
	  [MethodImpl(MethodImplOptions.NoInlining)]internal bool Load()
    {
      return loadFailedException == null;
    }

    /// <summary>
    /// Creates a provider's factory object.
    /// </summary>
    /// <param name="objectType">
    /// Creates the database provider's factory object if the type equals to "Factory". Returns <b>null</b> if this type has never been implemented in the IDatabaseProviderObjectFactory::CreateObject() method in a new database provider module.
    /// </param>
    /// <returns>
    /// Specifies the database provider object with the identifier defined in <i>objectType</i>.
    /// </returns>
    [MethodImpl(MethodImplOptions.NoInlining)]public object CreateObject(string objectType)
    {
      // Initialize is skipped only when the factory is already loaded and the request is "Factory"
      // or "ProductInfo". Every other request runs Initialize again, so Initialized is raised on
      // each such call.
      if (factory == null || (objectType != "Factory" && objectType != "ProductInfo"))
        Initialize();
      if (objectType == "Factory")
        return factory;
      // The factory stays null under the Studio IDE type, or when the module supplied no factory.
      // Requests other than "Factory" then yield null.
      if (factory == null)
        return null;
      return factory.CreateObject(objectType);
    }

    /// <summary>
    /// Loads the provider module by the provider object identifier.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]public virtual void Initialize()
    {
      // Under the Studio IDE type nothing is loaded, but Initialized is still raised.
      if (ServiceManager.Shell.IdeType != IdeType.Studio) 
      {
        // A stored non-cancellation failure is rethrown here on every later call, so a module that
        // failed once is not loaded again. A stored cancellation is not rethrown, so the next call
        // retries the load.
        ThrowLoadErrorException(false);
        if (factory == null)
        {
          try
          {
            IModule module = ServiceManager.Modules.LoadModule(moduleId);
            // The provider's service GUID is looked up first. The module object itself is the
            // fallback. If neither gives a factory, it stays null and the next call loads again.
            factory = module.GetService(guid) as IDatabaseProviderObjectFactory;
            if (factory == null)
              factory = module as IDatabaseProviderObjectFactory;
            loadFailedException = null;
          }
          catch (Exception exception)
          {
            // The failure is stored before rethrowing so that later calls see it through
            // ThrowLoadErrorException.
            loadFailedException = exception;
            Tracer.WriteException(exception);
            ThrowLoadErrorException(true);
            throw;
          }
        }
      }
      if (Initialized != null)
        Initialized(this, EventArgs.Empty);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]protected void ThrowLoadErrorException(bool forceThrow)
    {
      // A cancellation is rethrown as is, and only when forced. A silent check lets the load be
      // retried.
      if (loadFailedException is OperationCanceledException)
      {
        if (forceThrow) throw loadFailedException;
      }
      
      // Any other failure is wrapped with the provider's display name, keeping the original
      // exception as the inner one.
      if (loadFailedException != null && !(loadFailedException is OperationCanceledException))
        throw new MessageException(String.Format("Failed to load database provider for {0}.", DisplayName), loadFailedException);
    }

    /// <summary>Sets the object factory that a host loaded for this provider.</summary>
    public void SetFactory(IDatabaseProviderObjectFactory value)
    {
      factory = value;
    }

    /// <summary>Sets the exception of a host's failed load; null clears it.</summary>
    public void SetLoadException(Exception value)
    {
      loadFailedException = value;
    }

    /// <summary>
    /// Raises on initialization of a database provider's module with the specified module's GUID.
    /// </summary>
    public event EventHandler Initialized;
  }
}
