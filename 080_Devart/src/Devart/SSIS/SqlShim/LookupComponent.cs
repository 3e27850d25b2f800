#region
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Linq;
using System.Text;
using Devart.SSIS.Common.Design;
using Devart.Data;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Design;
using DataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType;
#endregion

namespace Devart.SSIS.SqlShim
{
	public abstract class LookupComponent : BaseComponent
	{
		#region Nested types

		internal class ComponentStrings
		{
			public const string LookupObjectProperty = @"Lookup Object";
			public const string LookupObjectDescription = @"The name of the reference Object.";
			public const string LookupInputName = @"Lookup Input";
			public const string MatchOutputName = @"Lookup Match Output";
			public const string NoMatchOutputName = @"Lookup No Match Output";
			public const string ErrorOutputName = @"Lookup Error Output";
			public const string LookupObjectMissingMessage = "Lookup object is not specified.";
			public const string BatchSizeProperty = "BatchSize";
			public const string BatchSizeDescription = "The number of objects in the batch query.";
			public const string CacheSizeProperty = "CacheSize";
			public const string CacheSizeDescription = "The number of cached objects.";
			public const string NoMatchAsErrorProperty = "NoMatchAsError";
			public const string NoMatchAsErrorDescription = "Redirect no matching rows to error output.";
			public const string UseNullsProperty = "UseNullsIfNoMatchFound";
			public const string UseNullsDescription = "Determines whether to set null values or create no lookup relationship between the objects if no matches are found.";
			public const string UseFirstMatchProperty = "UseFirstMatchInMultipleResults";
			public const string UseFirstMatchDescription = "Determines whether to pick the first row if more than one match is found or redirect the input row to the error output with an error message.";
			public const string CaseInsensitiveProperty = "CaseInsensitiveLookup";
			public const string CaseInsensitiveDescription = "Determines whether to use case insensitive comparison in Lookup";
			public const string LocalSqlEngineProperty = "LocalSQLEngine";
			public const string LocalSqlEngineDescription = "Enables local SQL processing, which allows using more standard SELECT statement features.";
			public const string ErrorDescriptionColumn = @"ErrorDescription";
			public const string LookupColumnName = @"Lookup Column";
			public const string ReferenceColumnProperty = @"ReferenceColumn";
			public const string ReferenceColumnDescription = @"Specifies the column in the reference table for lookup condition";
			public const string SourceColumnProperty = @"SourceColumn";
			public const string SourceColumnDescription = @"Specifies the column in the reference table to copy data from.";
			public const string LookupColumnNotFoundMessage = "Unable to lacate lookup column '{0}'";
			public const string OutputColumnMismatchMessage = "The output column {0} does not match the source lookup column.\r\nThe latest column has {1}.\r\nUse advanced editor to update output column.";
			public const string ReferenceColumnMissingMessage = "The input column {0} references to the column '{1}' that does not exist in the lookup table. It may have been removed or renamed.";
			public const string ReferenceColumnNotSetMessage = "For input column {0}, a reference column of the lookup table is not set.";
			public const string IncompatibleTypesMessage = "The input column named {0} and reference key column named '{1}' have incompatible data types: '{2}' and '{3}' respectively.";
			public const string SourceColumnNotSetMessage = "The output column {0} is not mapped to a source column of the lookup table.";
			public const string SourceColumnMissingMessage = "The output column {0} is mapped to the column '{1}' that does not exist in the lookup table. It may have been removed or renamed.";
		}

		[System.Reflection.DefaultMember("Item")]
		private class LruCache
		{
			private Hashtable dictionary;
			private LruCache.LruNode head;
			private LruCache.LruNode tail;
			private int mCacheSize;

			private class LruNode
			{
				// Fields
				private LruCache.LruNode mPrev;
				private LruCache.LruNode mNext;
				private object mKey;
				private object mValue;

				// Methods
				public LruNode(object key, object value)
				{
					if (key == null)
						throw new ArgumentNullException("key");

					this.SetKey(key);
					this.SetValue(value);
				}

				// Accessors
				public LruCache.LruNode GetPrevious()
				{
					return this.mPrev;
				}

				public void SetPrevious(LruCache.LruNode value)
				{
					this.mPrev = value;
				}

				public LruCache.LruNode GetNext()
				{
					return this.mNext;
				}

				public void SetNext(LruCache.LruNode value)
				{
					this.mNext = value;
				}

				public object GetKey()
				{
					return this.mKey;
				}

				public void SetKey(object value)
				{
					this.mKey = value;
				}

				public object GetValue()
				{
					return this.mValue;
				}

				public void SetValue(object value)
				{
					this.mValue = value;
				}
			}

			/// <summary>
			/// The bounds reject lengths below 2 or above 10000, although the message text reads
			/// "&gt; 2".
			/// </summary>
			public LruCache(int length)
			{
				if ((length < 2) || (length > 10000))
					throw new ArgumentOutOfRangeException("The 'length' must be > 2 <= 10000");
				this.mCacheSize = length;
				this.dictionary = new Hashtable(length);
			}

			[System.Runtime.CompilerServices.SpecialName]
			public object GetObject(object key)
			{
				if (key == null)
					throw new ArgumentNullException("key");

				if (!this.dictionary.ContainsKey(key))
					return null;

				LruCache.LruNode cacheItem = (LruCache.LruNode)this.dictionary[key];
				// A node without a previous link is already the head.
				if (cacheItem.GetPrevious() != null)
				{
					if (cacheItem.GetNext() != null)
					{
						cacheItem.GetPrevious().SetNext(cacheItem.GetNext());
						cacheItem.GetNext().SetPrevious(cacheItem.GetPrevious());
					}
					else
					{
						cacheItem.GetPrevious().SetNext(null);
						this.tail = cacheItem.GetPrevious();
					}
					cacheItem.SetPrevious(null);
					cacheItem.SetNext(this.head);
					this.head.SetPrevious(cacheItem);
					this.head = cacheItem;
				}
				return cacheItem.GetValue();
			}

			/// <summary>
			/// A duplicate key throws. Callers check ContainsKey first.
			/// </summary>
			public void Add(object key, object value)
			{
				if (key == null)
					throw new ArgumentNullException("key");

				if (this.dictionary.ContainsKey(key))
					throw new InvalidOperationException("key already exists.");

				LruCache.LruNode cacheItem = new LruCache.LruNode(key, value);
				this.dictionary.Add(key, cacheItem);
				if (this.head == null)
				{
					this.head = cacheItem;
				}
				else
				{
					// The tail is set lazily when the second node arrives, because a single node
					// is both head and tail.
					if (this.tail == null)
						this.tail = this.head;
					cacheItem.SetNext(this.head);
					this.head.SetPrevious(cacheItem);
					this.head = cacheItem;
				}
			}

			public bool ContainsKey(object key)
			{
				if (key == null)
					throw new ArgumentNullException("key");

				return this.dictionary.ContainsKey(key);
			}

			/// <summary>
			/// Evicts from the tail until Count is no more than the capacity. The tail is assumed
			/// non-null whenever Count exceeds the capacity.
			/// </summary>
			public void TrimToCapacity()
			{
				while (this.dictionary.Count > this.mCacheSize)
				{
					this.dictionary.Remove(this.tail.GetKey());
					if (this.tail.GetPrevious() != null)
					{
						this.tail.GetPrevious().SetNext(null);
						this.tail = this.tail.GetPrevious();
					}
				}
			}
		}

