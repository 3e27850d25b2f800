/*
 * Turns a SQLite connection string into typed option fields and exposes them through getters. A
 * static keyword table, built once for the type, maps alternate spellings such as "pwd",
 * "busytimeout" or "connect timeout" onto one canonical key. The parsing constructor hands the
 * string and that table to the base class. It then reads each option by its canonical key with a
 * default, sends enum-valued options through the connection string builder's string conversions,
 * and rejects out-of-range numbers with ArgumentException. A copy constructor duplicates every
 * field; bkv builds such a copy when hideSecrets is set, and Equals compares the base state and
 * then each field.
 */
namespace Devart.Data.SQLite
{
	using System;
	using System.Collections;
	using Devart.Common;
	using Devart.Common.Devart.Data.SQLite1141465;
	
	/// <summary>
	/// Every field is assigned only in the two constructors, and no shown member changes one later,
	/// so an instance stays fixed once built.
	/// </summary>
	internal sealed class SQLiteConnectionOptions : Devart.Common.ConnectionStringOptions
	{
	#region Private fields
	
		/// <summary>
		/// Pool settings. The parsing constructor requires minPoolSize &gt;= 0, maxPoolSize &gt;= 1
		/// and maxPoolSize &gt;= minPoolSize.
		/// </summary>
		private bool pooling;
		private int minPoolSize;
		private int maxPoolSize;
		/// <summary>
		/// connectionLifetime, connectionTimeout, defaultCommandTimeout and busyTimeout must each
		/// be zero or more, or construction throws.
		/// </summary>
		private int connectionLifetime;
		private int connectionTimeout;
		private int defaultCommandTimeout;
		private int busyTimeout;
		/// <summary>
		/// Only the value 3 is accepted; it is also the default, so a string without "version"
		/// passes.
		/// </summary>
		private int version;
		private bool utf16;
		private bool binaryGuid;
		/// <summary>
		/// Empty string when the connection string has no data source. Equals compares this value
		/// ignoring case under the current culture.
		/// </summary>
		private string dataSource;
		private Devart.Data.SQLite.AutoVacuumMode autoVacuum;
		/// <summary>
		/// Must be zero or more. The default of 2000 applies when the key is absent.
		/// </summary>
		private int cacheSize;
		private bool caseSensitiveLike;
		private bool countChanges;
		private bool fullColumnNames;
		private bool fullFsync;
		private bool legacyFileFormat;
		private Devart.Data.SQLite.LockingMode locking;
		/// <summary>
		/// pageSize and maxPageCount are checked only for being zero or more, so 0 passes. The
		/// defaults are 1024 and 0.
		/// </summary>
		private int pageSize;
		private int maxPageCount;
		private bool readUncommitted;
		private bool shortColumnNames;
		private Devart.Data.SQLite.SynchronizationMode synchronous;
		private Devart.Data.SQLite.TempStoreMode tempStore;
		/// <summary>
		/// Like dataSource, compared ignoring case in Equals; the other string fields are compared
		/// with the exact == operator.
		/// </summary>
		private string tempStoreDirectory;
		private Devart.Data.SQLite.SQLiteDateFormats dateTimeFormat;
		private bool failIfMissing;
		private bool readOnly;
		private string attach;
		private bool enableLoadExtension;
		private string loadExtension;
		private Devart.Data.SQLite.JournalMode journalMode;
		/// <summary>
		/// bkv may run c("Password") on its copy when hideSecrets is set, depending on a6().
		/// </summary>
		private string password;
		private bool persistSecurityInfo;
		private Devart.Data.SQLite.EncryptionMode encryption;
		/// <summary>
		/// Nine spellings in the keyword table lead to this single canonical key.
		/// </summary>
		private string encryptionLicenseKey;
		private bool enlist;
		private bool transactionScopeLocal;
		private bool validateConnection;
		private bool automaticIndex;
		private bool checkpointFullFSync;
		private Devart.Data.SQLite.SQLiteForeignKeyConstraints foreignKeyConstraints;
		private bool ignoreCheckConstraints;
		private bool recursiveTriggers;
		private bool reverseUnorderedSelects;
		private Devart.Data.SQLite.SQLiteSecureDelete secureDelete;
		private bool writableSchema;
		private bool cellSizeCheck;
		private bool cacheSpill;
		/// <summary>
		/// Defaults to -1 and, like threads and walAutoCheckpoint, goes through no range check in
		/// the constructor.
		/// </summary>
		private int journalSizeLimit;
		private int threads;
		private int walAutoCheckpoint;
	
