/*
 * Parses, validates and compares the connection-string settings that every provider shares. A
 * subclass builds one keyword table, calls RegisterKeywords to add the common aliases, and passes
 * the table to the parsing constructor. That constructor reads each value by its canonical key
 * with a default, then throws ArgumentException for any value out of range. The copy constructor
 * supports Clone. ToProxyUrl and CreateProxy turn the proxy settings into a URL string or an
 * IWebProxy, using the value held in InitializationCommand as the proxy host.
 */
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1294312;
using System;
using System.Collections;
using System.Net;
using System.Text;

namespace Devart.Data
{
	internal abstract class ConnectionOptions : global::Devart.Common.Devart.Data.SqlShim1294312.ConnectionOptions, ICloneable
	{
		/// <summary>
		/// Keys compare case-sensitively on Unix and case-insensitively elsewhere, both in the
		/// current culture.
		/// </summary>
		protected static readonly StringComparison KeyComparison = DataUtilities.IsRunningOnUnix ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;

		/// <summary>
		/// Read once; it picks the GetKeyHash path that matches KeyComparison.
		/// </summary>
		private static bool isUnix = DataUtilities.IsRunningOnUnix;

		private bool persistSecurityInfo;

		private bool pooling;

		private int minPoolSize;

		private int maxPoolSize;

		private int connectionLifetime;

		private int connectionTimeout;

		private int defaultCommandTimeout;

		private string initializationCommand;

		private int proxyPort;

		private string proxyUser;

		private string proxyPassword;

		private string metadataServer;

		private string cacheFolder;

		private bool utcDates;

		private bool readOnly;

		private bool localSqlEngine;

		private int failoverRetries;

		public bool PersistSecurityInfo => persistSecurityInfo;

		public bool Pooling => pooling;

		public int MinPoolSize => minPoolSize;

		public int MaxPoolSize => maxPoolSize;

		public int ConnectionLifetime => connectionLifetime;

		public int ConnectionTimeout => connectionTimeout;

		public int DefaultCommandTimeout => defaultCommandTimeout;

		public string InitializationCommand => initializationCommand;

		public int ProxyPort => proxyPort;

		public string ProxyUser => proxyUser;

		public string ProxyPassword => proxyPassword;

		public bool UtcDates => utcDates;

		public string MetadataServer => metadataServer;

		public string CacheFolder => cacheFolder;

		public bool ReadOnly => readOnly;

		public bool LocalSqlEngine => localSqlEngine;

		public int FailoverRetries => failoverRetries;

		internal void SetFailoverRetries(int value) => failoverRetries = value;

		/// <summary>
		/// Used when the connection string has no "failover retries" key; subclasses can override
		/// it.
		/// </summary>
		protected virtual int DefaultFailoverRetries => 7;

		public abstract object Clone();

