/*
 * Parses and validates the connection settings shared across the data layer: pooling limits,
 * timeouts, proxy credentials, metadata and cache locations, date and read-only flags, and a
 * failover retry count. The main constructor reads each value through the inherited GetOption and
 * GetStringOption calls, then rejects out-of-range numbers with ArgumentException, so an instance
 * built from a string passes every checked range. The copy constructor duplicates the fields
 * without parsing again. Proxy values feed CreateWebProxy and GetProxyUrl. Equals and GetHashCode
 * compare two option sets field by field, and RegisterKeywordAliases fills the table that maps
 * accepted spellings to canonical keys.
 */
using System;
using System.Collections;
using System.Data.Common;
using System.Text;
using System.Net;
using Devart.Common;
namespace Devart.Data
{
    internal abstract class ConnectionOptions : Devart.Common.Devart.Data.SqlShim1535678.ConnectionStringBase, ICloneable
    {
        private bool persistSecurityInfo;

        private bool pooling;

        private int minPoolSize;

        private int maxPoolSize;

        private int connectionLifetime;

        private int connectionTimeout;

        private int defaultCommandTimeout;

        private string proxyHost;

        private int proxyPort;

        private string proxyUser;

        private string proxyPassword;

        private string metadataServer;
        private string cacheFolder;

        private bool utcDates;

        private bool readOnly;

        private bool localSqlEngine;