		/// <summary>
		/// Shared by all instances and filled once by the static constructor. Keys are accepted
		/// spellings and values are canonical names. The constructor reads options only by those
		/// canonical values, so adding an alias needs no constructor change.
		/// </summary>
		private static System.Collections.Hashtable keywords;
	
		static SQLiteConnectionOptions()
		{
			// Starts from the table returned by ConnectionHelper.a(true); the SQLite-specific
			// entries below are added to it.
			keywords = Devart.Common.ConnectionHelper.a(true);
			// Hashtable.Add throws on a key already present under the table's comparer. Because
			// this runs in the static constructor, such an exception would leave the whole type
			// unusable, so check any new alias against the existing entries.
			keywords.Add("pooling", "pooling");
			keywords.Add("min pool size", "min pool size");
			keywords.Add("max pool size", "max pool size");
			keywords.Add("connection lifetime", "connection lifetime");
			keywords.Add("data source", "data source");
			// An alias maps to the same canonical value as its spaced form: "datasource=x" and
			// "data source=x" both end up in dataSource.
			keywords.Add("datasource", "data source");
			keywords.Add("connection timeout", "connection timeout");
			keywords.Add("connect timeout", "connection timeout");
			keywords.Add("default command timeout", "default command timeout");
			keywords.Add("busy timeout", "busy timeout");
			keywords.Add("busytimeout", "busy timeout");
			keywords.Add("version", "version");
			keywords.Add("utf16", "utf16");
			keywords.Add("binary guid", "binary guid");
			keywords.Add("binaryguid", "binary guid");
			keywords.Add("autovacuum", "autovacuum");
			keywords.Add("cache size", "cache size");
			keywords.Add("case sensitive like", "case sensitive like");
			keywords.Add("count changes", "count changes");
			keywords.Add("full column names", "full column names");
			keywords.Add("full fsync", "full fsync");
			keywords.Add("legacy file format", "legacy file format");
			keywords.Add("locking", "locking");
			keywords.Add("page size", "page size");
			keywords.Add("max page count", "max page count");
			keywords.Add("read uncommitted", "read uncommitted");
			keywords.Add("short column names", "short column names");
			// "sync mode" and "synchronous" both feed the synchronous field through its canonical
			// key "synchronous".
			keywords.Add("sync mode", "synchronous");
			keywords.Add("synchronous", "synchronous");
			keywords.Add("temp store", "temp store");
			keywords.Add("temp store directory", "temp store directory");
			keywords.Add("dateTime format", "dateTime format");
			keywords.Add("failifmissing", "failifmissing");
			// "ReadOnly" and "Read Only" are separate keys that share the canonical value
			// "ReadOnly", the key the constructor reads.
			keywords.Add("ReadOnly", "ReadOnly");
			keywords.Add("Read Only", "ReadOnly");
			keywords.Add("attach", "attach");
			keywords.Add("enableloadextension", "enable load extension");
			keywords.Add("enable load extension", "enable load extension");
			// Prefixed, joined and spaced variants all resolve to "encryption license key", so any
			// of them fills encryptionLicenseKey.
			keywords.Add("sqlitecrypt license key", "encryption license key");
			keywords.Add("sqlitecryptlicensekey", "encryption license key");
			keywords.Add("sqlitecrypt licensekey", "encryption license key");
			keywords.Add("encryption license key", "encryption license key");
			keywords.Add("encryptionlicensekey", "encryption license key");
			keywords.Add("encryption licensekey", "encryption license key");
			keywords.Add("sqlcipher license key", "encryption license key");
			keywords.Add("sqlcipherlicensekey", "encryption license key");
			keywords.Add("sqlcipher licensekey", "encryption license key");
			keywords.Add("loadextension", "load extension");
			keywords.Add("load extension", "load extension");
			keywords.Add("journal mode", "journal mode");
			keywords.Add("journalmode", "journal mode");
			keywords.Add("password", "password");
			keywords.Add("pwd", "password");
			keywords.Add("persist security info", "persist security info");
			keywords.Add("encryption", "encryption");
			keywords.Add("enlist", "enlist");
			keywords.Add("Transaction Scope Local", "Transaction Scope Local");
			keywords.Add("TransactionScopeLocal", "Transaction Scope Local");
			keywords.Add("validateconnection", "validate connection");
			keywords.Add("validate connection", "validate connection");
			keywords.Add("AutomaticIndex", "Automatic Index");
			keywords.Add("Automatic Index", "Automatic Index");
			keywords.Add("CheckpointFullFSync", "Checkpoint FullFSync");
			keywords.Add("Checkpoint FullFSync", "Checkpoint FullFSync");
			keywords.Add("Foreign Key Constraints", "Foreign Key Constraints");
			keywords.Add("ForeignKeyConstraints", "Foreign Key Constraints");
			keywords.Add("ForeignKey Constraints", "Foreign Key Constraints");
			keywords.Add("Ignore Check Constraints", "Ignore Check Constraints");
			keywords.Add("IgnoreCheckConstraints", "Ignore Check Constraints");
			keywords.Add("Recursive Triggers", "Recursive Triggers");
			keywords.Add("RecursiveTriggers", "Recursive Triggers");
			keywords.Add("Reverse Unordered Selects", "Reverse Unordered Selects");
			keywords.Add("ReverseUnorderedSelects", "Reverse Unordered Selects");
			keywords.Add("Secure Delete", "Secure Delete");
			keywords.Add("SecureDelete", "Secure Delete");
			keywords.Add("WritableSchema", "Writable Schema");
			keywords.Add("Writable Schema", "Writable Schema");
			keywords.Add("initialization command", "initialization command");
			keywords.Add("initializationcommand", "initializationcommand");
			keywords.Add("runoncecommand", "run once command");
			keywords.Add("run once command", "run once command");
			keywords.Add("CellSizeCheck", "Cell Size Check");
			keywords.Add("Cell Size Check", "Cell Size Check");
			keywords.Add("CacheSpill", "Cache Spill");
			keywords.Add("Cache Spill", "Cache Spill");
			keywords.Add("JournalSizeLimit", "Journal Size Limit");
			keywords.Add("Journal Size Limit", "Journal Size Limit");
			keywords.Add("Threads", "Threads");
			// Three spellings are registered for this option, differing only in where the spaces
			// fall.
			keywords.Add("WALAutoCheckpoint", "WAL Auto Checkpoint");
			keywords.Add("WAL AutoCheckpoint", "WAL Auto Checkpoint");
			keywords.Add("WAL Auto Checkpoint", "WAL Auto Checkpoint");
			keywords.Add("WALCheckpoint", "WAL Checkpoint");
			keywords.Add("WAL Checkpoint", "WAL Checkpoint");
		}
	
