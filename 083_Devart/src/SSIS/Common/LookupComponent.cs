#pragma warning disable 1591

namespace Devart.SSIS.Common {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data;
	using System.Linq;
	using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
	using Microsoft.SqlServer.Dts.Runtime.Wrapper;
	using Microsoft.SqlServer.Dts.Pipeline;

	/// <summary>
	/// Contains an implementation of ADO.NET data flow component that evaluates values in input columns by comparing with column of another table.
	/// </summary>
	public abstract class LookupComponent : PipelineComponentBase {
		
		#region Designtime
		
		internal class LookupStrings {
			
			public const string LookupObjectPropertyName = "Lookup Object";
			
			public const string LookupObjectDescription = "The name of the reference Object.";
			
			public const string LookupInputName = "Lookup Input";
			
			public const string LookupMatchOutputName = "Lookup Match Output";
			
			public const string LookupNoMatchOutputName = "Lookup No Match Output";
			
			public const string LookupErrorOutputName = "Lookup Error Output";
			
			public const string LookupObjectMissingMessage = "Lookup object is not specified.";
			
			public const string BatchSizePropertyName = "BatchSize";
			
			public const string BatchSizeDescription = "The number of objects in the batch query.";
			
			public const string CacheSizePropertyName = "CacheSize";
			
			public const string CacheSizeDescription = "The number of cached objects.";
			
			public const string NoMatchAsErrorPropertyName = "NoMatchAsError";
			
			public const string NoMatchAsErrorDescription = "Redirect no matching rows to error output.";
			
			public const string UseNullsPropertyName = "UseNullsIfNoMatchFound";
			
			public const string UseNullsDescription = "Determines whether to set null values or create no lookup relationship between the objects if no matches are found.";
			
			public const string UseFirstMatchPropertyName = "UseFirstMatchInMultipleResults";
			
			public const string UseFirstMatchDescription = "Determines whether to pick the first row if more than one match is found or redirect the input row to the error output with an error message.";
			
			public const string CaseInsensitivePropertyName = "CaseInsensitiveLookup";
			
			public const string CaseInsensitiveDescription = "Determines whether to use case insensitive comparison in Lookup";
			
			public const string ErrorDescriptionColumnName = "ErrorDescription";
			
			public const string LookupColumnName = "Lookup Column";
			
			public const string ReferenceColumnPropertyName = "ReferenceColumn";
			
			public const string ReferenceColumnDescription = "Specifies the column in the reference table for lookup condition";
			
			public const string SourceColumnPropertyName = "SourceColumn";
			
			public const string SourceColumnDescription = "Specifies the column in the reference table to copy data from.";
			
			public const string UnableToLocateLookupColumnMessage = "Unable to lacate lookup column \'{0}\'";
			
			public const string ColumnMismatchMessage = "The output column {0} does not match the source lookup column.\r\nThe latest column has {1}.\r\nUse advanced editor to update output column.";
			
			public const string MissingReferenceColumnMessage = "The input column {0} references to the column \'{1}\' that does not exist in the lookup table. It may" +
				" have been removed or renamed.";
			
			public const string ReferenceColumnNotSetMessage = "For input column {0}, a reference column of the lookup table is not set.";
			
			public const string IncompatibleDataTypesMessage = "The input column named {0} and reference key column named \'{1}\' have incompatible data types: \'" +
				"{2}\' and \'{3}\' respectively.";
			
			public const string OutputColumnNotMappedMessage = "The output column {0} is not mapped to a source column of the lookup table.";
			
			public const string OutputColumnMissingInLookupMessage = "The output column {0} is mapped to the column \'{1}\' that does not exist in the lookup table. It may " +
				"have been removed or renamed.";
		}
		
		#region Properties
		
		/// <summary>
		/// The default batch size.
		/// </summary>
		protected abstract int DefaultBatchSize {
			get;
		}
		
		/// <summary>
		/// The name of the reference table or view.
		/// </summary>
		private string LookupObjectName {
			get {
				return ((string)(ComponentMetaData.CustomPropertyCollection[LookupComponent.LookupStrings.LookupObjectPropertyName].Value));
			}
		}
		
		/// <summary>
		/// Determines whether to treat no such parent entity exception 
		/// as an error or as a successful operation. 
		/// If true then such errors will be redirected to the error channel; 
		/// otherwise they will be ignored (diposed to the no match output channel).
		/// </summary>
		private bool NoMatchAsError {
			get {
				return ((bool)(ComponentMetaData.CustomPropertyCollection[LookupComponent.LookupStrings.NoMatchAsErrorPropertyName].Value));
			}
		}
		
		/// <summary>
		/// Determines whether to set null values or create no lookup relationship between the objects if no matches are found.
		/// </summary>
		private bool UseNullsIfNoMatchFound {
			get {
				return ((bool)(ComponentMetaData.CustomPropertyCollection[LookupComponent.LookupStrings.UseNullsPropertyName].Value));
			}
		}
		
		/// <summary>
		/// Determines whether to pick the first row if more than one match is found or redirect the input row to the error output with an error message.
		/// </summary>
		private bool UseFirstMatchInMultipleResults {
			get {
				return ((bool)(ComponentMetaData.CustomPropertyCollection[LookupComponent.LookupStrings.UseFirstMatchPropertyName].Value));
			}
		}
		
		private bool CaseInsensitiveLookup {
			get {
				return ((bool)(ComponentMetaData.CustomPropertyCollection[LookupComponent.LookupStrings.CaseInsensitivePropertyName].Value));
			}
		}
		
		/// <summary>
		/// The number of objects fetched in one go.
		/// </summary>
		private int BatchSize {
			get {
				return ((int)(ComponentMetaData.CustomPropertyCollection[LookupComponent.LookupStrings.BatchSizePropertyName].Value));
			}
		}
		
		/// <summary>
		/// The maximum number of rows to keep in memory.
		/// </summary>
		/// <value>Use this property to manage the memory allocated to the Lookup component. A buffer cannot be larger than 10000 rows.</value>
		private int CacheSize {
			get {
				return ((int)(ComponentMetaData.CustomPropertyCollection[LookupComponent.LookupStrings.CacheSizePropertyName].Value));
			}
		}
		
		private string SchemaQuery {
			get {
				return string.Format("SELECT * FROM {0}", LookupObjectName);
			}
		}
		#endregion
		
		#region Methods
		
