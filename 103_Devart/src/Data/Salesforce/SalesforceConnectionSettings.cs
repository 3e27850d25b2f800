/*
 * Turns a connection string into typed Salesforce connection settings. The static constructor
 * fills a shared keyword table that maps each accepted keyword or alias to a canonical key. The
 * string constructor reads each canonical key with a default and turns the server value into a
 * SOAP endpoint URL. Header-related keys are gathered into a HeaderOptions object. Clone goes
 * through the copy constructor, and Equals and GetHashCode work over the same parsed values, with
 * cache paths compared using KeyComparison.
 */
using System;
using Devart.Common;
using System.Collections;

namespace Devart.Data.Salesforce
{
  internal sealed class SalesforceConnectionSettings : Devart.Data.ConnectionOptions
  {
    /// <summary>
    /// Static and filled once, so all instances share it. It maps each keyword to its canonical
    /// key; for example "uid", "user" and "userid" all resolve to "user id".
    /// </summary>
    private static readonly Hashtable myKeywords;

    private string serverName;
    private string userName;
    private string password;
    private AuthenticationType authenticationType;
    private string securityToken;
    private string sessionId;
    private string organizationId;
    private string refreshToken;
    private string clientId;
    private string clientSecret;

    private bool sObjects;

    private bool systemObjects;
    private bool preserveNames;

    private string sObjectList;
    
    private string dataCachePath;
    private string metadataCachePath;
    private bool cacheUpgrade;
    private bool cacheAll;
    private int refreshInterval;
    private bool deferredLogin;
    private bool refreshMetadata;

    private HeaderOptions metaOptions;
    
    static SalesforceConnectionSettings()
    {
      myKeywords = ConnectionHelper.a(true);

      // Base keywords are registered before the Salesforce ones. Hashtable.Add throws on a
      // duplicate key, so a keyword already present in the base set would make the type
      // initializer fail.
      Devart.Data.ConnectionOptions.RegisterKeywords(myKeywords);

      myKeywords.Add("server", "server");
      myKeywords.Add("host", "server");
      myKeywords.Add("user id", "user id");
      myKeywords.Add("userid", "user id");
      myKeywords.Add("user", "user id");
      myKeywords.Add("uid", "user id");
      myKeywords.Add("password", "password");
      myKeywords.Add("pwd", "password");

      // The canonical key can differ from the keyword: "authentication type" maps to
      // "authenticationtype", and the constructor must read that spaceless key.
      myKeywords.Add("authentication type", "authenticationtype");
      myKeywords.Add("security token", "security token");
      myKeywords.Add("session id", "sessionid");
      myKeywords.Add("organization id", "organizationid");
      myKeywords.Add("refresh token", "refreshtoken");
      myKeywords.Add("client id", "clientid");
      myKeywords.Add("client secret", "clientsecret");

      // A second alias for the security token, next to "security token".
      myKeywords.Add("token", "security token");

      myKeywords.Add("deferred login", "deferred login");
      myKeywords.Add("deferredlogin", "deferred login");
      
      myKeywords.Add("system objects", "system objects");
      myKeywords.Add("preserve names", "preserve names");
      myKeywords.Add("preservenames", "preserve names");
      myKeywords.Add("sobjects", "sobjects");
      
      myKeywords.Add("data cache", "data cache");
      myKeywords.Add("metadata cache", "metadata cache");
      myKeywords.Add("upgrade cache", "upgrade cache");
      myKeywords.Add("cache all", "cache all");
      myKeywords.Add("cacheall", "cache all");
      myKeywords.Add("default refresh interval", "default refresh interval");
      myKeywords.Add("defaultrefreshinterval", "default refresh interval");
      myKeywords.Add("refresh metadata", "refresh metadata");
      
      // Header option keys map to themselves, so each constant is both the accepted keyword and
      // the lookup key.
      myKeywords.Add(HeaderOptions.BatchSizeKey, HeaderOptions.BatchSizeKey);
      myKeywords.Add(HeaderOptions.UpdateMruKey, HeaderOptions.UpdateMruKey);
      myKeywords.Add(HeaderOptions.TriggerAutoResponseEmailKey, HeaderOptions.TriggerAutoResponseEmailKey);
      myKeywords.Add(HeaderOptions.TriggerOtherEmailKey, HeaderOptions.TriggerOtherEmailKey);
      myKeywords.Add(HeaderOptions.TriggerUserEmailKey, HeaderOptions.TriggerUserEmailKey);
      myKeywords.Add(HeaderOptions.UseAssignmentRulesKey, HeaderOptions.UseAssignmentRulesKey);
    }