		/// <summary>
		/// Wrapper class to enforce a natural reader match semantics on arrays of objects
		/// (create a meaningful HashCode and meaningful Equals)
		/// </summary>
		private class CompositeKey
		{
			private object[] values;

			/// <summary>
			/// Constructor
			/// </summary>
			/// <param name="values">Array to wrap, will be copied</param>
			public CompositeKey(object[] values)
			{
				if (values == null)
					throw new ArgumentNullException("list");

				this.values = new object[values.Length];
				Array.Copy(values, 0, this.values, 0, this.values.Length);
			}

			/// <summary>
			/// Compute a HashCode from all the objects in a list
			/// </summary>
			/// <returns>HashCode</returns>
			public override int GetHashCode()
			{
				return ComputeCompositeHashCode(values);
			}

			/// <summary>
			/// Match the contents of this <see cref="CompositeKey"/> to another arrat of objects
			/// using the equal pseudo operator on each element
			/// </summary>
			/// <param name="obj"></param>
			public override bool Equals(object obj)
			{
				CompositeKey other = obj as CompositeKey;
				if (other == null)
					return false;

				if (other.values.Length != this.values.Length)
					return false;

				// compare elements on a 1-to-1 basis
				for (int i = 0; i < this.values.Length; i++)
				{
					// Object.Equals makes null equal to null, so partially-null composite keys
					// still match.
					if (!Object.Equals(this.values[i], other.values[i]))
					{
						return false;
					}
				}

				return true;
			}

			/// <summary>
			/// Order-sensitive hash: for keys (a, b) the result is (17*23 + h(a))*23 + h(b).
			/// Integer overflow wraps, since the code does not run in a checked context.
			/// </summary>
			private int ComputeCompositeHashCode(object[] theList)
			{
				int hash = 17; // prime number
				foreach (object o in theList)
				{
					hash = hash * 23 + (o == null ? 0 : o.GetHashCode());
				}
				return hash;
			}
		}

		/// <summary>
		/// Custom type converter for the reference columns.
		/// </summary>
		private class SourceColumnList : ValueTypeConverter
		{
			/// <summary>
			/// Return the list of columns available in the lookup table.
			/// </summary>
			/// <param name="context"></param>
			/// <returns>List of columns</returns>
			public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
			{
				IDTSComponentMetaData100 metadata = PipelineDesignHelper.GetComponentMetadata(context);
				IDesignerHost host = PipelineDesignHelper.GetDesignerHost(context);

				string[] result = new string[0];
				if (metadata != null)
				{
					try
					{
						LookupComponent lookupComponent = (LookupComponent)metadata.CustomPropertyCollection["DesignObject"].Value;

						// Rebinds runtime connections at design time so the schema query can reach
						// the source.
						Microsoft.SqlServer.Dts.Runtime.Connections conns = ((IDtsConnectionBaseService)(IDtsConnectionService)host.GetService(typeof(IDtsConnectionService))).GetConnections();
						PipelineDesignHelper.BindRuntimeConnections(metadata, conns);

						result = lookupComponent.GetSourceColumns();
					}
					catch (Exception)
					{
						// This might happen while connecting
						// Shouldnt be raised in DataFlowTask, so dont throw
					}
				}
				return new StandardValuesCollection(result);
			}
		}

		#endregion

		#region Constants
		const int RetValMaxLength = 1024; // Max error message length
		internal const int ExclusionGroupId = 1;
		#endregion

		List<ColumnInfo> outputLookupColumns;
		List<ColumnInfo> joinLookupColumns;
		IDbCommand command;
		LruCache cache;
		string lookupQuery;
		int errorDescriptionColumn = -1;
		string[] sourceColumns = null;

		/// <summary>
		/// Default batch size.
		/// </summary>
		protected abstract int DefaultBatchSize { get; }

		/// <summary>
		/// Lookup object name.
		/// </summary>
		private string LookupObjectName
		{
			get { return (string)base.ComponentMetaData.CustomPropertyCollection[ComponentStrings.LookupObjectProperty].Value; }
		}

		/// <summary>
		/// NoMatchAsError.
		/// </summary>
		private bool NoMatchAsError
		{
			get { return (bool)base.ComponentMetaData.CustomPropertyCollection[ComponentStrings.NoMatchAsErrorProperty].Value; }
		}

		/// <summary>
		/// UseNullsIfNoMatchFound.
		/// </summary>
		private bool UseNullsIfNoMatchFound
		{
			get { return (bool)base.ComponentMetaData.CustomPropertyCollection[ComponentStrings.UseNullsProperty].Value; }
		}

		/// <summary>
		/// UseFirstMatchInMultipleResults.
		/// </summary>
		private bool UseFirstMatchInMultipleResults
		{
			get { return (bool)base.ComponentMetaData.CustomPropertyCollection[ComponentStrings.UseFirstMatchProperty].Value; }
		}

		/// <summary>
		/// CaseInsensitiveLookup.
		/// </summary>
		private bool CaseInsensitiveLookup
		{
			get { return (bool)base.ComponentMetaData.CustomPropertyCollection[ComponentStrings.CaseInsensitiveProperty].Value; }
		}

		/// <summary>
		/// Batch size
		/// </summary>
		private int BatchSize
		{
			get { return (int)base.ComponentMetaData.CustomPropertyCollection[ComponentStrings.BatchSizeProperty].Value; }
		}

		/// <summary>
		/// Cache size
		/// </summary>
		private int CacheSize
		{
			get { return (int)base.ComponentMetaData.CustomPropertyCollection[ComponentStrings.CacheSizeProperty].Value; }
		}

		/// <summary>
		/// Schema query.
		/// </summary>
		private string SchemaQuery
		{
			get
			{
				return string.Format("SELECT * FROM {0}", LookupObjectName);
			}
		}

		/// <summary>
		/// LocalSQLEngine.
		/// </summary>
		private bool LocalSQLEngine
		{
			get { return (bool)base.ComponentMetaData.CustomPropertyCollection[ComponentStrings.LocalSqlEngineProperty].Value; }
		}