		internal ConnectionOptions(string connectionString, Hashtable keywords)
			: base(connectionString, keywords, false)
		{
			persistSecurityInfo = this.a("persist security info", false);
			pooling = this.a("pooling", true);
			minPoolSize = this.a("min pool size", 0);
			maxPoolSize = this.a("max pool size", 100);
			connectionLifetime = this.a("connection lifetime", 0);
			connectionTimeout = this.a("connection timeout", 60);
			defaultCommandTimeout = this.a("default command timeout", 60);
			// Read from the ProxyOptions.g key; ToProxyUrl and CreateProxy use this value as the
			// proxy host.
			initializationCommand = eik(ProxyOptions.g, string.Empty);
			// The proxy port defaults to 3128 when the key is absent.
			proxyPort = this.a(ProxyOptions.h, 3128);
			proxyUser = eik(ProxyOptions.i, string.Empty);
			proxyPassword = eik(ProxyOptions.j, string.Empty);
			metadataServer = eik("metadata server", string.Empty);
			cacheFolder = eik("cache folder", string.Empty);
			utcDates = this.a("utc dates", false);
			readOnly = this.a("readonly", false);
			localSqlEngine = this.a("local sql engine", true);
			// Zero is allowed and means ExecuteWithRetry does not retry transient errors at all;
			// negative values are rejected below.
			failoverRetries = this.a("failover retries", DefaultFailoverRetries);
			// Checks run after all values are read, in this order: lifetime, retries, pool sizes,
			// timeouts, and the first failure throws. For example, min pool size 10 with max pool
			// size 5 passes the single-value checks but fails the min/max comparison.
			if (connectionLifetime < 0)
			{
				throw new ArgumentException(ResourceMessages.a("InvalidConnectionOptionValue", "connection lifetime"));
			}
			if (failoverRetries < 0)
			{
				throw new ArgumentException(ResourceMessages.a("InvalidConnectionOptionValue", "failover retries"));
			}
			if (maxPoolSize < 1)
			{
				throw new ArgumentException(ResourceMessages.a("InvalidConnectionOptionValue", "max pool size"));
			}
			if (minPoolSize < 0)
			{
				throw new ArgumentException(ResourceMessages.a("InvalidConnectionOptionValue", "min pool size"));
			}
			if (maxPoolSize < minPoolSize)
			{
				throw new ArgumentException(ResourceMessages.a("InvalidMinMaxPoolSizeValues"));
			}
			if (connectionTimeout < 0)
			{
				throw new ArgumentException(ResourceMessages.a("InvalidConnectionOptionValue", "connection timeout"));
			}
			if (defaultCommandTimeout < 0)
			{
				throw new ArgumentException(ResourceMessages.a("InvalidConnectionOptionValue", "default command timeout"));
			}
		}

		internal ConnectionOptions(ConnectionOptions other)
			: base(other)
		{
			persistSecurityInfo = other.persistSecurityInfo;
			pooling = other.pooling;
			minPoolSize = other.minPoolSize;
			maxPoolSize = other.maxPoolSize;
			connectionLifetime = other.connectionLifetime;
			connectionTimeout = other.connectionTimeout;
			defaultCommandTimeout = other.defaultCommandTimeout;
			initializationCommand = other.initializationCommand;
			proxyPort = other.proxyPort;
			proxyUser = other.proxyUser;
			proxyPassword = other.proxyPassword;
			metadataServer = other.metadataServer;
			cacheFolder = other.cacheFolder;
			utcDates = other.utcDates;
			readOnly = other.readOnly;
			localSqlEngine = other.localSqlEngine;
			failoverRetries = other.failoverRetries;
		}

		/// <summary>
		/// Adds the canonical keys and their alias spellings. Run it once per table, because
		/// Hashtable.Add throws on a repeated key.
		/// </summary>
		protected static void RegisterKeywords(Hashtable keywords)
		{
			keywords.Add("persist security info", "persist security info");
			keywords.Add("persistsecurityinfo", "persist security info");
			keywords.Add("pooling", "pooling");
			keywords.Add("min pool size", "min pool size");
			keywords.Add("max pool size", "max pool size");
			keywords.Add("connection lifetime", "connection lifetime");
			keywords.Add("connection timeout", "connection timeout");
			keywords.Add("connect timeout", "connection timeout");
			keywords.Add("default command timeout", "default command timeout");
			keywords.Add("defaultcommandtimeout", "default command timeout");
			keywords.Add(ProxyOptions.g, ProxyOptions.g);
			keywords.Add(ProxyOptions.h, ProxyOptions.h);
			keywords.Add(ProxyOptions.i, ProxyOptions.i);
			keywords.Add(ProxyOptions.j, ProxyOptions.j);
			keywords.Add("initialization command", "initialization command");
			keywords.Add("initializationcommand", "initialization command");
			keywords.Add("run once command", "run once command");
			keywords.Add("runoncecommand", "run once command");
			keywords.Add("utc dates", "utc dates");
			keywords.Add("utcdates", "utc dates");
			keywords.Add("metadata server", "metadata server");
			keywords.Add("metadataserver", "metadata server");
			keywords.Add("cache folder", "cache folder");
			keywords.Add("cachefolder", "cache folder");
			keywords.Add("readonly", "readonly");
			keywords.Add("local sql engine", "local sql engine");
			keywords.Add("localsqlengine", "local sql engine");
			keywords.Add("failoverretries", "failover retries");
			keywords.Add("failover retries", "failover retries");
		}

