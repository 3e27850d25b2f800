/*
 * Base for SSIS source adapters that run a SQL SELECT through a DbConnection and push its rows
 * into the single output. At design time it creates the output and the SelectStatement and
 * CommandTimeout properties, builds output and external metadata columns from the statement's
 * schema table, and during validation compares those columns with the live schema. At run time
 * PreExecute builds one ColumnInfo per output column plus a configured command; PrimeOutput
 * executes it, maps each reader column by name and copies rows into the buffer; PostExecute
 * releases both. Derived classes supply Helper and may override InitializeColumnInfo and ReadValue
 * to read provider-specific types.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;

namespace Devart.SSIS.Common
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class SourceComponentBase : PipelineComponentBase
	{
		#region Fields

		/// <summary>
		/// Created in PreExecute, executed in PrimeOutput and disposed in PostExecute.
		/// </summary>
		private DbCommand cmd;
		/// <summary>
		/// One entry per output column, rebuilt in PreExecute and cleared in PostExecute; each
		/// entry carries the buffer index, source column name, types and, after PrimeOutput begins,
		/// the reader ordinal.
		/// </summary>
		private List<ColumnInfo> metaData;

		#endregion // Fields

		#region Properties

		/// <summary>
		/// Variable references in the stored statement are resolved; when resolution yields null,
		/// the raw text is returned unchanged.
		/// </summary>
		protected string SelectStatement
		{
			get
			{
				string selectStatement = (string)SsisCommonHelper.GetCustomProperty(ComponentMetaData, "SelectStatement").Value;
				return SsisCommonHelper.ResolveString<string>(selectStatement, base.VariableDispenser) ?? selectStatement;
			}
		}

		#endregion // Properties

		#region Design time

		/// <summary>
		/// Adds the one output, with external metadata enabled so Check can compare against the
		/// source schema, and the two custom properties the rest of the class reads by name.
		/// </summary>
		public override void ProvideComponentProperties()
		{
			base.ProvideComponentProperties();

			IDTSOutput100 output = ComponentMetaData.OutputCollection.New();
			output.Name = "Source Output";
			output.ExternalMetadataColumnCollection.IsUsed = true;

			IDTSCustomProperty100 selectStatement = ComponentMetaData.CustomPropertyCollection.New();
			selectStatement.Name = "SelectStatement";
			selectStatement.Description = ComponentHelper.Format("Specifies the SQL statement used by the component to extract data from {0}.", Helper.GetComponentName());
			selectStatement.UITypeEditor = typeof(Devart.SSIS.Common.Design.SourceSelectStmtEditor).AssemblyQualifiedName;

			IDTSCustomProperty100 commandTimeout = ComponentMetaData.CustomPropertyCollection.New();
			commandTimeout.Name = "CommandTimeout";
			commandTimeout.Description = "The number of seconds before a command times out. A value of 0 indicates an infinite time-out.";
			// PreExecute compares against this same default value, so leaving it unchanged keeps
			// the command's own timeout.
			commandTimeout.Value = Helper.GetDefaultTimeoutSeconds(); // Default value for the property
		}

		/// <summary>
		/// Checks run from structural faults (VS_ISCORRUPT) to missing configuration (VS_ISBROKEN)
		/// to stale columns (VS_NEEDSNEWMETADATA), and the first failure returns, so later checks
		/// can rely on one output and a connection manager existing.
		/// </summary>
		public override DTSValidationStatus Validate()
		{
			// quick check
			if (ComponentMetaData.InputCollection.Count > 0)
			{
				ComponentMetaData.FireError(0, ComponentMetaData.Name, "Has an input when no input should exist.",
					string.Empty, 0, out cancel);
				return DTSValidationStatus.VS_ISCORRUPT;
			}

			if (ComponentMetaData.OutputCollection.Count != 1)
			{
				ComponentMetaData.FireError(0, ComponentMetaData.Name, string.Format(
					"The component has {0} output but should be one.",
					ComponentMetaData.OutputCollection.Count),
				string.Empty, 0, out cancel);
				return DTSValidationStatus.VS_ISCORRUPT;
			}

			if (ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager == null)
			{
				ComponentMetaData.FireError(0, ComponentMetaData.Name, "No ConnectionManager specified.",
					string.Empty, 0, out cancel);
				return DTSValidationStatus.VS_ISBROKEN;
			}

			IDTSCustomProperty100 custProp = ComponentMetaData.CustomPropertyCollection["SelectStatement"];
			if (custProp.Value == null || ((string)custProp.Value).Length == 0)
			{
				ComponentMetaData.FireError(0, ComponentMetaData.Name, "The SQL statement is not specified.",
					string.Empty, 0, out cancel);
				return DTSValidationStatus.VS_ISBROKEN;
			}

			// An empty output means columns were never generated; the designer responds by calling
			// ReinitializeMetaData.
			if (ComponentMetaData.OutputCollection[0].OutputColumnCollection.Count == 0)
				return DTSValidationStatus.VS_NEEDSNEWMETADATA;

			IDTSOutput100 output = ComponentMetaData.OutputCollection[0];
			// Comparing with the live schema needs a connection, so offline or with
			// ValidateExternalMetadata off the stored columns are accepted as they are.
			if (isConnected && ComponentMetaData.ValidateExternalMetadata)
				// reconcile columns of output with columns of select
				if (!Check())
				{
					ComponentMetaData.FireWarning(0, ComponentMetaData.Name, "The output columns do not match the external data source.", "", 0);
					return DTSValidationStatus.VS_NEEDSNEWMETADATA;
				}

			return base.Validate();
		}

		/// <summary>
		/// Offline this does nothing and the existing columns stay.
		/// </summary>
		public override void ReinitializeMetaData()
		{
			if (isConnected)
				GenerateOutput();
		}

		#endregion // Design time

		#region Execution

		/// <summary>
		/// Run-time setup: fails at once without a connection, then builds the column list and the
		/// command that PrimeOutput executes.
		/// </summary>
		public override void PreExecute()
		{
			if (!isConnected)
				throw new Exception("An error occurred due to no connection. A connection is required when requesting metadata.\r\n " +
					"If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.");
			// Output for source component.
			IDTSOutput100 output = ComponentMetaData.OutputCollection[0];

			metaData = new List<ColumnInfo>(output.OutputColumnCollection.Count);
			IDTSExternalMetadataColumnCollection100 extColl = output.ExternalMetadataColumnCollection;
			IDTSExternalMetadataColumn100 extCol = null;

			bool replaceUnicodeWithAnsi = false;
			foreach (IDTSOutputColumn100 column in output.OutputColumnCollection)
			{
				ColumnInfo outputColumnInfo = new ColumnInfo();
				// The buffer index is found through the column's lineage ID, since buffer layout
				// need not follow output column order.
				outputColumnInfo.BufferColumnIndex = BufferManager.FindColumnByLineageID(output.Buffer, column.LineageID);
				extCol = extColl.FindObjectByID(column.ExternalMetadataColumnID);
				// The external column's name is the one matched against the reader in
				// InitializeColumnInfo.
				outputColumnInfo.ColumnName = extCol.Name;
				outputColumnInfo.DtsDataType = column.DataType;
				outputColumnInfo.RecordType = BufferTypeToDataRecordType(ConvertBufferDataTypeToFitManaged(column.DataType, ref replaceUnicodeWithAnsi));
				metaData.Add(outputColumnInfo);
			}

			cmd = Helper.CreateConfiguredCommand((DbConnection)connection);
			cmd.CommandText = SsisCommonHelper.ResolveString(VariableDispenser, SelectStatement);
			int timeout = (int)ComponentMetaData.CustomPropertyCollection["CommandTimeout"].Value;
			// The command keeps the timeout set by CreateConfiguredCommand unless the property
			// differs from the default; for example, 0 sets an infinite time-out only when 0 is
			// not the default.
			if (timeout != Helper.GetDefaultTimeoutSeconds())
				cmd.CommandTimeout = timeout;
		}

		/// <summary>
		/// Only one output exists, so the first buffer is the one filled.
		/// </summary>
		public override void PrimeOutput(int outputs, int[] outputIDs, PipelineBuffer[] buffers)
		{
			IDTSOutput100 output = ComponentMetaData.OutputCollection[0];
			PipelineBuffer buffer = buffers[0];
			DbDataReader reader = null;
			try
			{
				// Execute query.
				reader = FailoverCall<DbDataReader>(CreateReader);
				// initialize column info
				foreach (ColumnInfo column in metaData)
					InitializeColumnInfo(reader, column);
				// Each reader row becomes one buffer row; DB nulls and null results from ReadValue
				// are stored with SetNull, not as values.
				while (reader.Read())
				{
					buffer.AddRow();
					// установить поля
					foreach (ColumnInfo column in metaData)
					{
						// get column
						int idx = column.Ordinal;
						// read value
						if (reader.IsDBNull(idx))
							buffer.SetNull(column.BufferColumnIndex);
						else
						{
							object value = ReadValue(reader, column);
							if (value == null)
								buffer.SetNull(column.BufferColumnIndex);
							else
								buffer[column.BufferColumnIndex] = value;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// The message is reported to SSIS and the exception rethrown so the data flow
				// fails; the finally block still closes the rowset and the reader.
				ComponentMetaData.FireError(0, ComponentMetaData.Name, ex.Message, "", 0, out cancel);
				throw;
			}
			finally
			{
				// Inform the buffer that there are no more rows.
				buffer.SetEndOfRowset();
				// Close reader.
				if (reader != null && !reader.IsClosed)
					reader.Close();
			}
		}

		/// <summary>
		/// Ordinals are looked up by name once before the row loop, so the SELECT may return
		/// columns in any order as long as the names match.
		/// </summary>
		protected virtual void InitializeColumnInfo(DbDataReader reader, ColumnInfo column)
		{
			column.Ordinal = reader.GetOrdinal(column.ColumnName);
		}

		/// <summary>
		/// Derived classes override this to convert provider types the buffer cannot take directly.
		/// </summary>
		protected virtual object ReadValue(DbDataReader reader, ColumnInfo column)
		{
			return reader.GetValue(column.Ordinal);
		}

		/// <summary>
		/// Clears per-run state so a later PreExecute starts fresh.
		/// </summary>
		public override void PostExecute()
		{
			base.PostExecute();
			if (cmd != null)
				cmd.Dispose();
			cmd = null;
			metaData = null;
		}

		#region Not supported methods

		/// <summary>
		/// Output columns come only from the statement's schema, so manual inserts and deletes are
		/// refused.
		/// </summary>
		public override IDTSOutputColumn100 InsertOutputColumnAt(int outputID, int outputColumnIndex, string name, string description)
		{
			throw new PipelineComponentHResultException(-1071611889);
		}

		public override void DeleteOutputColumn(int outputID, int outputColumnID)
		{
			throw new PipelineComponentHResultException(-1071611889);
		}

		#endregion

		#endregion // Execution

		#region Private

		#region Design time

		/// <summary>
		/// Rebuilds the output from scratch: one output column and one matching external metadata
		/// column per row of the statement's schema table.
		/// </summary>
		private void GenerateOutput()
		{
			IDTSOutput100 output = ComponentMetaData.OutputCollection[0];
			output.OutputColumnCollection.RemoveAll();
			output.ExternalMetadataColumnCollection.RemoveAll();
			DataTable dt = Helper.GetSourceSchemaTable(SsisCommonHelper.ResolveString(VariableDispenser, SelectStatement), connection, false);
			foreach (DataRow row in dt.Rows)
				AddOutputColumn(row);
		}

		private void AddOutputColumn(DataRow row)
		{
			IDTSOutputColumn100 column = ComponentMetaData.OutputCollection[0].OutputColumnCollection.New();

			// Set the port's properties
			DataType dtsDataType;
			int dtsDataLength;
			int dtsDataPrecision;
			int dtsDataScale;
			int dtsCodePage;
			string dataTypeName;
			// The helper maps one schema row to SSIS type, length, precision, scale and code page,
			// which are applied together below.
			Helper.MapColumnMetadata(out dataTypeName, out dtsDataType, out dtsDataLength, out dtsDataScale, out dtsDataPrecision, out dtsCodePage, row);

			column.Name = (string)row["ColumnName"];
			column.SetDataTypeProperties(dtsDataType, dtsDataLength, dtsDataPrecision, dtsDataScale, dtsCodePage);

			// Set the corresponding output external metadata info
			SsisCommonHelper.AddOutputColumnToExternalMetadataColumnCollection(ComponentMetaData.OutputCollection[0].ExternalMetadataColumnCollection, column);
		}

		/// <summary>
		/// Returns false at the first difference, firing a warning that explains it: column count,
		/// an unresolved external metadata column, a name missing from the schema, or a column
		/// whose settings fail CheckColumnValidity.
		/// </summary>
		private bool Check()
		{
			IDTSOutput100 output = ComponentMetaData.OutputCollection[0];

			// Connect to the SQL source, and get data.
			DataTable dt = Helper.GetSourceSchemaTable(SsisCommonHelper.ResolveString(VariableDispenser, SelectStatement), connection, false);
			// With, for example, 5 schema rows and 4 output columns, the columns are out of date
			// and no per-column check is needed.
			if (dt.Rows.Count != output.OutputColumnCollection.Count)
				// Column counts differ.  Can short circuit out of here
			{
				ComponentMetaData.FireWarning(0, ComponentMetaData.Name, "The number of output columns  does not match the data source.", "", 0);
				return false;
			}

			for (int i = 0; i < output.OutputColumnCollection.Count; i++)
			{
				IDTSOutputColumn100 outputColumn = output.OutputColumnCollection[i];
				IDTSExternalMetadataColumn100 externalMetadataColumn = null;
				if (outputColumn.ExternalMetadataColumnID == 0)
					ComponentMetaData.FireWarning(0, ComponentMetaData.Name, "The number of output columns  does not match the data source.", "", 0);
				try
				{
					externalMetadataColumn = output.ExternalMetadataColumnCollection.GetObjectByID(outputColumn.ExternalMetadataColumnID);
				}
				catch (System.Runtime.InteropServices.COMException)
				{
					if (outputColumn.ExternalMetadataColumnID == 0)
						ComponentMetaData.FireWarning(0, ComponentMetaData.Name, "1The number of output columns  does not match the data source.", "", 0);
					else
						ComponentMetaData.FireWarning(0, ComponentMetaData.Name, "2The number of output columns  does not match the data source.", "", 0);
				}
				// A column whose external metadata could not be found cannot be matched by name,
				// so the columns count as mismatched.
				if (externalMetadataColumn == null)
					return false;
				// Try to find column with specified name.
				int idx = SsisCommonHelper.FindColumn(dt, externalMetadataColumn.Name);
				// if column was not found or not properly configured then return false.
				if (idx == -1 || !SsisCommonHelper.CheckColumnValidity(Helper, outputColumn, dt.Rows[idx]))
				{
					ComponentMetaData.FireWarning(0, ComponentMetaData.Name, "The output column " + outputColumn.IdentificationString + " does not match the data source.", "", 0);
					return false;
				}
			}
			return true;
		}

		#endregion // Design time

		#region DB

		/// <summary>
		/// Passed to FailoverCall in PrimeOutput to run the command.
		/// </summary>
		private DbDataReader CreateReader()
		{
			return cmd.ExecuteReader();
		}

		#endregion // DB

		#endregion // Private
	}
}
