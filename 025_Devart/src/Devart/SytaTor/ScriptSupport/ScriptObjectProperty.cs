using System;

namespace Devart.SytaTor.ScriptSupport
{
	/// <summary>
	/// Contains scripting object property names. 
	/// </summary>
	/// <remarks>
	/// Public fields of this class contain strings. These strings represent property names 
	/// that can be used when scripting in Full Sql Scripting Mode.
	/// For each scripting object its own set of properties is used. 
	/// That is why all values of this class can be united into one set.
	/// </remarks>
	internal class ScriptObjectProperty
	{
		#region Common properties
		/// <summary>
		/// Specifies alter script type.
		/// </summary>
		/// <remarks>Enum 'SetType' used for script generation of this object type.</remarks>
		public const string SetType = "SetType";

		/// <summary>
		/// Name of the default schema for the user.
		/// </summary>
		public const string DefaultSchemaName = "DefaultSchemaName";
		#endregion

		#region User properties members
		/// <summary>
		/// Login for the user.
		/// </summary>
		public const string LoginName = "LoginName";

		/// <summary>
		/// Object identificator of the certificate that was created in the database.
		/// </summary>
		public const string CertificateName = "CertificateName";

		/// <summary>
		/// Object identificator of the asymmetric key that was created in the database.
		/// </summary>
		/// <seealso cref="CertificateName"/>
		public const string AsymmetricKey = "AsymmetricKey";

		/// <summary>
		/// Default language for the user.
		/// </summary>
		public const string DefaultLanguage = "DefaultLanguage";

		/// <summary>
		/// User password.
		/// </summary>
		public const string Password = "Password";

		/// <summary>
		/// SID for the specified user.
		/// </summary>
		public const string SID = "SID";
        #endregion

        #region Sequence Properties
        /// <summary>
        /// Specifies the beginning value for the sequence object.
        /// </summary>
        public const string StartWith = "StartWith";

        /// <summary>
        /// Specifies how much value the current value will be incremented by.
        /// </summary>
        public const string IncrementBy = "IncrementBy";

        /// <summary>
        /// Maximum value that the sequence can reach.
        /// </summary>
        public const string MaxValue = "MaxValue";

        /// <summary>
        /// Minimum value that the sequence can reach.
        /// </summary>
        public const string MinValue = "MinValue";

        /// <summary>
        /// A numeric value specifying the number of sequence values that are stored in memory.
        /// </summary>
        public const string Cache = "Cache";

        /// <summary>
        /// Gets or sets a value indicating whether a sequence object will cache sequential sequence numbers.
        /// </summary>
        public const string IsCached = "IsCached";

        /// <summary>
        /// Gets or sets a value that enables restarting the sequence object at its minimum value after reaching its maximum value; otherwise restarting at its maximum value when the minimum value is reached.
        /// </summary>
        public const string IsCycle = "IsCycle";
        #endregion

        #region Column Properties
        /// <summary>
        /// The column is a computed column.
        /// </summary>
        public const string IsComputed = "IsComputed";

        /// <summary>
        /// The column is a row global unique identifier column.
        /// </summary>
        public const string IsRowguidcol = "IsRowguidcol";

        /// <summary>
        /// Gets or sets a value indicating whether the column does or does not allow null values. 
        /// </summary>
        public const string IsNotNull = "IsNotNull";

        /// <summary>
        /// Gets or sets the expression that is use as default value of the column.
        /// </summary>
        public const string DefaultValue = "DefaultValue";

        /// <summary>
        /// Gets or sets a value indicating whether the column is an identity column.
        /// </summary>
        public const string IsIdentity = "IsIdentity";

        /// <summary>
        /// Gets or sets identity parameters.
        /// </summary>
        public const string IdentityParameters = "IdentityParameters";

        /// <summary>
        /// Gets or sets the collation rules to be applied to this column. 
        /// </summary>
        public const string Collate = "Collate";

        /// <summary>
        /// Gets or sets the XML schema name if the column is a sparse column set.
        /// </summary>
        public const string XmlColumnSet = "XmlColumnSet";

        /// <summary>
        /// Gets or sets a value indicating whether the Column is persisted.
        /// </summary>
        public const string IsPersisted = "IsPersisted";

