/*
 * Turns a connection string into typed pooling, timeout, proxy, metadata-server, cache and
 * failover settings. It checks them once in the parsing constructor and exposes them through
 * getter methods. Each option is read by its canonical name with a default. RegisterSynonyms fills
 * a key table that maps the accepted spellings to those canonical names. The copy constructor
 * duplicates an already checked instance without parsing again. Equals and GetHashCode extend the
 * base comparison with these fields, and the proxy fields produce either a proxy URL string or an
 * IWebProxy.
 */
using System;
using System.Collections;
using System.Text;
using System.Net;
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1560838;

namespace Devart.Data
{
  internal abstract class ConnectionOptions : DbConnectionStringBuilder, ICloneable
  {
    #region Data

    private bool persistSecurityInfo;
    private bool pooling;
    private int minPoolSize;
    private int maxPoolSize;
    private int connectionLifetime;
    private int connectionTimeout;
    private int defaultCommandTimeout;

    /// <summary>
    /// Empty when no proxy is configured; BuildProxyUrl and CreateWebProxy then both return null.
    /// </summary>
    private string proxyServer;
    /// <summary>
    /// Defaults to 3128, so it holds a value even when no proxy server is set.
    /// </summary>
    private int proxyPort;
    private string proxyUserId;
    private string proxyPassword;

    private string metadataServer;
    private string cacheFolder;
    private bool utcDates;
    private bool readOnly;
    private bool localSQLEngine;
    /// <summary>
    /// The default comes from the virtual GetDefaultFailoverRetries and can be changed later
    /// through SetFailoverRetries.
    /// </summary>
    private int failoverRetries;

    public abstract object Clone();
    #endregion Data

    /// <summary>
    /// Every field is read first and checked afterwards, so any out-of-range value fails the whole
    /// construction with an ArgumentException that names the offending option.
    /// </summary>
    internal ConnectionOptions(string connectionstring, Hashtable parameters) : base(connectionstring, parameters, false)
    {
      persistSecurityInfo = GetBool("persist security info", false);
      pooling = GetBool("pooling", true);
      minPoolSize = GetInt("min pool size", 0);
      maxPoolSize = GetInt("max pool size", 100);
      connectionLifetime = GetInt("connection lifetime", 0);
      connectionTimeout = GetInt("connection timeout", 60);
      defaultCommandTimeout = GetInt("default command timeout", 60);

      proxyServer = GetStr(ProxyOptions.ProxyServerToken, string.Empty);
      proxyPort = GetInt(ProxyOptions.ProxyPortToken, 3128);
      proxyUserId = GetStr(ProxyOptions.ProxyUserIdToken, string.Empty);
      proxyPassword = GetStr(ProxyOptions.ProxyPasswordToken, string.Empty);

      metadataServer = GetStr("metadata server", string.Empty);
      cacheFolder = GetStr("cache folder", string.Empty);
      utcDates = GetBool("utc dates", false);
      readOnly = GetBool("readonly", false);
      localSQLEngine = GetBool("local sql engine", true);
      // The constructor calls this virtual method, so a derived override runs before the derived
      // constructor body and must not depend on fields that body sets.
      failoverRetries = GetInt("failover retries", GetDefaultFailoverRetries());

      // Lifetime and failover retries may be zero but not negative.
      if (connectionLifetime < 0)
        throw new ArgumentException(ResourceMessages.GetString("InvalidConnectionOptionValue", "connection lifetime"));
      if (failoverRetries < 0)
        throw new ArgumentException(ResourceMessages.GetString("InvalidConnectionOptionValue", "failover retries"));
      // The pool bounds must satisfy 1 <= max and 0 <= min <= max. For example, min 10 with max 5
      // passes the two single-value checks and then fails the min/max comparison.
      if (maxPoolSize < 1)
        throw new ArgumentException(ResourceMessages.GetString("InvalidConnectionOptionValue", "max pool size"));
      if (minPoolSize < 0)
        throw new ArgumentException(ResourceMessages.GetString("InvalidConnectionOptionValue", "min pool size"));
      if (maxPoolSize < minPoolSize)
        throw new ArgumentException(ResourceMessages.GetString("InvalidMinMaxPoolSizeValues"));
      // Both timeouts accept zero; only negative values are rejected.
      if (connectionTimeout < 0)
        throw new ArgumentException(ResourceMessages.GetString("InvalidConnectionOptionValue", "connection timeout"));
      if (defaultCommandTimeout < 0)
        throw new ArgumentException(ResourceMessages.GetString("InvalidConnectionOptionValue", "default command timeout"));
    }