		public override void ProvideComponentProperties() {
			base.ProvideComponentProperties();
			
			// user interface
			IDTSCustomProperty100 prop;

			prop = ComponentMetaData.CustomPropertyCollection.New();
			prop.Name = LookupComponent.LookupStrings.LookupObjectPropertyName;
			prop.Description = LookupComponent.LookupStrings.LookupObjectDescription;
			prop.TypeConverter = typeof(Devart.SSIS.Common.Design.TablesListConverter).AssemblyQualifiedName;

			prop = ComponentMetaData.CustomPropertyCollection.New();
			prop.Name = LookupComponent.LookupStrings.BatchSizePropertyName;
			prop.Description = LookupComponent.LookupStrings.BatchSizeDescription;
			prop.Value = DefaultBatchSize;

			prop = ComponentMetaData.CustomPropertyCollection.New();
			prop.Name = LookupComponent.LookupStrings.CacheSizePropertyName;
			prop.Description = LookupComponent.LookupStrings.CacheSizeDescription;
			prop.Value = 2000;


			prop = ComponentMetaData.CustomPropertyCollection.New();
			prop.Name = LookupComponent.LookupStrings.NoMatchAsErrorPropertyName;
			prop.Description = LookupComponent.LookupStrings.NoMatchAsErrorDescription;
			prop.Value = false;
			
			prop = ComponentMetaData.CustomPropertyCollection.New();
			prop.Name = LookupComponent.LookupStrings.UseFirstMatchPropertyName;
			prop.Description = LookupComponent.LookupStrings.UseFirstMatchDescription;
			prop.Value = true;

			prop = ComponentMetaData.CustomPropertyCollection.New();
			prop.Name = LookupComponent.LookupStrings.UseNullsPropertyName;
			prop.Description = LookupComponent.LookupStrings.UseNullsDescription;
			prop.Value = false;

			prop = ComponentMetaData.CustomPropertyCollection.New();
			prop.Name = LookupComponent.LookupStrings.CaseInsensitivePropertyName;
			prop.Description = LookupComponent.LookupStrings.CaseInsensitiveDescription;
			prop.Value = false;
			
			// input
			IDTSInput100 input = ComponentMetaData.InputCollection.New();
			input.Name = LookupComponent.LookupStrings.LookupInputName;
			// HasSideEffects keeps the component running even when no downstream component uses
			// its outputs.
			input.HasSideEffects = true;
			input.ErrorRowDisposition = DTSRowDisposition.RD_FailComponent;

			// output
			IDTSOutput100 output = ComponentMetaData.OutputCollection.New();
			output.Name = LookupComponent.LookupStrings.LookupMatchOutputName;
			output.SynchronousInputID = input.ID;
			// All three outputs share exclusion group 1, so each row is sent to exactly one of
			// them by DirectRow or DirectErrorRow.
			output.ExclusionGroup = 1;
			
			// no match output
			IDTSOutput100 noMatchOutput = ComponentMetaData.OutputCollection.New();
			noMatchOutput.Name = LookupComponent.LookupStrings.LookupNoMatchOutputName;
			noMatchOutput.SynchronousInputID = input.ID;
			noMatchOutput.ExclusionGroup = 1;
			
			ComponentMetaData.UsesDispositions = true;
			
			// error output
			IDTSOutput100 errorOutput = ComponentMetaData.OutputCollection.New();
			errorOutput.Name = LookupComponent.LookupStrings.LookupErrorOutputName;
			errorOutput.IsErrorOut = true;
			errorOutput.ExclusionGroup = 1;
			errorOutput.SynchronousInputID = input.ID;
			
			IDTSOutputColumn100 outputColumn = errorOutput.OutputColumnCollection.New();
			outputColumn.Name = LookupComponent.LookupStrings.ErrorDescriptionColumnName;
			// Error messages longer than 1024 characters do not fit this column.
			outputColumn.SetDataTypeProperties(DataType.DT_WSTR, 1024, 0, 0, 0);
		}

		/// <summary>
		/// Validates component properties.
		/// </summary>
		/// <returns>DTS Validation Status</returns>
		public override DTSValidationStatus Validate() {
			//check properties validity
			DTSValidationStatus baseStatus = base.Validate();
			if (baseStatus != DTSValidationStatus.VS_ISVALID)
				return baseStatus;

			// The component needs one runtime connection at index 0; a missing manager is reported
			// as needing new metadata rather than as corrupt.
			if (ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager == null) {
				OnError("No ConnectionManager specified.");
				return DTSValidationStatus.VS_NEEDSNEWMETADATA;
			}
			if (ComponentMetaData.InputCollection.Count != 1) {
				OnError("The number of inputs is incorrect. There must be exactly {0} inputs.", "1");
				return DTSValidationStatus.VS_ISCORRUPT;
			}
			// There must be exactly three outputs, in this order: match, no match and error.
			// Runtime code refers to them by index 0, 1 and 2.
			if (ComponentMetaData.OutputCollection.Count != 3) {
				OnError("The number of inputs is incorrect. There must be exactly {0} inputs.", "1 or 3");
				return DTSValidationStatus.VS_ISCORRUPT;
			}

			IDTSCustomProperty100 lookupObjProp = ComponentMetaData.CustomPropertyCollection[LookupComponent.LookupStrings.LookupObjectPropertyName];
			if ((lookupObjProp.Value == null) || (((string)(lookupObjProp.Value)).Length == 0)) {
				OnError(LookupComponent.LookupStrings.LookupObjectMissingMessage);
				return DTSValidationStatus.VS_NEEDSNEWMETADATA;
			}
			if (ComponentMetaData.InputCollection[0].InputColumnCollection.Count == 0) {
				OnError("The number of input columns for {0} cannot be zero.", ComponentMetaData.InputCollection[0].IdentificationString);
				return DTSValidationStatus.VS_NEEDSNEWMETADATA;
			}
			if (ComponentMetaData.OutputCollection[0].OutputColumnCollection.Count == 0) {
				OnError("The number of output columns for {0} cannot be zero.", ComponentMetaData.OutputCollection[0].IdentificationString);
				return DTSValidationStatus.VS_NEEDSNEWMETADATA;
			}

			// The checks against the reference table run only when external metadata validation is
			// on, because each one queries the table's schema through the connection.
			if (ComponentMetaData.ValidateExternalMetadata) {
				if (!ValidateInputColumnReferences() || !ValidateOutputColumnSources()) {
					return DTSValidationStatus.VS_NEEDSNEWMETADATA;
				}
			}

			return baseStatus;
		}
		
		public override void ReinitializeMetaData() {
			// Clearing the cached names makes GetSourceColumns read the schema again after the
			// lookup object changes.
			sourceColumnNames = null;
			AcquireSchemaTable(SchemaQuery, false);
		}
		
		public override IDTSInputColumn100 SetUsageType(int inputID, IDTSVirtualInput100 virtualInput, int lineageID, DTSUsageType usageType) {
			IDTSInputColumn100 inpCol = base.SetUsageType(inputID, virtualInput, lineageID, usageType);
			
			// Only used input columns get a ReferenceColumn property; PreExecute reads it for
			// every input column, so each used column must keep it.
			if (usageType != DTSUsageType.UT_IGNORED) {
				IDTSCustomProperty100 customProp = inpCol.CustomPropertyCollection.New();
				customProp.Name = LookupComponent.LookupStrings.ReferenceColumnPropertyName;
				customProp.Description = LookupComponent.LookupStrings.ReferenceColumnDescription;
				customProp.TypeConverter = typeof(SourceColumnList).AssemblyQualifiedName;
				customProp.Value = "";
			}
			return inpCol;
		}
		
		/// <summary>
		/// Insert output column after the specified output column index. 
		/// This method is called when the user does on of the followings in the column mapping tab of 
		/// the component editor:
		/// 1. selects a source column in the available source column to create a mapping. 
		/// 2. clicks on a metadata cell of an existing output column. 
		/// </summary>
		public override IDTSOutputColumn100 InsertOutputColumnAt(int outputID, int outputColumnIndex, string name, string description) {
			IDTSOutputColumn100 newCol = base.InsertOutputColumnAt(outputID, outputColumnIndex,
				name, description);
			if (newCol != null) {
				IDTSCustomProperty100 newProp = newCol.CustomPropertyCollection.New();
				newProp.Name = LookupComponent.LookupStrings.SourceColumnPropertyName;
				newProp.Description = LookupComponent.LookupStrings.SourceColumnDescription;
				newProp.TypeConverter = typeof(SourceColumnList).AssemblyQualifiedName;
				newProp.Value = string.Empty;
			}
			return newCol;
		}