		/// <summary>
		/// Create input, outputs and custom properties.
		/// </summary>
		public override void ProvideComponentProperties()
		{
			base.ProvideComponentProperties();

			// ---------------------------
			// set the component properties that all simple modules require
			// where these componentproperties are specified will determine
			// where they appear in the SSIS designer
			// ---------------------------

			// Lookup object.
			IDTSCustomProperty100 lookup = base.ComponentMetaData.CustomPropertyCollection.New();
			lookup.Name = "Lookup Object";
			lookup.Description = "The name of the reference Object.";
			lookup.TypeConverter = typeof(TablesListConverter).AssemblyQualifiedName;

			// Batch size.
			IDTSCustomProperty100 batchSize = base.ComponentMetaData.CustomPropertyCollection.New();
			batchSize.Name = "BatchSize";
			batchSize.Description = "The number of objects in the batch query.";
			batchSize.Value = DefaultBatchSize;

			// Cache size.
			IDTSCustomProperty100 cacheSize = base.ComponentMetaData.CustomPropertyCollection.New();
			cacheSize.Name = "CacheSize";
			cacheSize.Description = "The number of cached objects.";
			// The default 2000 lies inside the 2..10000 range that LruCache accepts.
			cacheSize.Value = 2000;

			// NoMatchAsError.
			IDTSCustomProperty100 noMatchErrorProp = base.ComponentMetaData.CustomPropertyCollection.New();
			noMatchErrorProp.Name = "NoMatchAsError";
			noMatchErrorProp.Description = "Redirect no matching rows to error output.";
			noMatchErrorProp.Value = false;

			// UseFirstMatchInMultipleResults.
			IDTSCustomProperty100 useFirstMatchInMultipleResults = base.ComponentMetaData.CustomPropertyCollection.New();
			useFirstMatchInMultipleResults.Name = "UseFirstMatchInMultipleResults";
			useFirstMatchInMultipleResults.Description = "Determines whether to pick the first row if more than one match is found or redirect the input row to the error output with an error message.";
			useFirstMatchInMultipleResults.Value = true;

			// UseNullsIfNoMatchFound.
			IDTSCustomProperty100 useNullsIfNoMatchFoundProp = base.ComponentMetaData.CustomPropertyCollection.New();
			useNullsIfNoMatchFoundProp.Name = "UseNullsIfNoMatchFound";
			useNullsIfNoMatchFoundProp.Description = "Determines whether to set null values or create no lookup relationship between the objects if no matches are found.";
			useNullsIfNoMatchFoundProp.Value = false;

			// CaseInsensitiveLookup.
			IDTSCustomProperty100 caseInsensitiveProp = base.ComponentMetaData.CustomPropertyCollection.New();
			caseInsensitiveProp.Name = "CaseInsensitiveLookup";
			caseInsensitiveProp.Description = "Determines whether to use case insensitive comparison in Lookup";
			caseInsensitiveProp.Value = false;

			// LocalSQLEngine.
			IDTSCustomProperty100 locaSQLEngineProp = base.ComponentMetaData.CustomPropertyCollection.New();
			locaSQLEngineProp.Name = "LocalSQLEngine";
			locaSQLEngineProp.Description = "Enables local SQL processing, which allows using more standard SELECT statement features.";
			locaSQLEngineProp.Value = true;

			// It has 1 input - lookup input
			IDTSInput100 input = base.ComponentMetaData.InputCollection.New();
			input.Name = "Lookup Input";
			input.HasSideEffects = true;
			// With RD_FailComponent, any no-match or ambiguous error throws unless the disposition
			// is changed.
			input.ErrorRowDisposition = Microsoft.SqlServer.Dts.Pipeline.Wrapper.DTSRowDisposition.RD_FailComponent;

			// It has 3 outputs - lookup match output, no match, error output
			IDTSOutput100 output = base.ComponentMetaData.OutputCollection.New();
			output.Name = "Lookup Match Output";
			output.SynchronousInputID = input.ID;
			// All three outputs share exclusion group 1, so DirectRow and DirectErrorRow send each
			// row to only one of them.
			output.ExclusionGroup = 1;

			IDTSOutput100 noMatch = base.ComponentMetaData.OutputCollection.New();
			noMatch.Name = "Lookup No Match Output";
			noMatch.SynchronousInputID = input.ID;
			noMatch.ExclusionGroup = 1;

			base.ComponentMetaData.UsesDispositions = true;

			IDTSOutput100 errorOut = base.ComponentMetaData.OutputCollection.New();
			errorOut.Name = "Lookup Error Output";
			errorOut.IsErrorOut = true;
			errorOut.ExclusionGroup = 1;
			errorOut.SynchronousInputID = input.ID;

			IDTSOutputColumn100 outputColumn;

			// Error description column
			outputColumn = errorOut.OutputColumnCollection.New();
			outputColumn.Name = "ErrorDescription";
			// The width matches RetValMaxLength; HandleLookupError truncates longer messages to
			// fit.
			outputColumn.SetDataTypeProperties(DataType.DT_WSTR, RetValMaxLength, 0, 0, 0);

			// Indicate the version of the component
			base.ComponentMetaData.Version = 1;
		}

		/// <summary>
		/// It called after the version number of the component changed. It should upgrade the state
		/// of the component to match the new version.
		/// </summary>
		/// <param name="pipelineVersion"></param>
		public override void PerformUpgrade(int pipelineVersion)
		{
			// Packages saved before LocalSQLEngine existed get the property added with a default
			// of true.
			int currentVersion = ((DtsPipelineComponentAttribute)Attribute.GetCustomAttribute(this.GetType(), typeof(DtsPipelineComponentAttribute), false)).CurrentVersion;
			if (base.ComponentMetaData.Version < currentVersion)
			{
				bool localSqlEngineFound = false;
				foreach (var item in ComponentMetaData.CustomPropertyCollection)
				{
					if (((IDTSCustomProperty100)item).Name == ComponentStrings.LocalSqlEngineProperty)
					{
						localSqlEngineFound = true;
						break;
					}
				}
				if (!localSqlEngineFound)
				{
					// LocalSQLEngine.
					IDTSCustomProperty100 locaSQLEngineProp = base.ComponentMetaData.CustomPropertyCollection.New();
					locaSQLEngineProp.Name = ComponentStrings.LocalSqlEngineProperty;
					locaSQLEngineProp.Description = ComponentStrings.LocalSqlEngineDescription;
					locaSQLEngineProp.Value = true;
				}
			}
			// The version is written even when no upgrade ran.
			base.ComponentMetaData.Version = currentVersion;
		}

		/// <summary>
		/// Validate the component configuration.
		/// </summary>
		/// <returns></returns>
		public override DTSValidationStatus Validate()
		{
			// base call validates inputs and output column counts
			DTSValidationStatus result = base.Validate();
			if (result != DTSValidationStatus.VS_ISVALID)
				return result;

			if (ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager == null)
			{
				OnError("No ConnectionManager specified.");
				return DTSValidationStatus.VS_ISBROKEN;
			}

			if (ComponentMetaData.InputCollection.Count != 1)
			{
				OnError("The number of inputs is incorrect. There must be exactly {0} inputs.", "1");
				return DTSValidationStatus.VS_ISCORRUPT;
			}

			// Exactly three outputs are required, because indexes 0, 1 and 2 are read by position
			// elsewhere.
			if (ComponentMetaData.OutputCollection.Count != 3)
			{
				OnError("The number of inputs is incorrect. There must be exactly {0} inputs.", "1 or 3");
				return DTSValidationStatus.VS_ISCORRUPT;
			}

			// check the custom properties
			IDTSCustomProperty100 lookupObjectCustomProperty = base.ComponentMetaData.CustomPropertyCollection[ComponentStrings.LookupObjectProperty];
			if (lookupObjectCustomProperty.Value == null || ((string)lookupObjectCustomProperty.Value).Length == 0)
			{
				OnError(ComponentStrings.LookupObjectMissingMessage);
				return DTSValidationStatus.VS_ISBROKEN;
			}

			if (base.ComponentMetaData.InputCollection[0].InputColumnCollection.Count == 0)
			{
				OnError("The number of input columns for {0} cannot be zero.", base.ComponentMetaData.InputCollection[0].IdentificationString);
				return DTSValidationStatus.VS_ISBROKEN;
			}

			if (base.ComponentMetaData.OutputCollection[0].OutputColumnCollection.Count == 0)
			{
				OnError("The number of output columns for {0} cannot be zero.", base.ComponentMetaData.OutputCollection[0].IdentificationString);
				return DTSValidationStatus.VS_ISBROKEN;
			}
			// Column mappings are checked against the live schema only when external metadata
			// validation is enabled.
			if (ComponentMetaData.ValidateExternalMetadata)
			{
				if (!ValidateInputMetaData() || !ValidateOutputMetaData())
					return DTSValidationStatus.VS_ISBROKEN;
			}

			return result;
		}