        /// <summary>
        /// Gets or sets a value indicating whether this column is an FILESTREAM column.
        /// </summary>
        public const string IsFilestream = "IsFilestream";

        /// <summary>
        /// Gets or sets a value indicating whether the Column is sparse.
        /// </summary>
        public const string IsSparse = "IsSparse";

        /// <summary>
        /// Specifies column referenced by the foreign key.
        /// </summary>
        public const string Column = "Column";
        #endregion

        #region Constraint Properties
        /// <summary>
        /// Specifies whether to enable or disable existing foreign key constraints when adding a new constraint.
        /// This property is applicable only for Foreign Key constraints.
        /// </summary>
        public const string WithValues = "WithValues";

        /// <summary>
        /// The generated always property.
        /// </summary>
        public const string GeneratedAlways = "GeneratedAlways";

        /// <summary>
        /// Specified whether the constraint is a Primary Key constraint.
        /// This property is applicable only for Foreign Key constraints.
        /// </summary>
        public const string IsPrimary = "IsPrimary";
        #endregion

        #region Index Properties

        /// <summary>
        /// Specifies whether the index is clustered.
        /// This property is applicable only for Primary Key and Unique Key constraints.
        /// </summary>
        public const string IsClustered = "IsClustered";

        /// <summary>
        /// Property name for the action applied to a foreign key.
        /// </summary>
        public const string ForeignKeyAction = "ForeignKeyAction";
        /// <summary>Added column.</summary>
        public const string AddColumn = "AddColumn";
        /// <summary>
        /// Columns that the index is built on.
        /// </summary>
        public const string IndexColumns = "IndexColumns";
        /// <summary>
        /// Specifies the desired filegroup for the index
        /// </summary>
        public const string SetFilegroup = "SetFilegroup";
        /// <summary>
        /// Indicates how full the Database Engine should make the leaf level of each index page 
        /// during index creation or alteration
        /// </summary>
        public const string SetFillFactor = "SetFillFactor";
        /// <summary>
        /// Indicates whether the fill factor specified in FILLFACTOR is applied to the intermediate level pages of the index.
        /// </summary>
        public const string PadIndex = "PadIndex";
        /// <summary>
        /// Controls what error response is given when a user attempts to insert a duplicate 
        /// key value into a column that is part of a unique index
        /// </summary>
        public const string IgnoreDupKey = "IgnoreDupKey";
        /// <summary>
        /// Indicates that out-of-date index statistics are not automatically recomputed. 
        /// </summary>
        public const string StatisticsNorecompute = "StatisticsNorecompute";
        /// <summary>
        /// Whether row locks are allowed when the index is accessed.
        /// </summary>
        public const string AllowRowLocks = "AllowRowLocks";
        /// <summary>
        /// Whether page locks are allowed when the index is accessed.
        /// </summary>
        public const string AllowPageLocks = "AllowPageLocks";
        /// <summary>
        /// Whether intermediate sort results for the index build are stored in tempdb.
        /// </summary>
        public const string SortInTempDb = "SortInTempDb";
        /// <summary>
        /// Whether the index operation is performed online.
        /// </summary>
        public const string Online = "Online";
        /// <summary>
        /// Maximum degree of parallelism for the index operation.
        /// </summary>
        public const string MaxDop = "MaxDop";
        /// <summary>
        /// Whether an existing index with the same name is dropped and rebuilt.
        /// </summary>
        public const string DropExisting = "DropExisting";
        /// <summary>
        /// Nonkey columns included at the leaf level of the index.
        /// </summary>
        public const string IncludeColumns = "IncludeColumns";
        /// <summary>
        /// Whether the index is unique.
        /// </summary>
        public const string IsUnique = "IsUnique";
        /// <summary>
        /// Predicate of a filtered index.
        /// </summary>
        public const string FilterPredicate = "FilterPredicate";