	#endregion
	
	#region Constructors
	
		/// <summary>
		/// Passes the raw string and the keyword table to the base with false. Each field is then
		/// read by canonical key with a default that applies when the key is absent. All reads
		/// finish before any range check runs.
		/// </summary>
		public SQLiteConnectionOptions(string connectionString) : base(connectionString, keywords, false)
		{
			pooling = base.a("pooling", true);
			minPoolSize = base.a("min pool size", 0);
			maxPoolSize = base.a("max pool size", 100);
			connectionLifetime = base.a("connection lifetime", 0);
			connectionTimeout = base.a("connection timeout", 15);
			defaultCommandTimeout = base.a("default command timeout", 30);
			busyTimeout = base.a("busy timeout", 0);
			version = base.a("version", 3);
			utf16 = base.a("utf16", false);
			binaryGuid = base.a("binary guid", true);
			dataSource = this.b("data source", "");
			// The type of the default value picks which ReadOption overload runs; here
			// AutoVacuumMode selects the autovacuum conversion.
			autoVacuum = this.ReadOption("autovacuum", Devart.Data.SQLite.AutoVacuumMode.None);
			cacheSize = base.a("cache size", 2000);
			caseSensitiveLike = base.a("case sensitive like", false);
			countChanges = base.a("count changes", true);
			fullColumnNames = base.a("full column names", false);
			fullFsync = base.a("full fsync", false);
			legacyFileFormat = base.a("legacy file format", true);
			locking = this.ReadOption("locking", Devart.Data.SQLite.LockingMode.Normal);
			pageSize = base.a("page size", 1024);
			maxPageCount = base.a("max page count", 0);
			readUncommitted = base.a("read uncommitted", false);
			shortColumnNames = base.a("short column names", false);
			synchronous = this.ReadOption("synchronous", Devart.Data.SQLite.SynchronizationMode.Normal);
			tempStore = this.ReadOption("temp store", Devart.Data.SQLite.TempStoreMode.Default);
			tempStoreDirectory = this.b("temp store directory", "");
			dateTimeFormat = this.ReadOption("dateTime format", Devart.Data.SQLite.SQLiteDateFormats.ISO8601);
			// The default is true here, unlike most boolean options in this constructor, which
			// default to false.
			failIfMissing = base.a("failifmissing", true);
			readOnly = base.a("ReadOnly", false);
			attach = this.b("attach", "");
			enableLoadExtension = base.a("enable load extension", false);
			loadExtension = this.b("load extension", "");
			journalMode = this.ReadOption("journal mode", Devart.Data.SQLite.JournalMode.Default);
			persistSecurityInfo = base.a("persist security info", false);
			password = this.b("password", "");
			encryption = this.ReadOption("encryption", Devart.Data.SQLite.EncryptionMode.None);
			encryptionLicenseKey = this.b("encryption license key", "");
			enlist = base.a("enlist", true);
			transactionScopeLocal = base.a("Transaction Scope Local", false);
			validateConnection = base.a("validate connection", false);
			automaticIndex = base.a("Automatic Index", true);
			checkpointFullFSync = base.a("Checkpoint FullFSync", false);
			foreignKeyConstraints = this.ReadOption("Foreign Key Constraints", Devart.Data.SQLite.SQLiteForeignKeyConstraints.Default);
			ignoreCheckConstraints = base.a("Ignore Check Constraints", false);
			recursiveTriggers = base.a("Recursive Triggers", false);
			reverseUnorderedSelects = base.a("Reverse Unordered Selects", false);
			secureDelete = this.ReadOption("Secure Delete", Devart.Data.SQLite.SQLiteSecureDelete.Default);
			writableSchema = base.a("Writable Schema", false);
			cellSizeCheck = base.a("Cell Size Check", false);
			this.cacheSpill = base.a("Cache Spill", true);
			// -1 is the default for this limit. The constructor places no bound on it.
			this.journalSizeLimit = base.a("Journal Size Limit", -1);
			this.threads = base.a("Threads", 0);
			this.walAutoCheckpoint = base.a("WAL Auto Checkpoint", 100);
	
	
			// The checks run in this order, and the first failing one throws ArgumentException,
			// using ErrorMessages.a's result for the message.
			if (!(connectionTimeout >= 0))
				throw new System.ArgumentException(ErrorMessages.a("InvalidConnectionOptionValue", (object)"connection timeout"));
			if (!(defaultCommandTimeout >= 0))
				throw new System.ArgumentException(ErrorMessages.a("InvalidConnectionOptionValue", (object)"default command timeout"));
			if (!(busyTimeout >= 0))
				throw new System.ArgumentException(ErrorMessages.a("InvalidConnectionOptionValue", (object)"busy timeout"));
			if (!(connectionLifetime >= 0))
				throw new System.ArgumentException(ErrorMessages.a("InvalidConnectionOptionValue", (object)"connection lifetime"));
			// At least one pooled connection is required even when pooling is false, because this
			// check does not look at pooling.
			if (!(maxPoolSize >= 1))
				throw new System.ArgumentException(ErrorMessages.a("InvalidConnectionOptionValue", (object)"max pool size"));
			if (!(minPoolSize >= 0))
				throw new System.ArgumentException(ErrorMessages.a("InvalidConnectionOptionValue", (object)"min pool size"));
			// Runs after the single-value checks. With "min pool size=10;max pool size=5", both
			// pass alone (10 >= 0, 5 >= 1), then this check fails because 5 < 10 and throws with
			// the "InvalidMinMaxPoolSizeValues" key.
			if (!(maxPoolSize >= minPoolSize))
				throw new System.ArgumentException(ErrorMessages.a("InvalidMinMaxPoolSizeValues"));
			// Any value other than 3, such as "version=2", throws here.
			if (!(version == 3))
				throw new System.ArgumentException(ErrorMessages.a("InvalidConnectionOptionValue", (object)"version"));
			if (!(cacheSize >= 0))
				throw new System.ArgumentException(ErrorMessages.a("InvalidConnectionOptionValue", (object)"cache size"));
			if (!(pageSize >= 0))
				throw new System.ArgumentException(ErrorMessages.a("InvalidConnectionOptionValue", (object)"page size"));
			if (!(maxPageCount >= 0))
				throw new System.ArgumentException(ErrorMessages.a("InvalidConnectionOptionValue", (object)"max page count"));
		}
	