		/// <summary>
		/// Hashes in the same way KeyComparison compares: case-sensitive on Unix, upper-cased
		/// elsewhere, so "C:\Cache" and "c:\cache" hash alike off Unix. Null and empty both give 0.
		/// </summary>
		protected static int GetKeyHash(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return 0;
			}
			if (isUnix)
			{
				return value.GetHashCode();
			}
			return value.ToUpper().GetHashCode();
		}

		public override bool Equals(object obj)
		{
			ConnectionOptions other = obj as ConnectionOptions;
			if (other == null)
			{
				return false;
			}
			// Initialization command, proxy user and proxy password are compared ignoring case;
			// metadata server and cache folder must match exactly.
			if (base.Equals(obj) && persistSecurityInfo == other.persistSecurityInfo && pooling == other.pooling && minPoolSize == other.minPoolSize && maxPoolSize == other.maxPoolSize && connectionLifetime == other.connectionLifetime && connectionTimeout == other.connectionTimeout && defaultCommandTimeout == other.defaultCommandTimeout && string.Compare(initializationCommand, other.initializationCommand, true) == 0 && proxyPort == other.proxyPort && string.Compare(proxyUser, other.proxyUser, true) == 0 && string.Compare(proxyPassword, other.proxyPassword, true) == 0 && metadataServer == other.metadataServer && cacheFolder == other.cacheFolder && utcDates == other.utcDates && readOnly == other.readOnly && localSqlEngine == other.localSqlEngine)
			{
				return failoverRetries == other.failoverRetries;
			}
			return false;
		}

		public override int GetHashCode()
		{
			int shift = 0;
			// Each shift++ gives a flag its own bit position: persistSecurityInfo 0, pooling 1,
			// utcDates 2, readOnly 3, localSqlEngine 4, failoverRetries 5. The three strings that
			// Equals compares ignoring case are left out, so objects that are equal always hash
			// equal.
			return base.GetHashCode() | persistSecurityInfo.GetHashCode() << shift++ | pooling.GetHashCode() << shift++ | minPoolSize.GetHashCode() | maxPoolSize.GetHashCode() | connectionLifetime.GetHashCode() | connectionTimeout.GetHashCode() | defaultCommandTimeout.GetHashCode() | ((metadataServer == null) ? 0 : metadataServer.GetHashCode()) | GetKeyHash(cacheFolder) | utcDates.GetHashCode() << shift++ | readOnly.GetHashCode() << shift++ | localSqlEngine.GetHashCode() << shift++ | failoverRetries.GetHashCode() << shift++;
		}

		public string ToProxyUrl()
		{
			if (string.IsNullOrEmpty(InitializationCommand))
			{
				return null;
			}
			StringBuilder stringBuilder = new StringBuilder("http://");
			if (!string.IsNullOrEmpty(ProxyUser))
			{
				stringBuilder.Append(Uri.EscapeDataString(ProxyUser));
			}
			if (!string.IsNullOrEmpty(ProxyPassword))
			{
				stringBuilder.Append(":").Append(Uri.EscapeDataString(ProxyPassword));
			}
			if (!string.IsNullOrEmpty(ProxyUser) || !string.IsNullOrEmpty(ProxyPassword))
			{
				stringBuilder.Append("@");
			}
			stringBuilder.Append(InitializationCommand);
			stringBuilder.Append(":").Append(ProxyPort);
			return stringBuilder.ToString();
		}

		public IWebProxy CreateProxy()
		{
			if (string.IsNullOrEmpty(InitializationCommand))
			{
				return null;
			}
			WebProxy webProxy = new WebProxy(InitializationCommand, ProxyPort);
			// Credentials are set only when a user name exists; a password with no user name sets
			// none.
			if (!string.IsNullOrEmpty(ProxyUser))
			{
				webProxy.UseDefaultCredentials = false;
				webProxy.Credentials = new NetworkCredential(ProxyUser, ProxyPassword);
			}
			return webProxy;
		}
	}
}