        /// <summary>
        /// Bucket count of a hash index.
        /// </summary>
        public const string BucketCount = "BucketCount";
        /// <summary>
        /// Property name for check options.
        /// </summary>
        public const string CheckOptions = "CheckOptions";
        /// <summary>
        /// Type of an XML index.
        /// </summary>
        public const string XmlIndexType = "XmlIndexType";
        /// <summary>
        /// Primary XML index that a secondary XML index is built on.
        /// </summary>
        public const string PrimaryIndex = "PrimaryIndex";
        /// <summary>
        /// Namespace used by an XML index.
        /// </summary>
        public const string XmlNamespace = "XmlNamespace";
        /// <summary>
        /// Path item of an XML index.
        /// </summary>
        public const string XmlNodePathItem = "XmlNodePathItem";
        /// <summary>
        /// Bounding box of a spatial index.
        /// </summary>
        public const string BoundingBox = "BoundingBox";
        /// <summary>
        /// Number of tessellation cells per object in a spatial index.
        /// </summary>
        public const string CellsPerObject = "CellsPerObject";
        /// <summary>
        /// Tessellation grid scheme of a spatial index; the name string keeps its spelling as
        /// stated, so lookups must use it unchanged.
        /// </summary>
        public const string TesselationGridSchema = "TesselationGridSchema";
        /// <summary>
        /// Tessellation grid of a spatial index.
        /// </summary>
        public const string TesselationGrid = "TesselationGrid";
        /// <summary>
        /// Unique key index used by a full-text index.
        /// </summary>
        public const string KeyIndex = "KeyIndex";
        /// <summary>
        /// Full-text catalog of a full-text index.
        /// </summary>
        public const string FulltextCatalog = "FulltextCatalog";
        /// <summary>
        /// Change tracking mode of a full-text index.
        /// </summary>
        public const string ChangeTracking = "ChangeTracking";
        /// <summary>
        /// Stoplist of a full-text index.
        /// </summary>
        public const string Stoplist = "Stoplist";
        /// <summary>
        /// Search property list of a full-text index.
        /// </summary>
        public const string SearchPropertyList = "SearchPropertyList";
        #endregion

        #region Procedure Properties
        /// <summary>
        /// Procedure number, as used for numbered procedures.
        /// </summary>
        public const string ProcNumber = "ProcNumber";
        /// <summary>
        /// Whether the procedure is created for replication.
        /// </summary>
        public const string ForReplication = "ForReplication";
        /// <summary>
        /// Whether the routine is recompiled on each execution.
        /// </summary>
        public const string Recompile = "Recompile";
        /// <summary>
        /// Whether the routine is natively compiled.
        /// </summary>
        public const string NativeCompilation = "NativeCompilation";

		#endregion

		#region Schema Properties
		/// <summary>
		/// Property name for visibility of a schema object.
		/// </summary>
		public const string Visibility = "Visibility";

		/// <summary>
		/// Account name to transfer th object to the specified schema.
		/// </summary>
		public const string InPath = "InPath";
		#endregion

		#region Stoplist Properties
		/// <summary>
		/// Determines whether a full-text stoplist is to be the database owner's default stoplist. 
		/// </summary>
		public const string IsDefault = "IsDefault";
		#endregion

		#region Stoplist Properties
		/// <summary>
		/// Indicates whether to take accents into account when full-text compares noise words. 
		/// </summary>
		public const string AccentSensitivity = "AccentSensitivity";

		/// <summary>
		/// The stoplist from which words will be copied. Empty string if FROM SYSTEM STOPLIST is specified.
		/// </summary>
		public const string SourceStoplist = "SourceStoplist";
		#endregion

		#region Function Properties
		/// <summary>
		/// Property name for the range side of a function.
		/// </summary>
		public const string RangeSide = "RangeSide";
		#endregion

		/// <summary>
		/// Property name for a parameter type.
		/// </summary>
		public const string ParameterType = "ParameterType";
		/// <summary>
		/// Property name for an expression item.
		/// </summary>
		public const string ExpressionItem = "ExpressionItem";
		/// <summary>
		/// Property name for a function.
		/// </summary>
		public const string Function = "Function";
		/// <summary>
		/// Property name for applying a setting to all items.
		/// </summary>
		public const string ApplyToAll = "ApplyToAll";

		#region Schema Collection specific
		/// <summary>
		/// XML data of an XML schema collection.
		/// </summary>
		public const string XmlData = "XmlData";
		#endregion

