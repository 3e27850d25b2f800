/*
 * Supports SSIS data-flow components in several ways: it expands <@name> variable tokens in SQL
 * text, moves values in and out of pipeline buffers by SSIS data type, and translates between
 * ADO.NET schema rows and SSIS column types. It also reports metadata differences between input,
 * output and external columns as text. ReplaceVariableTokens reads each variable through
 * ReadVariable, which locks, reads and unlocks in that order, and ValidateColumnAgainstRow takes
 * its expected values from ReadColumnSchema. The class holds no mutable state, so every method
 * works only on its arguments.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.SqlShim
{
	internal class SsisHelpers
	{
		private const string SQL_SELECT_PATTERN = "SELECT * FROM {0}";

		public static string ReplaceVariableTokens(IDTSVariableDispenser100 vDispenser, string sql)
		{
			bool done = false;
			int searchFrom = 0;
			while (!done)
			{
				int start = sql.IndexOf("<@", searchFrom);
				int finish = -1;
				string variable = String.Empty;
				string value = String.Empty;
				// The loop continues after a replacement or an unknown token; a value that itself
				// contains a "<@...>" token is expanded again on the next pass.
				done = true;

				if (start != -1)
					finish = sql.IndexOf(">", start + 2);
				// The loop ends when no "<@" remains or none has a later '>'; for <@User::Id> the
				// name User::Id is what lies between the two-character opener and the closing '>'.
				if (start > -1 && finish > -1)
				{
					variable = sql.Substring(start, finish - start + 1);
					string varName = variable.Substring(2, variable.Length - 3);
					if (vDispenser.Contains(varName))
					{
						value = ReadVariable(vDispenser, varName).Value.ToString();
						// String.Replace substitutes every occurrence of the token at once, and
						// the scan restarts at the beginning of the rewritten text.
						sql = sql.Replace(variable, value);
						searchFrom = 0;
						done = false;
					}
					else
					{
						// An unknown name stays in the text and the scan resumes after its '>'.
						searchFrom = finish + 1;
						done = false;
					}
				}
			}
			return sql;
		}

		public static IDTSVariable100 ReadVariable(IDTSVariableDispenser100 vDispenser, string name)
		{
			IDTSVariables100 variables = null;
			// LockForRead must come before GetVariables, which hands back the locked collection;
			// index 0 is read from it, and Unlock releases the lock afterwards.
			vDispenser.LockForRead(name);
			vDispenser.GetVariables(out variables);
			IDTSVariable100 v = variables[0];
			variables.Unlock();
			return v;
		}

		public static IDTSCustomProperty100 FindCustomProperty(IDTSComponentMetaData100 md, string name)
		{
			IDTSCustomProperty100 cp = null;
			try
			{
				// Any exception thrown by the lookup turns into a null result.
				cp = md.CustomPropertyCollection[name];
			}
			catch (Exception)
			{}
			return cp;
		}

		public static object GetColumnValue(PipelineBuffer buff, int column, bool convertIfNull = true)
		{
			// With convertIfNull false, a null column yields null instead of DBNull.Value.
			if (buff.IsNull(column))
				return convertIfNull ? DBNull.Value : null;
			object val = buff[column];
			
			// Blob columns are read whole from offset 0: DT_NTEXT is decoded as UTF-16 and DT_TEXT
			// with the column's own code page. Any other blob type is returned as a byte array.
			var blobCol = val as BlobColumn;
			if (blobCol != null)
			{
				if (blobCol.ColumnInfo.DataType == DataType.DT_NTEXT)
				{
					val = System.Text.Encoding.Unicode.GetString(blobCol.GetBlobData(0, (int)blobCol.Length));
				}
				else if (blobCol.ColumnInfo.DataType == DataType.DT_TEXT)
				{
					val = System.Text.Encoding.GetEncoding(blobCol.ColumnInfo.CodePage).GetString(blobCol.GetBlobData(0, (int)blobCol.Length));
				}
				else
					val = blobCol.GetBlobData(0, (int)blobCol.Length);
			}
			return val;
		}

		public static int FindColumnIndex(string name, DataTable table)
		{
			// Each schema-table row describes one column, so the row position is the result. Names
			// must match exactly by ordinal comparison, and -1 means no row matched.
			for (int i = 0; i < table.Rows.Count; i++)
				if ((string)table.Rows[i][SchemaTableColumn.ColumnName] == name)
					return i;

			return -1;
		}

		public static bool ValidateColumnMetadata(IDTSInputColumn100 c1, IDTSExternalMetadataColumn100 c2)
		{
			string message;
			return ValidateColumnMetadata(c1, c2, out message, false);
		}

		/// <summary>
		/// Each differing property adds a "new &lt;property&gt;: &lt;value&gt; " entry holding the
		/// external column's value, so a length change from 50 to 100 leaves "new length: 100 " and
		/// returns false. ignoreSize limits the check to the data type, and an empty message means
		/// a match.
		/// </summary>
		public static bool ValidateColumnMetadata(IDTSInputColumn100 c1, IDTSExternalMetadataColumn100 c2, out string message, bool ignoreSize = false)
		{
			message = string.Empty;
			if (c1.DataType != c2.DataType)
				message += string.Format("new data type: {0} ", c2.DataType);
			if (!ignoreSize)
			{
				if (c1.Length != c2.Length)
					message += string.Format("new length: {0} ", c2.Length);
				if (c1.Scale != c2.Scale)
					message += string.Format("new scale: {0} ", c2.Scale);
				if (c1.Precision != c2.Precision)
					message += string.Format("new precision: {0} ", c2.Precision);
				if (c1.CodePage != c2.CodePage)
					message += string.Format("new codepage: {0} ", c2.CodePage);
			}
			return string.IsNullOrEmpty(message);
		}

		public static bool ValidateColumnMetadata(IDTSOutputColumn100 c1, IDTSExternalMetadataColumn100 c2)
		{
			string message;
			return ValidateColumnMetadata(c1, c2, out message, false);
		}

		public static bool ValidateColumnMetadata(IDTSOutputColumn100 c1, IDTSExternalMetadataColumn100 c2, out string message, bool ignoreSize = false)
		{
			message = string.Empty;
			if (c1.DataType != c2.DataType)
				message += string.Format("new data type: {0} ", c2.DataType);
			if (!ignoreSize)
			{
				if (c1.Length != c2.Length)
					message += string.Format("new length: {0} ", c2.Length);
				if (c1.Scale != c2.Scale)
					message += string.Format("new scale: {0} ", c2.Scale);
				if (c1.Precision != c2.Precision)
					message += string.Format("new precision: {0} ", c2.Precision);
				if (c1.CodePage != c2.CodePage)
					message += string.Format("new codepage: {0} ", c2.CodePage);
			}
			return string.IsNullOrEmpty(message);
		}

		public static bool ValidateColumnAgainstRow(IDTSOutputColumn100 c1, DataRow c2)
		{
			string message;
			return ValidateColumnAgainstRow(c1, c2, out message);
		}

		/// <summary>
		/// Sizes are always compared here. Because ReadColumnSchema reports code page 0 for every
		/// type, any column with a nonzero code page is reported as changed.
		/// </summary>
		public static bool ValidateColumnAgainstRow(IDTSOutputColumn100 c1, DataRow c2, out string message)
		{
			int length = 0;
			int scale = 0;
			int precision = 0;
			int codepage = 0;
			string name;
			DataType dType;

			ReadColumnSchema(c2, out name, out dType, out length, out scale, out precision, out codepage);
			message = string.Empty;
			if (c1.DataType != dType)
				message += string.Format("new data type: {0} ", dType);
			if (c1.Length != length)
				message += string.Format("new length: {0} ", length);
			if (c1.Scale != scale)
				message += string.Format("new scale: {0} ", scale);
			if (c1.Precision != precision)
				message += string.Format("new precision: {0} ", precision);
			if (c1.CodePage != codepage)
				message += string.Format("new codepage: {0} ", codepage);
			return string.IsNullOrEmpty(message);
		}

		/// <summary>
		/// Length, scale, precision and code page start at 0: only Decimal sets precision and
		/// scale, only the string, ANSI string and binary kinds set length, and code page is never
		/// set. Any DbType without a case, such as Currency or Object, throws.
		/// </summary>
		public static void ReadColumnSchema(DataRow c2, out string name, out DataType dType, out int length, out int scale, out int precision, out int codepage)
		{
			name = (string)c2[SchemaTableColumn.ColumnName];
			length = 0;
			scale = 0;
			precision = 0;
			codepage = 0;
			DbType type = (DbType)c2[SchemaTableColumn.ProviderType];
			switch (type)
			{
				case DbType.SByte:
					dType = DataType.DT_I1;
					break;
				case DbType.Int16:
					dType = DataType.DT_I2;
					break;
				case DbType.Int32:
					dType = DataType.DT_I4;
					break;
				case DbType.Int64:
					dType = DataType.DT_I8;
					break;
				case DbType.Byte:
					dType = DataType.DT_UI1;
					break;
				case DbType.UInt16:
					dType = DataType.DT_UI2;
					break;
				case DbType.UInt32:
					dType = DataType.DT_UI4;
					break;
				case DbType.UInt64:
					dType = DataType.DT_UI8;
					break;
				case DbType.Single:
					dType = DataType.DT_R4;
					break;
				case DbType.Double:
					dType = DataType.DT_R8;
					break;
				case DbType.Decimal:
					dType = DataType.DT_NUMERIC;
					precision = Convert.ToInt32(c2[SchemaTableColumn.NumericPrecision]);
					scale = Convert.ToInt32(c2[SchemaTableColumn.NumericScale]);
					break;
				case DbType.Boolean:
					dType = DataType.DT_BOOL;
					break;
				case DbType.Guid:
					dType = DataType.DT_GUID;
					break;
				case DbType.String:
					bool isLong1 = (bool)c2[SchemaTableColumn.IsLong];
					length = (int)c2[SchemaTableColumn.ColumnSize];
					// A long column, or a size above 4000 or not positive, becomes DT_NTEXT with
					// length 0, so a size of 255 gives DT_WSTR of 255 while 5000 gives DT_NTEXT.
					if (isLong1 || length > 4000 || length <= 0)
					{
						dType = DataType.DT_NTEXT;
						length = 0;
					}
					else
						dType = DataType.DT_WSTR;
					break;
				case DbType.AnsiString:
					bool isLong2 = (bool)c2[SchemaTableColumn.IsLong];
					length = (int)c2[SchemaTableColumn.ColumnSize];
					// ANSI strings and binary data use a limit of 8000 instead, so a size of 5000
					// gives DT_STR or DT_BYTES of 5000.
					if (isLong2 || length > 8000 || length <= 0)
					{
						dType = DataType.DT_TEXT;
						length = 0;
					}
					else
						dType = DataType.DT_STR;
					break;
				case DbType.Binary:
					bool isLong3 = (bool)c2[SchemaTableColumn.IsLong];
					length = (int)c2[SchemaTableColumn.ColumnSize];
					if (isLong3 || length > 8000 || length <= 0)
					{
						dType = DataType.DT_IMAGE;
						length = 0;
					}
					else
						dType = DataType.DT_BYTES;
					break;
				case DbType.Date:
					dType = DataType.DT_DBDATE;
					break;
				case DbType.Time:
					dType = DataType.DT_DBTIME;
					break;
				case DbType.DateTime:
					dType = DataType.DT_DBTIMESTAMP;
					break;
				case DbType.DateTime2:
					dType = DataType.DT_DBTIMESTAMP2;
					break;
				case DbType.DateTimeOffset:
					dType = DataType.DT_DBTIMESTAMPOFFSET;
					break;
				default:
					throw new Exception(Messages.Format("The data type \"{0}\" of the column \"{1}\" is not supported for the current component.", type.ToString(), name));
			}
		}

		/// <summary>
		/// Checks an external column against explicit values. Unlike the other validators, it
		/// compares precision first and words the code page entry as "new code page".
		/// </summary>
		public static bool ValidateExternalColumn(IDTSExternalMetadataColumn100 c1, DataType dType, int length, int scale, int precision, int codepage, out string message, bool ignoreSize = false)
		{
			message = string.Empty;
			if (c1.DataType != dType)
				message += string.Format("new data type: {0} ", dType);
			if (!ignoreSize)
			{
				if (c1.Precision != precision)
					message += string.Format("new precision: {0} ", precision);
				if (c1.Length != length)
					message += string.Format("new length: {0} ", length);
				if (c1.Scale != scale) message += string.Format("new scale: {0} ", scale);
				if (c1.CodePage != codepage)
					message += string.Format("new code page: {0} ", codepage);
			}
			return message == string.Empty;
		}

		public static string GetInnermostMessage(Exception ex)
		{
			// Follows the InnerException chain down to the deepest exception and returns that
			// exception's message.
			while (ex.InnerException != null)
				ex = ex.InnerException;
			return ex.Message;
		}

		/// <summary>
		/// The mapping is many-to-one, so it does not invert ReadColumnSchema. DT_CY, DT_DECIMAL
		/// and DT_NUMERIC all give Decimal, DT_DATE gives Date and DT_BYREF_FILETIME gives
		/// DateTime, while types without a case throw NotSupportedException.
		/// </summary>
		public static DbType ToDbType(DataType dType)
		{
			switch (dType)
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
				case DataType.DT_DECIMAL:
				case DataType.DT_CY:
				case DataType.DT_NUMERIC:
					return DbType.Decimal;
				case DataType.DT_BOOL:
					return DbType.Boolean;
				case DataType.DT_GUID:
					return DbType.Guid;
				case DataType.DT_IMAGE:
				case DataType.DT_BYTES:
					return DbType.Binary;
				case DataType.DT_TEXT:
				case DataType.DT_STR:
					return DbType.AnsiString;
				case DataType.DT_WSTR:
				case DataType.DT_NTEXT:
					return DbType.String;
				case DataType.DT_DBDATE:
				case DataType.DT_DATE:
					return DbType.Date;
				case DataType.DT_DBTIME:
				case DataType.DT_DBTIME2:
					return DbType.Time;
				case DataType.DT_DBTIMESTAMP:
				case DataType.DT_BYREF_FILETIME:
					return DbType.DateTime;
				case DataType.DT_DBTIMESTAMP2:
					return DbType.DateTime2;
				case DataType.DT_DBTIMESTAMPOFFSET:
					return DbType.DateTimeOffset;
				default:
					throw new NotSupportedException(string.Format("Unexpected Type '{0}'.", dType));
			}
		}

		public static DataRow FindKeyRow(DataTable table)
		{
			// Returns the first schema row flagged IsKey, so with a multi-column key only one row
			// is found; it returns null when no row is flagged.
			foreach (DataRow row in table.Rows)
				if ((bool)row[SchemaTableColumn.IsKey])
					return row;
			return null;
		}

		public static void SetColumnValue(PipelineBuffer buffer, int column, DataType columnType, object value)
		{
			// Both null and DBNull.Value become an SSIS null before the type switch.
			if (value == null || value == DBNull.Value)
			{
				buffer.SetNull(column);
				return;
			}

			// Numeric types go through Convert, which parses strings and throws on overflow, so
			// 300 for DT_I1 fails. Byte-array, date and DateTimeOffset types use direct casts, so
			// the value must already have that runtime type.
			switch (columnType)
			{
				case DataType.DT_BOOL:
					buffer.SetBoolean(column, Convert.ToBoolean(value));
					break;
				case DataType.DT_BYTES:
					buffer.SetBytes(column, (byte[])value);
					break;
				case DataType.DT_CY:
				case DataType.DT_DECIMAL:
				case DataType.DT_NUMERIC:
					buffer.SetDecimal(column, Convert.ToDecimal(value));
					break;
				case DataType.DT_DBDATE:
					buffer.SetDate(column, (DateTime)value);
					break;
				case DataType.DT_DBTIME:
				case DataType.DT_DBTIME2:
					// Only the time of day of the DateTime is stored.
					buffer.SetTime(column, ((DateTime)value).TimeOfDay);
					break;
				case DataType.DT_DATE:
				case DataType.DT_DBTIMESTAMP:
				case DataType.DT_DBTIMESTAMP2:
					buffer.SetDateTime(column, (DateTime)value);
					break;
				case DataType.DT_DBTIMESTAMPOFFSET:
					buffer.SetDateTimeOffset(column, (DateTimeOffset)value);
					break;
				case DataType.DT_GUID:
					// A Guid is stored as it is; any other value is turned into text and parsed as
					// a Guid.
					if (value is Guid)
						buffer.SetGuid(column, (Guid)value);
					else
						buffer.SetGuid(column, new Guid(Convert.ToString(value)));
					break;
				case DataType.DT_I1:
					buffer.SetSByte(column, Convert.ToSByte(value));
					break;
				case DataType.DT_I2:
					buffer.SetInt16(column, Convert.ToInt16(value));
					break;
				case DataType.DT_I4:
					buffer.SetInt32(column, Convert.ToInt32(value));
					break;
				case DataType.DT_I8:
					buffer.SetInt64(column, Convert.ToInt64(value));
					break;
				case DataType.DT_IMAGE:
					buffer.SetBytes(column, (byte[])value);
					break;
				case DataType.DT_NTEXT:
					// DT_NTEXT is written as UTF-16 blob data, while DT_TEXT and the other string
					// types go through SetString.
					buffer.AddBlobData(column, System.Text.Encoding.Unicode.GetBytes(Convert.ToString(value)));
					break;
				case DataType.DT_R4:
					buffer.SetSingle(column, Convert.ToSingle(value));
					break;
				case DataType.DT_R8:
					buffer.SetDouble(column, Convert.ToDouble(value));
					break;
				case DataType.DT_STR:
					buffer.SetString(column, Convert.ToString(value));
					break;
				case DataType.DT_TEXT:
					buffer.SetString(column, Convert.ToString(value));
					break;
				case DataType.DT_UI1:
					buffer.SetByte(column, Convert.ToByte(value));
					break;
				case DataType.DT_UI2:
					buffer.SetUInt16(column, Convert.ToUInt16(value));
					break;
				case DataType.DT_UI4:
					buffer.SetUInt32(column, Convert.ToUInt32(value));
					break;
				case DataType.DT_UI8:
					buffer.SetUInt64(column, Convert.ToUInt64(value));
					break;
				case DataType.DT_WSTR:
					buffer.SetString(column, Convert.ToString(value));
					break;
				default:
					throw new NotSupportedException(columnType.ToString());
			}
		}

		/// <summary>
		/// A name already wrapped in backticks or double quotes comes back unchanged. Any other
		/// name is always wrapped in double quotes with inner quotes doubled, so a"b becomes
		/// "a""b".
		/// </summary>
		public static string QuoteIfNeeded(string name)
		{
			if (IsQuoted(name))
				return name;

			return "\"" + name.Replace("\"", "\"\"") + "\"";
		}

		/// <summary>
		/// Removes one pair of backticks or double quotes and collapses doubled inner quotes of the
		/// same kind: `a``b` becomes a`b and "a""b" becomes a"b. Other names come back as given.
		/// </summary>
		public static string UnquoteIdentifier(string name)
		{
			if (name == null || name.Length == 0)
				return name;

			int strlen = name.Length - 1;
			if (name[0] == '`' && name[strlen] == '`')
			{
				name = name.Remove(strlen, 1);
				name = name.Remove(0, 1);
				return name.Replace("``", "`");
			}
			else if (name[0] == '\"' && name[strlen] == '\"')
			{
				name = name.Remove(strlen, 1);
				name = name.Remove(0, 1);
				return name.Replace("\"\"", "\"");
			}

			return name;
		}

		private static bool IsQuoted(string name)
		{
			if (name == null)
				return false;

			int len = name.Length;
			// Only names longer than two characters count, so a bare pair such as "" is not
			// treated as quoted and would be wrapped again.
			if (len > 2 && ((name[0] == '`' && name[len - 1] == '`') || (name[0] == '\"' && name[len - 1] == '\"')))
				return true;

			return false;
		}
	}
}
