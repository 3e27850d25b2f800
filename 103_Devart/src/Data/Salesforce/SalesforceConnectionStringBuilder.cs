/*
 * Maps Salesforce connection-string keywords to typed settings, built on the shared builder base
 * class. A static constructor builds two lookup tables once. The first is an array giving each
 * keyword index its canonical name. The second is a table mapping every accepted alias to that
 * index. Both are handed to the base constructor and to AddCommonKeywords. GetAt, SetAt and Reset
 * read, write and clear one setting by keyword index; each switches on the Keywords constants and
 * passes any other index to the base implementation. Values land either in private fields or, for
 * the six header settings, in one HeaderOptions instance, and EquivalentTo compares two builders
 * field by field when only login settings matter.
 */
namespace Devart.Data.Salesforce
{
    using System;
    using System.Linq;
    using System.Collections;
    using System.Resources;
    using System.ComponentModel;
    using Collections = System.Collections;
    using Devart.Common;
    using Devart.Common.Devart.Data.SqlShim1535678;
    using Devart.Data.SqlShim;

    using Devart.Common.SqlShim;


    /// <summary>
    /// Per-instance state is only the private fields and headerOptions; the keyword tables are
    /// static, so every instance shares the same ones.
    /// </summary>
    internal class SalesforceConnectionStringBuilder : SqlShimConnectionStringBuilder
  {
    /// <summary>
    /// Keyword indices are used in three places: as positions in the validKeywords array, as values
    /// in the alias table, and as the switch labels in GetAt, SetAt and Reset. A new keyword needs
    /// a name in the array, at least one alias and a matching case in all three switches. Indices
    /// below 18 have no case in this class's switches and fall through to the base implementation.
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

      /// <summary>
      /// Highest index in use; the static constructor sizes the name array at 41, so this slot, 40,
      /// is the last one that fits.
      /// </summary>
      public const int UseAssignmentRules = 40;
    }

    /// <summary>
    /// Default for DefaultRefreshInterval, assigned both by the constructor and by Reset.
    /// </summary>
    internal const int DefaultRefreshIntervalValue = 3600;

    /// <summary>
    /// String settings start as empty strings rather than null, and each property setter passes the
    /// value through CheckArgumentNull before storing it.
    /// </summary>
    private string host;

    private string userId;

    private string password;

    /// <summary>
    /// Starts as UserNamePassword, which is also what Reset restores and what an empty string or
    /// "0" converts to.
    /// </summary>
    private AuthenticationType authenticationType;

    private string token;

    private string sessionId;

    private string organizationId;

    private string refreshToken;

    private string clientId;

    private string clientSecret;

    /// <summary>
    /// Starts true, and Reset sets it back to true.
    /// </summary>
    private bool deferredLogin;

    private string dataCache;

    private string metadataCache;

    /// <summary>
    /// Starts true; cacheAll starts false, and Reset restores both values.
    /// </summary>
    private bool upgradeCache;

    private bool cacheAll;

    private int defaultRefreshInterval;

    private bool systemObjects;

    /// <summary>
    /// Backs the six Header Options properties, which have no fields of their own. It is created
    /// with the instance and is not reassigned anywhere in this class, so Reset writes values into
    /// it rather than replacing it.
    /// </summary>
    private HeaderOptions headerOptions = new HeaderOptions();

    /// <summary>
    /// Canonical keyword name for each index; slots this class does not fill are still null when
    /// the array reaches AddCommonKeywords.
    /// </summary>
    private static readonly string[] validKeywords;

    /// <summary>
    /// Maps every accepted spelling to its keyword index, for example both "User Id" and "Uid" to
    /// the UserId index, so several aliases can share one index.
    /// </summary>
    private static readonly Hashtable keywords;