		#region Generic Routine Specific
		#region Function specific
		/// <summary>
		/// Function returns NULL when given NULL input.
		/// </summary>
		public const string ReturnsNullOnNullInput = "ReturnsNullOnNullInput";
		/// <summary>
		/// Function is called even when given NULL input.
		/// </summary>
		public const string CalledOnNullInput = "CalledOnNullInput";
		#endregion

		/// <summary>
		/// Whether the routine is bound to the schema of the objects it references.
		/// </summary>
		public const string Schemabinding = "Schemabinding";
		/// <summary>
		/// EXECUTE AS clause of the routine.
		/// </summary>
		public const string ExecuteAsClause = "ExecuteAsClause";
		/// <summary>
		/// Whether the routine text is encrypted.
		/// </summary>
		public const string Encryption = "Encryption";
		#endregion

		#region External Routine
		/// <summary>
		/// Specified the name of method in the .NET Framework assembly referenced by a CLR-based function.
		/// </summary>
		public const string ExternalName = "ExternalName";
		#endregion

		#region Parameter Properties
		/// <summary>
		/// Specifies whether the parameter is an input or output parameter.
		/// </summary>
		public const string ParameterDirection = "ParameterDirection";
		/// <summary>
		/// Specified whether the referenced cursor for that parameter is a VARYING cursor.
		/// </summary>
		public const string Varying = "Varying";
		/// <summary>
		/// The name string is "Readonly", not "ReadOnly"; lookups must use it unchanged.
		/// </summary>
		public const string ReadOnly = "Readonly";
		#endregion

		#region Alter Table Specific
		/// <summary>
		/// Property name for a file added by ALTER.
		/// </summary>
		public const string AddFile = "AddFile";
		#endregion

		#region Assembly Specific
		/// <summary>
		/// File path of an assembly.
		/// </summary>
		public const string FilePath = "FilePath";
		#endregion

		#region EncryptionKey Specific
		/// <summary>
		/// Binary source of a key or certificate.
		/// </summary>
		public const string BinarySource = "BinarySource";
		/// <summary>
		/// Path to a private key file.
		/// </summary>
		public const string PrivateKeyPath = "PrivateKeyPath";
		/// <summary>
		/// Source of a private key.
		/// </summary>
		public const string PrivateKeySource = "PrivateKeySource";
		/// <summary>
		/// Password used to encrypt a key.
		/// </summary>
		public const string EncryptionPassword = "EncryptionPassword";
		/// <summary>
		/// Password used to decrypt a key.
		/// </summary>
		public const string DecryptionPassword = "DecryptionPassword";
		/// <summary>
		/// Whether the key is used for BEGIN DIALOG.
		/// </summary>
		public const string ForBeginDialog = "ForBeginDialog";
		/// <summary>
		/// Date option of a key or certificate.
		/// </summary>
		public const string DateOption = "DateOption";
		/// <summary>
		/// Provider of a key.
		/// </summary>
		public const string Provider = "Provider";
		/// <summary>
		/// Algorithm of a key.
		/// </summary>
		public const string Algorithm = "Algorithm";
		/// <summary>
		/// Creation disposition of a key.
		/// </summary>
		public const string CreationDisposition = "CreationDisposition";
		/// <summary>
		/// Symmetric key property name.
		/// </summary>
		public const string SymmetricKey = "SymmetricKey";
		/// <summary>
		/// Source of a key.
		/// </summary>
		public const string KeySource = "KeySource";
		#endregion

		#region DdlTrigger specific
		/// <summary>
		/// Target of a DDL trigger.
		/// </summary>
		public const string Target = "Target";
		/// <summary>
		/// Firing time of a trigger.
		/// </summary>
		public const string TriggerTime = "TriggerTime";
		/// <summary>
		/// Whether the trigger is appended.
		/// </summary>
		public const string IsAppend = "IsAppend";
		/// <summary>
		/// Event a trigger fires on.
		/// </summary>
		public const string Event = "Event";
		#endregion

		#region Trigger
		/// <summary>
		/// Marks a logon trigger.
		/// </summary>
		public const string LogonTrigger = "LogonTrigger";
		#endregion

		#region ForReplication Common Part
		/// <summary>
		/// Indicates whether the trigger is created for replication.
		/// </summary>
		public const string NotForReplication = "NotForReplication";
		#endregion

		/// <summary>
		/// Text and image table option.
		/// </summary>
		public const string TextImageTableOption = "TextImageTableOption";

