/*
 * Turns parsed SQL Server table, column and synonym clauses into settings on the object models
 * that the builder is assembling. The property setters are each keyed by a property-name string
 * plus a parameter array, and they write to whatever object is current. Under ALTER, table changes
 * are queued on the alter model rather than applied at once. A FileTable's fixed columns and
 * constraints are produced by replaying the FileTableSchema list of builder actions through
 * DoAction, as if they had been parsed from script text. Storage, compression and history options
 * are normalised, and malformed values are reported through ProcessBuilderError.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.SqlServer;
using Devart.Shell;

namespace Devart.SytaTor.ScriptSupport.SqlServer
{
	public sealed partial class SqlScriptObjectBuilder : ScriptObjectBuilder
	{
		/// <summary>
		/// Create instance of ScriptObjectBuilder class
		/// </summary>
		/// <param name="container">IoC container</param>
		public SqlScriptObjectBuilder(IIocContainer container) : 
			base(container)
		{
		}
		

		/// <summary>
		/// Server-level permission names. HashSet&lt;string&gt; with no comparer matches ordinally,
		/// so a lookup must use the same upper-case spelling and single spaces.
		/// </summary>
		private readonly HashSet<string> ServerPermissions = new HashSet<string> {
			"ADMINISTER BULK OPERATIONS", "ALTER ANY AVAILABILITY GROUP", "ALTER ANY CONNECTION", "ALTER ANY CREDENTIAL", "ALTER ANY DATABASE", "ALTER ANY ENDPOINT", "ALTER ANY EVENT NOTIFICATION", "ALTER ANY EVENT SESSION", "ALTER ANY LINKED SERVER", "ALTER ANY LOGIN", "ALTER ANY SERVER AUDIT", "ALTER RESOURCES", "ALTER SERVER STATE", "ALTER SETTINGS", "ALTER TRACE", "AUTHENTICATE SERVER", "CONNECT ANY DATABASE", "CONNECT SQL", "CONTROL SERVER", "CREATE ANY DATABASE", "CREATE AVAILABILITY GROUP", "CREATE DDL EVENT NOTIFICATION", "CREATE ENDPOINT", "CREATE SERVER ROLE", "CREATE TRACE EVENT NOTIFICATION", "EXTERNAL ACCESS ASSEMBLY", "IMPERSONATE ANY LOGIN", "SELECT ALL USER SECURABLES", "SHUTDOWN", "UNSAFE ASSEMBLY", "VIEW ANY DATABASE", "VIEW ANY DEFINITION", "VIEW SERVER STATE"
		};

		/// <summary>
		/// These action codes are what the FileTableSchema entries pass to DoAction. Each Begin/End
		/// pair brackets one object, and the Set codes in between target the object opened by that
		/// pair.
		/// </summary>
		private const uint BeginSyntaxAction = 524291u;
		private const uint EndSyntaxAction = 524292u;
		private const uint SetPropertySyntaxAction = 524294u;
		private const uint SetObjectSyntaxAction = 524295u;
		private const uint SetTypeSyntaxAction = 524296u;

		/// <summary>
		/// Decides whether a check constraint ends up not trusted. An explicit ALTER ... WITH CHECK
		/// makes it trusted only when the constraint itself is also checked. Otherwise a checked
		/// constraint keeps its earlier state, and an unchecked one is always not trusted.
		/// </summary>
		bool GetIsNotTrustedCheckConstraintValue(bool? isAlterChecked, bool isCheckedNearConstraint, bool wasNotTrusted)
		{
			// Example: isAlterChecked = true and isCheckedNearConstraint = false gives true (not
			// trusted). A null or false isAlterChecked falls through to the next tests.
			if (isAlterChecked.HasValue && isAlterChecked.Value)
				return !isCheckedNearConstraint;

			if (isCheckedNearConstraint)
				return wasNotTrusted;

			// Reached only when the constraint is not checked, whatever wasNotTrusted held.
			return true;
		}

		/// <summary>
		/// Routes a table option either to the table being created or, inside an ALTER, to the
		/// altered table later.
		/// </summary>
		protected override void SetTableProperty(string propertyName, params object[] parameters)
		{
			var alterModel = GetCurrentObject<AlterObjectModel>();
			// Under ALTER the change is appended to AlterAction, so it runs against the model
			// handed in when that action fires. This keeps the order of the clauses, and the table
			// model cast must hold at that point.
			if (alterModel != null)
				alterModel.AlterAction += (model) => {
					SetInnerTableProperty((SqlTableModel)model, propertyName, parameters);
					// The queued handler applies the property and reports the default
					// AlterActionType.
					return default(AlterActionType);
				};
			else
				SetInnerTableProperty(GetCurrentObject<SqlTableModel>(), propertyName, parameters);
		}

		private void SetInnerTableProperty(SqlTableModel table, string propertyName, params object[] parameters)
		{
			// Index 0 of parameters is always the table modifier, so each case reads its real
			// values from index 1 onward. Unknown property names are ignored silently.
			switch (propertyName) {
				case "StorageOption": // Parameters: 0 #tableModifier ; 1 #name ; 2 #field
					// The string overload is chosen here. A non-empty field turns the name into a
					// partition scheme with a partition column, and an empty field turns it into a
					// filegroup.
					SetStorageOption(table, (string)parameters[1], (string)parameters[2], "Storage");
					break;
				case "TextImageTableOption": // Parameters: 0 #tableModifier ; 1 #name 
					SetStorageOption(table, (string)parameters[1], "TextImageTable", DbObjectType.FileGroup);
					break;
				case "FileStreamOption": //Parameters : 0 #tableModifier ; 1 #name 
					// Both object types are allowed because a FILESTREAM_ON target may name either
					// a filegroup or a partition scheme.
					SetStorageOption(table, (string)parameters[1], "FileStream", DbObjectType.FileGroup | DbObjectType.PartitionScheme);
					break;
				case "DataCompressionType": // Parameters: 0 #tableModifier ;1 #name ; 2 #parameters
					SetDataCompression(table, parameters);
					break;
				case "MemoryOptimization": // Parameters: 0 #tableModifier ; 1 #type 
					table.MemoryOptimization = (bool)parameters[1];
					break;
				case "Durability": // Parameters: 0 #tableModifier ; 1 #type 
					// Only SCHEMA_ONLY (any case) sets Durability to true. Any other word,
					// including SCHEMA_AND_DATA, leaves it false.
					table.Durability = string.Compare((string)parameters[1], "SCHEMA_ONLY", StringComparison.OrdinalIgnoreCase) == 0;
					break;
				case "FileTable": // Parameters: 0 #tableModifier 
					table.IsFileTable = true;
					// The directory name defaults to the table name. A later DirectoryName option
					// overwrites it.
					table.DirectoryName = table.Name;
					table.IsEnabled = true;
					break;
				case "FileCollation": // Parameters: 0 #tableModifier ; 1 #name
					table.FileCollation = NameConverter.ClearQuotes((string)parameters[1]);
					break;
				case "DirectoryName": // Parameters: 0 #tableModifier ; 1 #name
					// Unlike FileCollation, this strips string-literal quotes, because the
					// directory is given as a string.
					table.DirectoryName = NameConverter.ClearStringQuotes((string)parameters[1]);
					break;
				case "InitFileTableMembers": // Parameters: 0 #tableModifier ; 1 #primaryKeyName ; 2 #streamIdName ; 3 #fileTableFullPathUniqueConstraintName
					// Emits the fixed FileTable columns and constraints. The three names are
					// applied to the primary key and the two unique constraints.
					InitFileTableMembers((string)parameters[1], (string)parameters[2], (string)parameters[3]);
					break;
				case "SystemVersioning": // Parameters: 0 #tableModifier ; 1 #type
					table.IsSystemVersioning = (bool)parameters[1];
					break;
				case "HistoryTable": // Parameters: 0 #tableModifier ; 1 #dbId ; 2 #schemaId ; 3 #startPoint ; 4 #endPoint
					// Builds a two-part reference (parameters 1 and 2) whose location spans the
					// two points given as parameters 3 and 4.
					table.HistoryTable = CreateReference(new List<string> { (string)parameters[1], (string)parameters[2] },
						new TextSpan((Point)parameters[3], (Point)parameters[4]), DbObjectType.Table, "HistoryTable");
					break;
				case "DataConsistencyCheck": // Parameters: 0 #tableModifier ; 1 #type
					table.DataConsistencyCheck = (bool)parameters[1];
					break;
				case "HistoryRetentionPeriod": // Parameters: 0 #tableModifier ; 1 #count ; 2 #type
					// Parameters 1 and 2 are the count and the unit word. ParseHistoryPeriod turns
					// them into a period, or into Infinite.
					table.HistoryRetentionPeriod = ParseHistoryPeriod((string)parameters[1], (string)parameters[2]);
					break;
			}
		}

		/// <summary>
		/// A null count means no retention was given, which yields Infinite. A count that is not a
		/// long, or a unit that names no HistoryPeriodPrefix member (matched case-insensitively),
		/// is reported as an error and also yields Infinite.
		/// </summary>
		private HistoryPeriodUnit ParseHistoryPeriod(string value, string prefix)
		{
			long count = 0;

			if (value == null)
				return HistoryPeriodUnit.Infinite;

			HistoryPeriodPrefix parsedPrefix;
			// Both parses must succeed. For example, "abc" as the count fails long.TryParse, so
			// the error path runs even if the unit is valid.
			if (!long.TryParse(value, out count) || !Enum.TryParse(prefix, true, out parsedPrefix)) {
				// The error is attached to CurrentObject, which is the object being built and is
				// not necessarily the table.
				ProcessBuilderError(string.Format(SqlScriptSupportSR.ErrorMessage_InvalidHistoryPeriod, value, prefix), CurrentObject);
				return HistoryPeriodUnit.Infinite;
			}

			return new HistoryPeriodUnit(count, parsedPrefix);
		}

		/// <summary>
		/// Table with data: https://msdn.microsoft.com/en-us/library/gg509119.aspx
		/// </summary>
		private readonly List<BuilderActionInfo> FileTableSchema = new List<BuilderActionInfo> {
			//path_locator
			new BuilderActionInfo(BeginSyntaxAction, new object[] { Point.Empty }),
			new BuilderActionInfo(SetObjectSyntaxAction, new object[] { "Column", "path_locator" }),
			new BuilderActionInfo(SetPropertySyntaxAction, new object[] { "IsNotNull", true }),
			new BuilderActionInfo(SetTypeSyntaxAction, new object[] { new List<string> { "hierarchyid" }, null }),
			new BuilderActionInfo(EndSyntaxAction, new object[] { Point.Empty }),
			//parent_path_locator
			new BuilderActionInfo(BeginSyntaxAction, new object[] { Point.Empty }),
			new BuilderActionInfo(SetObjectSyntaxAction, new object[] { "Column", "parent_path_locator" }),
			new BuilderActionInfo(SetTypeSyntaxAction, new object[] { new List<string> { "hierarchyid" }, null }),
			new BuilderActionInfo(EndSyntaxAction, new object[] { Point.Empty }),
			//name
			new BuilderActionInfo(BeginSyntaxAction, new object[] { Point.Empty }),
			new BuilderActionInfo(SetObjectSyntaxAction, new object[] { "Column", "name" }),
			new BuilderActionInfo(SetTypeSyntaxAction, new object[] { new List<string> { "nvarchar" }, new List<string> { "255" } }),
			new BuilderActionInfo(EndSyntaxAction, new object[] { Point.Empty }),
			//stream_id
			new BuilderActionInfo(BeginSyntaxAction, new object[] { Point.Empty }),
			new BuilderActionInfo(SetObjectSyntaxAction, new object[] { "Column", "stream_id" }),
			new BuilderActionInfo(SetPropertySyntaxAction, new object[] { "IsNotNull", true }),
			new BuilderActionInfo(SetPropertySyntaxAction, new object[] { "IsRowguidcol" }),
			new BuilderActionInfo(SetTypeSyntaxAction, new object[] { new List<string> { "uniqueidentifier" }, null }),
			new BuilderActionInfo(EndSyntaxAction, new object[] { Point.Empty }),
			//file_stream
			new BuilderActionInfo(BeginSyntaxAction, new object[] { Point.Empty }),
			new BuilderActionInfo(SetObjectSyntaxAction, new object[] { "Column", "file_stream" }),
			new BuilderActionInfo(SetTypeSyntaxAction, new object[] { new List<string> { "varbinary(max)" }, null }),
			new BuilderActionInfo(EndSyntaxAction, new object[] { Point.Empty }),
			//file_type
			new BuilderActionInfo(BeginSyntaxAction, new object[] { Point.Empty }),
			new BuilderActionInfo(SetObjectSyntaxAction, new object[] { "Column", "file_type" }),
			new BuilderActionInfo(SetTypeSyntaxAction, new object[] { new List<string> { "nvarchar" }, new List<string> { "255" } }),
			new BuilderActionInfo(EndSyntaxAction, new object[] { Point.Empty }),
			//cached_file_size
			new BuilderActionInfo(BeginSyntaxAction, new object[] { Point.Empty }),
			new BuilderActionInfo(SetObjectSyntaxAction, new object[] { "Column", "cached_file_size" }),
			new BuilderActionInfo(SetTypeSyntaxAction, new object[] { new List<string> { "bigint" }, null }),
			new BuilderActionInfo(EndSyntaxAction, new object[] { Point.Empty }),
			//creation_time
			new BuilderActionInfo(BeginSyntaxAction, new object[] { Point.Empty }),
			new BuilderActionInfo(SetObjectSyntaxAction, new object[] { "Column", "creation_time" }),
			new BuilderActionInfo(SetTypeSyntaxAction, new object[] { new List<string> { "datetime2" }, new List<string> { "4" } }),
			new BuilderActionInfo(EndSyntaxAction, new object[] { Point.Empty }),
			//last_write_time
			new BuilderActionInfo(BeginSyntaxAction, new object[] { Point.Empty }),
			new BuilderActionInfo(SetObjectSyntaxAction, new object[] { "Column", "last_write_time" }),
			new BuilderActionInfo(SetTypeSyntaxAction, new object[] { new List<string> { "datetime2" }, new List<string> { "4" } }),
			new BuilderActionInfo(EndSyntaxAction, new object[] { Point.Empty }),
			//last_access_time
			new BuilderActionInfo(BeginSyntaxAction, new object[] { Point.Empty }),
			new BuilderActionInfo(SetObjectSyntaxAction, new object[] { "Column", "last_access_time" }),
			new BuilderActionInfo(SetTypeSyntaxAction, new object[] { new List<string> { "datetime2" }, new List<string> { "4" } }),
			new BuilderActionInfo(EndSyntaxAction, new object[] { Point.Empty }),
			//is_directory
			new BuilderActionInfo(BeginSyntaxAction, new object[] { Point.Empty }),
			new BuilderActionInfo(SetObjectSyntaxAction, new object[] { "Column", "is_directory" }),
			new BuilderActionInfo(SetTypeSyntaxAction, new object[] { new List<string> { "bit" }, null }),
			new BuilderActionInfo(EndSyntaxAction, new object[] { Point.Empty }),
			//is_offline
			new BuilderActionInfo(BeginSyntaxAction, new object[] { Point.Empty }),
			new BuilderActionInfo(SetObjectSyntaxAction, new object[] { "Column", "is_offline" }),
			new BuilderActionInfo(SetTypeSyntaxAction, new object[] { new List<string> { "bit" }, null }),
			new BuilderActionInfo(EndSyntaxAction, new object[] { Point.Empty }),
			//is_hidden
			new BuilderActionInfo(BeginSyntaxAction, new object[] { Point.Empty }),
			new BuilderActionInfo(SetObjectSyntaxAction, new object[] { "Column", "is_hidden" }),
			new BuilderActionInfo(SetTypeSyntaxAction, new object[] { new List<string> { "bit" }, null }),
			new BuilderActionInfo(EndSyntaxAction, new object[] { Point.Empty }),
			//is_readonly
			new BuilderActionInfo(BeginSyntaxAction, new object[] { Point.Empty }),
			new BuilderActionInfo(SetObjectSyntaxAction, new object[] { "Column", "is_readonly" }),
			new BuilderActionInfo(SetTypeSyntaxAction, new object[] { new List<string> { "bit" }, null }),
			new BuilderActionInfo(EndSyntaxAction, new object[] { Point.Empty }),
			//is_archive
			new BuilderActionInfo(BeginSyntaxAction, new object[] { Point.Empty }),
			new BuilderActionInfo(SetObjectSyntaxAction, new object[] { "Column", "is_archive" }),
			new BuilderActionInfo(SetTypeSyntaxAction, new object[] { new List<string> { "bit" }, null }),
			new BuilderActionInfo(EndSyntaxAction, new object[] { Point.Empty }),
			//is_system
			new BuilderActionInfo(BeginSyntaxAction, new object[] { Point.Empty }),
			new BuilderActionInfo(SetObjectSyntaxAction, new object[] { "Column", "is_system" }),
			new BuilderActionInfo(SetTypeSyntaxAction, new object[] { new List<string> { "bit" }, null }),
			new BuilderActionInfo(EndSyntaxAction, new object[] { Point.Empty }),
			//is_temporary
			new BuilderActionInfo(BeginSyntaxAction, new object[] { Point.Empty }),
			new BuilderActionInfo(SetObjectSyntaxAction, new object[] { "Column", "is_temporary" }),
			new BuilderActionInfo(SetTypeSyntaxAction, new object[] { new List<string> { "bit" }, null }),
			new BuilderActionInfo(EndSyntaxAction, new object[] { Point.Empty }),
			//Primary Key
			new BuilderActionInfo(BeginSyntaxAction, new object[] { Point.Empty }),
			new BuilderActionInfo(SetObjectSyntaxAction, new object[] { "UniqueKey" }),
			new BuilderActionInfo(SetPropertySyntaxAction, new object[] { "IsPrimary" }),
			new BuilderActionInfo(SetObjectSyntaxAction, new object[] { "Index" }),
			new BuilderActionInfo(SetPropertySyntaxAction, new object[] { "AddColumn", "path_locator", null, TextSpan.Empty }),
			new BuilderActionInfo((ISyntaxActionTarget builder, object parameters) => { builder.DoAction(SetPropertySyntaxAction, new object[] { "SetName", parameters }); }),
			new BuilderActionInfo(EndSyntaxAction, new object[] { Point.Empty }),
			//Unique index on (parent_path_locator, name)
			new BuilderActionInfo(BeginSyntaxAction, new object[] { Point.Empty }),
			new BuilderActionInfo(SetObjectSyntaxAction, new object[] { "UniqueKey" }),
			new BuilderActionInfo(SetObjectSyntaxAction, new object[] { "Index" }),
			new BuilderActionInfo(SetPropertySyntaxAction, new object[] { "AddColumn", "parent_path_locator", null, TextSpan.Empty }),
			new BuilderActionInfo(SetPropertySyntaxAction, new object[] { "AddColumn", "name", null, TextSpan.Empty }),
			new BuilderActionInfo((ISyntaxActionTarget builder, object parameters) => { builder.DoAction(SetPropertySyntaxAction, new object[] { "SetName", parameters }); }),
			new BuilderActionInfo(EndSyntaxAction, new object[] { Point.Empty }),
			//Unique index on (stream_id)
			new BuilderActionInfo(BeginSyntaxAction, new object[] { Point.Empty }),
			new BuilderActionInfo(SetObjectSyntaxAction, new object[] { "UniqueKey" }),
			new BuilderActionInfo(SetObjectSyntaxAction, new object[] { "Index" }),
			new BuilderActionInfo(SetPropertySyntaxAction, new object[] { "AddColumn", "stream_id", null, TextSpan.Empty }),
			new BuilderActionInfo((ISyntaxActionTarget builder, object parameters) => { builder.DoAction(SetPropertySyntaxAction, new object[] { "SetName", parameters }); }),
			new BuilderActionInfo(EndSyntaxAction, new object[] { Point.Empty }),
		};

		/// <summary>
		/// Replays FileTableSchema in order. Plain entries go straight to DoAction. Entries that
		/// carry an ExecuteAction are the SetName steps, and they need a constraint name that is
		/// chosen from the state built up so far.
		/// </summary>
		private void InitFileTableMembers(string primaryKeyName, string streamIdName, string fullPathName)
		{
			foreach (var actionInfo in FileTableSchema) {
				if (actionInfo.ExecuteAction != null) {
					// Resolve object names based on the index mode
					string constraintName = null;
					// The primary key test comes first because the primary key, like the stream_id
					// constraint, has one column and could not be told apart by column count
					// alone.
					var uniqueKeyModel = FindFirst<SqlUniqueKeyModel>();
					if (uniqueKeyModel != null && uniqueKeyModel.IsPrimary)
						constraintName = primaryKeyName;
					else {
						var indexModel = GetCurrentObject<SqlIndexModel>();
						// When this runs, the current index already holds its AddColumn columns.
						// Two columns mean the (parent_path_locator, name) constraint and get
						// fullPathName, and one column means stream_id and gets streamIdName.
						if (indexModel != null)
							constraintName = indexModel.SortOrders.Count == 2 ? fullPathName :
								indexModel.SortOrders.Count == 1 ? streamIdName : null;
					}

					// If no name could be matched, the SetName step is skipped and the constraint
					// keeps whatever name the builder gives it.
					if (constraintName != null)
						actionInfo.ExecuteAction(this, constraintName);
				} else
					DoAction(actionInfo.Action, actionInfo.Parameters);
			}
		}

		/// <summary>
		/// Records which partitions use a compression type. Parameter 2 lists partition numbers as
		/// strings, and an empty string stands for the TO of a range.
		/// </summary>
		private void SetDataCompression(IDataStorageModel dbObject, params object[] parameters)
		{
			string dataCompressionType = (string)parameters[1];

			var partitionNumberList = (List<string>)parameters[2];

			List<int> compressionList;
			// The entry for this compression type is created even if no partition number is added
			// afterwards. Repeated clauses of the same type add to one list.
			if (!dbObject.DataCompression.TryGetValue(dataCompressionType, out compressionList))
				compressionList = dbObject.DataCompression[dataCompressionType] = new List<int>();

			bool isFrom = false;
			bool errorOccured = false;
			int prevValue = -1;
			// The loop stops at the first error, but numbers added before that point stay in the
			// list.
			for (int i = 0; !errorOccured && i < partitionNumberList.Count; i++) {
				if (partitionNumberList[i] == string.Empty) {//it is "TO" reserved word
					isFrom = true;
					continue;
				}
				int value;
				if (int.TryParse(partitionNumberList[i], out value)) {
					// Trace for ["1", "", "3", "5"]: 1 is added and prevValue becomes 1. The empty
					// string sets isFrom. For 3, Range(2, 2) adds 2 and 3. Then 5 is added, giving
					// [1, 2, 3, 5].
					if (isFrom) {
						// A descending range such as 5 TO 3 is an error. An equal pair such as 3
						// TO 3 adds nothing, because Range gets a count of 0.
						if (prevValue > value)
							errorOccured = true;
						else
							compressionList.AddRange(Enumerable.Range(prevValue + 1, value - prevValue));
						isFrom = false;
					} else {
						prevValue = value;
						compressionList.Add(value);
					}
				} else
					errorOccured = true;
			}
			// One error is reported per clause, naming the current object, whether the cause was a
			// non-number or a descending range.
			if (errorOccured) {
				var model = CurrentObject;
				ProcessBuilderError(string.Format(SqlScriptSupportSR.ErrorMessage_InvalidDataCompressionValue, model.Name),
					model);
			}
		}

		/// <summary>
		/// Strips string quotes and then identifier quotes. DEFAULT and NULL in any case mean no
		/// storage object, so no reference is added for them.
		/// </summary>
		private void SetStorageOption(IDbObjectModel obj, string name, string description, DbObjectType type)
		{
			name = NameConverter.ClearQuotes(NameConverter.ClearStringQuotes(name));
			if (name.ToLowerInvariant() != "default" && name.ToLowerInvariant() != "null")
				obj.AddReference(CreateReference(name, (TextSpan)null, type, description));
		}

		/// <summary>
		/// With a partition column, a reference to that column is added first, and the storage name
		/// is resolved as a partition scheme instead of a filegroup.
		/// </summary>
		private void SetStorageOption(IDbObjectModel obj, string name, string parameter, string description)
		{
			var ftype = DbObjectType.FileGroup;
			if (!string.IsNullOrEmpty(parameter)) {
				SetStorageOption(obj, parameter, "PartitionColumn", DbObjectType.Column);
				ftype = DbObjectType.PartitionScheme;
			}
			SetStorageOption(obj, name, description, ftype);
		}

		/// <summary>
		/// Adds properties of column to DbObjectModel.
		/// </summary>
		/// <param name="propertyName">name of current property</param>
		/// <param name="parameters">list of parameters for source property</param>
		protected override void SetColumnProperty(string propertyName, params object[] parameters)
		{
			// Assumes the current object is a column model. Names not handled here go to the base
			// builder.
			var column = GetCurrentObject<SqlColumnModel>();
			switch (propertyName) {
				case "IsComputed":
					column.IsComputed = true;
					column.ComputeExpression = (string)parameters[1];
					break;
				case "IsIdentity":
					{
						column.IsIdentity = true;
					}
					break;
				case "IdentityParameters": // 1 #seed; 2 #increment
					{
						// long.Parse throws on a seed or increment that is not a whole number in
						// range, unlike the TryParse-based parsing used for table options.
						column.IdentitySeed = long.Parse((string)parameters[1]);
						column.IdentityIncrement = long.Parse((string)parameters[2]);
					}
					break;
				case "IsRowguidcol":
					column.IsRowguidcol = true;
					break;
				case "XmlColumnSet":
					column.IsColumnSet = (bool)parameters[1];
					break;
				case "IsPersisted":
					column.IsPersisted = (bool)parameters[1];
					break;
				case "IsFilestream":
					column.IsFilestream = (bool)parameters[1];
					break;
				case "IsSparse":
					column.IsSparse = (bool)parameters[1];
					break;
				case "NotForReplication":
					column.NotForReplication = (bool)parameters[1];
					break;
				case "GeneratedAlways":
					// true in parameter 1 marks the ROW END column, and false marks ROW START.
					// Parameter 2 carries the HIDDEN flag.
					column.GeneratedAsRow = (bool)parameters[1]
					? TemporalColumnType.RowEnd
					: TemporalColumnType.RowStart;
					column.IsHidden = (bool)parameters[2];
					break;
				default:
					base.SetColumnProperty(propertyName, parameters);
					break;
			}
		}

		/// <summary>
		/// TargetObject is the only synonym property handled here. Any other name is ignored.
		/// </summary>
		private void SetSynonymProperty(string propertyName, params object[] parameters)
		{
			if (propertyName == "TargetObject")
				GetCurrentObject<SqlSynonymModel>().Target = CreateSynonymTargetReference(parameters);
		}

		private IDbObjectReference CreateSynonymTargetReference(object[] parameters)
		{
			// parameters - 0: objectName, 1 - nameParts, ..., n - TextSpan
			var nameParts = (IList<string>)parameters[1];
			// Identifier quotes are removed from every name part before the reference is built,
			// and it gets no source location.
			var result = CreateReference(NameConverter.ClearQuotes(nameParts), (TextSpan)null, DbObjectType.SchemaLevelObjects, "TargetObject");

			// A one-part target name is ambiguous when the synonym lives outside the current
			// schema. The reference therefore offers two candidates: the name as written, and the
			// same name placed under currentSchema.
			if (nameParts.Count == 1 && CurrentObject.Parent != currentSchema) {
				DbObjectReference reference = new DbObjectReference
				{
					Description = result.Description,
					Location = result.Location,
					Name = result.Name,
					Type = result.Type
				};
				reference.Parent = currentSchema;
				// The inaccurate reference holds the original reference first and the
				// currentSchema copy second. A multi-part name or a synonym inside the current
				// schema skips this and returns the plain reference.
				result = new DbObjectInaccurateReference(new IDbObjectReference[] { result, reference });
			}

			return result;
		}
	}
}