		/// <summary>
		/// Copies every field from source, paired with base(source) for the base-class state. Used
		/// by bkv so that work on the copy leaves this instance untouched.
		/// </summary>
		public SQLiteConnectionOptions(SQLiteConnectionOptions source) : base(source)
		{
			pooling = source.pooling;
			minPoolSize = source.minPoolSize;
			maxPoolSize = source.maxPoolSize;
			connectionLifetime = source.connectionLifetime;
			connectionTimeout = source.connectionTimeout;
			defaultCommandTimeout = source.defaultCommandTimeout;
			busyTimeout = source.busyTimeout;
			version = source.version;
			utf16 = source.utf16;
			binaryGuid = source.binaryGuid;
			dataSource = source.dataSource;
			autoVacuum = source.autoVacuum;
			cacheSize = source.cacheSize;
			caseSensitiveLike = source.caseSensitiveLike;
			countChanges = source.countChanges;
			fullColumnNames = source.fullColumnNames;
			fullFsync = source.fullFsync;
			legacyFileFormat = source.legacyFileFormat;
			locking = source.locking;
			pageSize = source.pageSize;
			maxPageCount = source.maxPageCount;
			readUncommitted = source.readUncommitted;
			shortColumnNames = source.shortColumnNames;
			synchronous = source.synchronous;
			tempStore = source.tempStore;
			tempStoreDirectory = source.tempStoreDirectory;
			dateTimeFormat = source.dateTimeFormat;
			failIfMissing = source.failIfMissing;
			readOnly = source.readOnly;
			attach = source.attach;
			enableLoadExtension = source.enableLoadExtension;
			loadExtension = source.loadExtension;
			journalMode = source.journalMode;
			persistSecurityInfo = source.persistSecurityInfo;
			password = source.password;
			// GetEncryption returns source.encryption directly, so this matches the plain field
			// copies around it.
			encryption = source.GetEncryption();
			encryptionLicenseKey = source.encryptionLicenseKey;
			enlist = source.enlist;
			transactionScopeLocal = source.transactionScopeLocal;
			validateConnection = source.validateConnection;
			automaticIndex = source.automaticIndex;
			checkpointFullFSync = source.checkpointFullFSync;
			foreignKeyConstraints = source.foreignKeyConstraints;
			ignoreCheckConstraints = source.ignoreCheckConstraints;
			recursiveTriggers = source.recursiveTriggers;
			reverseUnorderedSelects = source.reverseUnorderedSelects;
			secureDelete = source.secureDelete;
			writableSchema = source.writableSchema;
			cellSizeCheck = source.cellSizeCheck;
			this.cacheSpill = source.cacheSpill;
			this.journalSizeLimit = source.journalSizeLimit;
			this.threads = source.threads;
			this.walAutoCheckpoint = source.walAutoCheckpoint;
		}
	
