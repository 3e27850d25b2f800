/*
 * Reads rows from a provider command into the single output buffer of an SSIS data flow. At design
 * time, ProvideComponentProperties creates the output and its SelectStatement and BatchSize
 * properties, Validate checks that setup, and ReinitializeMetaData rebuilds the output and
 * external columns from the schema of the query. At run time, PreExecute maps each output column
 * to a buffer index and an external name and builds the command, PrimeOutput streams the reader
 * into the buffer, and PostExecute disposes of the command. The command and columns fields carry
 * state between these calls, so PreExecute must run before PrimeOutput.
 */
using System.Data;
using System.Collections.Generic;
using System;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.SqlShim
{
	/// <summary>
	/// Summary description for SourceComponent.
	/// </summary>
	public abstract class SourceComponent : BaseComponent
	{
		private IDbCommand command;
		/// <summary>
		/// Has one entry per output column, in output column order. Each entry holds the buffer
		/// index, the external column name used to find the reader ordinal, and the SSIS data type.
		/// </summary>
		private List<ColumnInfo> columns;

		#region Constructor

		protected SourceComponent()
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Derived classes supply the value written to BatchSize when that property is first
		/// created.
		/// </summary>
		protected abstract int DefaultBatchSize { get; }

		protected string SelectStatement
		{
			get	{ return (string)ComponentMetaData.CustomPropertyCollection["SelectStatement"].Value; }
		}

		protected int BatchSize
		{
			// The value is unboxed directly to int, so the property must hold a boxed int; any
			// other boxed type throws InvalidCastException.
			get	{ return (int)ComponentMetaData.CustomPropertyCollection["BatchSize"].Value; }
		}

		private string SchemaQuery
		{
			// Variable tokens in SelectStatement are replaced before the text is used, so the
			// schema query follows current variable values.
			get => SsisHelpers.ReplaceVariableTokens(VariableDispenser, SelectStatement);
		}

		#endregion

		#region Overrides

		public override void ProvideComponentProperties()
		{
			base.ProvideComponentProperties();
			var output = ComponentMetaData.OutputCollection.New();
			output.Name = "Source Output";
			output.ExternalMetadataColumnCollection.IsUsed = true;

			// SelectStatement is created without a value, so Validate returns VS_ISBROKEN until
			// the user sets it.
			IDTSCustomProperty100 pSelectStatement = ComponentMetaData.CustomPropertyCollection.New();
			pSelectStatement.Name = "SelectStatement";			
			pSelectStatement.Description = "Specifies the SQL statement used by the component to extract data from Salesforce.com.";

			IDTSCustomProperty100 pBatchSize = ComponentMetaData.CustomPropertyCollection.New();
			pBatchSize.Name = "BatchSize";
			pBatchSize.Value = DefaultBatchSize;
			pBatchSize.Description = "Specify the number of rows to be retrieved as a batch. The maximum is 2000. Default value is 500.";
		}

		public override DTSValidationStatus Validate()
		{
			// Checks run in a fixed order: corrupt layout, then broken settings, then metadata
			// that can be refreshed. The first failing check decides the status.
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

			// Only the first runtime connection is considered.
			if (ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager == null)
			{
				OnError("No ConnectionManager specified.");
				return DTSValidationStatus.VS_ISBROKEN;
			}

			IDTSCustomProperty100 pSelectStatement = ComponentMetaData.CustomPropertyCollection["SelectStatement"];
			if (pSelectStatement.Value == null || ((string)pSelectStatement.Value).Length == 0)
			{
				OnError("The SQL statement is not specified.");
				return DTSValidationStatus.VS_ISBROKEN;
			}

			// An output with no columns yet is reported as needing new metadata, which leads to
			// ReinitializeMetaData rather than a failure.
			if (ComponentMetaData.OutputCollection[0].OutputColumnCollection.Count == 0)
				return DTSValidationStatus.VS_NEEDSNEWMETADATA;

			// The comparison with the external source runs only when ValidateExternalMetadata is
			// on, because it queries the source schema.
			if (ComponentMetaData.ValidateExternalMetadata && !ValidateMetadtaAgainstDtaSource())
			{
				OnWarning("The output columns do not match the external data source.");
				return DTSValidationStatus.VS_NEEDSNEWMETADATA;
			}

			return base.Validate();
		}

		public override void ReinitializeMetaData()
		{
			// When there is no connection, the existing output columns are left as they are.
			AcquireSchemaTable(SchemaQuery, false);

			if (connection != null)
			    ReinitializeOutputMetadta();
		}

		public override void PreExecute()
		{
			// This fails early, because both building the command and reading need a connection.
			if (connection == null)
				throw new Exception("An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.");

			IDTSOutput100 output = ComponentMetaData.OutputCollection[0];
			columns = new List<ColumnInfo>(output.OutputColumnCollection.Count);
			IDTSExternalMetadataColumnCollection100 ecc = output.ExternalMetadataColumnCollection;
			IDTSExternalMetadataColumn100 ec = null;
			foreach (IDTSOutputColumn100 column in output.OutputColumnCollection)
			{
				ColumnInfo c = new ColumnInfo();
				// Buffer indexes are resolved by lineage ID once here, so PrimeOutput can write by
				// index for every row.
				c.TargetIndex = BufferManager.FindColumnByLineageID(output.Buffer, column.LineageID);
				ec = ecc.FindObjectByID(column.ExternalMetadataColumnID);
				// The reader field is found by the external column's name, not the output column's
				// name, so renaming an output column does not break the mapping.
				c.ColumnName = ec.Name;
				c.DataType = column.DataType;
				columns.Add(c);
			}
			// Tokens are replaced at this point, so the query uses variable values as they stand
			// at PreExecute.
			command = CreateCommand(connection, SsisHelpers.ReplaceVariableTokens(VariableDispenser, SelectStatement));
		}

		public override void PrimeOutput(int outputs, int[] outputIDs, PipelineBuffer[] buffers)
		{
			var outputMetaData = ComponentMetaData.OutputCollection[0];
			var buffer = buffers[0];
			IDataReader reader = null;
			try
			{
				// Each reader row becomes one buffer row. Null fields are set to null, and other
				// fields are converted by FromReaderToBuffer according to the column's SSIS type.
				reader = command.ExecuteReader();

				while (reader.Read())
				{
					buffer.AddRow();
					foreach (var column in columns)
					{
						if (reader.IsDBNull(reader.GetOrdinal(column.ColumnName)))
							buffer.SetNull(column.TargetIndex);
						else
							FromReaderToBuffer(buffer, reader, column);
					}
				}
			}
			catch (Exception ex)
			{
				// The error is reported to SSIS and then rethrown, so the data flow fails and does
				// not silently finish.
				OnError(ex.Message);
				throw;
			}
			finally
			{
				// The end of the rowset is signalled even after an exception, so the output is
				// always terminated, and the reader is closed in the same block.
				buffer.SetEndOfRowset();

				if (reader != null)
					reader.Close();
			}
		}

		public override void PostExecute()
		{
			base.PostExecute();
			// The null check covers the case where PreExecute threw before it created the command.
			if (command != null)
				command.Dispose();
			command = null;
			columns = null;
		}

		#endregion

		#region Protected methods

		protected virtual IDbCommand CreateCommand(IDbConnection connection, string sql)
		{
			// The base version only creates a command from the connection and sets its text;
			// overrides can configure the command further.
			IDbCommand command = connection.CreateCommand();
			command.CommandText = sql;
			return command;
		}

		#endregion

		#region Private methods

		protected virtual void FromReaderToBuffer(PipelineBuffer buffer, IDataReader reader, ColumnInfo ci)
		{
			// Each case reads the field with the reader getter that matches the SSIS type and
			// writes it with the matching buffer setter. The ordinal is looked up by name on every
			// call.
			var dataType = ci.DataType;
			switch (dataType)
			{
				case DataType.DT_BOOL:
					buffer.SetBoolean(ci.TargetIndex, reader.GetBoolean(reader.GetOrdinal(ci.ColumnName)));
					break;
				case DataType.DT_UI1:
					buffer.SetByte(ci.TargetIndex, reader.GetByte(reader.GetOrdinal(ci.ColumnName)));
					break;
				case DataType.DT_I4:
					buffer.SetInt32(ci.TargetIndex, reader.GetInt32(reader.GetOrdinal(ci.ColumnName)));
					break;
				case DataType.DT_I8:
					buffer.SetInt64(ci.TargetIndex, reader.GetInt64(reader.GetOrdinal(ci.ColumnName)));
					break;
				case DataType.DT_R4:
					buffer.SetSingle(ci.TargetIndex, reader.GetFloat(reader.GetOrdinal(ci.ColumnName)));
					break;
				case DataType.DT_R8:
					buffer.SetDouble(ci.TargetIndex, reader.GetDouble(reader.GetOrdinal(ci.ColumnName)));
					break;
				case DataType.DT_CY:
				case DataType.DT_DECIMAL:
				case DataType.DT_NUMERIC:
					buffer.SetDecimal(ci.TargetIndex, reader.GetDecimal(reader.GetOrdinal(ci.ColumnName)));
					break;
				case DataType.DT_DBTIME:
					// Only the time of day is kept; a value at 13:45 on any day is stored as
					// 13:45:00.
					buffer.SetTime(ci.TargetIndex, reader.GetDateTime(reader.GetOrdinal(ci.ColumnName)).TimeOfDay);
					break;
				case DataType.DT_DBDATE:
					// Date drops the time part and sets it to midnight.
					buffer.SetDate(ci.TargetIndex, reader.GetDateTime(reader.GetOrdinal(ci.ColumnName)).Date);
					break;
				case DataType.DT_DBTIMESTAMP:
					buffer.SetDateTime(ci.TargetIndex, reader.GetDateTime(reader.GetOrdinal(ci.ColumnName)));
					break;
				case DataType.DT_WSTR:
				case DataType.DT_NTEXT:
					string val = reader.GetString(reader.GetOrdinal(ci.ColumnName));
					BufferColumn columnInfo = buffer.GetColumnInfo(ci.TargetIndex);
					// Strings are cut to the buffer column's MaxLength when that is positive. With
					// MaxLength 10, a 14-character value keeps its first 10 characters. A
					// MaxLength of 0 skips the cut.
					if (columnInfo.MaxLength > 0)
						if (val.Length > columnInfo.MaxLength)
							val = val.Substring(0, columnInfo.MaxLength);
					// DT_NTEXT goes in as blob data, encoded as UTF-16 little-endian bytes.
					if (dataType == DataType.DT_NTEXT)
						buffer.AddBlobData(ci.TargetIndex, System.Text.Encoding.Unicode.GetBytes(val));
					else
						buffer.SetString(ci.TargetIndex, val);
					break;
				case DataType.DT_GUID:
					buffer.SetGuid(ci.TargetIndex, reader.GetGuid(reader.GetOrdinal(ci.ColumnName)));
					break;
				case DataType.DT_BYTES:
					// The cast needs the reader value to be a byte array; any other type throws
					// InvalidCastException.
					buffer.SetBytes(ci.TargetIndex, (byte[])reader.GetValue(reader.GetOrdinal(ci.ColumnName)));
					break;
				case DataType.DT_IMAGE:
					buffer.AddBlobData(ci.TargetIndex, (byte[])reader.GetValue(reader.GetOrdinal(ci.ColumnName)));
					break;
				case DataType.DT_DATE:
					break;
				case DataType.DT_STR:
					break;
				default:
					break;
			}
		}

		private bool ValidateMetadtaAgainstDtaSource()
		{
			// First the column counts are compared. Then each output column is matched to a schema
			// row through its external column's name. The first mismatch returns false, which
			// Validate turns into VS_NEEDSNEWMETADATA.
			AcquireSchemaTable(SchemaQuery, true);

			IDTSOutput100 output = ComponentMetaData.OutputCollection[0];

			if (schema.Rows.Count != output.OutputColumnCollection.Count)
			{
				OnError("The number of output columns  does not match the data source.");
				return false;
			}

			for (int i = 0; i < output.OutputColumnCollection.Count; i++)
			{
				var outputColumn = output.OutputColumnCollection[i];
				IDTSExternalMetadataColumn100 column = null;

				if (outputColumn.ExternalMetadataColumnID == 0)
					ComponentMetaData.FireWarning(0, ComponentMetaData.Name, "The number of output columns  does not match the data source.", "", 0);

				try
				{
					// GetObjectByID throws COMException for an unknown ID. In that case column
					// stays null, metaDataRow becomes -1, and the method returns false.
					column = output.ExternalMetadataColumnCollection.GetObjectByID(outputColumn.ExternalMetadataColumnID);

				}
				catch (System.Runtime.InteropServices.COMException)
				{
					if (outputColumn.ExternalMetadataColumnID == 0)
						ComponentMetaData.FireWarning(0, ComponentMetaData.Name, "The number of output columns  does not match the data source.", "", 0);
					else
						ComponentMetaData.FireWarning(0, ComponentMetaData.Name, "The number of output columns  does not match the data source.", "", 0);
				}

				int metaDataRow = column != null ? SsisHelpers.FindColumnIndex(column.Name, schema) : -1;
				if (metaDataRow == -1 || !SsisHelpers.ValidateColumnAgainstRow(outputColumn, schema.Rows[metaDataRow]))
				{
					ComponentMetaData.FireWarning(0, ComponentMetaData.Name, "The output column " + outputColumn.IdentificationString + " does not match the data source.", "", 0);
					return false;
				}
			}

			return true;
		}

		private void ReinitializeOutputMetadta()
		{
			AcquireSchemaTable(SchemaQuery, true);

			IDTSOutput100 output = ComponentMetaData.OutputCollection[0];
			// Existing output and external columns are removed first, so the rebuild creates
			// exactly one of each per schema row, in schema row order.
			output.OutputColumnCollection.RemoveAll();
			output.ExternalMetadataColumnCollection.RemoveAll();

			foreach (DataRow row in schema.Rows)
			{
				AddOutputColumn(row);
			}
		}

		private void AddOutputColumn(DataRow row)
		{
			IDTSOutputColumn100 outputColumn = ComponentMetaData.OutputCollection[0].OutputColumnCollection.New();

			int length;
			int precision;
			int scale;
			int codepage;
			string name;
			DataType dataType;
			SsisHelpers.ReadColumnSchema(row, out name, out dataType, out length, out scale, out precision, out codepage);

			outputColumn.Name = name;
			outputColumn.SetDataTypeProperties(dataType, length, precision, scale, codepage);

			// This link lets PreExecute and validation reach the external column through the
			// output column's ExternalMetadataColumnID.
			AddExternalColumn(ComponentMetaData.OutputCollection[0].ExternalMetadataColumnCollection, outputColumn);
		}

		private static void AddExternalColumn(IDTSExternalMetadataColumnCollection100 ec, IDTSOutputColumn100 column)
		{
			// The external column copies the output column's type settings after
			// SetDataTypeProperties has run, so both describe the same type. Its ID is then stored
			// back on the output column.
			IDTSExternalMetadataColumn100 extCol = ec.New();
			extCol.Name = column.Name;
			extCol.DataType = column.DataType;
			extCol.Precision = column.Precision;

			extCol.Length = column.Length;
			extCol.Scale = column.Scale;
			column.ExternalMetadataColumnID = extCol.ID;
		}

		#endregion
	}
}
