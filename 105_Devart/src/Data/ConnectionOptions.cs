/*
 * Parses the connection-string settings shared by the data providers: pooling limits, timeouts,
 * proxy, metadata server, cache folder, UTC dates, read-only mode, local SQL engine use and
 * failover retries. The main constructor passes the string and a keyword table to the base class.
 * It then reads each value with a default and range-checks the results, throwing ArgumentException
 * on the first bad one. RegisterKeywordAliases fills a keyword table whose aliases map to the
 * canonical names the constructor reads. Subclasses add their own keys and implement Clone through
 * the copy constructor, which carries every parsed field across so Equals holds between an
 * instance and its copy.
 */
using System;
using System.Collections;
using System.Text;
using System.Net;
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1294312;

namespace Devart.Data
{
  /// <summary>
  /// Fields are set once in a constructor; afterwards only failoverRetries can change, through
  /// SetFailoverRetries.
  /// </summary>
  internal abstract class ConnectionOptions : global::Devart.Common.Devart.Data.SqlShim1276343.ConnectionContext, ICloneable
  {
    bool persistsecurityinfo;
    bool pooling;
    int minPoolSize;
    int maxPoolSize;
    /// <summary>
    /// Zero, the default, passes validation; negative values are rejected by the constructor.
    /// </summary>
    int connectionLifetime;
    int defaultCommandTimeout;
    int connectionTimeout;
    string proxyHost;
    int proxyPort;
    string proxyUserId;
    string proxyPassword;
    string metadataServer;
    string cacheFolder;
    bool makeUtcDateTimes;
    bool readOnly;
    bool useLocalSqlEngine;
    /// <summary>
    /// The default comes from DefaultFailoverRetries, which is 7 unless a subclass overrides it.
    /// </summary>
    int failoverRetries;

    /// <summary>
    /// consts is the keyword table whose values are the canonical names read below; each Get call
    /// falls back to the given default when the key is absent.
    /// </summary>
    internal ConnectionOptions(string connectionString, System.Collections.Hashtable consts)
      : base(connectionString, consts, false)
    {
      persistsecurityinfo = this.GetBool("persist security info", false); ;
      pooling = this.GetBool("pooling", true);
      minPoolSize = this.GetInt32("min pool size", 0);
      maxPoolSize = this.GetInt32("max pool size", 100);
      connectionLifetime = this.GetInt32("connection lifetime", 0);
      connectionTimeout = this.GetInt32("connection timeout", 60);
      defaultCommandTimeout = this.GetInt32("default command timeout", 60);
      proxyHost = GetString(ProxyOptions.ipkProxyServer, string.Empty);
      proxyPort = this.GetInt32(ProxyOptions.ipkProxyPort, 3128);
      proxyUserId = GetString(ProxyOptions.ipkProxyUserId, string.Empty);
      proxyPassword = GetString(ProxyOptions.ipkProxyPassword, string.Empty);
      metadataServer = GetString("metadata server", string.Empty);
      cacheFolder = GetString("cache folder", string.Empty);
      makeUtcDateTimes = this.GetBool("utc dates", false);
      readOnly = this.GetBool("readonly", false);
      useLocalSqlEngine = this.GetBool("local sql engine", true);
      // DefaultFailoverRetries is virtual and called from this constructor, so a subclass override
      // runs before the subclass constructor body and cannot rely on that subclass's own fields.
      failoverRetries = this.GetInt32("failover retries", DefaultFailoverRetries());

      // All values are read before any check, so the first invalid one in this order decides the
      // message. For example, min pool size 10 with max pool size 5 passes both single checks and
      // fails the min/max comparison. A max pool size of 0 is rejected, so at least one pooled
      // connection is always allowed.
      if (connectionLifetime < 0)
        throw new ArgumentException(LocalizedStrings.GetString("InvalidConnectionOptionValue", "connection lifetime"));
      if (failoverRetries < 0)
        throw new ArgumentException(LocalizedStrings.GetString("InvalidConnectionOptionValue", "failover retries"));
      if (maxPoolSize < 1)
        throw new ArgumentException(LocalizedStrings.GetString("InvalidConnectionOptionValue", "max pool size"));
      if (minPoolSize < 0)
        throw new ArgumentException(LocalizedStrings.GetString("InvalidConnectionOptionValue", "min pool size"));
      if (maxPoolSize < minPoolSize)
        throw new ArgumentException(LocalizedStrings.GetString("InvalidMinMaxPoolSizeValues"));
      if (connectionTimeout < 0)
        throw new ArgumentException(LocalizedStrings.GetString("InvalidConnectionOptionValue", "connection timeout"));
      if (defaultCommandTimeout < 0)
        throw new ArgumentException(LocalizedStrings.GetString("InvalidConnectionOptionValue", "default command timeout"));
    }

