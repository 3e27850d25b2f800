/*
 * Maps Salesforce connection-string keywords to typed properties and back. The static constructor
 * builds two tables that the inherited builder receives: validKeywords gives the canonical name
 * for each index, and keywords maps every accepted spelling to that index. The base class then
 * reaches these settings through the overridden GetAt, SetAt and Reset. Each public setter first
 * passes its keyword and value to SetValue and then stores the value in a backing field or in the
 * shared headerOptions instance. Reset writes the fields directly and does not call SetValue.
 * EquivalentTo compares two builders, either only on their login settings or through the base
 * comparison.
 */
namespace Devart.Data.Salesforce
{
  using System;
  using System.Collections;
  using System.ComponentModel;
  using System.Data.Common;

  using Devart.Common;
  using Devart.Common.Devart.Data.SqlShim1294312;

  internal class SalesforceConnectionStringBuilder: SqlShimConnectionStringBuilder
  {
    /// <summary>
    /// Indices 18 to 40 belong to this builder. GetAt, SetAt and Reset send any other index to the
    /// base class, so a new setting needs a constant here plus an entry in both static tables and
    /// in all three switches.
    /// </summary>
    private static class Keywords
    {
      public const int Host = 18;
      public const int UserId = 19;
      public const int Password = 20;
      public const int AuthenticationType = 21;
      public const int Token = 22;
      public const int SessionId = 23;
      public const int OrganizationId = 24;
      public const int RefreshToken = 25;
      public const int ClientId = 26;
      public const int ClientSecret = 27;
      public const int DeferredLogin = 28;
      public const int DataCache = 29;
      public const int MetadataCache = 30;
      public const int UpgradeCache = 31;
      public const int CacheAll = 32;
      public const int DefaultRefreshInterval = 33;
      public const int SystemObjects = 34;
      public const int BatchSize = 35;
      public const int UpdateMru = 36;
      public const int TriggerAutoResponseEmail = 37;
      public const int TriggerOtherEmail = 38;
      public const int TriggerUserEmail = 39;
      public const int UseAssignmentRules = 40;
    }

    /// <summary>
    /// Default for DefaultRefreshInterval, used by both the instance constructor and Reset, so the
    /// two give the same value.
    /// </summary>
    internal const int DefaultRefreshIntervalValue = 3600;

    /// <summary>
    /// Backing fields for the public properties. The instance constructor gives them their
    /// defaults, and Reset restores one of them at a time.
    /// </summary>
    private String host;
    private string userId;
    private string password;
    private AuthenticationType authenticationType;
    private String token;
    private String sessionId;
    private String organizationId;
    private String refreshToken;
    private String clientId;
    private String clientSecret;
    private bool deferredLogin;
    private string dataCache;
    private string metadataCache;
    private bool upgradeCache;
    private bool cacheAll;
    private int defaultRefreshInterval;
    private bool systemObjects;

    /// <summary>
    /// Canonical keyword for each index; the array index equals the matching Keywords constant.
    /// </summary>
    private static readonly string[] validKeywords;
    /// <summary>
    /// Accepted keyword spellings, several per setting, each mapped to a boxed Keywords index.
    /// </summary>
    private static readonly Hashtable keywords;