		/// <summary>
		/// Data compression type.
		/// </summary>
		public const string DataCompressionType = "DataCompressionType";

		#region Concrete Table Script Object
		/// <summary>
		/// Memory optimization of a table.
		/// </summary>
		public const string MemoryOptimization = "MemoryOptimization";
		/// <summary>
		/// Durability of a memory-optimized table.
		/// </summary>
		public const string Durability = "Durability";

		/// <summary>
		/// Marks a file table.
		/// </summary>
		public const string FileTable = "FileTable";
		/// <summary>
		/// Collation of file names in a file table.
		/// </summary>
		public const string FileCollation = "FileCollation";
		/// <summary>
		/// Initialization of file table members.
		/// </summary>
		public const string InitFileTableMembers = "InitFileTableMembers";

		/// <summary>
		/// System versioning of a table.
		/// </summary>
		public const string SystemVersioning = "SystemVersioning";
		/// <summary>
		/// History table of a system-versioned table.
		/// </summary>
		public const string HistoryTable = "HistoryTable";
		/// <summary>
		/// Data consistency check of system versioning.
		/// </summary>
		public const string DataConsistencyCheck = "DataConsistencyCheck";
		/// <summary>
		/// History retention period of system versioning.
		/// </summary>
		public const string HistoryRetentionPeriod = "HistoryRetentionPeriod";
		#endregion

		#region Concrete View Script Object
		#region Alter Properties
		/// <summary>
		/// Check option used when altering a view.
		/// </summary>
		public const string CheckOption = "CheckOption";
		#endregion
		#region Create Properties
		/// <summary>
		/// View metadata option used when creating a view.
		/// </summary>
		public const string ViewMetadata = "ViewMetadata";
		#endregion
		#endregion

        #region Filegroup

        /// <summary>
        /// File stream option of a filegroup.
        /// </summary>
        public const string FileStreamOption = "FileStreamOption";
        /// <summary>
        /// Storage option of a filegroup.
        /// </summary>
        public const string StorageOption = "StorageOption";
        #endregion

        /// <summary>
        /// Owner name to set.
        /// </summary>
        public const string SetOwnerName = "SetOwnerName";
		/// <summary>
		/// Expression to set.
		/// </summary>
		public const string SetExpression = "SetExpression";
		/// <summary>
		/// Name to set.
		/// </summary>
		public const string SetName = "SetName";

		#region View Specific
		/// <summary>
		/// Query text of a view.
		/// </summary>
		public const string ViewQuery = "ViewQuery";
		#endregion

		#region Statistics Specific

		/// <summary>
		/// Columns the statistics are built on.
		/// </summary>
		public const string StatisticColumns = "StatisticColumns";
		/// <summary>
		/// Statistics gathered by a full scan.
		/// </summary>
		public const string Fullscan = "Fullscan";
		/// <summary>
		/// Statistics gathered from a sample.
		/// </summary>
		public const string Sample = "Sample";
		/// <summary>
		/// Property name kept as spelled; lookups must use it unchanged.
		/// </summary>
		public const string StatsStrim = "StatsStrim";
		/// <summary>
		/// Whether the statistics are incremental.
		/// </summary>
		public const string Incremental = "Incremental";

		#endregion
		#region Synonym Specific
		/// <summary>
		/// Property name for an assembly source.
		/// </summary>
		public const string AssemblySource = "AssemblySource";

		#endregion

		#region Check Properties
		/// <summary>
		/// Whether existing data is not checked.
		/// </summary>
		public const string UncheckData = "UncheckData";
		#endregion

		#region Security Object Properties
		/// <summary>
		/// Specifies permission routine should be applied.
		/// </summary>
		public const string Permission = "Permission";
		#endregion

		/// <summary>
		/// Principal a permission is granted to.
		/// </summary>
		public const string Grantee = "Grantee";

		#region Credential properties
		/// <summary>
		/// Identity value of a credential.
		/// </summary>
		public const string IdentityValue = "IdentityValue";
		#endregion

        #region Cursor properties
        /// <summary>
        /// Whether cursors close on commit.
        /// </summary>
        public const string CursorCloseOnCommit = "CursorCloseOnCommit";
        /// <summary>
        /// Default cursor scope.
        /// </summary>
        public const string CursorDefault = "CursorDefault";
        #endregion