    /// <summary>
    /// Copies the parsed fields directly, so nothing is re-read from the key table or checked
    /// again; the source is assumed to have been validated when it was built.
    /// </summary>
    internal ConnectionOptions(ConnectionOptions source) : base(source)
    {
      persistSecurityInfo = source.persistSecurityInfo;
      pooling = source.pooling;
      minPoolSize = source.minPoolSize;
      maxPoolSize = source.maxPoolSize;
      connectionLifetime = source.connectionLifetime;
      connectionTimeout = source.connectionTimeout;
      defaultCommandTimeout = source.defaultCommandTimeout;

      proxyServer = source.proxyServer;
      proxyPort = source.proxyPort;
      proxyUserId = source.proxyUserId;
      proxyPassword = source.proxyPassword;

      metadataServer = source.metadataServer;
      cacheFolder = source.cacheFolder;
      utcDates = source.utcDates;
      readOnly = source.readOnly;
      localSQLEngine = source.localSQLEngine;
      failoverRetries = source.failoverRetries;
    }

    #region Properties
    public bool GetPersistSecurityInfo()
    {
      return persistSecurityInfo;
    }

    public bool GetPooling()
    {
      return pooling;
    }

    public int GetMinPoolSize()
    {
      return minPoolSize;
    }

    public int GetMaxPoolSize()
    {
      return maxPoolSize;
    }

    public int GetConnectionLifetime()
    {
      return connectionLifetime;
    }

    public int GetConnectionTimeout()
    {
      return connectionTimeout;
    }

    public int GetDefaultCommandTimeout()
    {
      return defaultCommandTimeout;
    }

    public string GetProxyHost()
    {
      return proxyServer;
    }

    public int GetProxyPort()
    {
      return proxyPort;
    }

    public string GetProxyUser()
    {
      return proxyUserId;
    }

    public string GetProxyPassword()
    {
      return proxyPassword;
    }

    public bool GetUtcDates()
    {
      return utcDates;
    }

    public string GetMetadataServer()
    {
      return metadataServer;
    }

    public string GetCacheFolder()
    {
      return cacheFolder;
    }

    public bool GetReadOnly()
    {
      return readOnly;
    }

    public bool GetLocalSqlEngine()
    {
      return localSQLEngine;
    }

    public int GetFailoverRetries()
    {
      return failoverRetries;
    }

    /// <summary>
    /// Changes a value that takes part in Equals and GetHashCode, so an instance already used as a
    /// hash key must not be modified this way.
    /// </summary>
    internal void SetFailoverRetries(int value)
    {
      failoverRetries = value;
    }

    protected virtual int GetDefaultFailoverRetries()
    {
      return 7;
    }

    #endregion Properties

    /// <summary>
    /// The base comparison runs first. The proxy server, user and password are compared
    /// case-insensitively; every other string field must match exactly.
    /// </summary>
    public override bool Equals(object obj)
    {
      ConnectionOptions connectionString = (obj as ConnectionOptions);
      if (connectionString == null)
        return false;

      if (!base.Equals(obj) ||
        persistSecurityInfo != connectionString.persistSecurityInfo ||
        pooling != connectionString.pooling ||
        minPoolSize != connectionString.minPoolSize ||
        maxPoolSize != connectionString.maxPoolSize ||
        connectionLifetime != connectionString.connectionLifetime ||
        connectionTimeout != connectionString.connectionTimeout ||
        defaultCommandTimeout != connectionString.defaultCommandTimeout ||
        string.Compare(proxyServer, connectionString.proxyServer, true) != 0 ||
        proxyPort != connectionString.proxyPort ||
        string.Compare(proxyUserId, connectionString.proxyUserId, true) != 0 ||
        string.Compare(proxyPassword, connectionString.proxyPassword, true) != 0 ||
        metadataServer != connectionString.metadataServer ||
        cacheFolder != connectionString.cacheFolder ||
        utcDates != connectionString.utcDates ||
        readOnly != connectionString.readOnly ||
        localSQLEngine != connectionString.localSQLEngine ||
        failoverRetries != connectionString.failoverRetries)
        return false;

      return true;
    }

    public override int GetHashCode()
    {
      // The counter only sets shift amounts, and each post-increment moves the next term one bit
      // further: persistSecurityInfo is shifted 0, pooling 1, utcDates 2, readOnly 3,
      // localSQLEngine 4 and failoverRetries 5. All terms are combined with OR. The proxy fields
      // are left out, which is consistent with Equals comparing them case-insensitively.
      int hashCode = 0;
      return base.GetHashCode() |
          persistSecurityInfo.GetHashCode() << hashCode++ |
          pooling.GetHashCode() << hashCode++ |
          minPoolSize.GetHashCode() |
          maxPoolSize.GetHashCode() |
          connectionLifetime.GetHashCode() |
          connectionTimeout.GetHashCode() |
          defaultCommandTimeout.GetHashCode() |
          (metadataServer == null ? 0 : metadataServer.GetHashCode()) |
          GetNormalizedKeyHash(cacheFolder) |
          utcDates.GetHashCode() << hashCode++ |
          readOnly.GetHashCode() << hashCode++ |
          localSQLEngine.GetHashCode() << hashCode++ |
          failoverRetries.GetHashCode() << hashCode++;
    }

