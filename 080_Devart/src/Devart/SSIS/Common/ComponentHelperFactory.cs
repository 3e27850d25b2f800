/*
 * Static helpers shared by the data flow components. They copy column metadata between output
 * columns and external metadata columns, compare and describe metadata changes, and find schema
 * rows by column name. They also read and substitute package variables, fetch the component helper
 * from the DesignObject property, and turn SSIS data types and buffer cells into CLR types and
 * values. Variable reads go through GetVariable, which ResolveVariableTokens and GetVariableValue
 * both call and which locks and then unlocks the named variable around the read. The class holds
 * no fields, so every method works only on its arguments.
 */
using System;
using System.Linq;
using System.Text;

using System.Data;
using Microsoft.SqlServer.Dts.Pipeline.Design;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.SqlServer.Dts.Pipeline;
using System.Transactions;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.Common
{
	internal class ComponentHelperFactory
	{
		/// <summary>
		/// Creates an external metadata column that mirrors the output column's type, precision,
		/// length, scale and code page, then links the output column to it by ID; the link can only
		/// be set after New() has given the column its ID.
		/// </summary>
		public static void AddExternalMetadataColumn(IDTSExternalMetadataColumnCollection100 externalColumns, IDTSOutputColumn100 outputColumn)
		{
			IDTSExternalMetadataColumn100 ec = externalColumns.New();

			ec.Name = outputColumn.Name;
			ec.DataType = outputColumn.DataType;
			ec.Precision = outputColumn.Precision;
			ec.Length = outputColumn.Length;
			ec.Scale = outputColumn.Scale;
			ec.CodePage = outputColumn.CodePage;
			outputColumn.ExternalMetadataColumnID = ec.ID;
		}

		/// <summary>
		/// Builds an output column from an external column's type properties, setting all five
		/// properties in one SetDataTypeProperties call, and links it back through the external
		/// column's ID.
		/// </summary>
		public static void AddOutputColumn(IDTSOutputColumnCollection100 outputColumns, IDTSExternalMetadataColumn100 externalColumn)
		{
			IDTSOutputColumn100 oc = outputColumns.New();
			oc.Name = externalColumn.Name;
			oc.SetDataTypeProperties(externalColumn.DataType, externalColumn.Length, externalColumn.Precision, externalColumn.Scale, externalColumn.CodePage);
			oc.ExternalMetadataColumnID = externalColumn.ID;
		}

		/// <summary>
		/// Asks the component for the metadata that the schema row describes, then returns true
		/// only when type, length, scale and code page all equal those of the output column.
		/// </summary>
		public static bool ColumnMatchesRow(ComponentBase component, IDTSOutputColumn100 outputColumn, DataRow row)
		{
			string typeName = string.Empty;
			DataType type = DataType.DT_EMPTY;
			int length;
			int precision;
			int scale;
			int codePage;
			component.GetColumnMetadata(out typeName, out type, out length, out scale, out precision, out codePage, row);


			if (type != outputColumn.DataType)
				return false;
			if (length != outputColumn.Length)
				return false;
			if (scale != outputColumn.Scale)
				return false;
			if (codePage != outputColumn.CodePage)
				return false;

			return true;
		}

		/// <summary>
		/// Returns the zero-based index of the first row whose ColumnName equals columnName under
		/// ordinal, case-sensitive comparison, or -1 if there is none; a DBNull ColumnName makes
		/// the string cast throw.
		/// </summary>
		public static int FindColumnIndexByName(string columnName, System.Data.DataTable schemaTable)
		{
			for (int i = 0; i < schemaTable.Rows.Count; i++)
			{
				if ((string)schemaTable.Rows[i]["ColumnName"] == columnName)
					return i;
			}

			return -1;
		}

		/// <summary>
		/// Performs the same scan as FindColumnIndexByName, with the arguments in the opposite
		/// order.
		/// </summary>
		public static int FindColumnIndexInTable(System.Data.DataTable schemaTable, string columnName)
		{
			for (int i = 0; i < schemaTable.Rows.Count; i++)
			{
				if ((string)schemaTable.Rows[i]["ColumnName"] == columnName)
					return i;
			}

			return -1;
		}

		/// <summary>
		/// Adds a "new ...: value " phrase for each property that differs and returns true when
		/// none differ; for example, a length change from 50 to 100 alone yields "new length: 100 "
		/// and false.
		/// </summary>
		public static bool DescribeMetadataDifferences(IDTSExternalMetadataColumn100 externalColumn, DataType dataType, int length, int scale, int precision, int codePage, out string differences)
		{
			differences = string.Empty;

			if (externalColumn.DataType != dataType)
				differences += string.Format("new data type: {0} ", dataType);
			if (externalColumn.Precision != precision)
				differences += string.Format("new precision: {0} ", precision);
			if (externalColumn.Length != length)
				differences += string.Format("new length: {0} ", length);
			if (externalColumn.Scale != scale)
				differences += string.Format("new scale: {0} ", scale);
			if (externalColumn.CodePage != codePage)
				differences += string.Format("new code page: {0} ", codePage);

			return differences == string.Empty;
		}

		public static string ResolveVariableTokens(IDTSVariableDispenser100 dispenser, string text)
		{

			bool end = false;
			while (!end)
			{

				int pos = text.IndexOf("<@");
				int end_pos = -1;
				string match = string.Empty;
				string new_string = string.Empty;

				end = true;

				if (pos != -1)
					end_pos = text.IndexOf(">", pos + 2);

				if (pos > -1 && end_pos > -1)
				{
					match = text.Substring(pos, end_pos - pos + 1);
					// Strips the two-character "<@" prefix and the one-character ">" suffix, hence
					// the length minus 3.
					string var_name = match.Substring(2, match.Length - 3);
					if (dispenser.Contains(var_name))
					{
						new_string = GetVariable(dispenser, var_name).Value.ToString();
						text = text.Replace(match, new_string);
						end = false;
					}
				}
			}

			return text;
		}

		/// <summary>
		/// Returns default(T) for an empty name or for a variable the dispenser lacks; otherwise it
		/// converts the value's string form with T's TypeConverter, so T needs a converter that
		/// accepts strings.
		/// </summary>
		public static T GetVariableValue<T>(string variableName, IDTSVariableDispenser100 dispenser)
		{
			if (string.IsNullOrEmpty(variableName))
				return default(T);

			T retVal = default(T);
			if (dispenser.Contains(variableName))
			{
				IDTSVariable100 var = GetVariable(dispenser, variableName);
				retVal = (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFrom(var.Value.ToString());
			}
			return retVal;
		}

		/// <summary>
		/// Uses the same token substitution as ResolveVariableTokens, but reads values from a
		/// runtime Variables collection instead of a dispenser.
		/// </summary>
		public static string ResolvePackageVariableTokens(Variables variables, string text)
		{

			bool end = false;
			while (!end)
			{

				int pos = text.IndexOf("<@");
				int end_pos = -1;
				string match = string.Empty;
				string new_string = string.Empty;

				end = true;

				if (pos != -1)
					end_pos = text.IndexOf(">", pos + 2);

				if (pos > -1 && end_pos > -1)
				{
					match = text.Substring(pos, end_pos - pos + 1);
					string var_name = match.Substring(2, match.Length - 3);
					if (variables.Contains(var_name))
					{
						new_string = variables[var_name].Value.ToString();
						text = text.Replace(match, new_string);
						end = false;
					}
				}
			}

			return text;
		}

		/// <summary>
		/// Locks just the named variable for reading and collects it, so it sits at index 0; the
		/// collection is unlocked before the variable is returned to the caller.
		/// </summary>
		public static IDTSVariable100 GetVariable(IDTSVariableDispenser100 dispenser, string variableName)
		{

			IDTSVariables100 vars = null;
			dispenser.LockForRead(variableName);

			// Call GetVariables on the dispenser
			dispenser.GetVariables(out vars);
			IDTSVariable100 var = vars[0];
			vars.Unlock();

			return var;
		}

		/// <summary>
		/// Returns null instead of throwing when the metadata has no property with this name,
		/// because the indexer's exception is swallowed.
		/// </summary>
		public static IDTSCustomProperty100 TryGetCustomProperty(IDTSComponentMetaData100 metadata, string propertyName)
		{
			IDTSCustomProperty100 property = null;

			try
			{
				property = metadata.CustomPropertyCollection[propertyName];
			}
			catch (Exception) { }

			return property;
		}

		/// <summary>
		/// Returns the Helper of the source or lookup component stored in DesignObject; a missing
		/// property, a null value, or a value of another type failing the LookupComponent cast all
		/// yield null.
		/// </summary>
		public static ComponentBase GetHelper(IDTSComponentMetaData100 metadata)
		{
			ComponentBase opt = null;

			try
			{
				IDTSCustomProperty100 property = metadata.CustomPropertyCollection["DesignObject"];

				SqlShim.SourceComponent ssd = property.Value as SqlShim.SourceComponent;
				if (ssd != null)
					opt = ssd.Helper;
				else
				{
					SqlShim.LookupComponent sdld = (SqlShim.LookupComponent)property.Value;

					if (sdld != null)
						opt = sdld.Helper;
				}
			}
			catch
			{
			}

			return opt;
		}

		/// <summary>
		/// Maps an SSIS data type to the CLR type of its values; types without a case, such as
		/// DT_STR or DT_BOOL, give null, so callers must handle a null Type.
		/// </summary>
		public static Type GetClrType(DataType dataType)
		{
			switch (dataType)
			{
				case DataType.DT_BYTES:
					return typeof(byte[]);
				case DataType.DT_WSTR:
				case DataType.DT_NTEXT:
					return typeof(string);
				case DataType.DT_I2:
					return typeof(short);
				case DataType.DT_I4:
					return typeof(int);
				case DataType.DT_I8:
					return typeof(long);
				case DataType.DT_R8:
					return typeof(double);
				case DataType.DT_R4:
					return typeof(float);
				case DataType.DT_NUMERIC:
				case DataType.DT_DECIMAL:
					return typeof(decimal);
				case DataType.DT_DBTIME:
					return typeof(TimeSpan);
				case DataType.DT_DBDATE:
				case DataType.DT_DBTIMESTAMP:
					return typeof(DateTime);
				case DataType.DT_DBTIMESTAMPOFFSET:
					return typeof(DateTimeOffset);
				default:
					return null;
			}
		}

		/// <summary>
		/// Returns DBNull for a null cell. A blob is read whole from offset 0: DT_NTEXT is decoded
		/// as UTF-16, DT_TEXT with the column's code page, and any other blob type is returned as
		/// raw bytes.
		/// </summary>
		public static object GetColumnValue(PipelineBuffer buffer, int columnIndex)
		{
			if (buffer.IsNull(columnIndex))
				return DBNull.Value;

			object objValue = buffer[columnIndex];
			if (objValue is BlobColumn)
			{
				BlobColumn ableColumn = (BlobColumn)objValue;
				if (ableColumn.ColumnInfo.DataType == DataType.DT_NTEXT)
					objValue = System.Text.Encoding.Unicode.GetString(ableColumn.GetBlobData(0, (int)ableColumn.Length));
				else if (ableColumn.ColumnInfo.DataType == DataType.DT_TEXT)
					objValue = System.Text.Encoding.GetEncoding(ableColumn.ColumnInfo.CodePage).GetString(ableColumn.GetBlobData(0, (int)ableColumn.Length));
				else
					objValue = ableColumn.GetBlobData(0, (int)ableColumn.Length);
			}

			return objValue;
		}
	}
}