    /// <summary>
    /// Runs once before the type is first used, so both tables are complete before any instance
    /// constructor passes them to the base.
    /// </summary>
    static SalesforceConnectionStringBuilder()
    {
      // Length 41 covers indices 0 through 40; an index of 41 or more would throw
      // IndexOutOfRangeException here and make the type initializer fail.
      string[] array = new string[41];
      array[Keywords.Host] = "Host";
      array[Keywords.UserId] = "User Id";
      array[Keywords.Password] = "Password";
      array[Keywords.AuthenticationType] = "Authentication Type";
      array[Keywords.Token] = "Security Token";
      array[Keywords.SessionId] = "Session Id";
      array[Keywords.OrganizationId] = "Organization Id";
      array[Keywords.RefreshToken] = "Refresh Token";
      array[Keywords.ClientId] = "Client Id";
      array[Keywords.ClientSecret] = "Client Secret";
      array[Keywords.DeferredLogin] = "Deferred Login";
      array[Keywords.DataCache] = "Data Cache";
      array[Keywords.MetadataCache] = "Metadata Cache";
      array[Keywords.UpgradeCache] = "Upgrade Cache";
      array[Keywords.CacheAll] = "Cache All";
      array[Keywords.DefaultRefreshInterval] = "Default Refresh Interval";
      array[Keywords.SystemObjects] = "System Objects";
      // The header keyword names are taken from HeaderOptions, so the name table and that class
      // use the same strings.
      array[Keywords.BatchSize] = HeaderOptions.BatchSizeKey;
      array[Keywords.UpdateMru] = HeaderOptions.UpdateMruKey;
      array[Keywords.TriggerAutoResponseEmail] = HeaderOptions.TriggerAutoResponseEmailKey;
      array[Keywords.TriggerOtherEmail] = HeaderOptions.TriggerOtherEmailKey;
      array[Keywords.TriggerUserEmail] = HeaderOptions.TriggerUserEmailKey;
      array[Keywords.UseAssignmentRules] = HeaderOptions.UseAssignmentRulesKey;
      // Hashtable.Add throws on a key that is already present, so each alias may be added only
      // once; a repeated alias would make the type initializer fail and leave the class unusable.
      Hashtable hashtable = CommonHelper.CreateCaseInsensitiveHashtable(true);
      hashtable.Add("Host", Keywords.Host);
      // "Server" resolves to the same index as "Host", so it reads and writes the Host property.
      hashtable.Add("Server", Keywords.Host);
      hashtable.Add("User Id", Keywords.UserId);
      hashtable.Add("UserId", Keywords.UserId);
      hashtable.Add("User", Keywords.UserId);
      hashtable.Add("Uid", Keywords.UserId);
      hashtable.Add("Password", Keywords.Password);
      hashtable.Add("Pwd", Keywords.Password);
      hashtable.Add("AuthenticationType", Keywords.AuthenticationType);
      hashtable.Add("Authentication Type", Keywords.AuthenticationType);
      hashtable.Add("Security Token", Keywords.Token);
      hashtable.Add("SecurityToken", Keywords.Token);
      hashtable.Add("SessionId", Keywords.SessionId);
      hashtable.Add("Session Id", Keywords.SessionId);
      hashtable.Add("OrganizationId", Keywords.OrganizationId);
      hashtable.Add("Organization Id", Keywords.OrganizationId);
      hashtable.Add("RefreshToken", Keywords.RefreshToken);
      hashtable.Add("Refresh Token", Keywords.RefreshToken);
      hashtable.Add("ClientId", Keywords.ClientId);
      hashtable.Add("Client Id", Keywords.ClientId);
      hashtable.Add("ClientSecret", Keywords.ClientSecret);
      hashtable.Add("Client Secret", Keywords.ClientSecret);
      // "Token" is a third alias for the Security Token index, next to "Security Token" and
      // "SecurityToken".
      hashtable.Add("Token", Keywords.Token);
      hashtable.Add("Deferred Login", Keywords.DeferredLogin);
      hashtable.Add("DeferredLogin", Keywords.DeferredLogin);
      hashtable.Add("Data Cache", Keywords.DataCache);
      hashtable.Add("DataCache", Keywords.DataCache);
      hashtable.Add("Metadata Cache", Keywords.MetadataCache);
      hashtable.Add("MetadataCache", Keywords.MetadataCache);
      hashtable.Add("Upgrade Cache", Keywords.UpgradeCache);
      hashtable.Add("UpgradeCache", Keywords.UpgradeCache);
      hashtable.Add("Cache All", Keywords.CacheAll);
      hashtable.Add("CacheAll", Keywords.CacheAll);
      hashtable.Add("DefaultRefreshInterval", Keywords.DefaultRefreshInterval);
      hashtable.Add("Default Refresh Interval", Keywords.DefaultRefreshInterval);
      hashtable.Add("System Objects", Keywords.SystemObjects);
      hashtable.Add("SystemObjects", Keywords.SystemObjects);
      // Each header keyword gets exactly one alias, the same HeaderOptions string used as its
      // canonical name.
      hashtable.Add(HeaderOptions.BatchSizeKey, Keywords.BatchSize);
      hashtable.Add(HeaderOptions.UpdateMruKey, Keywords.UpdateMru);
      hashtable.Add(HeaderOptions.TriggerAutoResponseEmailKey, Keywords.TriggerAutoResponseEmail);
      hashtable.Add(HeaderOptions.TriggerOtherEmailKey, Keywords.TriggerOtherEmail);
      hashtable.Add(HeaderOptions.TriggerUserEmailKey, Keywords.TriggerUserEmail);
      hashtable.Add(HeaderOptions.UseAssignmentRulesKey, Keywords.UseAssignmentRules);
      // Both fields are assigned before AddCommonKeywords receives the same array and table
      // objects, so whatever that call adds is visible through these fields as well.
      SalesforceConnectionStringBuilder.keywords = hashtable;
      SalesforceConnectionStringBuilder.validKeywords = array;
      SqlShimConnectionStringBuilder.AddCommonKeywords(array, hashtable);
    }

