/*
 * Provides the shared base for pipeline source components that run one SQL query and push its rows
 * into a single output. At design time it declares the output and its custom properties, builds
 * output columns from the query's schema, and checks those columns against the live schema during
 * validation. At run time PreExecute maps each output column to a buffer index and creates the
 * command, PrimeOutput executes it and copies each row into the buffer, and PostExecute disposes
 * the command. PrimeOutput depends on the command and column list that PreExecute stores in the
 * private fields, and PostExecute clears both. Subclasses can change how ordinals are found and
 * how values are read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;

using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.Common
{
    public abstract class SourceComponentBase : PipelineComponentBase
    {
        /// <summary>
        /// HRESULT thrown by InsertOutputColumnAt and DeleteOutputColumn, so output columns are
        /// only ever changed through RecreateOutputColumns.
        /// </summary>
        private const int InvalidCallHResult = -1071611889;

        /// <summary>
        /// Returns the stored statement after resolving it through the variable dispenser; if
        /// resolution yields null, the raw property text is used as it stands.
        /// </summary>
        protected string SelectStatement
        {
            get
            {
                var commandText = (string)BufferValueReader.GetCustomProperty(ComponentMetaData, "SelectStatement").Value;
                return BufferValueReader.ResolveValue<string>(commandText, VariableDispenser) ?? commandText;
            }
        }

        public override void ProvideComponentProperties()
        {
            base.ProvideComponentProperties();
            var output = ComponentMetaData.OutputCollection.New();
            output.Name = "Source Output";
            // External metadata is enabled so that ValidateExternalMetadataCollection has stored
            // column definitions to compare against the live query.
            output.ExternalMetadataColumnCollection.IsUsed = true;
            var p = ComponentMetaData.CustomPropertyCollection.New();
            p.Name = "SelectStatement";
            p.Description = ComponentHelperBase.FormatMessage("Specifies the SQL statement used by the component to extract data from {0}.", Helper.GetProductName());
            // Links the property to SourceSelectStmtEditor, so the designer opens the query dialog
            // instead of a plain text box.
            p.UITypeEditor = typeof(Common.Design.SourceSelectStmtEditor).AssemblyQualifiedName;
            var top = ComponentMetaData.CustomPropertyCollection.New();
            top.Name = "CommandTimeout";
            top.Description = "The number of seconds before a command times out. A value of 0 indicates an infinite time-out.";
            top.Value = Helper.GetCommandTimeout();
        }

        /// <summary>
        /// Checks run in order and the first failure returns: structural problems give
        /// VS_ISCORRUPT, while a missing connection manager or statement gives VS_NEEDSNEWMETADATA
        /// so the designer can call ReinitializeMetaData.
        /// </summary>
        public override DTSValidationStatus Validate()
        {
            if (ComponentMetaData.InputCollection.Count != 0)
            {
                ComponentMetaData.FireError(0, ComponentMetaData.Name, "Has an input when no input should exist.", "", 0, out cancel);
                return DTSValidationStatus.VS_ISCORRUPT;
            }
            if (ComponentMetaData.OutputCollection.Count != 1)
            {
                ComponentMetaData.FireError(0, ComponentMetaData.Name, String.Format("The component has {0} output but should be one.", ComponentMetaData.OutputCollection.Count), "", 0, out cancel);
                return DTSValidationStatus.VS_ISCORRUPT;
            }
            
            if (ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager == null)
            {
                ComponentMetaData.FireError(0, ComponentMetaData.Name, "No ConnectionManager specified.", "", 0, out cancel);
                return DTSValidationStatus.VS_NEEDSNEWMETADATA;
            }
            IDTSCustomProperty100 selectStmt = ComponentMetaData.CustomPropertyCollection["SelectStatement"];
            // Both a null value and an empty string count as an unspecified statement.
            if (selectStmt.Value == null || ((string)selectStmt.Value).Length == 0)
            {
                ComponentMetaData.FireError(0, ComponentMetaData.Name, "The SQL statement is not specified.", "", 0, out cancel);
                return DTSValidationStatus.VS_NEEDSNEWMETADATA;
            }
            IDTSOutput100 output = ComponentMetaData.OutputCollection[0];
            // An output with no columns yet is reported as broken, without firing an error.
            if (output.OutputColumnCollection.Count == 0) return DTSValidationStatus.VS_ISBROKEN;
            // Comparing against the data source needs a live connection, so this check is skipped
            // when working offline.
            if (isConnected)
            {
                if (ComponentMetaData.ValidateExternalMetadata)
                {
                    if (!ValidateExternalMetadataCollection())
                    {
                        ComponentMetaData.FireWarning(0, ComponentMetaData.Name, "The output columns do not match the external data source.", "", 0);
                        return DTSValidationStatus.VS_ISBROKEN;
                    }
                }
            }

            return base.Validate();
        }

        public override void ReinitializeMetaData()
        {
            // Offline, the existing columns are left as they are, because the query schema cannot
            // be read.
            if (isConnected) RecreateOutputColumns();
        }

        public override void PreExecute()
        {
            if (!isConnected) throw new Exception("An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.");
            IDTSOutput100 output = ComponentMetaData.OutputCollection[0];
            cols = new List<ColumnInfo>(output.OutputColumnCollection.Count);
            var externalColumns = output.ExternalMetadataColumnCollection;
            IDTSExternalMetadataColumn100 externalColumn = null;
            bool correct = false;
            // Each ColumnInfo records the buffer index, the external column name (later used to
            // find the reader ordinal), the DTS type and the record type used for reading.
            foreach (IDTSOutputColumn100 column in output.OutputColumnCollection)
            {
                ColumnInfo colInfo = new ColumnInfo();
                colInfo.BufferColumnIndex = BufferManager.FindColumnByLineageID(output.Buffer, column.LineageID);
                externalColumn = externalColumns.FindObjectByID(column.ExternalMetadataColumnID);
                colInfo.ColumnName = externalColumn.Name;
                colInfo.DtsDataType = column.DataType;
                colInfo.RecordType = BufferTypeToDataRecordType(ConvertBufferDataTypeToFitManaged(column.DataType, ref correct));
                cols.Add(colInfo);
            }
            command = Helper.CreateCommand((DbConnection)connection);
            // Variables inside the statement are resolved again here, so the text sent to the
            // server reflects the values at execution time.
            command.CommandText = BufferValueReader.ResolveVariables(VariableDispenser, SelectStatement);

#pragma warning disable 618
            int commandTimeout = (int)ComponentMetaData.CustomPropertyCollection["CommandTimeout"].Value;
            // The timeout is only set when it differs from the helper's default; otherwise the
            // command keeps its own default.
            if (commandTimeout != Helper.GetCommandTimeout()) command.CommandTimeout = commandTimeout;
#pragma warning restore 618
        }

        public override void PrimeOutput(int outputs, int[] outputIDs, PipelineBuffer[] buffers)
        {
            // Only the first buffer is used because Validate enforces exactly one output.
            PipelineBuffer buffer = buffers[0];
            DbDataReader dataReader = null;
            try
            {
                dataReader = FailoverCall(() => command.ExecuteReader());
                
                // Ordinals are looked up by name once, before any row is read, so the query's
                // column order may differ from the order of the output columns.
                foreach (var col in cols)
                    InitializeColumnInfo(dataReader, col);
                while(dataReader.Read())
                {
                    buffer.AddRow();
                    foreach (var col in cols)
                    {
                        int ordinal = col.Ordinal;
                        // A database null and a null returned by ReadValue both become a buffer
                        // null, so an override can map a value to null.
                        if (dataReader.IsDBNull(ordinal)) buffer.SetNull(col.BufferColumnIndex);
                        else
                        {
                            object value = ReadValue(dataReader, col);
                            if (value == null) buffer.SetNull(col.BufferColumnIndex);
                            else buffer[col.BufferColumnIndex] = value;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The error is reported to the pipeline and then rethrown, so the execution fails
                // instead of continuing with partial data.
                ComponentMetaData.FireError(0, ComponentMetaData.Name, e.Message, "", 0, out cancel);
                throw;
            }
            finally
            {
                // The end of the rowset is marked even after a failure, and an open reader is
                // always closed.
                buffer.SetEndOfRowset();
                if (dataReader != null && !dataReader.IsClosed) dataReader.Close();
            }
        }

        /// <summary>
        /// The default maps a column by its external name; if the reader has no column with that
        /// name, GetOrdinal throws and PrimeOutput reports the error.
        /// </summary>
        protected virtual void InitializeColumnInfo(DbDataReader reader, ColumnInfo column)
        {
            column.Ordinal = reader.GetOrdinal(column.ColumnName);
        }

        protected virtual object ReadValue(DbDataReader reader, ColumnInfo column)
        {
            return reader.GetValue(column.Ordinal);
        }

        public override void PostExecute()
        {
            base.PostExecute();
            // The command may be null when PreExecute failed before creating it.
            if (command != null) command.Dispose();
            command = null;
            cols = null;
        }

        public override IDTSOutputColumn100 InsertOutputColumnAt(int outputID, int outputColumnIndex, string name, string description)
        {
            throw new PipelineComponentHResultException(InvalidCallHResult);
        }

        public override void DeleteOutputColumn(int outputID, int outputColumnID)
        {
            throw new PipelineComponentHResultException(InvalidCallHResult);
        }

        /// <summary>
        /// Rebuilds the output from scratch: both collections are cleared, then one output column,
        /// with its own linked external column, is created for each schema row of the resolved
        /// statement.
        /// </summary>
        private void RecreateOutputColumns()
        {
            IDTSOutput100 output = ComponentMetaData.OutputCollection[0];
            output.OutputColumnCollection.RemoveAll();
            output.ExternalMetadataColumnCollection.RemoveAll();
            var dt = Helper.GetQuerySchema(BufferValueReader.ResolveVariables(VariableDispenser, SelectStatement), connection, false);
            foreach (DataRow schemaRow in dt.Rows)
                Create_OutputColumn(schemaRow);
        }

        private void Create_OutputColumn(DataRow schemaRow)
        {
            IDTSOutputColumn100 outputColumn = ComponentMetaData.OutputCollection[0].OutputColumnCollection.New();
            string dotnetType = String.Empty;
            DataType dtsType = (DataType)0;
            int UDTsize = 0;
            int length = 0;
            int precision = 0;
            int scale = 0;
            // Type, length, scale, precision and code page all come from the schema row.
            Helper.MapColumnMetadata(out dotnetType, out dtsType, out length, out scale, out precision, out UDTsize, schemaRow);
            outputColumn.Name = (string)schemaRow["ColumnName"];
            outputColumn.SetDataTypeProperties(dtsType, length, precision, scale, UDTsize);
            BufferValueReader.CreateOneToOneMapping(ComponentMetaData.OutputCollection[0].ExternalMetadataColumnCollection, outputColumn);
        }

        /// <summary>
        /// Returns false at the first mismatch. For example, if the query returns 3 columns but the
        /// output has 2, only the count warning fires. Otherwise, each output column must link to
        /// an external column whose name appears in the schema with equal metadata.
        /// </summary>
        private bool ValidateExternalMetadataCollection()
        {
            IDTSOutput100 output = ComponentMetaData.OutputCollection[0];
            DataTable schema = Helper.GetQuerySchema(BufferValueReader.ResolveVariables(VariableDispenser, SelectStatement), connection, false);
            if (schema.Rows.Count != output.OutputColumnCollection.Count)
            {
                ComponentMetaData.FireWarning(0, ComponentMetaData.Name, "The number of output columns  does not match the data source.", "", 0);
                return false;
            }
            for (int i = 0; i < output.OutputColumnCollection.Count; i++)
            {
                IDTSOutputColumn100 outputColumn = output.OutputColumnCollection[i];
                IDTSExternalMetadataColumn100 externalCol = null;
                // An ID of 0 means the output column has no linked external column.
                if (outputColumn.ExternalMetadataColumnID == 0)
                    ComponentMetaData.FireWarning(0, ComponentMetaData.Name, "The number of output columns  does not match the data source.", "", 0);
                // An unknown ID makes the lookup throw COMException; the warning is fired and
                // externalCol stays null, which fails the check below.
                try { externalCol = output.ExternalMetadataColumnCollection.GetObjectByID(outputColumn.ExternalMetadataColumnID); }
                catch (COMException)
                {
                    if (outputColumn.ExternalMetadataColumnID == 0)//output_without_externals
                        ComponentMetaData.FireWarning(0, ComponentMetaData.Name, "1The number of output columns  does not match the data source.", "", 0);
                    else//deleted_external_columns
                        ComponentMetaData.FireWarning(0, ComponentMetaData.Name, "2The number of output columns  does not match the data source.", "", 0);
                }
                if (externalCol == null) return false;
                // A result of -1 means the schema has no column with the external column's name.
                int index = BufferValueReader.FindColumn(schema, externalCol.Name);
                if (index == -1 || !BufferValueReader.IsEqualMetadata(Helper, outputColumn, schema.Rows[index]))
                {
                    ComponentMetaData.FireWarning(0, ComponentMetaData.Name, "The output column " + outputColumn.IdentificationString + " does not match the data source.", "", 0);
                    return false;
                }
            }
            return true;
        }

        protected SourceComponentBase()
            : base()
        {
        }

        /// <summary>
        /// Created in PreExecute, executed in PrimeOutput, and disposed and cleared in PostExecute.
        /// </summary>
        private DbCommand command;
        /// <summary>
        /// Filled in PreExecute in output-column order, with ordinals added in PrimeOutput; cleared
        /// in PostExecute.
        /// </summary>
        private List<ColumnInfo> cols;
    }
}