        private int failoverRetries;
        public abstract object Clone();
        /// <summary>
        /// All fields are read first and the range checks run afterwards, so every value is
        /// populated when validation starts. Each check throws ArgumentException naming the
        /// offending option key.
        /// </summary>
        internal ConnectionOptions(string connectionString, Hashtable keywords)
            : base(connectionString, keywords, false)
        {
            this.persistSecurityInfo = GetOption("persist security info", false);
            this.pooling = GetOption("pooling", true);
            this.minPoolSize = GetOption("min pool size", 0);
            this.maxPoolSize = GetOption("max pool size", 100);
            this.connectionLifetime = GetOption("connection lifetime", 0);
            this.connectionTimeout = GetOption("connection timeout", 60);
            this.defaultCommandTimeout = GetOption("default command timeout", 60);
            this.proxyHost = GetStringOption(CommonConstants.ProxyHost, String.Empty);
            this.proxyPort = GetOption(CommonConstants.ProxyPort, 3128);
            this.proxyUser = GetStringOption(CommonConstants.ProxyUser, String.Empty);
            this.proxyPassword = GetStringOption(CommonConstants.ProxyPassword, String.Empty);
            this.metadataServer = GetStringOption("metadata server", String.Empty);
            this.cacheFolder = GetStringOption("cache folder", String.Empty);
            this.utcDates = GetOption("utc dates", false);
            this.readOnly = GetOption("readonly", false);
            this.localSqlEngine = GetOption("local sql engine", true);
            // GetDefaultFailoverRetries is virtual and called from this constructor, so a subclass
            // override runs before that subclass's own constructor body. It must not depend on the
            // subclass's instance fields being set.
            this.failoverRetries = GetOption("failover retries", this.GetDefaultFailoverRetries());
            // Zero is accepted for lifetime, retries, timeouts and min pool size, and only
            // negatives fail; max pool size must be at least 1.
            if (this.connectionLifetime < 0) throw new ArgumentException(Devart.Common.Devart.Data.SqlShim1535678.ErrorMessages.Format("InvalidConnectionOptionValue", "connection lifetime"));
            if (this.failoverRetries < 0) throw new ArgumentException(Devart.Common.Devart.Data.SqlShim1535678.ErrorMessages.Format("InvalidConnectionOptionValue", "failover retries"));
            if (this.maxPoolSize < 1) throw new ArgumentException(Devart.Common.Devart.Data.SqlShim1535678.ErrorMessages.Format("InvalidConnectionOptionValue", "max pool size"));
            if (this.minPoolSize < 0) throw new ArgumentException(Devart.Common.Devart.Data.SqlShim1535678.ErrorMessages.Format("InvalidConnectionOptionValue", "min pool size"));
            // This pair check runs after the single bounds. With min pool size 10 and max pool
            // size 5, both single checks pass and this one throws.
            if (this.maxPoolSize < this.minPoolSize) throw new ArgumentException(Devart.Common.Devart.Data.SqlShim1535678.ErrorMessages.Format("InvalidMinMaxPoolSizeValues"));
            if (this.connectionTimeout < 0) throw new ArgumentException(Devart.Common.Devart.Data.SqlShim1535678.ErrorMessages.Format("InvalidConnectionOptionValue", "connection timeout"));
            if (this.defaultCommandTimeout < 0) throw new ArgumentException(Devart.Common.Devart.Data.SqlShim1535678.ErrorMessages.Format("InvalidConnectionOptionValue", "default command timeout"));
        }
        /// <summary>
        /// Copies every field one for one with no parsing or validation, so the copy keeps the
        /// source's current values, including any failover count set through SetFailoverRetries.
        /// String fields share the same immutable instances.
        /// </summary>
        internal ConnectionOptions(ConnectionOptions source)
            : base(source)
        {
            this.persistSecurityInfo = source.persistSecurityInfo;
            this.pooling = source.pooling;
            this.minPoolSize = source.minPoolSize;
            this.maxPoolSize = source.maxPoolSize;
            this.connectionLifetime = source.connectionLifetime;
            this.connectionTimeout = source.connectionTimeout;
            this.defaultCommandTimeout = source.defaultCommandTimeout;
            this.proxyHost = source.proxyHost;
            this.proxyPort = source.proxyPort;
            this.proxyUser = source.proxyUser;
            this.proxyPassword = source.proxyPassword;
            this.metadataServer = source.metadataServer;
            this.cacheFolder = source.cacheFolder;
            this.utcDates = source.utcDates;
            this.readOnly = source.readOnly;
            this.localSqlEngine = source.localSqlEngine;
            this.failoverRetries = source.failoverRetries;
        }
        /// <summary>
        /// Returns null when no proxy host is set. Credentials are attached only when a user name
        /// is present; an empty password is then passed as is, and a password given without a user
        /// is not used.
        /// </summary>
        public System.Net.IWebProxy CreateWebProxy()
        {
            if (string.IsNullOrEmpty(this.GetProxyHost())) return null;
            System.Net.WebProxy webProxy = new System.Net.WebProxy(this.GetProxyHost(), this.GetProxyPort());
            if (!string.IsNullOrEmpty(this.GetProxyUser()))
            {
                webProxy.UseDefaultCredentials = false;
                webProxy.Credentials = new System.Net.NetworkCredential(this.GetProxyUser(), this.GetProxyPassword());
            }
            return webProxy;
        }
        /// <summary>
        /// Returns 0 for a null or empty key. On Unix the plain string hash is used. Elsewhere the
        /// key is upper-cased first, so "Cache" and "CACHE" hash alike, in step with the
        /// case-insensitive keyComparison on those platforms.
        /// </summary>
        protected static int GetKeyHash(string key)
        {
            if (string.IsNullOrEmpty(key)) return 0;
            if (caseSensitiveKeys) return key.GetHashCode();
            return key.ToUpper().GetHashCode();
        }

        public int GetFailoverRetries()
        {
            return failoverRetries;
        }

        /// <summary>
        /// Unlike the constructor, this setter does no range check, so callers must pass a
        /// non-negative count to keep the rule the constructor enforces.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal void SetFailoverRetries(int value) => failoverRetries = value;

        [System.Runtime.CompilerServices.SpecialName]
        public bool GetPersistSecurityInfo() => persistSecurityInfo;

        [System.Runtime.CompilerServices.SpecialName]
        public bool GetPooling() => this.pooling;

        [System.Runtime.CompilerServices.SpecialName]
        public int GetMinPoolSize() => this.minPoolSize;

