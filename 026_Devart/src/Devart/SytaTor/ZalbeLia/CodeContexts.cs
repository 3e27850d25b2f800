/*
 * String constants name the code contexts used in this namespace, and an enum lists three
 * CharBehaviour values. The constants are grouped loosely by topic: query clauses, DML targets,
 * data types, ALTER, CREATE OR ALTER and DROP targets, schema objects, and program-level items.
 * Each value is the identifier's own spelling, except for a few noted below. Every value is
 * distinct under ordinal comparison, so any of them can serve as a unique key. Because they are
 * const, each value is copied into the code that uses it when that code is compiled.
 */
using System.Collections.Generic;

namespace Devart.SytaTor.ZalbeLia
{
    internal static class CodeContexts
    {
        /// <summary>
        /// A string is compared by its value, not by the constant's name. Renaming an identifier is
        /// therefore harmless, but editing a value changes what any stored or compared context
        /// string matches.
        /// </summary>
        public const string ConstantExpression = "ConstantExpression";
        public const string Collation = "Collation";
        public const string Column = "Column";
        public const string Database = "Database";
        public const string Into = "Into";
        public const string TopClause = "TopClause";
        public const string OrderBy = "OrderBy";
        public const string GroupBy = "GroupBy";
        public const string Having = "Having";
        public const string SelectList = "SelectList";
        public const string SelectListExpression = "SelectListExpression";
        public const string JoinCondition = "JoinCondition";
        public const string CommonTableSource = "CommonTableSource";
        public const string TableSource = "TableSource";
        public const string ApplyTableSource = "ApplyTableSource";
        /// <summary>
        /// The DML target contexts below are separate values for local, insert, bulk insert, update
        /// and delete targets. Code that needs to treat them alike has to list each one.
        /// </summary>
        public const string DmlTarget = "DmlTarget";
        public const string DmlTargetLocal = "DmlTargetLocal";
        public const string InsertDmlTarget = "InsertDmlTarget";
        public const string BulkInsert = "BulkInsert";
        public const string DmlTargetUpdate = "DmlTargetUpdate";
        public const string DmlTargetDelete = "DmlTargetDelete";
        public const string CommonValue = "CommonValue";
        public const string IntoInOutput = "IntoInOutput";
        public const string Variable = "Variable";
        public const string DmlSet = "DmlSet";
        public const string SetValue = "SetValue";
        public const string ContainsTable = "ContainsTable";
        public const string ContainsTableColumn = "ContainsTableColumn";
        /// <summary>
        /// The value here is "CursorVariable", not "Cursor". Anything that matches on the literal
        /// text has to use that spelling.
        /// </summary>
        public const string Cursor = "CursorVariable";
        public const string BuiltInFunctions = "BuiltInFunctions";
        public const string AggregateFunction = "AggregateFunction";
        public const string DmlColumn = "DmlColumn";
        public const string DmlSelectList = "DmlSelectList";
        public const string Execute = "Execute";
        public const string Params = "Params";
        public const string ParamsAttachDb = "ParamsAttachDb";
        public const string ParamValue = "ParamValue";
        public const string Language = "Language";
        public const string LinkedServer = "LinkedServer";
        public const string Login = "Login";
        public const string Truncate = "Truncate";
        public const string ObjectOwner = "ObjectOwner";
        public const string DataType = "DataType";
        public const string DataTypeLimited = "DataTypeLimited";
        public const string TableDataType = "TableDataType";
        public const string ClusterDataType = "ClusterDataType";
        public const string ForeignTable = "ForeignTable";
        public const string TableColumn = "TableColumn";
        public const string TableColumnExpression = "TableColumnExpression";
        public const string TableIndex = "TableIndex";
        public const string ColumnExpression = "ColumnExpression";
        public const string XmlSchemaCollection = "XmlSchemaCollection";
        public const string ParameterType = "ParameterType";
        public const string TableParameterType = "TableParameterType";
        public const string Schema = "Schema";
        public const string ClrMethod = "ClrMethod";
        public const string SingleValueExpression = "SingleValueExpression";
        public const string SetVariable = "SetVariable";
        public const string SetVariableValue = "SetVariableValue";
        public const string DefaultValue = "DefaultValue";
        public const string ObjectType = "ObjectType";
        public const string UserDataType = "UserDataType";
        /// <summary>
        /// The ALTER name contexts are one value per object kind. A new alterable object kind needs
        /// its own constant here.
        /// </summary>
        public const string AlterProcName = "AlterProcName";
        public const string AlterFuncName = "AlterFuncName";
        public const string AlterViewName = "AlterViewName";
        public const string AlterEvent = "AlterEvent";
        public const string AlterTriggerName = "AlterTriggerName";
        public const string AlterSchemaName = "AlterSchemaName";
        public const string AlterTableName = "AlterTableName";
        public const string AlterTableColumn = "AlterTableColumn";
        public const string AlterTableConstraint = "AlterTableConstraint";
        public const string AlterTableTrigger = "AlterTableTrigger";
        public const string SwitchPartitionTarget = "SwitchPartitionTarget";
        /// <summary>
        /// The CREATE OR ALTER contexts are separate from the ALTER ones above, so the two
        /// statement forms can be told apart.
        /// </summary>
        public const string CreateOrAlterProcName = "CreateOrAlterProcName";
        public const string CreateOrAlterFuncName = "CreateOrAlterFuncName";
        public const string CreateOrAlterTriggerName = "CreateOrAlterTriggerName";
        public const string CreateOrAlterViewName = "CreateOrAlterViewName";
        public const string Cluster = "Cluster";
        public const string ClusterColumnExpression = "ClusterColumnExpression";
        public const string DatabaseLink = "DatabaseLink";
        public const string MaterializedView = "MaterializedView";
        public const string Sequence = "Sequence";
        public const string SequenceValue = "SequenceValue";
        /// <summary>
        /// DROP contexts exist only for procedures, functions and views.
        /// </summary>
        public const string DropProc = "DropProc";
        public const string DropFunc = "DropFunc";
        public const string DropView = "DropView";
        public const string GoToContext = "GoToContext";
        public const string RaiseError = "RaiseError";
        public const string Filegroup = "Filegroup";
        public const string TableTypeColumnExpression = "TableTypeColumnExpression";
        public const string Returns = "Returns";
        public const string SystemDataType = "SystemDataType";
        public const string TriggerOwner = "TriggerOwner";
        public const string Table = "Table";
        public const string SecurityPolicyTarget = "SecurityPolicyTarget";
        public const string Function = "Function";
        public const string TableFunction = "TableFunction";
        public const string Procedure = "Procedure";
        public const string Role = "Role";
        public const string ApplicationRole = "ApplicationRole";
        public const string Assembly = "Assembly";
        /// <summary>
        /// AsymmetricKey and AssymetricKey, further down, hold different strings, so they are two
        /// distinct contexts, not synonyms.
        /// </summary>
        public const string AsymmetricKey = "AsymmetricKey";
        public const string BrokerPriority = "BrokerPriority";
        public const string Certificate = "Certificate";
        public const string Contract = "Contract";
        public const string Credential = "Credential";
        public const string CryptographicProvider = "CryptographicProvider";
        public const string AuditSpecification = "AuditSpecification";
        public const string Default = "Default";
        /// <summary>
        /// Endpoint and EndPoint, further down, differ only in letter case. They stay distinct
        /// under ordinal comparison but would collide under a case-insensitive one.
        /// </summary>
        public const string Endpoint = "Endpoint";
        public const string Event = "Event";
        public const string EventNotification = "EventNotification";
        public const string EventSession = "EventSession";
        public const string Queue = "Queue";
        public const string FulltextCatalog = "FulltextCatalog";
        public const string FulltextStoplist = "FulltextStoplist";
        public const string FulltextStoplistSource = "FulltextStoplistSource";
        public const string IndexObjects = "IndexObjects";
        public const string Index = "Index";
        public const string IndexParent = "IndexParent";
        public const string IndexColumn = "IndexColumn";
        public const string IndexFilter = "IndexFilter";
        public const string ColumnstoreIndexParent = "ColumnstoreIndexParent";
        public const string StorageObject = "StorageObject";
        public const string MessageType = "MessageType";
        public const string PartitionFunction = "PartitionFunction";
        public const string PartitionScheme = "PartitionScheme";
        public const string RemoteServiceBinding = "RemoteServiceBinding";
        public const string ResourcePool = "ResourcePool";
        public const string Route = "Route";
        public const string Rule = "Rule";
        public const string ServerAudit = "ServerAudit";
        public const string ServerAuditSpecification = "ServerAuditSpecification";
        public const string Service = "Service";
        public const string ModuleName = "ModuleName";
        public const string Statistic = "Statistic";
        public const string SymmetricKey = "SymmetricKey";
        public const string Synonym = "Synonym";
        public const string SynonymReference = "SynonymReference";
        public const string SynonymTarget = "SynonymTarget";
        public const string Trigger = "Trigger";
        public const string TriggerTargetColumn = "TriggerTargetColumn";
        public const string TriggerOnly = "TriggerOnly";
        public const string Type = "Type";
        public const string User = "User";
        public const string View = "View";
        public const string WorkloadGroup = "WorkloadGroup";
        public const string UpdateFunction = "UpdateFunction";
        public const string CursorForUpdate = "CursorForUpdate";
        public const string DefaultConstraintExpression = "DefaultConstraintExpression";
        public const string ProgramStatement = "ProgramStatement";
        public const string Label = "Label";
        public const string Transaction = "Transaction";
        public const string BeginTransaction = "BeginTransaction";
        public const string ContentLabel = "ContentLabel";
        public const string Library = "Library";
        public const string CursorColumns = "CursorColumns";
        public const string CursorReturnType = "CursorReturnType";
        public const string Charset = "Charset";
        public const string Tablespace = "Tablespace";
        public const string StoredRoutine = "StoredRoutine";
        public const string Exception = "Exception";
        public const string ExceptionInit = "ExceptionInit";
        public const string DmlAlias = "DmlAlias";
        public const string Principal = "Principal";
        /// <summary>
        /// This spelling is kept as its own value, separate from AsymmetricKey above.
        /// </summary>
        public const string AssymetricKey = "AssymetricKey";
        public const string AvailabilityGroup = "AvailabilityGroup";
        /// <summary>
        /// This value differs from Endpoint only in the case of one letter, so lookups must stay
        /// case-sensitive to keep the two apart.
        /// </summary>
        public const string EndPoint = "EndPoint";
        public const string Securable = "Securable";
        public const string Package = "Package";
        public const string PackageBody = "PackageBody";
        public const string SearchPropertyList = "SearchPropertyList";
        public const string SecurableCommonObject = "SecurableCommonObject";
        /// <summary>
        /// The value carries a "Context" suffix that the identifier lacks.
        /// </summary>
        public const string AlterSchemaSecurableName = "AlterSchemaSecurableNameContext";
        public const string TableCollectionExpression = "TableCollectionExpression";
        public const string ParameterDefaultValue = "ParameterDefaultValue";
        public const string InsertComplexStatement = "InsertComplexStatement";
        public const string UsingColumns = "UsingColumns";
        public const string ColumnsOwners = "ColumnsOwners";
        public const string LocalTableColumns = "LocalTableColumns";
        public const string SetSystemVariableIdentifier = "SetSystemVariableIdentifier";
        public const string ObjectTypeDefinition = "ObjectTypeDefinition";
        public const string CollectColumns = "CollectColumns";
        /// <summary>
        /// The identifier says PackageBody, but the value is "PackageFunction".
        /// </summary>
        public const string PackageBodyFunction = "PackageFunction";
        /// <summary>
        /// As above, the value drops "Body" and reads "PackageProcedure".
        /// </summary>
        public const string PackageBodyProcedure = "PackageProcedure";
        public const string ConstructorName = "ConstructorName";
        public const string SubProgram = "SubProgram";
        public const string TableValueConstructor = "TableValueConstructor";
        public const string BackupDatabase = "BackupDatabase";
        public const string CrossApply = "CrossApply";
        /// <summary>
        /// This is the five-letter word "Empty", not the empty string, so it never equals
        /// string.Empty.
        /// </summary>
        public const string Empty = "Empty";
    }

    /// <summary>
    /// No explicit values are given, so Block is 0, BlockAndMove is 1 and BlockIfLast is 2.
    /// Reordering the members changes these numbers.
    /// </summary>
    internal enum CharBehaviour
    {
        Block,
        BlockAndMove,
        BlockIfLast
    }
}