    /// <summary>
    /// Each value is read through its canonical key, and the second argument is used when the key
    /// is absent. Defaults include UserNamePassword authentication, deferred login on, system
    /// objects and preserve names on, cache upgrade on, a refresh interval of 3600 and a batch size
    /// of 2000.
    /// </summary>
    public SalesforceConnectionSettings(string connectionString)
      : base(connectionString, myKeywords)
    {
      // serverName holds a full endpoint URL, not the raw value; an empty value becomes the
      // default login endpoint.
      serverName = ConvertServerName(ParsePropertyValue("server", ""));
      userName = ParsePropertyValue("user id", "");
      password = ParsePropertyValue("password", "");

      authenticationType = ParsePropertyValue("authenticationtype", AuthenticationType.UserNamePassword);

      refreshToken = ParsePropertyValue("refreshtoken", "");
      clientId = ParsePropertyValue("clientid", "");
      clientSecret = ParsePropertyValue("clientsecret", "");

      securityToken = ParsePropertyValue("security token", "");
      sessionId = ParsePropertyValue("sessionid", "");
      organizationId = ParsePropertyValue("organizationid", "");
      deferredLogin = ParsePropertyValue("deferred login", true);

      systemObjects = ParsePropertyValue("system objects", true);
      preserveNames = ParsePropertyValue("preserve names", true);
      sObjectList = ParsePropertyValue("sobjects", "");
      
      // The (string) cast selects the string overload of ParsePropertyValue, since a bare null
      // would not pick a single overload. These paths default to null rather than empty, and
      // GetHashCode hashes them through GetKeyHash.
      dataCachePath = ParsePropertyValue("data cache", (string)null);
      metadataCachePath = ParsePropertyValue("metadata cache", (string)null);
      cacheUpgrade = ParsePropertyValue("upgrade cache", true);
      cacheAll = ParsePropertyValue("cache all", false);
      refreshInterval = ParsePropertyValue("default refresh interval", 3600);
      refreshMetadata = ParsePropertyValue("refresh metadata", false);

      // A new HeaderOptions per instance; GetParameterStore hands it out.
      metaOptions = new HeaderOptions();
      
      metaOptions.BatchSize = ParsePropertyValue(HeaderOptions.BatchSizeKey, 2000);
      metaOptions.UpdateMru = ParsePropertyValue(HeaderOptions.UpdateMruKey, false);
      metaOptions.TriggerAutoResponseEmail = ParsePropertyValue(HeaderOptions.TriggerAutoResponseEmailKey, false);
      metaOptions.TriggerOtherEmail = ParsePropertyValue(HeaderOptions.TriggerOtherEmailKey, false);
      metaOptions.TriggerUserEmail = ParsePropertyValue(HeaderOptions.TriggerUserEmailKey, false);
      metaOptions.UseAssignmentRules = ParsePropertyValue(HeaderOptions.UseAssignmentRulesKey, false);
    }

