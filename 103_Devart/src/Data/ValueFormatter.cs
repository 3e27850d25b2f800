/*
 * Turns the values of a parameter row into literal text, with quote, null, boolean and date
 * formats that subclasses can replace through virtual getters. The constructor fixes each column's
 * output position by its order in the set, keyed by lower-cased name. The row methods emit a null
 * literal for null or DBNull and format every other value by its DbType. Plain style uses the
 * getters; quoted style wraps strings, binaries, dates and GUIDs in double quotes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace Devart.Data
{
	internal abstract class ValueFormatter
	{
		/// <summary>
		/// Round-trip pattern with seven fractional digits and the K offset; quoted style uses it
		/// for date-times and times regardless of GetDateTimeFormat.
		/// </summary>
		private const string IsoDateTimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss.fffffffK";

		private object[] rowValues;
		private Dictionary<string, int> columnIndexes;

		internal ValueFormatter(ParameterSet columns)
		{
			columnIndexes = new Dictionary<string, int>();
			int index = 0;
			// Positions follow enumeration order, starting at 0; two names that differ only in
			// case make Add throw.
			foreach (Column2 column in columns)
				columnIndexes.Add(column.GetName().ToLower(), index++);
		}

		protected ValueFormatter()
		{
		}

		internal virtual string GetQuote()
		{
			return "'";
		}

		internal virtual string GetEscapedQuote()
		{
			return "\\'";
		}

		internal virtual string GetNullLiteral()
		{
			return "NULL";
		}

		internal virtual string GetTrueLiteral()
		{
			return "True";
		}

		internal virtual string GetFalseLiteral()
		{
			return "False";
		}

		internal virtual string GetDateFormat()
		{
			return "yyyy-MM-dd";
		}

		internal virtual string GetTimeFormat()
		{
			return "HH:mm:ss";
		}

		internal virtual string GetDateTimeFormat()
		{
			return "yyyy-MM-ddTHH:mm:ssZ";
		}

		internal int GetColumnIndex(string name)
		{
			int index;
			// Lookup ignores case because keys were stored lower-cased; an unknown name throws
			// rather than returning a sentinel.
			if (!columnIndexes.TryGetValue(name.ToLower(), out index))
				throw new InvalidOperationException(string.Format("Unknwon parameter '{0}'.", name));
			return index;
		}

		internal object[] FormatRow(ParameterSet row)
		{
			// Each call stores a new array in the field, so an array already returned to a caller
			// is not overwritten by the next row.
			rowValues = new object[columnIndexes.Count];
			foreach (KeyValuePair<string, int> entry in columnIndexes)
			{
				Column2 column = row.GetByName(entry.Key);
				object value = column.GetValue();
				if (IsNull(value))
					rowValues[entry.Value] = GetNullLiteral();
				else
					rowValues[entry.Value] = FormatValue(column.GetDbType(), value);
			}
			return rowValues;
		}

		protected string[] FormatRowStrings(ParameterSet row)
		{
			string[] result = new string[columnIndexes.Count];
			foreach (KeyValuePair<string, int> entry in columnIndexes)
			{
				Column2 column = row.GetByName(entry.Key);
				object value = column.GetValue();
				if (IsNull(value))
					result[entry.Value] = GetNullLiteral();
				else
					result[entry.Value] = FormatValue(column.GetDbType(), value);
			}
			return result;
		}

		protected string[] FormatRowQuoted(ParameterSet row)
		{
			string[] result = new string[columnIndexes.Count];
			foreach (KeyValuePair<string, int> entry in columnIndexes)
			{
				Column2 column = row.GetByName(entry.Key);
				object value = column.GetValue();
				// Quoted style writes a lower-case null instead of using GetNullLiteral.
				if (IsNull(value))
					result[entry.Value] = "null";
				else
					result[entry.Value] = FormatValueQuoted(column.GetDbType(), value);
			}
			return result;
		}

		protected string FormatValueQuoted(DbType type, object value)
		{
			return FormatValueCore(type, value, QuoteStyle.Quoted);
		}

		internal virtual string FormatValue(DbType type, object value)
		{
			return FormatValueCore(type, value, QuoteStyle.Plain);
		}

		private string FormatValueCore(DbType type, object value, QuoteStyle style = QuoteStyle.Plain)
		{
			if (value == null)
				return string.Empty;

			switch (type)
			{
				case DbType.AnsiString:
				case DbType.String:
				case DbType.AnsiStringFixedLength:
				case DbType.StringFixedLength:
					// When the escape starts with a backslash, backslashes are doubled before
					// quotes are escaped, so the backslash that the escape adds is not doubled
					// again; with the defaults, a'b\c becomes a'b\\c, then a\'b\\c, and finally
					// 'a\'b\\c'.
					if (style == QuoteStyle.Plain && !string.IsNullOrEmpty(GetQuote()))
					{
						string text = value.ToString();
						string escapedQuote = GetEscapedQuote();
						if (escapedQuote != null && escapedQuote.StartsWith("\\", StringComparison.Ordinal))
							text = text.Replace("\\", "\\\\");
						return GetQuote() + text.Replace(GetQuote(), escapedQuote) + GetQuote();
					}
					if (style == QuoteStyle.Quoted)
						return "\"" + value.ToString().Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
					// Reached in plain style only when GetQuote returns null or empty, which gives
					// the raw text.
					return value.ToString();

				case DbType.Binary:
					byte[] bytes = value as byte[];
					if (bytes != null && bytes.Length > 0)
					{
						if (style == QuoteStyle.Quoted)
							return "\"" + Convert.ToBase64String(bytes) + "\"";
						return Convert.ToBase64String(bytes);
					}
					// A value that is not a byte array, or is an empty one, gives an empty string
					// in both styles.
					return string.Empty;

				case DbType.Boolean:
					// Quoted style writes true or false in lower case; plain style uses the
					// overridable literals, which are True and False by default.
					bool flag = ((IConvertible)value).ToBoolean(CultureInfo.InvariantCulture);
					if (style == QuoteStyle.Quoted)
						return flag.ToString(CultureInfo.InvariantCulture).ToLower();
					return flag ? GetTrueLiteral() : GetFalseLiteral();

				case DbType.Date:
					if (style == QuoteStyle.Quoted)
						return "\"" + ((DateTime)value).ToString(GetDateFormat()) + "\"";
					return ((DateTime)value).ToString(GetDateFormat());

				case DbType.DateTime:
				case DbType.DateTime2:
					// A string value is parsed with the current culture; any other value must
					// already be a DateTime, or the cast throws.
					DateTime dateTime = value is string ? DateTime.Parse((string)value) : (DateTime)value;
					if (style == QuoteStyle.Quoted)
						return "\"" + dateTime.ToString(IsoDateTimeFormat) + "\"";
					return dateTime.ToString(GetDateTimeFormat(), CultureInfo.InvariantCulture);

				case DbType.Time:
					DateTime time = value is string ? DateTime.Parse((string)value) : (DateTime)value;
					if (style == QuoteStyle.Quoted)
						return "\"" + time.ToString(IsoDateTimeFormat) + "\"";
					return time.ToString(GetTimeFormat(), CultureInfo.InvariantCulture);

				case DbType.Guid:
					if (style == QuoteStyle.Quoted)
					{
						// A non-Guid value is turned into a string and parsed, then written in the
						// hyphenated D form.
						Guid guid = value is Guid ? (Guid)value : new Guid(((IConvertible)value).ToString(CultureInfo.InvariantCulture));
						return "\"" + guid.ToString("D", CultureInfo.InvariantCulture) + "\"";
					}
					if (value is Guid)
						return ((Guid)value).ToString();
					return ((IConvertible)value).ToString(CultureInfo.InvariantCulture);

				// Numbers use the invariant culture, so the decimal separator is a dot whatever
				// the thread culture; Convert throws for values out of range, for example 300 as
				// SByte.
				case DbType.SByte:
					return Convert.ToSByte(value).ToString(CultureInfo.InvariantCulture);
				case DbType.Int16:
					return Convert.ToInt16(value).ToString(CultureInfo.InvariantCulture);
				case DbType.Int32:
					return Convert.ToInt32(value).ToString(CultureInfo.InvariantCulture);
				case DbType.Int64:
					return Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture);
				case DbType.Byte:
					return Convert.ToByte(value).ToString(CultureInfo.InvariantCulture);
				case DbType.UInt16:
					return Convert.ToUInt16(value).ToString(CultureInfo.InvariantCulture);
				case DbType.UInt32:
					return Convert.ToUInt32(value).ToString(CultureInfo.InvariantCulture);
				case DbType.UInt64:
					return Convert.ToUInt64(value).ToString(CultureInfo.InvariantCulture);
				case DbType.Single:
					return Convert.ToSingle(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
				case DbType.Double:
					return Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
				case DbType.Currency:
				case DbType.Decimal:
				case DbType.VarNumeric:
					return Convert.ToDecimal(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);

				default:
					throw new NotSupportedException(string.Format("Type '{0}' is not supported.", type));
			}
		}

		protected static bool IsNull(object value)
		{
			return value == null || value is DBNull;
		}

		internal void AddColumn(Column2 column)
		{
			// The new column takes the next free position, after all existing ones.
			columnIndexes.Add(column.GetName().ToLower(), columnIndexes.Count);
		}

		private enum QuoteStyle
		{
			Plain = 0,
			Quoted = 1,
			Extended = 2,
		}
	}
}
