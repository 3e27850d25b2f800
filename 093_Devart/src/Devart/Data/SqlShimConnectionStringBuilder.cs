/*
 * Base for connection-string builders that keep typed fields for eighteen shared keywords, indexed
 * 0 to 17, next to the base class's keyword storage. A keyword, given by its canonical name or an
 * alias, becomes an index through the keywords Hashtable, and that index drives the GetAt, SetAt
 * and Reset switches. These switches are virtual, so subclasses can serve their own indices past
 * LastKeywordIndex. validKeywords maps an index back to the canonical name used for base storage
 * and for Keys. Property setters write base storage first and then the typed field.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1334925;

namespace Devart.Data
{
  internal abstract class SqlShimConnectionStringBuilder : ConnectionSettings
  {
    #region Constants

    /// <summary>
    /// Index of the final shared keyword. AddCommonKeywords writes slot 17 through it, so any
    /// keyword array passed in must hold at least 18 entries.
    /// </summary>
    protected const int LastKeywordIndex = 17;

    /// <summary>
    /// Indices into validKeywords, also stored as values in the keyword map; each must match the
    /// slot AddCommonKeywords writes for the same name.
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
    #endregion

    #region AddCommonKeywords

    /// <summary>
    /// Fills slots 0 to 17 with canonical names and maps each canonical name to its index, along
    /// with spaceless aliases for several of them and the alias Connect Timeout for Connection
    /// Timeout. Hashtable.Add throws on a duplicate key, so calling this twice on one map fails, as
    /// does calling it after any of these names was already added.
    /// </summary>
    protected static void AddCommonKeywords(string[] keywordsArray, Hashtable keywordsMap)
    {
      keywordsArray[0] = "Persist Security Info";
      keywordsArray[2] = "Pooling";
      keywordsArray[3] = "Min Pool Size";
      keywordsArray[4] = "Max Pool Size";
      keywordsArray[5] = "Connection Lifetime";
      keywordsArray[6] = "Connection Timeout";
      keywordsArray[16] = "Default Command Timeout";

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
      keywordsArray[LastKeywordIndex] = "Local SQL Engine";

      // Several names map to one index. For example, both PersistSecurityInfo and Persist Security
      // Info give 0, while validKeywords[0] holds only the spaced form.
      keywordsMap.Add("Persist Security Info", CommonKeywords.PersistSecurityInfo);
      keywordsMap.Add("PersistSecurityInfo", CommonKeywords.PersistSecurityInfo);
      keywordsMap.Add("Pooling", CommonKeywords.Pooling);
      keywordsMap.Add("Min Pool Size", CommonKeywords.MinPoolSize);
      keywordsMap.Add("Max Pool Size", CommonKeywords.MaxPoolSize);
      keywordsMap.Add("Connection Lifetime", CommonKeywords.ConnectionLifetime);
      keywordsMap.Add("Connection Timeout", CommonKeywords.ConnectionTimeout);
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

      keywordsMap.Add("Local SQL Engine", CommonKeywords.LocalSQLEngine);
      keywordsMap.Add("LocalSQLEngine", CommonKeywords.LocalSQLEngine);
    }
    #endregion

    /// <summary>
    /// Keeps the given array and map without copying them, then sets the typed fields directly,
    /// bypassing the Set*Value calls the property setters make. These defaults must stay in step
    /// with Reset.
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

    #region Properties

    private bool persistSecurityInfo;
    /// <summary>
    /// Holds the proxy host, port, user and password. The proxy properties and Reset read and
    /// change this object instead of separate fields.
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

    [Category("Security")]
    [DisplayName("Persist Security Info")]
    [LocDescription("DbConnectionString_PersistSecurityInfo")]
    [RefreshProperties(RefreshProperties.All)]
    public bool PersistSecurityInfo
    {
      get { return persistSecurityInfo; }
      // As in every property below, base storage is written under the canonical keyword before the
      // field, so if that call throws, the field keeps its old value.
      set
      {
        SetBooleanValue("Persist Security Info", value);
        persistSecurityInfo = value;
      }
    }

    [Category("Pooling")]
    [DisplayName("Pooling")]
    [LocDescription("DbConnectionString_Pooling")]
    [RefreshProperties(RefreshProperties.All)]
    public bool Pooling
    {
      get { return pooling; }
      set
      {
        SetBooleanValue("Pooling", value);
        pooling = value;
      }
    }

    [Category("Pooling")]
    [DisplayName("Min Pool Size")]
    [LocDescription("DbConnectionString_MinPoolSize")]
    [RefreshProperties(RefreshProperties.All)]
    public int MinPoolSize
    {
      get { return minPoolSize; }
      set
      {
        SetIntegerValue("Min Pool Size", value);
        minPoolSize = value;
      }
    }

    [Category("Pooling")]
    [DisplayName("Max Pool Size")]
    [LocDescription("DbConnectionString_MaxPoolSize")]
    [RefreshProperties(RefreshProperties.All)]
    public int MaxPoolSize
    {
      get { return maxPoolSize; }
      set
      {
        SetIntegerValue("Max Pool Size", value);
        maxPoolSize = value;
      }
    }

    [Category("Pooling")]
    [DisplayName("Connection Lifetime")]
    [LocDescription("DbConnectionString_ConnectionLifetime")]
    [RefreshProperties(RefreshProperties.All)]
    public int ConnectionLifetime
    {
      get { return connectionLifetime; }
      set
      {
        SetIntegerValue("Connection Lifetime", value);
        connectionLifetime = value;
      }
    }

    [Category("Initialization")]
    [DisplayName("Connection Timeout")]
    [LocDescription("DbConnectionString_ConnectionTimeout")]
    [RefreshProperties(RefreshProperties.All)]
    public int ConnectionTimeout
    {
      get { return connectionTimeout; }
      set
      {
        SetIntegerValue("Connection Timeout", value);
        connectionTimeout = value;
      }
    }

    [Category("Initialization")]
    [DisplayName("Default Command Timeout")]
    [LocDescription("ConnectionString_DefaultCommandTimeout")]
    [RefreshProperties(RefreshProperties.All)]
    public int DefaultCommandTimeout
    {
      get { return defaultCommandTimeout; }
      set
      {
        SetIntegerValue("Default Command Timeout", value);
        defaultCommandTimeout = value;
      }
    }

    [Category("Proxy Options")]
    [DisplayName("Proxy Host")]
    [LocDescription("ProxyOptions_Host")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyHost
    {
      get { return proxyOptions.Host; }
      set
      {
        SetStringValue("Proxy Host", value);
        proxyOptions.Host = value;
      }
    }

    [Category("Proxy Options")]
    [DisplayName("Proxy Port")]
    [LocDescription("ProxyOptions_Port")]
    [RefreshProperties(RefreshProperties.All)]
    public int ProxyPort
    {
      get { return proxyOptions.Port; }
      set
      {
        SetIntegerValue("Proxy Port", value);
        proxyOptions.Port = value;
      }
    }

    [Category("Proxy Options")]
    [DisplayName("Proxy User")]
    [LocDescription("ProxyOptions_User")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyUser
    {
      get { return proxyOptions.User; }
      set
      {
        SetStringValue("Proxy User", value);
        proxyOptions.User = value;
      }
    }

    [Category("Proxy Options")]
    [DisplayName("Proxy Password")]
    [LocDescription("ProxyOptions_Password")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyPassword
    {
      get { return proxyOptions.Password; }
      set
      {
        SetStringValue("Proxy Password", value);
        proxyOptions.Password = value;
      }
    }

    [Category("Initialization")]
    [DisplayName("UTC Dates")]
    [LocDescription("ConnectionString_UtcDates")]
    [RefreshProperties(RefreshProperties.All)]
    public bool UtcDates
    {
      get { return utcDates; }
      set
      {
        SetBooleanValue("UTC Dates", value);
        utcDates = value;
      }
    }

    [Category("Initialization")]
    [DisplayName("Readonly")]
    [LocDescription("ConnectionString_Readonly")]
    [RefreshProperties(RefreshProperties.All)]
    public bool Readonly
    {
      get { return readonlyMode; }
      set
      {
        SetBooleanValue("Readonly", value);
        readonlyMode = value;
      }
    }

    /// <summary>
    /// Hidden from designers. GetAt returns this field directly instead of going through the
    /// property.
    /// </summary>
    [Browsable(false)]
    [RefreshProperties(RefreshProperties.All)]
    internal string MetadataServer
    {
      get { return metadataServer; }
      set
      {
        SetStringValue("Metadata Server", value);
        metadataServer = value;
      }
    }

    [Browsable(false)]
    [RefreshProperties(RefreshProperties.All)]
    internal string CacheFolder
    {
      get { return cacheFolder; }
      set
      {
        SetStringValue("Cache Folder", value);
        cacheFolder = value;
      }
    }

    [Category("Initialization")]
    [DisplayName("Local SQL Engine")]
    [LocDescription("ConnectionString_LocalSQLEngine")]
    [RefreshProperties(RefreshProperties.All)]
    public bool LocalSQLEngine
    {
      get { return localSQLEngine; }
      set
      {
        SetBooleanValue("Local SQL Engine", value);
        localSQLEngine = value;
      }
    }

    #endregion

    #region IDictionary Members

    public override object this[string keyword]
    {
      get
      {
        // An unknown keyword throws NotSupportedException through GetIndex; an alias reads the
        // same value as its canonical name.
        int index = GetIndex(keyword);
        return GetAt(index);
      }
      set
      {
        // Null removes the keyword, which resets it to its default. Any other value is converted
        // in SetAt. For example, this["Pooling"] = "yes" finds index 2, ConvertToBoolean gives
        // true, and the Pooling setter stores it.
        if (value != null)
        {
          SetAt(GetIndex(keyword), keyword, value);
        }
        else
        {
          Remove(keyword);
        }
      }
    }

    [Browsable(false)]
    public override bool IsFixedSize
    {
      // The set of keywords is fixed by the arrays given to the constructor.
      get { return true; }
    }

    #endregion

    #region ICollection Members

    /// <summary>
    /// Only canonical names appear here, never aliases.
    /// </summary>
    public override ICollection Keys
    {
      get { return this.validKeywords; }
    }

    public override ICollection Values
    {
      get
      {
        // Values follow validKeywords order through GetAt, so unset keywords report their
        // defaults. Indices past 17 throw unless a subclass GetAt handles them.
        object[] values = new object[this.validKeywords.Length];
        for (int i = 0; i < this.validKeywords.Length; i++)
          values[i] = GetAt(i);
        return values;
      }
    }
    #endregion

    #region IDictionary Methods

    /// <summary>
    /// After base storage is cleared, every field is put back to its default through Reset, which a
    /// subclass must handle for each of its own indices.
    /// </summary>
    public override void Clear()
    {
      base.Clear();
      for (int i = 0; i < this.validKeywords.Length; ++i)
        Reset(i);
    }

    /// <summary>
    /// Looks only at the keyword map, so aliases count: ContainsKey("Connect Timeout") is true.
    /// </summary>
    public override bool ContainsKey(string keyword)
    {
      KeywordTable.CheckNull(keyword, "keyword");
      return this.keywords.ContainsKey(keyword);
    }

    /// <summary>
    /// A builder of any other type is never equivalent. For this type the comparison goes to the
    /// base class's one-argument EquivalentTo, and loginOnly is not passed on.
    /// </summary>
    public override bool EquivalentTo(ConnectionSettings connectionStringBuilder, bool loginOnly)
    {
      if (!(connectionStringBuilder is SqlShimConnectionStringBuilder)) return false;
      return base.EquivalentTo(connectionStringBuilder);
    }

    /// <summary>
    /// An alias is turned into its canonical name before the base entry is removed. For example,
    /// Remove("Connect Timeout") removes "Connection Timeout" and resets the field to 60. An
    /// unknown keyword returns false and changes nothing.
    /// </summary>
    public override bool Remove(string keyword)
    {
      KeywordTable.CheckNull(keyword, "keyword");

      object index;
      if (KeywordTable.SafelyTryGetValue(this.keywords, keyword, out index))
      {
        base.Remove(this.validKeywords[(int)index]);
        Reset((int)index);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Asks the base class about the canonical name, so an alias and its canonical form give the
    /// same answer; an unknown keyword gives false.
    /// </summary>
    public override bool ShouldSerialize(string keyword)
    {
      KeywordTable.CheckNull(keyword, "keyword");

      object index;
      if (KeywordTable.SafelyTryGetValue(this.keywords, keyword, out index))
      {
        return base.ShouldSerialize(validKeywords[(int)index]);
      }
      return false;
    }

    /// <summary>
    /// Returns true for every known keyword, whether set or not, with its current or default value
    /// from GetAt.
    /// </summary>
    public override bool TryGetValue(string keyword, out object value)
    {
      object index;
      if (KeywordTable.SafelyTryGetValue(this.keywords, keyword, out index))
      {
        value = GetAt((int)index);
        return true;
      }
      value = null;
      return false;
    }
    #endregion

    #region Protected Virtual Methods

    /// <summary>
    /// Replaces the descriptors for the properties displayed as Integrated Security, Password and
    /// User Id with KeywordPropertyDescriptors keyed by display name. All other properties are
    /// skipped here and left to the base method, which runs afterwards with the same table.
    /// TypeDescriptor.GetProperties with noCustomTypeDesc set to true reads the class's declared
    /// properties instead of a custom type description.
    /// </summary>
    protected override void GetProperties(Hashtable propertyDescriptors)
    {
      bool isIntegratedSecurity = false;
      bool propertyIsReadOnly = false;

      string name = null;

      foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(this, true))
      {
        isIntegratedSecurity = false;
        propertyIsReadOnly = false;
        name = prop.DisplayName;
        // Only Integrated Security keeps its read-only state and turns on the refresh flag, so
        // setting or resetting it calls the descriptor's RefreshComponent hook. Password and User
        // Id are always writable.
        if ("Integrated Security" == name)
        {
          isIntegratedSecurity = true;
          propertyIsReadOnly = prop.IsReadOnly;
        }
        else if ("Password" == name || "User Id" == name)
        {
          propertyIsReadOnly = false;
        }
        else
          continue;

        Attribute[] attributes = this.GetAttributeArrayFromCollection(prop.Attributes);

        KeywordPropertyDescriptor descriptor = new KeywordPropertyDescriptor(prop.Name, prop.ComponentType, prop.PropertyType, propertyIsReadOnly, attributes);
        descriptor.SetNeedsRefresh(isIntegratedSecurity);
        propertyDescriptors[name] = descriptor;
      }

      base.GetProperties(propertyDescriptors);
    }
    #endregion

    #region Protected Methods

    private Attribute[] GetAttributeArrayFromCollection(AttributeCollection collection)
    {
      Attribute[] attrs = new Attribute[collection.Count];
      collection.CopyTo(attrs, 0);
      return attrs;
    }

    /// <summary>
    /// Resolves a name or alias to its index; an unknown keyword throws NotSupportedException
    /// naming it.
    /// </summary>
    private int GetIndex(string keyword)
    {
      KeywordTable.CheckNull(keyword, "keyword");

      object index;
      if (KeywordTable.SafelyTryGetValue(this.keywords, keyword, out index))
        return (int)index;

      throw new NotSupportedException(Errors.GetString("KeywordNotSupported", keyword));
    }

    /// <summary>
    /// Maps an index to the current value, boxing booleans and integers. Indices not listed throw
    /// NotSupportedException, so an override for higher indices must handle them before it calls
    /// this method.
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
          throw new NotSupportedException(Errors.GetString("KeywordNotSupported", validKeywords[index]));
      }
    }

    /// <summary>
    /// Converts the raw value to the property's type and assigns it through the property, so base
    /// storage and the field change together. For example, "50" for Max Pool Size goes through
    /// ConvertToInt32 to 50. A value that cannot be converted throws InvalidOperationException
    /// before anything is stored.
    /// </summary>
    protected virtual void SetAt(int index, string keyword, object value)
    {
      switch (index)
      {
        case CommonKeywords.PersistSecurityInfo:
          PersistSecurityInfo = ValueConverter.ConvertToBoolean(value);
          break;
        case CommonKeywords.Pooling:
          Pooling = ValueConverter.ConvertToBoolean(value);
          break;
        case CommonKeywords.MinPoolSize:
          MinPoolSize = ValueConverter.ConvertToInt32(value);
          break;
        case CommonKeywords.MaxPoolSize:
          MaxPoolSize = ValueConverter.ConvertToInt32(value);
          break;
        case CommonKeywords.ConnectionLifetime:
          ConnectionLifetime = ValueConverter.ConvertToInt32(value);
          break;
        case CommonKeywords.ConnectionTimeout:
          ConnectionTimeout = ValueConverter.ConvertToInt32(value);
          break;
        case CommonKeywords.DefaultCommandTimeout:
          DefaultCommandTimeout = ValueConverter.ConvertToInt32(value);
          break;
        case CommonKeywords.ProxyHost:
          ProxyHost = ValueConverter.ConvertToString(value);
          break;
        case CommonKeywords.ProxyPort:
          ProxyPort = ValueConverter.ConvertToInt32(value);
          break;
        case CommonKeywords.ProxyUser:
          ProxyUser = ValueConverter.ConvertToString(value);
          break;
        case CommonKeywords.ProxyPassword:
          ProxyPassword = ValueConverter.ConvertToString(value);
          break;
        case CommonKeywords.InitializationCommand:
          InitializationCommand = ValueConverter.ConvertToString(value);
          break;
        case CommonKeywords.RunOnceCommand:
          RunOnceCommand = ValueConverter.ConvertToString(value);
          break;
        case CommonKeywords.MetadataServer:
          MetadataServer = ValueConverter.ConvertToString(value);
          break;
        case CommonKeywords.CacheFolder:
          CacheFolder = ValueConverter.ConvertToString(value);
          break;
        case CommonKeywords.UtcDates:
          UtcDates = ValueConverter.ConvertToBoolean(value);
          break;
        case CommonKeywords.Readonly:
          Readonly = ValueConverter.ConvertToBoolean(value);
          break;
        case CommonKeywords.LocalSQLEngine:
          LocalSQLEngine = ValueConverter.ConvertToBoolean(value);
          break;
        default:
          throw new NotSupportedException(Errors.GetString("KeywordNotSupported", keyword));
      }
    }

    /// <summary>
    /// Restores only the typed field and leaves base storage alone. The values must match the
    /// constructor and the proxyOptions initializer: text keywords go back to an empty string,
    /// except Metadata Server and Cache Folder, which go back to null.
    /// </summary>
    protected virtual void Reset(int index)
    {
      switch (index)
      {
        case CommonKeywords.PersistSecurityInfo:
          persistSecurityInfo = false;
          break;
        case CommonKeywords.Pooling:
          pooling = true;
          break;
        case CommonKeywords.MinPoolSize:
          minPoolSize = 0;
          break;
        case CommonKeywords.MaxPoolSize:
          maxPoolSize = 100;
          break;
        case CommonKeywords.ConnectionLifetime:
          connectionLifetime = 0;
          break;
        case CommonKeywords.ConnectionTimeout:
          connectionTimeout = 60;
          break;
        case CommonKeywords.DefaultCommandTimeout:
          defaultCommandTimeout = 60;
          break;
        case CommonKeywords.ProxyHost:
          proxyOptions.Host = "";
          break;
        case CommonKeywords.ProxyPort:
          proxyOptions.Port = 3128;
          break;
        case CommonKeywords.ProxyUser:
          proxyOptions.User = "";
          break;
        case CommonKeywords.ProxyPassword:
          proxyOptions.Password = "";
          break;
        case CommonKeywords.InitializationCommand:
          initializationCommand = "";
          break;
        case CommonKeywords.RunOnceCommand:
          runOnceCommand = "";
          break;
        case CommonKeywords.MetadataServer:
          metadataServer = null;
          break;
        case CommonKeywords.CacheFolder:
          cacheFolder = null;
          break;
        case CommonKeywords.UtcDates:
          utcDates = false;
          break;
        case CommonKeywords.Readonly:
          readonlyMode = false;
          break;
        case CommonKeywords.LocalSQLEngine:
          localSQLEngine = true;
          break;
        default:
          throw new NotSupportedException(Errors.GetString("KeywordNotSupported", validKeywords[index]));
      }
    }
    #endregion

    #region Fields

    /// <summary>
    /// Canonical keyword names by index, shared with the caller that passed the array in.
    /// </summary>
    private readonly string[] validKeywords;
    /// <summary>
    /// Maps a name or alias to a boxed int index; the casts in Remove, ShouldSerialize and
    /// TryGetValue rely on every value being an int.
    /// </summary>
    private readonly Hashtable keywords;

    #endregion
  }
}