    /// <summary>
    /// Copies every parsed field after base(csb) copies the base state; subclass Clone
    /// implementations, as in RestConnectionOptions, end up here.
    /// </summary>
    internal ConnectionOptions(ConnectionOptions csb)
      : base(csb)
    {
      persistsecurityinfo = csb.persistsecurityinfo;
      pooling = csb.pooling;
      minPoolSize = csb.minPoolSize;
      maxPoolSize = csb.maxPoolSize;
      connectionLifetime = csb.connectionLifetime;
      defaultCommandTimeout = csb.defaultCommandTimeout;
      connectionTimeout = csb.connectionTimeout;
      proxyHost = csb.proxyHost;
      proxyPort = csb.proxyPort;
      proxyUserId = csb.proxyUserId;
      proxyPassword = csb.proxyPassword;
      metadataServer = csb.metadataServer;
      cacheFolder = csb.cacheFolder;
      makeUtcDateTimes = csb.makeUtcDateTimes;
      readOnly = csb.readOnly;
      useLocalSqlEngine = csb.useLocalSqlEngine;
      failoverRetries = csb.failoverRetries;
    }

    public abstract object Clone();

    public bool GetPersistSecurityInfo() { return persistsecurityinfo; }
    public bool GetPooling() { return pooling; }
    public int GetMinPoolSize() { return minPoolSize; }
    public int GetMaxPoolSize() { return maxPoolSize; }
    public int GetConnectionLifetime() { return connectionLifetime; }
    public int GetConnectionTimeout() { return connectionTimeout; }
    public int GetDefaultCommandTimeout() { return defaultCommandTimeout; }
    public string GetProxyHost() { return proxyHost; }
    public int GetProxyPort() { return proxyPort; }
    public string GetProxyUserId() { return proxyUserId; }
    public string GetProxyPassword() { return proxyPassword; }
    public bool GetUtcDates() { return makeUtcDateTimes; }
    public string GetMetadataServer() { return metadataServer; }
    public string GetCacheFolder() { return cacheFolder; }
    public bool GetReadOnly() { return readOnly; }
    public bool GetLocalSqlEngine() { return useLocalSqlEngine; }
    public int GetFailoverRetries() { return failoverRetries; }

    /// <summary>
    /// Replaces the parsed count after construction; the constructor's negative-value check does
    /// not run on this path.
    /// </summary>
    internal void SetFailoverRetries(int retriesCount)
    {
      failoverRetries = retriesCount;
    }

    /// <summary>
    /// Supplies the failover retries value used when the connection string has no such key;
    /// subclasses may override it.
    /// </summary>
    protected virtual int DefaultFailoverRetries()
    {
      return 7;
    }

    /// <summary>
    /// Proxy host, user id and password compare ignoring case, while metadata server and cache
    /// folder compare exactly; base.Equals covers what the base class parsed.
    /// </summary>
    public override bool Equals(object obj)
    {
      ConnectionOptions csb = obj as ConnectionOptions;
      if (csb == null)
        return false;

      return base.Equals(obj) &&
        persistsecurityinfo == csb.persistsecurityinfo &&
        pooling == csb.pooling &&
        minPoolSize == csb.minPoolSize &&
        maxPoolSize == csb.maxPoolSize &&
        connectionLifetime == csb.connectionLifetime &&
        connectionTimeout == csb.connectionTimeout &&
        defaultCommandTimeout == csb.defaultCommandTimeout &&
        string.Compare(proxyHost, csb.proxyHost, true) == 0 &&
        proxyPort == csb.proxyPort &&
        string.Compare(proxyUserId, csb.proxyUserId, true) == 0 &&
        string.Compare(proxyPassword, csb.proxyPassword, true) == 0 &&
        metadataServer == csb.metadataServer &&
        cacheFolder == csb.cacheFolder &&
        makeUtcDateTimes == csb.makeUtcDateTimes &&
        readOnly == csb.readOnly &&
        useLocalSqlEngine == csb.useLocalSqlEngine &&
        failoverRetries == csb.failoverRetries;
    }

    /// <summary>
    /// ORs the hashes together. shift grows after each shifted term, so the six shifted terms use
    /// shifts 0 to 5: persist security info 0, pooling 1, utc dates 2, readonly 3, local sql engine
    /// 4, failover retries 5 (7 &lt;&lt; 5 = 224). The proxy fields are left out, so objects that
    /// Equals finds equal still hash the same.
    /// </summary>
    public override int GetHashCode()
    {
      int shift = 0;
      return base.GetHashCode()
        | (persistsecurityinfo.GetHashCode() << shift++)
        | (pooling.GetHashCode() << shift++)
        | minPoolSize.GetHashCode()
        | maxPoolSize.GetHashCode()
        | connectionLifetime.GetHashCode()
        | connectionTimeout.GetHashCode()
        | defaultCommandTimeout.GetHashCode()
        | (metadataServer == null ? 0 : metadataServer.GetHashCode())
        | GetKeyHash(cacheFolder)
        | (makeUtcDateTimes.GetHashCode() << shift++)
        | (readOnly.GetHashCode() << shift++)
        | (useLocalSqlEngine.GetHashCode() << shift++)
        | (failoverRetries.GetHashCode() << shift++);
    }