    public string BuildProxyUrl()
    {
      if (string.IsNullOrEmpty(GetProxyHost()))
        return null;

      StringBuilder proxyUrl = new StringBuilder("http://");
      if (!string.IsNullOrEmpty(GetProxyUser()))
        proxyUrl.Append(GetProxyUser());
      if (!string.IsNullOrEmpty(GetProxyPassword()))
        proxyUrl.Append(":").Append(GetProxyPassword());
      if (!string.IsNullOrEmpty(GetProxyUser()) || !string.IsNullOrEmpty(GetProxyPassword()))
        proxyUrl.Append("@");
      proxyUrl.Append(GetProxyHost());
      proxyUrl.Append(":").Append(GetProxyPort());
      return proxyUrl.ToString();
    }

    /// <summary>
    /// Credentials are attached only when a user is set; a password without a user is ignored and
    /// the proxy keeps its default credential setting.
    /// </summary>
    public IWebProxy CreateWebProxy()
    {
      if (string.IsNullOrEmpty(GetProxyHost()))
        return null;

      WebProxy webproxy = new WebProxy(GetProxyHost(), GetProxyPort());
      if (!string.IsNullOrEmpty(GetProxyUser()))
      {
        webproxy.UseDefaultCredentials = false;
        webproxy.Credentials = new NetworkCredential(GetProxyUser(), GetProxyPassword());
      }
      return webproxy;
    }

    /// <summary>
    /// Ordinal when UseInvariantCulture returns true, otherwise OrdinalIgnoreCase; it is computed
    /// once, when the type is initialized.
    /// </summary>
    protected static readonly StringComparison keyComparison = DataHelper.UseInvariantCulture() ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
    /// <summary>
    /// When this is false, GetNormalizedKeyHash upper-cases before hashing, so strings that differ
    /// only in case hash alike.
    /// </summary>
    private static bool invariantCulture = DataHelper.UseInvariantCulture();

    /// <summary>
    /// Each entry maps an accepted spelling to the canonical key that the constructor reads, for
    /// example "connect timeout" to "connection timeout". Hashtable.Add throws on a key that is
    /// already present, so a table must not be passed here twice and the spellings must stay
    /// unique.
    /// </summary>
    protected static void RegisterSynonyms(Hashtable parameters)
    {
      // Persist Security Info, Pooling, Min Pool Size, Max Pool Size, Connection Lifetime, Connection Timeout,Default Command Timeout
      parameters.Add("persist security info", "persist security info");
      parameters.Add("persistsecurityinfo", "persist security info");
      parameters.Add("pooling", "pooling");
      parameters.Add("min pool size", "min pool size");
      parameters.Add("max pool size", "max pool size");
      parameters.Add("connection lifetime", "connection lifetime");
      parameters.Add("connection timeout", "connection timeout");
      parameters.Add("connect timeout", "connection timeout");
      parameters.Add("default command timeout", "default command timeout");
      parameters.Add("defaultcommandtimeout", "default command timeout");

      // Proxy Server, Proxy Port, Proxy User, Proxy Password
      parameters.Add(ProxyOptions.ProxyServerToken, ProxyOptions.ProxyServerToken);
      parameters.Add(ProxyOptions.ProxyPortToken, ProxyOptions.ProxyPortToken);
      parameters.Add(ProxyOptions.ProxyUserIdToken, ProxyOptions.ProxyUserIdToken);
      parameters.Add(ProxyOptions.ProxyPasswordToken, ProxyOptions.ProxyPasswordToken);

      parameters.Add("initialization command", "initialization command");
      parameters.Add("initializationcommand", "initialization command");
      parameters.Add("run once command", "run once command");
      parameters.Add("runoncecommand", "run once command");

      parameters.Add("utc dates", "utc dates");
      parameters.Add("utcdates", "utc dates");
      parameters.Add("metadata server", "metadata server");
      parameters.Add("metadataserver", "metadata server");
      parameters.Add("cache folder", "cache folder");
      parameters.Add("cachefolder", "cache folder");

      parameters.Add("readonly", "readonly");
      parameters.Add("local sql engine", "local sql engine");
      parameters.Add("localsqlengine", "local sql engine");
      parameters.Add("failoverretries", "failover retries");
      parameters.Add("failover retries", "failover retries");
    }

    /// <summary>
    /// Null and empty both hash to 0, which keeps a missing cache folder from changing the combined
    /// hash.
    /// </summary>
    protected static int GetNormalizedKeyHash(string str)
    {
      if (string.IsNullOrEmpty(str))
        return 0;
      return invariantCulture ? str.GetHashCode() : str.ToUpper().GetHashCode();
    }
  }
}
