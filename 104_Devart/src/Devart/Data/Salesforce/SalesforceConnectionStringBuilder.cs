/*
 * Maps Salesforce connection-string keywords to typed settings and back. A static table resolves
 * each accepted spelling, such as "Uid", "User" or "User Id", to one member of the private
 * Keywords enum. That member indexes the canonical-name array and picks the branch in the indexer,
 * GetAt and Reset. Each typed setter first records the value in the base dictionary under a
 * keyword name through SetValue, then stores it in a backing field or in the ProxyOptions or
 * HeaderOptions object, so getters read fields only. Removing or clearing a keyword drops it from
 * the base dictionary and restores the field default through Reset, whose values must stay in step
 * with the constructor's.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data.Common;
using Devart.Common;
using Devart.Common.Devart.Data.Salesforce344369;

namespace Devart.Data.Salesforce
{
	/// <summary>
	/// The key set is fixed: IsFixedSize reports true, and an unrecognised keyword makes the
	/// indexer throw NotSupportedException rather than being stored as an extra pair.
	/// </summary>
	internal class SalesforceConnectionStringBuilder : ConnectionStringBuilderBase
	{
		/// <summary>
		/// Canonical name of each Keywords member, stored at the index equal to the member's
		/// integer value; Keys returns this array, and Remove and ShouldSerialize use it to turn a
		/// resolved alias back into the name the base dictionary is addressed by.
		/// </summary>
		private static readonly string[] validKeywords;
		/// <summary>
		/// Every accepted spelling, aliases included, mapped to a boxed Keywords value; GetIndex,
		/// ContainsKey, Remove, ShouldSerialize and TryGetValue all resolve through it and cast the
		/// boxed value back to Keywords or to int.
		/// </summary>
		private static readonly Hashtable keywords;

		/// <summary>
		/// Members must run from 0 upward without gaps: the static constructor sizes validKeywords
		/// from the member count, and Values and Clear cast every loop index back to a member. A
		/// new member needs a validKeywords entry, at least one alias in the table, and a case in
		/// the indexer setter, GetAt and Reset, or those switches reach their throwing default
		/// branch.
		/// </summary>
		private enum Keywords
		{
			AuthenticationType = 0,
			UserId = 1,
			Password = 2,
			Token = 3,
			SessionId = 4,
			OrganizationId = 5,
			RefreshToken = 6,
			ClientId = 7,
			ClientSecret = 8,
			PersistSecurityInfo = 9,
			Host = 10,
			DeferredLogin = 11,
			Pooling = 12,
			MinPoolSize = 13,
			MaxPoolSize = 14,
			ConnectionLifetime = 15,
			ConnectionTimeout = 16,
			DefaultCommandTimeout = 17,
			DataCache = 18,
			MetadataCache = 19,
			SystemObjects = 20,
			RefreshMetadata = 21,
			PreserveNames = 22,
			UtcDates = 23,
			Direct = 24,
			SObjects = 25,
			IncludeDeleted = 26,
			UpgradeCache = 27,
			CacheAll = 28,
			DefaultRefreshInterval = 29,
			Readonly = 30,
			ProxyHost = 31,
			ProxyPort = 32,
			ProxyUser = 33,
			ProxyPassword = 34,
			BatchSize = 35,
			UpdateMru = 36,
			TriggerAutoResponseEmail = 37,
			TriggerOtherEmail = 38,
			TriggerUserEmail = 39,
			UseAssignmentRules = 40,
			InitializationCommand = 41,
			RunOnceCommand = 42,
		}

		/// <summary>
		/// Equals the literal 3600 that the constructor and Reset assign to defaultRefreshInterval;
		/// neither reads this constant, so changing it here does not change the default the builder
		/// actually uses.
		/// </summary>
		internal const int DefaultRefreshIntervalValue = 3600;

		/// <summary>
		/// Backing fields for the typed properties: each getter returns its field, each setter
		/// writes it after SetValue, and Reset writes the default back.
		/// </summary>
		private AuthenticationType authenticationType;
		private string host;
		private string userId;
		private string password;
		private string token;
		private string sessionId;
		private string organizationId;
		private string refreshToken;
		private string clientId;
		private string clientSecret;
		private bool persistSecurityInfo;
		private bool deferredLogin;
		private bool pooling;
		private int minPoolSize;
		private int maxPoolSize;
		private int connectionLifetime;
		private int connectionTimeout;
		private int defaultCommandTimeout;
		private string dataCache;
		private string metadataCache;
		private bool systemObjects;
		private bool refreshMetadata;
		private bool preserveNames;
		private bool utcDates;
		private bool direct;
		private string sObjects;
		private bool includeDeleted;
		private bool upgradeCache;
		private bool cacheAll;
		private int defaultRefreshInterval;
		private bool readonlyMode;
		/// <summary>
		/// Proxy settings have no fields of their own; the four proxy properties read and write
		/// members of this object, and the initial host, port 3128, user and password match what
		/// Reset restores for the four proxy keywords.
		/// </summary>
		private ProxyOptions proxyOptions = new ProxyOptions(string.Empty, 3128, string.Empty, string.Empty);
		/// <summary>
		/// Holds the six header settings (batch size, MRU update, the three email triggers and
		/// assignment rules); the constructor leaves it as HeaderOptions() creates it, while Reset
		/// writes 500 and false to its members explicitly.
		/// </summary>
		private HeaderOptions headerOptions = new HeaderOptions();

		/// <summary>
		/// Runs once, before the type is first used, and fills the two static tables shared by
		/// every instance; nothing in the class writes to them afterwards.
		/// </summary>
		static SalesforceConnectionStringBuilder()
		{
			// The array length comes from the enum's member count (43 here), so every member, from
			// AuthenticationType at 0 to RunOnceCommand at 42, has a slot for its canonical name.
			validKeywords = new string[Enum.GetNames(typeof (SalesforceConnectionStringBuilder.Keywords)).Length];
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.AuthenticationType] = "Authentication Type";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.UserId] = "User Id";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.Password] = "Password";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.Token] = "Security Token";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.SessionId] = "Session Id";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.OrganizationId] = "Organization Id";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.RefreshToken] = "Refresh Token";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.ClientId] = "Client Id";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.ClientSecret] = "Client Secret";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.PersistSecurityInfo] = "Persist Security Info";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.Host] = "Host";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.DeferredLogin] = "Deferred Login";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.Pooling] = "Pooling";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.MinPoolSize] = "Min Pool Size";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.MaxPoolSize] = "Max Pool Size";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.ConnectionLifetime] = "Connection Lifetime";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.ConnectionTimeout] = "Connection Timeout";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.DefaultCommandTimeout] = "Default Command Timeout";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.DataCache] = "Data Cache";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.MetadataCache] = "Metadata Cache";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.SystemObjects] = "System Objects";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.RefreshMetadata] = "Refresh Metadata";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.PreserveNames] = "Preserve Names";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.UtcDates] = "UTC Dates";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.Direct] = "Direct";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.SObjects] = "SObjects";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.IncludeDeleted] = "Include Deleted";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.UpgradeCache] = "Upgrade Cache";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.CacheAll] = "Cache All";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.DefaultRefreshInterval] = "Default Refresh Interval";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.Readonly] = "Readonly";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.ProxyHost] = "Proxy Host";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.ProxyPort] = "Proxy Port";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.ProxyUser] = "Proxy User";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.ProxyPassword] = "Proxy Password";
			// The six header keywords take their text from HeaderOptions constants, and the same
			// constants are used as aliases below and as SetValue keys in the header property
			// setters, so the spelling is defined in one place.
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.BatchSize] = HeaderOptions.BatchSizeKeyword;
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.UpdateMru] = HeaderOptions.UpdateMruKeyword;
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.TriggerAutoResponseEmail] = HeaderOptions.TriggerAutoResponseEmailKeyword;
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.TriggerOtherEmail] = HeaderOptions.TriggerOtherEmailKeyword;
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.TriggerUserEmail] = HeaderOptions.TriggerUserEmailKeyword;
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.UseAssignmentRules] = HeaderOptions.UseAssignmentRulesKeyword;
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.InitializationCommand] = "Initialization Command";
			validKeywords[(int) SalesforceConnectionStringBuilder.Keywords.RunOnceCommand] = "Run Once Command";
			// Hashtable.Add throws ArgumentException for a key already present under the table's
			// comparer, so adding an alias that collides with an existing one would make this
			// static constructor fail and the type unusable.
			Hashtable hashtable = StringHelper.CreateCaseInsensitiveHashtable(true);
			// Most keywords get both a spaced and an unspaced spelling, each mapped to the same
			// member, so "AuthenticationType" and "Authentication Type" resolve identically in the
			// indexer, Remove and TryGetValue.
			hashtable.Add("AuthenticationType", SalesforceConnectionStringBuilder.Keywords.AuthenticationType);
			hashtable.Add("Authentication Type", SalesforceConnectionStringBuilder.Keywords.AuthenticationType);
			// Host accepts four spellings: "Host", "Server", "Data Source" and "DataSource";
			// setting this["Server"] therefore lands in the Host property and is recorded under
			// "Host".
			hashtable.Add("Host", SalesforceConnectionStringBuilder.Keywords.Host);
			hashtable.Add("Server", SalesforceConnectionStringBuilder.Keywords.Host);
			hashtable.Add("Data Source", SalesforceConnectionStringBuilder.Keywords.Host);
			hashtable.Add("DataSource", SalesforceConnectionStringBuilder.Keywords.Host);
			// UserId accepts "User Id", "UserId", "User" and "Uid", and Password accepts
			// "Password" and "Pwd".
			hashtable.Add("User Id", SalesforceConnectionStringBuilder.Keywords.UserId);
			hashtable.Add("UserId", SalesforceConnectionStringBuilder.Keywords.UserId);
			hashtable.Add("User", SalesforceConnectionStringBuilder.Keywords.UserId);
			hashtable.Add("Uid", SalesforceConnectionStringBuilder.Keywords.UserId);
			hashtable.Add("Password", SalesforceConnectionStringBuilder.Keywords.Password);
			hashtable.Add("Pwd", SalesforceConnectionStringBuilder.Keywords.Password);
			// The security token has three spellings: "Security Token", "SecurityToken", and the
			// bare "Token" registered further down.
			hashtable.Add("Security Token", SalesforceConnectionStringBuilder.Keywords.Token);
			hashtable.Add("SecurityToken", SalesforceConnectionStringBuilder.Keywords.Token);
			hashtable.Add("SessionId", SalesforceConnectionStringBuilder.Keywords.SessionId);
			hashtable.Add("Session Id", SalesforceConnectionStringBuilder.Keywords.SessionId);
			hashtable.Add("OrganizationId", SalesforceConnectionStringBuilder.Keywords.OrganizationId);
			hashtable.Add("Organization Id", SalesforceConnectionStringBuilder.Keywords.OrganizationId);
			hashtable.Add("RefreshToken", SalesforceConnectionStringBuilder.Keywords.RefreshToken);
			hashtable.Add("Refresh Token", SalesforceConnectionStringBuilder.Keywords.RefreshToken);
			hashtable.Add("ClientId", SalesforceConnectionStringBuilder.Keywords.ClientId);
			hashtable.Add("Client Id", SalesforceConnectionStringBuilder.Keywords.ClientId);
			hashtable.Add("ClientSecret", SalesforceConnectionStringBuilder.Keywords.ClientSecret);
			hashtable.Add("Client Secret", SalesforceConnectionStringBuilder.Keywords.ClientSecret);
			hashtable.Add("Token", SalesforceConnectionStringBuilder.Keywords.Token);
			hashtable.Add("Persist Security Info", SalesforceConnectionStringBuilder.Keywords.PersistSecurityInfo);
			hashtable.Add("PersistSecurityInfo", SalesforceConnectionStringBuilder.Keywords.PersistSecurityInfo);
			hashtable.Add("Deferred Login", SalesforceConnectionStringBuilder.Keywords.DeferredLogin);
			hashtable.Add("DeferredLogin", SalesforceConnectionStringBuilder.Keywords.DeferredLogin);
			// Pooling, the pool sizes, "Connection Lifetime", "Direct", "SObjects", "Readonly" and
			// the four proxy keywords each accept only the single spelling registered here.
			hashtable.Add("Pooling", SalesforceConnectionStringBuilder.Keywords.Pooling);
			hashtable.Add("Min Pool Size", SalesforceConnectionStringBuilder.Keywords.MinPoolSize);
			hashtable.Add("Max Pool Size", SalesforceConnectionStringBuilder.Keywords.MaxPoolSize);
			hashtable.Add("Connection Lifetime", SalesforceConnectionStringBuilder.Keywords.ConnectionLifetime);
			hashtable.Add("Connection Timeout", SalesforceConnectionStringBuilder.Keywords.ConnectionTimeout);
			// "Connect Timeout" is accepted as a second spelling of the connection timeout.
			hashtable.Add("Connect Timeout", SalesforceConnectionStringBuilder.Keywords.ConnectionTimeout);
			hashtable.Add("Default Command Timeout", SalesforceConnectionStringBuilder.Keywords.DefaultCommandTimeout);
			hashtable.Add("DefaultCommandTimeout", SalesforceConnectionStringBuilder.Keywords.DefaultCommandTimeout);
			hashtable.Add("Data Cache", SalesforceConnectionStringBuilder.Keywords.DataCache);
			hashtable.Add("DataCache", SalesforceConnectionStringBuilder.Keywords.DataCache);
			hashtable.Add("Metadata Cache", SalesforceConnectionStringBuilder.Keywords.MetadataCache);
			hashtable.Add("MetadataCache", SalesforceConnectionStringBuilder.Keywords.MetadataCache);
			hashtable.Add("System Objects", SalesforceConnectionStringBuilder.Keywords.SystemObjects);
			hashtable.Add("SystemObjects", SalesforceConnectionStringBuilder.Keywords.SystemObjects);
			hashtable.Add("Refresh Metadata", SalesforceConnectionStringBuilder.Keywords.RefreshMetadata);
			hashtable.Add("RefreshMetadata", SalesforceConnectionStringBuilder.Keywords.RefreshMetadata);
			hashtable.Add("Preserve Names", SalesforceConnectionStringBuilder.Keywords.PreserveNames);
			hashtable.Add("PreserveNames", SalesforceConnectionStringBuilder.Keywords.PreserveNames);
			hashtable.Add("UTC Dates", SalesforceConnectionStringBuilder.Keywords.UtcDates);
			hashtable.Add("UTCDates", SalesforceConnectionStringBuilder.Keywords.UtcDates);
			hashtable.Add("Direct", SalesforceConnectionStringBuilder.Keywords.Direct);
			hashtable.Add("SObjects", SalesforceConnectionStringBuilder.Keywords.SObjects);
			hashtable.Add("Include Deleted", SalesforceConnectionStringBuilder.Keywords.IncludeDeleted);
			hashtable.Add("IncludeDeleted", SalesforceConnectionStringBuilder.Keywords.IncludeDeleted);
			hashtable.Add("Upgrade Cache", SalesforceConnectionStringBuilder.Keywords.UpgradeCache);
			hashtable.Add("UpgradeCache", SalesforceConnectionStringBuilder.Keywords.UpgradeCache);
			hashtable.Add("Cache All", SalesforceConnectionStringBuilder.Keywords.CacheAll);
			hashtable.Add("CacheAll", SalesforceConnectionStringBuilder.Keywords.CacheAll);
			hashtable.Add("DefaultRefreshInterval", SalesforceConnectionStringBuilder.Keywords.DefaultRefreshInterval);
			hashtable.Add("Default Refresh Interval", SalesforceConnectionStringBuilder.Keywords.DefaultRefreshInterval);
			hashtable.Add("Readonly", SalesforceConnectionStringBuilder.Keywords.Readonly);
			hashtable.Add("Proxy Host", SalesforceConnectionStringBuilder.Keywords.ProxyHost);
			hashtable.Add("Proxy Port", SalesforceConnectionStringBuilder.Keywords.ProxyPort);
			hashtable.Add("Proxy User", SalesforceConnectionStringBuilder.Keywords.ProxyUser);
			hashtable.Add("Proxy Password", SalesforceConnectionStringBuilder.Keywords.ProxyPassword);
			hashtable.Add(HeaderOptions.BatchSizeKeyword, SalesforceConnectionStringBuilder.Keywords.BatchSize);
			hashtable.Add(HeaderOptions.UpdateMruKeyword, SalesforceConnectionStringBuilder.Keywords.UpdateMru);
			hashtable.Add(HeaderOptions.TriggerAutoResponseEmailKeyword, SalesforceConnectionStringBuilder.Keywords.TriggerAutoResponseEmail);
			hashtable.Add(HeaderOptions.TriggerOtherEmailKeyword, SalesforceConnectionStringBuilder.Keywords.TriggerOtherEmail);
			hashtable.Add(HeaderOptions.TriggerUserEmailKeyword, SalesforceConnectionStringBuilder.Keywords.TriggerUserEmail);
			hashtable.Add(HeaderOptions.UseAssignmentRulesKeyword, SalesforceConnectionStringBuilder.Keywords.UseAssignmentRules);
			hashtable.Add("Initialization Command", SalesforceConnectionStringBuilder.Keywords.InitializationCommand);
			hashtable.Add("InitializationCommand", SalesforceConnectionStringBuilder.Keywords.InitializationCommand);
			hashtable.Add("Run Once Command", SalesforceConnectionStringBuilder.Keywords.RunOnceCommand);
			hashtable.Add("RunOnceCommand", SalesforceConnectionStringBuilder.Keywords.RunOnceCommand);
			// The table is published to the static field only after every Add has succeeded.
			keywords = hashtable;
		}

		/// <summary>
		/// Chains with null, which the main constructor treats as "nothing to parse", so only the
		/// defaults are set.
		/// </summary>
		public SalesforceConnectionStringBuilder()
			: this(null)
		{
		}

		/// <summary>
		/// Every field receives its default before any parsing, so keywords absent from the
		/// supplied string keep these values; they match the values Reset assigns, key by key.
		/// </summary>
		public SalesforceConnectionStringBuilder(string connectionString)
		{
			// UserNamePassword is also what ConvertToAuthenticationType returns for an empty value
			// or "0".
			this.authenticationType = AuthenticationType.UserNamePassword;
			this.host = "";
			this.userId = "";
			this.password = "";
			this.token = "";
			this.sessionId = "";
			this.organizationId = "";
			this.refreshToken = "";
			this.clientId = "";
			this.clientSecret = "";
			this.persistSecurityInfo = false;
			// Only deferredLogin, pooling and upgradeCache default to true; every other flag
			// starts false.
			this.deferredLogin = true;
			this.pooling = true;
			this.minPoolSize = 0;
			// Pool bounds start at 0 and 100, and both timeouts at 60; no setter checks ranges, so
			// any int given later is stored as is.
			this.maxPoolSize = 100;
			this.connectionLifetime = 0;
			this.connectionTimeout = 60;
			this.defaultCommandTimeout = 60;
			this.dataCache = "";
			this.metadataCache = "";
			this.systemObjects = false;
			this.refreshMetadata = false;
			this.preserveNames = false;
			this.utcDates = false;
			this.direct = false;
			this.sObjects = "";
			this.includeDeleted = false;
			this.upgradeCache = true;
			this.cacheAll = false;
			this.readonlyMode = false;
			this.defaultRefreshInterval = 3600;
			this.initializationCommand = "";
			// A null or empty string leaves the defaults in place; only a non-empty string is
			// handed to the ConnectionString setter for the base class to parse.
			if (connectionString == null)
				return;

			if (connectionString != "")
				this.ConnectionString = connectionString;
		}

		[Category("Source")]
		[DisplayName("Host")]
		[Editor("Devart.Data.Salesforce.Design.SalesforceDataSourceEditor, Devart.Data.Salesforce.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
		[LocalizedDescription("SalesforceConnectionString_Host")]
		[RefreshProperties(RefreshProperties.All)]
		public string Host
		{
			get
			{
				return this.host;
			}
			// Every typed setter in this class follows this order: SetValue with the keyword name
			// first, then the backing field, so if SetValue throws the field keeps its previous
			// value. The getter reads only the field.
			set
			{
				this.SetValue("Host", value);
				this.host = value;
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[Category("Security")]
		[DisplayName("User Id")]
		[LocalizedDescription("SalesforceConnectionString_User")]
		public string UserId
		{
			get
			{
				return this.userId;
			}
			set
			{
				this.SetValue("User Id", value);
				this.userId = value;
			}
		}

		/// <summary>
		/// PasswordPropertyText tells property grids to mask the text; the same attribute marks the
		/// token, session id, organization id, refresh token and client secret.
		/// </summary>
		[DisplayName("Password")]
		[LocalizedDescription("DbConnection_Password")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Security")]
		[PasswordPropertyText(true)]
		public string Password
		{
			get
			{
				return this.password;
			}
			set
			{
				this.SetValue("Password", value);
				this.password = value;
			}
		}

		/// <summary>
		/// Nothing in this class acts on this flag; it is only stored, reported by GetAt and reset
		/// to false.
		/// </summary>
		[Category("Security")]
		[RefreshProperties(RefreshProperties.All)]
		[LocalizedDescription("DbConnectionString_PersistSecurityInfo")]
		[DisplayName("Persist Security Info")]
		public bool PersistSecurityInfo
		{
			get
			{
				return this.persistSecurityInfo;
			}
			set
			{
				this.SetValue("Persist Security Info", value);
				this.persistSecurityInfo = value;
			}
		}

		/// <summary>
		/// Defaults to true in both the constructor and Reset.
		/// </summary>
		[DisplayName("Deferred Login")]
		[LocalizedDescription("SalesforceLoader_DeferredLogin")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Security")]
		public bool DeferredLogin
		{
			get
			{
				return this.deferredLogin;
			}
			set
			{
				this.SetValue("Deferred Login", value);
				this.deferredLogin = value;
			}
		}

		[Category("Security")]
		[DisplayName("Security Token")]
		[LocalizedDescription("SalesforceConnectionString_SecurityToken")]
		[PasswordPropertyText(true)]
		[RefreshProperties(RefreshProperties.All)]
		public string SecurityToken
		{
			get
			{
				return this.token;
			}
			set
			{
				this.SetValue("Security Token", value);
				this.token = value;
			}
		}

		[LocalizedDescription("DbConnectionString_Pooling")]
		[DisplayName("Pooling")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Pooling")]
		public bool Pooling
		{
			get
			{
				return this.pooling;
			}
			set
			{
				this.SetValue("Pooling", value);
				this.pooling = value;
			}
		}

		/// <summary>
		/// No check ties MinPoolSize to MaxPoolSize here; each is stored as given, with defaults 0
		/// and 100.
		/// </summary>
		[DisplayName("Min Pool Size")]
		[Category("Pooling")]
		[LocalizedDescription("DbConnectionString_MinPoolSize")]
		[RefreshProperties(RefreshProperties.All)]
		public int MinPoolSize
		{
			get
			{
				return this.minPoolSize;
			}
			set
			{
				this.SetValue("Min Pool Size", value);
				this.minPoolSize = value;
			}
		}

		[Category("Pooling")]
		[RefreshProperties(RefreshProperties.All)]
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
				this.SetValue("Max Pool Size", value);
				this.maxPoolSize = value;
			}
		}

		[LocalizedDescription("DbConnectionString_ConnectionLifetime")]
		[DisplayName("Connection Lifetime")]
		[Category("Pooling")]
		[RefreshProperties(RefreshProperties.All)]
		public int ConnectionLifetime
		{
			get
			{
				return this.connectionLifetime;
			}
			set
			{
				this.SetValue("Connection Lifetime", value);
				this.connectionLifetime = value;
			}
		}

		/// <summary>
		/// Reachable through both "Connection Timeout" and "Connect Timeout"; the default is 60 in
		/// the constructor and Reset.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Category("Initialization")]
		[LocalizedDescription("DbConnectionString_ConnectionTimeout")]
		[DisplayName("Connection Timeout")]
		public int ConnectionTimeout
		{
			get
			{
				return this.connectionTimeout;
			}
			set
			{
				this.SetValue("Connection Timeout", value);
				this.connectionTimeout = value;
			}
		}

		[LocalizedDescription("SalesforceConnectionString_DefaultCommandTimeout")]
		[Category("Initialization")]
		[DisplayName("Default Command Timeout")]
		[RefreshProperties(RefreshProperties.All)]
		public int DefaultCommandTimeout
		{
			get
			{
				return this.defaultCommandTimeout;
			}
			set
			{
				this.SetValue("Default Command Timeout", value);
				this.defaultCommandTimeout = value;
			}
		}

		/// <summary>
		/// The editor types are named by string, so they are resolved by name only when a designer
		/// asks for them, and this class holds no compile-time reference to them.
		/// </summary>
		[Editor("Devart.Data.Salesforce.Design.SalesforceCacheLocationEditor, Devart.Data.Salesforce.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
		[Category("Caching")]
		[RefreshProperties(RefreshProperties.All)]
		[LocalizedDescription("SalesforceConnectionString_DataCache")]
		[DisplayName("Data Cache")]
		public string DataCache
		{
			get
			{
				return this.dataCache;
			}
			set
			{
				this.SetValue("Data Cache", value);
				this.dataCache = value;
			}
		}

		[Category("Caching")]
		[Editor("Devart.Data.Salesforce.Design.SalesforceCacheLocationEditor, Devart.Data.Salesforce.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
		[LocalizedDescription("SalesforceConnectionString_MetadataCache")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Metadata Cache")]
		public string MetadataCache
		{
			get
			{
				return this.metadataCache;
			}
			set
			{
				this.SetValue("Metadata Cache", value);
				this.metadataCache = value;
			}
		}

		/// <summary>
		/// Together with CacheAll, DataCache and MetadataCache, this setting is compared by
		/// EquivalentTo when loginOnly is true.
		/// </summary>
		[Category("Caching")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("System Objects")]
		[LocalizedDescription("SalesforceConnectionString_SystemObjects")]
		public bool SystemObjects
		{
			get
			{
				return this.systemObjects;
			}
			set
			{
				this.SetValue("system objects", value);
				this.systemObjects = value;
			}
		}

		[DisplayName("Refresh Metadata")]
		[Category("Caching")]
		[LocalizedDescription("SalesforceConnectionString_RefreshMetadata")]
		[RefreshProperties(RefreshProperties.All)]
		public bool RefreshMetadata
		{
			get
			{
				return this.refreshMetadata;
			}
			set
			{
				this.SetValue("refresh metadata", value);
				this.refreshMetadata = value;
			}
		}

		[Category("Caching")]
		[LocalizedDescription("SalesforceConnectionString_PreserveNames")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Preserve Names")]
		public bool PreserveNames
		{
			get
			{
				return this.preserveNames;
			}
			set
			{
				this.SetValue("preserve names", value);
				this.preserveNames = value;
			}
		}

		[DisplayName("UTC Dates")]
		[RefreshProperties(RefreshProperties.All)]
		[LocalizedDescription("SalesforceConnectionString_UtcDates")]
		[Category("Initialization")]
		public bool UtcDates
		{
			get
			{
				return this.utcDates;
			}
			set
			{
				this.SetValue("utc dates", value);
				this.utcDates = value;
			}
		}

		/// <summary>
		/// Internal and without designer attributes, so it has no category or display name for
		/// property grids, yet "Direct" is still a recognised keyword listed in Keys and Values.
		/// </summary>
		internal bool Direct
		{
			get
			{
				return this.direct;
			}
			set
			{
				this.SetValue("direct", value);
				this.direct = value;
			}
		}

		[Category("Behavior")]
		[DisplayName("SObjects")]
		[LocalizedDescription("SalesforceConnectionString_SObjects")]
		public string SObjects
		{
			get
			{
				return this.sObjects;
			}
			set
			{
				this.SetValue("sobjects", value);
				this.sObjects = value;
			}
		}

		[Category("Behavior")]
		[RefreshProperties(RefreshProperties.All)]
		[LocalizedDescription("SalesforceConnectionString_IncludeDeleted")]
		[DisplayName("Include Deleted")]
		public bool IncludeDeleted
		{
			get
			{
				return this.includeDeleted;
			}
			set
			{
				this.SetValue("Include Deleted", value);
				this.includeDeleted = value;
			}
		}

		/// <summary>
		/// Backed by readonlyMode; the default is false in the constructor and Reset.
		/// </summary>
		[Category("Behavior")]
		[RefreshProperties(RefreshProperties.All)]
		[LocalizedDescription("SalesforceConnectionString_Readonly")]
		[DisplayName("Readonly")]
		public bool Readonly
		{
			get
			{
				return this.readonlyMode;
			}
			set
			{
				this.SetValue("Readonly", value);
				this.readonlyMode = value;
			}
		}

		/// <summary>
		/// The backing field keeps the enum, but the base dictionary receives its integer value.
		/// </summary>
		[DisplayName("Authentication Type")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Security")]
		[LocalizedDescription("SalesforceConnectionString_AuthenticationType")]
		public AuthenticationType Authentication
		{
			get
			{
				return this.authenticationType;
			}
			set
			{
				// Storing the integer works with ConvertToAuthenticationType, which accepts the
				// digit strings "0", "1" and "2" besides the names, so a value written back as a
				// digit string converts back to an enum member.
				this.SetValue("Authentication Type", (int) value);
				this.authenticationType = value;
			}
		}

		[PasswordPropertyText(true)]
		[DisplayName("Session Id")]
		[Category("Security")]
		[RefreshProperties(RefreshProperties.All)]
		public string SessionId
		{
			get
			{
				return this.sessionId;
			}
			set
			{
				this.SetValue("Session Id", value);
				this.sessionId = value;
			}
		}

		[PasswordPropertyText(true)]
		[DisplayName("Organization Id")]
		[Category("Security")]
		[RefreshProperties(RefreshProperties.All)]
		public string OrganizationId
		{
			get
			{
				return this.organizationId;
			}
			set
			{
				this.SetValue("Organization Id", value);
				this.organizationId = value;
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Refresh Token")]
		[PasswordPropertyText(true)]
		[Category("Security")]
		[LocalizedDescription("SalesforceConnectionString_RefreshToken")]
		public string RefreshToken
		{
			get
			{
				return this.refreshToken;
			}
			set
			{
				this.SetValue("Refresh Token", value);
				this.refreshToken = value;
			}
		}

		[LocalizedDescription("SalesforceConnectionString_ClientId")]
		[Category("Security")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Client Id")]
		public string ClientId
		{
			get
			{
				return this.clientId;
			}
			set
			{
				this.SetValue("Client Id", value);
				this.clientId = value;
			}
		}

		[LocalizedDescription("SalesforceConnectionString_ClientSecret")]
		[Category("Security")]
		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		[DisplayName("Client Secret")]
		public string ClientSecret
		{
			get
			{
				return this.clientSecret;
			}
			set
			{
				this.SetValue("Client Secret", value);
				this.clientSecret = value;
			}
		}

		/// <summary>
		/// One of the three settings that default to true.
		/// </summary>
		[DisplayName("Upgrade Cache")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[LocalizedDescription("SalesforceConnectionString_UpgradeCache")]
		public bool UpgradeCache
		{
			get
			{
				return this.upgradeCache;
			}
			set
			{
				this.SetValue("upgrade cache", value);
				this.upgradeCache = value;
			}
		}

		[DisplayName("Cache All")]
		[RefreshProperties(RefreshProperties.All)]
		[LocalizedDescription("SalesforceConnectionString_CacheAll")]
		[Category("Caching")]
		public bool CacheAll
		{
			get
			{
				return this.cacheAll;
			}
			set
			{
				this.SetValue("cache all", value);
				this.cacheAll = value;
			}
		}

		/// <summary>
		/// Stored as given with no range check; the constructor and Reset default it to 3600.
		/// </summary>
		[DisplayName("Default Refresh Interval")]
		[Category("Caching")]
		[RefreshProperties(RefreshProperties.All)]
		[LocalizedDescription("SalesforceConnectionString_DefaultRefreshInterval")]
		public int DefaultRefreshInterval
		{
			get
			{
				return this.defaultRefreshInterval;
			}
			set
			{
				this.SetValue("default refresh interval", value);
				this.defaultRefreshInterval = value;
			}
		}

		/// <summary>
		/// No backing field: the value lives in proxyOptions.Host, so GetAt, Reset and this
		/// property all go through that object.
		/// </summary>
		[DisplayName("Proxy Host")]
		[RefreshProperties(RefreshProperties.All)]
		[LocalizedDescription("ProxyOptions_Host")]
		[Category("Proxy Options")]
		public string ProxyHost
		{
			get
			{
				return this.proxyOptions.Host;
			}
			set
			{
				this.SetValue("Proxy Host", value);
				this.proxyOptions.Host = value;
			}
		}

		/// <summary>
		/// Defaults to 3128 through the proxyOptions initializer and through Reset.
		/// </summary>
		[DisplayName("Proxy Port")]
		[RefreshProperties(RefreshProperties.All)]
		[LocalizedDescription("ProxyOptions_Port")]
		[Category("Proxy Options")]
		public int ProxyPort
		{
			get
			{
				return this.proxyOptions.Port;
			}
			set
			{
				this.SetValue("Proxy Port", value);
				this.proxyOptions.Port = value;
			}
		}

		[Category("Proxy Options")]
		[LocalizedDescription("ProxyOptions_User")]
		[DisplayName("Proxy User")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyUser
		{
			get
			{
				return this.proxyOptions.User;
			}
			set
			{
				this.SetValue("Proxy User", value);
				this.proxyOptions.User = value;
			}
		}

		[Category("Proxy Options")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Proxy Password")]
		[LocalizedDescription("ProxyOptions_Password")]
		public string ProxyPassword
		{
			get
			{
				return this.proxyOptions.Password;
			}
			set
			{
				this.SetValue("Proxy Password", value);
				this.proxyOptions.Password = value;
			}
		}

		/// <summary>
		/// The SetValue key is the HeaderOptions constant that also fills validKeywords for
		/// BatchSize, so the stored key matches the canonical name. Reset sets 500.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Category("Header Options")]
		[LocalizedDescription("HeaderOptions_BatchSize")]
		[DisplayName("Batch Size")]
		public int BatchSize
		{
			get
			{
				return this.headerOptions.BatchSize;
			}
			set
			{
				this.SetValue(HeaderOptions.BatchSizeKeyword, value);
				this.headerOptions.BatchSize = value;
			}
		}

		/// <summary>
		/// Like the other header flags below, this delegates to headerOptions and is reset to
		/// false.
		/// </summary>
		[Category("Header Options")]
		[RefreshProperties(RefreshProperties.All)]
		[LocalizedDescription("HeaderOptions_UpdateMru")]
		[DisplayName("Update MRU")]
		public bool UpdateMru
		{
			get
			{
				return this.headerOptions.UpdateMru;
			}
			set
			{
				this.SetValue(HeaderOptions.UpdateMruKeyword, value);
				this.headerOptions.UpdateMru = value;
			}
		}

		[Category("Header Options")]
		[LocalizedDescription("HeaderOptions_TriggerAutoResponseEmail")]
		[DisplayName("Trigger AutoResponse Email")]
		[RefreshProperties(RefreshProperties.All)]
		public bool TriggerAutoResponseEmail
		{
			get
			{
				return this.headerOptions.TriggerAutoResponseEmail;
			}
			set
			{
				this.SetValue(HeaderOptions.TriggerAutoResponseEmailKeyword, value);
				this.headerOptions.TriggerAutoResponseEmail = value;
			}
		}

		[Category("Header Options")]
		[DisplayName("Trigger Other Email")]
		[RefreshProperties(RefreshProperties.All)]
		[LocalizedDescription("HeaderOptions_TriggerOtherEmail")]
		public bool TriggerOtherEmail
		{
			get
			{
				return this.headerOptions.TriggerOtherEmail;
			}
			set
			{
				this.SetValue(HeaderOptions.TriggerOtherEmailKeyword, value);
				this.headerOptions.TriggerOtherEmail = value;
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[LocalizedDescription("HeaderOptions_TriggerUserEmail")]
		[DisplayName("Trigger User Email")]
		[Category("Header Options")]
		public bool TriggerUserEmail
		{
			get
			{
				return this.headerOptions.TriggerUserEmail;
			}
			set
			{
				this.SetValue(HeaderOptions.TriggerUserEmailKeyword, value);
				this.headerOptions.TriggerUserEmail = value;
			}
		}

		[LocalizedDescription("HeaderOptions_UseAssignmentRules")]
		[DisplayName("Use Assignment Rules")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Header Options")]
		public bool UseAssignmentRules
		{
			get
			{
				return this.headerOptions.UseAssignmentRules;
			}
			set
			{
				this.SetValue(HeaderOptions.UseAssignmentRulesKeyword, value);
				this.headerOptions.UseAssignmentRules = value;
			}
		}

		/// <summary>
		/// Getting resolves the keyword or any alias through GetIndex, which throws
		/// NotSupportedException for an unknown name, and returns the current property value, which
		/// is the default if the keyword was never set.
		/// </summary>
		public override object this[string keyword]
		{
			get
			{
				return GetAt(GetIndex(keyword));
			}
			set
			{
				// A null value removes the keyword: this["Pwd"] = null calls Remove("Pwd"), which
				// removes "Password" from the base dictionary and resets password to "".
				if (value != null)
				{
					// A non-null value is converted with ConvertUtils and routed through the typed
					// property, so the setter both records it with SetValue and updates the field.
					// For example this["Uid"] = "admin" resolves to UserId, converts with ToStr,
					// and sets userId to "admin" after SetValue("User Id", "admin").
					switch (GetIndex(keyword))
					{
						case SalesforceConnectionStringBuilder.Keywords.AuthenticationType:
							// Accepts an AuthenticationType instance, a name in any letter case,
							// or a digit string; anything else throws ArgumentException.
							this.Authentication = SalesforceConnectionStringBuilder.ConvertToAuthenticationType(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.Host:
							this.Host = ConvertUtils.ToStr(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.UserId:
							this.UserId = ConvertUtils.ToStr(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.Password:
							this.Password = ConvertUtils.ToStr(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.Token:
							this.SecurityToken = ConvertUtils.ToStr(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.SessionId:
							this.SessionId = ConvertUtils.ToStr(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.OrganizationId:
							this.OrganizationId = ConvertUtils.ToStr(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.RefreshToken:
							this.RefreshToken = ConvertUtils.ToStr(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.ClientId:
							this.ClientId = ConvertUtils.ToStr(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.ClientSecret:
							this.ClientSecret = ConvertUtils.ToStr(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.PersistSecurityInfo:
							this.PersistSecurityInfo = ConvertUtils.ToBool(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.DeferredLogin:
							this.DeferredLogin = ConvertUtils.ToBool(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.Pooling:
							this.Pooling = ConvertUtils.ToBool(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.MinPoolSize:
							this.MinPoolSize = ConvertUtils.ToInt(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.MaxPoolSize:
							this.MaxPoolSize = ConvertUtils.ToInt(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.ConnectionLifetime:
							this.ConnectionLifetime = ConvertUtils.ToInt(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.ConnectionTimeout:
							this.ConnectionTimeout = ConvertUtils.ToInt(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.DefaultCommandTimeout:
							this.DefaultCommandTimeout = ConvertUtils.ToInt(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.DataCache:
							this.DataCache = ConvertUtils.ToStr(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.MetadataCache:
							this.MetadataCache = ConvertUtils.ToStr(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.SystemObjects:
							this.SystemObjects = ConvertUtils.ToBool(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.RefreshMetadata:
							this.RefreshMetadata = ConvertUtils.ToBool(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.PreserveNames:
							this.PreserveNames = ConvertUtils.ToBool(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.UtcDates:
							this.UtcDates = ConvertUtils.ToBool(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.Direct:
							this.Direct = ConvertUtils.ToBool(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.SObjects:
							this.SObjects = ConvertUtils.ToStr(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.IncludeDeleted:
							this.IncludeDeleted = ConvertUtils.ToBool(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.Readonly:
							this.Readonly = ConvertUtils.ToBool(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.UpgradeCache:
							this.UpgradeCache = ConvertUtils.ToBool(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.CacheAll:
							this.CacheAll = ConvertUtils.ToBool(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.DefaultRefreshInterval:
							this.DefaultRefreshInterval = ConvertUtils.ToInt(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.ProxyHost:
							this.ProxyHost = ConvertUtils.ToStr(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.ProxyPort:
							this.ProxyPort = ConvertUtils.ToInt(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.ProxyUser:
							this.ProxyUser = ConvertUtils.ToStr(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.ProxyPassword:
							this.ProxyPassword = ConvertUtils.ToStr(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.BatchSize:
							this.BatchSize = ConvertUtils.ToInt(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.UpdateMru:
							this.UpdateMru = ConvertUtils.ToBool(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.TriggerAutoResponseEmail:
							this.TriggerAutoResponseEmail = ConvertUtils.ToBool(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.TriggerOtherEmail:
							this.TriggerOtherEmail = ConvertUtils.ToBool(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.TriggerUserEmail:
							this.TriggerUserEmail = ConvertUtils.ToBool(value);
							break;
						case SalesforceConnectionStringBuilder.Keywords.UseAssignmentRules:
							this.UseAssignmentRules = ConvertUtils.ToBool(value);
							break;
						// The two command keywords go through SetInitializationCommand and
						// SetRunOnceCommand rather than through properties of this class.
						case SalesforceConnectionStringBuilder.Keywords.InitializationCommand:
							this.SetInitializationCommand(ConvertUtils.ToStr(value));
							break;
						case SalesforceConnectionStringBuilder.Keywords.RunOnceCommand:
							this.SetRunOnceCommand(ConvertUtils.ToStr(value));
							break;
						// Every member that GetIndex can return has a case above, so this branch
						// is reached only if the enum gains a member without a matching case; the
						// message names the keyword as the caller spelled it.
						default:
							throw new NotSupportedException(ResourceStrings.GetString("KeywordNotSupported", (object) keyword));
					}
				}
				else
					this.Remove(keyword);
			}
		}

		/// <summary>
		/// Hidden from property grids; reports that the set of keys cannot grow or shrink.
		/// </summary>
		[Browsable(false)]
		public override bool IsFixedSize
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Exposes the canonical names only, one per Keywords member in enum order; aliases such as
		/// "Uid" or "Server" never appear here.
		/// </summary>
		public override ICollection Keys
		{
			get
			{
				return (ICollection) SalesforceConnectionStringBuilder.validKeywords;
			}
		}

		/// <summary>
		/// Builds a new array on each call; position i holds the value for the keyword at position
		/// i of Keys, because both are indexed by the enum value. Unset keywords appear with their
		/// defaults.
		/// </summary>
		public override ICollection Values
		{
			get
			{
				object[] objArray = new object[SalesforceConnectionStringBuilder.validKeywords.Length];
				for (int index = 0; index < SalesforceConnectionStringBuilder.validKeywords.Length; ++index)
					objArray[index] = this.GetAt((SalesforceConnectionStringBuilder.Keywords) index);
				return (ICollection) objArray;
			}
		}

		public override void Clear()
		{
			// The base call empties the stored pairs; the loop below is still needed because Reset
			// alone restores the fields, and without it getters would keep returning the old
			// values.
			base.Clear();
			// Casting each index 0..42 to Keywords relies on the enum values being contiguous, as
			// the static constructor assumes.
			for (int index = 0; index < SalesforceConnectionStringBuilder.validKeywords.Length; ++index)
				this.Reset((SalesforceConnectionStringBuilder.Keywords) index);
		}

		/// <summary>
		/// Reports whether the keyword is recognised, not whether a value was set:
		/// ContainsKey("Pwd") is true on a freshly built object. A null keyword is rejected by
		/// CheckNotNull.
		/// </summary>
		public override bool ContainsKey(string keyword)
		{
			StringHelper.CheckNotNull((object) keyword, "keyword");
			return SalesforceConnectionStringBuilder.keywords.ContainsKey((object) keyword);
		}

		/// <summary>
		/// A builder of any other type is never equivalent. With loginOnly true, only the settings
		/// listed below are compared, so two builders differing only in pooling, timeouts or header
		/// options count as equivalent; otherwise the base comparison decides.
		/// </summary>
		public override bool EquivalentTo(ConnectionStringBuilderBase connectionStringBuilder, bool loginOnly)
		{
			SalesforceConnectionStringBuilder connectionStringBuilder1 = connectionStringBuilder as SalesforceConnectionStringBuilder;
			if (connectionStringBuilder1 == null)
				return false;
			// Password is compared with plain string equality; the other strings go through
			// StrSame with a per-field flag, and for DataCache and MetadataCache that flag depends
			// on EnvironmentUtils.IsNet35.
			if (loginOnly)
				return this.Password == connectionStringBuilder1.Password && this.Authentication == connectionStringBuilder1.Authentication && (StringHelper.StrSame(this.UserId, connectionStringBuilder1.UserId, true) && StringHelper.StrSame(this.Host, connectionStringBuilder1.Host, true)) && (StringHelper.StrSame(this.SecurityToken, connectionStringBuilder1.SecurityToken, false) && StringHelper.StrSame(this.SessionId, connectionStringBuilder1.SessionId, false) && (StringHelper.StrSame(this.OrganizationId, connectionStringBuilder1.OrganizationId, false) && StringHelper.StrSame(this.RefreshToken, connectionStringBuilder1.RefreshToken, false))) && (StringHelper.StrSame(this.ClientId, connectionStringBuilder1.ClientId, false) && StringHelper.StrSame(this.ClientSecret, connectionStringBuilder1.ClientSecret, false) && (StringHelper.StrSame(this.DataCache, connectionStringBuilder1.DataCache, !EnvironmentUtils.IsNet35) && StringHelper.StrSame(this.MetadataCache, connectionStringBuilder1.MetadataCache, !EnvironmentUtils.IsNet35)) && (this.SystemObjects == connectionStringBuilder1.SystemObjects && this.CacheAll == connectionStringBuilder1.CacheAll));
			else
				return base.EquivalentTo((DbConnectionStringBuilder) connectionStringBuilder);
		}

		/// <summary>
		/// Unlike the indexer, an unknown keyword yields false instead of an exception; a null
		/// keyword still throws through CheckNotNull.
		/// </summary>
		public override bool Remove(string keyword)
		{
			StringHelper.CheckNotNull((object) keyword, "keyword");
			object obj;
			if (!StringHelper.ContainsKey(SalesforceConnectionStringBuilder.keywords, (object) keyword, out obj))
				return false;
			// The base dictionary is addressed by the canonical name, not by the spelling the
			// caller used, so Remove("Uid") removes the "User Id" entry.
			base.Remove(SalesforceConnectionStringBuilder.validKeywords[(int) obj]);
			// Resetting the field as well keeps the getter consistent with the removal; the method
			// then reports true even if no value had been stored.
			this.Reset((SalesforceConnectionStringBuilder.Keywords) obj);
			return true;
		}

		/// <summary>
		/// Translates the alias to its canonical name before asking the base; an unrecognised
		/// keyword is never serialized.
		/// </summary>
		public override bool ShouldSerialize(string keyword)
		{
			StringHelper.CheckNotNull((object) keyword, "keyword");
			object obj;
			if (StringHelper.ContainsKey(SalesforceConnectionStringBuilder.keywords, (object) keyword, out obj))
				return base.ShouldSerialize(SalesforceConnectionStringBuilder.validKeywords[(int) obj]);
			else
				return false;
		}

		/// <summary>
		/// Returns true with the current value for any recognised keyword, even one never set (its
		/// default is returned); an unknown keyword gives false and null. Unlike the other lookups,
		/// no CheckNotNull runs here first.
		/// </summary>
		public override bool TryGetValue(string keyword, out object value)
		{
			object obj;
			if (StringHelper.ContainsKey(SalesforceConnectionStringBuilder.keywords, (object) keyword, out obj))
			{
				value = this.GetAt((SalesforceConnectionStringBuilder.Keywords) obj);
				return true;
			}
			else
			{
				value = (object) null;
				return false;
			}
		}

		/// <summary>
		/// Adds custom descriptors for three properties, chosen by display name, before the base
		/// class contributes its own.
		/// </summary>
		protected override void GetProperties(Hashtable propertyDescriptors)
		{
			// Passing true skips custom type description, so the enumeration sees the declared
			// properties rather than descriptors this builder itself supplies.
			foreach (PropertyDescriptor propertyDescriptor in TypeDescriptor.GetProperties((object) this, true))
			{
				bool isDbConnectionStringBuilderProperty = false;
				bool isReadonly = false;
				string propertyName = propertyDescriptor.DisplayName;
				// "Integrated Security" is marked as a DbConnectionStringBuilder property and
				// keeps its own read-only state.
				if ("Integrated Security" == propertyName)
				{
					isDbConnectionStringBuilderProperty = true;
					isReadonly = propertyDescriptor.IsReadOnly;
				}
				else if (!("Password" == propertyName || "User Id" == propertyName))
					continue;
				else
					isReadonly = false;
				Attribute[] attributes = this.GetAttributeArrayFromCollection(propertyDescriptor.Attributes);
				DbConnectionStringBuilderDescriptor connectionStringBuilderDescriptor = new DbConnectionStringBuilderDescriptor(propertyDescriptor.Name, propertyDescriptor.ComponentType, propertyDescriptor.PropertyType, isReadonly, attributes);
				connectionStringBuilderDescriptor.IsDbConnectionStringBuilderProperty = isDbConnectionStringBuilderProperty;
				// Entries are keyed by display name, such as "User Id", and replace anything
				// already stored under that name.
				propertyDescriptors[(object) propertyName] = (object) connectionStringBuilderDescriptor;
			}
			base.GetProperties(propertyDescriptors);
		}

		/// <summary>
		/// Copies the attribute collection into an array because the descriptor constructor takes
		/// Attribute[].
		/// </summary>
		private Attribute[] GetAttributeArrayFromCollection(AttributeCollection collection)
		{
			Attribute[] attribute = new Attribute[collection.Count];
			collection.CopyTo((Array) attribute, 0);
			return attribute;
		}

		/// <summary>
		/// Translates any accepted spelling into its Keywords member; a null keyword fails in
		/// CheckNotNull, an unknown one throws NotSupportedException naming the keyword.
		/// </summary>
		private SalesforceConnectionStringBuilder.Keywords GetIndex(string keyword)
		{
			StringHelper.CheckNotNull((object) keyword, "keyword");
			object obj;
			if (StringHelper.ContainsKey(SalesforceConnectionStringBuilder.keywords, (object) keyword, out obj))
				return (SalesforceConnectionStringBuilder.Keywords) obj;
			else
				throw new NotSupportedException(ResourceStrings.GetString("KeywordNotSupported", (object) keyword));
		}

		/// <summary>
		/// Reads through the public properties, so proxy and header values come from their option
		/// objects and value types are boxed; the two command keywords go through their getter
		/// methods.
		/// </summary>
		private object GetAt(SalesforceConnectionStringBuilder.Keywords index)
		{
			switch (index)
			{
				case SalesforceConnectionStringBuilder.Keywords.AuthenticationType:
					return (object) this.Authentication;
				case SalesforceConnectionStringBuilder.Keywords.Host:
					return (object) this.Host;
				case SalesforceConnectionStringBuilder.Keywords.UserId:
					return (object) this.UserId;
				case SalesforceConnectionStringBuilder.Keywords.Password:
					return (object) this.Password;
				case SalesforceConnectionStringBuilder.Keywords.Token:
					return (object) this.SecurityToken;
				case SalesforceConnectionStringBuilder.Keywords.SessionId:
					return (object) this.SessionId;
				case SalesforceConnectionStringBuilder.Keywords.OrganizationId:
					return (object) this.OrganizationId;
				case SalesforceConnectionStringBuilder.Keywords.RefreshToken:
					return (object) this.RefreshToken;
				case SalesforceConnectionStringBuilder.Keywords.ClientId:
					return (object) this.ClientId;
				case SalesforceConnectionStringBuilder.Keywords.ClientSecret:
					return (object) this.ClientSecret;
				case SalesforceConnectionStringBuilder.Keywords.PersistSecurityInfo:
					return (object) this.PersistSecurityInfo;
				case SalesforceConnectionStringBuilder.Keywords.DeferredLogin:
					return (object) this.DeferredLogin;
				case SalesforceConnectionStringBuilder.Keywords.Pooling:
					return (object) this.Pooling;
				case SalesforceConnectionStringBuilder.Keywords.MinPoolSize:
					return (object) this.MinPoolSize;
				case SalesforceConnectionStringBuilder.Keywords.MaxPoolSize:
					return (object) this.MaxPoolSize;
				case SalesforceConnectionStringBuilder.Keywords.ConnectionLifetime:
					return (object) this.ConnectionLifetime;
				case SalesforceConnectionStringBuilder.Keywords.ConnectionTimeout:
					return (object) this.ConnectionTimeout;
				case SalesforceConnectionStringBuilder.Keywords.DefaultCommandTimeout:
					return (object) this.DefaultCommandTimeout;
				case SalesforceConnectionStringBuilder.Keywords.DataCache:
					return (object) this.DataCache;
				case SalesforceConnectionStringBuilder.Keywords.MetadataCache:
					return (object) this.MetadataCache;
				case SalesforceConnectionStringBuilder.Keywords.SystemObjects:
					return (object) this.SystemObjects;
				case SalesforceConnectionStringBuilder.Keywords.RefreshMetadata:
					return (object) this.RefreshMetadata;
				case SalesforceConnectionStringBuilder.Keywords.PreserveNames:
					return (object) this.PreserveNames;
				case SalesforceConnectionStringBuilder.Keywords.UtcDates:
					return (object) this.UtcDates;
				case SalesforceConnectionStringBuilder.Keywords.Direct:
					return (object) this.Direct;
				case SalesforceConnectionStringBuilder.Keywords.SObjects:
					return (object) this.SObjects;
				case SalesforceConnectionStringBuilder.Keywords.IncludeDeleted:
					return (object) this.IncludeDeleted;
				case SalesforceConnectionStringBuilder.Keywords.Readonly:
					return (object) this.Readonly;
				case SalesforceConnectionStringBuilder.Keywords.UpgradeCache:
					return (object) this.UpgradeCache;
				case SalesforceConnectionStringBuilder.Keywords.CacheAll:
					return (object) this.CacheAll;
				case SalesforceConnectionStringBuilder.Keywords.DefaultRefreshInterval:
					return (object) this.DefaultRefreshInterval;
				case SalesforceConnectionStringBuilder.Keywords.ProxyHost:
					return (object) this.ProxyHost;
				case SalesforceConnectionStringBuilder.Keywords.ProxyPort:
					return (object) this.ProxyPort;
				case SalesforceConnectionStringBuilder.Keywords.ProxyUser:
					return (object) this.ProxyUser;
				case SalesforceConnectionStringBuilder.Keywords.ProxyPassword:
					return (object) this.ProxyPassword;
				case SalesforceConnectionStringBuilder.Keywords.BatchSize:
					return (object) this.BatchSize;
				case SalesforceConnectionStringBuilder.Keywords.UpdateMru:
					return (object) this.UpdateMru;
				case SalesforceConnectionStringBuilder.Keywords.TriggerAutoResponseEmail:
					return (object) this.TriggerAutoResponseEmail;
				case SalesforceConnectionStringBuilder.Keywords.TriggerOtherEmail:
					return (object) this.TriggerOtherEmail;
				case SalesforceConnectionStringBuilder.Keywords.TriggerUserEmail:
					return (object) this.TriggerUserEmail;
				case SalesforceConnectionStringBuilder.Keywords.UseAssignmentRules:
					return (object) this.UseAssignmentRules;
				case SalesforceConnectionStringBuilder.Keywords.InitializationCommand:
					return (object) this.GetInitializationCommand();
				case SalesforceConnectionStringBuilder.Keywords.RunOnceCommand:
					return (object) this.GetRunOnceCommand();
				// The message looks up the canonical name through validKeywords using the member's
				// integer value.
				default:
					throw new NotSupportedException(ResourceStrings.GetString("KeywordNotSupported", (object) SalesforceConnectionStringBuilder.validKeywords[(int) index]));
			}
		}

		/// <summary>
		/// Touches only fields and option objects, never the base dictionary; Remove and Clear
		/// handle that side. Each value must equal the constructor's default, for example
		/// MaxPoolSize 100, ConnectionTimeout 60, DefaultRefreshInterval 3600 and ProxyPort 3128.
		/// </summary>
		private void Reset(SalesforceConnectionStringBuilder.Keywords index)
		{
			switch (index)
			{
				case SalesforceConnectionStringBuilder.Keywords.AuthenticationType:
					this.authenticationType = AuthenticationType.UserNamePassword;
					break;
				case SalesforceConnectionStringBuilder.Keywords.Host:
					this.host = "";
					break;
				case SalesforceConnectionStringBuilder.Keywords.UserId:
					this.userId = "";
					break;
				case SalesforceConnectionStringBuilder.Keywords.Password:
					this.password = "";
					break;
				case SalesforceConnectionStringBuilder.Keywords.Token:
					this.token = "";
					break;
				case SalesforceConnectionStringBuilder.Keywords.SessionId:
					this.sessionId = "";
					break;
				case SalesforceConnectionStringBuilder.Keywords.OrganizationId:
					this.organizationId = "";
					break;
				case SalesforceConnectionStringBuilder.Keywords.RefreshToken:
					this.refreshToken = "";
					break;
				case SalesforceConnectionStringBuilder.Keywords.ClientId:
					this.clientId = "";
					break;
				case SalesforceConnectionStringBuilder.Keywords.ClientSecret:
					this.clientSecret = "";
					break;
				case SalesforceConnectionStringBuilder.Keywords.PersistSecurityInfo:
					this.persistSecurityInfo = false;
					break;
				case SalesforceConnectionStringBuilder.Keywords.DeferredLogin:
					this.deferredLogin = true;
					break;
				case SalesforceConnectionStringBuilder.Keywords.Pooling:
					this.pooling = true;
					break;
				case SalesforceConnectionStringBuilder.Keywords.MinPoolSize:
					this.minPoolSize = 0;
					break;
				case SalesforceConnectionStringBuilder.Keywords.MaxPoolSize:
					this.maxPoolSize = 100;
					break;
				case SalesforceConnectionStringBuilder.Keywords.ConnectionLifetime:
					this.connectionLifetime = 0;
					break;
				case SalesforceConnectionStringBuilder.Keywords.ConnectionTimeout:
					this.connectionTimeout = 60;
					break;
				case SalesforceConnectionStringBuilder.Keywords.DefaultCommandTimeout:
					this.defaultCommandTimeout = 60;
					break;
				case SalesforceConnectionStringBuilder.Keywords.DataCache:
					this.dataCache = "";
					break;
				case SalesforceConnectionStringBuilder.Keywords.MetadataCache:
					this.metadataCache = "";
					break;
				case SalesforceConnectionStringBuilder.Keywords.RefreshMetadata:
					this.refreshMetadata = false;
					break;
				case SalesforceConnectionStringBuilder.Keywords.PreserveNames:
					this.preserveNames = false;
					break;
				case SalesforceConnectionStringBuilder.Keywords.UtcDates:
					this.utcDates = false;
					break;
				case SalesforceConnectionStringBuilder.Keywords.Direct:
					this.direct = false;
					break;
				case SalesforceConnectionStringBuilder.Keywords.SObjects:
					this.sObjects = "";
					break;
				case SalesforceConnectionStringBuilder.Keywords.IncludeDeleted:
					this.includeDeleted = false;
					break;
				case SalesforceConnectionStringBuilder.Keywords.Readonly:
					this.readonlyMode = false;
					break;
				case SalesforceConnectionStringBuilder.Keywords.SystemObjects:
					this.systemObjects = false;
					break;
				case SalesforceConnectionStringBuilder.Keywords.UpgradeCache:
					this.upgradeCache = true;
					break;
				case SalesforceConnectionStringBuilder.Keywords.CacheAll:
					this.cacheAll = false;
					break;
				case SalesforceConnectionStringBuilder.Keywords.DefaultRefreshInterval:
					this.defaultRefreshInterval = 3600;
					break;
				case SalesforceConnectionStringBuilder.Keywords.ProxyHost:
					this.proxyOptions.Host = "";
					break;
				case SalesforceConnectionStringBuilder.Keywords.ProxyPort:
					this.proxyOptions.Port = 3128;
					break;
				case SalesforceConnectionStringBuilder.Keywords.ProxyUser:
					this.proxyOptions.User = "";
					break;
				case SalesforceConnectionStringBuilder.Keywords.ProxyPassword:
					this.proxyOptions.Password = "";
					break;
				case SalesforceConnectionStringBuilder.Keywords.BatchSize:
					// Batch size is restored to 500 and every header flag below to false.
					this.headerOptions.BatchSize = 500;
					break;
				case SalesforceConnectionStringBuilder.Keywords.UpdateMru:
					this.headerOptions.UpdateMru = false;
					break;
				case SalesforceConnectionStringBuilder.Keywords.TriggerAutoResponseEmail:
					this.headerOptions.TriggerAutoResponseEmail = false;
					break;
				case SalesforceConnectionStringBuilder.Keywords.TriggerOtherEmail:
					this.headerOptions.TriggerOtherEmail = false;
					break;
				case SalesforceConnectionStringBuilder.Keywords.TriggerUserEmail:
					this.headerOptions.TriggerUserEmail = false;
					break;
				case SalesforceConnectionStringBuilder.Keywords.UseAssignmentRules:
					this.headerOptions.UseAssignmentRules = false;
					break;
				case SalesforceConnectionStringBuilder.Keywords.InitializationCommand:
					this.initializationCommand = "";
					break;
				case SalesforceConnectionStringBuilder.Keywords.RunOnceCommand:
					this.runOnceCommand = "";
					break;
				default:
					throw new NotSupportedException(ResourceStrings.GetString("KeywordNotSupported", (object) SalesforceConnectionStringBuilder.validKeywords[(int) index]));
			}
		}

		/// <summary>
		/// Produces exactly the names that ConvertToAuthenticationType accepts after lowercasing,
		/// so a value converted to text and back gives the same member; any other member throws
		/// ArgumentException.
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
		/// An AuthenticationType instance passes through unchanged; anything else is converted to
		/// text and lowercased with the invariant culture, so "SessionID" and "sessionid" both give
		/// SessionId, while "3" or an unrecognised name throws ArgumentException.
		/// </summary>
		internal static AuthenticationType ConvertToAuthenticationType(object value)
		{
			if (value is AuthenticationType)
				return (AuthenticationType) value;
			switch (ConvertUtils.ToStr(value).ToLowerInvariant())
			{
				case "0":
				case "usernamepassword":
				// An empty value selects the default UserNamePassword instead of failing, matching
				// the constructor's initial value.
				case "":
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
