/*
 * Defines the code context names as const strings, and all but four values equal their member
 * names. The first region holds contexts found inside statements and expressions, such as select
 * lists, joins, DML targets, values and parameters. The second region holds contexts for specific
 * kinds of objects, from data types and columns through alter, drop, index and security objects.
 * Contexts are plain strings, so any two constants with different text are different contexts,
 * even when their names look alike or differ only in letter case.
 */
namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Every member is a const string and no two share a value, so each one can serve as its own
	/// case label in a single switch over context names.
	/// </summary>
	internal static class CodeContexts
	{
		#region constant expressions
		//Constant expression
		public const string ConstantExpression = "ConstantExpression";
		public const string Collation = "Collation";

		//Objects -----------------------------------
		//Column
		public const string Column = "Column";
		//Database
		public const string Database = "Database";
		//Into
		public const string Into = "Into";
		//Order by & Group by
		public const string TopClause = "TopClause";
		public const string OrderBy = "OrderBy";
		public const string GroupBy = "GroupBy";
		public const string Having = "Having";
		public const string SelectList = "SelectList";
		public const string SelectListExpression = "SelectListExpression";
		public const string JoinCondition = "JoinCondition";
		//CTE
		public const string CommonTableSource = "CommonTableSource";
		//Dml query block
		public const string TableSource = "TableSource";
		public const string ApplyTableSource = "ApplyTableSource";
		/// <summary>
		/// DmlTarget and DmlTargetLocal are the DML query block targets; the insert, update and
		/// delete targets and BulkInsert below are kept apart under their own heading.
		/// </summary>
		public const string DmlTarget = "DmlTarget";
		public const string DmlTargetLocal = "DmlTargetLocal";
		//remote target query block
		public const string InsertDmlTarget = "InsertDmlTarget";
		public const string BulkInsert = "BulkInsert";
		public const string DmlTargetUpdate = "DmlTargetUpdate";
		public const string DmlTargetDelete = "DmlTargetDelete";
		//Value expression
		public const string CommonValue = "CommonValue";
		public const string IntoInOutput = "IntoInOutput";
		public const string Variable = "Variable";
		public const string DmlSet = "DmlSet";
		public const string SetValue = "SetValue";
		public const string ContainsTable = "ContainsTable";
		public const string ContainsTableColumn = "ContainsTableColumn";
		/// <summary>
		/// The member is named Cursor but its value is "CursorVariable", so a comparison against
		/// the text "Cursor" does not match it, and it also differs from the lowercase cursor type
		/// name in SqlServerTypes.
		/// </summary>
		public const string Cursor = "CursorVariable";
		public const string BuiltInFunctions = "BuiltInFunctions";
		public const string DmlColumn = "DmlColumn";
		public const string DmlSelectList = "DmlSelectList";
		//execute UDF with returned ResSet
		public const string Execute = "Execute";
		/// <summary>
		/// Params and ParamsAttachDb are separate values, so attach-database parameters form a
		/// context of their own rather than a variant of Params.
		/// </summary>
		public const string Params = "Params";
		public const string ParamsAttachDb = "ParamsAttachDb";
		public const string ParamValue = "ParamValue";
		public const string Language = "Language";
		public const string LinkedServer = "LinkedServer";
		public const string Login = "Login";
		public const string Truncate = "Truncate";
		public const string ObjectOwner = "ObjectOwner";
		#endregion

		#region specific objects
		public const string DataType = "DataType";
		public const string DataTypeLimited = "DataTypeLimited";
		public const string TableDataType = "TableDataType";
		public const string ClusterDataType = "ClusterDataType"; // use it instead of DataTypeLimited

		public const string ForeignTable = "ForeignTable";
		//Column
		public const string TableColumn = "TableColumn";
		/// <summary>
		/// TableColumn, TableColumnExpression, TableIndex and ColumnExpression are separate values
		/// under the Column heading; TableTypeColumnExpression further down is yet another
		/// column-expression context.
		/// </summary>
		public const string TableColumnExpression = "TableColumnExpression";
		public const string TableIndex = "TableIndex";
		public const string ColumnExpression = "ColumnExpression";

		//Xml Schema Collection
		public const string XmlSchemaCollection = "XmlSchemaCollection";

		public const string ParameterType = "ParameterType";
		public const string TableParameterType = "TableParameterType";

		public const string Schema = "Schema";

		public const string ClrMethod = "ClrMethod";
		// Single value = No In allowed
		public const string SingleValueExpression = "SingleValueExpression";
		// use context "SetNamed, special suggest feature
		public const string SetVariable = "SetVariable";
		// use context "Cursor" + special suggest feature
		public const string SetVariableValue = "SetVariableValue";
		// use context "Value"
		public const string DefaultValue = "DefaultValue";
		public const string ObjectType = "ObjectType";
		public const string UserDataType = "UserDataType";

		// Alter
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
		public const string Cluster = "Cluster";
		public const string ClusterColumnExpression = "ClusterColumnExpression";
		public const string DatabaseLink = "DatabaseLink";
		public const string MaterializedView = "MaterializedView";
		public const string Sequence = "Sequence";
		public const string SequenceValue = "SequenceValue";
		/// <summary>
		/// Drop contexts appear only for procedures, functions and views; no other object kind has
		/// a Drop constant in this class.
		/// </summary>
		public const string DropProc = "DropProc";
		public const string DropFunc = "DropFunc";
		public const string DropView = "DropView";
		/// <summary>
		/// Its value ends in Context, as does the value of AlterSchemaSecurableName, but here the
		/// member name carries the suffix too.
		/// </summary>
		public const string GoToContext = "GoToContext";
		public const string RaiseError = "RaiseError";
		public const string Filegroup = "Filegroup";
		// use context ColumnExpression, but without *
		public const string TableTypeColumnExpression = "TableTypeColumnExpression";
		public const string Returns = "Returns";
		public const string SystemDataType = "SystemDataType";
		public const string TriggerOwner = "TriggerOwner";
		public const string Table = "Table";
		public const string SecurityPolicyTarget = "SecurityPolicyTarget"; //use other schema-bound objects context
		public const string Function = "Function";
		public const string TableFunction = "TableFunction";
		public const string Procedure = "Procedure";

		/// <summary>
		/// From Role through WorkloadGroup the constants name kinds of objects, and each value
		/// equals its member name.
		/// </summary>
		public const string Role = "Role";
		public const string ApplicationRole = "ApplicationRole";
		public const string Assembly = "Assembly";
		public const string AsymmetricKey = "AsymmetricKey";
		public const string BrokerPriority = "BrokerPriority";
		public const string Certificate = "Certificate";
		public const string Contract = "Contract";
		public const string Credential = "Credential";
		public const string CryptographicProvider = "CryptographicProvider";
		public const string AuditSpecification = "AuditSpecification";
		public const string Default = "Default";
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

		/// <summary>
		/// ProgramStatement through ExceptionInit continue the list with program, transaction,
		/// cursor, charset and tablespace contexts.
		/// </summary>
		public const string ProgramStatement = "ProgramStatement";
		public const string Label = "Label";
		public const string Transaction = "Transaction";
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
		/// Spelled differently from AsymmetricKey above, so the two are distinct contexts and a
		/// check for one never matches the other.
		/// </summary>
		public const string AssymetricKey = "AssymetricKey";
		public const string AvailabilityGroup = "AvailabilityGroup";
		/// <summary>
		/// Differs from Endpoint above only in the case of one letter: an ordinal comparison treats
		/// them as two contexts, while a case-insensitive comparison treats them as one.
		/// </summary>
		public const string EndPoint = "EndPoint";
		public const string Securable = "Securable";
		public const string Package = "Package";
		public const string PackageBody = "PackageBody";
		public const string SearchPropertyList = "SearchPropertyList";
		public const string SecurableCommonObject = "SecurableCommonObject";
		/// <summary>
		/// The value adds a Context suffix that the member name lacks, so the text to match is
		/// "AlterSchemaSecurableNameContext".
		/// </summary>
		public const string AlterSchemaSecurableName = "AlterSchemaSecurableNameContext";
		public const string TableCollectionExpression = "TableCollectionExpression";
		public const string ParameterDefaultValue = "ParameterDefaultValue"; // use Value without *
		public const string InsertComplexStatement = "InsertComplexStatement";
		public const string UsingColumns = "UsingColumns";
		public const string ColumnsOwners = "ColumnsOwners";
		public const string LocalTableColumns = "LocalTableColumns";
		public const string SetSystemVariableIdentifier = "SetSystemVariableIdentifier";
		public const string ObjectTypeDefinition = "ObjectTypeDefinition";
		public const string CollectColumns = "CollectColumns";
		/// <summary>
		/// Both values leave out the Body found in the member names, giving "PackageFunction" and
		/// "PackageProcedure"; they remain distinct from Package and PackageBody.
		/// </summary>
		public const string PackageBodyFunction = "PackageFunction";
		public const string PackageBodyProcedure = "PackageProcedure";
		public const string ConstructorName = "ConstructorName";
		public const string SubProgram = "SubProgram";
		public const string TableValueConstructor = "TableValueConstructor";
		public const string BackupDatabase = "BackupDatabase";
		public const string CrossApply = "CrossApply";
		/// <summary>
		/// The value is the five-letter word Empty, a context name like the others.
		/// </summary>
		public const string Empty = "Empty";

		#endregion
	}
}