		/// <summary>
		/// Called when the user selects an available source column in the column mapping tab 
		/// of the component editor or updates the source column value of an existing column in the UI.
		/// </summary>
		public override IDTSCustomProperty100 SetOutputColumnProperty(int outputID, int outputColumnID, 
			string propertyName, object propertyValue) {
			
			if ( propertyName == LookupComponent.LookupStrings.SourceColumnPropertyName) {
				string srcColumnName = (string)propertyValue;
				IDTSOutputColumn100 outputColumn = ComponentMetaData.OutputCollection.GetObjectByID(outputID).OutputColumnCollection.GetObjectByID(outputColumnID);
			
				// The output column's type is copied from the reference column's schema, so the
				// buffer type matches what ReadValueFromQueryReader returns for it.
				AcquireSchemaTable(SchemaQuery, true);
				int index = Devart.SSIS.SqlShim.SsisHelpers.FindColumnIndex(srcColumnName, schema);
				if (index > -1) {
					string name; DataType type; int size; int precision; int scale; int codePage;
					Helper.MapColumnMetadata(out name, out type, out size, out scale, out precision, out codePage, schema.Rows[index]);
					outputColumn.SetDataTypeProperties(type, size, precision, scale, codePage);
				} else {
					throw new InvalidOperationException(string.Format(LookupComponent.LookupStrings.UnableToLocateLookupColumnMessage, srcColumnName));
				}
			}
			return base.SetOutputColumnProperty(outputID, outputColumnID, propertyName, propertyValue);
		}
		
		#endregion
		
		#endregion
		
		#region Runtime
		
		#region Members
		
		private List<ColumnInfo> outputColumnInfos;
		
		private List<ColumnInfo> inputColumnInfos;
		
		/// <summary>
		/// Target command.
		/// </summary>
		private IDbCommand command;
		
		/// <summary>
		/// Caches retrieved objects.
		/// </summary>
		private LookupComponent.LookupCache cache;
		
		/// <summary>
		/// Select all command text that may be appended 'where' clause.
		/// </summary>
		private string selectAllCommand;
		
		/// <summary>
		/// Keys that the reference table returned more than once.
		/// </summary>
		private HashSet<object> ambiguousKeys;
		
		/// <summary>
		/// Tracks whether to use in operator.
		/// </summary>
		protected virtual bool UseInOperatorIfPossible {
			get {
				return false;
			}
		}
		
		#endregion
		
		#region Lookup comparision runtime methods
		
		/// <summary>
		/// Adds lookup filter.
		/// </summary>
		protected virtual void AddLookupCondition(System.Text.StringBuilder @where, object[] keyValues) {
			
			// There must be one key value per input column, in the same order as inputColumnInfos,
			// because each value is paired with the column at the same index.
			if (keyValues.Length != inputColumnInfos.Count) {
				throw new System.ArgumentException("Invalid number of key values.");
			}
			//init
			string conditionString = AddFilter(command, inputColumnInfos[0], keyValues[0], CaseInsensitiveLookup);

			for (int i = 1; i < inputColumnInfos.Count; i++) {
				conditionString = conditionString + string.Format(" AND {0}", AddFilter(command, inputColumnInfos[i], keyValues[i], CaseInsensitiveLookup));
			}
			// Each key becomes one parenthesised AND group, and groups are joined with OR.
			// Example: keys (1,'a') and (2,'b') give "(c1=@param0 AND c2=@param1) OR (c1=@param2
			// AND c2=@param3)".
			if (@where.Length == 0) {
				@where.Append("(" + conditionString + ")");
			} else {
				@where.Append(" OR (" + conditionString + ")");
			}
			
		}
		
		/// <summary>
		/// Adds additional condition to the specified where clause.
		/// </summary>
		/// <param name="value">A value to be compared to a column.</param>
		/// <param name="caseInsensitiveLookup">Specifies whether to make case 
		/// insensitive comparison or not on string values.</param>
		protected virtual string AddFilter(IDbCommand command, ColumnInfo cInfo, object value, bool caseInsensitiveLookup) {
			// Null keys are written as IS NULL instead of a parameter, because "=" never matches
			// NULL in SQL.
			if (value == null || value is DBNull) {
				return string.Format("{0} IS NULL", Helper.QuoteIdentifier(cInfo.ColumnName));
			}
			// LIKE is used for case-insensitive string matching. The value is passed unescaped, so
			// % or _ in a key act as wildcards.
			if (caseInsensitiveLookup && System.Type.GetTypeCode(cInfo.RecordType) == System.TypeCode.String) {
				return string.Format("{0} LIKE {1}", Helper.QuoteIdentifier(cInfo.ColumnName), AddParameter(command, cInfo.DtsDataType, value));
			} else {
				return string.Format("{0}={1}", Helper.QuoteIdentifier(cInfo.ColumnName), AddParameter(command, cInfo.DtsDataType, value));
			}
		}
		
		/// <summary>
		/// Adds a parameter to the command and returns its placeholder.
		/// </summary>
		protected virtual string AddParameter(IDbCommand cmd, DataType type, object value) {
			IDbDataParameter parameter = cmd.CreateParameter();
			parameter.ParameterName = GetNewParameterName(cmd);
			parameter.DbType = Devart.SSIS.SqlShim.SsisHelpers.ToDbType(type);
			parameter.Value = value;
			cmd.Parameters.Add(parameter);
			return parameter.ParameterName;
		}
		
		/// <summary>
		/// Parameter placeholder.
		/// </summary>
		protected virtual string GetNewParameterName(IDbCommand cmd) {
			// The name comes from the current parameter count, so names are unique within the
			// command only until Parameters.Clear is called.
			return GetNewParameterName(cmd.Parameters.Count);
		}
		/// <summary>
		/// Parameter placeholder.
		/// </summary>
		protected virtual string GetNewParameterName(int index) {
			return string.Format("@param{0}", index);
		}
		
		#endregion
		
		#region SourceColumnList
		private string[] sourceColumnNames;
		private class SourceColumnList : Devart.SSIS.Common.Design.ValueTypeConverter {
			
			public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues( System.ComponentModel.ITypeDescriptorContext context) {
				IDTSComponentMetaData100 cmd = Devart.SSIS.Common.Design.DesignTimeServices.GetMetadataFromContext(context);
				System.ComponentModel.Design.IDesignerHost host = Devart.SSIS.Common.Design.DesignTimeServices.GetDesignerHostFromContext(context);
				string[] names = new string[0];
				if (cmd != null) {
					try {
						// The component is reached through the design-time "DesignObject"
						// property. Any failure, including a missing connection, yields an empty
						// picker list instead of an error.
						LookupComponent component = ((LookupComponent)(cmd.CustomPropertyCollection["DesignObject"].Value));	
						Microsoft.SqlServer.Dts.Runtime.Connections connections = ((Microsoft.SqlServer.Dts.Runtime.Design.IDtsConnectionService)(host.GetService(typeof(Microsoft.SqlServer.Dts.Runtime.Design.IDtsConnectionService)))).GetConnections();
						Devart.SSIS.Common.Design.PipelineDesignHelper.BindRuntimeConnections(cmd, connections);
						names = component.GetSourceColumns();
						
					} catch (System.Exception ) {
					}
				}
				return new System.ComponentModel.TypeConverter.StandardValuesCollection(names);
			}
		}
		#endregion
		