    /// <summary>
    /// Builds both tables once for every instance of the class. An instance constructor passes the
    /// same objects to the base class.
    /// </summary>
    static SalesforceConnectionStringBuilder()
    {
      // Slots below Keywords.Host stay null here. AddCommonKeywords receives this array at the end
      // of this constructor.
      string[] validKeywordsInit = new string[Keywords.UseAssignmentRules + 1]; // 41
      validKeywordsInit[Keywords.Host] = "Host";
      validKeywordsInit[Keywords.UserId] = "User Id";
      validKeywordsInit[Keywords.Password] = "Password";
      validKeywordsInit[Keywords.AuthenticationType] = "Authentication Type";
      validKeywordsInit[Keywords.Token] = "Security Token";
      validKeywordsInit[Keywords.SessionId] = "Session Id";
      validKeywordsInit[Keywords.OrganizationId] = "Organization Id";
      validKeywordsInit[Keywords.RefreshToken] = "Refresh Token";
      validKeywordsInit[Keywords.ClientId] = "Client Id";
      validKeywordsInit[Keywords.ClientSecret] = "Client Secret";
      validKeywordsInit[Keywords.DeferredLogin] = "Deferred Login";
      validKeywordsInit[Keywords.DataCache] = "Data Cache";
      validKeywordsInit[Keywords.MetadataCache] = "Metadata Cache";
      validKeywordsInit[Keywords.UpgradeCache] = "Upgrade Cache";
      validKeywordsInit[Keywords.CacheAll] = "Cache All";
      validKeywordsInit[Keywords.DefaultRefreshInterval] = "Default Refresh Interval";
      validKeywordsInit[Keywords.SystemObjects] = "System Objects";
      // The header-option settings take their canonical names from HeaderOptions, and the same
      // strings are registered as aliases below, so the spellings cannot drift apart.
      validKeywordsInit[Keywords.BatchSize] = HeaderOptions.BatchSizeKey;
      validKeywordsInit[Keywords.UpdateMru] = HeaderOptions.UpdateMruKey;
      validKeywordsInit[Keywords.TriggerAutoResponseEmail] = HeaderOptions.TriggerAutoResponseEmailKey;
      validKeywordsInit[Keywords.TriggerOtherEmail] = HeaderOptions.TriggerOtherEmailKey;
      validKeywordsInit[Keywords.TriggerUserEmail] = HeaderOptions.TriggerUserEmailKey;
      validKeywordsInit[Keywords.UseAssignmentRules] = HeaderOptions.UseAssignmentRulesKey;

      // The aliases below are added on top of whatever table this call returns. Hashtable.Add
      // throws on a duplicate key, so a new alias must not repeat an existing one.
      Hashtable keywordsInit = ConnectionStringHelper.a(true);
      // Two spellings share one index, so "Server=x" and "Host=x" both reach Keywords.Host (18)
      // and end in the Host setter.
      keywordsInit.Add("Host", Keywords.Host);
      keywordsInit.Add("Server", Keywords.Host);
      keywordsInit.Add("User Id", Keywords.UserId);
      keywordsInit.Add("UserId", Keywords.UserId);
      // The four user spellings ("User Id", "UserId", "User", "Uid") all map to index 19.
      keywordsInit.Add("User", Keywords.UserId);
      keywordsInit.Add("Uid", Keywords.UserId);
      keywordsInit.Add("Password", Keywords.Password);
      keywordsInit.Add("Pwd", Keywords.Password);
      keywordsInit.Add("AuthenticationType", Keywords.AuthenticationType);
      keywordsInit.Add("Authentication Type", Keywords.AuthenticationType);
      keywordsInit.Add("Security Token", Keywords.Token);
      keywordsInit.Add("SecurityToken", Keywords.Token);
      keywordsInit.Add("SessionId", Keywords.SessionId);
      keywordsInit.Add("Session Id", Keywords.SessionId);
      keywordsInit.Add("OrganizationId", Keywords.OrganizationId);
      keywordsInit.Add("Organization Id", Keywords.OrganizationId);
      keywordsInit.Add("RefreshToken", Keywords.RefreshToken);
      keywordsInit.Add("Refresh Token", Keywords.RefreshToken);
      keywordsInit.Add("ClientId", Keywords.ClientId);
      keywordsInit.Add("Client Id", Keywords.ClientId);
      keywordsInit.Add("ClientSecret", Keywords.ClientSecret);
      keywordsInit.Add("Client Secret", Keywords.ClientSecret);

      //for compatibility with the previous versions
      keywordsInit.Add("Token", Keywords.Token);
      keywordsInit.Add("Deferred Login", Keywords.DeferredLogin);
      keywordsInit.Add("DeferredLogin", Keywords.DeferredLogin);
      keywordsInit.Add("Data Cache", Keywords.DataCache);
      keywordsInit.Add("DataCache", Keywords.DataCache);
      keywordsInit.Add("Metadata Cache", Keywords.MetadataCache);
      keywordsInit.Add("MetadataCache", Keywords.MetadataCache);
      keywordsInit.Add("Upgrade Cache", Keywords.UpgradeCache);
      keywordsInit.Add("UpgradeCache", Keywords.UpgradeCache);
      keywordsInit.Add("Cache All", Keywords.CacheAll);
      keywordsInit.Add("CacheAll", Keywords.CacheAll);
      keywordsInit.Add("DefaultRefreshInterval", Keywords.DefaultRefreshInterval);
      keywordsInit.Add("Default Refresh Interval", Keywords.DefaultRefreshInterval);

      keywordsInit.Add("System Objects", Keywords.SystemObjects);
      keywordsInit.Add("SystemObjects", Keywords.SystemObjects);

      //HeaderOptions
      keywordsInit.Add(HeaderOptions.BatchSizeKey, Keywords.BatchSize);
      keywordsInit.Add(HeaderOptions.UpdateMruKey, Keywords.UpdateMru);
      keywordsInit.Add(HeaderOptions.TriggerAutoResponseEmailKey, Keywords.TriggerAutoResponseEmail);
      keywordsInit.Add(HeaderOptions.TriggerOtherEmailKey, Keywords.TriggerOtherEmail);
      keywordsInit.Add(HeaderOptions.TriggerUserEmailKey, Keywords.TriggerUserEmail);
      keywordsInit.Add(HeaderOptions.UseAssignmentRulesKey, Keywords.UseAssignmentRules);

      // The static fields are assigned before AddCommonKeywords runs, and they hold the same array
      // and table objects, so anything that call adds is visible through validKeywords and
      // keywords.
      keywords = keywordsInit;
      validKeywords = validKeywordsInit;
      AddCommonKeywords(validKeywordsInit, keywordsInit);
    }