        #region Server Credential specific
        /// <summary>
        /// Provider key name of a server credential.
        /// </summary>
        public const string ProviderKeyName = "ProviderKeyName";
        #endregion

        #region Database Properties

        /// <summary>
        /// Database AUTO_CLOSE option; this region lists database options by option name.
        /// </summary>
        public const string AutoClose = "AutoClose";
        public const string AutoShrink = "AutoShrink";
        public const string AutoUpdateStatistics = "AutoUpdateStatistics";
        public const string AutoUpdateStatisticsAsync = "AutoUpdateStatisticsAsync";
        public const string AutoCreateStatistics = "AutoCreateStatistics";
        public const string AutoCleanup = "AutoCleanup";
        public const string ChangeRetention = "ChangeRetention";
        public const string DateCorrelationOptimization = "DateCorrelationOptimization";
        public const string DatabaseState = "DatabaseState";
        public const string DatabaseUpdate = "DatabaseUpdate";
        public const string DatabaseUserAccess = "DatabaseUserAccess";
        public const string DelayedDurability = "DelayedDurability";
        public const string Parameterization = "Parameterization";
        public const string Recovery = "Recovery";
        public const string TornPageDetection = "TornPageDetection";
        public const string PageVerify = "PageVerify";
        public const string TargetRecoveryTime = "TargetRecoveryTime";
        public const string DisableBroker  = "DisableBroker";
        public const string HonorBrokerPriority  = "HonorBrokerPriority";
        public const string AllowSnapshotIsolation = "AllowSnapshotIsolation";
        public const string ReadCommittedSnapshot  = "ReadCommittedSnapshot";
        public const string MemoryOptimizedElevateToSnapshot = "MemoryOptimizedElevateToSnapshot";
        public const string AnsiNullDefault = "AnsiNullDefault";
        public const string AnsiNulls = "AnsiNulls";
        public const string AnsiPadding = "AnsiPadding";
        public const string AnsiWarnings  = "AnsiWarnings";
        public const string Arithabort  = "Arithabort";
        public const string ConcatNullYieldsNull  = "ConcatNullYieldsNull";
        public const string NumericRoundabort  = "NumericRoundabort";
        public const string QuotedIdentifier  = "QuotedIdentifier";
        public const string RecursiveTriggers = "RecursiveTriggers";
        public const string CompatibilityLevel = "CompatibilityLevel";
        public const string RollbackAfter = "RollbackAfter";
        public const string RollbackImmediate = "RollbackImmediate";
        public const string NoWait = "NoWait";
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

        #endregion

        #region Login Options
        /// <summary>
        /// Password properties of a login.
        /// </summary>
        public const string PasswordProperties = "PasswordProperties";
        /// <summary>
        /// Default database of a login.
        /// </summary>
        public const string DefaultDatabase = "DefaultDatabase";
        /// <summary>
        /// Credential name of a login.
        /// </summary>
        public const string CredentialName = "CredentialName";
        /// <summary>
        /// The name string differs from the field name ("IsCheckPolicy"); lookups use the string.
        /// </summary>
        public const string CheckPolicy = "IsCheckPolicy";
        /// <summary>
        /// The name string differs from the field name ("IsCheckExpiration"); lookups use the
        /// string.
        /// </summary>
        public const string CheckExpiration = "IsCheckExpiration";
        #endregion
        #region Database Scope Credential specific
		/// <summary>
		/// Property name for a counter flag.
		/// </summary>
		public const string IsCounter = "IsCounter";
        #endregion

        #region function specific
        /// <summary>
        /// Property name for a validation type.
        /// </summary>
        public const string ValidationType = "ValidationType";
        #endregion
		#region alter signature
		/// <summary>
		/// State set by an alter statement.
		/// </summary>
		public const string State = "State";
		#endregion

