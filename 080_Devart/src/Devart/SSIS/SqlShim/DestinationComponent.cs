/*
 * Implements the shared logic of an SSIS destination that bulk-loads pipeline rows into a named
 * target object through a loader supplied by a derived class. At design time it creates the custom
 * properties, the input and two synchronous outputs, then validates that layout and keeps the
 * input's external metadata matched to the schema read from the target. At run time, PreExecute
 * reads the schema, finds the buffer indexes of the output columns, builds columnsInfo and then
 * the loader, in that order, because each step uses the one before. ProcessInput copies each
 * buffer into the loader and calls Load. ProcessResults then routes every row to the error output
 * or the record id output, and PostExecute releases the loader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using System.Linq;
using Devart.SSIS.Common.Design;

namespace Devart.SSIS.SqlShim
{
    /// <summary>
    /// Base class for destination components.
    /// </summary>
    public abstract class DestinationComponent : BaseComponent
    {
        protected bool cancel;
        protected bool isConnected;
        protected List<ColumnInfo> columnsInfo;
        protected const int ErrorDescLenght = 1024;
        /// <summary>
        /// Buffer index of the ErrorDescription column, set in PreExecute; it stays -1 when the
        /// error output is not attached or the lookup fails, and ProcessResults then writes no
        /// description.
        /// </summary>
        protected int errorDescIdx = -1;
        /// <summary>
        /// Buffer index of the record id output's column; -1 means no id value is written back for
        /// the row.
        /// </summary>
        protected int recordId = -1;

        /// <summary>
        /// Created by PrepareLoader in PreExecute, reused for every buffer, and disposed in
        /// PostExecute.
        /// </summary>
        protected Devart.Common.DataLoader loader;

        protected string ObjectName
        {
            // Read by the literal property name created in ProvideComponentProperties; Validate
            // rejects a null or empty value before execution.
            get { return (string)ComponentMetaData.CustomPropertyCollection["ObjectName"].Value; }
        }

        protected DestinationAction Action
        {
            get { return (DestinationAction)ComponentMetaData.CustomPropertyCollection["Action"].Value; }
        }

        protected int BatchSize
        {
            // Looked up through ComponentStrings.BatchSizeProperty, whose value matches the name
            // given to the property at design time.
            get { return (int)SsisHelpers.FindCustomProperty(ComponentMetaData, ComponentStrings.BatchSizeProperty).Value; }
        }

        protected virtual string SchemaQuery
        {
            // The quoted object name goes into a SELECT * query, which AcquireSchemaTable runs to
            // fill the schema table. It is virtual, so a derived class can supply a query in its
            // own dialect.
            get { return string.Format("SELECT * FROM {0}", Devart.Data.DataUtilities.QuoteIdentifier(ObjectName)); }
        }

        /// <summary>
        /// Returns default destination batch size.
        /// </summary>
        protected abstract int DefaultBatchSize { get; }

        #region Design-time methods

        /// <summary>
        /// Creates a default component's design.
        /// </summary>
        public override void ProvideComponentProperties()
        {
            base.ProvideComponentProperties();

            IDTSCustomProperty100 objectName = ComponentMetaData.CustomPropertyCollection.New();
            objectName.Name = "ObjectName";
            objectName.Description = "The name of the CRM object to copy data into.";
            objectName.TypeConverter = typeof(TablesListConverter).AssemblyQualifiedName;

            IDTSCustomProperty100 action = ComponentMetaData.CustomPropertyCollection.New();
            action.Name = "Action";
            action.TypeConverter = typeof(DestinationAction).AssemblyQualifiedName;
            action.Description = "Destination action";

            // New components start with the Insert action; CheckAction later decides whether the
            // chosen action is allowed.
            action.Value = DestinationAction.Insert;

            IDTSCustomProperty100 batchSize = ComponentMetaData.CustomPropertyCollection.New();
            batchSize.Name = "BatchSize";
            batchSize.Description = "The max number of records loaded in one batch. Ignored for some cloud sources.";
            // Each derived class sets its own default, which PrepareLoader copies into the
            // loader's BatchSize.
            batchSize.Value = DefaultBatchSize;

            IDTSInput100 input = ComponentMetaData.InputCollection.New();
            input.Name = "input";
            input.HasSideEffects = true;
            // By default any row error fails the component; ProcessInput redirects rows only when
            // this is changed to RD_RedirectRow.
            input.ErrorRowDisposition = DTSRowDisposition.RD_FailComponent;
            input.ErrorOrTruncationOperation = "Insert operation";
            input.ExternalMetadataColumnCollection.IsUsed = true;

            ComponentMetaData.UsesDispositions = true;

            // The error output is created first, so it sits at OutputCollection[0], the position
            // where PreExecute and ProcessInput look for it.
            IDTSOutput100 output = ComponentMetaData.OutputCollection.New();
            output.Name = "Error Output";
            output.IsErrorOut = true;
            // Both outputs share exclusion group 1 and are synchronous with the input, so
            // ProcessResults sends each buffer row to at most one of them.
            output.ExclusionGroup = 1;
            output.SynchronousInputID = input.ID;

            IDTSOutputColumn100 errorDesc = output.OutputColumnCollection.New();
            errorDesc.Name = "ErrorDescription";
            // The 1024-character width set here is the limit ProcessResults uses when it truncates
            // load error text.
            errorDesc.SetDataTypeProperties(DataType.DT_WSTR, ErrorDescLenght, 0, 0, 0);

            // The record id output becomes OutputCollection[1]; run-time code treats that position
            // as optional and checks the output count first.
            IDTSOutput100 id = ComponentMetaData.OutputCollection.New();
            id.Name = "RecordId Output";
            id.ExclusionGroup = 1;
            id.SynchronousInputID = input.ID;

            errorDesc = id.OutputColumnCollection.New();
            errorDesc.Name = "Id";
            SetupIdColumn(errorDesc);
        }

        protected abstract void SetupIdColumn(IDTSOutputColumn100 column);

        /// <summary>
        /// Checks the specified component against the component design.
        /// </summary>
        /// <returns>One of the DTSValidationStatus values.</returns>
        public override DTSValidationStatus Validate()
        {
            // The checks run in a fixed order and stop at the first failure, so a component
            // reports only one problem per call.
            DTSValidationStatus result = base.Validate();

            if (result != DTSValidationStatus.VS_ISVALID)
                return result;

            result = CheckAction();

            if (result != DTSValidationStatus.VS_ISVALID)
                return result;

            if (ComponentMetaData.InputCollection.Count != 1)
            {
                OnError("The number of inputs is incorrect. There must be exactly {0} inputs.", new object[] { "1" });

                return DTSValidationStatus.VS_ISCORRUPT;
            }

            // Two outputs are the most allowed, the error output and the record id output; any
            // third output marks the component as corrupt.
            if (ComponentMetaData.OutputCollection.Count > 2)
            {
                OnError("The number of outputs is incorrect. There must be {0} outputs.", new object[] { " < 3" });

                return DTSValidationStatus.VS_ISCORRUPT;
            }

            IDTSCustomProperty100 objectName = ComponentMetaData.CustomPropertyCollection["ObjectName"];
            if (objectName.Value == null || ((string)objectName.Value).Length == 0)
            {
                OnError("The name of the crm object is not specified.");

                return DTSValidationStatus.VS_ISBROKEN;
            }

            // With no external metadata columns the status is VS_NEEDSNEWMETADATA, which lets the
            // designer call ReinitializeMetaData to rebuild them.
            if (ComponentMetaData.InputCollection[0].ExternalMetadataColumnCollection.Count == 0)
            {
                OnError("The number of external metdata columns for {0} cannot be zero.", new object[] { ComponentMetaData.InputCollection[0].IdentificationString });

                return DTSValidationStatus.VS_NEEDSNEWMETADATA;
            }

            if (ComponentMetaData.InputCollection[0].InputColumnCollection.Count == 0)
            {
                OnError("The number of input columns for {0} cannot be zero.", new object[] { ComponentMetaData.InputCollection[0].IdentificationString });

                return DTSValidationStatus.VS_ISBROKEN;
            }

            // The schema comparison against the live target runs only when
            // ValidateExternalMetadata is set. The check that input columns map to existing
            // external columns always runs.
            if (ComponentMetaData.ValidateExternalMetadata)
                result = ValidateExternalMetaData();

            if (result != DTSValidationStatus.VS_ISVALID)
                return result;

            result = ValidateExternalMetadataColumns();

            return result;
        }

        /// <summary>
        /// Reinitializes the metadata.
        /// </summary>
        public override void ReinitializeMetaData()
        {
            // Rebuilds the external metadata from the current schema and keeps the IDs of columns
            // whose names still match. Example: external columns A and B with schema columns A and
            // C leaves A updated in place, adds C, and removes B together with any input column
            // mapped to B.
            AcquireSchemaTable(SchemaQuery, false);

            IDTSExternalMetadataColumnCollection100 metaDataColumns = ComponentMetaData.InputCollection[0].ExternalMetadataColumnCollection;
            IDTSInputColumnCollection100 inputColumns = ComponentMetaData.InputCollection[0].InputColumnCollection;

            Dictionary<string, IDTSExternalMetadataColumn100> metaDataColumnsDictionary = new Dictionary<string, IDTSExternalMetadataColumn100>();
            // Indexes the existing external columns by name so matching schema columns reuse their
            // IDs; entries still left at the end have no counterpart in the schema.
            foreach (IDTSExternalMetadataColumn100 metadataColumn in metaDataColumns)
                metaDataColumnsDictionary.Add(metadataColumn.Name, metadataColumn);

            Dictionary<int, int> inputColumnsDeletion = new Dictionary<int, int>();
            foreach (IDTSInputColumn100 column in ComponentMetaData.InputCollection[0].InputColumnCollection)
                inputColumnsDeletion.Add(column.ID, column.ExternalMetadataColumnID);

            string colName = string.Empty;
            DataType colDataType = DataType.DT_EMPTY;
            int colLength = 0;
            int colScale = 0;
            int colPrecision = 0;
            int colCodePage = 0;

            IDTSExternalMetadataColumn100 metaDataColumn = null;
            Hashtable metaDataColumns2Save = new Hashtable();
            for (int i = 0; i < schema.Rows.Count; i++)
            {
                SsisHelpers.ReadColumnSchema(schema.Rows[i], out colName, out colDataType, out colLength, out colScale, out colPrecision, out colCodePage);

                // A matched name is removed from the dictionary, which stops it from being deleted
                // in the cleanup pass below.
                if (metaDataColumnsDictionary.ContainsKey(colName))
                {
                    metaDataColumn = metaDataColumnsDictionary[colName];
                    metaDataColumnsDictionary.Remove(colName);
                }
                else
                {
                    // An unmatched schema column gets a new external column inserted at position
                    // i, following the schema row order.
                    metaDataColumn = metaDataColumns.NewAt(i);
                }

                // Holds the external column IDs that survive this pass; the input-column cleanup
                // checks against this set.
                metaDataColumns2Save.Add(metaDataColumn.ID, null);

                metaDataColumn.Name = colName;
                metaDataColumn.DataType = colDataType;
                metaDataColumn.Length = colLength;
                metaDataColumn.Scale = colScale;
                metaDataColumn.Precision = colPrecision;
                metaDataColumn.CodePage = colCodePage;
            }

            //delete unsynchronized
            if (metaDataColumnsDictionary.Count > 0)
            {
                foreach (KeyValuePair<string, IDTSExternalMetadataColumn100> kvp in metaDataColumnsDictionary)
                    metaDataColumns.RemoveObjectByID(kvp.Value.ID);
            }

            //delete unsynchronized input columns
            foreach (KeyValuePair<int, int> kvp in inputColumnsDeletion)
                if (!metaDataColumns2Save.ContainsKey(kvp.Value))
                    inputColumns.RemoveObjectByID(kvp.Key);
        }

        #endregion


        #region Execution methods

        /// <summary>
        /// Performs pre-execution component initialization.
        /// </summary>
        public override void PreExecute()
        {
            // The connection is expected to be open before execution starts; without it the schema
            // cannot be read.
            if (connection == null)
                throw new Exception("Connection must be open.");

            // The schema has to be loaded first, because ProcessColumnInformation reads the key
            // row from it.
            AcquireSchemaTable(SchemaQuery, true);

            IDTSInput100 input = ComponentMetaData.InputCollection[0];
            IDTSOutput100 errorOutput = ComponentMetaData.OutputCollection[0];
            IDTSOutput100 recordIdOutput = ComponentMetaData.OutputCollection.Count > 1 ? ComponentMetaData.OutputCollection[1] : null;

            if (errorOutput.IsAttached)
            {
                try
                {
                    // If the lookup throws, the exception is swallowed and the index stays -1, so
                    // execution continues without writing error descriptions.
                    errorDescIdx = BufferManager.FindColumnByLineageID(input.Buffer, errorOutput.OutputColumnCollection["ErrorDescription"].LineageID);
                }
                catch (Exception)
                {
                }
            }

            if (recordIdOutput != null && recordIdOutput.IsAttached)
            {
                try
                {
                    recordId = BufferManager.FindColumnByLineageID(input.Buffer, recordIdOutput.OutputColumnCollection[0].LineageID);
                }
                catch (Exception)
                {
                }
            }

            // columnsInfo has to exist before PrepareLoader runs, since the loader's columns are
            // added from it in the same order.
            ProcessColumnInformation();

            loader = PrepareLoader();
        }

        /// <summary>
        /// Processes the buffer.
        /// </summary>
        /// <param name="inputID">Input identifier.</param>
        /// <param name="buffer">Pipeline buffer.</param>
        public override void ProcessInput(int inputID, PipelineBuffer buffer)
        {
            IDTSInput100 input = ComponentMetaData.InputCollection[0];
            IDTSOutput100 errorOutput = ComponentMetaData.OutputCollection[0];
            IDTSOutput100 output = ComponentMetaData.OutputCollection.Count > 1 ? ComponentMetaData.OutputCollection[1] : null;

            // Only a buffer that is not flagged EndOfRowset is loaded, and each such buffer is
            // sent to the loader as its own load.
            if (!buffer.EndOfRowset)
            {
                try
                {
                    // Clearing drops rows left from the previous buffer, so each Load holds only
                    // this buffer's rows.
                    loader.Clear();
                    while (buffer.NextRow())
                        SetLoaderFields(buffer);

                    // NextRow moved past the last row, so the position is reset to 0.
                    // ProcessResults can then match each load result to the buffer row at the same
                    // index.
                    buffer.CurrentRow = 0;
                    ProcessResults(buffer, output, errorOutput, input.ErrorRowDisposition == DTSRowDisposition.RD_RedirectRow);
                }
                catch (Exception exception)
                {
                    // Under RD_IgnoreFailure the exception is swallowed and this buffer's rows go
                    // to no output. Otherwise the error is reported and rethrown, which fails the
                    // component.
                    if (input.ErrorRowDisposition != DTSRowDisposition.RD_IgnoreFailure)
                    {
                        OnError("An exception has occurred during {0} operation, the message returned from the provider is:\r\n{1}", Action.ToString().ToLower(), SsisHelpers.GetInnermostMessage(exception));
                        throw new Exception(Messages.Format("An exception has occurred during {0} operation, the message returned from the provider is:\r\n{1}", Action.ToString().ToLower(), SsisHelpers.GetInnermostMessage(exception)), exception);
                    }
                }
            }
        }

        /// <summary>
        /// Performs post-execution component processing.
        /// </summary>
        public override void PostExecute()
        {
            // Resets the per-execution state so a later PreExecute starts from -1 indexes and a
            // fresh loader.
            errorDescIdx = -1;
            recordId = -1;

            columnsInfo = null;

            if (loader != null)
            {
                loader.Dispose();
                loader = null;
            }
        }

        #endregion

        /// <summary>
        /// Builds one ColumnInfo per input column, in input column order, with its buffer index,
        /// external name, data type and the managed type used for loading.
        /// </summary>
        protected virtual void ProcessColumnInformation()
        {
            IDTSInput100 input = ComponentMetaData.InputCollection[0];

            IDTSInputColumnCollection100 inputColumns = input.InputColumnCollection;
            columnsInfo = new List<ColumnInfo>(inputColumns.Count);
            bool systemTypeWasChanged = false;

            // The schema's key column is the first candidate. IsNullable is set to true only for
            // the column whose name equals this key name, or for no column when no key row exists.
            DataRow idRow = SsisHelpers.FindKeyRow(schema);
            string idName = idRow != null ? (string)idRow[SchemaTableColumn.ColumnName] : string.Empty;
            List<string> keyColumns = new List<string>();

            for (int j = 0; j < inputColumns.Count; j++)
            {
                // create local column info object
                ColumnInfo columnInfo = CreateColumnInfo();

                try
                {
                    columnInfo.SourceIndex = BufferManager.FindColumnByLineageID(input.Buffer, inputColumns[j].LineageID);
                }
                catch (Exception e)
                {
                    // A column missing from the buffer is a hard failure, because SetLoaderFields
                    // reads every value through SourceIndex.
                    throw new InvalidOperationException(Messages.Format("Cannot find the column with LineageID {0} in input buffer.", inputColumns[j].LineageID.ToString()), e);
                }

                IDTSExternalMetadataColumn100 metaColumn = input.ExternalMetadataColumnCollection.FindObjectByID(inputColumns[j].ExternalMetadataColumnID);
                columnInfo.ColumnName = metaColumn.Name;
                columnInfo.DataType = metaColumn.DataType;
                columnInfo.IsNullable = metaColumn.Name.Equals(idName);

                // DT_IMAGE maps directly to byte[]; every other type goes through the pipeline's
                // managed-type conversion.
                if (metaColumn.DataType == DataType.DT_IMAGE)
                    columnInfo.ColumnType = typeof(byte[]);
                else
                    columnInfo.ColumnType = PipelineComponent.BufferTypeToDataRecordType(PipelineComponent.ConvertBufferDataTypeToFitManaged(metaColumn.DataType, ref systemTypeWasChanged));

                IDTSCustomProperty100 isKeyProp = null;
                try
                {
                    // Columns without an "iskey" custom property throw when looked up; the empty
                    // catch treats them as not being keys.
                    isKeyProp = metaColumn.CustomPropertyCollection["iskey"];
                }
                catch { }

                if (isKeyProp != null && isKeyProp.Value != null && (bool)isKeyProp.Value == true)
                    keyColumns.Add(metaColumn.Name);

                columnsInfo.Add(columnInfo);
            }

            // Any "iskey" flag overrides the schema key. For example, with key columns X and Y,
            // IsNullable becomes true only for X and Y, including when the schema key row named
            // another column.
            if (keyColumns.Count > 0)
            {
                foreach (ColumnInfo columnInfo in columnsInfo)
                {
                    columnInfo.IsNullable = keyColumns.Contains(columnInfo.ColumnName);
                }
            }
        }

        /// <summary>
        /// Virtual factory, so a derived class can supply a ColumnInfo subtype carrying extra
        /// per-column data.
        /// </summary>
        protected virtual ColumnInfo CreateColumnInfo()
        {
            return new ColumnInfo();
        }

        protected virtual Devart.Common.DataLoader PrepareLoader()
        {
            // The cast needs CreateLoader to return a Devart.Data.BulkLoader; any other loader
            // type throws InvalidCastException here.
            Devart.Data.BulkLoader loader = (Devart.Data.BulkLoader)CreateLoader();
            // preparing loader for load
            loader.BatchSize = BatchSize;

            // Each of the four listed actions maps to the loader mode of the same name. An action
            // outside the switch leaves the loader's mode as it was created.
            switch (Action)
            {
                case DestinationAction.Insert:
                    loader.Mode = Devart.Data.LoaderMode.Insert;
                    break;
                case DestinationAction.Update:
                    loader.Mode = Devart.Data.LoaderMode.Update;
                    break;
                case DestinationAction.Delete:
                    loader.Mode = Devart.Data.LoaderMode.Delete;
                    break;
                case DestinationAction.Upsert:
                    loader.Mode = Devart.Data.LoaderMode.Upsert;
                    break;
            }

            // Loader columns are added in columnsInfo order, so loader column i matches
            // columnsInfo[i] when SetLoaderFields copies values by index.
            for (int i = 0; i < columnsInfo.Count; i++)
                loader.Columns.AddColumn(columnsInfo[i].ColumnName, SsisHelpers.ToDbType(columnsInfo[i].DataType), 0, 0, 0);

            return loader;
        }

        protected abstract Devart.Common.DataLoader CreateLoader();

        /// <summary>
        /// Copies the current buffer row into the loader by position, then advances the loader.
        /// ProcessInput calls it once for each row.
        /// </summary>
        protected virtual void SetLoaderFields(PipelineBuffer buffer)
        {
            for (int i = 0; i < columnsInfo.Count; i++)
            {
                loader.SetValue(i, SsisHelpers.GetColumnValue(buffer, columnsInfo[i].SourceIndex, false));
            }

            // prepares for next row
            loader.NextRow();
        }

        /// <summary>
        /// Runs the load and then walks the load results and buffer rows together: result i decides
        /// where row i goes. A result with a name is treated as an error for that row; any other
        /// result sends the row to the record id output.
        /// </summary>
        protected virtual void ProcessResults(PipelineBuffer buffer, IDTSOutput100 output, IDTSOutput100 errorOutput, bool redirect)
        {
            try
            {
                loader.Load();
            }
            catch (Devart.Data.BulkLoadException)
            {
                // With redirect on, the BulkLoadException is not rethrown, so the per-row results
                // below route the failed rows to the error output.
                if (!redirect)
                {
                    string errors = "Load failed.";
                    // The message lists the result names whose IsNullable is false and whose Name
                    // is not empty, each on its own line after "Errors:".
                    Devart.Data.ParameterValue[] loadErrors = ((Devart.Data.BulkLoader)loader).GetResults().Where(p => !p.IsNullable && !string.IsNullOrEmpty(p.Name)).ToArray();
                    if (loadErrors.Length > 0)
                    {
                        errors += "Errors:";
                        foreach (Devart.Data.ParameterValue error in loadErrors)
                            errors += Environment.NewLine + error.Name;
                    }

                    throw new Exception(errors);
                }
            }
            
            Devart.Data.ParameterValue[] returnData = ((Devart.Data.BulkLoader)loader).GetResults();
            for (int i = 0; i < returnData.Length; i++)
            {
                if (returnData[i].Name != null)
                {
                    if (errorDescIdx != -1)
                        buffer[errorDescIdx] = (returnData[i].Name.Length > ErrorDescLenght) ? returnData[i].Name.Substring(0, ErrorDescLenght) : returnData[i].Name;
                    // Both -1 arguments send the row to the error output with no specific error
                    // code or column.
                    buffer.DirectErrorRow(errorOutput.ID, -1, -1);
                }
                else if (output != null)
                {
                    if (recordId != -1)
                    {
                        // The value is written using the id column's declared type, which
                        // SetupIdColumn set when the output was created.
                        DataType type = output.OutputColumnCollection[0].DataType;
                        SsisHelpers.SetColumnValue(buffer, recordId, type, returnData[i].Value);
                    }
                    // direct each record that we send
                    buffer.DirectRow(output.ID);
                }
                // Moves the buffer forward in step with the results index, keeping row i matched
                // to result i.
                buffer.NextRow();
            }
        }

        /// <summary>
        /// Rejects Upsert and HardDelete and accepts any other action. It is virtual, so a derived
        /// class can accept a different set.
        /// </summary>
        protected virtual DTSValidationStatus CheckAction()
        {
            if (Action == DestinationAction.Upsert || Action == DestinationAction.HardDelete)
            {
                OnError("The \"{0}\" component does not support the \"{1}\" action.", ComponentMetaData.Name, Action);

                return DTSValidationStatus.VS_ISBROKEN;
            }

            return DTSValidationStatus.VS_ISVALID;
        }

        DTSValidationStatus ValidateExternalMetaData()
        {
            // Reads the live schema again and compares each external column with the schema column
            // of the same name.
            AcquireSchemaTable(SchemaQuery, true);

            int idx = -1;
            string colName = string.Empty;
            int colLength = 0;
            int colScale = 0;
            int colCodePage = 0;
            int colPrecision = 0;
            DataType colDataType = DataType.DT_EMPTY;

            string errMsg = string.Empty;
            bool isUsed = false;

            // Marks which schema rows were matched by an external column; unmarked rows are
            // reported afterwards as new columns.
            bool[] checkedColumns = new bool[schema.Rows.Count];
            IDTSExternalMetadataColumnCollection100 metadataColumns = ComponentMetaData.InputCollection[0].ExternalMetadataColumnCollection;
           Hashtable usedMetadataColumns = new Hashtable(ComponentMetaData.InputCollection[0].InputColumnCollection.Count);
            for (int j = 0; j < ComponentMetaData.InputCollection[0].InputColumnCollection.Count; j++)
                usedMetadataColumns[ComponentMetaData.InputCollection[0].InputColumnCollection[j].ExternalMetadataColumnID] = null;
            for (int i = 0; i < metadataColumns.Count; i++)
            {
                idx = SsisHelpers.FindColumnIndex(metadataColumns[i].Name, schema);
                isUsed = usedMetadataColumns.ContainsKey(metadataColumns[i].ID);
                if (idx > -1)
                {
                    //check schema mathcing
                    SsisHelpers.ReadColumnSchema(schema.Rows[idx], out colName, out colDataType, out colLength, out colScale, out colPrecision, out colCodePage);
                    // A mismatch on a column in use returns VS_NEEDSNEWMETADATA at once. A
                    // mismatch on an unused column only produces a warning, and the check goes on.
                    if (!SsisHelpers.ValidateExternalColumn(metadataColumns[i], colDataType, colLength, colScale, colPrecision, colCodePage, out errMsg, false))
                        if (isUsed)
                        {
                            OnError("The {0} has been out of synchronization with the source column.\r\nThe latest column has {1}.\r\nUse advanced editor to refresh available source columns.", metadataColumns[i].IdentificationString, errMsg);
                            return DTSValidationStatus.VS_NEEDSNEWMETADATA;
                        }
                        else
                            OnWarning("The {0} has been out of synchronization with the source column.\r\nThe latest column has {1}.\r\nUse advanced editor to refresh available source columns.", metadataColumns[i].IdentificationString, errMsg);

                    checkedColumns[idx] = true;
                }
                else
                {
                    // The same rule applies to a column missing from the schema: an error if the
                    // column is mapped, a warning if not.
                    if (isUsed)
                    {
                        OnError("The {0} does not exist in the source. It may have been removed or renamed.\r\nUse Advanced Editor to refresh the available source columns if needed.", metadataColumns[i].IdentificationString);
                        return DTSValidationStatus.VS_NEEDSNEWMETADATA;
                    }
                    else
                        OnWarning("The {0} does not exist in the source. It may have been removed or renamed.\r\nUse Advanced Editor to refresh the available source columns if needed.", metadataColumns[i].IdentificationString);
                }
            }

            // Schema columns that no external column matched are reported only as warnings and do
            // not fail validation.
            for (int i = 0; i < checkedColumns.Length; i++)
                if (!checkedColumns[i])
                    OnWarning("A new column with name {0} has been added to the external source object. Use advanced editor to refresh available source columns if needed.", (string)schema.Rows[i][SchemaTableColumn.ColumnName]);

            return DTSValidationStatus.VS_ISVALID;
        }

        DTSValidationStatus ValidateExternalMetadataColumns()
        {
            IDTSInputColumnCollection100 inputColumnCollection = ComponentMetaData.InputCollection[0].InputColumnCollection;
            IDTSExternalMetadataColumnCollection100 externalMetaDataColumnCollection = ComponentMetaData.InputCollection[0].ExternalMetadataColumnCollection;

            for (int i = 0; i < inputColumnCollection.Count; i++)
            {
                try
                {
                    // FindObjectByID throws a COMException when no external column has the mapped
                    // ID; that exception is the signal that the mapping is broken.
                    externalMetaDataColumnCollection.FindObjectByID(inputColumnCollection[i].ExternalMetadataColumnID);
                }
                catch (COMException)
                {
                    OnError("The {0} is mapped to an external metadata column that does not exist.", inputColumnCollection[i].IdentificationString);

                    return DTSValidationStatus.VS_ISBROKEN;
                }
            }

            return DTSValidationStatus.VS_ISVALID;
        }

        /// <summary>
        /// Holds the names and descriptions used for the component's properties, input and outputs.
        /// The BatchSize getter uses BatchSizeProperty to find its property.
        /// </summary>
        protected class ComponentStrings
        {
            public const string ObjectNameProperty = "ObjectName";
            public const string ObjectNameDescription = "The name of the CRM object to copy data into.";

            public const string InputName = "input";
            public const string InsertOperationName = "Insert operation";

            public const string ErrorOutputName = "Error Output";
            public const string ErrorDescriptionColumn = "ErrorDescription";
            public const string RecordIdOutputName = "RecordID Output";
            public const string RecordIdColumn = "RecordID";
            public const string ActionProperty = "Action";
            public const string ActionDescription = "Destination action";
            public const string BatchSizeProperty = "BatchSize";
            public const string BatchSizeDescription = "The max number of records loaded in one batch. Ignored for some cloud sources.";
        }
    }
}