		protected LookupComponent() {
		}
		
		/// <summary>
		/// Called once for the preparation of component operations before pipeline processing is started.
		/// Prepare the command to retrieve lookup value from the reference table..
		/// </summary>
		public override void PreExecute() {
			// 1. connection must be initialized
			if (connection == null) {
				throw new System.Exception("Connection must be open.");
			}
			// 2. input columns must be created
			IDTSInput100 input = ComponentMetaData.InputCollection[0];
			IDTSOutput100 output = ComponentMetaData.OutputCollection[0];
			IDTSOutput100 errorOutput = ComponentMetaData.OutputCollection[2];

			outputColumnInfos = new List<ColumnInfo>(output.OutputColumnCollection.Count);
			inputColumnInfos = new List<ColumnInfo>(input.InputColumnCollection.Count);

			bool convertedToManaged = false;
			
			// The error description column is written only when the error output is attached; -1
			// makes ProcessError skip that write.
			if (errorOutput.IsAttached) {
				errorDescriptionColumnIndex = BufferManager.FindColumnByLineageID(input.Buffer,
					errorOutput.OutputColumnCollection["ErrorDescription"].LineageID);
			} else {
				errorDescriptionColumnIndex = -1;
			}
			
			foreach (IDTSOutputColumn100 outputColumn in output.OutputColumnCollection) {
				ColumnInfo cInfo = new ColumnInfo();
				// Output columns are looked up in the input buffer by lineage ID because all
				// outputs are synchronous with the input and share its buffer.
				cInfo.InputColumnIndex = BufferManager.FindColumnByLineageID(input.Buffer, outputColumn.LineageID);
				cInfo.ColumnName = (string)outputColumn.CustomPropertyCollection[LookupComponent.LookupStrings.SourceColumnPropertyName].Value;
				cInfo.RecordType = PipelineComponent.BufferTypeToDataRecordType(
					PipelineComponent.ConvertBufferDataTypeToFitManaged(outputColumn.DataType, ref convertedToManaged));
				cInfo.DtsDataType = outputColumn.DataType;

				outputColumnInfos.Add(cInfo);
			}
			foreach (IDTSInputColumn100 inputColumn in input.InputColumnCollection) {
				ColumnInfo cInfo = new ColumnInfo();
				cInfo.InputColumnIndex = BufferManager.FindColumnByLineageID(input.Buffer, inputColumn.LineageID);
				cInfo.ColumnName = (string)inputColumn.CustomPropertyCollection[LookupComponent.LookupStrings.ReferenceColumnPropertyName].Value;
				cInfo.RecordType = PipelineComponent.BufferTypeToDataRecordType(
					PipelineComponent.ConvertBufferDataTypeToFitManaged(inputColumn.DataType, ref convertedToManaged));
				cInfo.DtsDataType = inputColumn.DataType;

				inputColumnInfos.Add(cInfo);
			}

			// 3. initialize
			command = connection.CreateCommand();
			selectAllCommand = GetSelectAllCommand();
			// LookupCache throws unless CacheSize is between 2 and 10000, so an out-of-range
			// property fails here, before any row is processed.
			cache = new LookupComponent.LookupCache(CacheSize);
			ambiguousKeys = new HashSet<object>();
		}
		
