/*
 * Keeps a lazily filled list of database provider descriptors and can save it to, or restore it
 * from, a binary cache stream. Count and the three indexers fill the list on first use from the
 * child containers of the root service container, while LoadFromCache fills it from a stream
 * instead; either path marks the list initialized. Each descriptor either wraps a container or
 * holds the Guid, module Id and name read from the cache. It resolves the real provider only when
 * a call needs it and relays that provider's Initialized event.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Devart.Shell;
using Devart.Shell.Utils;
using Devart.SytaTor;
using System.IO;

class DatabaseProviderList : IDatabaseProviderService, ICacheable
{
  /// <summary>
  /// Set by Init or LoadFromCache and cleared by DiscardLoadedData; while it is false, Count and
  /// the indexers call Init.
  /// </summary>
  private bool IsInitialized = false;
  private List<DatabaseProviderInfo> providers;

  public DatabaseProviderList()
  {
    providers = new List<DatabaseProviderInfo>();
  }

  #region IDatabaseProviderService Members

  public int Count
  {
    get
    {
      if (!IsInitialized)
        Init();

      return providers.Count;
    }
  }

  public bool IsSynchronized
  {
      get{return false;}
  }

  public object SyncRoot
  {
      get{throw new NotSupportedException();}
  }

  public IDatabaseProvider this[int index]
  {
    get
    {
      if (!IsInitialized)
        Init();

      return providers[index];
    }
  }

  public IDatabaseProvider this[string idString]
  {
    get
    {
      if (!IsInitialized)
        Init();

      Guid id;

      try
      {
        id = new Guid(idString);
      }
      catch (Exception ex)
      {
        // Any parse failure is rethrown as an ArgumentException carrying the original exception as
        // its inner exception.
        throw new ArgumentException("Unknown format of string to identify database provider.", "index", ex);
      }

      return this[id];
    }
  }

  public IDatabaseProvider this[Guid id]
  {
    get
    {
      if (!IsInitialized)
        Init();

      // For container-built entries, each Guid read resolves that entry's provider, so a single
      // lookup can resolve every provider that comes before the match.
      foreach (DatabaseProviderInfo providerInfo in providers)
        if (providerInfo.Guid.Equals(id))
          return providerInfo;
      
      throw new MessageException(CommonServicesSR.UnknownProvider);
    }
  }

  public void DiscardLoadedData()
  {
    providers.Clear();
    // The next Count or indexer access rebuilds the list from the containers.
    IsInitialized = false;
  }


  public void LoadFromCache(Stream stream)
  {
      // Layout: an int count, then for each entry the Guid, module Guid and name, in the order
      // WriteToCache writes them. Entries are appended to the list as it stands.
      int count = Devart.Shell.Utils.StreamHelper.ReadInt(stream);

      for (int i = 0; i < count; i++)
          providers.Add(CreateProviderInfo(stream));

      IsInitialized = true;
  }

  public void SaveToCache(Stream stream)
  {
    if (!IsInitialized)
      Init();

    // Count is read after Init, so it equals the number of entries written below.
    Devart.Shell.Utils.StreamHelper.WriteInt(stream, Count);

    foreach (DatabaseProviderInfo info in providers)
      info.WriteToCache(stream);
  }


  /// <summary>
  /// Like GetEnumerator, this does not trigger Init.
  /// </summary>
  public void CopyTo(Array array, int index)
  {
      for (int i = 0; i < providers.Count; i++)
          array.SetValue(providers[i], index + i);
  }

  /// <summary>
  /// Returns the list as it is; before Init or LoadFromCache it is empty.
  /// </summary>
  public IEnumerator GetEnumerator()
  {
      return providers.GetEnumerator();
  }

  #endregion

  protected virtual DatabaseProviderInfo CreateProviderInfo(Stream stream)
  {
    return new DatabaseProviderInfo(stream);
  }

  protected virtual DatabaseProviderInfo CreateProviderInfo(IIocContainer container)
  {
    return new DatabaseProviderInfo(container);
  }


  /// <summary>
  /// Adds one descriptor per child container of the root container, in the order the hierarchy
  /// returns them.
  /// </summary>
  private void Init()
  {
    foreach (IIocContainer container in ((IIocContainerHierarchyItem)ServiceManager.Container).GetChilden())
    {
      providers.Add(CreateProviderInfo(container));
    }

    IsInitialized = true;
  }
}

class DatabaseProviderInfo : IDatabaseProvider, IFactory
{
    private IDatabaseProvider provider;
    private string nameToCache;
    private Guid guidToCache;
    private Guid moduleToCache;
    private IIocContainer container;

  public DatabaseProviderInfo(Stream stream)
  {
      this.guidToCache = Devart.Shell.Utils.StreamHelper.ReadGuid(stream);
      this.moduleToCache = Devart.Shell.Utils.StreamHelper.ReadGuid(stream);
      this.nameToCache = Devart.Shell.Utils.StreamHelper.ReadString(stream);
  }

  public DatabaseProviderInfo(IIocContainer container)
  {
    this.container = container;
  }

  #region IDatabaseProvider Members

  /// <summary>
  /// Entries built from a container never set the cached fields; for them Guid resolves the
  /// provider, while the other two getters throw.
  /// </summary>
  public Guid Guid
  {
    get
    {
      if (guidToCache == Guid.Empty && container != null)
        return GetProvider().Guid;

      if (guidToCache == Guid.Empty)
        throw new InvalidOperationException("Database provider Id wasn't loaded from cache properly.");

      return guidToCache;
    }
  }

  public string DisplayName
  {
    get
    {
      if (string.IsNullOrEmpty(nameToCache))
        throw new InvalidOperationException("Database provider DisplayName wasn't loaded from cache properly.");

      return nameToCache;
    }
  }

  public Guid ModuleId
  {
    get
    {
      if (moduleToCache == Guid.Empty)
        throw new InvalidOperationException("Database provider ModuleId wasn't loaded from cache properly.");

      return moduleToCache;
    }
  }

  #endregion

  #region IFactory Members

  public void WriteToCache(Stream stream)
  {
    // Resolves the provider, so saving the cache touches every provider; the values written come
    // from the provider itself, not from the cached fields.
    IDatabaseProvider provd = GetProvider();
      Devart.Shell.Utils.StreamHelper.WriteGuid(stream, provd.Guid);
      Devart.Shell.Utils.StreamHelper.WriteGuid(stream, provd.ModuleId);
      Devart.Shell.Utils.StreamHelper.WriteString(stream, provd.DisplayName);
  }

  public object CreateObject(string objectType)
  {
    return GetProvider().CreateObject(objectType);
  }

  #endregion

  /// <summary>
  /// Resolves the database provider instance from its container
  /// and returns it.
  /// </summary>
  protected virtual IDatabaseProvider GetProvider()
  {
    // Resolves the provider once and caches it. A cache-built entry has no container, so its
    // container is first looked up by the cached Guid. The Initialized handler is attached only on
    // this first resolve, so each provider event is relayed once.
    if (provider == null)
    {
      if (container == null)
        container = ServiceManager.Container[Guid];

      provider = container.Resolve<IDatabaseProvider>();

      if (provider == null)
        throw new InvalidOperationException("Container doesn't contain database provider object.");

      provider.Initialized += new EventHandler(provider_Initialized);
    }

    return provider;
  }

  /// <summary>
  /// Forwards with the provider as sender, not this descriptor.
  /// </summary>
  private void provider_Initialized(object sender, EventArgs e)
  {
    if (Initialized != null)
      Initialized(sender, e);
  }

  #region IDatabaseProvider Members

  public event EventHandler Initialized;

  #endregion
}
