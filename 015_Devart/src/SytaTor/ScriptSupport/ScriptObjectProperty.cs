/*
 * Defines a flat set of string constants that name properties of scripted database objects. They
 * are grouped by the kind of object they describe: columns and sequences, indexes, routines and
 * parameters, triggers, tables and views, storage, and verb-style setters. Each value has the same
 * spelling as its identifier except ReadOnly. No two constants share a value, so any value can
 * tell one property apart from all the others.
 */
namespace Devart.SytaTor.ScriptSupport
{
	/// <summary>
	/// Holds only constants and no state. Because C# const values are compiled into every use site,
	/// changing a value changes the string at each use in the assembly. Text produced with the old
	/// value would then no longer compare equal.
	/// </summary>
	internal class ScriptObjectProperty
	{
        /// <summary>
        /// Column and sequence properties. Sequence settings such as StartWith, IncrementBy and
        /// IsCycle sit beside column flags such as IsIdentity, Collate and IsSparse.
        /// </summary>
        public const string SetType = "SetType";
        public const string StartWith = "StartWith";
        public const string IncrementBy = "IncrementBy";
        public const string MaxValue = "MaxValue";
        public const string MinValue = "MinValue";
        public const string Cache = "Cache";
        public const string IsCached = "IsCached";
        public const string IsCycle = "IsCycle";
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
        public const string IsPrimary = "IsPrimary";
        public const string ForeignKeyAction = "ForeignKeyAction";
        
        /// <summary>
        /// Index properties, running from clustering, filegroup and fill settings to the XML index
        /// and grid-related options at the end of this group.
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
        public const string XmlIndexType = "XmlIndexType";
        public const string PrimaryIndex = "PrimaryIndex";
        public const string BoundingBox = "BoundingBox";
        public const string CellsPerObject = "CellsPerObject";
        public const string IsManualGridSchema = "IsManualGridSchema";
        public const string TesselationGrid = "TesselationGrid";

        /// <summary>
        /// Routine and parameter properties, ending with the parameter-level Varying and ReadOnly.
        /// </summary>
        public const string ProcNumber = "ProcNumber";
        public const string ForReplication = "ForReplication";
        public const string Recompile = "Recompile";
        public const string ReturnsNullOnNullInput = "ReturnsNullOnNullInput";
        public const string CalledOnNullInput = "CalledOnNullInput";
        public const string Schemabinding = "Schemabinding";
        public const string TableValuedType = "TableValuedType";
        public const string ExecuteAsClause = "ExecuteAsClause";
        public const string Encryption = "Encryption";
        public const string ExternalName = "ExternalName";
        public const string ParameterDirection = "ParameterDirection";
        public const string Varying = "Varying";
        /// <summary>
        /// The value is "Readonly", not "ReadOnly", so an ordinal, case-sensitive comparison
        /// against the identifier's spelling does not match this constant.
        /// </summary>
        public const string ReadOnly = "Readonly";

        /// <summary>
        /// Trigger, table and view options, covering timing, events, compression, memory
        /// optimization, durability and check behaviour.
        /// </summary>
        public const string TriggerTarget = "TriggerTarget";
        public const string TriggerTime = "TriggerTime";
        public const string IsAppend = "IsAppend";
        public const string TriggerEvent = "TriggerEvent";
        public const string LogonTrigger = "LogonTrigger";
        public const string NotForReplication = "NotForReplication";
        public const string TextImageTableOption = "TextImageTableOption";
        public const string DataCompressionType = "DataCompressionType";
        public const string MemoryOptimization = "MemoryOptimization";
        public const string Durability = "Durability";
        public const string CheckOption = "CheckOption";
        public const string ViewMetadata = "ViewMetadata";

        public const string ViewColumn = "ViewColumn";
        
        /// <summary>
        /// Storage-related options, kept in a separate group from the table options above.
        /// </summary>
        public const string FileStreamOption = "FileStreamOption";
        public const string StorageOption = "StorageOption";

        /// <summary>
        /// Verb-style names that set an owner, expression, name or source text, or that add a
        /// parameter. They follow the same form as AddColumn and SetFilegroup above.
        /// </summary>
        public const string SetOwnerName = "SetOwnerName";
        public const string SetExpression = "SetExpression";
        public const string SetName = "SetName";
        public const string SetSourceText = "SetSourceText";
        public const string AddParameter = "AddParameter";
	}
}