		/// <summary>
		/// Runs once per buffer at pipeline processing time to transform the input rows.
		/// </summary>
		public override void ProcessInput(int inputID, Microsoft.SqlServer.Dts.Pipeline.PipelineBuffer buffer) {
			IDTSOutput100 output = ComponentMetaData.OutputCollection[0];
			IDTSOutput100 noMatchOutput = ComponentMetaData.OutputCollection[1];
			IDTSOutput100 errorOutput = ComponentMetaData.OutputCollection[2];
			
			bool lookupSuccess = true;
			
			int bSize = BatchSize;
			bool endOfRowset = false;

			int cachedRowsCounter = 0;
			bool processedAny = false;
			int currentRow = 0;
			int firstRowInBatch = 0;
			
			object[] keyValues = new object[inputColumnInfos.Count];
			System.Text.StringBuilder where = new System.Text.StringBuilder();
			List<object> inValues = new List<object>();
			HashSet<object> newKeys = new HashSet<object>();
			bool useOptimizedIn = UseInOperatorIfPossible && inputColumnInfos.Count == 1
			                      && !CaseInsensitiveLookup;
			
			object key = null;
			
			try {
				// Each pass of this loop either collects one row's key into the pending batch or,
				// once the batch is full or the buffer is exhausted, queries the reference table
				// and routes every row from currentRow through firstRowInBatch before starting the
				// next batch.
				while (!endOfRowset) {
					endOfRowset = !buffer.NextRow();
					
					if (endOfRowset && !processedAny) {
						break;
					}
					
					// A row is added to the batch only while fewer than BatchSize distinct
					// uncached keys are pending; the row that fails this test is not consumed,
					// because after routing, CurrentRow is set back to firstRowInBatch and NextRow
					// returns that same row again.
					if (!endOfRowset && cachedRowsCounter < bSize) {
						key = GetKey(buffer, keyValues);
						// Only keys that are neither cached nor already pending add a WHERE
						// condition, so BatchSize counts distinct new keys, not rows. Example:
						// with BatchSize 2 and keys A, A, B, C, the first batch covers rows A, A,
						// B and issues one query for A and B.
						if (key != null && !cache.Contains(key) && !newKeys.Contains(key)) {
							if (useOptimizedIn) inValues.Add(keyValues[0]);
							AddLookupCondition(where, keyValues);
							newKeys.Add(key);
							++cachedRowsCounter;
						}
						// processedAny records that this batch holds at least one row, so end of
						// buffer with nothing pending exits instead of issuing an empty query.
						processedAny = true;
						
						// firstRowInBatch ends up as the last row read into the batch; the routing
						// loop below stops after that row.
						firstRowInBatch = buffer.CurrentRow;
					} else {
						// go to the first row in the batch
						buffer.CurrentRow = currentRow;
						
						// alreadyFound holds keys that the reader returned more than once in any
						// query so far; their rows go to ProcessError as ambiguous. It is filled only
						// when UseFirstMatchInMultipleResults is false.
						HashSet<object> alreadyFound = ambiguousKeys;

						if (where.Length > 0) {
							if (useOptimizedIn) {
							    // The IN form is used only when no pending key is null, because IN
							    // cannot match NULL. Otherwise the OR-ed "IS NULL" conditions
							    // built by AddLookupCondition are kept.
							    if (!inValues.Exists(v => v == null || v is DBNull)) {
							        // The IN list reuses the parameter names @param0, @param1 and
							        // so on, which AddLookupCondition already added to the command
							        // in the same order, so no new parameters are created here.
							        // Example: three keys give "col IN (@param0,@param1,@param2)".
							        int parameterIndex = 0;
							        where = new System.Text.StringBuilder(string.Format("{0} IN ({1})", Helper.QuoteIdentifier(inputColumnInfos[0].ColumnName)
							                                 , string.Join(",", inValues.Select(arg => GetNewParameterName(parameterIndex++)).ToArray())));
							    }
							}
							command.CommandText = selectAllCommand + string.Format(" WHERE {0}", where.ToString());
							using (IDataReader reader = command.ExecuteReader()) {
								while (reader.Read()) {
									key = GetKey(reader);
									if (key == null) continue;
									// A key that is already cached when the reader returns it
									// again counts as a duplicate. This also happens for a key
									// cached by an earlier batch if it comes back here, which is
									// possible because the query covers only new keys and the
									// database may treat a case-insensitive LIKE match as equal.
									if (cache.Contains(key) && !UseFirstMatchInMultipleResults) {
										alreadyFound.Add(key);
									}
									// Only the first returned row for a key is cached, so with
									// UseFirstMatchInMultipleResults the first match wins.
									if (!cache.Contains(key)) {
										cache.Add(key, GetValue(reader));
									}
								}
							}
						}
						

						// endOfRowset is reset because the routing loop sets it itself; leaving it
						// true from the collect step would skip routing of the last batch.
						endOfRowset = false;
						// This routes rows from the rewound position up to and including
						// firstRowInBatch. Cache lookups here can move entries to the head of the
						// LRU list but never evict them, because Trim runs only after routing.
						for (; !endOfRowset && buffer.CurrentRow <= firstRowInBatch; endOfRowset = !buffer.NextRow()) {
							key = GetKey(buffer, keyValues);
							
							if (key != null && alreadyFound.Contains(key)) {
								// the same key is in the buffer more than twice
								ProcessError(buffer, errorOutput.ID, ComponentMetaData.InputCollection[0].ErrorRowDisposition,
								             GetDefaultErrorMessageDuplicate(LookupObjectName, inputColumnInfos, keyValues), -1);
							} else {
								// a match has been found in the buffer or in cache
								if (key != null && cache.Contains(key)) {
									AddValue(buffer, cache.Get(key));
									lookupSuccess = true;
								} else {
									lookupSuccess = false;
								}
								if (!lookupSuccess) {
									// UseNullsIfNoMatchFound takes precedence over NoMatchAsError:
									// unmatched rows go to the match output with nulls in all
									// lookup columns.
									if (UseNullsIfNoMatchFound) {
										for (int i = 0; i < outputColumnInfos.Count; i++) {
											buffer.SetNull(outputColumnInfos[i].InputColumnIndex);
										}
										buffer.DirectRow(output.ID);
									} else if (NoMatchAsError) {
										ProcessError(buffer, errorOutput.ID, ComponentMetaData.InputCollection[0].ErrorRowDisposition,
										             GetDefaultErrorMessage(LookupObjectName, inputColumnInfos, keyValues), -1);
									} else {
										buffer.DirectRow(noMatchOutput.ID);
									}
								} else {
									buffer.DirectRow(output.ID);
								}
							}
						}
						// The next batch starts at the row after the last routed one. CurrentRow
						// is set back to the last routed row so that the next NextRow call moves
						// onto the first unrouted row.
						currentRow = firstRowInBatch + 1; 
						buffer.CurrentRow = firstRowInBatch;
						
						cachedRowsCounter = 0;
						processedAny = false;
						// Eviction is deferred until after routing, so entries fetched for this
						// batch stay available to every row in it, even if the batch adds more
						// entries than CacheSize allows.
						cache.Trim();
						newKeys.Clear();
						where = new System.Text.StringBuilder();
						inValues = new List<object>();
						
						// Parameters must be cleared with the WHERE text, because parameter names
						// are numbered from the command's current parameter count.
						command.Parameters.Clear();
					}
				}
			} catch (System.Data.Common.DbException e) {
				// A database error during the query is handled with the input's error disposition;
				// with redirect, every row not yet routed is sent to the error output.
				buffer.CurrentRow = currentRow;
				do {
					ProcessError(buffer, errorOutput.ID, ComponentMetaData.InputCollection[0].ErrorRowDisposition, e.Message, -1, e);
				} while (buffer.NextRow());
			} catch (System.Exception e) {
				OnError(e.Message);
				throw;
			}
		}
		
		/// <summary>
		/// Called after the pipeline processing is over and performs cleanup.
		/// </summary>
		public override void PostExecute() {
			base.PostExecute();
			
			// 3. clean up
			outputColumnInfos = null;
			inputColumnInfos = null;
			selectAllCommand = null;
			
			cache = null;
			if (command != null) {
				command.Dispose();
				command = null;
			}
		}
		
		/// <summary>
		/// Returns names of all columns of the lookup object.
		/// </summary>
		protected string[] GetSourceColumns() {
			if (sourceColumnNames == null) {
				if (connection == null) {
					AcquireConnections(null);
				}
				AcquireSchemaTable(SchemaQuery, true);
				sourceColumnNames = new string[schema.Rows.Count];
				for (int i = 0; i < schema.Rows.Count; i++) {
					sourceColumnNames[i] = (string)schema.Rows[i][System.Data.Common.SchemaTableColumn.ColumnName];
				}
			}
			return sourceColumnNames;
		}
		
		#region 1. Validation.
		
		#region 1.1. Input column validation.
		