	#endregion
	
	#region Private methods
	
		/// <summary>
		/// Turns the default enum into its string form with the builder's EncryptionModeToString
		/// and hands it to b with the key. The string b returns goes through
		/// ConvertToEncryptionMode. Every ReadOption overload below follows this same round trip
		/// through the builder's to-string and from-string pair for its enum.
		/// </summary>
		private EncryptionMode ReadOption(string key, EncryptionMode defaultValue)
		{
			return Devart.Data.SQLite.SQLiteConnectionStringBuilder.ConvertToEncryptionMode(this.b(key, Devart.Data.SQLite.SQLiteConnectionStringBuilder.EncryptionModeToString(defaultValue)));
		}
	
		/// <summary>
		/// Same round trip as above, using the builder's SecureDelete conversions.
		/// </summary>
		private SQLiteSecureDelete ReadOption(string key, SQLiteSecureDelete defaultValue)
		{
			return Devart.Data.SQLite.SQLiteConnectionStringBuilder.ConvertToSecureDelete(this.b(key, Devart.Data.SQLite.SQLiteConnectionStringBuilder.SecureDeleteToString(defaultValue)));
		}
	
		/// <summary>
		/// Same round trip, using the ForeignKeyConstraints conversions.
		/// </summary>
		private SQLiteForeignKeyConstraints ReadOption(string key, SQLiteForeignKeyConstraints defaultValue)
		{
			return Devart.Data.SQLite.SQLiteConnectionStringBuilder.ConvertToForeignKeyConstraints(this.b(key, Devart.Data.SQLite.SQLiteConnectionStringBuilder.ForeignKeyConstraintsToString(defaultValue)));
		}
	
