/*
 * Static helpers that sit between ADO.NET schema data and the SSIS pipeline. They expand '<@name>'
 * variable tokens in command text, move cell values into and out of pipeline buffers, and
 * translate column metadata between DbType and the SSIS DataType. GetColumnMetadata turns a
 * schema-table row into an SSIS type with length, scale, precision and code page. The
 * IsXxxCompatible methods compare such metadata against input, output and external columns and
 * build a text listing the differences. ToDbType maps the other way, and the quoting helpers add
 * or strip backtick and double-quote delimiters; the class keeps no mutable state.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using System.Data;
using System.Data.Common;
using Microsoft.SqlServer.Dts.Design;
using System.Windows.Forms;

namespace Devart.SSIS.SqlShim
{
	internal class SsisHelper
	{
		private const string sqlSelectAllPattern = "SELECT * FROM {0}";

		#region ADO.NET

		#region Execute

		public static string ExpandVariableTokens(IDTSVariableDispenser100 variables, string commandText)
		{
			// replaces the tokens of the form '<@name>' in the query text
			// with the values of the named variables
			bool ParameterExpansionComplete = false;
			// Each pass looks only at the first '<@' in the current text, so after a replacement
			// the scan starts again from the beginning. Example: "WHERE id = <@Id>" with Id = 5
			// becomes "WHERE id = 5", and the next pass finds no '<@' and stops.
			while (!ParameterExpansionComplete)
			{
				// find opening parentheses into the variable query
				int openingParenthesesPosition = commandText.IndexOf("<@");

				// find closing parentheses into the variable query
				int closingParenthesesPositition = -1;
				if (openingParenthesesPosition != -1)
				closingParenthesesPositition = commandText.IndexOf(">", openingParenthesesPosition + 2);

				// variables for query text parsing
				string strVariableName = String.Empty;
				string strVariableValue = String.Empty;

				// is used to determine, whether there are variables in the query string, requiring 
				// value assignment
				ParameterExpansionComplete = true;

				// replacing the variable with its value in the query string
				if (openingParenthesesPosition > -1 && closingParenthesesPositition > -1)
				{
					// extract the variable
					strVariableName = commandText.Substring(
						openingParenthesesPosition,
						closingParenthesesPositition - openingParenthesesPosition + 1);

					// cut away brackets and prefix
					string strVariableNameWithoutPrefix = strVariableName.Substring(
						2,
						strVariableName.Length - 3);

					// if such variable exists, then we replace
					if (variables.Contains(strVariableNameWithoutPrefix))
					{
						// get variable value
						IDTSVariable100 variable = GetVariable(variables, strVariableNameWithoutPrefix);
						strVariableValue = variable.Value.ToString();

						// replace
						commandText = commandText.Replace(strVariableName, strVariableValue);

						ParameterExpansionComplete = false;
					}
				}
			}
			return commandText;
		}
		
		/// <summary>
		/// Locks only the named variable for reading, takes it from the locked collection at
		/// position 0 and releases the lock before returning; the caller reads Value after the lock
		/// is gone.
		/// </summary>
		public static IDTSVariable100 GetVariable(
			IDTSVariableDispenser100 variables, 
			string name)
		{
			IDTSVariables100 vars = null;
			variables.LockForRead(name);
			variables.GetVariables(out vars);
			IDTSVariable100 retVal = vars[0];
			vars.Unlock();
			return retVal;
		}

		/// <summary>
		/// Any exception from the collection lookup, such as for a name that is not present, is
		/// swallowed and null is returned, so callers must check for null.
		/// </summary>
		public static IDTSCustomProperty100 GetCustomProperty(
			IDTSComponentMetaData100 metadata, string propertyName)
		{
			IDTSCustomProperty100 prop = null;
			try
			{
				prop = metadata.CustomPropertyCollection[propertyName];
			}
			catch (Exception)
			{
			}
			return prop;
		}
		
		/// <summary>
		/// A null cell yields DBNull.Value by default, or null when returnDbNull is false. Blob
		/// columns are read whole, with their length cast to int, and then converted by SSIS type.
		/// </summary>
		public static object GetBufferValue(PipelineBuffer buffer, int index, bool returnDbNull = true)
		{
			if (buffer.IsNull(index))
			{
				return returnDbNull ? DBNull.Value : null;
			}
            object res = buffer[index];
            BlobColumn blobColumn = res as BlobColumn;
            if (blobColumn != null)
            {
                // DT_NTEXT bytes are decoded as UTF-16 (Encoding.Unicode), DT_TEXT bytes with the
                // column's own code page, and any other blob type, such as DT_IMAGE, is returned
                // as the raw byte array.
                if (blobColumn.ColumnInfo.DataType == DataType.DT_NTEXT)
                {
                	var data = blobColumn.GetBlobData(0, (int)blobColumn.Length);
                    res = System.Text.Encoding.Unicode.GetString(data);
                }
                else if (blobColumn.ColumnInfo.DataType == DataType.DT_TEXT)
                {
                    var data = blobColumn.GetBlobData(0, (int)blobColumn.Length);
                    res = System.Text.Encoding.GetEncoding(blobColumn.ColumnInfo.CodePage).GetString(data);
                }
                else
                {
                	var data = blobColumn.GetBlobData(0, (int)blobColumn.Length);
                    res = data;
                }
            }
			return res;
		}
		
		#endregion Execute

		#region SQL Schema

		/// <summary>
		/// Linear scan comparing with ==, so the match is ordinal and case-sensitive; returns the
		/// row position or -1 when no row has that name.
		/// </summary>
		public static int FindColumnIndex(string id, DataTable schema)
		{
			for (int i = 0; i < schema.Rows.Count; i++)
				if ((string)schema.Rows[i][SchemaTableColumn.ColumnName] == id)
					return i;
			return -1;
		}

		/// <summary>
		/// Shorthand for the full comparison with every property checked; the list of differences
		/// is discarded.
		/// </summary>
		public static bool IsInputColumnCompatible(IDTSInputColumn100 inputColumn, IDTSExternalMetadataColumn100 externalColumn)
		{
			string changedProperties;
		    bool res = IsInputColumnCompatible(inputColumn, externalColumn, out changedProperties, false);
			return res;
		}

		/// <summary>
		/// Each difference is appended as a "new X: value " fragment and the result is true only
		/// when none were found. With safeDataTypeChange set, only DataType is compared. Example:
		/// input DT_WSTR length 50 against external DT_WSTR length 100 gives "new length: 100 " and
		/// false, but true when the flag is set.
		/// </summary>
		public static bool IsInputColumnCompatible(IDTSInputColumn100 inputColumn, IDTSExternalMetadataColumn100 externalColumn, out string changedProperties, bool safeDataTypeChange = false)
		{
			changedProperties = string.Empty;
			if (inputColumn.DataType != externalColumn.DataType)
				changedProperties += string.Format("new data type: {0} ", externalColumn.DataType);
			if (!safeDataTypeChange)
			{
				if (inputColumn.Length != externalColumn.Length)
					changedProperties += string.Format("new length: {0} ", externalColumn.Length);
				if (inputColumn.Scale != externalColumn.Scale)
					changedProperties += string.Format("new scale: {0} ", externalColumn.Scale);
				if (inputColumn.Precision != externalColumn.Precision)
					changedProperties += string.Format("new precision: {0} ", externalColumn.Precision);
				if (inputColumn.CodePage != externalColumn.CodePage)
					changedProperties += string.Format("new codepage: {0} ", externalColumn.CodePage);
			}
		    return string.IsNullOrEmpty(changedProperties);
		}

		public static bool IsOutputColumnCompatible(IDTSOutputColumn100 outputColumn, IDTSExternalMetadataColumn100 externalColumn)
		{
			string changedProperties;
			const bool safeDataTypeChange = false;
			return IsOutputColumnCompatible(outputColumn, externalColumn, out changedProperties, safeDataTypeChange);
		}

		/// <summary>
		/// Same rules as the input-column comparison, applied to an output column.
		/// </summary>
		public static bool IsOutputColumnCompatible(IDTSOutputColumn100 outputColumn, IDTSExternalMetadataColumn100 externalColumn, out string changedProperties, bool safeDataTypeChange = false)
		{
			changedProperties = string.Empty;
			if (outputColumn.DataType != externalColumn.DataType)
				changedProperties += string.Format("new data type: {0} ", externalColumn.DataType);
			if (!safeDataTypeChange)
			{
				if (outputColumn.Length != externalColumn.Length)
					changedProperties += string.Format("new length: {0} ", externalColumn.Length);
				if (outputColumn.Scale != externalColumn.Scale)
					changedProperties += string.Format("new scale: {0} ", externalColumn.Scale);
				if (outputColumn.Precision != externalColumn.Precision)
					changedProperties += string.Format("new precision: {0} ", externalColumn.Precision);
				if (outputColumn.CodePage != externalColumn.CodePage)
					changedProperties += string.Format("new codepage: {0} ", externalColumn.CodePage);
			}
		    return string.IsNullOrEmpty(changedProperties);
		}

		public static bool IsOutputColumnCompatible(IDTSOutputColumn100 outputColumn, DataRow row)
		{
			string strBuf;
			return IsOutputColumnCompatible(outputColumn, row, out strBuf);
		}

		/// <summary>
		/// The expected metadata comes from the schema row through GetColumnMetadata, so an
		/// unsupported provider type throws here. All five properties are always compared; there is
		/// no data-type-only mode.
		/// </summary>
		public static bool IsOutputColumnCompatible(IDTSOutputColumn100 outputColumn, DataRow row, out string result)
		{
			int length = 0;
			int scale = 0;
			int precision = 0;
			int codepage = 0;
			string name;
			DataType type;
			GetColumnMetadata(row, out name, out type, out length, out scale, out precision, out codepage);
			
			result = string.Empty;
			if (outputColumn.DataType != type)
				result += string.Format("new data type: {0} ", type);
			if (outputColumn.Length != length)
				result += string.Format("new length: {0} ", length);
			if (outputColumn.Scale != scale)
				result += string.Format("new scale: {0} ", scale);
			if (outputColumn.Precision != precision)
				result += string.Format("new precision: {0} ", precision);
			if (outputColumn.CodePage != codepage)
				result += string.Format("new codepage: {0} ", codepage);

		    return string.IsNullOrEmpty(result);
		}

		/// <summary>
		/// ProviderType is cast directly to DbType, so the row must hold DbType values. Everything
		/// except the type starts at zero: only Decimal sets precision and scale, only string and
		/// binary types set length, and the code page is always 0.
		/// </summary>
		public static void GetColumnMetadata(DataRow row, out string name, out DataType type, out int length, out int scale, out int precision, out int codePage)
		{
			name = (string)row[SchemaTableColumn.ColumnName];
			length = 0;
			scale = 0;
			precision = 0;
			codePage = 0;

			var sqlType = (DbType)row[SchemaTableColumn.ProviderType];
			switch (sqlType)
			{
				case DbType.SByte:
					type = DataType.DT_I1;
					break;
				case DbType.Int16:
					type = DataType.DT_I2;
					break;
				case DbType.Int32:
					type = DataType.DT_I4;
					break;
				case DbType.Int64:
					type = DataType.DT_I8;
					break;
				case DbType.Byte:
					type = DataType.DT_UI1;
					break;
				case DbType.UInt16:
					type = DataType.DT_UI2;
					break;
				case DbType.UInt32:
					type = DataType.DT_UI4;
					break;
				case DbType.UInt64:
					type = DataType.DT_UI8;
					break;
				case DbType.Single:
					type = DataType.DT_R4;
					break;
				case DbType.Double:
					type = DataType.DT_R8;
					break;
				case DbType.Decimal:
					type = DataType.DT_NUMERIC;
					precision = Convert.ToInt32(row[SchemaTableColumn.NumericPrecision]);
					scale = Convert.ToInt32(row[SchemaTableColumn.NumericScale]);
					break;
				case DbType.Boolean:
					type = DataType.DT_BOOL;
					break;
				case DbType.Guid:
					type = DataType.DT_GUID;
					break;
				case DbType.String:
					// Unicode strings longer than 4000, with a non-positive size, or flagged
					// IsLong become DT_NTEXT with length 0. Example: ColumnSize 200 gives DT_WSTR
					// length 200, while 4001 or -1 gives DT_NTEXT length 0.
					bool dbTypeIsLOB = (bool)row[SchemaTableColumn.IsLong];
                    length = (int)row[SchemaTableColumn.ColumnSize];

					if (dbTypeIsLOB || length > 4000 || length <= 0)
					{
						type = DataType.DT_NTEXT;
						length = 0;
					}
					else
						type = DataType.DT_WSTR;
					break;
				case DbType.AnsiString:
                    // ANSI strings use the same rule with an 8000 limit: DT_STR up to 8000,
                    // otherwise DT_TEXT with length 0.
                    bool dataTypeIsLOB = (bool)row[SchemaTableColumn.IsLong];
                    length = (int)row[SchemaTableColumn.ColumnSize];

					if (dataTypeIsLOB || length > 8000 || length <= 0)
					{
						type = DataType.DT_TEXT;
						length = 0;
					}
					else
						type = DataType.DT_STR;
					break;
				case DbType.Binary:
					// Binary columns follow the 8000 limit too: DT_BYTES up to 8000, otherwise
					// DT_IMAGE with length 0.
					bool isLOB = (bool)row[SchemaTableColumn.IsLong];
					length = (int)row[SchemaTableColumn.ColumnSize];

					if (isLOB || length > 8000 || length <= 0)
					{
						type = DataType.DT_IMAGE;
						length = 0;
					}
					else
						type = DataType.DT_BYTES;
					break;
				case DbType.Date:
					type = DataType.DT_DBDATE;
					break;
				case DbType.Time:
					type = DataType.DT_DBTIME;
					break;
				case DbType.DateTime:
					type = DataType.DT_DBTIMESTAMP;
					break;
				case DbType.DateTime2:
					type = DataType.DT_DBTIMESTAMP2;
					break;
				case DbType.DateTimeOffset:
					type = DataType.DT_DBTIMESTAMPOFFSET;
					break;
				default:
					// Any other DbType, such as Currency or Object, is rejected with a message
					// naming the type and the column.
					throw new Exception(ComponentText.FormatMessage("The data type \"{0}\" of the column \"{1}\" is not supported for the current component.", sqlType.ToString(), name));
			}
		}

		/// <summary>
		/// Compares an external column against metadata passed in as values, in the usual "new X:
		/// value " form, with the same data-type-only mode.
		/// </summary>
		public static bool IsExternalColumnCompatible(IDTSExternalMetadataColumn100 externalColumn, DataType type, int length, int scale, int precision, int codepage, out string changedProperties, bool safeDataTypeChange = false)
		{
			changedProperties = string.Empty;
			if (externalColumn.DataType != type)
				changedProperties += string.Format("new data type: {0} ", type);
			if (!safeDataTypeChange)
			{
				if (externalColumn.Precision != precision)
					changedProperties += string.Format("new precision: {0} ", precision);
				if (externalColumn.Length != length)
					changedProperties += string.Format("new length: {0} ", length);
				if (externalColumn.Scale != scale)
					changedProperties += string.Format("new scale: {0} ", scale);
				if (externalColumn.CodePage != codepage)
					changedProperties += string.Format("new code page: {0} ", codepage);
			}
			return changedProperties == string.Empty;
		}

        /// <summary>
        /// Follows the InnerException chain to its deepest exception and returns only that message;
        /// a null argument throws.
        /// </summary>
        public static string GetRootErrorMessage(Exception exception)
        {
            while (exception.InnerException != null)
            {
                exception = exception.InnerException;
            }
            return exception.Message;
        }

		/// <summary>
		/// The mapping is many-to-one, so size information is lost: DT_WSTR and DT_NTEXT both give
		/// String, and DT_CY, DT_DECIMAL and DT_NUMERIC all give Decimal. Any type not listed
		/// throws NotSupportedException.
		/// </summary>
		public static DbType ToDbType(DataType type)
		{
			switch (type)
			{
				case DataType.DT_I1:
					return DbType.SByte;
				case DataType.DT_I2:
					return DbType.Int16;
				case DataType.DT_I4:
					return DbType.Int32;
				case DataType.DT_I8:
					return DbType.Int64;
				case DataType.DT_UI1:
					return DbType.Byte;
				case DataType.DT_UI2:
					return DbType.UInt16;
				case DataType.DT_UI4:
					return DbType.UInt32;
				case DataType.DT_UI8:
					return DbType.UInt64;
				case DataType.DT_R4:
					return DbType.Single;
				case DataType.DT_R8:
					return DbType.Double;
				case DataType.DT_CY:
				case DataType.DT_DECIMAL:
				case DataType.DT_NUMERIC:
					return DbType.Decimal;
				case DataType.DT_BOOL:
					return DbType.Boolean;
				case DataType.DT_GUID:
					return DbType.Guid;
				case DataType.DT_BYTES:
				case DataType.DT_IMAGE:
					return DbType.Binary;
				case DataType.DT_WSTR:
				case DataType.DT_NTEXT:
					return DbType.String;
				case DataType.DT_STR:
				case DataType.DT_TEXT:
					return DbType.AnsiString;
				case DataType.DT_DATE:
				case DataType.DT_DBDATE:
					return DbType.Date;
				case DataType.DT_DBTIME:
				case DataType.DT_DBTIME2:
					return DbType.Time;
				case DataType.DT_BYREF_FILETIME:
				case DataType.DT_DBTIMESTAMP:
					return DbType.DateTime;
				case DataType.DT_DBTIMESTAMP2:
					return DbType.DateTime2;
				case DataType.DT_DBTIMESTAMPOFFSET:
					return DbType.DateTimeOffset;
			}
			throw new NotSupportedException(string.Format("Unexpected Type '{0}'.", type));
		}

		/// <summary>
		/// Returns only the first row flagged IsKey in schema order, even when several columns are
		/// keys, or null when there is none.
		/// </summary>
		public static DataRow FindKeyRow(DataTable schema)
		{
			foreach (DataRow row in schema.Rows)
				if ((bool)row[SchemaTableColumn.IsKey])
					return row;
			return null;
		}

		/// <summary>
		/// Null or DBNull clears the cell; otherwise the value is converted with Convert or a
		/// direct cast chosen by the column's SSIS type, so an incompatible object throws.
		/// </summary>
		public static void SetBufferValue(PipelineBuffer buffer, int index, DataType type, object obj)
		{
			if ((obj == null) || (obj == DBNull.Value))
			{
				buffer.SetNull(index);
			}
			else
			{
				switch (type)
				{
					case DataType.DT_BOOL:
						buffer.SetBoolean(index, Convert.ToBoolean(obj));
						break;

					case DataType.DT_CY:
					case DataType.DT_DECIMAL:
					case DataType.DT_NUMERIC:
						buffer.SetDecimal(index, Convert.ToDecimal(obj));
						break;

					case DataType.DT_DBTIMESTAMPOFFSET:
						buffer.SetDateTimeOffset(index, (DateTimeOffset)obj);
						break;

					case DataType.DT_DBDATE:
						buffer.SetDate(index, (DateTime)obj);
						break;

					case DataType.DT_DBTIME:
					case DataType.DT_DBTIME2:
						// Time columns need a DateTime argument; only its TimeOfDay is stored and
						// the date part is dropped.
						buffer.SetTime(index, ((DateTime)obj).TimeOfDay);
						break;

					case DataType.DT_DATE:
					case DataType.DT_DBTIMESTAMP:
					case DataType.DT_DBTIMESTAMP2:
						buffer.SetDateTime(index, (DateTime)obj);
						break;

					case DataType.DT_GUID:
						// A Guid is stored as is; any other value is turned into a string and
						// parsed, which throws on text that is not a GUID.
						if (obj is Guid)
							buffer.SetGuid(index, (System.Guid)obj);
						else
							buffer.SetGuid(index, new Guid(Convert.ToString(obj)));
						break;

					case DataType.DT_I1:
						buffer.SetSByte(index, Convert.ToSByte(obj));
						break;
					case DataType.DT_I2:
						buffer.SetInt16(index, Convert.ToInt16(obj));
						break;
					case DataType.DT_I4:
						buffer.SetInt32(index, Convert.ToInt32(obj));
						break;
					case DataType.DT_I8:
						buffer.SetInt64(index, Convert.ToInt64(obj));
						break;
					case DataType.DT_R4:
						buffer.SetSingle(index, Convert.ToSingle(obj));
						break;
					case DataType.DT_R8:
						buffer.SetDouble(index, Convert.ToDouble(obj));
						break;
					case DataType.DT_UI1:
						buffer.SetByte(index, Convert.ToByte(obj));
						break;
					case DataType.DT_UI2:
						buffer.SetUInt16(index, Convert.ToUInt16(obj));
						break;
					case DataType.DT_UI4:
						buffer.SetUInt32(index, Convert.ToUInt32(obj));
						break;
					case DataType.DT_UI8:
						buffer.SetUInt64(index, Convert.ToUInt64(obj));
						break;

					case DataType.DT_BYTES:
					case DataType.DT_IMAGE:
						// Binary columns require the value to already be a byte array; no
						// conversion is attempted.
						buffer.SetBytes(index, (byte[])obj);
						break;
					case DataType.DT_WSTR:
					case DataType.DT_NTEXT:
						buffer.SetString(index, Convert.ToString(obj));
						break;
					case DataType.DT_STR:
					case DataType.DT_TEXT:
						buffer.SetString(index, Convert.ToString(obj));
						break;

					default:
						throw new NotSupportedException(type.ToString());
				}
			}
		}


		/// <summary>
		/// A value already wrapped in backticks or double quotes is returned unchanged. Otherwise
		/// it is wrapped in double quotes with inner quotes doubled, e.g. my"col becomes "my""col".
		/// </summary>
		public static string QuoteIdentifier(string identifier)
		{
			if (UseQuotedIdentifiers(identifier))
				return identifier;
			return "\"" + identifier.Replace("\"", "\"\"") + "\"";
		}

		/// <summary>
		/// Null or empty input is returned as is. A value wrapped in matching backticks or double
		/// quotes loses the outer pair and has doubled inner delimiters collapsed, e.g. `a``b`
		/// becomes a`b. Anything else is returned unchanged.
		/// </summary>
		public static string UnquoteIdentifier(string id)
		{
			if ((id == null) || (id.Length == 0))
				return id;

			int lastPos = id.Length - 1;

			if (id[0] == '`' && id[lastPos] == '`')
			{
				id = id.Remove(lastPos, 1);
				id = id.Remove(0, 1);
				return id.Replace("``", "`");
			}
			else if (id[0] == '"' && id[lastPos] == '"')
			{

				id = id.Remove(lastPos, 1);
				id = id.Remove(0, 1);
				return id.Replace(@"""""", @"""");
			}
			return id;
		}

		private static bool UseQuotedIdentifiers(string identifier)
		{
			if (identifier == null)
				return false;

			int len = identifier.Length;

			// The length must exceed 2, so an empty quoted pair such as two double quotes does not
			// count as wrapped and QuoteIdentifier will quote it again.
			if ((len > 2
				) && (((identifier[0] == '`') && (identifier[len - 1] == '`'))
					|| ((identifier[0] == '"') && (identifier[len - 1] == '"'))))
				return true;
			return false;
		}

		#endregion SQL Schema

		#endregion ADO.NET
	}
}