		/// <summary>
		/// Reset the cached source columns and reload the schema table.
		/// </summary>
		public override void ReinitializeMetaData()
		{
			sourceColumns = null;

			AcquireSchemaTable(SchemaQuery, false);
		}

		/// <summary>
		/// Set some custom properties to the input and virtual input columns.
		/// Don't remove the designer support of the join column types.
		/// </summary>
		public override IDTSInputColumn100 SetUsageType(int inputID, IDTSVirtualInput100 virtualInput, int lineageID, DTSUsageType usageType)
		{
			IDTSInputColumn100 inputColumn = base.SetUsageType(inputID, virtualInput, lineageID, usageType);

			if (usageType != DTSUsageType.UT_DONTUSE)
			{
				// Each used input column gets a ReferenceColumn property that names the key column
				// in the reference object.
				IDTSCustomProperty100 customProp = inputColumn.CustomPropertyCollection.New();
				customProp.Name = ComponentStrings.ReferenceColumnProperty;
				customProp.Description = ComponentStrings.ReferenceColumnDescription;
				customProp.TypeConverter = typeof(SourceColumnList).AssemblyQualifiedName;
				customProp.Value = "";
			}

			return inputColumn;
		}

		/// <summary>
		/// Insert the output column at the 'outputColumnIndex'.
		/// </summary>
		/// <param name="outputID"></param>
		/// <param name="outputColumnIndex"></param>
		/// <param name="name"></param>
		/// <param name="description"></param>
		/// <returns></returns>
		public override IDTSOutputColumn100 InsertOutputColumnAt(int outputID, int outputColumnIndex, string name, string description)
		{
			IDTSOutputColumn100 iOutputColumn = base.InsertOutputColumnAt(outputID, outputColumnIndex, name, description);

			if (iOutputColumn != null)
			{
				IDTSCustomProperty100 clmp = iOutputColumn.CustomPropertyCollection.New();
				clmp.Name = ComponentStrings.SourceColumnProperty;
				clmp.Description = ComponentStrings.SourceColumnDescription;
				clmp.TypeConverter = typeof(SourceColumnList).AssemblyQualifiedName;
				clmp.Value = string.Empty;
			}

			return iOutputColumn;
		}

		/// <summary>
		/// Set the properties of the output column.
		/// Don't remove the designer support.
		/// </summary>
		/// <param name="outputID"> The output ID.</param>
		/// <param name="outputColumnID"> The output column ID.</param>
		/// <param name="propertyName"> The property name.</param>
		/// <param name="propertyValue"> The object representing the property value.</param>
		/// <returns></returns>
		public override IDTSCustomProperty100 SetOutputColumnProperty(int outputID, int outputColumnID, string propertyName, object propertyValue)
		{
			if (propertyName == ComponentStrings.SourceColumnProperty)
			{
				string columnName = (string)propertyValue;
				IDTSOutputColumn100 iColumn = base.ComponentMetaData.OutputCollection.GetObjectByID(outputID)
					.OutputColumnCollection.GetObjectByID(outputColumnID);

				// Forces a schema reload so the output column takes the current type, length,
				// precision, scale and code page of the source column.
				AcquireSchemaTable(SchemaQuery, true);
				int index = SsisHelpers.FindColumnIndex(columnName, schema);
				if (index > -1)
				{
					string outColumnName = String.Empty;
					Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType dataType = 0;
					int codePage = 0, length = 0, precision = 0, scale = 0;
					SsisHelpers.ReadColumnSchema(schema.Rows[index], out outColumnName, out dataType, out length, out precision, out scale, out codePage);
					iColumn.SetDataTypeProperties(dataType, length, precision, scale, codePage);
				}
				else
					throw new InvalidOperationException(String.Format(ComponentStrings.LookupColumnNotFoundMessage, columnName));
			}

			return base.SetOutputColumnProperty(outputID, outputColumnID, propertyName, propertyValue);
		}

		/// <summary>
		/// Gather some information for query.
		/// </summary>
		public override void PreExecute()
		{
			// we need connections
			if (connection == null)
				throw new Exception("Connection must be open.");

			// get inputs and outputs
			IDTSInput100 input = ComponentMetaData.InputCollection[0];
			IDTSOutput100 output = ComponentMetaData.OutputCollection[0];
			IDTSOutput100 errorOutput = ComponentMetaData.OutputCollection[2];

			// find the buffer columns of input and output columns,
			// we need them to get values from buffer rows
			outputLookupColumns = new List<ColumnInfo>(output.OutputColumnCollection.Count);
			joinLookupColumns = new List<ColumnInfo>(input.InputColumnCollection.Count);

			bool fakeDataType = false;
			// -1 means no description is written when rows are redirected.
			if (errorOutput.IsAttached)
				errorDescriptionColumn = BufferManager.FindColumnByLineageID(input.Buffer, errorOutput.OutputColumnCollection["ErrorDescription"].LineageID);
			else
				errorDescriptionColumn = -1;

			ColumnInfo cInfo;

			// join columns
			foreach (IDTSInputColumn100 inputColumn in input.InputColumnCollection)
			{
				cInfo = new ColumnInfo();
				cInfo.SourceIndex = BufferManager.FindColumnByLineageID(input.Buffer, inputColumn.LineageID);
				cInfo.ColumnName = (string)inputColumn.CustomPropertyCollection[ComponentStrings.ReferenceColumnProperty].Value;
				// ColumnType is the managed type. It controls quoting in ValueToString and whether
				// case-insensitive matching applies.
				cInfo.ColumnType = BufferTypeToDataRecordType(PipelineComponent.ConvertBufferDataTypeToFitManaged(inputColumn.DataType, ref fakeDataType));
				cInfo.DataType = inputColumn.DataType;
				joinLookupColumns.Add(cInfo);
			}

			// output columns
			foreach (IDTSOutputColumn100 outputColumn in output.OutputColumnCollection)
			{
				cInfo = new ColumnInfo();
				cInfo.SourceIndex = BufferManager.FindColumnByLineageID(input.Buffer, outputColumn.LineageID);
				cInfo.ColumnName = (string)outputColumn.CustomPropertyCollection[ComponentStrings.SourceColumnProperty].Value;
				cInfo.ColumnType = BufferTypeToDataRecordType(PipelineComponent.ConvertBufferDataTypeToFitManaged(outputColumn.DataType, ref fakeDataType));
				cInfo.DataType = outputColumn.DataType;
				outputLookupColumns.Add(cInfo);
			}

			// LocalSQLEngine is passed to SetReadOnly only when the command is a CommandBase.
			command = connection.CreateCommand();
			if (command is CommandBase)
				((CommandBase)command).SetReadOnly(LocalSQLEngine);
			// This must run after both column lists are built, because it assigns each column's
			// reader ordinal in Length.
			lookupQuery = ConstructBatchLookupQuery();
			// Throws if CacheSize falls outside 2..10000.
			cache = new LruCache(CacheSize);
		}