    /// <summary>
    /// Passing null skips the connection-string assignment in the main constructor, so only the
    /// defaults apply.
    /// </summary>
    public SalesforceConnectionStringBuilder() : this((string)null)
    {
    }

    /// <summary>
    /// This field initializer runs before the base constructor call, so the header-option
    /// properties already have an object to read and write by the time any setter runs.
    /// </summary>
    HeaderOptions headerOptions = new HeaderOptions();

    /// <summary>
    /// The base class receives both static tables. The body then sets the defaults for every field
    /// this class owns.
    /// </summary>
    public SalesforceConnectionStringBuilder(string connectionString) :
      base(validKeywords, keywords)
    {
      // Text settings start as empty strings rather than null. The default authentication is user
      // name and password, and deferred login, cache upgrade and system objects start as true.
      this.host = "";
      this.userId = "";
      this.password = "";
      this.authenticationType = AuthenticationType.UserNamePassword;
      this.token = "";
      this.sessionId = "";
      this.organizationId = "";
      this.refreshToken = "";
      this.clientId = "";
      this.clientSecret = "";
      this.deferredLogin = true;
      this.dataCache = "";
      this.metadataCache = "";
      this.upgradeCache = true;
      this.cacheAll = false;
      this.defaultRefreshInterval = DefaultRefreshIntervalValue;
      this.systemObjects = true;

      // The connection string is applied last, so that its values are not overwritten by the
      // defaults above. Both null and "" leave every setting at its default.
      if (connectionString != null && connectionString != "")
        ConnectionString = connectionString;
    }


