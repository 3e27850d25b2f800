/*
 * Keeps the connection-string settings shared by every builder of this family as typed fields,
 * over a fixed keyword set. AddCommonKeywords fills a canonical-name array and an alias map, which
 * are then handed to the constructor. Every lookup turns a keyword or alias into an integer index
 * through the map, and the virtual GetAt, SetAt and Reset switch on that index. Property setters
 * pass the value to SetValue under the canonical name before updating their field, so the base's
 * stored entries and the typed fields change together. Remove and Clear drop the base entries and
 * put the fields back to their defaults.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data.Common;
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1294312;

namespace Devart.Data
{
  internal abstract class SqlShimConnectionStringBuilder : ConnectionStringBuilderBase
  {
    /// <summary>
    /// Index of Local SQL Engine, the highest slot AddCommonKeywords fills, so the keyword array
    /// passed in needs at least LastKeywordIndex + 1 = 18 slots.
    /// </summary>
    protected const int LastKeywordIndex = 17;

    private bool persistSecurityInfo;
    private string metadataServer;
    private string cacheFolder;
    private bool utcDates;
    private bool readonlyMode;
    private bool pooling;
    private int minPoolSize;
    private int maxPoolSize;
    private int connectionLifetime;
    private int connectionTimeout;
    private int defaultCommandTimeout;
    private bool localSQLEngine;
    /// <summary>
    /// Canonical keyword names indexed by the CommonKeywords values; the same array is returned as
    /// Keys.
    /// </summary>
    private readonly string[] validKeywords;
    /// <summary>
    /// Maps each accepted spelling, canonical or alias, to its boxed int index in validKeywords.
    /// </summary>
    private readonly Hashtable keywords;
    /// <summary>
    /// Proxy settings live in this object rather than in separate fields; port 3128 and empty
    /// strings are the defaults that Reset restores.
    /// </summary>
    private ProxyOptions proxyOptions = new ProxyOptions(String.Empty, 3128, String.Empty, String.Empty);

    /// <summary>
    /// Fills slots 0 through 17 of keywordsArray and the alias entries of keywordsMap.
    /// Hashtable.Add throws ArgumentException on a key already present, so a given map can go
    /// through this method only once.
    /// </summary>
    protected static void AddCommonKeywords(string[] keywordsArray, Hashtable keywordsMap)
    {
      keywordsArray[CommonKeywords.PersistSecurityInfo] = "Persist Security Info";
      keywordsArray[CommonKeywords.Pooling] = "Pooling";
      keywordsArray[CommonKeywords.MinPoolSize] = "Min Pool Size";
      keywordsArray[CommonKeywords.MaxPoolSize] = "Max Pool Size";
      keywordsArray[CommonKeywords.ConnectionLifetime] = "Connection Lifetime";
      keywordsArray[CommonKeywords.ConnectionTimeout] = "Connection Timeout";
      keywordsArray[CommonKeywords.DefaultCommandTimeout] = "Default Command Timeout";
      keywordsArray[CommonKeywords.ProxyHost] = "Proxy Host";
      keywordsArray[CommonKeywords.ProxyPort] = "Proxy Port";
      keywordsArray[CommonKeywords.ProxyUser] = "Proxy User";
      keywordsArray[CommonKeywords.ProxyPassword] = "Proxy Password";
      keywordsArray[CommonKeywords.InitializationCommand] = "Initialization Command";
      keywordsArray[CommonKeywords.RunOnceCommand] = "Run Once Command";
      keywordsArray[CommonKeywords.MetadataServer] = "Metadata Server";
      keywordsArray[CommonKeywords.CacheFolder] = "Cache Folder";
      keywordsArray[CommonKeywords.UtcDates] = "UTC Dates";
      keywordsArray[CommonKeywords.Readonly] = "Readonly";
      keywordsArray[LastKeywordIndex] = "Local SQL Engine";

      // Several settings accept a second spelling, such as PersistSecurityInfo without spaces;
      // both spellings map to the same index, so either one reaches the same field.
      keywordsMap.Add("Persist Security Info", CommonKeywords.PersistSecurityInfo);
      keywordsMap.Add("PersistSecurityInfo", CommonKeywords.PersistSecurityInfo);
      keywordsMap.Add("Pooling", CommonKeywords.Pooling);
      keywordsMap.Add("Min Pool Size", CommonKeywords.MinPoolSize);
      keywordsMap.Add("Max Pool Size", CommonKeywords.MaxPoolSize);
      keywordsMap.Add("Connection Lifetime", CommonKeywords.ConnectionLifetime);
      keywordsMap.Add("Connection Timeout", CommonKeywords.ConnectionTimeout);
      // Connect Timeout is an alias only; Keys and the base entries still use the canonical
      // Connection Timeout.
      keywordsMap.Add("Connect Timeout", CommonKeywords.ConnectionTimeout);
      keywordsMap.Add("Default Command Timeout", CommonKeywords.DefaultCommandTimeout);
      keywordsMap.Add("DefaultCommandTimeout", CommonKeywords.DefaultCommandTimeout);
      keywordsMap.Add("Proxy Host", CommonKeywords.ProxyHost);
      keywordsMap.Add("Proxy Port", CommonKeywords.ProxyPort);
      keywordsMap.Add("Proxy User", CommonKeywords.ProxyUser);
      keywordsMap.Add("Proxy Password", CommonKeywords.ProxyPassword);
      keywordsMap.Add("Initialization Command", CommonKeywords.InitializationCommand);
      keywordsMap.Add("InitializationCommand", CommonKeywords.InitializationCommand);
      keywordsMap.Add("Run Once Command", CommonKeywords.RunOnceCommand);
      keywordsMap.Add("RunOnceCommand", CommonKeywords.RunOnceCommand);
      keywordsMap.Add("UTC Dates", CommonKeywords.UtcDates);
      keywordsMap.Add("UTCDates", CommonKeywords.UtcDates);
      keywordsMap.Add("Metadata Server", CommonKeywords.MetadataServer);
      keywordsMap.Add("MetadataServer", CommonKeywords.MetadataServer);
      keywordsMap.Add("Cache Folder", CommonKeywords.CacheFolder);
      keywordsMap.Add("CacheFolder", CommonKeywords.CacheFolder);
      keywordsMap.Add("Readonly", CommonKeywords.Readonly);
      keywordsMap.Add("Local SQL Engine", LastKeywordIndex);
      keywordsMap.Add("LocalSQLEngine", LastKeywordIndex);
    }

    /// <summary>
    /// Keeps the given array and map as references without copying them, and sets each field to the
    /// same default that Reset writes, for example Max Pool Size 100 and both timeouts 60.
    /// </summary>
    internal SqlShimConnectionStringBuilder(string[] keywordsArray, Hashtable keywordsMap)
    {
      validKeywords = keywordsArray;
      keywords = keywordsMap;
      persistSecurityInfo = false;
      pooling = true;
      minPoolSize = 0;
      maxPoolSize = 100;
      connectionLifetime = 0;
      connectionTimeout = 60;
      defaultCommandTimeout = 60;
      initializationCommand = "";
      metadataServer = null;
      cacheFolder = null;
      utcDates = false;
      readonlyMode = false;
      localSQLEngine = true;
    }

    [
    Category("Security"),
    RefreshProperties(RefreshProperties.All),
    LocalizedDescription("DbConnectionString_PersistSecurityInfo"),
    DisplayName("Persist Security Info")
    ]
    public bool PersistSecurityInfo
    {
      get { return persistSecurityInfo; }
      // Every setter follows this order: SetValue records the value under the canonical keyword
      // first, and the field is written only after it returns, so a throw from SetValue leaves the
      // field unchanged.
      set
      {
        SetValue("Persist Security Info", value);
        persistSecurityInfo = value;
      }
    }

    [
    RefreshProperties(RefreshProperties.All),
    LocalizedDescription("DbConnectionString_Pooling"),
    DisplayName("Pooling"),
    Category("Pooling")
    ]
    public bool Pooling
    {
      get { return pooling; }
      set
      {
        SetValue("Pooling", value);
        pooling = value;
      }
    }

    [
    LocalizedDescription("DbConnectionString_MinPoolSize"),
    DisplayName("Min Pool Size"),
    RefreshProperties(RefreshProperties.All),
    Category("Pooling")
    ]
    public int MinPoolSize
    {
      get { return minPoolSize; }
      set
      {
        SetValue("Min Pool Size", value);
        minPoolSize = value;
      }
    }

    [
    LocalizedDescription("DbConnectionString_MaxPoolSize"),
    RefreshProperties(RefreshProperties.All),
    Category("Pooling"),
    DisplayName("Max Pool Size")
    ]
    public int MaxPoolSize
    {
      get { return maxPoolSize; }
      set
      {
        SetValue("Max Pool Size", value);
        maxPoolSize = value;
      }
    }

    [
    LocalizedDescription("DbConnectionString_ConnectionLifetime"),
    RefreshProperties(RefreshProperties.All),
    DisplayName("Connection Lifetime"),
    Category("Pooling")
    ]
    public int ConnectionLifetime
    {
      get { return connectionLifetime; }
      set
      {
        SetValue("Connection Lifetime", value);
        connectionLifetime = value;
      }
    }

    [
    LocalizedDescription("DbConnectionString_ConnectionTimeout"),
    RefreshProperties(RefreshProperties.All),
    DisplayName("Connection Timeout"),
    Category("Initialization")
    ]
    public int ConnectionTimeout
    {
      get { return connectionTimeout; }
      set
      {
        SetValue("Connection Timeout", value);
        connectionTimeout = value;
      }
    }

    [
    RefreshProperties(RefreshProperties.All),
    LocalizedDescription("ConnectionString_DefaultCommandTimeout"),
    Category("Initialization"),
    DisplayName("Default Command Timeout")
    ]
    public int DefaultCommandTimeout
    {
      get { return defaultCommandTimeout; }
      set
      {
        SetValue("Default Command Timeout", value);
        defaultCommandTimeout = value;
      }
    }

    [
    Category("Proxy Options"),
    DisplayName("Proxy Host"),
    LocalizedDescription("ProxyOptions_Host"),
    RefreshProperties(RefreshProperties.All)
    ]
    public string ProxyHost
    {
      // The four proxy properties read and write the shared proxyOptions object instead of their
      // own fields.
      get { return proxyOptions.Host; }
      set
      {
        SetValue("Proxy Host", value);
        proxyOptions.Host = value;
      }
    }

    [
    Category("Proxy Options"),
    LocalizedDescription("ProxyOptions_Port"),
    DisplayName("Proxy Port"),
    RefreshProperties(RefreshProperties.All)
    ]
    public int ProxyPort
    {
      get { return proxyOptions.Port; }
      set
      {
        SetValue("Proxy Port", value);
        proxyOptions.Port = value;
      }
    }

    [
    LocalizedDescription("ProxyOptions_User"),
    Category("Proxy Options"),
    RefreshProperties(RefreshProperties.All),
    DisplayName("Proxy User")
    ]
    public string ProxyUser
    {
      get { return proxyOptions.User; }
      set
      {
        SetValue("Proxy User", value);
        proxyOptions.User = value;
      }
    }

    [
    LocalizedDescription("ProxyOptions_Password"),
    Category("Proxy Options"),
    DisplayName("Proxy Password"),
    PasswordPropertyText(true),
    RefreshProperties(RefreshProperties.All)
    ]
    public string ProxyPassword
    {
      get { return proxyOptions.Password; }
      set
      {
        SetValue("Proxy Password", value);
        proxyOptions.Password = value;
      }
    }

    [
    Category("Initialization"),
    LocalizedDescription("ConnectionString_UtcDates"),
    DisplayName("UTC Dates"),
    RefreshProperties(RefreshProperties.All)
    ]
    public bool UtcDates
    {
      get { return utcDates; }
      set
      {
        SetValue("UTC Dates", value);
        utcDates = value;
      }
    }

    [
    DisplayName("Readonly"),
    LocalizedDescription("ConnectionString_Readonly"),
    Category("Initialization"),
    RefreshProperties(RefreshProperties.All)
    ]
    public bool Readonly
    {
      get { return readonlyMode; }
      set
      {
        SetValue("Readonly", value);
        readonlyMode = value;
      }
    }

    /// <summary>
    /// Hidden from property grids by Browsable(false) and internal in access; the indexer still
    /// reaches it through the Metadata Server keyword.
    /// </summary>
    [
    RefreshProperties(RefreshProperties.All),
    Browsable(false)
    ]
    internal string MetadataServer
    {
      get { return metadataServer; }
      set
      {
        SetValue("Metadata Server", value);
        metadataServer = value;
      }
    }

    [
    Browsable(false),
    RefreshProperties(RefreshProperties.All)
    ]
    internal string CacheFolder
    {
      get { return cacheFolder; }
      set
      {
        SetValue("Cache Folder", value);
        cacheFolder = value;
      }
    }

    [
    DisplayName("Local SQL Engine"),
    LocalizedDescription("ConnectionString_LocalSQLEngine"),
    Category("Initialization"),
    RefreshProperties(RefreshProperties.All)
    ]
    public bool LocalSQLEngine
    {
      get { return localSQLEngine; }
      set
      {
        SetValue("Local SQL Engine", value);
        localSQLEngine = value;
      }
    }

    /// <summary>
    /// Keyword lookup goes through the alias map, so any accepted spelling works; an unknown
    /// keyword makes GetIndex throw NotSupportedException, for reads and non-null writes alike.
    /// </summary>
    public override object this[string keyword]
    {
      get
      {
        int index = GetIndex(keyword);
        return GetAt(index);
      }
      set
      {
        // A null value is treated as removal, which resets the setting to its default instead of
        // storing null. An unknown keyword with a null value returns quietly, because Remove just
        // returns false.
        if (value != null)
        {
          SetAt(GetIndex(keyword), keyword, value);
          return;
        }
        Remove(keyword);
      }
    }

    [Browsable(false)]
    public override bool IsFixedSize
    {
      get { return true; }
    }

    /// <summary>
    /// Returns the canonical names only, never the alias spellings, and hands out the field array
    /// itself.
    /// </summary>
    public override ICollection Keys
    {
      get { return validKeywords; }
    }

    /// <summary>
    /// Reads every slot through GetAt, defaults included, so any index beyond 17 in the supplied
    /// array must be handled by an overriding GetAt.
    /// </summary>
    public override ICollection Values
    {
      get
      {
        object[] values = new object[validKeywords.Length];
        for (int i = 0; i < validKeywords.Length; i++)
          values[i] = GetAt(i);
        return values;
      }
    }

    /// <summary>
    /// Base entries are cleared first, then every index is put back to its default with Reset, so
    /// the fields match an empty connection string again.
    /// </summary>
    public override void Clear()
    {
      base.Clear();
      for (int i = 0; i < validKeywords.Length; i++)
        Reset(i);
    }

    /// <summary>
    /// Answers whether the keyword is a recognized spelling, not whether it has been set:
    /// ContainsKey("Connect Timeout") is true on a fresh builder.
    /// </summary>
    public override bool ContainsKey(string keyword)
    {
      ArgumentGuard.CheckNotNull(keyword, "keyword");
      return keywords.ContainsKey(keyword);
    }

    public override bool EquivalentTo(ConnectionStringBuilderBase connectionStringBuilder, bool loginOnly)
    {
      SqlShimConnectionStringBuilder builder = connectionStringBuilder as SqlShimConnectionStringBuilder;
      if (builder == null)
        return false;
      // Only builders of this family are compared; the loginOnly flag is passed on.
      return base.EquivalentTo(connectionStringBuilder, loginOnly);
    }

    /// <summary>
    /// Resolves an alias to its canonical name before removing the base entry, then restores the
    /// field default. For example, Remove("Connect Timeout") maps to index 6, removes Connection
    /// Timeout and sets connectionTimeout back to 60. Unknown keywords return false without
    /// touching anything.
    /// </summary>
    public override bool Remove(string keyword)
    {
      ArgumentGuard.CheckNotNull(keyword, "keyword");
      object index;
      if (ArgumentGuard.TryGetValue(keywords, keyword, out index))
      {
        base.Remove(validKeywords[(int)index]);
        Reset((int)index);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Like Remove, this translates the spelling to the canonical name, because that is the name
    /// the setters pass to SetValue; unknown keywords give false.
    /// </summary>
    public override bool ShouldSerialize(string keyword)
    {
      ArgumentGuard.CheckNotNull(keyword, "keyword");
      object index;
      if (ArgumentGuard.TryGetValue(keywords, keyword, out index))
        return base.ShouldSerialize(validKeywords[(int)index]);
      return false;
    }

    /// <summary>
    /// Succeeds for any recognized keyword, whether set or not, and returns the current field
    /// value, which may be a default.
    /// </summary>
    public override bool TryGetValue(string keyword, out object value)
    {
      object index;
      if (ArgumentGuard.TryGetValue(keywords, keyword, out index))
      {
        value = GetAt((int)index);
        return true;
      }
      value = null;
      return false;
    }

    /// <summary>
    /// Adds custom descriptors for only three display names: Integrated Security, Password and User
    /// Id. None of the properties declared in this class carry those names. Every other property is
    /// skipped here and left to the base call at the end.
    /// </summary>
    protected override void GetProperties(Hashtable propertyDescriptors)
    {
      bool notifyChanges = false;
      bool isReadOnly = false;
      string displayName = null;
      foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(this, true))
      {
        // Both flags are reset on each pass so that one property's settings do not carry over to
        // the next.
        notifyChanges = false;
        isReadOnly = false;
        displayName = descriptor.DisplayName;
        if (displayName == "Integrated Security")
        {
          // Integrated Security is the only one whose descriptor notifies on change and keeps its
          // original read-only state; Password and User Id always come out writable.
          notifyChanges = true;
          isReadOnly = descriptor.IsReadOnly;
        }
        else if (displayName != "Password" && displayName != "User Id")
        {
          continue;
        }
        Attribute[] attributes = GetAttributeArrayFromCollection(descriptor.Attributes);
        // The copied attributes carry the original property's metadata, such as category and
        // display name, over to the new descriptor.
        DictionaryPropertyDescriptor dictionaryDescriptor = new DictionaryPropertyDescriptor(descriptor.Name, descriptor.ComponentType, descriptor.PropertyType, isReadOnly, attributes);
        dictionaryDescriptor.SetNotifyChanges(notifyChanges);
        // Keyed by display name, so a later write under the same name replaces this entry.
        propertyDescriptors[displayName] = dictionaryDescriptor;
      }
      base.GetProperties(propertyDescriptors);
    }

    /// <summary>
    /// Copies the collection into a fresh array sized to its Count, because the descriptor
    /// constructor takes an array.
    /// </summary>
    private Attribute[] GetAttributeArrayFromCollection(AttributeCollection collection)
    {
      Attribute[] attributes = new Attribute[collection.Count];
      collection.CopyTo(attributes, 0);
      return attributes;
    }

    /// <summary>
    /// Shared by both indexer accessors; a null keyword is rejected before the map lookup.
    /// </summary>
    private int GetIndex(string keyword)
    {
      ArgumentGuard.CheckNotNull(keyword, "keyword");
      object index;
      if (ArgumentGuard.TryGetValue(keywords, keyword, out index))
        return (int)index;
      throw new NotSupportedException(LocalizedStrings.Format("KeywordNotSupported", keyword));
    }

    /// <summary>
    /// Virtual so that a derived builder can answer for indices beyond 17; the default branch
    /// throws for any index it does not list.
    /// </summary>
    protected virtual object GetAt(int index)
    {
      switch (index)
      {
        case CommonKeywords.PersistSecurityInfo:
          return PersistSecurityInfo;
        case CommonKeywords.Pooling:
          return Pooling;
        case CommonKeywords.MinPoolSize:
          return MinPoolSize;
        case CommonKeywords.MaxPoolSize:
          return MaxPoolSize;
        case CommonKeywords.ConnectionLifetime:
          return ConnectionLifetime;
        case CommonKeywords.ConnectionTimeout:
          return ConnectionTimeout;
        case CommonKeywords.DefaultCommandTimeout:
          return DefaultCommandTimeout;
        case CommonKeywords.ProxyHost:
          return ProxyHost;
        case CommonKeywords.ProxyPort:
          return ProxyPort;
        case CommonKeywords.ProxyUser:
          return ProxyUser;
        case CommonKeywords.ProxyPassword:
          return ProxyPassword;
        case CommonKeywords.InitializationCommand:
          return InitializationCommand;
        case CommonKeywords.RunOnceCommand:
          return RunOnceCommand;
        // Metadata Server and Cache Folder read their fields directly, which is what their
        // internal getters return as well.
        case CommonKeywords.MetadataServer:
          return metadataServer;
        case CommonKeywords.CacheFolder:
          return cacheFolder;
        case CommonKeywords.UtcDates:
          return UtcDates;
        case CommonKeywords.Readonly:
          return Readonly;
        case CommonKeywords.LocalSQLEngine:
          return LocalSQLEngine;
        default:
          // The message names the canonical keyword taken from validKeywords at this index.
          throw new NotSupportedException(LocalizedStrings.Format("KeywordNotSupported", validKeywords[index]));
      }
    }

    /// <summary>
    /// Converts the raw value to the slot's type through ValueConverter and assigns it through the
    /// property, so the setter's SetValue call also runs. The keyword argument is used only in the
    /// error message.
    /// </summary>
    protected virtual void SetAt(int index, string keyword, object value)
    {
      switch (index)
      {
        case CommonKeywords.PersistSecurityInfo:
          PersistSecurityInfo = ValueConverter.ConvertToBoolean(value);
          return;
        case CommonKeywords.Pooling:
          Pooling = ValueConverter.ConvertToBoolean(value);
          return;
        case CommonKeywords.MinPoolSize:
          MinPoolSize = ValueConverter.ConvertToInt32(value);
          return;
        case CommonKeywords.MaxPoolSize:
          MaxPoolSize = ValueConverter.ConvertToInt32(value);
          return;
        case CommonKeywords.ConnectionLifetime:
          ConnectionLifetime = ValueConverter.ConvertToInt32(value);
          return;
        case CommonKeywords.ConnectionTimeout:
          ConnectionTimeout = ValueConverter.ConvertToInt32(value);
          return;
        case CommonKeywords.DefaultCommandTimeout:
          DefaultCommandTimeout = ValueConverter.ConvertToInt32(value);
          return;
        case CommonKeywords.ProxyHost:
          ProxyHost = ValueConverter.ConvertToString(value);
          return;
        case CommonKeywords.ProxyPort:
          ProxyPort = ValueConverter.ConvertToInt32(value);
          return;
        case CommonKeywords.ProxyUser:
          ProxyUser = ValueConverter.ConvertToString(value);
          return;
        case CommonKeywords.ProxyPassword:
          ProxyPassword = ValueConverter.ConvertToString(value);
          return;
        case CommonKeywords.InitializationCommand:
          InitializationCommand = ValueConverter.ConvertToString(value);
          return;
        case CommonKeywords.RunOnceCommand:
          RunOnceCommand = ValueConverter.ConvertToString(value);
          return;
        case CommonKeywords.MetadataServer:
          MetadataServer = ValueConverter.ConvertToString(value);
          return;
        case CommonKeywords.CacheFolder:
          CacheFolder = ValueConverter.ConvertToString(value);
          return;
        case CommonKeywords.UtcDates:
          UtcDates = ValueConverter.ConvertToBoolean(value);
          return;
        case CommonKeywords.Readonly:
          Readonly = ValueConverter.ConvertToBoolean(value);
          return;
        case CommonKeywords.LocalSQLEngine:
          LocalSQLEngine = ValueConverter.ConvertToBoolean(value);
          return;
        default:
          // Unlike GetAt and Reset, this message uses the caller's spelling of the keyword.
          throw new NotSupportedException(LocalizedStrings.Format("KeywordNotSupported", keyword));
      }
    }

    /// <summary>
    /// Writes backing fields directly, bypassing SetValue, so it never touches the base's stored
    /// entries; Remove and Clear drop those first. Each default here equals the one set by the
    /// constructor or by the proxyOptions initializer.
    /// </summary>
    protected virtual void Reset(int index)
    {
      switch (index)
      {
        case CommonKeywords.PersistSecurityInfo:
          persistSecurityInfo = false;
          return;
        case CommonKeywords.Pooling:
          pooling = true;
          return;
        case CommonKeywords.MinPoolSize:
          minPoolSize = 0;
          return;
        case CommonKeywords.MaxPoolSize:
          maxPoolSize = 100;
          return;
        case CommonKeywords.ConnectionLifetime:
          connectionLifetime = 0;
          return;
        case CommonKeywords.ConnectionTimeout:
          connectionTimeout = 60;
          return;
        case CommonKeywords.DefaultCommandTimeout:
          defaultCommandTimeout = 60;
          return;
        case CommonKeywords.ProxyHost:
          // Writes empty strings into the existing proxyOptions object rather than creating a new
          // one.
          proxyOptions.Host = "";
          return;
        case CommonKeywords.ProxyPort:
          proxyOptions.Port = 3128;
          return;
        case CommonKeywords.ProxyUser:
          proxyOptions.User = "";
          return;
        case CommonKeywords.ProxyPassword:
          proxyOptions.Password = "";
          return;
        case CommonKeywords.InitializationCommand:
          // Both command settings reset to an empty string.
          initializationCommand = "";
          return;
        case CommonKeywords.RunOnceCommand:
          runOnceCommand = "";
          return;
        case CommonKeywords.MetadataServer:
          metadataServer = null;
          return;
        case CommonKeywords.CacheFolder:
          cacheFolder = null;
          return;
        case CommonKeywords.UtcDates:
          utcDates = false;
          return;
        case CommonKeywords.Readonly:
          readonlyMode = false;
          return;
        case CommonKeywords.LocalSQLEngine:
          localSQLEngine = true;
          return;
        default:
          throw new NotSupportedException(LocalizedStrings.Format("KeywordNotSupported", validKeywords[index]));
      }
    }

    /// <summary>
    /// Slot numbers shared by validKeywords, the alias map and the three switches. They are not in
    /// the order AddCommonKeywords lists them. LocalSQLEngine equals LastKeywordIndex, so both
    /// names refer to slot 17.
    /// </summary>
    private static class CommonKeywords
    {
      public const int PersistSecurityInfo = 0;
      public const int InitializationCommand = 1;
      public const int Pooling = 2;
      public const int MinPoolSize = 3;
      public const int MaxPoolSize = 4;
      public const int ConnectionLifetime = 5;
      public const int ConnectionTimeout = 6;
      public const int ProxyHost = 7;
      public const int ProxyPort = 8;
      public const int ProxyUser = 9;
      public const int ProxyPassword = 10;
      public const int MetadataServer = 11;
      public const int CacheFolder = 12;
      public const int UtcDates = 13;
      public const int RunOnceCommand = 14;
      public const int Readonly = 15;
      public const int DefaultCommandTimeout = 16;
      public const int LocalSQLEngine = 17;
    }
  }
}