		/// <summary>
		/// Set the output column row data.
		/// </summary>
		public override void ProcessInput(int inputID, PipelineBuffer buffer)
		{
			// get some additional information
			IDTSOutput100 output = ComponentMetaData.OutputCollection[0];
			IDTSOutput100 noMatch = ComponentMetaData.OutputCollection[1];
			IDTSOutput100 errorOutput = ComponentMetaData.OutputCollection[2];

			bool noMatchFound = true;
			int outputBatchSize = BatchSize;
			bool endOfRowset = false;
			bool fillingCache = false;
			int bufferRows = 0;
			int bufferOffset = 0;
			int currentLastRow = 0;

			// get current join collection
			object[] joinCols = new object[joinLookupColumns.Count];
			StringBuilder sb = new StringBuilder();
			HashSet<object> removedDuplicates = new HashSet<object>();
			HashSet<object> ignoredValues = new HashSet<object>();
			object singleCacheKey = null;

			try
			{
				// Rows are read ahead until BatchSize distinct uncached keys are collected, then
				// the buffer rewinds to bufferOffset and the same rows are resolved from the
				// cache. Every row from bufferOffset to currentLastRow is directed exactly once
				// per pass.
				while (!endOfRowset)
				{
					// NextRow returns false once the buffer is exhausted. If keys are still
					// pending (fillingCache), the loop goes on so the else branch can flush the
					// last partial batch.
					endOfRowset = !buffer.NextRow();
					if (endOfRowset && !fillingCache)
					{
						// no more rows and cache is not filled
						break;
					}

					// Once bufferRows reaches BatchSize, the row just advanced to is not
					// collected; the flush starts instead. That row is read again after the flush,
					// because CurrentRow is set back to currentLastRow and the next NextRow moves
					// past it.
					if (!endOfRowset && (bufferRows < outputBatchSize))
					{
						// adding new values to be filled in this pass
						singleCacheKey = BuildJoinColumnCollectionFromBufferRow(buffer, joinCols);
						// A null key means every key column was null or empty. Such a row adds no
						// condition and always ends up on the no-match path.
						if (singleCacheKey != null && !cache.ContainsKey(singleCacheKey))
						{
							// no nulls and not cached
							if (!removedDuplicates.Contains(singleCacheKey))
							{
								// not a local duplicate in this pass
								AddLookupCondition(sb, joinCols);
								removedDuplicates.Add(singleCacheKey);
								bufferRows++;
							}
						}
						// This is set even when nothing new was queued, so a batch made only of
						// cached or null keys is still directed during the flush.
						fillingCache = true;
						currentLastRow = buffer.CurrentRow;
					}
					else
					{
						//perform lookup and reset variables to initial values
						buffer.CurrentRow = bufferOffset;

						// An empty sb means every key in the pass was already cached or null, so
						// no query is sent.
						if (sb.Length > 0)
						{
							// lookupQuery keeps "{0}" as its WHERE placeholder; the OR-joined
							// conditions go in here.
							command.CommandText = string.Format(lookupQuery, sb.ToString());
							using (IDataReader reader = command.ExecuteReader())
							{
								while (reader.Read())
								{
									singleCacheKey = GetKeyValueFromReader(reader);

									if (singleCacheKey != null)
									{

										// A second reader row with a key that is already cached
										// marks the key ambiguous when first-match is off. A key
										// cached in an earlier pass is also flagged if the
										// reference returns it again.
										if (cache.ContainsKey(singleCacheKey) && !UseFirstMatchInMultipleResults)
											if (!ignoredValues.Contains(singleCacheKey))
												ignoredValues.Add(singleCacheKey);

										// Only the first reader row per key is cached. When
										// first-match is on, later duplicates are simply dropped.
										if (!cache.ContainsKey(singleCacheKey))
											cache.Add(singleCacheKey, GetAllValuesFromReader(reader));
									}
								}
							}
						}
						// now we are looping over all buffers processed in this pass
						endOfRowset = false;
						// Walks the same rows again, up to currentLastRow, and sends each one to
						// exactly one output.
						while (!endOfRowset && (buffer.CurrentRow <= currentLastRow))
						{
							singleCacheKey = BuildJoinColumnCollectionFromBufferRow(buffer, joinCols);

							// Ambiguous keys go to error handling before any cache lookup.
							// Depending on disposition this can fail the component or drop the
							// row.
							if (singleCacheKey != null && ignoredValues.Contains(singleCacheKey))
							{
								HandleLookupError(buffer, errorOutput.ID, ComponentMetaData.InputCollection[0].ErrorRowDisposition,
									BuildExceptionMessageForMultipleLookupRecords(LookupObjectName, joinLookupColumns, joinCols),
									-1);
								// the actual errorColumn handling
							}
							else
							{
								if (singleCacheKey != null && cache.ContainsKey(singleCacheKey))
								{
									SetAllValuesInBufferFromArray(buffer, cache.GetObject(singleCacheKey));
									noMatchFound = false;
								}
								else
								{
									noMatchFound = true;
								}

								if (noMatchFound)
								{
									// UseNullsIfNoMatchFound takes precedence over NoMatchAsError.
									// Unmatched rows then go to the match output with null lookup
									// columns.
									if (UseNullsIfNoMatchFound)
									{
										for (int i = 0; i < outputLookupColumns.Count; i++)
											buffer.SetNull(outputLookupColumns[i].SourceIndex);
										buffer.DirectRow(output.ID);
									}
									else
									{
										if (NoMatchAsError)
										{
											HandleLookupError(buffer, errorOutput.ID, ComponentMetaData.InputCollection[0].ErrorRowDisposition,
												BuildExceptionMessageForNoLookupRecord(LookupObjectName, joinLookupColumns, joinCols),
												-1); // the actual errorColumn handling
										}
										else
										{
											buffer.DirectRow(noMatch.ID);
										}
									}
								}
								else
								{
									buffer.DirectRow(output.ID);
								}
							}
							endOfRowset = !buffer.NextRow();
						}
						// The next pass starts right after the last collected row. CurrentRow is
						// parked on currentLastRow so the outer NextRow moves onto the row that
						// triggered the flush.
						bufferOffset = currentLastRow + 1;
						buffer.CurrentRow = currentLastRow;
						// reset
						bufferRows = 0;
						fillingCache = false;
						// Trimming is done only between passes, so the cache can temporarily
						// exceed CacheSize while a single reader is loaded.
						cache.TrimToCapacity();
						removedDuplicates.Clear();
						// ignoredValues is not cleared, so a key flagged ambiguous stays flagged
						// for the rest of this buffer.
						sb = new StringBuilder();
					}
				}
			}
			catch (DbException exc)
			{
				// Database errors are routed using the input's error disposition. The buffer row
				// at the time of the failure and every later row of the buffer are redirected.
				do
				{
					HandleLookupError(buffer, errorOutput.ID, ComponentMetaData.InputCollection[0].ErrorRowDisposition, exc.Message, -1, exc);
				}
				while (buffer.NextRow());
			}
			catch (ServiceSelectException)
			{
				// ServiceSelectException is reported with a message naming the join columns, then
				// rethrown so the component fails.
				OnError(DefaultLookupApiErrorText());
				throw;
			}
			catch (Exception exc)
			{
				OnError(exc.Message);
				throw;
			}
		}