    public string GetProxyUrl()
    {
      if (string.IsNullOrEmpty(GetProxyHost()))
        return null;
      StringBuilder proxyHostUri = new StringBuilder("http://");
      if (!string.IsNullOrEmpty(GetProxyUserId()))
        proxyHostUri.Append(GetProxyUserId());
      if (!string.IsNullOrEmpty(GetProxyPassword()))
        proxyHostUri.Append(":").Append(GetProxyPassword());
      if (!string.IsNullOrEmpty(GetProxyUserId()) || !string.IsNullOrEmpty(GetProxyPassword()))
        proxyHostUri.Append("@");
      proxyHostUri.Append(GetProxyHost());
      proxyHostUri.Append(":").Append(GetProxyPort());
      return proxyHostUri.ToString();
    }

    /// <summary>
    /// Returns null when no proxy host is set. Credentials are attached only when a user id is
    /// present, so a password without a user id is dropped here, unlike in GetProxyUrl.
    /// </summary>
    public IWebProxy CreateWebProxy()
    {
      if (string.IsNullOrEmpty(GetProxyHost()))
        return null;
      var proxy = new WebProxy(GetProxyHost(), GetProxyPort());
      if (!string.IsNullOrEmpty(GetProxyUserId()))
      {
        proxy.UseDefaultCredentials = false;
        proxy.Credentials = new NetworkCredential(GetProxyUserId(), GetProxyPassword());
      }
      return proxy;
    }

    /// <summary>
    /// Maps each accepted spelling to its canonical name; for example, both connect timeout and
    /// connection timeout map to connection timeout. Hashtable.Add throws ArgumentException on a
    /// repeated key, so a table can be filled once and subclass keys must not repeat these. The
    /// initialization command and run once command entries are registered but not read by this
    /// class's constructor.
    /// </summary>
    protected static void RegisterKeywordAliases(Hashtable consts)
    {
      consts.Add("persist security info", "persist security info");
      consts.Add("persistsecurityinfo", "persist security info");
      consts.Add("pooling", "pooling");
      consts.Add("min pool size", "min pool size");
      consts.Add("max pool size", "max pool size");
      consts.Add("connection lifetime", "connection lifetime");
      consts.Add("connection timeout", "connection timeout");
      consts.Add("connect timeout", "connection timeout");
      consts.Add("default command timeout", "default command timeout");
      consts.Add("defaultcommandtimeout", "default command timeout");
      consts.Add(ProxyOptions.ipkProxyServer, ProxyOptions.ipkProxyServer);
      consts.Add(ProxyOptions.ipkProxyPort, ProxyOptions.ipkProxyPort);
      consts.Add(ProxyOptions.ipkProxyUserId, ProxyOptions.ipkProxyUserId);
      consts.Add(ProxyOptions.ipkProxyPassword, ProxyOptions.ipkProxyPassword);
      consts.Add("initialization command", "initialization command");
      consts.Add("initializationcommand", "initialization command");
      consts.Add("run once command", "run once command");
      consts.Add("runoncecommand", "run once command");
      consts.Add("utc dates", "utc dates");
      consts.Add("utcdates", "utc dates");
      consts.Add("metadata server", "metadata server");
      consts.Add("metadataserver", "metadata server");
      consts.Add("cache folder", "cache folder");
      consts.Add("cachefolder", "cache folder");
      consts.Add("readonly", "readonly");
      consts.Add("local sql engine", "local sql engine");
      consts.Add("localsqlengine", "local sql engine");
      consts.Add("failoverretries", "failover retries");
      consts.Add("failover retries", "failover retries");
    }

    /// <summary>
    /// Returns 0 for null or empty. When niceGetHashCode is false the key is upper-cased first, so
    /// values differing only in letter case hash alike.
    /// </summary>
    protected static int GetKeyHash(string str)
    {
      if (string.IsNullOrEmpty(str))
        return 0;

      if (niceGetHashCode)
        return str.GetHashCode();
      else
        return str.ToUpper().GetHashCode();
    }

    /// <summary>
    /// Both statics take their value from Quoter.IsOrdinalComparison once, when the class is
    /// initialized.
    /// </summary>
    protected static readonly StringComparison keyComparison = Quoter.IsOrdinalComparison() ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;
    static bool niceGetHashCode = Quoter.IsOrdinalComparison();
  }
}