		/// <summary>
		/// Same round trip, using the JournalMode conversions.
		/// </summary>
		private JournalMode ReadOption(string key, JournalMode defaultValue)
		{
			return Devart.Data.SQLite.SQLiteConnectionStringBuilder.ConvertToJournalMode(this.b(key, Devart.Data.SQLite.SQLiteConnectionStringBuilder.JournalModeToString(defaultValue)));
		}
	
		/// <summary>
		/// Same round trip, using the SQLiteDateFormats conversions; the constructor passes ISO8601
		/// as the default.
		/// </summary>
		private SQLiteDateFormats ReadOption(string key, SQLiteDateFormats defaultValue)
		{
			return Devart.Data.SQLite.SQLiteConnectionStringBuilder.ConvertToSQLiteDateFormats(this.b(key, Devart.Data.SQLite.SQLiteConnectionStringBuilder.SQLiteDateFormatsToString(defaultValue)));
		}
	
		/// <summary>
		/// Same round trip, using the TempStoreMode conversions.
		/// </summary>
		private TempStoreMode ReadOption(string key, TempStoreMode defaultValue)
		{
			return Devart.Data.SQLite.SQLiteConnectionStringBuilder.ConvertToTempStoreMode(this.b(key, Devart.Data.SQLite.SQLiteConnectionStringBuilder.TempStoreModeToString(defaultValue)));
		}
	
		/// <summary>
		/// Same round trip, using the SynchronizationMode conversions; fed by both "sync mode" and
		/// "synchronous".
		/// </summary>
		private Devart.Data.SQLite.SynchronizationMode ReadOption(string key, Devart.Data.SQLite.SynchronizationMode defaultValue)
		{
			return Devart.Data.SQLite.SQLiteConnectionStringBuilder.ConvertToSynchronizationMode(this.b(key, Devart.Data.SQLite.SQLiteConnectionStringBuilder.SynchronizationModeToString(defaultValue)));
		}
	
		/// <summary>
		/// Same round trip, using the LockingMode conversions.
		/// </summary>
		private LockingMode ReadOption(string key, LockingMode defaultValue)
		{
			return Devart.Data.SQLite.SQLiteConnectionStringBuilder.ConvertToLockingMode(this.b(key, Devart.Data.SQLite.SQLiteConnectionStringBuilder.LockingModeToString(defaultValue)));
		}
	
		/// <summary>
		/// Same round trip, using the AutoVacuumMode conversions.
		/// </summary>
		private AutoVacuumMode ReadOption(string key, AutoVacuumMode defaultValue)
		{
			return Devart.Data.SQLite.SQLiteConnectionStringBuilder.ConvertToAutoVacuumMode(this.b(key, Devart.Data.SQLite.SQLiteConnectionStringBuilder.AutoVacuumModeToString(defaultValue)));
		}
		