		private string DefaultLookupApiErrorText()
		{
			var joincolumns = string.Empty;
			if(joinLookupColumns != null)
				joincolumns = string.Join(@", ", joinLookupColumns.Select(t => "\"" + t.ColumnName + "\""));
			return string.Format("The data source doesn't allow using column(s) {0} of the object \"{1}\" in lookup directly.", joincolumns, LookupObjectName);
		}

		/// <summary>
		/// Reset all the variables.
		/// </summary>
		public override void PostExecute()
		{
			// This method is called after all the rows have passed through this component.

			// You must release the connection manager for each underlying provider if you
			// called AcquireConnections in PreExecute
			base.PostExecute();

			// clear all cached stuff
			outputLookupColumns = null;
			joinLookupColumns = null;
			lookupQuery = null;
			cache = null;
			// clear command
			if (command != null)
			{
				command.Dispose();
				command = null;
			}
		}

		/// <summary>
		/// Add a parameter to the command.
		/// </summary>
		/// <param name="commnad"></param>
		/// <param name="pName"></param>
		/// <param name="dbType"></param>
		protected virtual void AddCommandParameter(IDbCommand commnad, string pName, DbType dbType)
		{
		}

		/// <summary>
		/// This method adds new query predicates to the query.
		/// Default implementation has "[ColumnName] = value" (with quotes removed).
		/// </summary>
		/// <param name="where"></param>
		/// <param name="keyValues"></param>
		protected virtual void AddLookupCondition(StringBuilder where, object[] keyValues)
		{
			// Values must line up one-to-one with joinLookupColumns.
			if (keyValues.Length != joinLookupColumns.Count)
				throw new ArgumentException("Invalid number of key values.");

			// Multi-column keys are ANDed within one term; terms are ORed across rows, for example
			// (A='x' AND B=1) OR (A='y' AND B=2).
			string conditon = GetSingleColumnConditions(joinLookupColumns[0], keyValues[0]);
			for (int i = 1; i < joinLookupColumns.Count; i++)
				conditon += string.Format(" AND {0}", GetSingleColumnConditions(joinLookupColumns[i], keyValues[i]));

			if (where.Length == 0)
			{
				where.Append("(" + conditon + ")");
				return;
			}

			where.Append(" OR (" + conditon + ")");
		}

		/// <summary>
		/// Should we do a case insensitive lookup
		/// </summary>
		/// <param name="cInfo"></param>
		/// <returns></returns>
		protected virtual bool UseCaseInsensitiveLookup(ColumnInfo cInfo)
		{
			if (CaseInsensitiveLookup)
			{
				// Only string columns are compared without regard to case; other types ignore the
				// setting.
				return Type.GetTypeCode(cInfo.ColumnType) == TypeCode.String;
			}
			return false;
		}

		/// <summary>
		/// Create a condition that tests for equality or nullness
		/// </summary>
		/// <param name="info"></param>
		/// <param name="val"></param>
		/// <returns></returns>
		private string GetSingleColumnConditions(ColumnInfo info, object val)
		{
			// Null keys become IS NULL rather than "= NULL".
			if (val == null || val is DBNull)
				return string.Format("{0} IS NULL", Quote(info.ColumnName));

			if (UseCaseInsensitiveLookup(info))
				return FormatCaseInsensitiveCondition(info, val);

			return string.Format("{0}={1}", Quote(info.ColumnName), ValueToString(val, info));
		}

		/// <summary>
		/// Format a case insensitive condition for string data types
		/// </summary>
		/// <param name="cInfo"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		protected virtual string FormatCaseInsensitiveCondition(ColumnInfo cInfo, object value)
		{
			// LIKE is used for case-insensitive matching. Any wildcard characters in the value are
			// passed through as-is.
			return string.Format("{0} LIKE {1}", Quote(cInfo.ColumnName), ValueToString(value, cInfo));
		}

		/// <summary>
		/// Return the list of the columns of the lookup table. To be used by UITypeConverters.
		/// </summary>
		/// <returns>The list of column names.</returns>
		protected string[] GetSourceColumns()
		{
			if(sourceColumns == null)
			{
				// Also called from the designer, where a connection may not have been acquired
				// yet.
				if(connection == null)
					AcquireConnections(null);
				AcquireSchemaTable(SchemaQuery, true); // forcing reload
				sourceColumns = new string[schema.Rows.Count];

				for(int i = 0; i < schema.Rows.Count; i++)
					sourceColumns[i] = (string)schema.Rows[i][SchemaTableColumn.ColumnName];
			}
			return sourceColumns;
		}

		private bool ValidateInputMetaData()
		{
			int indx = -1;
			string columnName = String.Empty;
			int codePage = 0, length = 0, precision = 0, scale = 0;
			Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType dataType = 0;

			IDTSCustomProperty100 property;
			foreach (IDTSInputColumn100 iColumn in base.ComponentMetaData.InputCollection[0].InputColumnCollection)
			{
				property = iColumn.CustomPropertyCollection[ComponentStrings.ReferenceColumnProperty];

				string refColumn = property.Value as string;

				if (string.IsNullOrEmpty(refColumn))
				{
					OnError(ComponentStrings.ReferenceColumnNotSetMessage, iColumn.IdentificationString);
					return false;
				}

				// Getting schema info
				AcquireSchemaTable(SchemaQuery, true);
				indx = SsisHelpers.FindColumnIndex(refColumn, schema);
				if (indx > -1)
				{
					SsisHelpers.ReadColumnSchema(schema.Rows[indx], out columnName, out dataType, out length, out precision, out scale, out codePage);
					if (AreTypesCompatible(dataType, iColumn.DataType))
					{
						continue;
					}
					else
					{
						OnError(ComponentStrings.IncompatibleTypesMessage, iColumn.IdentificationString, refColumn, iColumn.DataType, dataType);
						return false;
					}
				}
				else
				{
					OnError(ComponentStrings.ReferenceColumnMissingMessage, iColumn.IdentificationString, refColumn);
					return false;
				}
			}

			return true;
		}

