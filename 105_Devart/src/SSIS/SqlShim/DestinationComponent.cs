/*
 * Writes SSIS pipeline rows into a named database object through a bulk DataLoader that a subclass
 * supplies. At design time it declares the ObjectName, Action and BatchSize properties, one input
 * and two outputs. It also rebuilds the external metadata columns from a SELECT * schema query and
 * checks that the input columns still map onto that schema. At run time PreExecute finds the
 * output columns in the input buffer, builds the columnsInfo list and configures the loader.
 * ProcessInput then feeds each buffer's rows to the loader, flushes it and walks the loader's
 * per-row results to route every row. PostExecute resets that per-execution state and disposes the
 * loader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Runtime.InteropServices;
using Devart.Common;
using Devart.Data;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.SqlShim
{
    /// <summary>
    /// Subclasses provide the default batch size, the Id column's data type and the concrete
    /// loader. PrepareLoader and ProcessResults cast the loader to BulkLoader, so CreateLoader has
    /// to return one.
    /// </summary>
    public abstract class DestinationComponent : BaseComponent
    {
        #region Fields

        /// <summary>
        /// Length in characters of the DT_WSTR error description column. ProcessResults cuts longer
        /// loader messages to this many characters.
        /// </summary>
        protected const int ErrorDescLenght = 1024;

        /// <summary>
        /// Buffer indexes of the error description and record id columns, resolved in PreExecute.
        /// -1 means the output is not attached or the lookup failed, and ProcessResults then skips
        /// writing that value.
        /// </summary>
        protected int errorDescIdx = -1, recordId = -1;
        protected bool cancel;
        protected bool isConnected;
        /// <summary>
        /// Filled by ProcessColumnInformation in input column order. The loader's declared columns
        /// and the field indexes used by SetLoaderFields both follow this order.
        /// </summary>
        protected List<SqlShim.ColumnInfo> columnsInfo = null;

        /// <summary>
        /// Created in PreExecute and disposed and nulled in PostExecute, so it only exists during
        /// an execution.
        /// </summary>
        protected DataLoader loader;

        #endregion

        #region Properties

        protected abstract int DefaultBatchSize { get; }

        protected string ObjectName
        {
            get
            {
                // The stored value is cast directly, so it is null until a name is set. Validate
                // reports a null or empty name as broken.
                return (string)this.ComponentMetaData.CustomPropertyCollection[DestinationStrings.ObjectNameProperty].Value;
            }
        }

        protected DestinationAction Action
        {
            get
            {
                // Casts the stored property value straight to the enum. ProvideComponentProperties
                // sets Insert as the initial value.
                return (DestinationAction)this.ComponentMetaData.CustomPropertyCollection[DestinationStrings.ActionProperty].Value;
            }
        }

        protected int BatchSize
        {
            get
            {
                return (int)SqlShim.SsisHelper.GetCustomProperty(this.ComponentMetaData, DestinationStrings.BatchSizeProperty).Value;
            }
        }

        #endregion

        #region SchemaQuery

        protected virtual string SchemaQuery
        {
            get
            {
                // Used only to obtain the object's schema table; the name goes through
                // Quoter.NameNoMangle before it is put into the text. Subclasses can override this
                // when a different query is needed.
                return string.Format("SELECT * FROM {0}", Quoter.NameNoMangle(ObjectName));
            }
        }

        #endregion

        #region Methods

        protected abstract void SetupIdColumn(IDTSOutputColumn100 column);

        protected abstract DataLoader CreateLoader();

        #region Design-time

        public override void ProvideComponentProperties()
        {
            base.ProvideComponentProperties();

            // ObjectName gets no default value, and the TablesListConverter type name lets the
            // property editor offer the available objects.
            IDTSCustomProperty100 property = ComponentMetaData.CustomPropertyCollection.New();
            property.Name = DestinationStrings.ObjectNameProperty;
            property.Description = DestinationStrings.ObjectNameDescription;
            property.TypeConverter = typeof(Common.Design.TablesListConverter).AssemblyQualifiedName;

            property = ComponentMetaData.CustomPropertyCollection.New();
            property.Name = DestinationStrings.ActionProperty;
            property.TypeConverter = typeof(DestinationAction).AssemblyQualifiedName;
            property.Description = DestinationStrings.ActionDescription;
            property.Value = DestinationAction.Insert;

            property = ComponentMetaData.CustomPropertyCollection.New();
            property.Name = DestinationStrings.BatchSizeProperty;
            property.Description = DestinationStrings.BatchSizeDescription;
            // The starting batch size comes from the subclass through DefaultBatchSize.
            property.Value = DefaultBatchSize;

            IDTSInput100 input = ComponentMetaData.InputCollection.New();
            input.Name = DestinationStrings.InputName;
            // Marking the input as having side effects keeps the pipeline from removing this
            // component when neither output is consumed.
            input.HasSideEffects = true;
            // By default any failing row fails the component. Redirect is passed on to
            // ProcessResults, and Ignore makes ProcessInput swallow exceptions.
            input.ErrorRowDisposition = DTSRowDisposition.RD_FailComponent;
            input.ErrorOrTruncationOperation = DestinationStrings.InsertOperationText;

            // External metadata columns describe the target object's schema. ReinitializeMetaData
            // fills them.
            input.ExternalMetadataColumnCollection.IsUsed = true;

            ComponentMetaData.UsesDispositions = true;

            // The error output is synchronous with the input, so redirected rows are the input
            // buffer's own rows. Its ErrorDescription column receives the loader message.
            IDTSOutput100 errorOutput = ComponentMetaData.OutputCollection.New();
            errorOutput.Name = DestinationStrings.ErrorOutputName;
            errorOutput.IsErrorOut = true;
            errorOutput.ExclusionGroup = 1; // Mutually exclusive with first output.
            errorOutput.SynchronousInputID = input.ID;

            IDTSOutputColumn100 outputCol = errorOutput.OutputColumnCollection.New();
            outputCol.Name = DestinationStrings.ErrorDescriptionColumn;
            outputCol.SetDataTypeProperties(Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_WSTR, ErrorDescLenght, 0, 0, 0);

            // RecordId Output
            IDTSOutput100 recordIdOutput = ComponentMetaData.OutputCollection.New();
            recordIdOutput.Name = "RecordId Output";
            recordIdOutput.ExclusionGroup = 1; // Mutually exclusive with first output.
            recordIdOutput.SynchronousInputID = input.ID;

            outputCol = recordIdOutput.OutputColumnCollection.New();
            outputCol.Name = "Id";
            // The subclass chooses the Id column's data type, and ProcessResults reads that data
            // type back when it writes the value the loader returns.
            SetupIdColumn(outputCol);
        }

        public override DTSValidationStatus Validate()
        {
            // Checks run in sequence and the first status that is not valid is returned. The
            // structural checks therefore come before the schema query in
            // ValidateExternalMetadata.
            DTSValidationStatus status = base.Validate();
            if (status != DTSValidationStatus.VS_ISVALID)
                return status;

            status = CheckAction();
            if (status != DTSValidationStatus.VS_ISVALID)
                return status;

            if (ComponentMetaData.InputCollection.Count != 1)
            {
                OnError("The number of inputs is incorrect. There must be exactly {0} inputs.", "1");
                return DTSValidationStatus.VS_ISCORRUPT;
            }

            // Only more than two outputs counts as corrupt. PreExecute and ProcessInput both
            // handle a second output that is missing.
            if (ComponentMetaData.OutputCollection.Count > 2)
            {
                OnError("The number of outputs is incorrect. There must be {0} outputs.", " < 3");
                return DTSValidationStatus.VS_ISCORRUPT;
            }

            IDTSCustomProperty100 objNameProp = ComponentMetaData.CustomPropertyCollection[DestinationStrings.ObjectNameProperty];
            if (objNameProp.Value == null || ((string)objNameProp.Value).Length == 0)
            {
                OnError("The name of the crm object is not specified.");
                return DTSValidationStatus.VS_ISBROKEN;
            }

            // With no external columns the schema has never been loaded. VS_NEEDSNEWMETADATA lets
            // the designer call ReinitializeMetaData.
            if (ComponentMetaData.InputCollection[0].ExternalMetadataColumnCollection.Count == 0)
            {
                OnError("The number of external metdata columns for {0} cannot be zero.", ComponentMetaData.InputCollection[0].IdentificationString);
                return DTSValidationStatus.VS_NEEDSNEWMETADATA;
            }

            if (ComponentMetaData.InputCollection[0].InputColumnCollection.Count == 0)
            {
                OnError("The number of input columns for {0} cannot be zero.", ComponentMetaData.InputCollection[0].IdentificationString);
                return DTSValidationStatus.VS_ISBROKEN;
            }

            // The schema query is skipped when external metadata validation is switched off for
            // the component.
            if (ComponentMetaData.ValidateExternalMetadata)
            {
                status = ValidateExternalMetadata();
                if (status != DTSValidationStatus.VS_ISVALID)
                    return status;
            }

            status = ValidateInputColumns();

            return status;
        }

        public override void ReinitializeMetaData()
        {
            // Rebuilds the external columns from the current schema. Existing column objects are
            // reused by name so their IDs stay the same; stale columns, and the input columns
            // mapped to them, are then removed.
            AcquireSchemaTable(SchemaQuery, false);

            IDTSExternalMetadataColumnCollection100 uocol = ComponentMetaData.InputCollection[0].ExternalMetadataColumnCollection;
            IDTSInputColumnCollection100 icol = ComponentMetaData.InputCollection[0].InputColumnCollection;

            // Keyed by column name; Add throws if two existing external columns have the same
            // name.
            Dictionary<string, IDTSExternalMetadataColumn100> oldExtColumns = new Dictionary<string, IDTSExternalMetadataColumn100>(schema.Rows.Count);
            foreach (IDTSExternalMetadataColumn100 column in uocol)
                oldExtColumns.Add(column.Name, column);

            // Maps each input column ID to the ID of the external column it is mapped to.
            Dictionary<int, int> oldInputColumns = new Dictionary<int, int>(ComponentMetaData.InputCollection[0].InputColumnCollection.Count);
            foreach (IDTSInputColumn100 column in ComponentMetaData.InputCollection[0].InputColumnCollection)
                oldInputColumns.Add(column.ID, column.ExternalMetadataColumnID);

            string name = string.Empty;
            int precision = 0, length = 0, scale = 0, codePage = 0;
            DataType type = DataType.DT_EMPTY;

            IDTSExternalMetadataColumn100 meta = null;
            // Collects the IDs of every external column kept or created in this pass. The final
            // loop uses it to spot input columns whose external column is gone.
            Hashtable uniqueMetaIds = new Hashtable();

            for (int i = 0; i < schema.Rows.Count; i++)
            {
                SsisHelper.GetColumnMetadata(schema.Rows[i], out name, out type, out length, out scale, out precision, out codePage);

                // Reusing the existing object keeps its ID, so input columns mapped to it stay
                // mapped. Removing it from the dictionary marks it as still present in the schema.
                if (oldExtColumns.ContainsKey(name))
                {
                    meta = oldExtColumns[name];
                    oldExtColumns.Remove(name);
                }
                else
                {
                    // A name not seen before gets a new column inserted at schema position i.
                    meta = uocol.NewAt(i);
                }

                uniqueMetaIds.Add(meta.ID, null);

                // Type properties are overwritten on reused columns as well, so type changes in
                // the schema are picked up.
                meta.Name = name;
                meta.DataType = type;
                meta.Length = length;
                meta.Scale = scale;
                meta.Precision = precision;
                meta.CodePage = codePage;
            }

            // Whatever is left in the dictionary was not found in the schema and is deleted.
            if (oldExtColumns.Count > 0)
            {
                foreach (KeyValuePair<string, IDTSExternalMetadataColumn100> item in oldExtColumns)
                    uocol.RemoveObjectByID(item.Value.ID);
            }

            // For example, if input column 10 was mapped to external column 5 and column 5 was
            // just deleted, input column 10 is removed too.
            foreach (KeyValuePair<int, int> item in oldInputColumns)
                if (!uniqueMetaIds.ContainsKey(item.Value))
                    icol.RemoveObjectByID(item.Key);
        }

        #endregion

        #region Runtime

        public override void PreExecute()
        {
            // A connection is required before the schema table can be acquired for execution.
            if (connection == null)
                throw new Exception("Connection must be open.");

            AcquireSchemaTable(SchemaQuery, true);

            IDTSInput100 input = ComponentMetaData.InputCollection[0];
            // Index 0 is the error output and index 1 the record id output, following the order
            // ProvideComponentProperties creates them in.
            IDTSOutput100 errorOutput = ComponentMetaData.OutputCollection[0];
            IDTSOutput100 recordIdOutput = ComponentMetaData.OutputCollection.Count > 1 ? ComponentMetaData.OutputCollection[1] : null;

            // If the lookup fails the exception is swallowed. errorDescIdx then stays -1 and error
            // messages are not written to the buffer.
            if (errorOutput.IsAttached)
                try { this.errorDescIdx = BufferManager.FindColumnByLineageID(input.Buffer, errorOutput.OutputColumnCollection[DestinationStrings.ErrorDescriptionColumn].LineageID); }
                catch (Exception) { }

            // The same applies to the record id column: on failure recordId stays -1 and no id is
            // written.
            if (recordIdOutput != null && recordIdOutput.IsAttached)
                try { this.recordId = BufferManager.FindColumnByLineageID(input.Buffer, recordIdOutput.OutputColumnCollection[0].LineageID); }
                catch (Exception) { }

            // Has to run before PrepareLoader, which declares the loader's columns from
            // columnsInfo.
            ProcessColumnInformation();

            loader = PrepareLoader();
        }

        /// <summary>
        /// Each buffer is handled in two passes over the same rows: first every row goes into the
        /// loader, then the rows are routed one by one using the loader's results.
        /// </summary>
        public override void ProcessInput(int inputID, PipelineBuffer buffer)
        {
            IDTSInput100 input = ComponentMetaData.InputCollection[0];
            IDTSOutput100 output = ComponentMetaData.OutputCollection[0];
            IDTSOutput100 errorOutput = ComponentMetaData.OutputCollection.Count > 1 ? ComponentMetaData.OutputCollection[1] : null;

            // A buffer flagged EndOfRowset is skipped entirely.
            if (!buffer.EndOfRowset)
            {
                try
                {
                    // Open is called again for every buffer that has rows.
                    loader.Open();

                    while (buffer.NextRow())
                        SetLoaderFields(buffer);

                    // The first pass leaves the buffer past its last row. ProcessResults calls
                    // NextRow only after handling each result, so it needs the buffer back at row
                    // 0.
                    buffer.CurrentRow = 0;

                    // Row redirection is requested only when the input's disposition is
                    // RD_RedirectRow.
                    ProcessResults(buffer, errorOutput, output, input.ErrorRowDisposition == DTSRowDisposition.RD_RedirectRow);
                }
                catch (Exception ex)
                {
                    // With RD_IgnoreFailure the exception is swallowed and processing goes on with
                    // the next buffer.
                    if (input.ErrorRowDisposition != DTSRowDisposition.RD_IgnoreFailure)
                    {
                        // The failure is both reported through OnError and rethrown, using the
                        // innermost provider message and the action name in lower case.
                        OnError("An exception has occurred during {0} operation, the message returned from the provider is:\r\n{1}", Action.ToString().ToLower(), SqlShim.SsisHelper.GetRootErrorMessage(ex));
                        throw new Exception(ComponentText.FormatMessage("An exception has occurred during {0} operation, the message returned from the provider is:\r\n{1}", Action.ToString().ToLower(), SqlShim.SsisHelper.GetRootErrorMessage(ex)), ex);
                    }
                }
            }
        }

        public override void PostExecute()
        {
            // Resets the indexes to -1 and drops the column list, so the next PreExecute starts
            // from a clean state.
            errorDescIdx = recordId = -1;

            columnsInfo = null;

            if (loader != null)
            {
                loader.Dispose();
                loader = null;
            }
        }

        #region ProcessColumnInformation

        /// <summary>
        /// Builds one ColumnInfo per input column, in collection order. Each one gets the column's
        /// buffer index, its name and pipeline type from the mapped external column, a managed type
        /// and a key flag.
        /// </summary>
        protected virtual void ProcessColumnInformation()
        {
            IDTSInput100 input = ComponentMetaData.InputCollection[0];
            IDTSInputColumnCollection100 inputCols = input.InputColumnCollection;

            this.columnsInfo = new List<ColumnInfo>(inputCols.Count);
            bool unused = false;

            // The schema's key row supplies the default key column name. When there is none, the
            // empty name matches no column.
            DataRow pkRow = SqlShim.SsisHelper.FindKeyRow(schema);
            string pkName = pkRow != null ? (string)pkRow[SchemaTableColumn.ColumnName] : string.Empty;

            List<string> explicitKeys = new List<string>();
            for (int i = 0; i < inputCols.Count; i++)
            {
                ColumnInfo inputColumn = CreateColumnInfo();

                try
                {
                    inputColumn.BufferColumnIndex = BufferManager.FindColumnByLineageID(input.Buffer, inputCols[i].LineageID);
                }
                catch (Exception ex)
                {
                    // A column missing from the buffer stops PreExecute with the LineageID in the
                    // message.
                    throw new InvalidOperationException(ComponentText.FormatMessage("Cannot find the column with LineageID {0} in input buffer.", inputCols[i].LineageID.ToString()), ex);
                }

                IDTSExternalMetadataColumn100 column = input.ExternalMetadataColumnCollection.FindObjectByID(inputCols[i].ExternalMetadataColumnID);

                inputColumn.Name = column.Name;
                inputColumn.DataType = column.DataType;
                inputColumn.IsPrimaryKeyColumn = column.Name.Equals(pkName);

                // DT_IMAGE is mapped to byte[] explicitly; every other type goes through the
                // PipelineComponent buffer type conversions.
                if (column.DataType == DataType.DT_IMAGE)
                {
                    inputColumn.ManagedType = typeof(byte[]);
                }
                else
                {
                    inputColumn.ManagedType = PipelineComponent.BufferTypeToDataRecordType(PipelineComponent.ConvertBufferDataTypeToFitManaged(column.DataType, ref unused));
                }

                IDTSCustomProperty100 iskeyProp = null;
                // Looking up a custom property that a column lacks throws. That case is treated as
                // the column not being a key.
                try { iskeyProp = column.CustomPropertyCollection["iskey"]; }
                catch { }

                if (iskeyProp != null && iskeyProp.Value != null && (bool)iskeyProp.Value)
                {
                    explicitKeys.Add(column.Name);
                }
                
                columnsInfo.Add(inputColumn);
            }

            // Explicit iskey flags replace the schema key completely. For example, with schema key
            // Id and iskey set on Email, only Email ends up marked as a key.
            if (explicitKeys.Count > 0)
            {
                foreach (ColumnInfo column in columnsInfo)
                    column.IsPrimaryKeyColumn = explicitKeys.Contains(column.Name);
            }
        }

        /// <summary>
        /// Overridable so subclasses can return a derived ColumnInfo carrying extra data.
        /// </summary>
        protected virtual ColumnInfo CreateColumnInfo()
        {
            return new ColumnInfo();
        }

        #endregion

        protected virtual DataLoader PrepareLoader()
        {
            // The cast means CreateLoader has to return a BulkLoader.
            BulkLoader loader = (BulkLoader)CreateLoader();

            loader.BatchSize = this.BatchSize;

            // An Action with no case here, such as HardDelete, leaves the loader's mode as
            // CreateLoader set it.
            switch (this.Action)
            {
                case DestinationAction.Insert:
                    loader.LoaderMode = Devart.Data.LoaderMode.Insert;
                    break;
                case DestinationAction.Update:
                    loader.LoaderMode = Devart.Data.LoaderMode.Update;
                    break;
                case DestinationAction.Delete:
                    loader.LoaderMode = Devart.Data.LoaderMode.Delete;
                    break;
                case DestinationAction.Upsert:
                    loader.LoaderMode = Devart.Data.LoaderMode.Upsert;
                    break;
            }

            for (int i = 0; i < columnsInfo.Count; i++)
                loader.Columns.AddColumn(columnsInfo[i].Name, SsisHelper.ToDbType(columnsInfo[i].DataType), 0, 0, 0);

            return loader;
        }

        protected virtual void SetLoaderFields(PipelineBuffer buffer)
        {
            // Field i fills the i-th loader column declared in PrepareLoader, because both follow
            // columnsInfo order.
            for (int i = 0; i < columnsInfo.Count; i++)
                loader.SetFields(i, SsisHelper.GetBufferValue(buffer, columnsInfo[i].BufferColumnIndex, false));

            // InsertRow is called for every row whatever the Action.
            loader.InsertRow();
        }

        protected virtual void ProcessResults(PipelineBuffer buffer, IDTSOutput100 output, IDTSOutput100 errorOutput, bool redirect)
        {
            string message;
            LoadError[] errors;
            LoadError[] inserrors;

            try
            {
                // Sends any queued rows. A LoadException ends the buffer with a summary only when
                // redirection is off; with redirection on, the code falls through to route rows
                // one by one.
                loader.Flush();
            }
            catch (LoadException)
            {
                if (!redirect)
                {
                    message = "Load failed.";
                    // Only non-warning errors that have a message are listed.
                    errors = ((BulkLoader)loader).Errors.Where(e => !e.IsWarning && !string.IsNullOrEmpty(e.Message)).ToArray();
                    if (errors.Length > 0)
                    {
                        // The summary reads "Load failed.Errors:" followed by one message per
                        // line.
                        message += "Errors:";

                        foreach (LoadError err in errors)
                            message += Environment.NewLine + err.Message;
                    }
                    throw new Exception(message);
                }
            }

            // The loader's Errors array is read as one entry per submitted row, in submission
            // order: a non-warning entry with a Message sends its row to the error output, and otherwise its
            // Value is written to the buffer as the new record id.
            inserrors = ((BulkLoader)loader).Errors;
            for (int i = 0; i < inserrors.Length; i++)
            {
                if (inserrors[i].Message != null && !inserrors[i].IsWarning)
                {
                    // Messages are cut to the column length; a 1500-character message keeps its
                    // first 1024 characters.
                    if (errorDescIdx != -1)
                        buffer[errorDescIdx] = inserrors[i].Message.Length > ErrorDescLenght
                            ? inserrors[i].Message.Substring(0, ErrorDescLenght)
                            : inserrors[i].Message;

                    // Passing -1 for the error code and the error column leaves both unspecified.
                    buffer.DirectErrorRow(errorOutput.ID, -1, -1);
                }
                else if (output != null)
                {
                    if (recordId != -1)
                    {
                        // The id column's data type decides how SetBufferValue converts the value
                        // the loader returns.
                        DataType dataType = output.OutputColumnCollection[0].DataType;
                        SsisHelper.SetBufferValue(buffer, recordId, dataType, inserrors[i].Value);
                    }

                    buffer.DirectRow(output.ID);
                }

                // Moves to the next buffer row, keeping rows in step with the entries of the
                // errors array.
                buffer.NextRow();
            }
        }

        #endregion

        #region Validation

        

        #region CheckAction

        /// <summary>
        /// By default Upsert and HardDelete are rejected as broken. Subclasses can override this to
        /// allow other sets of actions.
        /// </summary>
        protected virtual DTSValidationStatus CheckAction()
        {
            switch (this.Action)
            {
                case DestinationAction.Upsert:
                case DestinationAction.HardDelete:
                    OnError("The \"{0}\" component does not support the \"{1}\" action.", ComponentMetaData.Name, this.Action);
                    return DTSValidationStatus.VS_ISBROKEN;
            }
            return DTSValidationStatus.VS_ISVALID;
        }

        #endregion

        #region Validate External Metadata

        /// <summary>
        /// Compares each external column with the current schema. A changed or missing column is an
        /// error returning VS_NEEDSNEWMETADATA only if an input column uses it; otherwise it is
        /// just a warning.
        /// </summary>
        private DTSValidationStatus ValidateExternalMetadata()
        {
            AcquireSchemaTable(SchemaQuery, true);
            int ordinal = -1;
            string name = string.Empty;
            int length = 0, scale = 0, precision = 0, codePage = 0;
            DataType type = DataType.DT_EMPTY;
            string message = string.Empty;

            bool used = false;

            // One flag per schema row, set when an external column matches it. The rows left
            // unflagged are reported as new columns.
            bool[] externalSchemaColumn = new bool[schema.Rows.Count];

            IDTSExternalMetadataColumnCollection100 extCols = ComponentMetaData.InputCollection[0].ExternalMetadataColumnCollection;
            // Set of external column IDs that some input column is mapped to.
            Hashtable uniqueInputCols = new Hashtable(ComponentMetaData.InputCollection[0].InputColumnCollection.Count);
            for (int i = 0; i < ComponentMetaData.InputCollection[0].InputColumnCollection.Count; i++)
                uniqueInputCols[ComponentMetaData.InputCollection[0].InputColumnCollection[i].ExternalMetadataColumnID] = null;

            for (int i = 0; i < extCols.Count; i++)
            {
                ordinal = SsisHelper.FindColumnIndex(extCols[i].Name, schema);
                used = uniqueInputCols.ContainsKey(extCols[i].ID);

                if (ordinal > -1)
                {
                    SsisHelper.GetColumnMetadata(schema.Rows[ordinal], out name, out type, out length, out scale, out precision, out codePage);

                    if (!SsisHelper.IsExternalColumnCompatible(extCols[i], type, length, scale, precision, codePage, out message, false))
                    {
                        //the external column doesn't match the schema column
                        if (used)
                        {
                            OnError("The {0} has been out of synchronization with the source column.\r\nThe latest column has {1}.\r\nUse advanced editor to refresh available source columns.", extCols[i].IdentificationString, message);
                            return DTSValidationStatus.VS_NEEDSNEWMETADATA;
                        }
                        OnWarning("The {0} has been out of synchronization with the source column.\r\nThe latest column has {1}.\r\nUse advanced editor to refresh available source columns.", extCols[i].IdentificationString, message);
                    }
                    // Set even when the types do not match, so this column is not also reported as
                    // new.
                    externalSchemaColumn[ordinal] = true;
                }
                else
                {
                    //the columns doesn't exist in the schema
                    if (used)
                    {
                        OnError("The {0} does not exist in the source. It may have been removed or renamed.\r\nUse Advanced Editor to refresh the available source columns if needed.", extCols[i].IdentificationString);
                        return DTSValidationStatus.VS_NEEDSNEWMETADATA;
                    }
                    OnWarning("The {0} does not exist in the source. It may have been removed or renamed.\r\nUse Advanced Editor to refresh the available source columns if needed.", extCols[i].IdentificationString);
                }
            }

            //notify unmatched schema columns
            for (int i = 0; i < externalSchemaColumn.Length; i++)
                if (!externalSchemaColumn[i])
                    OnWarning("A new column with name {0} has been added to the external source object. Use advanced editor to refresh available source columns if needed.",
                        (string)schema.Rows[i][SchemaTableColumn.ColumnName]);

            return DTSValidationStatus.VS_ISVALID;
        }

        #endregion

        #region Validate Input Columns

        /// <summary>
        /// FindObjectByID throws COMException when no external column has that ID. The first input
        /// column that fails marks the component as broken.
        /// </summary>
        private DTSValidationStatus ValidateInputColumns()
        {
            IDTSInputColumnCollection100 inCols = ComponentMetaData.InputCollection[0].InputColumnCollection;
            IDTSExternalMetadataColumnCollection100 extCols = ComponentMetaData.InputCollection[0].ExternalMetadataColumnCollection;

            for (int i = 0; i < inCols.Count; i++)
            {
                try
                {
                    extCols.FindObjectByID(inCols[i].ExternalMetadataColumnID);
                }
                catch (COMException)
                {
                    OnError("The {0} is mapped to an external metadata column that does not exist.", inCols[i].IdentificationString);
                    return DTSValidationStatus.VS_ISBROKEN;
                }
            }

            return DTSValidationStatus.VS_ISVALID;
        }

        #endregion

        #endregion
        #endregion

        #region DestinationStrings
        /// <summary>
        /// Property, input, output and column names used by this class. The property names and
        /// ErrorDescriptionColumn are also the lookup keys for the collections built in
        /// ProvideComponentProperties.
        /// </summary>
        protected class DestinationStrings
        {
            public const string ObjectNameProperty = "ObjectName";  
            public const string ObjectNameDescription = "The name of the CRM object to copy data into.";

            public const string InputName = "input";
            public const string InsertOperationText = "Insert operation";
            public const string ErrorOutputName = "Error Output";
            public const string ErrorDescriptionColumn = "ErrorDescription";
            public const string RecordIdOutputName = "RecordID Output";
            public const string RecordIdColumn = "RecordID";

            public const string ActionProperty = "Action";  
            public const string ActionDescription = "Destination action";

            public const string BatchSizeProperty = "BatchSize";
            /// <summary>
            /// Description text shown for the BatchSize property.
            /// </summary>
            public const string BatchSizeDescription = "The max number of records loaded in one batch. Ignored for some cloud sources.";
        }

        #endregion
    }
}
