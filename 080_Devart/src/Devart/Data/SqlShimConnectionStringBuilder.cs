/*
 * Maps the connection-string keywords shared by the SqlShim builders onto typed fields, so a value
 * set through the indexer lands in a property, and each property write is passed on through
 * SetValue. A derived class supplies the canonical keyword array and the name-to-index map, and
 * AddCommonKeywords can fill them with the eighteen shared entries at indices 0 to 17. Every
 * lookup resolves a name to an index through the map, then calls GetAt, SetAt or Reset, which
 * switch on that index. Synonyms such as Connect Timeout resolve to the same index as their
 * canonical name. Remove and ShouldSerialize always pass the canonical name to the base.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data.Common;
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1294312;

namespace Devart.Data
{
	internal abstract class SqlShimConnectionStringBuilder : ConnectionStringBuilderBase
	{
		private bool persistSecurityInfo;
		/// <summary>
		/// All proxy settings live in one mutable ProxyOptions object; the four Proxy properties
		/// read and write its members, and Reset restores the empty strings and port 3128 given
		/// here.
		/// </summary>
		private ProxyOptions proxyOptions = new ProxyOptions(String.Empty, 3128, String.Empty, String.Empty);
		private String metadataServer;
		private String cacheFolder;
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
		/// Canonical keyword names, stored at the indices given by CommonKeywords plus any indices
		/// a derived class adds; Keys returns this array and Values walks it.
		/// </summary>
		private readonly String[] validKeywords;
		/// <summary>
		/// Maps every accepted spelling, canonical or synonym, to its boxed int index; every
		/// keyword lookup in the class goes through it.
		/// </summary>
		private readonly Hashtable keywords;

		/// <summary>
		/// Highest index used by the shared keywords. Keywords a derived class adds go above it and
		/// need matching cases in overrides of GetAt, SetAt and Reset, because the switches here
		/// throw NotSupportedException for any other index.
		/// </summary>
		protected const int LastKeywordIndex = 17;

		/// <summary>
		/// These defaults must match the ones in Reset, since Clear and Remove rely on Reset to
		/// bring a field back to the value a new builder has.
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
			this.initializationCommand = "";
			metadataServer = null;
			cacheFolder = null;
			utcDates = false;
			readonlyMode = false;
			localSQLEngine = true;
		}

		/// <summary>
		/// Fills both tables for the shared keywords. Each canonical name goes into its array slot,
		/// and the map gets that name plus any other accepted spelling; for example, Connection
		/// Timeout and Connect Timeout both map to 6. Hashtable.Add throws ArgumentException on a
		/// duplicate key, so a derived class must not add these names again.
		/// </summary>
		protected static void AddCommonKeywords(string[] keywordsArray, Hashtable keywordsMap)
		{
			keywordsArray[(int)CommonKeywords.PersistSecurityInfo] = "Persist Security Info";
			keywordsArray[(int)CommonKeywords.Pooling] = "Pooling";
			keywordsArray[(int)CommonKeywords.MinPoolSize] = "Min Pool Size";
			keywordsArray[(int)CommonKeywords.MaxPoolSize] = "Max Pool Size";
			keywordsArray[(int)CommonKeywords.ConnectionLifetime] = "Connection Lifetime";
			keywordsArray[(int)CommonKeywords.ConnectionTimeout] = "Connection Timeout";
			keywordsArray[(int)CommonKeywords.DefaultCommandTimeout] = "Default Command Timeout";
			keywordsArray[(int)CommonKeywords.ProxyHost] = "Proxy Host";
			keywordsArray[(int)CommonKeywords.ProxyPort] = "Proxy Port";
			keywordsArray[(int)CommonKeywords.ProxyUser] = "Proxy User";
			keywordsArray[(int)CommonKeywords.ProxyPassword] = "Proxy Password";
			keywordsArray[(int)CommonKeywords.InitializationCommand] = "Initialization Command";
			keywordsArray[(int)CommonKeywords.RunOnceCommand] = "Run Once Command";
			keywordsArray[(int)CommonKeywords.MetadataServer] = "Metadata Server";
			keywordsArray[(int)CommonKeywords.CacheFolder] = "Cache Folder";
			keywordsArray[(int)CommonKeywords.UtcDates] = "UTC Dates";
			keywordsArray[(int)CommonKeywords.Readonly] = "Readonly";
			keywordsArray[(int)CommonKeywords.LocalSQLEngine] = "Local SQL Engine";

			keywordsMap.Add("Persist Security Info", (int)CommonKeywords.PersistSecurityInfo);
			keywordsMap.Add("PersistSecurityInfo", (int)CommonKeywords.PersistSecurityInfo);
			keywordsMap.Add("Pooling", (int)CommonKeywords.Pooling);
			keywordsMap.Add("Min Pool Size", (int)CommonKeywords.MinPoolSize);
			keywordsMap.Add("Max Pool Size", (int)CommonKeywords.MaxPoolSize);
			keywordsMap.Add("Connection Lifetime", (int)CommonKeywords.ConnectionLifetime);
			keywordsMap.Add("Connection Timeout", (int)CommonKeywords.ConnectionTimeout);
			keywordsMap.Add("Connect Timeout", (int)CommonKeywords.ConnectionTimeout);
			keywordsMap.Add("Default Command Timeout", (int)CommonKeywords.DefaultCommandTimeout);
			keywordsMap.Add("DefaultCommandTimeout", (int)CommonKeywords.DefaultCommandTimeout);
			keywordsMap.Add("Proxy Host", (int)CommonKeywords.ProxyHost);
			keywordsMap.Add("Proxy Port", (int)CommonKeywords.ProxyPort);
			keywordsMap.Add("Proxy User", (int)CommonKeywords.ProxyUser);
			keywordsMap.Add("Proxy Password", (int)CommonKeywords.ProxyPassword);
			keywordsMap.Add("Initialization Command", (int)CommonKeywords.InitializationCommand);
			keywordsMap.Add("InitializationCommand", (int)CommonKeywords.InitializationCommand);
			keywordsMap.Add("Run Once Command", (int)CommonKeywords.RunOnceCommand);
			keywordsMap.Add("RunOnceCommand", (int)CommonKeywords.RunOnceCommand);
			keywordsMap.Add("UTC Dates", (int)CommonKeywords.UtcDates);
			keywordsMap.Add("UTCDates", (int)CommonKeywords.UtcDates);
			keywordsMap.Add("Metadata Server", (int)CommonKeywords.MetadataServer);
			keywordsMap.Add("MetadataServer", (int)CommonKeywords.MetadataServer);
			keywordsMap.Add("Cache Folder", (int)CommonKeywords.CacheFolder);
			keywordsMap.Add("CacheFolder", (int)CommonKeywords.CacheFolder);
			keywordsMap.Add("Readonly", (int)CommonKeywords.Readonly);
			keywordsMap.Add("Local SQL Engine", (int)CommonKeywords.LocalSQLEngine);
			keywordsMap.Add("LocalSQLEngine", (int)CommonKeywords.LocalSQLEngine);
		}

		/// <summary>
		/// Each property below passes the canonical keyword and the value to SetValue before
		/// assigning its field, so if SetValue throws, the field keeps its old value; getters read
		/// only the field.
		/// </summary>
		[Category("Initialization")]
		[DisplayName("Local SQL Engine")]
		[LocalizedDescription("ConnectionString_LocalSQLEngine")]
		[RefreshProperties(RefreshProperties.All)]
		public bool LocalSQLEngine
		{
			get { return localSQLEngine; }
			set { SetValue("Local SQL Engine", value); localSQLEngine = value; }
		}

		[Category("Security")]
		[DisplayName("Persist Security Info")]
		[LocalizedDescription("DbConnectionString_PersistSecurityInfo")]
		[RefreshProperties(RefreshProperties.All)]
		public bool PersistSecurityInfo
		{
			get { return persistSecurityInfo; }
			set { SetValue("Persist Security Info", value); persistSecurityInfo = value; }
		}

		[Category("Pooling")]
		[DisplayName("Pooling")]
		[LocalizedDescription("DbConnectionString_Pooling")]
		[RefreshProperties(RefreshProperties.All)]
		public bool Pooling
		{
			get { return pooling; }
			set { SetValue("Pooling", value); pooling = value; }
		}

		[Category("Pooling")]
		[DisplayName("Min Pool Size")]
		[LocalizedDescription("DbConnectionString_MinPoolSize")]
		[RefreshProperties(RefreshProperties.All)]
		public int MinPoolSize
		{
			get { return minPoolSize; }
			set { SetValue("Min Pool Size", value); minPoolSize = value; }
		}

		[Category("Pooling")]
		[DisplayName("Max Pool Size")]
		[LocalizedDescription("DbConnectionString_MaxPoolSize")]
		[RefreshProperties(RefreshProperties.All)]
		public int MaxPoolSize
		{
			get { return maxPoolSize; }
			set { SetValue("Max Pool Size", value); maxPoolSize = value; }
		}

		[Category("Pooling")]
		[DisplayName("Connection Lifetime")]
		[LocalizedDescription("DbConnectionString_ConnectionLifetime")]
		[RefreshProperties(RefreshProperties.All)]
		public int ConnectionLifetime
		{
			get { return connectionLifetime; }
			set { SetValue("Connection Lifetime", value); connectionLifetime = value; }
		}

		[Category("Initialization")]
		[DisplayName("Connection Timeout")]
		[LocalizedDescription("DbConnectionString_ConnectionTimeout")]
		[RefreshProperties(RefreshProperties.All)]
		public int ConnectionTimeout
		{
			get { return connectionTimeout; }
			set { SetValue("Connection Timeout", value); connectionTimeout = value; }
		}

		[Category("Initialization")]
		[DisplayName("Default Command Timeout")]
		[LocalizedDescription("ConnectionString_DefaultCommandTimeout")]
		[RefreshProperties(RefreshProperties.All)]
		public int DefaultCommandTimeout
		{
			get { return defaultCommandTimeout; }
			set { SetValue("Default Command Timeout", value); defaultCommandTimeout = value; }
		}		

		[Category("Proxy Options")]
		[DisplayName("Proxy Host")]
		[LocalizedDescription("ProxyOptions_Host")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyHost
		{
			// The proxy properties read and write members of the shared ProxyOptions object rather
			// than fields of their own.
			get { return proxyOptions.Host; }
			set { SetValue("Proxy Host", value); proxyOptions.Host = value; }
		}

		[Category("Proxy Options")]
		[DisplayName("Proxy Port")]
		[LocalizedDescription("ProxyOptions_Port")]
		[RefreshProperties(RefreshProperties.All)]
		public int ProxyPort
		{
			get { return proxyOptions.Port; }
			set { SetValue("Proxy Port", value); proxyOptions.Port = value; }
		}

		[Category("Proxy Options")]
		[DisplayName("Proxy User")]
		[LocalizedDescription("ProxyOptions_User")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyUser
		{
			get { return proxyOptions.User; }
			set { SetValue("Proxy User", value); proxyOptions.User = value; }
		}

		[Category("Proxy Options")]
		[DisplayName("Proxy Password")]
		[LocalizedDescription("ProxyOptions_Password")]
		[PasswordPropertyText(true)]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyPassword
		{
			get { return proxyOptions.Password; }
			set { SetValue("Proxy Password", value); proxyOptions.Password = value; }
		}

		[Category("Initialization")]
		[DisplayName("UTC Dates")]
		[LocalizedDescription("ConnectionString_UtcDates")]
		[RefreshProperties(RefreshProperties.All)]
		public bool UtcDates
		{
			get { return utcDates; }
			set { SetValue("UTC Dates", value); utcDates = value; }
		}

		[Category("Initialization")]
		[DisplayName("Readonly")]
		[LocalizedDescription("ConnectionString_Readonly")]
		[RefreshProperties(RefreshProperties.All)]
		public bool Readonly
		{
			get { return readonlyMode; }
			set { SetValue("Readonly", value); readonlyMode = value; }
		}

		/// <summary>
		/// Hidden from property grids but still reachable through the indexer as Metadata Server or
		/// MetadataServer, as is CacheFolder below under its two spellings.
		/// </summary>
		[Browsable(false)]
		[RefreshProperties(RefreshProperties.All)]
		internal string MetadataServer
		{
			get { return metadataServer; }
			set { SetValue("Metadata Server", value); metadataServer = value; }
		}

		[Browsable(false)]
		[RefreshProperties(RefreshProperties.All)]
		internal String CacheFolder
		{
			get { return cacheFolder; }
			set { SetValue("Cache Folder", value); cacheFolder = value; }
		}

		/// <summary>
		/// Fixed indices into validKeywords that GetAt, SetAt and Reset switch on; the numbering
		/// does not follow the order in which AddCommonKeywords lists the names.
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

		public override object this[string keyword]
		{
			// A read resolves the keyword to an index and calls GetAt, so an unknown keyword
			// throws NotSupportedException instead of returning null.
			get
			{
				int index = GetIndex(keyword);
				return GetAt(index);
			}
			set
			{
				// A null assignment removes the keyword and resets its field; any other value is
				// converted in SetAt. Example: this["Connect Timeout"] = "30" resolves to index 6,
				// ToInt gives 30, and the ConnectionTimeout setter passes 30 to SetValue under
				// Connection Timeout.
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

		/// <summary>
		/// Always true: the keyword set is fixed by the tables, and unknown keywords are rejected
		/// rather than added.
		/// </summary>
		[Browsable(false)]
		public override bool IsFixedSize
		{
			get
			{
				return true;
			}
		}

		public override ICollection Keys
		{
			get
			{
				// Only canonical names are listed; the synonyms in the map never appear here.
				return validKeywords;
			}
		}

		public override ICollection Values
		{
			get
			{
				// Produced in the same order as Keys, with one GetAt call per index, so a derived
				// keyword array longer than eighteen entries needs GetAt to handle each extra
				// index.
				object[] values = new object[validKeywords.Length];
				for (int i = 0; i < validKeywords.Length; ++i)
				{
					values[i] = GetAt(i);
				}
				return values;
			}
		}

		public override void Clear()
		{
            // Clearing the base store alone would leave the typed fields holding old values, so
            // every index is reset to its default afterwards.
            base.Clear();
            for (int i = 0; i < validKeywords.Length; ++i)
			{
				Reset(i);
			}
		}

		public override bool ContainsKey(string keyword)
		{
			// Answers from the keyword map, so the result is true for any recognized spelling
			// whether or not a value has been set.
			ConnectionHelper.NotNull(keyword, "keyword");

			return keywords.ContainsKey(keyword);
		}

		public override bool EquivalentTo(ConnectionStringBuilderBase connectionStringBuilder, bool loginOnly)
		{
			// A builder of any other type is never equivalent; otherwise the comparison is left to
			// the base.
			var stringBuilderBase = connectionStringBuilder as SqlShimConnectionStringBuilder;

			if (stringBuilderBase == null)
				return false;
			else
				return base.EquivalentTo((DbConnectionStringBuilder)connectionStringBuilder);
		}

		public override bool Remove(string keyword)
		{
			ConnectionHelper.NotNull(keyword, "keyword");

			// A synonym is translated to its canonical name before the base entry is removed, and
			// the field is then reset. The result is true for every recognized keyword and false
			// only for unknown ones.
			object index;
			if (ConnectionHelper.TryGetValue(keywords, keyword, out index))
			{
				base.Remove(validKeywords[(int)index]);
				Reset((int)index);
				return true;
			}
			return false;
		}

		public override bool ShouldSerialize(string keyword)
		{
			ConnectionHelper.NotNull(keyword, "keyword");

			// Recognized spellings are checked under their canonical name, and unknown keywords
			// give false instead of throwing.
			object index;
			if (ConnectionHelper.TryGetValue(keywords, keyword, out index))
			{
				return base.ShouldSerialize(validKeywords[(int)index]);
			}
			return false;
		}

		public override bool TryGetValue(string keyword, out object value)
		{
			object index;
			// Unlike the indexer, an unknown keyword yields false and a null value rather than an
			// exception. A known keyword always yields true with the field's current value, even
			// if it was never set.
			if (ConnectionHelper.TryGetValue(keywords, keyword, out index))
			{
				value = GetAt((int)index);
				return true;
			}
			value = null;
			return false;
		}

		/// <summary>
		/// Builds ConnectionStringPropertyDescriptor entries keyed by display name for Integrated
		/// Security, Password and User Id only, skipping every other property, and calls the base
		/// last. Integrated Security keeps its own read-only state and is flagged to notify on
		/// change. Password and User Id are made writable and do not notify.
		/// </summary>
		protected override void GetProperties(Hashtable propertyDescriptors)
		{
			bool insertDescriptor = false;
			bool readOnly = false;
			string displayName = null;
			foreach (PropertyDescriptor propertyDescriptor in TypeDescriptor.GetProperties(this, true))
			{
				insertDescriptor = false;
				readOnly = false;
				displayName = propertyDescriptor.DisplayName;
				if ("Integrated Security" == displayName)
				{
					insertDescriptor = true;
					readOnly = propertyDescriptor.IsReadOnly;
				}
				else if (("Password" != displayName) && ("User Id" != displayName))
				{
					continue;
				}
				else
				{
					readOnly = false;
				}
                // The copied attributes keep any DisplayNameAttribute, which the new descriptor
                // then uses as its keyword when it reads and writes this builder.
                Attribute[] attributes = GetAttributeArrayFromCollection(propertyDescriptor.Attributes);
                ConnectionStringPropertyDescriptor item = new ConnectionStringPropertyDescriptor(propertyDescriptor.Name, propertyDescriptor.ComponentType, propertyDescriptor.PropertyType, readOnly, attributes);
				item.SetNotifyOnChange(insertDescriptor);
				propertyDescriptors[displayName] = item;
			}
			base.GetProperties(propertyDescriptors);
		}

		private Attribute[] GetAttributeArrayFromCollection(AttributeCollection collection)
		{
            Attribute[] attributeArray = new Attribute[collection.Count];
            collection.CopyTo(attributeArray, 0);
            return attributeArray;
		}

		/// <summary>
		/// Resolves any accepted spelling to its index; unknown keywords throw
		/// NotSupportedException, which is what makes the indexer reject names it does not
		/// recognize.
		/// </summary>
		private int GetIndex(string keyword)
		{
			ConnectionHelper.NotNull(keyword, "keyword");

			object obj;
			if (ConnectionHelper.TryGetValue(keywords, keyword, out obj))
				return (int)obj;
			
			throw new NotSupportedException(ResourceMessages.Get("KeywordNotSupported", keyword));
		}

		#region Keyword handlers

		/// <summary>
		/// Returns values boxed from the properties, so bools and ints come back as such rather
		/// than as text. The two command keywords are read through GetInitializationCommands and
		/// GetRunOnceCommands.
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
					return GetInitializationCommands();
				case CommonKeywords.RunOnceCommand:
					return GetRunOnceCommands();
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
					throw new NotSupportedException(ResourceMessages.Get("KeywordNotSupported", validKeywords[index]));
			}
		}

		/// <summary>
		/// Converts the raw value with ValueConverter to the target property's type and assigns it
		/// through the property setter, so each successful set also reaches SetValue under the
		/// canonical name. Conversion failures surface as InvalidOperationException, or as
		/// FormatException for bool text that cannot be parsed. The keyword argument is used only
		/// in the default case's error message.
		/// </summary>
		protected virtual void SetAt(int index, string keyword, object value)
		{
			switch (index)
			{
				case CommonKeywords.PersistSecurityInfo:
					PersistSecurityInfo = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToBool(value);
					break;

				case CommonKeywords.Pooling:
					Pooling = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToBool(value);
					break;

				case CommonKeywords.MinPoolSize:
					MinPoolSize = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToInt(value);
					break;

				case CommonKeywords.MaxPoolSize:
					MaxPoolSize = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToInt(value);
					break;

				case CommonKeywords.ConnectionLifetime:
					ConnectionLifetime = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToInt(value);
					break;

				case CommonKeywords.ConnectionTimeout:
					ConnectionTimeout = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToInt(value);
					break;

				case CommonKeywords.DefaultCommandTimeout:
					DefaultCommandTimeout = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToInt(value);
					break;

				case CommonKeywords.ProxyHost:
					ProxyHost = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
					break;

				case CommonKeywords.ProxyPort:
					ProxyPort = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToInt(value);
					break;

				case CommonKeywords.ProxyUser:
					ProxyUser = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
					break;

				case CommonKeywords.ProxyPassword:
					ProxyPassword = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
					break;

				case CommonKeywords.InitializationCommand:
					SetInitializationCommands(Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value));
					break;

				case CommonKeywords.RunOnceCommand:
					SetRunOnceCommands(Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value));
					break;

				case CommonKeywords.MetadataServer:
					MetadataServer = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
					break;
				
				case CommonKeywords.CacheFolder:
					CacheFolder = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
					break;

				case CommonKeywords.UtcDates:
					UtcDates = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToBool(value);
					break;

				case CommonKeywords.Readonly:
					Readonly = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToBool(value);
					break;

				case CommonKeywords.LocalSQLEngine:
					LocalSQLEngine = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToBool(value);
					break;

				default:
					throw new NotSupportedException(ResourceMessages.Get("KeywordNotSupported", keyword));
			}
		}

		/// <summary>
		/// Writes the constructor's defaults straight into the fields, bypassing the setters, so
		/// SetValue is not called. Example: Remove("Connect Timeout") removes the Connection
		/// Timeout entry from the base and then sets connectionTimeout back to 60.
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
					proxyOptions.Host = string.Empty;
					break;

				case CommonKeywords.ProxyPort:
					proxyOptions.Port = 3128;
					break;

				case CommonKeywords.ProxyUser:
					proxyOptions.User = string.Empty;
					break;

				case CommonKeywords.ProxyPassword:
					proxyOptions.Password = string.Empty;
					break;

				case CommonKeywords.InitializationCommand:
					initializationCommand = string.Empty;
					break;
					
				case CommonKeywords.RunOnceCommand:
					runOnceCommand = string.Empty;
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
					throw new NotSupportedException(ResourceMessages.Get("KeywordNotSupported", validKeywords[index]));
			}
		}

        #endregion Keyword handlers
    }
}