		private bool ValidateOutputMetaData()
		{
			int indx = -1;

			IDTSCustomProperty100 property;
			foreach (IDTSOutputColumn100 iColumn in base.ComponentMetaData.OutputCollection[0].OutputColumnCollection)
			{
				property = iColumn.CustomPropertyCollection[ComponentStrings.SourceColumnProperty];

				string sourceColumn = property.Value as string;

				if (string.IsNullOrEmpty(sourceColumn))
				{
					OnError(ComponentStrings.SourceColumnNotSetMessage, iColumn.IdentificationString);
					return false;
				}

				AcquireSchemaTable(SchemaQuery, true);
				indx = SsisHelpers.FindColumnIndex(sourceColumn, schema);

				if (indx == -1)
				{
					OnError(ComponentStrings.SourceColumnMissingMessage, iColumn.IdentificationString, sourceColumn);
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Construct the query for batch lookup.
		/// </summary>
		/// <returns></returns>
		private string ConstructBatchLookupQuery()
		{
			string columnList = Quote(joinLookupColumns[0].ColumnName);
			// Length is reused as the reader ordinal: join columns take 0..n-1 in select order.
			joinLookupColumns[0].Length = 0;
			Dictionary<string, ColumnInfo> dict = new Dictionary<string, ColumnInfo>();
			dict.Add(joinLookupColumns[0].ColumnName.ToUpper(), joinLookupColumns[0]);
			int cnt = 1;
			for (int i = 1; i < joinLookupColumns.Count; i++)
			{
				columnList = columnList + "," + Quote(joinLookupColumns[i].ColumnName);
				dict.Add(joinLookupColumns[i].ColumnName.ToUpper(), joinLookupColumns[i]);
				joinLookupColumns[i].Length = cnt;
				cnt++;
			}
			for (int i = 0; i < outputLookupColumns.Count; i++)
			{
				// The check ignores case, so an output column that is also a join column reuses
				// the join column's ordinal instead of being selected twice.
				if (!dict.ContainsKey(outputLookupColumns[i].ColumnName.ToUpper()))
				{
					columnList = columnList + "," + Quote(outputLookupColumns[i].ColumnName);
					outputLookupColumns[i].Length = cnt;
					cnt++;
				}
				else
					outputLookupColumns[i].Length = dict[outputLookupColumns[i].ColumnName.ToUpper()].Length;
			}

			// "{0}" is left as a literal placeholder that ProcessInput fills with the batch
			// conditions.
			return string.Format(@"SELECT {0} FROM {1} WHERE {2}", columnList, Quote(LookupObjectName), "{0}");
		}

		/// <summary>
		/// Quote the taget name using the IDbCommand object quote rule.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		protected virtual string Quote(string name)
		{
			return SsisHelpers.QuoteIfNeeded(name);
		}
		
		/// <summary>
		/// Try to construct a keyvalue from one buffer row.
		/// Only use values that are *not* null, so that lookups may skip complete rows.
		/// </summary>
		/// <param name="buffer"></param>
		/// <param name="rowBuffer"></param>
		/// <returns></returns>
		private object BuildJoinColumnCollectionFromBufferRow(PipelineBuffer buffer, object[] rowBuffer)
		{
			bool allKeysAreNull = true;
			for (int i = 0; i < joinLookupColumns.Count; i++)
			{
				object value = SsisHelpers.GetColumnValue(buffer, joinLookupColumns[i].SourceIndex, false);
				// normalize empty strings
				if (value is string && (string)value == string.Empty)
					value = null;

				// is everything null
				if (value != null)
				{
					allKeysAreNull = false;
					// lower-case values if this is supposed to be a case insensitive lookup
					// this is a performance-squishing move
					if (UseCaseInsensitiveLookup(joinLookupColumns[i]))
						value = value.ToString().ToLower();
				}

				rowBuffer[i] = value;
			}

			// With a single column, the raw value is the key; a null value still returns null.
			if (rowBuffer.Length > 1)
			{
				// multiple key lookup
				if (!allKeysAreNull)
					return new CompositeKey(rowBuffer);
				else
					return null; // this will dismiss the row in the processinput routine.
			}
			return rowBuffer[0];
		}

		/// <summary>
		/// Try to construct a keyvalue from one datarecord
		/// considering all different DBNull values to be null (completelly, not Array-wise).
		/// Otherwise there will never be a cache hit possible.
		/// </summary>
		/// <param name="record"></param>
		/// <returns>An object[] with data, or a single value</returns>
		private object GetKeyValueFromReader(IDataReader record)
		{
			// This must follow the same normalisation as BuildJoinColumnCollectionFromBufferRow,
			// or no cache hit is possible.
			if (joinLookupColumns.Count > 1)
			{
				bool allKeysAreNull = true;
				object[] joinKeys = new object[joinLookupColumns.Count];
				for (int i = 0; i < joinLookupColumns.Count; i++)
				{
					object value = GetReaderValue(record, joinLookupColumns[i]);
					if (value is string && (string)value == string.Empty)
						value = null;

					if (value != null)
					{
						allKeysAreNull = false;
						if (UseCaseInsensitiveLookup(joinLookupColumns[i]))
							value = value.ToString().ToLower();
					}

					joinKeys[i] = value;
				}
				if (!allKeysAreNull)
					return new CompositeKey(joinKeys);
				else
					return null;
			}

			object single = GetReaderValue(record, joinLookupColumns[0]);
			if (single is string && (string)single == string.Empty)
				single = null;

			if (single == null)
				return null;

			if (UseCaseInsensitiveLookup(joinLookupColumns[0]))
				return single.ToString().ToLower();

			return single;
		}

		/// <summary>
		/// Get all values from reader, encapsulated if more than one is present
		/// </summary>
		/// <param name="record"></param>
		/// <returns></returns>
		private object GetAllValuesFromReader(IDataReader record)
		{
			// A single output column is cached as a bare value; SetAllValuesInBufferFromArray
			// relies on the same count check to unwrap it.
			if (outputLookupColumns.Count > 1)
			{
				object[] retVal = new object[outputLookupColumns.Count];
				for (int i = 0; i < outputLookupColumns.Count; i++)
					retVal[i] = GetReaderValue(record, outputLookupColumns[i]);
				return retVal;
			}

			return GetReaderValue(record, outputLookupColumns[0]);
		}

		/// <summary>
		/// Set the values in the output buffer from the cached values.
		/// </summary>
		/// <param name="buffer"></param>
		/// <param name="rowArray"></param>
		private void SetAllValuesInBufferFromArray(PipelineBuffer buffer, object rowArray)
		{
			if (outputLookupColumns.Count > 1)
			{
				// normal operation - cast array and operate on each element
				object[] items = rowArray as object[];

				for (int i = 0; i < outputLookupColumns.Count; i++)
				{
					if (items[i] == null)
						buffer.SetNull(outputLookupColumns[i].SourceIndex);
					else
						buffer[outputLookupColumns[i].SourceIndex] = items[i];
				}
            }
			else
			{
				// sugar - direct iteration
				if (rowArray == null)
					buffer.SetNull(outputLookupColumns[0].SourceIndex);
				else
					buffer[outputLookupColumns[0].SourceIndex] = rowArray;
			}
		}

		/// <summary>
		/// Get an individual cell value from a data reader & catch DBNULLs
		/// </summary>
		/// <param name="dataReader"></param>
		/// <param name="info"></param>
		/// <returns></returns>
		private static object GetReaderValue(IDataReader dataReader, ColumnInfo info)
		{
			// info.Length holds the reader ordinal set in ConstructBatchLookupQuery, not a column
			// length.
			if (dataReader.IsDBNull(info.Length))
				return null;

			switch (info.DataType)
			{
				case DataType.DT_BOOL:
					return dataReader.GetBoolean(info.Length);
				case DataType.DT_UI1:
					return dataReader.GetByte(info.Length);
				case DataType.DT_I4:
					return dataReader.GetInt32(info.Length);
				case DataType.DT_I8:
					return dataReader.GetInt64(info.Length);
				case DataType.DT_R4:
					return dataReader.GetFloat(info.Length);
				case DataType.DT_R8:
					return dataReader.GetDouble(info.Length);
				case DataType.DT_CY:
				case DataType.DT_NUMERIC:
				case DataType.DT_DECIMAL:
					return dataReader.GetDecimal(info.Length);
				case DataType.DT_DBTIME:
					// DT_DBTIME is read as a DateTime and reduced to its TimeOfDay.
					return (dataReader.GetDateTime(info.Length)).TimeOfDay;
				case DataType.DT_DBDATE:
					return dataReader.GetDateTime(info.Length);
				case DataType.DT_DBTIMESTAMP:
					return dataReader.GetDateTime(info.Length);
				case DataType.DT_WSTR:
				case DataType.DT_TEXT:
					return dataReader.GetString(info.Length);
				case DataType.DT_GUID:
					return dataReader.GetGuid(info.Length);
				case DataType.DT_IMAGE:
					// DT_IMAGE values arrive as base64 text and are decoded into bytes.
					return Convert.FromBase64String(dataReader.GetString(info.Length));
				default:
					return dataReader.GetValue(info.Length);
			}
		}

		/// <summary>
		/// Create a database input value
		/// </summary>
		/// <param name="val"></param>
		/// <param name="info"></param>
		/// <returns></returns>
		protected virtual string ValueToString(object val, ColumnInfo info)
		{
			if (Type.GetTypeCode(info.ColumnType) == TypeCode.String)
				return "'" + val.ToString().Replace("'", "''") + "'";

			if (Type.GetTypeCode(info.ColumnType) == TypeCode.DateTime)
				return string.Format(CultureInfo.InvariantCulture, "'{0:yyyy-MM-dd HH:mm:ss.FFF}'", val);

			if (Type.GetTypeCode(info.ColumnType) == TypeCode.Decimal || Type.GetTypeCode(info.ColumnType) == TypeCode.Double)
				return "'" + Convert.ToDecimal(val, NumberFormatInfo.InvariantInfo).ToString(NumberFormatInfo.InvariantInfo) + "'";

			if (info.DataType == DataType.DT_GUID)
				return "'" + val.ToString() + "'";

			return val.ToString();
		}

		/// <summary>
		/// Set the error description to the buffer for the error with the specified column index of the buffer.
		/// </summary>
		/// <param name="buffer"></param>
		/// <param name="outputID"> Indicates the destination of error.</param>
		/// <param name="disposition"> Row disposition.</param>
		/// <param name="errorDescription"> Error description.</param>
		/// <param name="errorColumn">The error column index of the buffer.</param>
		/// <param name="innerException"></param>
		private void HandleLookupError(PipelineBuffer buffer, int outputID, DTSRowDisposition disposition, string errorDescription, int errorColumn, Exception innerException = null)
		{
			switch (disposition)
			{
				case DTSRowDisposition.RD_FailComponent:
				case DTSRowDisposition.RD_NotUsed:
					OnError(errorDescription);
					// The original exception is rethrown when there is one, so database errors
					// keep their type.
					if (innerException != null)
						throw innerException;
					throw new Exception(errorDescription);
				case DTSRowDisposition.RD_RedirectRow:
					if (errorDescriptionColumn != -1)
						buffer[errorDescriptionColumn] = (errorDescription != null && errorDescription.Length > RetValMaxLength) ? errorDescription.Substring(0, RetValMaxLength - 4) + " ..." : errorDescription;
					buffer.DirectErrorRow(outputID, errorColumn, -1);
					break;
				case DTSRowDisposition.RD_IgnoreFailure:
					// Ignore
					break;
			}
		}

		/// <summary>
		/// Construct exception message for no lookup record condition.
		/// </summary>
		/// <param name="objectName"> The lookup object name.</param>
		/// <param name="lookupColumns"> The collection of the lookup columns infomation.</param>
		/// <param name="values"> Lookup values.</param>
		/// <returns></returns>
		private static string BuildExceptionMessageForNoLookupRecord(string objectName, List<ColumnInfo> lookupColumns, object[] values)
		{
			string message = null;
			if (lookupColumns.Count == 1)
				message = string.Format("No record found in object '{0}' for lookup by column '{1}' = {2}.", objectName, lookupColumns[0].ColumnName, (values[0] == null ? "NULL" : "'" + values[0].ToString() + "'"));
			else
			{
				string columns = string.Empty;
				for (int i = 0; i < lookupColumns.Count; i++)
				{
					ColumnInfo cInfo  = lookupColumns[i];
					columns = columns + cInfo.ColumnName + " = " + (values[i] == null ? "NULL" : "'" + values[i].ToString() + "'");
					if (i < lookupColumns.Count - 1)
						columns += ",";
				}
				message = string.Format("No record found in object '{0}' for lookup by columns ({1}).", objectName, columns);
			}
			return message;
		}

		/// <summary>
		/// Construct exception message for multiple lookup reocrds.
		/// </summary>
		/// <param name="objectName"> The lookup object name.</param>
		/// <param name="lookupColumns"> The collection of the lookup columns infomation.</param>
		/// <param name="values"> Lookup values.</param>
		/// <returns></returns>
		private static string BuildExceptionMessageForMultipleLookupRecords(string objectName, List<ColumnInfo> lookupColumns, object[] values)
		{
			string message = null;
			if (lookupColumns.Count == 1)
				message = string.Format("The specified lookup by column '{0}' = {1} is ambiguous.", lookupColumns[0].ColumnName, (values[0] == null ? "NULL" : "'" + values[0].ToString() + "'"));
			else
			{
				string columns = string.Empty;
				for (int i = 0; i < lookupColumns.Count; i++)
				{
					ColumnInfo cInfo = lookupColumns[i];
					columns = columns + cInfo.ColumnName + " = " + (values[i] == null ? "NULL" : "'" + values[i].ToString() + "'");
					if (i < lookupColumns.Count - 1)
						columns += ",";
				}
				message = string.Format("The specified lookup by columns ({0}) is ambiguous.", columns);
			}
			// No separator is added, so this sentence follows the previous one directly.
			message = message + string.Format("The '{0}' object must return at most one row for the specified lookup condition.", objectName);
			return message;
		}

		internal static bool AreTypesCompatible(
			Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType referenceDataType, Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType inputDataType)
		{
			bool fakeDataType = false; // dummy, not used

			// Both types are first mapped to their managed-compatible forms, so types sharing a
			// managed form count as compatible.
			referenceDataType = PipelineComponent.ConvertBufferDataTypeToFitManaged(referenceDataType, ref fakeDataType);
			inputDataType = PipelineComponent.ConvertBufferDataTypeToFitManaged(inputDataType, ref fakeDataType);

			if (referenceDataType != inputDataType)
				return false;

			return true;
		}
	}
}