    /// <summary>
    /// The setters from here on follow the same pattern: SetValue gets the canonical keyword and
    /// the new value, and the backing field is updated after it.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [ResourceKey("SalesforceConnectionString_Host")]
    [DisplayName("Host")]
    [Editor("Devart.Data.Salesforce.Design.SalesforceDataSourceEditor, Devart.Data.Salesforce.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    [Category("Login")]
    public string Host
    {
      get { return host; }
      set
      {
        // SetValue is called before the field is assigned, so if SetValue throws, host keeps its
        // old value.
        SetValue("Host", value);
        host = value;
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [ResourceKey("SalesforceConnectionString_User")]
    [DisplayName("User Id")]
    [Category("Login")]
    public string UserId
    {
      get { return userId; }
      set
      {
        SetValue("User Id", value);
        userId = value;
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("DbConnection_Password")]
    [DisplayName("Password")]
    [PasswordPropertyText(true)]
    [Category("Login")]
    public string Password
    {
      get { return password; }
      set
      {
        SetValue("Password", value);
        password = value;
      }
    }

    /// <summary>
    /// Stored in the token field. The keywords "Security Token", "SecurityToken" and "Token" all
    /// reach this property through index 22.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [ResourceKey("SalesforceConnectionString_SecurityToken")]
    [Category("Login")]
    [DisplayName("Security Token")]
    [PasswordPropertyText(true)]
    public string SecurityToken
    {
      get { return token; }
      set
      {
        SetValue("Security Token", value);
        token = value;
      }
    }

    /// <summary>
    /// This property is obsolete and hidden from property grids, yet it is still parsed, stored,
    /// returned by GetAt and compared in login-only EquivalentTo.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [ResourceKey("SalesforceConnectionString_SystemObjects")]
    [DisplayName("System Objects")]
    [Category("Caching")]
    [Browsable(false)]
    [Obsolete]
    public bool SystemObjects
    {
      get { return systemObjects; }
      set
      {
        SetValue("system objects", value);
        systemObjects = value;
      }
    }

    /// <summary>
    /// Hidden and obsolete. The value is kept and returned by GetAt, but login-only EquivalentTo
    /// does not compare it.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [ResourceKey("ConnectionString_DeferredLogin")]
    [DisplayName("Deferred Login")]
    [Category("Security")]
    [Browsable(false)]
    [Obsolete]
    public bool DeferredLogin
    {
      get { return deferredLogin; }
      set
      {
        SetValue("Deferred Login", value);
        deferredLogin = value;
      }
    }

    /// <summary>
    /// Reached through the keywords "AuthenticationType" and "Authentication Type". SetAt turns
    /// text into the enum with ConvertToAuthenticationType.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [ResourceKey("SalesforceConnectionString_AuthenticationType")]
    [DisplayName("Authentication Type")]
    [Category("Security")]
    public AuthenticationType Authentication
    {
      get { return authenticationType; }
      set
      {
        // SetValue gets the enum's integer value, not its name. ConvertToAuthenticationType
        // accepts digit strings as well as names when the value is read back.
        SetValue("Authentication Type", (int)value);
        authenticationType = value;
      }
    }

    /// <summary>
    /// SessionId, OrganizationId, RefreshToken, ClientId and ClientSecret use the same pattern.
    /// Each one is marked as password text, so property grids mask it.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Session Id")]
    [PasswordPropertyText(true)]
    [Category("Security")]
    public string SessionId
    {
      get { return sessionId; }
      set
      {
        SetValue("Session Id", value);
        sessionId = value;
      }
    }

    [DisplayName("Organization Id")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Security")]
    [PasswordPropertyText(true)]
    public string OrganizationId
    {
      get { return organizationId; }
      set
      {
        SetValue("Organization Id", value);
        organizationId = value;
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [ResourceKey("SalesforceConnectionString_RefreshToken")]
    [DisplayName("Refresh Token")]
    [Category("Security")]
    [PasswordPropertyText(true)]
    public string RefreshToken
    {
      get { return refreshToken; }
      set
      {
        SetValue("Refresh Token", value);
        refreshToken = value;
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [ResourceKey("SalesforceConnectionString_ClientId")]
    [DisplayName("Client Id")]
    [Category("Security")]
    [PasswordPropertyText(true)]
    public string ClientId
    {
      get { return clientId; }
      set
      {
        SetValue("Client Id", value);
        clientId = value;
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [ResourceKey("SalesforceConnectionString_ClientSecret")]
    [DisplayName("Client Secret")]
    [Category("Security")]
    [PasswordPropertyText(true)]
    public string ClientSecret
    {
      get { return clientSecret; }
      set
      {
        SetValue("Client Secret", value);
        clientSecret = value;
      }
    }

    /// <summary>
    /// The header-option properties below keep no field of their own. They read from and write to
    /// headerOptions, after passing the HeaderOptions key to SetValue.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [ResourceKey("HeaderOptions_BatchSize")]
    [DisplayName("Batch Size")]
    [Category("Header Options")]
    public int BatchSize
    {
      // Reset sets this to 2000. The value it has before any assignment comes from HeaderOptions.
      get { return headerOptions.BatchSize; }
      set
      {
        SetValue(HeaderOptions.BatchSizeKey, value);
        headerOptions.BatchSize = value;
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [ResourceKey("HeaderOptions_UpdateMru")]
    [DisplayName("Update MRU")]
    [Category("Header Options")]
    public bool UpdateMru
    {
      get { return headerOptions.UpdateMru; }
      set
      {
        SetValue(HeaderOptions.UpdateMruKey, value);
        headerOptions.UpdateMru = value;
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [ResourceKey("HeaderOptions_TriggerAutoResponseEmail")]
    [DisplayName("Trigger AutoResponse Email")]
    [Category("Header Options")]
    public bool TriggerAutoResponseEmail
    {
      get { return headerOptions.TriggerAutoResponseEmail; }
      set
      {
        SetValue(HeaderOptions.TriggerAutoResponseEmailKey, value);
        headerOptions.TriggerAutoResponseEmail = value;
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [ResourceKey("HeaderOptions_TriggerOtherEmail")]
    [DisplayName("Trigger Other Email")]
    [Category("Header Options")]
    public bool TriggerOtherEmail
    {
      get { return headerOptions.TriggerOtherEmail; }
      set
      {
        SetValue(HeaderOptions.TriggerOtherEmailKey, value);
        headerOptions.TriggerOtherEmail = value;
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [ResourceKey("HeaderOptions_TriggerUserEmail")]
    [DisplayName("Trigger User Email")]
    [Category("Header Options")]
    public bool TriggerUserEmail
    {
      get { return headerOptions.TriggerUserEmail; }
      set
      {
        SetValue(HeaderOptions.TriggerUserEmailKey, value);
        headerOptions.TriggerUserEmail = value;
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [ResourceKey("HeaderOptions_UseAssignmentRules")]
    [DisplayName("Use Assignment Rules")]
    [Category("Header Options")]
    public bool UseAssignmentRules
    {
      get { return headerOptions.UseAssignmentRules; }
      set
      {
        SetValue(HeaderOptions.UseAssignmentRulesKey, value);
        headerOptions.UseAssignmentRules = value;
      }
    }


    /// <summary>
    /// DataCache and MetadataCache are obsolete and hidden, but login-only EquivalentTo still
    /// compares them, using a flag that depends on whether the code runs on Unix.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [ResourceKey("ConnectionString_DataCache")]
    [DisplayName("Data Cache")]
    [Category("Caching")]
    [Browsable(false)]
    [Obsolete]
    public string DataCache
    {
      get { return dataCache; }
      set
      {
        SetValue("Data Cache", value);
        dataCache = value;
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [ResourceKey("ConnectionString_MetadataCache")]
    [DisplayName("Metadata Cache")]
    [Category("Caching")]
    [Browsable(false)]
    [Obsolete]
    public string MetadataCache
    {
      get { return metadataCache; }
      set
      {
        SetValue("Metadata Cache", value);
        metadataCache = value;
      }
    }

    /// <summary>
    /// UpgradeCache and DefaultRefreshInterval are obsolete and hidden. Login-only EquivalentTo
    /// compares neither of them.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [ResourceKey("ConnectionString_UpgradeCache")]
    [DisplayName("Upgrade Cache")]
    [Category("Caching")]
    [Browsable(false)]
    [Obsolete]
    public bool UpgradeCache
    {
      get { return upgradeCache; }
      set
      {
        SetValue("upgrade cache", value);
        upgradeCache = value;
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [ResourceKey("ConnectionString_CacheAll")]
    [DisplayName("Cache All")]
    [Category("Caching")]
    [Browsable(false)]
    [Obsolete]
    public bool CacheAll
    {
      get { return cacheAll; }
      set
      {
        SetValue("cache all", value);
        cacheAll = value;
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [ResourceKey("ConnectionString_DefaultRefreshInterval")]
    [DisplayName("Default Refresh Interval")]
    [Category("Caching")]
    [Browsable(false)]
    [Obsolete]
    public int DefaultRefreshInterval
    {
      get { return defaultRefreshInterval; }
      set
      {
        SetValue("default refresh interval", value);
        defaultRefreshInterval = value;
      }
    }

    /// <summary>
    /// Returns false at once when the other builder is not a Salesforce builder. With loginOnly,
    /// only the fields listed in that branch are compared. Otherwise the check goes to the
    /// single-argument base overload.
    /// </summary>
    public override bool EquivalentTo(ConnectionStringBuilderBase connectionStringBuilder, bool loginOnly)
    {
      SalesforceConnectionStringBuilder builder = connectionStringBuilder as SalesforceConnectionStringBuilder;
      if (builder == null)
        return false;
      // The password is compared with ==, an exact ordinal match. The other strings go through
      // CompareStrings, with true for user and host, false for tokens, IDs and secrets, and a
      // platform-dependent flag for cache paths. DeferredLogin, UpgradeCache,
      // DefaultRefreshInterval and all header options are left out.
      if (loginOnly)
        return Password == builder.Password &&
          Authentication == builder.Authentication &&
          ConnectionStringHelper.CompareStrings(UserId, builder.UserId, true) &&
          ConnectionStringHelper.CompareStrings(Host, builder.Host, true) &&
          ConnectionStringHelper.CompareStrings(SecurityToken, builder.SecurityToken, false) &&
          ConnectionStringHelper.CompareStrings(SessionId, builder.SessionId, false) &&
          ConnectionStringHelper.CompareStrings(OrganizationId, builder.OrganizationId, false) &&
          ConnectionStringHelper.CompareStrings(RefreshToken, builder.RefreshToken, false) &&
          ConnectionStringHelper.CompareStrings(ClientId, builder.ClientId, false) &&
          ConnectionStringHelper.CompareStrings(ClientSecret, builder.ClientSecret, false) &&
          ConnectionStringHelper.CompareStrings(DataCache, builder.DataCache, !DataUtilities.IsRunningOnUnix) &&
          ConnectionStringHelper.CompareStrings(MetadataCache, builder.MetadataCache, !DataUtilities.IsRunningOnUnix) &&
          SystemObjects == builder.SystemObjects &&
          CacheAll == builder.CacheAll;
      else
        return base.EquivalentTo(connectionStringBuilder);
    }

    /// <summary>
    /// Returns the current value of a setting by index, read through its public property. For
    /// example, index 21 returns the Authentication enum value, not a string.
    /// </summary>
    protected override object GetAt(int index)
    {
      switch (index)
      {
        case Keywords.Host:
          return Host;
        case Keywords.UserId:
          return UserId;
        case Keywords.Password:
          return Password;
        case Keywords.AuthenticationType:
          return Authentication;
        case Keywords.Token:
          return SecurityToken;
        case Keywords.SessionId:
          return SessionId;
        case Keywords.OrganizationId:
          return OrganizationId;
        case Keywords.RefreshToken:
          return RefreshToken;
        case Keywords.ClientId:
          return ClientId;
        case Keywords.ClientSecret:
          return ClientSecret;
        case Keywords.DeferredLogin:
          return DeferredLogin;
        case Keywords.DataCache:
          return DataCache;
        case Keywords.MetadataCache:
          return MetadataCache;
        case Keywords.UpgradeCache:
          return UpgradeCache;
        case Keywords.CacheAll:
          return CacheAll;
        case Keywords.DefaultRefreshInterval:
          return DefaultRefreshInterval;
        case Keywords.SystemObjects:
          return SystemObjects;
        case Keywords.BatchSize:
          return BatchSize;
        case Keywords.UpdateMru:
          return UpdateMru;
        case Keywords.TriggerAutoResponseEmail:
          return TriggerAutoResponseEmail;
        case Keywords.TriggerOtherEmail:
          return TriggerOtherEmail;
        case Keywords.TriggerUserEmail:
          return TriggerUserEmail;
        case Keywords.UseAssignmentRules:
          return UseAssignmentRules;
      }
      // Indices this class does not own, such as those of the common keywords, go to the base
      // class.
      return base.GetAt(index);
    }

    /// <summary>
    /// Converts the raw value to the property's type and assigns it through the public setter, so
    /// SetValue runs as well. For example, index 35 with "500" becomes BatchSize = 500 through
    /// ValueConverter.ToInt.
    /// </summary>
    protected override void SetAt(int index, string keyword, object value)
    {
      switch (index)
      {
        case Keywords.Host:
          Host = ValueConverter.ToText(value);
          break;
        case Keywords.UserId:
          UserId = ValueConverter.ToText(value);
          break;
        case Keywords.Password:
          Password = ValueConverter.ToText(value);
          break;
        case Keywords.AuthenticationType:
          // Authentication is the only setting converted by this class rather than by
          // ValueConverter. Text that is not a recognised name or digit throws ArgumentException,
          // and the value is left unchanged.
          Authentication = ConvertToAuthenticationType(value);
          break;
        case Keywords.Token:
          SecurityToken = ValueConverter.ToText(value);
          break;
        case Keywords.SessionId:
          SessionId = ValueConverter.ToText(value);
          break;
        case Keywords.OrganizationId:
          OrganizationId = ValueConverter.ToText(value);
          break;
        case Keywords.RefreshToken:
          RefreshToken = ValueConverter.ToText(value);
          break;
        case Keywords.ClientId:
          ClientId = ValueConverter.ToText(value);
          break;
        case Keywords.ClientSecret:
          ClientSecret = ValueConverter.ToText(value);
          break;
        case Keywords.DeferredLogin:
          DeferredLogin = ValueConverter.ToBool(value);
          break;
        case Keywords.DataCache:
          DataCache = ValueConverter.ToText(value);
          break;
        case Keywords.MetadataCache:
          MetadataCache = ValueConverter.ToText(value);
          break;
        case Keywords.UpgradeCache:
          UpgradeCache = ValueConverter.ToBool(value);
          break;
        case Keywords.CacheAll:
          CacheAll = ValueConverter.ToBool(value);
          break;
        case Keywords.DefaultRefreshInterval:
          DefaultRefreshInterval = ValueConverter.ToInt(value);
          break;
        case Keywords.SystemObjects:
          SystemObjects = ValueConverter.ToBool(value);
          break;
        case Keywords.BatchSize:
          BatchSize = ValueConverter.ToInt(value);
          break;
        case Keywords.UpdateMru:
          UpdateMru = ValueConverter.ToBool(value);
          break;
        case Keywords.TriggerAutoResponseEmail:
          TriggerAutoResponseEmail = ValueConverter.ToBool(value);
          break;
        case Keywords.TriggerOtherEmail:
          TriggerOtherEmail = ValueConverter.ToBool(value);
          break;
        case Keywords.TriggerUserEmail:
          TriggerUserEmail = ValueConverter.ToBool(value);
          break;
        case Keywords.UseAssignmentRules:
          UseAssignmentRules = ValueConverter.ToBool(value);
          break;
        // Both the index and the original keyword are passed on, because the base class may need
        // the spelling the caller used.
        default:
          base.SetAt(index, keyword, value);
          break;
      }
    }

    /// <summary>
    /// Restores one setting to its default by writing the field or the headerOptions member
    /// directly, without SetValue. The defaults match those of the instance constructor.
    /// </summary>
    protected override void Reset(int index)
    {
      switch (index)
      {
        case Keywords.Host:
          host = "";
          break;
        case Keywords.UserId:
          userId = "";
          break;
        case Keywords.Password:
          password = "";
          break;
        case Keywords.AuthenticationType:
          authenticationType = AuthenticationType.UserNamePassword;
          break;
        case Keywords.Token:
          token = "";
          break;
        case Keywords.SessionId:
          sessionId = "";
          break;
        case Keywords.OrganizationId:
          organizationId = "";
          break;
        case Keywords.RefreshToken:
          refreshToken = "";
          break;
        case Keywords.ClientId:
          clientId = "";
          break;
        case Keywords.ClientSecret:
          clientSecret = "";
          break;
        case Keywords.DeferredLogin:
          deferredLogin = true;
          break;
        case Keywords.DataCache:
          dataCache = "";
          break;
        case Keywords.MetadataCache:
          metadataCache = "";
          break;
        case Keywords.UpgradeCache:
          upgradeCache = true;
          break;
        case Keywords.CacheAll:
          cacheAll = false;
          break;
        case Keywords.DefaultRefreshInterval:
          defaultRefreshInterval = DefaultRefreshIntervalValue;
          break;
        case Keywords.SystemObjects:
          systemObjects = true;
          break;
        case Keywords.BatchSize:
          // Restores the header options to fixed values: batch size 2000 and every email, MRU and
          // assignment-rule flag false.
          headerOptions.BatchSize = 2000;
          break;
        case Keywords.UpdateMru:
          headerOptions.UpdateMru = false;
          break;
        case Keywords.TriggerAutoResponseEmail:
          headerOptions.TriggerAutoResponseEmail = false;
          break;
        case Keywords.TriggerOtherEmail:
          headerOptions.TriggerOtherEmail = false;
          break;
        case Keywords.TriggerUserEmail:
          headerOptions.TriggerUserEmail = false;
          break;
        case Keywords.UseAssignmentRules:
          headerOptions.UseAssignmentRules = false;
          break;
        // Indices outside 18 to 40 are reset by the base class.
        default:
          base.Reset(index);
          break;
      }
    }

    /// <summary>
    /// Returns the enum name as text, for example AccessRefreshToken becomes "AccessRefreshToken".
    /// ConvertToAuthenticationType accepts each of these strings after lowercasing.
    /// </summary>
    internal static string AuthenticationTypeToString(AuthenticationType value)
    {
      switch (value)
      {
        case AuthenticationType.UserNamePassword:
          return "UserNamePassword";
        case AuthenticationType.AccessRefreshToken:
          return "AccessRefreshToken";
        case AuthenticationType.SessionId:
          return "SessionId";
        default:
          // Any enum value other than the three handled above throws, including an integer cast to
          // the enum type.
          throw new ArgumentException("Invalid authentication type.");
      }
    }

    /// <summary>
    /// Accepts either an AuthenticationType or anything that ValueConverter.ToText turns into text.
    /// The text match ignores case.
    /// </summary>
    internal static AuthenticationType ConvertToAuthenticationType(object value)
    {
      // A value that is already the enum is returned as it is, even if it is not one of the three
      // known members.
      if (value is AuthenticationType)
        return (AuthenticationType)value;
      // Lowercasing with the invariant culture makes "SessionId", "SESSIONID" and "sessionid" all
      // match the "sessionid" case.
      switch (ValueConverter.ToText(value).ToLowerInvariant())
      {
        // Empty text, "0" and "usernamepassword" all give UserNamePassword, so a keyword with no
        // value selects the default type.
        case "":
        case "0":
        case "usernamepassword":
          return AuthenticationType.UserNamePassword;
        case "1":
        case "accessrefreshtoken":
          return AuthenticationType.AccessRefreshToken;
        case "2":
        case "sessionid":
          return AuthenticationType.SessionId;
        // Any other text, for example "3" or "oauth", throws ArgumentException.
        default:
          throw new ArgumentException("Invalid authentication type.");
      }
    }
  }
}