    /// <summary>
    /// Builds a builder that holds only default values; the null argument skips parsing.
    /// </summary>
    public SalesforceConnectionStringBuilder()
      : this(null)
    {
    }

    /// <summary>
    /// Defaults are assigned before the connection string is applied, so any keyword present in the
    /// string overrides its default while absent keywords keep it. A null or empty string leaves
    /// every setting at its default.
    /// </summary>
    public SalesforceConnectionStringBuilder(string connectionString)
      : base(validKeywords, keywords)
    {
      // These writes go to the fields directly, so CheckArgumentNull and CheckTypeSetting do not
      // run for the defaults.
      host = ""; userId = ""; password = "";
      authenticationType = AuthenticationType.UserNamePassword;
      token = ""; sessionId = ""; organizationId = ""; refreshToken = ""; clientId = ""; clientSecret = "";
      deferredLogin = true;
      dataCache = ""; metadataCache = ""; upgradeCache = true; cacheAll = false; defaultRefreshInterval = DefaultRefreshIntervalValue;
      systemObjects = true;
      // Assigning ConnectionString hands the string to the base builder, which received this
      // class's keyword tables in the base constructor call above.
      if (connectionString != null && connectionString != "") ConnectionString = connectionString;
    }

    [RefreshProperties(RefreshProperties.All)]
    [Editor("Devart.Data.Salesforce.Design.SalesforceDataSourceEditor, Devart.Data.Salesforce.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    [Category("Login")]
    [DisplayName("Host")]
    [LocalizedDescription("SalesforceConnectionString_Host")]
    public string Host
    {
      get { return host; }
      // As in the other string setters, the value goes through CheckArgumentNull under its display
      // keyword before it replaces the stored one.
      set
      {
        this.CheckArgumentNull("Host", value);
        host = value;
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [Category("Login")]
    [DisplayName("User Id")]
    [LocalizedDescription("SalesforceConnectionString_User")]
    public string UserId
    {
      get { return userId; }
      set
      {
        CheckArgumentNull("User Id", value);
        userId = value;
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [Category("Login")]
    [DisplayName("Password")]
    [PasswordPropertyText(true)]
    [ResourceDescription("DbConnection_Password")]
    public string Password
    {
      get { return password; }
      set
      {
        CheckArgumentNull("Password", value);
        password = value;
      }
    }

    /// <summary>
    /// The field behind this property is named token and its canonical keyword is "Security Token";
    /// the aliases "SecurityToken" and "Token" reach it too.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Login")]
    [DisplayName("Security Token")]
    [PasswordPropertyText(true)]
    [LocalizedDescription("SalesforceConnectionString_SecurityToken")]
    public string SecurityToken
    {
      get { return token; }
      set
      {
        CheckArgumentNull("Security Token", value);
        token = value;
      }
    }

    /// <summary>
    /// Hidden from property grids and marked obsolete, yet still parsed by SetAt, returned by
    /// GetAt, restored by Reset and compared by EquivalentTo.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    [DisplayName("System Objects")]
    [LocalizedDescription("SalesforceConnectionString_SystemObjects")]
    [Browsable(false)]
    [Obsolete]
    public bool SystemObjects
    {
      get { return systemObjects; }
      set
      {
        CheckTypeSetting("system objects", value);
        systemObjects = value;
      }
    }

    /// <summary>
    /// Hidden and obsolete like the caching settings; it is still stored, returned by GetAt and
    /// restored to true by Reset, but EquivalentTo does not compare it.
    /// </summary>
    [Category("Security")]
    [DisplayName("Deferred Login")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("ConnectionString_DeferredLogin")]
    [Browsable(false)]
    [Obsolete]
    public bool DeferredLogin
    {
      get { return deferredLogin; }
      set
      {
        CheckTypeSetting("Deferred Login", value);
        deferredLogin = value;
      }
    }

    /// <summary>
    /// The property is named Authentication while its keyword is "Authentication Type"; GetAt and
    /// SetAt connect the two through index 21.
    /// </summary>
    [Category("Security")]
    [DisplayName("Authentication Type")]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("SalesforceConnectionString_AuthenticationType")]
    public AuthenticationType Authentication
    {
      get { return authenticationType; }
      set
      {
        // The enum is checked as its int value; text input reaches this setter only after
        // ConvertToAuthenticationType has run in SetAt.
        CheckTypeSetting("Authentication Type", (int)value);
        authenticationType = value;
      }
    }

    [Category("Security")]
    [DisplayName("Session Id")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    public string SessionId
    {
      get { return sessionId; }
      set
      {
        CheckArgumentNull("Session Id", value);
        sessionId = value;
      }
    }

    [Category("Security")]
    [DisplayName("Organization Id")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    public string OrganizationId
    {
      get { return organizationId; }
      set
      {
        CheckArgumentNull("Organization Id", value);
        organizationId = value;
      }
    }

    [Category("Security")]
    [DisplayName("Refresh Token")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    [LocalizedDescription("SalesforceConnectionString_RefreshToken")]
    public string RefreshToken
    {
      get { return refreshToken; }
      set
      {
        CheckArgumentNull("Refresh Token", value);
        refreshToken = value;
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [Category("Security")]
    [DisplayName("Client Id")]
    [PasswordPropertyText(true)]
    [LocalizedDescription("SalesforceConnectionString_ClientId")]
public string ClientId
    {
      get { return clientId; }
      set
      {
        CheckArgumentNull("Client Id", value);
        clientId = value;
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [Category("Security")]
    [DisplayName("Client Secret")]
    [PasswordPropertyText(true)]
    [LocalizedDescription("SalesforceConnectionString_ClientSecret")]
    public string ClientSecret
    {
      get { return clientSecret; }
      set
      {
        CheckArgumentNull("Client Secret", value);
        clientSecret = value;
      }
    }


    /// <summary>
    /// This and the five Header Options properties after it read from and write to headerOptions,
    /// so their values live in that object rather than in fields of this class.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Header Options")]
    [DisplayName("Batch Size")]
    [LocalizedDescription("HeaderOptions_BatchSize")]
    public int BatchSize
    {
      get { return headerOptions.BatchSize; }
      set
      {
        // CheckTypeSetting receives the HeaderOptions key, the same string registered as this
        // keyword's name and its alias.
        CheckTypeSetting(HeaderOptions.BatchSizeKey, value);
        headerOptions.BatchSize = value;
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [Category("Header Options")]
    [DisplayName("Update MRU")]
    [LocalizedDescription("HeaderOptions_UpdateMru")]
    public bool UpdateMru
    {
      get { return headerOptions.UpdateMru; }
      set
      {
        CheckTypeSetting(HeaderOptions.UpdateMruKey, value);
        headerOptions.UpdateMru = value;
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [Category("Header Options")]
    [DisplayName("Trigger AutoResponse Email")]
    [LocalizedDescription("HeaderOptions_TriggerAutoResponseEmail")]
    public bool TriggerAutoResponseEmail
    {
      get { return headerOptions.TriggerAutoResponseEmail; }
      set
      {
        CheckTypeSetting(HeaderOptions.TriggerAutoResponseEmailKey, value);
        headerOptions.TriggerAutoResponseEmail = value;
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [Category("Header Options")]
    [DisplayName("Trigger Other Email")]
    [LocalizedDescription("HeaderOptions_TriggerOtherEmail")]
    public bool TriggerOtherEmail
    {
      get { return headerOptions.TriggerOtherEmail; }
      set
      {
        CheckTypeSetting(HeaderOptions.TriggerOtherEmailKey, value);
        headerOptions.TriggerOtherEmail = value;
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [Category("Header Options")]
    [DisplayName("Trigger User Email")]
    [LocalizedDescription("HeaderOptions_TriggerUserEmail")]
    public bool TriggerUserEmail
    {
      get { return headerOptions.TriggerUserEmail; }
      set
      {
        CheckTypeSetting(HeaderOptions.TriggerUserEmailKey, value);
        headerOptions.TriggerUserEmail = value;
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [Category("Header Options")]
    [DisplayName("Use Assignment Rules")]
    [LocalizedDescription("HeaderOptions_UseAssignmentRules")]
    public bool UseAssignmentRules
    {
      get { return headerOptions.UseAssignmentRules; }
      set
      {
        CheckTypeSetting(HeaderOptions.UseAssignmentRulesKey, value);
        headerOptions.UseAssignmentRules = value;
      }
    }



    /// <summary>
    /// The caching group is hidden from property grids and marked obsolete, but it is still parsed,
    /// stored and returned by index; DataCache and MetadataCache also take part in EquivalentTo.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    [DisplayName("Data Cache")]
    [LocalizedDescription("ConnectionString_DataCache")]
    [Browsable(false)]
    [Obsolete]
    public string DataCache
    {
      get { return dataCache; }
      set
      {
        this.CheckArgumentNull("Data Cache", value);
        dataCache = value;
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    [DisplayName("Metadata Cache")]
    [LocalizedDescription("ConnectionString_MetadataCache")]
    [Browsable(false)]
    [Obsolete]
    public string MetadataCache
    {
      get { return metadataCache; }
      set
      {
        this.CheckArgumentNull("Metadata Cache", value);
        metadataCache = value;
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    [DisplayName("Upgrade Cache")]
    [LocalizedDescription("ConnectionString_UpgradeCache")]
    [Browsable(false)]
    [Obsolete]
    public bool UpgradeCache
    {
      get { return upgradeCache; }
      set
      {
        CheckTypeSetting("upgrade cache", value);
        upgradeCache = value;
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    [DisplayName("Cache All")]
    [LocalizedDescription("ConnectionString_CacheAll")]
    [Browsable(false)]
    [Obsolete]
    public bool CacheAll
    {
      get { return cacheAll; }
      set
      {
        CheckTypeSetting("cache all", value);
        cacheAll = value;
      }
    }

    /// <summary>
    /// Any int reaches CheckTypeSetting; this class itself applies no range to the value.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    [DisplayName("Default Refresh Interval")]
    [LocalizedDescription("ConnectionString_DefaultRefreshInterval")]
    [Browsable(false)]
    [Obsolete]
    public int DefaultRefreshInterval
    {
      get { return defaultRefreshInterval; }
      set
      {
        CheckTypeSetting("default refresh interval", value);
        defaultRefreshInterval = value;
      }
    }

    /// <summary>
    /// Returns false when the other builder is null or is not a Salesforce builder, because the
    /// as-cast yields null in both cases. With loginOnly set, it compares credentials, identity
    /// tokens, the two cache paths, SystemObjects and CacheAll. DeferredLogin, UpgradeCache,
    /// DefaultRefreshInterval and the header options are not compared, so builders that differ only
    /// in those count as equivalent. Without loginOnly, the comparison is left to the base
    /// implementation.
    /// </summary>
    public override bool EquivalentTo(ConnectionStringBuilderBase connectionStringBuilder, bool loginOnly)
    {
      SalesforceConnectionStringBuilder other = connectionStringBuilder as SalesforceConnectionStringBuilder;
      if (other == null)
        return false;
      if (loginOnly)
      {
        // Password is compared with ==, which is an exact ordinal match. UserId and Host pass true
        // as the CompareStrings flag, while the tokens, ids and secret pass false. The cache paths
        // pass true only when DataUtils reports a non-Unix platform.
        return
          Password == other.Password &&
          Authentication == other.Authentication &&
          CommonHelper.CompareStrings(UserId, other.UserId, true) &&
          CommonHelper.CompareStrings(Host, other.Host, true) &&
          CommonHelper.CompareStrings(SecurityToken, other.SecurityToken, false) &&
          CommonHelper.CompareStrings(SessionId, other.SessionId, false) &&
          CommonHelper.CompareStrings(OrganizationId, other.OrganizationId, false) &&
          CommonHelper.CompareStrings(RefreshToken, other.RefreshToken, false) &&
          CommonHelper.CompareStrings(ClientId, other.ClientId, false) &&
          CommonHelper.CompareStrings(ClientSecret, other.ClientSecret, false) &&
          CommonHelper.CompareStrings(DataCache, other.DataCache, !DataUtils.IsUnixPlatform()) &&
          CommonHelper.CompareStrings(MetadataCache, other.MetadataCache, !DataUtils.IsUnixPlatform()) &&
          SystemObjects == other.SystemObjects &&
          CacheAll == other.CacheAll;
      }
      else
        return base.EquivalentTo(connectionStringBuilder);
    }

    /// <summary>
    /// Returns the current value of one setting by keyword index. Enums, bools and ints come back
    /// boxed as their own types, not as strings; for example, index 21 yields the
    /// AuthenticationType value. Indices not listed here go to the base.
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
        case Keywords.DefaultRefreshInterval:
          return DefaultRefreshInterval;
        case Keywords.SystemObjects:
          return SystemObjects;
        case Keywords.CacheAll:
          return CacheAll;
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
        default:
          return base.GetAt(index);
      }
    }

    /// <summary>
    /// Converts the incoming object with ValueConverter and stores it through the public property,
    /// so the same CheckArgumentNull or CheckTypeSetting call runs as for direct assignment. For
    /// example, the text "SessionId" at index 21 becomes AuthenticationType.SessionId. The keyword
    /// argument is used only when the index falls through to the base.
    /// </summary>
    protected override void SetAt(int index, string keyword, object value)
    {
      switch (index)
      {
        case Keywords.Host:
          Host = ValueConverter.ObjectToString(value);
          return;
        case Keywords.UserId:
          UserId = ValueConverter.ObjectToString(value);
          return;
        case Keywords.Password:
          Password = ValueConverter.ObjectToString(value);
          return;
        // This is the only case that uses this class's own converter instead of ValueConverter,
        // which lets it accept both names and the digits 0 to 2.
        case Keywords.AuthenticationType:
          Authentication = ConvertToAuthenticationType(value);
          return;
        case Keywords.Token:
          SecurityToken = ValueConverter.ObjectToString(value);
          return;
        case Keywords.SessionId:
          SessionId = ValueConverter.ObjectToString(value);
          return;
        case Keywords.OrganizationId:
          OrganizationId = ValueConverter.ObjectToString(value);
          return;
        case Keywords.RefreshToken:
          RefreshToken = ValueConverter.ObjectToString(value);
          return;
        case Keywords.ClientId:
          ClientId = ValueConverter.ObjectToString(value);
          return;
        case Keywords.ClientSecret:
          ClientSecret = ValueConverter.ObjectToString(value);
          return;
        case Keywords.DeferredLogin:
          // Boolean keywords go through ValueConverter.ObjectToBoolean and integer keywords
          // through ObjectToInt32 before reaching their setters.
          DeferredLogin = ValueConverter.ObjectToBoolean(value);
          return;
        case Keywords.DataCache:
          DataCache = ValueConverter.ObjectToString(value);
          return;
        case Keywords.MetadataCache:
          MetadataCache = ValueConverter.ObjectToString(value);
          return;
        case Keywords.UpgradeCache:
          UpgradeCache = ValueConverter.ObjectToBoolean(value);
          return;
        case Keywords.CacheAll:
          CacheAll = ValueConverter.ObjectToBoolean(value);
          return;
        case Keywords.DefaultRefreshInterval:
          DefaultRefreshInterval = ValueConverter.ObjectToInt32(value);
          return;
        case Keywords.SystemObjects:
          SystemObjects = ValueConverter.ObjectToBoolean(value);
          return;
        case Keywords.BatchSize:
          BatchSize = ValueConverter.ObjectToInt32(value);
          return;
        case Keywords.UpdateMru:
          UpdateMru = ValueConverter.ObjectToBoolean(value);
          return;
        case Keywords.TriggerAutoResponseEmail:
          TriggerAutoResponseEmail = ValueConverter.ObjectToBoolean(value);
          return;
        case Keywords.TriggerOtherEmail:
          TriggerOtherEmail = ValueConverter.ObjectToBoolean(value);
          return;
        case Keywords.TriggerUserEmail:
          TriggerUserEmail = ValueConverter.ObjectToBoolean(value);
          return;
        case Keywords.UseAssignmentRules:
          UseAssignmentRules = ValueConverter.ObjectToBoolean(value);
          return;
        default:
          base.SetAt(index, keyword, value);
          return;
      }
    }

    /// <summary>
    /// Restores one setting by writing its field directly, so no setter checks run. Non-header
    /// settings return to the same values the constructor assigns, so keep the two in step when a
    /// default changes. Header options are written into headerOptions: BatchSize becomes 2000 and
    /// the five flags become false.
    /// </summary>
    protected override void Reset(int index)
    {
      switch (index)
      {
        case Keywords.Host:
          host = "";
          return;
        case Keywords.UserId:
          userId = "";
          return;
        case Keywords.Password:
          password = "";
          return;
        case Keywords.AuthenticationType:
          authenticationType = AuthenticationType.UserNamePassword;
          return;
        case Keywords.Token:
          token = "";
          return;
        case Keywords.SessionId:
          sessionId = "";
          return;
        case Keywords.OrganizationId:
          organizationId = "";
          return;
        case Keywords.RefreshToken:
          refreshToken = "";
          return;
        case Keywords.ClientId:
          clientId = "";
          return;
        case Keywords.ClientSecret:
          clientSecret = "";
          return;
        case Keywords.DeferredLogin:
          deferredLogin = true;
          return;
        case Keywords.DataCache:
          dataCache = "";
          return;
        case Keywords.MetadataCache:
          metadataCache = "";
          return;
        case Keywords.UpgradeCache:
          upgradeCache = true;
          return;
        case Keywords.CacheAll:
          cacheAll = false;
          return;
        case Keywords.DefaultRefreshInterval:
          defaultRefreshInterval = SalesforceConnectionStringBuilder.DefaultRefreshIntervalValue;
          return;
        case Keywords.SystemObjects:
          systemObjects = true;
          return;
        case Keywords.BatchSize:
          this.headerOptions.BatchSize = 2000;
          return;
        case Keywords.UpdateMru:
          this.headerOptions.UpdateMru = false;
          return;
        // break ends the switch just as return does here, since nothing follows the switch in this
        // method.
        case Keywords.TriggerAutoResponseEmail:
          this.headerOptions.TriggerAutoResponseEmail = false;
          break;
        case Keywords.TriggerOtherEmail:
          this.headerOptions.TriggerOtherEmail = false;
          break;
        case Keywords.TriggerUserEmail:
          this.headerOptions.TriggerUserEmail = false;
          break;
        case Keywords.UseAssignmentRules:
          this.headerOptions.UseAssignmentRules = false;
          break;
        default:
          base.Reset(index);
          return;
      }
    }

    /// <summary>
    /// Gives the name form of each of the three named values; any other value, such as an arbitrary
    /// int cast to the enum, throws ArgumentException. Each returned name maps back to the same
    /// value in ConvertToAuthenticationType once lower-cased; for example, "UserNamePassword"
    /// becomes "usernamepassword" and then UserNamePassword.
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
          throw new ArgumentException("Invalid authentication type.");
      }
    }

    /// <summary>
    /// An enum value is returned as it is. Anything else is turned into a string, lower-cased with
    /// the invariant culture and matched against the digit and name forms. For example, "SessionID"
    /// becomes "sessionid" and maps to SessionId, "1" maps to AccessRefreshToken, and "3" or an
    /// unknown name throws ArgumentException.
    /// </summary>
    internal static AuthenticationType ConvertToAuthenticationType(object value)
    {
      if (value is AuthenticationType)
        return (AuthenticationType)value;

      switch (ValueConverter.ObjectToString(value).ToLowerInvariant())
      {
        // An empty string selects UserNamePassword, the same result as "0" or the name itself.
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
        default:
          throw new ArgumentException("Invalid authentication type.");
      }
    }
  }
}