		#region create signature
		/// <summary>
		/// Parameter added to a signature.
		/// </summary>
		public const string AddParameter = "AddParameter";
		/// <summary>
		/// Signature property name.
		/// </summary>
		public const string Signature = "Signature";
		#endregion
		#region with brokerinstance
		/// <summary>
		/// Broker instance property name.
		/// </summary>
		public const string BrokerInstance = "BrokerInstance";
        #endregion
        #region service specific
        /// <summary>
        /// Lifetime of a route.
        /// </summary>
        public const string Lifetime = "Lifetime";
        public const string Address = "Address";
        public const string MirrorAddress = "MirrorAddress";
        /// <summary>
        /// User name of a service binding.
        /// </summary>
        public const string UserName = "UserName";
        /// <summary>
        /// Whether a service binding is anonymous.
        /// </summary>
        public const string IsAnonymous = "IsAnonymous";
        public const string RemoteServiceName = "RemoteServiceName";
        /// <summary>
        /// Priority level of a broker priority.
        /// </summary>
        public const string PriorityLevel = "PriorityLevel";
        public const string WithFanIn = "WithFanIn";
        public const string BrokerService = "BrokerService";
        #endregion
        #region route
        /// <summary>
        /// Status of a route.
        /// </summary>
        public const string Status = "Status";
        #endregion
        #region queue
        /// <summary>
        /// Activation status of a queue.
        /// </summary>
        public const string ActivationStatus = "ActivationStatus";
        /// <summary>
        /// Retention of a queue.
        /// </summary>
        public const string Retention = "Retention";
        /// <summary>
        /// The name string keeps its spelling as shown; lookups must use it unchanged.
        /// </summary>
        public const string PoisonMessgeHandling = "PoisonMessgeHandling";
        #endregion

        #region EventSession
        /// <summary>
        /// Maximum number of queue readers.
        /// </summary>
        public const string MaxQueueReaders = "MaxQueueReaders";
        #endregion

        #region Event Notification specific
        /// <summary>
        /// Procedure name of an event notification.
        /// </summary>
        public const string ProcedureName = "ProcedureName";
        public const string QueueName = "QueueName";
        public const string ContractName = "ContractName";
        public const string ServiceName = "ServiceName";
        #endregion
        #region database properties
        /// <summary>
        /// Containment of a database.
        /// </summary>
        public const string Containment = "Containment";
        public const string DbChaining = "DbChaining";
        public const string Trustworthy = "Trustworthy";
        public const string DefaultFulltextLanguage = "DefaultFulltextLanguage";
        public const string NestedTriggers = "NestedTriggers";
        public const string TransformNoiseWords = "TransformNoiseWords";
        /// <summary>
        /// Two-digit year cutoff of a database.
        /// </summary>
        public const string TwoDigitYearCutoff = "TwoDigitYearCutoff";
        #endregion
        #region conversation endpoint specific
        /// <summary>
        /// Property name for the sender of a conversation.
        /// </summary>
        public const string SentBy  = "SentBy";
        #endregion
        #region filegroup specific

        /// <summary>
        /// Whether the log is rebuilt when attaching.
        /// </summary>
        public const string AttachRebuildLog = "AttachRebuildLog";
        public const string DirectoryName = "DirectoryName";
        public const string NonTransactedAccess = "NonTransactedAccess";
        /// <summary>
        /// Maximum size.
        /// </summary>
        public const string MaxSize = "MaxSize";
        /// <summary>
        /// Maximum size of an Azure database.
        /// </summary>
        public const string AzureDatabaseMaxSize = "AzureDatabaseMaxSize";
        public const string Edition = "Edition";
        public const string ServiceObjective = "ServiceObjective";
        /// <summary>
        /// Whether the database is attached.
        /// </summary>
        public const string IsAttach = "IsAttach";

        public const string EnableBroker = "EnableBroker";
        public const string NewBroker = "NewBroker";
        public const string ErrorBrokerConversations = "ErrorBrokerConversations";
        /// <summary>
        /// Whether the database is a snapshot.
        /// </summary>
        public const string IsSnapshot = "IsSnapshot";
        /// <summary>
        /// Database this one is a copy of.
        /// </summary>
        public const string CopyOf = "CopyOf";

        /// <summary>
        /// Type of a filegroup.
        /// </summary>
        public const string FileGroupType = "FileGroupType";
        /// <summary>
        /// Growth increment of a file.
        /// </summary>
        public const string Filegrowth = "Filegrowth";
        public const string Size = "Size";
        public const string FileName = "FileName";
        #endregion

    }
}