    /// <summary>
    /// The HeaderOptions reference is replaced by the result of Clone, so the copy does not hold
    /// the same store object as the source.
    /// </summary>
    public SalesforceConnectionSettings(SalesforceConnectionSettings options)
      : base(options)
    {
      serverName = options.serverName;
      userName = options.userName;
      password = options.password;

      authenticationType = options.authenticationType;
      refreshToken = options.refreshToken;
      clientId = options.clientId;
      clientSecret = options.clientSecret;

      securityToken = options.securityToken;
      sessionId = options.sessionId;
      organizationId = options.organizationId;
      deferredLogin = options.deferredLogin;

      systemObjects = options.systemObjects;
      preserveNames = options.preserveNames;
      sObjectList = options.sObjectList;

      dataCachePath = options.dataCachePath;
      metadataCachePath = options.metadataCachePath;
      cacheUpgrade = options.cacheUpgrade;
      cacheAll = options.cacheAll;
      refreshInterval = options.refreshInterval;
      refreshMetadata = options.refreshMetadata;
      
      metaOptions = (HeaderOptions)options.metaOptions.Clone();
    }

    /// <summary>
    /// Clone goes through the copy constructor, so it copies what that constructor copies.
    /// </summary>
    public override object Clone()
    {
      return new SalesforceConnectionSettings(this);
    }

    /// <summary>
    /// The getters below return the values fixed at construction, with no further parsing.
    /// </summary>
    public string GetDataCache()
    {
      return dataCachePath;
    }

    public string GetMetadataCache()
    {
      return metadataCachePath;
    }

    public bool GetUpgradeCache()
    {
      return cacheUpgrade;
    }

    public bool GetCacheAll()
    {
      return cacheAll;
    }

    public int GetDefaultRefreshInterval()
    {
      return refreshInterval;
    }

    public bool GetDeferredLogin()
    {
      return deferredLogin;
    }

    public bool GetRefreshMetadata()
    {
      return refreshMetadata;
    }
    
    public string GetServer()
    {
      return serverName;
    }

    public string GetUserId()
    {
      return userName;
    }

    public string GetPassword()
    {
      return password;
    }

    public AuthenticationType GetAuthenticationType()
    {
      return authenticationType;
    }

    public string GetSecurityToken()
    {
      return securityToken;
    }
    
    public string GetSessionId()
    {
      return sessionId;
    }

    public string GetRefreshToken()
    {
      return refreshToken;
    }

    public string GetClientId()
    {
      return clientId;
    }

    public string GetClientSecret()
    {
      return clientSecret;
    }

    public string GetOrganizationId()
    {
      return organizationId;
    }

    public bool GetSystemObjects()
    {
      return systemObjects;
    }

    public bool GetPreserveNames()
    {
      return preserveNames;
    }

    public string GetSObjects()
    {
      return sObjectList;
    }

    /// <summary>
    /// This returns the live HeaderOptions instance, so changes made through it alter what Equals
    /// and GetHashCode see on these settings.
    /// </summary>
    public HeaderOptions GetParameterStore()
    {
      return metaOptions;
    }

    /// <summary>
    /// Equality needs a SalesforceConnectionSettings, then base equality, then each parsed value.
    /// Plain strings use ordinal != comparison, while cache paths use KeyComparison. Header options
    /// are compared last.
    /// </summary>
    public override bool Equals(object obj)
    {
      SalesforceConnectionSettings option = obj as SalesforceConnectionSettings;
      if (option == null)
        return false;

      if (!base.Equals(obj))
        return false;

      if (
          serverName != option.serverName ||
          userName != option.userName ||
          deferredLogin != option.deferredLogin ||
          password != option.password ||
          authenticationType != option.authenticationType ||
          securityToken != option.securityToken ||
          sessionId != option.sessionId ||
          organizationId != option.organizationId ||
          refreshToken != option.refreshToken ||
          clientId != option.clientId ||
          clientSecret != option.clientSecret ||
          systemObjects != option.systemObjects ||
          preserveNames != option.preserveNames ||
          sObjectList != option.sObjectList ||
          refreshMetadata != option.refreshMetadata ||
          cacheAll != option.cacheAll ||
          refreshInterval != option.refreshInterval ||
          !(String.Equals(dataCachePath, option.dataCachePath, KeyComparison)) ||
          !(String.Equals(metadataCachePath, option.metadataCachePath, KeyComparison)) ||
      cacheUpgrade != option.cacheUpgrade)
        return false;

      return metaOptions.Equals(option.metaOptions);
    }
    