        [System.Runtime.CompilerServices.SpecialName]
        public int GetMaxPoolSize() => this.maxPoolSize;

        [System.Runtime.CompilerServices.SpecialName]
        public int GetConnectionLifetime() => this.connectionLifetime;

        [System.Runtime.CompilerServices.SpecialName]
        public int GetConnectionTimeout() => this.connectionTimeout;

        [System.Runtime.CompilerServices.SpecialName]
        public int GetDefaultCommandTimeout() => this.defaultCommandTimeout;

        [System.Runtime.CompilerServices.SpecialName]
        public string GetProxyHost() => this.proxyHost;

        [System.Runtime.CompilerServices.SpecialName]
        public int GetProxyPort() => this.proxyPort;

        [System.Runtime.CompilerServices.SpecialName]
        public string GetProxyUser() => this.proxyUser;

        [System.Runtime.CompilerServices.SpecialName]
        public string GetProxyPassword() => this.proxyPassword;

        [System.Runtime.CompilerServices.SpecialName]
        public bool GetUtcDates() => this.utcDates;

        [System.Runtime.CompilerServices.SpecialName]
        public string GetMetadataServer() => this.metadataServer;

        [System.Runtime.CompilerServices.SpecialName]
        public string GetCacheFolder() => this.cacheFolder;

        [System.Runtime.CompilerServices.SpecialName]
        public bool GetReadOnly() => this.readOnly;

        [System.Runtime.CompilerServices.SpecialName]
        public bool GetLocalSqlEngine() => this.localSqlEngine;

        /// <summary>
        /// Passed to GetOption for the failover retries key in the constructor, and the returned
        /// value is 7 here. Subclasses may override it, and the result is still subject to the
        /// non-negative check.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        protected virtual int GetDefaultFailoverRetries()
        {
            return 7;
        }
        public string GetProxyUrl()
        {
            if (string.IsNullOrEmpty(this.GetProxyHost())) return null;
            var stringBuilder = new StringBuilder("http://");
            if (!string.IsNullOrEmpty(this.GetProxyUser())) stringBuilder.Append(Uri.EscapeDataString(this.GetProxyUser()));
            if (!string.IsNullOrEmpty(this.GetProxyPassword())) stringBuilder.Append(":").Append(Uri.EscapeDataString(this.GetProxyPassword()));
            if (!string.IsNullOrEmpty(this.GetProxyUser()) || !string.IsNullOrEmpty(this.GetProxyPassword())) stringBuilder.Append("@");
            stringBuilder.Append(this.GetProxyHost());
            stringBuilder.Append(":").Append(this.GetProxyPort());
            return stringBuilder.ToString();
        }
        /// <summary>
        /// Requires base equality and then compares every field. Proxy host, user and password
        /// ignore case, while metadata server and cache folder compare exactly with the string
        /// equality operator.
        /// </summary>
        public override bool Equals(object obj)
        {
            ConnectionOptions other = obj as ConnectionOptions;

            if (other == null) return false;

            return base.Equals(obj) &&
                persistSecurityInfo == other.persistSecurityInfo &&
                pooling == other.pooling &&
                minPoolSize == other.minPoolSize &&
                maxPoolSize == other.maxPoolSize &&
                connectionLifetime == other.connectionLifetime &&
                connectionTimeout == other.connectionTimeout &&
                defaultCommandTimeout == other.defaultCommandTimeout &&
                string.Compare(proxyHost, other.proxyHost, true) == 0 &&
                proxyPort == other.proxyPort &&
                string.Compare(proxyUser, other.proxyUser, true) == 0 &&
                string.Compare(proxyPassword, other.proxyPassword, true) == 0 &&
                metadataServer == other.metadataServer &&
                cacheFolder == other.cacheFolder &&
                utcDates == other.utcDates &&
                readOnly == other.readOnly &&
                localSqlEngine == other.localSqlEngine &&
                failoverRetries == other.failoverRetries;
        }

