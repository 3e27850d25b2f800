/*
 * Base for SSIS data flow sources that run one SQL statement on the component's connection and
 * push every returned row into a single output. At design time ProvideComponentProperties creates
 * the output and the SelectStatement and BatchSize properties, ReinitializeMetaData rebuilds the
 * output and external columns from the schema returned for the query, and Validate checks the
 * layout and, when asked, compares the columns with that schema. At run time PreExecute binds each
 * output column to its buffer index and source column name and prepares the command, PrimeOutput
 * reads the rows into the buffer, and PostExecute releases both. The command and bindings exist
 * only between PreExecute and PostExecute, while connection, schema and AcquireSchemaTable are
 * inherited.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Design;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.SqlShim {
    /// <summary>
    /// Derived classes supply DefaultBatchSize and may override CreateCommand and
    /// FromReaderToBuffer to change how the command is built and how values are copied.
    /// </summary>
    public abstract class SourceComponent : BaseComponent
    {
        /// <summary>
        /// Stored in the BatchSize property when ProvideComponentProperties creates it.
        /// </summary>
        protected abstract int DefaultBatchSize { get; }

        /// <summary>
        /// Created in PreExecute, executed in PrimeOutput and disposed in PostExecute.
        /// </summary>
        private IDbCommand command;
        /// <summary>
        /// One binding per output column, built in PreExecute; PrimeOutput walks the whole list for
        /// every row.
        /// </summary>
        private List<ColumnBinding> columnInfos;

        /// <summary>
        /// Casts the stored value directly, so it is null until a statement is set; Validate
        /// rejects that case before run time.
        /// </summary>
        protected string SelectStatement => (string)ComponentMetaData.CustomPropertyCollection["SelectStatement"].Value;

        protected int BatchSize => (int)ComponentMetaData.CustomPropertyCollection["BatchSize"].Value;

        /// <summary>
        /// Statement text after PropertyHelper.GetSchemaQuery processes it with the variable
        /// dispenser; PreExecute builds the command from the same call, so design-time schema and
        /// run-time rows come from the same query text.
        /// </summary>
        string SchemaQuery => PropertyHelper.GetSchemaQuery(VariableDispenser, SelectStatement);

        public override void ProvideComponentProperties()
        {
            base.ProvideComponentProperties();
            // Exactly one output is created here, which Validate later requires.
            IDTSOutput100 output = ComponentMetaData.OutputCollection.New();
            output.Name = "Source Output";
            // Turns on external metadata so each output column can be linked to an external column
            // that records the source name and type.
            output.ExternalMetadataColumnCollection.IsUsed = true;

            IDTSCustomProperty100 selectStatementProperty = ComponentMetaData.CustomPropertyCollection.New();
            selectStatementProperty.Name = "SelectStatement";
            selectStatementProperty.Description = "Specifies the SQL statement used by the component to extract data from Salesforce.com.";

            IDTSCustomProperty100 batchSizeProperty = ComponentMetaData.CustomPropertyCollection.New();
            batchSizeProperty.Name = "BatchSize";
            batchSizeProperty.Value = DefaultBatchSize;
            batchSizeProperty.Description = "Specify the number of rows to be retrieved as a batch. The maximum is 2000. Default value is 500.";
        }

        /// <summary>
        /// Checks run in order and the first failure decides the status: a wrong number of inputs
        /// or outputs marks the component corrupt, a missing connection manager or empty statement
        /// asks for new metadata, and an output with no columns or columns differing from the
        /// source marks it broken. Only when all pass does the base validation run.
        /// </summary>
        public override DTSValidationStatus Validate()
        {
            if (ComponentMetaData.InputCollection.Count != 0)
            {
                OnError("Has an input when no input should exist.");
                return DTSValidationStatus.VS_ISCORRUPT;
            }

            if (ComponentMetaData.OutputCollection.Count != 1)
            {
                OnError("The component has {0} output but should be one.", ComponentMetaData.OutputCollection.Count);
                return DTSValidationStatus.VS_ISCORRUPT;
            }

            if (ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager == null)
            {
                OnError("No ConnectionManager specified.");
                return DTSValidationStatus.VS_NEEDSNEWMETADATA;
            }

            IDTSCustomProperty100 selectStatementProperty = ComponentMetaData.CustomPropertyCollection["SelectStatement"];
            if ((selectStatementProperty.Value == null) || ((string)selectStatementProperty.Value).Length == 0)
            {
                OnError("The SQL statement is not specified.");
                return DTSValidationStatus.VS_NEEDSNEWMETADATA;
            }

            if (ComponentMetaData.OutputCollection[0].OutputColumnCollection.Count == 0)
                return DTSValidationStatus.VS_ISBROKEN;

            // Comparing runs the schema query, so it is done only when ValidateExternalMetadata is
            // set.
            if (ComponentMetaData.ValidateExternalMetadata && !CompareExternal())
            {
                OnWarning("The output columns do not match the external data source.");
                return DTSValidationStatus.VS_ISBROKEN;
            }

            return base.Validate();
        }

        /// <summary>
        /// Fetches the schema for the current query, then replaces the output columns only when a
        /// connection is available.
        /// </summary>
        public override void ReinitializeMetaData()
        {
            AcquireSchemaTable(SchemaQuery, false);

            if (connection != null)
                SynchronizeMetaData();
        }

        /// <summary>
        /// Fails at once without a connection, because the command built below needs one.
        /// </summary>
        public override void PreExecute()
        {
            if (connection == null)
                throw new Exception("An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.");

            IDTSOutput100 output = ComponentMetaData.OutputCollection[0];

            columnInfos = new List<ColumnBinding>(output.OutputColumnCollection.Count);
            IDTSExternalMetadataColumnCollection100 extCols = output.ExternalMetadataColumnCollection;
            IDTSExternalMetadataColumn100 extCol = null;

            foreach (IDTSOutputColumn100 outputColumn in output.OutputColumnCollection)
            {
                var columnInfo = new ColumnBinding();
                // Buffer position is found by lineage ID, since a column's index in the pipeline
                // buffer need not match its index in the output collection.
                columnInfo.ordinal = BufferManager.FindColumnByLineageID(output.Buffer, outputColumn.LineageID);

                // The linked external column gives the source name that PrimeOutput and
                // FromReaderToBuffer look up in the reader.
                extCol = extCols.FindObjectByID(outputColumn.ExternalMetadataColumnID);
                columnInfo.sourceName = extCol.Name;
                columnInfo.destType = outputColumn.DataType;
                columnInfos.Add(columnInfo);
            }

            command = CreateCommand(connection, PropertyHelper.GetSchemaQuery(VariableDispenser, SelectStatement));
        }

        /// <summary>
        /// Sends all rows of the query to the single output's buffer in one pass; it relies on
        /// PreExecute having created command and columnInfos.
        /// </summary>
        public override void PrimeOutput(int outputs, int[] outputIDs, PipelineBuffer[] buffers)
        {
            var output = ComponentMetaData.OutputCollection[0];
            PipelineBuffer buffer = buffers[0];
            IDataReader reader = null;
            try
            {
                reader = command.ExecuteReader();
                while (reader.Read())
                {
                    buffer.AddRow();
                    // Each column is looked up in the reader by source name, so column order in
                    // the query does not matter; database nulls become buffer nulls and other
                    // values go through FromReaderToBuffer.
                    foreach (ColumnBinding ci in columnInfos)
                        if (reader.IsDBNull(reader.GetOrdinal(ci.sourceName)))
                            buffer.SetNull(ci.ordinal);
                        else
                            FromReaderToBuffer(buffer, reader, ci);
                }
            }
            catch (Exception ex)
            {
                // Reports the message to SSIS and rethrows, so the caller still sees the
                // exception.
                OnError(ex.Message);
                throw;
            }
            finally
            {
                // Runs on success and failure alike, so the output buffer is always marked
                // finished and an opened reader closed.
                buffer.SetEndOfRowset();
                if (reader != null)
                    reader.Close();
            }
        }

        /// <summary>
        /// Clears the run state so a later PreExecute starts fresh.
        /// </summary>
        public override void PostExecute()
        {
            base.PostExecute();
            command?.Dispose();
            command = null;
            columnInfos = null;
        }

        /// <summary>
        /// Only sets the text; other command settings keep the connection's defaults unless a
        /// derived class overrides this.
        /// </summary>
        protected virtual IDbCommand CreateCommand(IDbConnection connection, string sql)
        {
            IDbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            return command;
        }

        /// <summary>
        /// Converts one non-null value by the output column's SSIS type, using the matching typed
        /// reader getter and buffer setter.
        /// </summary>
        protected virtual void FromReaderToBuffer(PipelineBuffer buffer, IDataReader reader, ColumnBinding ci)
        {
            switch (ci.destType)
            {
                case DataType.DT_BOOL:
                    buffer.SetBoolean(ci.ordinal, reader.GetBoolean(reader.GetOrdinal(ci.sourceName)));
                    break;
                case DataType.DT_UI1:
                    buffer.SetByte(ci.ordinal, reader.GetByte(reader.GetOrdinal(ci.sourceName)));
                    break;
                case DataType.DT_I4:
                    buffer.SetInt32(ci.ordinal, reader.GetInt32(reader.GetOrdinal(ci.sourceName)));
                    break;
                case DataType.DT_I8:
                    buffer.SetInt64(ci.ordinal, reader.GetInt64(reader.GetOrdinal(ci.sourceName)));
                    break;
                case DataType.DT_R4:
                    buffer.SetSingle(ci.ordinal, reader.GetFloat(reader.GetOrdinal(ci.sourceName)));
                    break;
                case DataType.DT_R8:
                    buffer.SetDouble(ci.ordinal, reader.GetDouble(reader.GetOrdinal(ci.sourceName)));
                    break;
                case DataType.DT_CY:
                case DataType.DT_DECIMAL:
                case DataType.DT_NUMERIC:
                    buffer.SetDecimal(ci.ordinal, reader.GetDecimal(reader.GetOrdinal(ci.sourceName)));
                    break;
                case DataType.DT_DBTIME:
                    // Time and date columns come from the reader's DateTime: a value at 14:30 on
                    // some day gives 14:30 for DT_DBTIME and that day at midnight for DT_DBDATE.
                    buffer.SetTime(ci.ordinal, reader.GetDateTime(reader.GetOrdinal(ci.sourceName)).TimeOfDay);
                    break;
                case DataType.DT_DBDATE:
                    buffer.SetDate(ci.ordinal, reader.GetDateTime(reader.GetOrdinal(ci.sourceName)).Date);
                    break;
                case DataType.DT_DBTIMESTAMP:
                    buffer.SetDateTime(ci.ordinal, reader.GetDateTime(reader.GetOrdinal(ci.sourceName)));
                    break;
                case DataType.DT_WSTR:
                case DataType.DT_NTEXT:

                    string resultString = reader.GetString(reader.GetOrdinal(ci.sourceName));
                    var bci = buffer.GetColumnInfo(ci.ordinal);
                    // Cuts strings to the column's length: with MaxLength 5, a 10-character value
                    // keeps its first 5 characters; a MaxLength of 0 leaves the string whole.
                    if (bci.MaxLength > 0 && resultString.Length > bci.MaxLength)
                        resultString = resultString.Substring(0, bci.MaxLength);
                    buffer.SetString(ci.ordinal, resultString);
                    break;
                case DataType.DT_GUID:
                    buffer.SetGuid(ci.ordinal, reader.GetGuid(reader.GetOrdinal(ci.sourceName)));
                    break;
                case DataType.DT_BYTES:
                    buffer.SetBytes(ci.ordinal, (byte[])reader.GetValue(reader.GetOrdinal(ci.sourceName)));
                    break;
                case DataType.DT_IMAGE:
                    // Large binary values are appended as blob data instead of being set directly.
                    buffer.AddBlobData(ci.ordinal, (byte[])reader.GetValue(reader.GetOrdinal(ci.sourceName)));
                    break;
                case DataType.DT_TEXT:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns true only when the fresh schema has as many rows as the output has columns and
        /// each output column's external column names a schema column that PropertyHelper.Match
        /// accepts; for example, 3 schema rows against 4 output columns fails at once.
        /// </summary>
        private bool CompareExternal()
        {
            AcquireSchemaTable(SchemaQuery, true);
            IDTSOutput100 output = ComponentMetaData.OutputCollection[0];

            if (schema.Rows.Count != output.OutputColumnCollection.Count)
            {
                OnError("The number of output columns  does not match the data source.");
                return false;
            }

            for (int i = 0; i < output.OutputColumnCollection.Count; i++)
            {
                IDTSOutputColumn100 outputColumn = output.OutputColumnCollection[i];
                IDTSExternalMetadataColumn100 source = null;

                if (outputColumn.ExternalMetadataColumnID == 0)
                    ComponentMetaData.FireWarning(0, ComponentMetaData.Name, "The number of output columns  does not match the data source.", "", 0);

                try
                {
                    source = output.ExternalMetadataColumnCollection.GetObjectByID(outputColumn.ExternalMetadataColumnID);
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    if (outputColumn.ExternalMetadataColumnID == 0)
                        ComponentMetaData.FireWarning(0, ComponentMetaData.Name, "The number of output columns  does not match the data source.", "", 0);
                    else
                        ComponentMetaData.FireWarning(0, ComponentMetaData.Name, "The number of output columns  does not match the data source.", "", 0);
                }

                // A column whose external column could not be resolved gets -1 and is reported as
                // a mismatch.
                int col = source != null ? PropertyHelper.GetColumnOrdinal(source.Name, schema) : -1;
                if (col == -1 || !PropertyHelper.Match(outputColumn, schema.Rows[col]))
                {
                    ComponentMetaData.FireWarning(0, ComponentMetaData.Name, "The output column " + outputColumn.IdentificationString + " does not match the data source.", "", 0);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Discards every output and external column and recreates one pair per schema row, in
        /// schema order, so any earlier column settings are lost.
        /// </summary>
        private void SynchronizeMetaData()
        {
            AcquireSchemaTable(SchemaQuery, true);

            IDTSOutput100 output = ComponentMetaData.OutputCollection[0];

            output.OutputColumnCollection.RemoveAll();
            output.ExternalMetadataColumnCollection.RemoveAll();

            foreach (DataRow schemaRow in schema.Rows)
                AddOutputColumn(schemaRow);
        }

        /// <summary>
        /// PropertyHelper.GetColumnInfo turns the schema row into name, SSIS type, length, scale,
        /// precision and code page, which are applied to a new output column before its external
        /// column is made.
        /// </summary>
        private void AddOutputColumn(DataRow columnInfo)
        {
            IDTSOutputColumn100 column = ComponentMetaData.OutputCollection[0].OutputColumnCollection.New();

            int len = 0;
            int precision = 0;
            int scale = 0;
            int codepage = 0;
            string name;
            DataType type;

            PropertyHelper.GetColumnInfo(columnInfo, out name, out type, out len, out scale, out precision, out codepage);
            column.Name = name;
            column.SetDataTypeProperties(type, len, precision, scale, codepage);
            CreateExternalMetadataColumn(ComponentMetaData.OutputCollection[0].ExternalMetadataColumnCollection, column);
        }

        /// <summary>
        /// Copies the output column's name and type settings into a new external column and stores
        /// its ID on the output column; PreExecute and CompareExternal follow that ID back to the
        /// source name.
        /// </summary>
        private static void CreateExternalMetadataColumn(IDTSExternalMetadataColumnCollection100 extCols, IDTSOutputColumn100 outColumn)
        {
            IDTSExternalMetadataColumn100 extCol = extCols.New();

            extCol.Name = outColumn.Name;
            extCol.DataType = outColumn.DataType;
            extCol.Precision = outColumn.Precision;
            extCol.Length = outColumn.Length;
            extCol.Scale = outColumn.Scale;
            outColumn.ExternalMetadataColumnID = extCol.ID;
        }
    }
}