		/// <summary>
		/// Returns false for null or any object that is not a SQLiteConnectionOptions. Otherwise
		/// base.Equals must hold and then every field must match.
		/// </summary>
		public override bool Equals(object obj)
		{
			var co = obj as SQLiteConnectionOptions;
			if (co == null)
				return false;
	
			// The && chain stops at the first difference. dataSource and tempStoreDirectory ignore
			// case, so "C:\Db.sqlite" equals "c:\DB.SQLITE". Password, attach, loadExtension and
			// encryptionLicenseKey use exact string ==, so "Abc" and "abc" differ.
			return base.Equals(obj) && pooling == co.pooling && minPoolSize == co.minPoolSize && maxPoolSize == co.maxPoolSize && connectionLifetime == co.connectionLifetime && connectionTimeout == co.connectionTimeout && defaultCommandTimeout == co.defaultCommandTimeout && busyTimeout == co.busyTimeout
				&& version == co.version && utf16 == co.utf16 && binaryGuid == co.binaryGuid && string.Compare(dataSource, co.dataSource, StringComparison.CurrentCultureIgnoreCase) == 0 && autoVacuum == co.autoVacuum
				&& cacheSize == co.cacheSize && caseSensitiveLike == co.caseSensitiveLike && countChanges == co.countChanges && fullColumnNames == co.fullColumnNames && fullFsync == co.fullFsync && legacyFileFormat == co.legacyFileFormat && locking == co.locking && pageSize == co.pageSize
				&& maxPageCount == co.maxPageCount && readUncommitted == co.readUncommitted && shortColumnNames == co.shortColumnNames && synchronous == co.synchronous && tempStore == co.tempStore && string.Compare(tempStoreDirectory, co.tempStoreDirectory, StringComparison.CurrentCultureIgnoreCase) == 0
				&& failIfMissing == co.failIfMissing && readOnly == co.readOnly && attach == co.attach && enableLoadExtension == co.enableLoadExtension && loadExtension == co.loadExtension && journalMode == co.journalMode && password == co.password && persistSecurityInfo == co.persistSecurityInfo
				&& encryption == co.encryption && encryptionLicenseKey == co.encryptionLicenseKey && enlist == co.enlist && transactionScopeLocal == co.transactionScopeLocal && dateTimeFormat == co.dateTimeFormat && validateConnection == co.validateConnection && automaticIndex == co.automaticIndex && checkpointFullFSync == co.checkpointFullFSync
				&& foreignKeyConstraints == co.foreignKeyConstraints && ignoreCheckConstraints == co.ignoreCheckConstraints && recursiveTriggers == co.recursiveTriggers && reverseUnorderedSelects == co.reverseUnorderedSelects && secureDelete == co.secureDelete && writableSchema == co.writableSchema && cellSizeCheck == co.cellSizeCheck && cacheSpill == co.cacheSpill
				&& journalSizeLimit == co.journalSizeLimit && threads == co.threads && walAutoCheckpoint == co.walAutoCheckpoint;
		}
	
		/// <summary>
		/// With hideSecrets false it returns base.ToString() unchanged. With it true, it works only
		/// on a new instance.
		/// </summary>
		public override string bkv(bool hideSecrets)
		{
			if (hideSecrets)
			{
				// Built with the copy constructor, so the c calls below act on the copy and not on
				// this instance.
				SQLiteConnectionOptions co = new SQLiteConnectionOptions(this);
				// The "Password" step is skipped whenever a6() returns true.
				if (!a6())
					co.c("Password");
				// The result is whatever c returns for "encryption license key" on the copy. It
				// runs on every hideSecrets call, whatever a6() returned.
				return co.c("encryption license key");
			}
			else
				return base.ToString();
		}
	
		/// <summary>
		/// Uses only the base hash, so none of the fields compared in Equals feed into it.
		/// </summary>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	
	#endregion Methods
	
	#region Properties
	
		/// <summary>
		/// Plain getters; each returns its field as the constructors left it, with no conversion or
		/// check.
		/// </summary>
		public int GetMinPoolSize() { return minPoolSize; }
	
		public int GetMaxPoolSize() { return maxPoolSize; }
	