        /// <summary>
        /// Combines the field hashes with bitwise OR. Each bool contributes 1 or 0, and the
        /// post-incremented shift puts the flags in separate low bits: persist security info at bit
        /// 0, pooling at 1, utc dates at 2, read-only at 3 and local sql engine at 4. Failover
        /// retries is shifted by 5, so the default 7 adds 224. The proxy fields are left out, so
        /// objects that Equals treats as equal despite case differences in those fields still hash
        /// the same.
        /// </summary>
        public override int GetHashCode()
        {
            int shift = 0;

            return base.GetHashCode() |
                persistSecurityInfo.GetHashCode() << (shift++) |
                pooling.GetHashCode() << (shift++) |
                minPoolSize.GetHashCode() |
                maxPoolSize.GetHashCode() |
                connectionLifetime.GetHashCode() |
                connectionTimeout.GetHashCode() |
                defaultCommandTimeout.GetHashCode() |
                (metadataServer == null ? 0 : metadataServer.GetHashCode()) |
                GetKeyHash(cacheFolder) |
                utcDates.GetHashCode() << (shift++) |
                readOnly.GetHashCode() << (shift++) |
                localSqlEngine.GetHashCode() << (shift++) |
                failoverRetries.GetHashCode() << (shift++);
        }

        /// <summary>
        /// Maps every accepted spelling, spaced and unspaced, to its canonical key; for example
        /// "connect timeout" and "connection timeout" both map to "connection timeout".
        /// Hashtable.Add throws on a duplicate key, so the table must not already hold any of these
        /// keys, and aliases added by callers must not collide with them.
        /// </summary>
        protected static void RegisterKeywordAliases(Hashtable aliases)
        {
            aliases.Add("persist security info", "persist security info");
            aliases.Add("persistsecurityinfo", "persist security info");
            aliases.Add("pooling", "pooling");
            aliases.Add("min pool size", "min pool size");
            aliases.Add("max pool size", "max pool size");
            aliases.Add("connection lifetime", "connection lifetime");
            aliases.Add("connection timeout", "connection timeout");
            aliases.Add("connect timeout", "connection timeout");
            aliases.Add("default command timeout", "default command timeout");
            aliases.Add("defaultcommandtimeout", "default command timeout");
            aliases.Add(CommonConstants.ProxyHost, CommonConstants.ProxyHost);
            aliases.Add(CommonConstants.ProxyPort, CommonConstants.ProxyPort);
            aliases.Add(CommonConstants.ProxyUser, CommonConstants.ProxyUser);
            aliases.Add(CommonConstants.ProxyPassword, CommonConstants.ProxyPassword);
            aliases.Add("initialization command", "initialization command");
            aliases.Add("initializationcommand", "initialization command");
            aliases.Add("run once command", "run once command");
            aliases.Add("runoncecommand", "run once command");
            aliases.Add("utc dates", "utc dates");
            aliases.Add("utcdates", "utc dates");
            aliases.Add("metadata server", "metadata server");
            aliases.Add("metadataserver", "metadata server");
            aliases.Add("cache folder", "cache folder");
            aliases.Add("cachefolder", "cache folder");
            aliases.Add("readonly", "readonly");
            aliases.Add("local sql engine", "local sql engine");
            aliases.Add("localsqlengine", "local sql engine");
            aliases.Add("failoverretries", "failover retries");
            aliases.Add("failover retries", "failover retries");
        }

        /// <summary>
        /// Uses a culture-sensitive, case-sensitive comparison on Unix and ignores case elsewhere,
        /// matching caseSensitiveKeys below.
        /// </summary>
        protected static readonly StringComparison keyComparison = DataUtils.IsUnixPlatform() ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;

        /// <summary>
        /// Set once, when the type initializes. GetKeyHash reads it to decide whether to fold case
        /// before hashing.
        /// </summary>
        private static bool caseSensitiveKeys = DataUtils.IsUnixPlatform();
    }
}
