/*
 * Collects the string keys that name properties of script objects, grouped by blank lines into
 * sets of related options. Each key is a public const string, so the compiler copies its value
 * into every place that uses it, and a changed value reaches other assemblies only after they are
 * rebuilt. Nearly every value is the same text as its constant's name, so the name can also serve
 * as the stored text. ReadOnly, CheckPolicy and CheckExpiration are the exceptions and are noted
 * where they appear.
 */
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.ScriptSupport
{
  /// <summary>
  /// Holds only constants, so no instance is needed to read them; refer to them as
  /// ScriptObjectProperty.Name.
  /// </summary>
  internal class ScriptObjectProperty
  {
    /// <summary>
    /// Keys named after principal and login settings: schema, login, certificate, asymmetric key,
    /// language, password and SID. The Password entry is only the key text and holds no password
    /// value.
    /// </summary>
    public const string SetType = "SetType";
    public const string DefaultSchemaName = "DefaultSchemaName";
    public const string LoginName = "LoginName";
    public const string CertificateName = "CertificateName";
    public const string AsymmetricKey = "AsymmetricKey";
    public const string DefaultLanguage = "DefaultLanguage";
    public const string Password = "Password";
    public const string SID = "SID";
    public const string AllowEncryptedValueModifications = "AllowEncryptedValueModifications";

    /// <summary>
    /// Keys named after sequence options: start, increment, bounds, and the cache and cycle flags.
    /// Cache and IsCached are separate keys, so a cache size and a cache on/off flag are stored
    /// under different names.
    /// </summary>
    public const string StartWith = "StartWith";
    public const string IncrementBy = "IncrementBy";
    public const string MaxValue = "MaxValue";
    public const string MinValue = "MinValue";
    public const string Cache = "Cache";
    public const string IsCached = "IsCached";
    public const string IsCycle = "IsCycle";

    /// <summary>
    /// Column-level keys: computed, identity, nullability, collation, sparse and filestream flags,
    /// masking, encryption and external file format options. IsIdentity and IdentityParameters are
    /// separate keys, as are EncryptionType and ColumnEncryptionKey, so each member of a pair is
    /// set on its own.
    /// </summary>
    public const string IsComputed = "IsComputed";
    public const string IsRowguidcol = "IsRowguidcol";
    public const string IsNotNull = "IsNotNull";
    public const string DefaultValue = "DefaultValue";
    public const string IsIdentity = "IsIdentity";
    public const string IdentityParameters = "IdentityParameters";
    public const string Collate = "Collate";
    public const string XmlColumnSet = "XmlColumnSet";
    public const string IsPersisted = "IsPersisted";
    public const string IsFilestream = "IsFilestream";
    public const string IsSparse = "IsSparse";
    public const string Column = "Column";
    public const string WithValues = "WithValues";
    public const string GeneratedAlways = "GeneratedAlways";
    public const string Masked = "Masked";
    public const string EncryptionType = "EncryptionType";
    public const string ColumnEncryptionKey = "ColumnEncryptionKey";
    public const string FormatType = "FormatType";
    public const string SerdeMethod = "SerdeMethod";
    public const string DataCompression = "DataCompression";
    public const string FieldTerminator = "FieldTerminator";
    public const string StringDelimiter = "StringDelimiter";
    public const string DateFormat = "DateFormat";
    public const string UseTypeDefault = "UseTypeDefault";
    public const string Encoding = "Encoding";
    public const string IsPrimary = "IsPrimary";
    public const string ForeignKeyAction = "ForeignKeyAction";

    /// <summary>
    /// Index keys: clustering, column lists, filegroup and fill factor, the options from PadIndex
    /// through DropExisting, filters, XML and spatial settings, and full-text settings from
    /// KeyIndex on. CheckOptions here differs by one letter from CheckOption in the view group, and
    /// the two are separate keys.
    /// </summary>
    public const string IsClustered = "IsClustered";
    public const string AddColumn = "AddColumn";
    public const string IndexColumns = "IndexColumns";
    public const string SetFilegroup = "SetFilegroup";
    public const string SetFillFactor = "SetFillFactor";
    public const string PadIndex = "PadIndex";
    public const string IgnoreDupKey = "IgnoreDupKey";
    public const string StatisticsNorecompute = "StatisticsNorecompute";
    public const string AllowRowLocks = "AllowRowLocks";
    public const string AllowPageLocks = "AllowPageLocks";
    public const string SortInTempDb = "SortInTempDb";
    public const string Online = "Online";
    public const string MaxDop = "MaxDop";
    public const string DropExisting = "DropExisting";
    public const string IncludeColumns = "IncludeColumns";
    public const string IsUnique = "IsUnique";
    public const string FilterPredicate = "FilterPredicate";
    public const string BucketCount = "BucketCount";
    public const string CheckOptions = "CheckOptions";
    public const string XmlIndexType = "XmlIndexType";
    public const string PrimaryIndex = "PrimaryIndex";
    public const string XmlNamespace = "XmlNamespace";
    public const string XmlNodePathItem = "XmlNodePathItem";
    public const string BoundingBox = "BoundingBox";
    public const string CellsPerObject = "CellsPerObject";
    public const string TesselationGridSchema = "TesselationGridSchema";
    public const string TesselationGrid = "TesselationGrid";
    public const string KeyIndex = "KeyIndex";
    public const string FulltextCatalog = "FulltextCatalog";
    public const string ChangeTracking = "ChangeTracking";
    public const string Stoplist = "Stoplist";
    public const string SearchPropertyList = "SearchPropertyList";

    /// <summary>
    /// Routine keys for procedure number and the replication, recompile and native compilation
    /// flags.
    /// </summary>
    public const string ProcNumber = "ProcNumber";
    public const string ForReplication = "ForReplication";
    public const string Recompile = "Recompile";
    public const string NativeCompilation = "NativeCompilation";
    public const string InPath = "InPath";
    public const string IsDefault = "IsDefault";

    /// <summary>
    /// Keys for stoplist accent sensitivity and source, partition range side, parameter type,
    /// expression items and functions.
    /// </summary>
    public const string AccentSensitivity = "AccentSensitivity";
    public const string SourceStoplist = "SourceStoplist";
    public const string RangeSide = "RangeSide";
    public const string ParameterType = "ParameterType";
    public const string ExpressionItem = "ExpressionItem";
    public const string Function = "Function";

    /// <summary>
    /// Function and parameter keys: null-input behavior, schema binding, function type, EXECUTE AS,
    /// encryption, external name, direction and the varying flag.
    /// </summary>
    public const string ApplyToAll = "ApplyToAll";
    public const string XmlData = "XmlData";
    public const string ReturnsNullOnNullInput = "ReturnsNullOnNullInput";
    public const string CalledOnNullInput = "CalledOnNullInput";
    public const string Schemabinding = "Schemabinding";
    public const string FunctionType = "FunctionType";
    public const string ExecuteAsClause = "ExecuteAsClause";
    public const string Encryption = "Encryption";
    public const string ExternalName = "ExternalName";
    public const string ParameterDirection = "ParameterDirection";
    public const string Varying = "Varying";
    /// <summary>
    /// The value here differs from the name: the stored text is "Readonly" with a lowercase o. A
    /// case-sensitive comparison with the literal text "ReadOnly" therefore does not match, so use
    /// the constant.
    /// </summary>
    public const string ReadOnly = "Readonly";


    /// <summary>
    /// Trigger keys: target, timing, the append flag, events, logon trigger and replication
    /// exclusion.
    /// </summary>
    public const string Target = "Target";
    public const string TriggerTime = "TriggerTime";
    public const string IsAppend = "IsAppend";
    public const string Event = "Event";
    public const string LogonTrigger = "LogonTrigger";
    public const string NotForReplication = "NotForReplication";

    /// <summary>
    /// Table storage keys. DataCompressionType is a separate key from DataCompression in the column
    /// group.
    /// </summary>
    public const string TextImageTableOption = "TextImageTableOption";
    public const string DataCompressionType = "DataCompressionType";
    public const string MemoryOptimization = "MemoryOptimization";
    public const string Durability = "Durability";

    /// <summary>
    /// FileTable and system-versioning keys, including history table, consistency check and
    /// retention period.
    /// </summary>
    public const string FileTable = "FileTable";
    public const string FiletableNamespace = "FiletableNamespace";
    public const string FileCollation = "FileCollation";
    public const string InitFileTableMembers = "InitFileTableMembers";
    public const string SystemVersioning = "SystemVersioning";
    public const string HistoryTable = "HistoryTable";
    public const string DataConsistencyCheck = "DataConsistencyCheck";
    public const string HistoryRetentionPeriod = "HistoryRetentionPeriod";

    /// <summary>
    /// Keys for external objects: location, data source, file format and the remote schema and
    /// object names.
    /// </summary>
    public const string IsExternal = "IsExternal";
    public const string Location = "Location";
    public const string DataSource = "DataSource";
    public const string FileFormat = "FileFormat";
    public const string SchemaName = "SchemaName";
    public const string ObjectName = "ObjectName";

    /// <summary>
    /// Further external table keys: distribution, reject limits, query text and connection string.
    /// </summary>
    public const string Distribution = "Distribution";
    public const string RejectType = "RejectType";
    public const string RejectValue = "RejectValue";
    public const string RejectSampleValue = "RejectSampleValue";
    public const string ExternalTableQuery = "ExternalTableQuery";
    public const string ConnectionString = "ConnectionString";

    /// <summary>
    /// Keys for batch size, view check option and metadata, and the filestream and storage options.
    /// CheckOption is the singular form and is distinct from the index key CheckOptions.
    /// </summary>
    public const string BatchSize = "BatchSize";
    public const string CheckOption = "CheckOption";
    public const string ViewMetadata = "ViewMetadata";
    public const string FileStreamOption = "FileStreamOption";
    public const string StorageOption = "StorageOption";

    /// <summary>
    /// Generic setter keys for owner name, expression and name.
    /// </summary>
    public const string SetOwnerName = "SetOwnerName";
    public const string SetExpression = "SetExpression";
    public const string SetName = "SetName";

    /// <summary>
    /// Key for the query text of a view.
    /// </summary>
    public const string ViewQuery = "ViewQuery";

    /// <summary>
    /// Statistics keys: the column list and the full-scan, sample and incremental options.
    /// </summary>
    public const string StatisticColumns = "StatisticColumns";
    public const string Fullscan = "Fullscan";
    public const string Sample = "Sample";
    public const string StatsStrim = "StatsStrim";
    public const string Incremental = "Incremental";

    /// <summary>
    /// Key for permission entries.
    /// </summary>
    public const string Permission = "Permission";

    /// <summary>
    /// Keys for assemblies, files, certificates and keys: sources and paths, private keys,
    /// provider, algorithm, creation disposition and key store. EncryptionPassword and
    /// DecryptionPassword are separate keys, and both differ from Password in the first group.
    /// </summary>
    public const string AssemblySource = "AssemblySource";
    public const string UncheckData = "UncheckData";
    public const string Visibility = "Visibility";
    public const string AddFile = "AddFile";
    public const string FilePath = "FilePath";
    public const string BinarySource = "BinarySource";
    public const string PrivateKeyPath = "PrivateKeyPath";
    public const string PrivateKeySource = "PrivateKeySource";
    public const string EncryptionPassword = "EncryptionPassword";
    public const string DecryptionPassword = "DecryptionPassword";
    public const string ForBeginDialog = "ForBeginDialog";
    public const string DateOption = "DateOption";
    public const string Provider = "Provider";
    public const string ProviderKeyName = "ProviderKeyName";
    public const string Algorithm = "Algorithm";
    public const string CreationDisposition = "CreationDisposition";
    public const string SymmetricKey = "SymmetricKey";
    public const string KeySource = "KeySource";
    public const string KeyPath = "KeyPath";
    public const string KeyStore = "KeyStore";

    /// <summary>
    /// Keys for identity values and column encryption key values, with their master key and
    /// encrypted value.
    /// </summary>
    public const string IdentityValue = "IdentityValue";
    public const string EncryptionKeyValue = "EncryptionKeyValue";
    public const string ColumnMasterKey = "ColumnMasterKey";
    public const string EncryptedValue = "EncryptedValue";

    /// <summary>
    /// Service Broker keys for queue status, activation, retention, readers and procedure,
    /// contracts, services, routes and priorities.
    /// </summary>
    public const string SentBy = "SentBy";
    public const string Status = "Status";
    public const string ActivationStatus = "ActivationStatus";
    public const string Retention = "Retention";
    public const string PoisonMessgeHandling = "PoisonMessgeHandling";
    public const string MaxQueueReaders = "MaxQueueReaders";
    public const string ProcedureName = "ProcedureName";
    public const string QueueName = "QueueName";
    public const string ContractName = "ContractName";
    public const string ServiceName = "ServiceName";
    public const string BrokerInstance = "BrokerInstance";
    public const string Lifetime = "Lifetime";
    public const string Address = "Address";
    public const string MirrorAddress = "MirrorAddress";
    public const string UserName = "UserName";
    public const string IsAnonymous = "IsAnonymous";
    public const string RemoteServiceName = "RemoteServiceName";
    public const string PriorityLevel = "PriorityLevel";
    public const string WithFanIn = "WithFanIn";
    public const string BrokerService = "BrokerService";

    /// <summary>
    /// Database setting keys such as containment, ownership chaining, trustworthy and the full-text
    /// and date defaults.
    /// </summary>
    public const string Containment = "Containment";
    public const string DbChaining = "DbChaining";
    public const string Trustworthy = "Trustworthy";
    public const string DefaultFulltextLanguage = "DefaultFulltextLanguage";
    public const string NestedTriggers = "NestedTriggers";
    public const string TransformNoiseWords = "TransformNoiseWords";
    public const string TwoDigitYearCutoff = "TwoDigitYearCutoff";

    /// <summary>
    /// Database creation keys: directory and non-transacted access, size limits, Azure edition and
    /// service objective, attach, broker and snapshot options.
    /// </summary>
    public const string DirectoryName = "DirectoryName";
    public const string NonTransactedAccess = "NonTransactedAccess";
    public const string MaxSize = "MaxSize";
    public const string AzureDatabaseMaxSize = "AzureDatabaseMaxSize";
    public const string Edition = "Edition";
    public const string ServiceObjective = "ServiceObjective";
    public const string IsAttach = "IsAttach";
    public const string AttachRebuildLog = "AttachRebuildLog";
    public const string EnableBroker = "EnableBroker";
    public const string NewBroker = "NewBroker";
    public const string ErrorBrokerConversations = "ErrorBrokerConversations";
    public const string IsSnapshot = "IsSnapshot";
    public const string CopyOf = "CopyOf";

    /// <summary>
    /// File and filegroup keys: type, file name, size and growth.
    /// </summary>
    public const string FileGroupType = "FileGroupType";
    public const string FileName = "FileName";
    public const string Size = "Size";
    public const string Filegrowth = "Filegrowth";

    /// <summary>
    /// Database option keys for automatic actions, change tracking, cursors, state, update and user
    /// access, durability, parameterization, recovery and page verification.
    /// </summary>
    public const string AutoClose = "AutoClose";
    public const string AutoShrink = "AutoShrink";
    public const string AutoUpdateStatistics = "AutoUpdateStatistics";
    public const string AutoUpdateStatisticsAsync = "AutoUpdateStatisticsAsync";
    public const string AutoCreateStatistics = "AutoCreateStatistics";
    public const string AutoCleanup = "AutoCleanup";
    public const string ChangeRetention = "ChangeRetention";
    public const string CursorCloseOnCommit = "CursorCloseOnCommit";
    public const string CursorDefault = "CursorDefault";
    public const string DateCorrelationOptimization = "DateCorrelationOptimization";
    public const string DatabaseState = "DatabaseState";
    public const string DatabaseUpdate = "DatabaseUpdate";
    public const string DatabaseUserAccess = "DatabaseUserAccess";
    public const string DelayedDurability = "DelayedDurability";
    public const string Parameterization = "Parameterization";
    public const string Recovery = "Recovery";
    public const string TornPageDetection = "TornPageDetection";
    public const string PageVerify = "PageVerify";

    /// <summary>
    /// Keys for recovery time and for broker settings. DisableBroker is a separate key from
    /// EnableBroker and NewBroker above.
    /// </summary>
    public const string TargetRecoveryTime = "TargetRecoveryTime";
    public const string DisableBroker = "DisableBroker";
    public const string HonorBrokerPriority = "HonorBrokerPriority";

    /// <summary>
    /// Snapshot isolation keys.
    /// </summary>
    public const string AllowSnapshotIsolation = "AllowSnapshotIsolation";
    public const string ReadCommittedSnapshot = "ReadCommittedSnapshot";
    public const string MemoryOptimizedElevateToSnapshot = "MemoryOptimizedElevateToSnapshot";

    /// <summary>
    /// Keys named after the ANSI and related SET options.
    /// </summary>
    public const string AnsiNullDefault = "AnsiNullDefault";
    public const string AnsiNulls = "AnsiNulls";
    public const string AnsiPadding = "AnsiPadding";
    public const string AnsiWarnings = "AnsiWarnings";
    public const string Arithabort = "Arithabort";
    public const string ConcatNullYieldsNull = "ConcatNullYieldsNull";
    public const string NumericRoundabort = "NumericRoundabort";
    public const string QuotedIdentifier = "QuotedIdentifier";
    public const string RecursiveTriggers = "RecursiveTriggers";

    /// <summary>
    /// Keys for compatibility level and the rollback and no-wait termination options.
    /// </summary>
    public const string CompatibilityLevel = "CompatibilityLevel";
    public const string RollbackAfter = "RollbackAfter";
    public const string RollbackImmediate = "RollbackImmediate";
    public const string NoWait = "NoWait";

    /// <summary>
    /// Database-scoped configuration and Query Store keys.
    /// </summary>
    public const string LegacyCardinalityEstimation = "LegacyCardinalityEstimation";
    public const string ParameterSniffing = "ParameterSniffing";
    public const string QueryOptimizerHotfixes = "QueryOptimizerHotfixes";
    public const string QueryStoreEnabled = "QueryStoreEnabled";
    public const string OperationMode = "OperationMode";
    public const string StaleQueryThreshold = "StaleQueryThreshold";
    public const string DataFlushInterval = "DataFlushInterval";
    public const string MaxStorageSize = "MaxStorageSize";
    public const string IntervalLength = "IntervalLength";
    public const string SizeBasedCleanup = "SizeBasedCleanup";
    public const string QueryCapture = "QueryCapture";
    public const string MaxPlansPerQuery = "MaxPlansPerQuery";

    /// <summary>
    /// Login keys. CheckPolicy and CheckExpiration are stored under the texts "IsCheckPolicy" and
    /// "IsCheckExpiration", not under their constant names.
    /// </summary>
    public const string PasswordProperties = "PasswordProperties";
    public const string DefaultDatabase = "DefaultDatabase";
    public const string CredentialName = "CredentialName";
    public const string CheckPolicy = "IsCheckPolicy";
    public const string CheckExpiration = "IsCheckExpiration";

    /// <summary>
    /// Keys for parameters, signatures, counters and validation type.
    /// </summary>
    public const string AddParameter = "AddParameter";
    public const string Signature  = "Signature";
    public const string IsCounter  = "IsCounter";
    public const string ValidationType = "ValidationType";

    /// <summary>
    /// Keys for permission state and grantee.
    /// </summary>
    public const string State = "State";
    public const string Grantee = "Grantee";

    /// <summary>
    /// Resource governor percentage and limit keys, followed by keys for external data sources,
    /// shard maps, job trackers and security policy clauses.
    /// </summary>
    public const string MinCpuPercent = "MinCpuPercent";
    public const string MaxCpuPercent = "MaxCpuPercent";
    public const string CapCpuPercent = "CapCpuPercent";
    public const string MinMemoryPercent = "MinMemoryPercent";
    public const string MaxMemoryPercent = "MaxMemoryPercent";
    public const string MinIopsPerVolume = "MinIopsPerVolume";
    public const string MaxIopsPerVolume = "MaxIopsPerVolume";
    public const string MaxProcesses = "MaxProcesses";
    public const string AffinityOptions = "AffinityOptions";
    public const string ResourceManagerLocation = "ResourceManagerLocation";
    public const string DataSourceType = "DataSourceType";
    public const string DatabaseName = "DatabaseName";
    public const string ShardMapName = "ShardMapName";
    public const string JobTrackerLocation = "JobTrackerLocation";
    public const string SecurityPolicyClause = "SecurityPolicyClause";
  }
}