    public override string ToSafeString(bool hidePassword)
    {
      // When the password is to be hidden and ao() is false, c is called on a fresh copy, so this
      // instance is not touched; otherwise the plain base text is returned.
      if (hidePassword && !ao())
      {
        SalesforceConnectionSettings opt = new SalesforceConnectionSettings(this);
        return opt.c("password");
      }
      else
        return base.ToString();
    }

    /// <summary>
    /// Values are combined with bitwise OR. Boolean hashes are 1 or 0, and n++ shifts them to bits
    /// 0 through 5 in order. For example, deferredLogin and systemObjects both true with the other
    /// flags false contribute 1 | 2 = 3. refreshInterval is shifted left by 6. Equal settings still
    /// yield equal hashes, as Equals requires.
    /// </summary>
    public override int GetHashCode()
    {
      int n = 0;
      return base.GetHashCode() |
        serverName.GetHashCode() |
        userName.GetHashCode() |
        password.GetHashCode() |
        authenticationType.GetHashCode() |
        securityToken.GetHashCode() |
        sessionId.GetHashCode() |
        organizationId.GetHashCode() |
        refreshToken.GetHashCode() |
        clientId.GetHashCode() |
        clientSecret.GetHashCode() |
        deferredLogin.GetHashCode() << n++ |
        systemObjects.GetHashCode() << n++ |
        preserveNames.GetHashCode() << n++ |
        refreshMetadata.GetHashCode() << n++ |
        cacheAll.GetHashCode() << n++ |
        cacheUpgrade.GetHashCode() << n++ |
        refreshInterval.GetHashCode() << n++ |
        GetKeyHash(dataCachePath) |
        GetKeyHash(metadataCachePath) |
        sObjectList.GetHashCode() |
        metaOptions.GetHashCode();

    }

    #region Implementation
    
    /// <summary>
    /// The enum default is turned into its string form and passed as the string default. The result
    /// is converted back, so an absent key yields the default type through this round trip.
    /// </summary>
    private AuthenticationType ParsePropertyValue(string propertyName, AuthenticationType defaultValue)
    {
      return SalesforceConnectionStringBuilder.ConvertToAuthenticationType(ParsePropertyValue(propertyName,
        SalesforceConnectionStringBuilder.AuthenticationTypeToString(defaultValue)));
    }

    /// <summary>
    /// These overloads are chosen by the type of the default value, which also fixes the type of
    /// the result.
    /// </summary>
    private string ParsePropertyValue(string propertyName, string defaultValue) { return eik(propertyName, defaultValue); }

    private bool ParsePropertyValue(string propertyName, bool defaultValue) { return a(propertyName, defaultValue); }

    private int ParsePropertyValue(string propertyName, int defaultValue) { return a(propertyName, defaultValue); }

    private string ConvertServerName(string serv)
    {
      if (string.IsNullOrEmpty(serv))
        return "https://login.salesforce.com/services/Soap/u/41.0";

      if (string.Equals(serv, "login.salesforce.com", StringComparison.InvariantCultureIgnoreCase) ||
          string.Equals(serv, "salesforce.com", StringComparison.InvariantCultureIgnoreCase))
        return "https://login.salesforce.com/services/Soap/u/41.0";

      if (string.Equals(serv, "login.database.com", StringComparison.InvariantCultureIgnoreCase) ||
          string.Equals(serv, "database.com", StringComparison.InvariantCultureIgnoreCase))
        return "https://login.database.com/services/Soap/u/41.0";

      string res = "https://" + serv;
      // A slash is added only when missing, so both "abc" and "abc/" give a single slash before
      // "services".
      if (res[res.Length - 1] != '/')
        res = res + "/";
      res = res + "services/Soap/u/41.0";

      // The Uri constructor throws UriFormatException when the built text is not a valid absolute
      // URI. AbsoluteUri returns the normalized form, for example with the host in lower case.
      Uri result = new Uri(res, UriKind.Absolute);
      return result.AbsoluteUri;
    }
    #endregion
  }
}