		public bool GetPooling() { return pooling; }
	
		public int GetConnectionLifetime() { return connectionLifetime; }
	
		public int GetConnectionTimeout() { return connectionTimeout; }
	
		public int GetVersion() { return version; }
	
		public bool GetUtf16() { return utf16; }
	
		public bool GetFailIfMissing() { return failIfMissing; }
	
		public bool GetReadOnly() { return readOnly; }
	
		public bool GetBinaryGuid() { return binaryGuid; }
	
		/// <summary>
		/// Returns an empty string, not null, when the connection string has no data source.
		/// </summary>
		public string GetDataSource() { return dataSource; }
	
		public AutoVacuumMode GetAutoVacuum() { return autoVacuum; }
	
		public int GetCacheSize() { return cacheSize; }
	
		public bool GetCaseSensitiveLike() { return caseSensitiveLike; }
	
		public bool GetCountChanges() { return countChanges; }
	
		public bool GetFullColumnNames() { return fullColumnNames; }
	
		public bool GetFullFsync() { return fullFsync; }
	
		public bool GetLegacyFileFormat() { return legacyFileFormat; }
	
		public LockingMode GetLocking() { return locking; }
	
		public int GetPageSize() { return pageSize; }
	
		public int GetMaxPageCount() { return maxPageCount; }
	
		public bool GetReadUncommitted() { return readUncommitted; }
	
		public bool GetShortColumnNames() { return shortColumnNames; }
	
		public SynchronizationMode GetSynchronous() { return synchronous; }
	
		public TempStoreMode GetTempStore() { return tempStore; }
	
		public string GetTempStoreDirectory() { return tempStoreDirectory; }
	
		public SQLiteDateFormats GetDateTimeFormat() { return dateTimeFormat; }
	
		public string GetAttach() { return attach; }
	
		public bool GetEnableLoadExtension() { return enableLoadExtension; }
	
		public string GetEncryptionLicenseKey() { return encryptionLicenseKey; }
	
		public string GetLoadExtension() { return loadExtension; }
	
		public JournalMode GetJournalMode() { return journalMode; }
	
		/// <summary>
		/// Returns the stored password as read by the constructor, whatever bkv does on its own
		/// copy.
		/// </summary>
		public string GetPassword() { return password; }
	
		public EncryptionMode GetEncryption() { return encryption; }
	
		/// <summary>
		/// These three overrides expose enlist (default true), transactionScopeLocal (default
		/// false) and validateConnection (default false) to the base class's members.
		/// </summary>
		public override bool bkw() { return enlist; }
	
		public override bool bkx() { return transactionScopeLocal; }
	
		public override bool bky() { return validateConnection; }
	
		public int GetDefaultCommandTimeout() { return defaultCommandTimeout; }
	
		public int GetBusyTimeout() { return busyTimeout; }
	
		public bool GetAutomaticIndex() { return automaticIndex; }
	
		public bool GetCheckpointFullFSync() { return checkpointFullFSync; }
	
		public SQLiteForeignKeyConstraints GetForeignKeyConstraints() { return foreignKeyConstraints; }
	
		public bool GetIgnoreCheckConstraints() { return ignoreCheckConstraints; }
	
		public bool GetRecursiveTriggers() { return recursiveTriggers; }
	
		public bool GetReverseUnorderedSelects() { return reverseUnorderedSelects; }
	
		public SQLiteSecureDelete GetSecureDelete() { return secureDelete; }
	
		public bool GetWritableSchema() { return writableSchema; }
	
		public bool GetCellSizeCheck() { return cellSizeCheck; }
	
		public bool GetCacheSpill() { return cacheSpill; }
	
		/// <summary>
		/// May return -1, the default when "Journal Size Limit" is absent, since the constructor
		/// does not range-check it.
		/// </summary>
		public int GetJournalSizeLimit() { return journalSizeLimit; }
	
		public int GetThreads() { return threads; }
	
		/// <summary>
		/// Defaults to 100 when none of the three "WAL Auto Checkpoint" spellings is given.
		/// </summary>
		public int GetWalAutoCheckpoint() { return walAutoCheckpoint; }
	
		#endregion
	}
}
