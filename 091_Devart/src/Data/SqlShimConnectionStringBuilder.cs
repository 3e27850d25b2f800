/*
 * Connection-string builder that maps a fixed set of common keywords, with their alternate
 * spellings, onto typed settings with fixed defaults. The caller supplies the canonical keyword
 * array and a Hashtable from spelling to index, and AddCommonKeywords fills slots 0 to 17 of both.
 * Every keyword access resolves a name to an index through the Hashtable and then dispatches on
 * that index in GetAt, SetAt or Reset; these methods are virtual, so overrides can handle further
 * indices. Property setters call a or b with the canonical keyword before storing the value, while
 * Remove and ShouldSerialize pass the canonical name from the array to the base.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1560838;

namespace Devart.Data
{
  internal abstract class SqlShimConnectionStringBuilder : ConnectionStringBuilderBase
  {
    /// <summary>
    /// Writes the canonical names into slots 0 to 17 and adds every accepted spelling to the map,
    /// so both Connect Timeout and Connection Timeout point to 6. The array needs at least
    /// LastKeywordIndex + 1 = 18 slots, and Hashtable.Add throws ArgumentException if the map
    /// already holds one of these names.
    /// </summary>
    protected static void AddCommonKeywords(string[] keywordsArray, Hashtable keywordsMap)
    {
      keywordsArray[0] = "Persist Security Info";
      keywordsArray[2] = "Pooling";
      keywordsArray[3] = "Min Pool Size";
      keywordsArray[4] = "Max Pool Size";
      keywordsArray[5] = "Connection Lifetime";
      keywordsArray[6] = "Connection Timeout";
      keywordsArray[16] =
        "Default Command Timeout";
      keywordsArray[7] = "Proxy Host";
      keywordsArray[8] = "Proxy Port";
      keywordsArray[9] = "Proxy User";
      keywordsArray[10] = "Proxy Password";
      keywordsArray[1] = "Initialization Command";
      keywordsArray[14] = "Run Once Command";
      keywordsArray[11] = "Metadata Server";
      keywordsArray[12] = "Cache Folder";
      keywordsArray[13] = "UTC Dates";
      keywordsArray[15] = "Readonly";
      // Local SQL Engine takes the last common slot; no slot after it is written here.
      keywordsArray[LastKeywordIndex] = "Local SQL Engine";
      keywordsMap.Add((object) "Persist Security Info", (object) 0);
      keywordsMap.Add((object) "PersistSecurityInfo", (object) 0);
      keywordsMap.Add((object) "Pooling", (object) 2);
      keywordsMap.Add((object) "Min Pool Size", (object) 3);
      keywordsMap.Add((object) "Max Pool Size", (object) 4);
      keywordsMap.Add((object) "Connection Lifetime", (object) 5);
      keywordsMap.Add((object) "Connection Timeout", (object) 6);
      keywordsMap.Add((object) "Connect Timeout", (object) 6);
      keywordsMap.Add((object) "Default Command Timeout", (object) 16);
      keywordsMap.Add((object) "DefaultCommandTimeout", (object) 16);
      keywordsMap.Add((object) "Proxy Host", (object) 7);
      keywordsMap.Add((object) "Proxy Port", (object) 8);
      keywordsMap.Add((object) "Proxy User", (object) 9);
      keywordsMap.Add((object) "Proxy Password", (object) 10);
      keywordsMap.Add((object) "Initialization Command", (object) 1);
      keywordsMap.Add((object) "InitializationCommand", (object) 1);
      keywordsMap.Add((object) "Run Once Command", (object) 14);
      keywordsMap.Add((object) "RunOnceCommand", (object) 14);
      keywordsMap.Add((object) "UTC Dates", (object) 13);
      keywordsMap.Add((object) "UTCDates", (object) 13);
      keywordsMap.Add((object) "Metadata Server", (object) 11);
      keywordsMap.Add((object) "MetadataServer", (object) 11);
      keywordsMap.Add((object) "Cache Folder", (object) 12);
      keywordsMap.Add((object) "CacheFolder", (object) 12);
      keywordsMap.Add((object) "Readonly", (object) 15);
      keywordsMap.Add((object) "Local SQL Engine", (object) LastKeywordIndex);
      keywordsMap.Add((object) "LocalSQLEngine", (object) LastKeywordIndex);
    }

    /// <summary>
    /// Index constants for the switches in GetAt, SetAt and Reset. They must stay equal to the
    /// numbers AddCommonKeywords stores, because the map's values are what those switches receive.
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

    /// <summary>
    /// Highest index AddCommonKeywords fills, equal to CommonKeywords.LocalSQLEngine.
    /// </summary>
    protected const int LastKeywordIndex = 17;
    private bool persistSecurityInfo;
    /// <summary>
    /// Proxy settings start with an empty host, user and password and port 3128, the same values
    /// Reset restores.
    /// </summary>
    private ProxyOptions proxyOptions = new ProxyOptions(string.Empty, 3128, string.Empty, string.Empty);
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
    /// Canonical keyword per index, used for Keys, Values and the names passed to the base builder.
    /// </summary>
    private readonly string[] validKeywords;
    /// <summary>
    /// Maps every accepted spelling to its boxed int index; ContainsKey, Remove, ShouldSerialize,
    /// TryGetValue and GetIndex all look names up here.
    /// </summary>
    private readonly Hashtable keywords;

    internal SqlShimConnectionStringBuilder(string[] keywordsArray, Hashtable keywordsMap)
    {
      // Both collections are kept by reference, not copied, so later changes the caller makes to
      // them show through here.
      this.validKeywords = keywordsArray;
      this.keywords = keywordsMap;
      // These defaults must match the values in Reset, which restores them one keyword at a time.
      this.persistSecurityInfo = false;
      this.pooling             = true;
      this.minPoolSize = 0;
      this.maxPoolSize = 100;
      this.connectionLifetime = 0;
      this.connectionTimeout = 60;
      this.defaultCommandTimeout = 60;
      // dtj starts empty, the value Reset gives it for Initialization Command.
      this.dtj = "";
      this.metadataServer = null;
      this.cacheFolder = null;
      this.utcDates = false;
      this.readonlyMode = false;
      this.localSQLEngine = true;
    }

    /// <summary>
    /// Each setter calls a for bool and int settings, or b for string settings, passing the
    /// canonical keyword before it stores the new value.
    /// </summary>
    [DisplayName("Persist Security Info")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Security")]
    [LocalizedDescription("DbConnectionString_PersistSecurityInfo")]
    public bool PersistSecurityInfo
    {
      get
      {
        return this.persistSecurityInfo;
      }
      set
      {
        this.a("Persist Security Info", value);
        this.persistSecurityInfo = value;
      }
    }

    [Category("Pooling")]
    [LocalizedDescription("DbConnectionString_Pooling")]
    [DisplayName("Pooling")]
    [RefreshProperties(RefreshProperties.All)]
    public bool Pooling
    {
      get
      {
        return this.pooling;
      }
      set
      {
        this.a("Pooling", value);
        this.pooling = value;
      }
    }

    [Category("Pooling")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("DbConnectionString_MinPoolSize")]
    [DisplayName("Min Pool Size")]
    public int MinPoolSize
    {
      get
      {
        return this.minPoolSize;
      }
      set
      {
        this.a("Min Pool Size", value);
        this.minPoolSize = value;
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [Category("Pooling")]
    [LocalizedDescription("DbConnectionString_MaxPoolSize")]
    [DisplayName("Max Pool Size")]
    public int MaxPoolSize
    {
      get
      {
        return this.maxPoolSize;
      }
      set
      {
        this.a("Max Pool Size", value);
        this.maxPoolSize = value;
      }
    }

    [Category("Pooling")]
    [LocalizedDescription("DbConnectionString_ConnectionLifetime")]
    [DisplayName("Connection Lifetime")]
    [RefreshProperties(RefreshProperties.All)]
    public int ConnectionLifetime
    {
      get
      {
        return this.connectionLifetime;
      }
      set
      {
        this.a("Connection Lifetime", value);
        this.connectionLifetime = value;
      }
    }

    [Category("Initialization")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Connection Timeout")]
    [LocalizedDescription("DbConnectionString_ConnectionTimeout")]
    public int ConnectionTimeout
    {
      get
      {
        return this.connectionTimeout;
      }
      set
      {
        this.a("Connection Timeout", value);
        this.connectionTimeout = value;
      }
    }

    [LocalizedDescription("ConnectionString_DefaultCommandTimeout")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Initialization")]
    [DisplayName("Default Command Timeout")]
    public int DefaultCommandTimeout
    {
      get
      {
        return this.defaultCommandTimeout;
      }
      set
      {
        this.a("Default Command Timeout", value);
        this.defaultCommandTimeout = value;
      }
    }

    /// <summary>
    /// Proxy values are held in proxyOptions rather than in fields of their own, and are read and
    /// written through its accessors.
    /// </summary>
    [Category("Proxy Options")]
    [LocalizedDescription("ProxyOptions_Host")]
    [DisplayName("Proxy Host")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyHost
    {
      get
      {
        return this.proxyOptions.a();
      }
      set
      {
        this.b("Proxy Host", value);
        this.proxyOptions.a(value);
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [Category("Proxy Options")]
    [DisplayName("Proxy Port")]
    [LocalizedDescription("ProxyOptions_Port")]
    public int ProxyPort
    {
      get
      {
        return this.proxyOptions.b();
      }
      set
      {
        this.a("Proxy Port", value);
        this.proxyOptions.a(value);
      }
    }

    [Category("Proxy Options")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Proxy User")]
    [LocalizedDescription("ProxyOptions_User")]
    public string ProxyUser
    {
      get
      {
        return this.proxyOptions.c();
      }
      set
      {
        this.b("Proxy User", value);
        this.proxyOptions.b(value);
      }
    }

    /// <summary>
    /// PasswordPropertyText makes property grids mask the value.
    /// </summary>
    [DisplayName("Proxy Password")]
    [LocalizedDescription("ProxyOptions_Password")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Proxy Options")]
    [PasswordPropertyText(true)]
    public string ProxyPassword
    {
      get
      {
        return this.proxyOptions.d();
      }
      set
      {
        this.b("Proxy Password", value);
        this.proxyOptions.c(value);
      }
    }

    [LocalizedDescription("ConnectionString_UtcDates")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Initialization")]
    [DisplayName("UTC Dates")]
    public bool UtcDates
    {
      get
      {
        return this.utcDates;
      }
      set
      {
        this.a("UTC Dates", value);
        this.utcDates = value;
      }
    }

    [Category("Initialization")]
    [LocalizedDescription("ConnectionString_Readonly")]
    [DisplayName("Readonly")]
    [RefreshProperties(RefreshProperties.All)]
    public bool Readonly
    {
      get
      {
        return this.readonlyMode;
      }
      set
      {
        this.a("Readonly", value);
        this.readonlyMode = value;
      }
    }

    /// <summary>
    /// MetadataServer and CacheFolder are internal, hidden from browsing and have no DisplayName,
    /// yet they are still reached by keyword through GetAt and SetAt.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Browsable(false)]
    internal string MetadataServer
    {
      get
      {
        return this.metadataServer;
      }
      set
      {
        this.b("Metadata Server", value);
        this.metadataServer = value;
      }
    }

    [Browsable(false)]
    [RefreshProperties(RefreshProperties.All)]
    internal string CacheFolder
    {
      get
      {
        return this.cacheFolder;
      }
      set
      {
        this.b("Cache Folder", value);
        this.cacheFolder = value;
      }
    }

    [Category("Initialization")]
    [LocalizedDescription("ConnectionString_LocalSQLEngine")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Local SQL Engine")]
    public bool LocalSQLEngine
    {
      get
      {
        return this.localSQLEngine;
      }
      set
      {
        this.a("Local SQL Engine", value);
        this.localSQLEngine = value;
      }
    }

    /// <summary>
    /// Reading an unknown keyword throws NotSupportedException from GetIndex. Writing null removes
    /// the keyword and restores its default. Any other value goes to SetAt: this["Connect Timeout"]
    /// = "30" resolves to index 6, converts to 30 and sets ConnectionTimeout.
    /// </summary>
    public override object this[string keyword]
    {
      get
      {
        int index = this.GetIndex(keyword);
        return this.GetAt(index);
      }
      set
      {
        if (value != null)
          this.SetAt(this.GetIndex(keyword), keyword, value);
        else
          this.Remove(keyword);
      }
    }

    [Browsable(false)]
    public override bool IsFixedSize
    {
      // The keyword set is fixed; only the values change.
      get
      {
        return true;
      }
    }

    public override ICollection Keys
    {
      get
      {
        // Returns the array itself, so Keys lists only canonical names, never aliases such as
        // Connect Timeout.
        return validKeywords;
      }
    }

    public override ICollection Values
    {
      get
      {
        // Values come in the same order as Keys. A subclass whose array is longer than 18 must
        // handle the extra indices in its GetAt override, or this throws.
        object[] values = new object[this.validKeywords.Length];
        for (int index = 0; index < this.validKeywords.Length; index ++)
          values[index] = GetAt(index);
        return values;
      }
    }

    public override void Clear()
    {
      // After base.Clear, every index goes through the virtual Reset so the typed fields return to
      // their defaults as well.
      base.Clear();
      for (int index = 0; index < this.validKeywords.Length; index ++)
        Reset(index);
    }

    public override bool ContainsKey(string keyword)
    {
      ArgumentGuard.a(keyword, "keyword");
      // Aliases count, so ContainsKey("Connect Timeout") is true even though Keys holds only
      // Connection Timeout.
      return keywords.ContainsKey(keyword);
    }

    public override bool EquivalentTo(ConnectionStringBuilderBase connectionStringBuilder, bool loginOnly)
    {
      // A builder of any other type is never equivalent; for a matching type the base comparison
      // decides.
      SqlShimConnectionStringBuilder scsb = connectionStringBuilder as SqlShimConnectionStringBuilder;
      if (scsb == null)
        return false;
      return base.EquivalentTo(connectionStringBuilder, loginOnly);
    }

    public override bool Remove(string keyword)
    {
      ArgumentGuard.a(keyword, "keyword");
      object index;
      // An alias is turned into its canonical name before the base removal: Remove("Connect
      // Timeout") removes Connection Timeout and sets connectionTimeout back to 60. Any known
      // keyword returns true, whether it was set or not.
      if (ArgumentGuard.a(keywords, keyword, out index))
      {
        base.Remove(validKeywords[(int) index]);
        Reset((int) index);
        return true;
      }
      return false;
    }

    public override bool ShouldSerialize(string keyword)
    {
      ArgumentGuard.a(keyword, "keyword");
      object index;
      // The base is asked under the canonical name, so an alias and the canonical spelling give
      // the same answer; an unknown keyword gives false.
      if (ArgumentGuard.a(keywords, keyword, out index))
        return base.ShouldSerialize(validKeywords[(int) index]);
      return false;
    }

    public override bool TryGetValue(string keyword, out object value)
    {
      // A known keyword always succeeds with its current value, default included; for example, Max
      // Pool Size gives 100 when it was never set.
      object index;
      if (ArgumentGuard.a(keywords, keyword, out index))
      {
        value = GetAt((int) index);
        return true;
      }
      value = null;
      return false;
    }

    /// <summary>
    /// Builds ConnectionStringPropertyDescriptor instances, keyed by display name, for the
    /// properties displayed as Integrated Security, Password and User Id, then calls
    /// base.GetProperties with the same table. Integrated Security keeps its read-only state and
    /// turns on refresh after changes, while Password and User Id become writable with refresh off.
    /// Properties with any other display name are skipped.
    /// </summary>
    protected override void GetProperties(Hashtable propertyDescriptors)
    {
      bool isIntegratedAndDisabled = false;
      bool isReadOnly = false;
      string displayName = null;
      // Passing true skips any custom type descriptor, so the listing comes from the type's own
      // properties.
      foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(this, true))
      {
        isIntegratedAndDisabled = false;
        isReadOnly = false;
        displayName = prop.DisplayName;
        if ("Integrated Security" == displayName)
        {
          isIntegratedAndDisabled = true;
          isReadOnly = prop.IsReadOnly;
        }
        else if ("Password" == displayName || "User Id" == displayName)
        {
          isReadOnly = false;
        }
        else
        {
          continue;
        }

        // The attributes are copied so the new descriptor keeps the same DisplayName, and
        // therefore the same keyword, as the property it replaces.
        Attribute[] attributes = GetAttributeArrayFromCollection(prop.Attributes);
        ConnectionStringPropertyDescriptor p =
          new ConnectionStringPropertyDescriptor(prop.Name, prop.ComponentType,
            prop.PropertyType, isReadOnly, attributes);
        p.SetRefreshOnChange(isIntegratedAndDisabled);
        propertyDescriptors[displayName] = p;
      }
      base.GetProperties(propertyDescriptors);
    }

    private Attribute[] GetAttributeArrayFromCollection(AttributeCollection collection)
    {
      Attribute[] array = new Attribute[collection.Count];
      collection.CopyTo(array, 0);
      return array;
    }

    /// <summary>
    /// Resolves any accepted spelling to its index; an unknown keyword throws NotSupportedException
    /// naming the keyword as given.
    /// </summary>
    private int GetIndex(string keyword)
    {
      ArgumentGuard.a(keyword, "keyword");
      object index;
      if (ArgumentGuard.a(keywords, keyword, out index))
        return (int) index;
      throw new NotSupportedException(ResourceMessages.a("KeywordNotSupported", keyword));
    }

    /// <summary>
    /// Index 1 and index 14 read through d() and e(), and the two internal string settings read
    /// their fields directly. Every other index returns its property.
    /// </summary>
    protected virtual object GetAt(int index)
    {
      switch(index)
      {
        case 0:
          return this.PersistSecurityInfo;
        case CommonKeywords.Pooling:
          return  Pooling;
        case CommonKeywords.MinPoolSize:
          return  MinPoolSize;
        case CommonKeywords.MaxPoolSize:
          return  MaxPoolSize;
        case CommonKeywords.ConnectionLifetime:
          return  ConnectionLifetime;
        case CommonKeywords.ConnectionTimeout:
          return  ConnectionTimeout;
        case CommonKeywords.DefaultCommandTimeout:
          return  DefaultCommandTimeout;
        case CommonKeywords.ProxyHost:
          return  ProxyHost;
        case CommonKeywords.ProxyPort:
          return  ProxyPort;
        case CommonKeywords.ProxyUser:
          return  ProxyUser;
        case CommonKeywords.ProxyPassword:
          return  ProxyPassword;
        case CommonKeywords.InitializationCommand:
          return  this.d();
        case CommonKeywords.RunOnceCommand:
          return  this.e();
        case CommonKeywords.MetadataServer:
          return  metadataServer;
        case CommonKeywords.CacheFolder:
          return  cacheFolder;
        case CommonKeywords.UtcDates:
          return  UtcDates;
        case CommonKeywords.Readonly:
          return  Readonly;
        case CommonKeywords.LocalSQLEngine:
          return LocalSQLEngine;
        // Indices past the common set land here unless a subclass override handles them first.
        default:
          throw new NotSupportedException(ResourceMessages.a("KeywordNotSupported", validKeywords[ index]));
      }
    }

    /// <summary>
    /// Each value is converted before its setter runs, so a failed conversion throws
    /// InvalidOperationException and leaves the old setting in place. Bool keywords accept whatever
    /// ValueConverter.ToBoolean2 accepts, ints go through Convert.ToInt32, and strings go through
    /// IConvertible. The keyword is used only in the error message for an unknown index.
    /// </summary>
    protected virtual void SetAt(int index, string keyword, object value)
    {
      switch(index)
      {
        case 0:
          this.PersistSecurityInfo = ValueConverter.ToBoolean2(value);
          return;
        case CommonKeywords.Pooling:
          Pooling = ValueConverter.ToBoolean2(value);
          return;
        case CommonKeywords.MinPoolSize:
          MinPoolSize = ValueConverter.ToInt322(value);
          return;
        case CommonKeywords.MaxPoolSize:
          MaxPoolSize = ValueConverter.ToInt322(value);
          return;
        case CommonKeywords.ConnectionLifetime:
          ConnectionLifetime = ValueConverter.ToInt322(value);
          return;
        case CommonKeywords.ConnectionTimeout:
          ConnectionTimeout = ValueConverter.ToInt322(value);
          return;
        case CommonKeywords.DefaultCommandTimeout:
          DefaultCommandTimeout = ValueConverter.ToInt322(value);
          return;
        case CommonKeywords.ProxyHost:
          ProxyHost = ValueConverter.ToText(value);
          return;
        case CommonKeywords.ProxyPort:
          ProxyPort = ValueConverter.ToInt322(value);
          return;
        case CommonKeywords.ProxyUser:
          ProxyUser = ValueConverter.ToText(value);
          return;
        case CommonKeywords.ProxyPassword:
          ProxyPassword = ValueConverter.ToText(value);
          return;
        case CommonKeywords.InitializationCommand:
          // Initialization Command and Run Once Command are stored through a and b rather than
          // through properties.
          this.a(ValueConverter.ToText(value));
          return;
        case CommonKeywords.RunOnceCommand:
          this.b(ValueConverter.ToText(value));
          return;
        case CommonKeywords.MetadataServer:
          MetadataServer = ValueConverter.ToText(value);
          return;
        case CommonKeywords.CacheFolder:
          CacheFolder = ValueConverter.ToText(value);
          return;
        case CommonKeywords.UtcDates:
          UtcDates = ValueConverter.ToBoolean2(value);
          return;
        case CommonKeywords.Readonly:
          Readonly = ValueConverter.ToBoolean2(value);
          return;
        case CommonKeywords.LocalSQLEngine:
          LocalSQLEngine = ValueConverter.ToBoolean2(value);
          return;
        default:
          throw new NotSupportedException(ResourceMessages.a("KeywordNotSupported", keyword));
      }
    }

    /// <summary>
    /// Writes the fields directly and skips the property setters, so a and b are not called. The
    /// values must stay equal to the constructor defaults; for example, Max Pool Size goes back to
    /// 100 and Proxy Port to 3128.
    /// </summary>
    protected virtual void Reset(int index)
    {
      switch(index)
      {
        case 0:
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
          proxyOptions.a(string.Empty);
          return;
        case CommonKeywords.ProxyPort:
          proxyOptions.a(3128);
          return;
        case CommonKeywords.ProxyUser:
          proxyOptions.b(string.Empty);
          return;
        case CommonKeywords.ProxyPassword:
          proxyOptions.c(string.Empty);
          return;
        case CommonKeywords.InitializationCommand:
          dtj = "";
          return;
        case CommonKeywords.RunOnceCommand:
          dtk = "";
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
          throw new NotSupportedException(ResourceMessages.a("KeywordNotSupported", this.validKeywords[index]));
      }
    }
  }
}