		/// <summary>
		/// Validates all input columns for compatibility with the corresponding
		/// reference key target table columns.
		/// </summary>
		/// <returns>True means everything is ok; else false.</returns>
		private bool ValidateInputColumnReferences() {
			foreach (IDTSInputColumn100 inpCol in ComponentMetaData.InputCollection[0].InputColumnCollection) {
				if (!ValidateInputColumnReference(inpCol)) {
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Validates a particular input column for compatibility with the corresponding
		/// reference key target table column.
		/// </summary>
		/// <param name="inputColumn">The input column to validate.</param>
		/// <returns>True if the input colum are compatible with the reference column; 
		/// else false.</returns>
		private bool ValidateInputColumnReference(IDTSInputColumn100 inputColumn) {
			//get the lookup reference column
			string refColumn = inputColumn.CustomPropertyCollection[LookupComponent.LookupStrings.ReferenceColumnPropertyName].Value as string;
			if (string.IsNullOrEmpty(refColumn)) {
				OnError(LookupComponent.LookupStrings.ReferenceColumnNotSetMessage,
					inputColumn.IdentificationString);
				return false;
			} else {
				//get the reference key column from the target
				DataType type2;                         // source type
				AcquireSchemaTable(SchemaQuery, true);

				int index = Devart.SSIS.SqlShim.SsisHelpers.FindColumnIndex(refColumn, schema);
				if (index > -1) {
					string name; int size; int precision; int scale; int codePage;
					Helper.MapColumnMetadata(out name, out type2, out size, out scale, out precision, out codePage, schema.Rows[index]);

					if (LookupComponent.AreTypesCompatible(type2, inputColumn.DataType)) return true;
					OnError(LookupComponent.LookupStrings.IncompatibleDataTypesMessage,
						inputColumn.IdentificationString, refColumn, inputColumn.DataType, type2);
					return false;
				} else {
					OnError(LookupComponent.LookupStrings.MissingReferenceColumnMessage,
						inputColumn.IdentificationString, refColumn);
					return false;
				}
			}
		}
		#endregion
		
		#region 1.2. Output column validation.
		/// <summary>
		/// Validses all output columns for compatibility with the source column that they
		/// are mapped to.
		/// </summary>
		private bool ValidateOutputColumnSources() {
			foreach (IDTSOutputColumn100 outCol in ComponentMetaData.OutputCollection[0].OutputColumnCollection) {
				if (!ValidateOutputColumnSource(outCol)) {
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Validates a particular output column for compatibility with the corresponding 
		/// source column that it is mapped to.
		/// </summary>
		/// <param name="outputColumn">The output column to validate.</param>
		/// <returns>True if the output column is compatible with the source column; 
		/// else false.</returns>
		private bool ValidateOutputColumnSource(IDTSOutputColumn100 outputColumn) {
			//get the lookup reference column
			string srcColumn = outputColumn.CustomPropertyCollection[LookupComponent.LookupStrings.SourceColumnPropertyName].Value as string;
			if (string.IsNullOrEmpty(srcColumn)) {
				OnError(LookupComponent.LookupStrings.OutputColumnNotMappedMessage,
					outputColumn.IdentificationString);
				return false;
			} else {
				//get the source column from the source table
				AcquireSchemaTable(SchemaQuery, true);
				int idx = Devart.SSIS.SqlShim.SsisHelpers.FindColumnIndex(srcColumn, schema);
				if (idx == -1) {
					OnError(LookupComponent.LookupStrings.OutputColumnMissingInLookupMessage,
						outputColumn.IdentificationString, srcColumn);
					return false;
				}
			}
			return true;
		}
		
		#endregion
		
		#endregion
		
		#region 2. Helper methods
		
		/// <summary>
		/// Compiles a SELECT * FROM ... command.
		/// </summary>
		private string GetSelectAllCommand() {
			// Key columns come first and lookup columns after them; values are read by column
			// name, so the order matters only for the SQL text. A column that is both a key and a
			// lookup column is listed twice.
			string columnsCommand = Helper.QuoteIdentifier(inputColumnInfos[0].ColumnName);
			for (int i = 1; i < inputColumnInfos.Count; i++) {
				columnsCommand = columnsCommand + "," + Helper.QuoteIdentifier(inputColumnInfos[i].ColumnName);
			}
			for (int i = 0; i < outputColumnInfos.Count; i++) {
				columnsCommand = columnsCommand + "," + Helper.QuoteIdentifier(outputColumnInfos[i].ColumnName);
			}

			return string.Format("SELECT {0} FROM {1}", columnsCommand, LookupObjectName);
		}
		
		/// <summary>
		/// Gets key from the specified buffer row; put values into keyValues array.
		/// </summary>
		/// <param name="keyValues">Values from a row are put into the array.</param>
		/// <returns>An object if the values form a key; 
		/// otherwise null.</returns>
		private object GetKey(Microsoft.SqlServer.Dts.Pipeline.PipelineBuffer buffer, object[] keyValues) {
			// nullValues stays true only if every key part is null.
			bool nullValues = true;
			
			for (int i = 0; i < inputColumnInfos.Count; i++) {
				if (CaseInsensitiveLookup && System.Type.GetTypeCode(inputColumnInfos[i].RecordType) == System.TypeCode.String) {
					object val;
					val = Devart.SSIS.SqlShim.SsisHelpers.GetColumnValue(buffer, inputColumnInfos[i].InputColumnIndex, false);
					if (val != null) {
						// Lower-casing matches the lower-casing in the reader-side GetKey, so
						// cache keys compare case-insensitively on both sides.
						val = val.ToString().ToLower();
					}
					keyValues[i] = val;
				} else {
					keyValues[i] = Devart.SSIS.SqlShim.SsisHelpers.GetColumnValue(buffer, inputColumnInfos[i].InputColumnIndex, false);
				}
				if (keyValues[i] != null) {
					nullValues = false;
				}
			}
			// A composite key made only of nulls returns null, so such rows are never queried and
			// are treated as unmatched. A single-column key returns its raw value, which may also
			// be null.
			if (keyValues.Length > 1) {
				if (!nullValues) {
					return new LookupComponent.CompositeKey(keyValues);
				}
				return null;
			}
			return keyValues[0];
		}

		/// <summary>
		/// Gets key from the curent reader record.
		/// </summary>
		/// <param name="reader">reader is positioned appropriately. One call
		/// to IDataReader.Read() must be already made.</param>
		/// <returns>An object if the values form a key; 
		/// otherwise null.</returns>
		private object GetKey(IDataReader reader) {
			if (inputColumnInfos.Count > 1) {
				bool nullValues = true;
				object[] keyValues = new object[inputColumnInfos.Count];
				
				for (int i = 0; i < inputColumnInfos.Count; i++) {
					if (CaseInsensitiveLookup && System.Type.GetTypeCode(inputColumnInfos[i].RecordType) == System.TypeCode.String) {
						object val;
						val = ReadValueFromQueryReader(reader, inputColumnInfos[i]);
						if (val != null) {
							val = val.ToString().ToLower();
						}
						keyValues[i] = val;
					} else {
						keyValues[i] = ReadValueFromQueryReader(reader, inputColumnInfos[i]);
					}
					if (keyValues[i] != null) {
						nullValues = false;
					}
				}
				if (!nullValues) {
					return new LookupComponent.CompositeKey(keyValues);
				}
				return null;
			} 
			object val1;
			val1 = ReadValueFromQueryReader(reader, inputColumnInfos[0]);
			if (val1 == null) return null;
			if (CaseInsensitiveLookup && System.Type.GetTypeCode(inputColumnInfos[0].RecordType) == System.TypeCode.String) {
				val1 = val1.ToString().ToLower();
			} 
			return val1;
		}

		/// <summary>
		/// Gets value from the current reader record. 
		/// </summary>
		/// <param name="reader">reader is positioned appropriately. One call 
		/// to Read must be already made.</param>
		private object GetValue(IDataReader reader) {
			// With more than one lookup column the cached value is an object array in
			// outputColumnInfos order; with exactly one it is the bare value. AddValue relies on
			// the same shape.
			if (outputColumnInfos.Count > 1) {
				object[] result = new object[outputColumnInfos.Count];
				for (int i = 0; i < outputColumnInfos.Count; i++) {
					result[i] = this.ReadValueFromQueryReader(reader, outputColumnInfos[i]);
				}
				return result;
			}
			return this.ReadValueFromQueryReader(reader, outputColumnInfos[0]);
		}
		
		/// <summary>
		/// Adds a value to the output row.
		/// </summary>
		private void AddValue(Microsoft.SqlServer.Dts.Pipeline.PipelineBuffer buffer, object valueObj) {
			if (outputColumnInfos.Count > 1) {
				object[] valueObjs = valueObj as object[];
				for (int i = 0; i < outputColumnInfos.Count; i++) {
					if (valueObjs[i] == null) {
						buffer.SetNull(outputColumnInfos[i].InputColumnIndex);
					} else {
						buffer[outputColumnInfos[i].InputColumnIndex] = valueObjs[i];
					}
				}
				return;
			}
			
			if (valueObj == null) {
				buffer.SetNull(outputColumnInfos[0].InputColumnIndex);
			} else {
				buffer[outputColumnInfos[0].InputColumnIndex] = valueObj;
			}
		}
		
		/// <summary>
		/// Read a value from the reader based on discovered column name and datatype
		/// Override this if this behaviour differs for your provider.
		/// </summary>
		/// <param name="reader">Reader</param>
		/// <param name="ci">Information about column and its data type</param>
		/// <returns>Database value if the column value is not null; otherwise null.</returns>
		protected virtual object ReadValueFromQueryReader(IDataReader reader, ColumnInfo ci) {
			// The ordinal is looked up by name on every call; a column missing from the result
			// makes GetOrdinal throw.
			if (reader.IsDBNull(reader.GetOrdinal(ci.ColumnName))) {
				return null;
			}
			switch (ci.DtsDataType) {
				case DataType.DT_BOOL:
					return reader.GetBoolean(reader.GetOrdinal(ci.ColumnName));
				case DataType.DT_UI1:
					return reader.GetByte(reader.GetOrdinal(ci.ColumnName));
				case DataType.DT_I2:
					return reader.GetInt16(reader.GetOrdinal(ci.ColumnName));
				case DataType.DT_I4:
					return reader.GetInt32(reader.GetOrdinal(ci.ColumnName));
				case DataType.DT_I8:
					return reader.GetInt64(reader.GetOrdinal(ci.ColumnName));
				case DataType.DT_R4:
					return reader.GetFloat(reader.GetOrdinal(ci.ColumnName));
				case DataType.DT_R8:
					return reader.GetDouble(reader.GetOrdinal(ci.ColumnName));
				case DataType.DT_NUMERIC:
				case DataType.DT_DECIMAL:
				case DataType.DT_CY:
					return reader.GetDecimal(reader.GetOrdinal(ci.ColumnName));
				case DataType.DT_DBTIME:
					return reader.GetDateTime(reader.GetOrdinal(ci.ColumnName)).TimeOfDay;
				case DataType.DT_DBTIMESTAMP:
					return reader.GetDateTime(reader.GetOrdinal(ci.ColumnName));
				case DataType.DT_DBDATE:
					return reader.GetDateTime(reader.GetOrdinal(ci.ColumnName));
				case DataType.DT_WSTR:
				case DataType.DT_NTEXT:
					return reader.GetString(reader.GetOrdinal(ci.ColumnName));
				case DataType.DT_GUID:
					return reader.GetGuid(reader.GetOrdinal(ci.ColumnName));
				case DataType.DT_IMAGE:
					// DT_IMAGE values are read as strings and decoded from Base64, so the provider
					// must return binary data in that form.
					return Convert.FromBase64String(reader.GetString(reader.GetOrdinal(ci.ColumnName)));
			}
			return reader.GetValue(reader.GetOrdinal(ci.ColumnName));
		}

		/// <summary>
		/// Processes error.
		/// </summary>
		private void ProcessError(Microsoft.SqlServer.Dts.Pipeline.PipelineBuffer buffer, int outputID,
				DTSRowDisposition disposition, string errorMessage, int errorColumnIndex, System.Exception innerException = null) {
			// Fail and NotUsed throw, which ends ProcessInput. Redirect sends only the current row
			// to the error output. Ignore leaves the row unrouted.
			switch (disposition) {
				case DTSRowDisposition.RD_FailComponent:    // fail the transformation
				case DTSRowDisposition.RD_NotUsed:
					OnError(errorMessage);
					if (innerException != null)
						throw innerException;
					throw new System.Exception(errorMessage);

				case DTSRowDisposition.RD_RedirectRow:      // redirect row handling
					if (this.errorDescriptionColumnIndex != -1) {
						buffer[this.errorDescriptionColumnIndex] = errorMessage;
					}
					buffer.DirectErrorRow(outputID, errorColumnIndex, -1);
					break;

				case DTSRowDisposition.RD_IgnoreFailure:    // ignore the failure
					break;
			}
		}

		/// <summary>
		/// Returns error message for specific condition.
		/// </summary>
		private static string GetDefaultErrorMessageDuplicate(string outputObjectName, List<ColumnInfo> inputColumnInfos, object[] keyValues) {
			string m = null;
			if (inputColumnInfos.Count == 1) {
				m = string.Format("The specified lookup by column '{0}' = {1} is ambiguous.", inputColumnInfos[0].ColumnName, keyValues[0] == null ? "NULL" : "'" + keyValues[0].ToString() + "'");
			} else {
				string cols = string.Empty;
				for (int i = 0; i < inputColumnInfos.Count; i++) {
					cols += inputColumnInfos[i].ColumnName + " = " + (keyValues[i] == null ? "NULL" : "'" + keyValues[i].ToString() + "'");
					if (i < inputColumnInfos.Count - 1) {
						cols += ",";
					}
				}
				m = string.Format("The specified lookup by columns ({0}) is ambiguous.", cols);
			}
			return m + string.Format("The '{0}' table must return at most one row for the specified lookup condition.", outputObjectName);
		}

		/// <summary>
		/// Returns error message for specific condition.
		/// </summary>
		private static string GetDefaultErrorMessage(string outputObjectName, List<ColumnInfo> inputColumnInfos, object[] keyValues) {
			string m = null;
			if (inputColumnInfos.Count == 1) {
				m = string.Format("No record found in table '{0}' for lookup by column '{1}' = {2}.", outputObjectName, inputColumnInfos[0].ColumnName, keyValues[0] == null ? "NULL" : "'" + keyValues[0].ToString() + "'");
			} else {
				string cols = string.Empty;
				for (int i = 0; i < inputColumnInfos.Count; i++) {
					cols += inputColumnInfos[i].ColumnName + " = " + (keyValues[i] == null ? "NULL" : "'" + keyValues[i].ToString() + "'");
					if (i < inputColumnInfos.Count - 1) {
						cols += ",";
					}
				}
				m = string.Format("No record found in table '{0}' for lookup by columns ({1}).", outputObjectName, cols);
			}
			return m;
		}
		
		/// <summary>
		/// Tracks the type conflict rule.
		/// </summary>
		internal static bool AreTypesCompatible(DataType srcType, DataType destType) {
			bool b1 = false;
			// Both types are first mapped to the type the managed buffer uses, so types that map
			// to the same managed type count as compatible.
			srcType = Microsoft.SqlServer.Dts.Pipeline.PipelineComponent.ConvertBufferDataTypeToFitManaged(srcType, ref b1);
			destType = Microsoft.SqlServer.Dts.Pipeline.PipelineComponent.ConvertBufferDataTypeToFitManaged(destType, ref b1);
			if (srcType != destType) return false;
			return true;
		}
		
		#endregion
		/// <summary>
		/// Returns names of the objects available through the connection.
		/// </summary>
		internal string[] GetConnectionTables() {
			return Helper.GetTableNames(this.connection);
		}
		
		/// <summary>
		/// Index of the error description column in the buffer.
		/// </summary>
		private int errorDescriptionColumnIndex = -1;
		
		/// <summary>
		/// Max size arrays with LRU (Lease Recently Used) policy.
		/// </summary>
		private class LookupCache {
			
			/// <summary>
			/// Keep array elements and corresponding node.
			/// </summary>
			private System.Collections.Hashtable chains;
			
			/// <summary>
			/// Head node.
			/// </summary>
			private LookupComponent.LookupCache.CacheNode head;
			
			/// <summary>
			/// Tail node.
			/// </summary>
			private LookupComponent.LookupCache.CacheNode tail;
			
			/// <summary>
			/// The maximum number of elements.
			/// </summary>
			private int length;
			
			/// <summary>
			/// Creates the cache with specified length.
			/// </summary>
			/// <param name="length">The maximum number of elements.</param>
			public LookupCache(int length) {
				// The range is 2 to 10000 inclusive, so the message's "> 2" is off by one. A cache
				// of 1 would keep head and tail as the same node.
				if ((length < 2) || (length > 0x2710)) {
					throw new System.ArgumentOutOfRangeException("The 'length' must be > 2 <= 10000");
				}
				this.length = length;
				chains = new System.Collections.Hashtable(length);
			}
			
			/// <summary>
			/// Gets value associated with the specified key.
			/// </summary>
			/// <param name="key">Non null object.</param>
			/// <returns>Value associated with the specified key; or null.</returns>
			public object Get(object key) {
				if (key == null) {
					throw new System.ArgumentNullException("key");
				}
				if (chains.ContainsKey(key)) {
					LookupComponent.LookupCache.CacheNode node = (LookupComponent.LookupCache.CacheNode)chains[key];
					// A node with no newer neighbour is already the head, so nothing is moved.
					if (node.GetNewer() != null) {
						if (node.GetOlder() != null) {
							node.GetNewer().SetOlder(node.GetOlder());
							node.GetOlder().SetNewer(node.GetNewer());
						} else {
							node.GetNewer().SetOlder(null);
							tail = node.GetNewer();
						}

						node.SetNewer(null);
						node.SetOlder(head);
						head.SetNewer(node);
						head = node;
					}
					return node.GetValue();
				}
				return null;
			}
			
			/// <summary>
			/// Adds key-value pair.
			/// </summary>
			public void Add(object key, object value) {
				if (key == null) {
					throw new System.ArgumentNullException("key");
				}
				if (chains.ContainsKey(key)) {
					throw new System.InvalidOperationException("key already exists.");
				}
				LookupComponent.LookupCache.CacheNode node = new LookupComponent.LookupCache.CacheNode(key, value);
				chains.Add(key, node);
				if (head == null) {
					head = node;
				} else {
					// Tail stays null while the cache holds a single node, and is set when the
					// second node is added.
					if (tail == null) {
						tail = head;
					}
					node.SetOlder(head);
					head.SetNewer(node);
					head = node;
				}
			}
			
			/// <summary>
			/// Checks whether the specified value exsits.
			/// </summary>
			public bool Contains(object key) {
				if (key == null) {
					throw new System.ArgumentNullException("key");
				}
				return chains.ContainsKey(key);
			}
			
			/// <summary>
			/// Removes the oldest elements above the maximum number.
			/// </summary>
			public void Trim() {
				// Trim can remove many nodes in one call, because Add never evicts and a batch may
				// add more than the limit.
				while (chains.Count > this.length) {
					chains.Remove(tail.GetKey());
					if (tail.GetNewer() != null) {
						tail.GetNewer().SetOlder(null);
						tail = tail.GetNewer();
					}
				}
			}

			private class CacheNode {
				
				/// <summary>
				/// The newer neighbour of this node.
				/// </summary>
				private LookupComponent.LookupCache.CacheNode newer;
				
				/// <summary>
				/// The older neighbour of this node.
				/// </summary>
				private LookupComponent.LookupCache.CacheNode older;
				
				/// <summary>
				/// Non null.
				/// </summary>
				private object key;
				
				/// <summary>
				/// The cached value.
				/// </summary>
				private object value;
				
				/// <summary>
				/// Creates the node. 
				/// </summary>
				/// <param name="key">Non null object.</param>
				public CacheNode(object key, object value) {
					if (key == null) {
						throw new System.ArgumentNullException("key");
					}
					this.SetKey(key);
					this.SetValue(value);
				}

				/// <summary>
				/// Gets the newer node.
				/// </summary>
				public LookupComponent.LookupCache.CacheNode GetNewer() {
					return this.newer;
				}

				/// <summary>
				/// Sets the newer node.
				/// </summary>
				public void SetNewer(LookupComponent.LookupCache.CacheNode newer) {
					this.newer = newer;
				}

				/// <summary>
				/// Gets the older node.
				/// </summary>
				public LookupComponent.LookupCache.CacheNode GetOlder() {
					return this.older;
				}

				/// <summary>
				/// Sets the older node.
				/// </summary>
				public void SetOlder(LookupComponent.LookupCache.CacheNode older) {
					this.older = older;
				}

				/// <summary>
				/// Gets the key.
				/// </summary>
				public object GetKey() {
					return this.key;
				}

				/// <summary>
				/// Sets the key.
				/// </summary>
				public void SetKey(object key) {
					this.key = key;
				}

				/// <summary>
				/// Gets the value.
				/// </summary>
				public object GetValue() {
					return this.value;
				}

				/// <summary>
				/// Sets the value.
				/// </summary>
				public void SetValue(object value) {
					this.value = value;
				}
			}
		}
		
		/// <summary>
		/// Class to hold several objects.
		/// </summary>
		private class CompositeKey {
			object[] values;

			/// <summary>
			/// Creates the key with specified list.
			/// </summary>
			/// <param name="list">List with objects.</param>
			/// <exception cref="System.ArgumentNullException">If the specified list
			/// is null.</exception>
			public CompositeKey(object[] list) {
				if (list == null) {
					throw new System.ArgumentNullException("list");
				}
				
				// The values are copied because callers reuse the keyValues array for every row;
				// sharing it would change keys already stored in the cache.
				this.SetValues(new object[list.Length]);
				System.Array.Copy(list, 0, this.GetValues(), 0, this.GetValues().Length);
			}
			
			public object[] GetValues() {
				return this.values;
			}

			private void SetValues(object[] values) {
				this.values = values;
			}

			public override int GetHashCode() {
				return this.CombineHashes(this.GetValues());
			}

			public override bool Equals(object obj) {
				LookupComponent.CompositeKey other = obj as LookupComponent.CompositeKey;
				if (other == null) {
					return false;
				}
				if (other.GetValues().Length != this.GetValues().Length) {
					return false;
				}
				for (int i = 0; i < this.GetValues().Length; i++) {
					if (this.GetValues()[i] == null) {
						if (other.GetValues()[i] == null) {
							continue;
						}
						return false;
					}
					// Parts are compared with Equals on their runtime types, so an Int32 key part
					// never equals an Int64 part with the same number. Reader and buffer values
					// must have the same CLR type to match.
					if (!this.GetValues()[i].Equals(other.GetValues()[i])) {
						return false;
					}
				}
				return true;
			}

			private int CombineHashes(object[] values) {
				int hash = 17;
				foreach (object value in values) {
					// This is the usual 17/23 hash combine; null parts add 0. Example: parts
					// (null, null) give 17 × 23 × 23 = 8993.
					hash = ((hash * 23) + ((value == null) ? 0 : value.GetHashCode()));
				}
				return hash;
			}
		}
		#endregion
	}
}
#pragma warning restore 1591
