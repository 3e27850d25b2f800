/*
 * Turns column values into text for building queries, either as bare literals (strings
 * single-quoted and escaped) or as JSON tokens. The constructor or AddColumn records each column
 * name, lowercased, at a dense position 0..n-1. GetColumnIndex resolves a parameter name to that
 * position, and the array methods fill their slots in the same positions. Each array method asks
 * the ColumnBinding's fn for the ColumnInfo of each stored name, takes the value from br9 and the
 * DbType from br6, and hands both to Format with the quoting context its wrapper chooses. The
 * virtual literal and pattern members let derived classes change quoting, booleans, null and date
 * output.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;

namespace Devart.Data
{
	internal abstract class SqlValueFormatter
	{
		/// <summary>
		/// Quote and EscapedQuote are read only by the string case of Format in the unquoted
		/// context, where every occurrence of Quote inside the text is replaced with EscapedQuote.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		internal virtual string Quote()
		{
			return "'";
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal virtual string EscapedQuote()
		{
			return "\\'";
		}

		/// <summary>
		/// ToValueArray and ToStringValues write this for null or DBNull values; ToDisplayValues
		/// writes lowercase null instead and never calls it.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		internal virtual string NullLiteral()
		{
			return "NULL";
		}

		/// <summary>
		/// The boolean literals are used only outside the JSON context; JSON output always writes
		/// lowercase true or false.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		internal virtual string TrueLiteral()
		{
			return "True";
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal virtual string FalseLiteral()
		{
			return "False";
		}

		/// <summary>
		/// DateFormat applies to Date in every context, so a JSON-quoted Date also comes back bare
		/// in this pattern; TimeFormat applies only to unquoted Time output.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		internal virtual string DateFormat()
		{
			return "yyyy-MM-dd";
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal virtual string TimeFormat()
		{
			return "HH:mm:ss";
		}

		/// <summary>
		/// Used only for unquoted DateTime and DateTime2; T and Z are not format specifiers, so
		/// they are copied as they are.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		internal virtual string IsoDateTimeFormat()
		{
			return "yyyy-MM-ddTHH:mm:ssZ";
		}

		/// <summary>
		/// The lookup lowercases with the current culture, as the constructor and AddColumn did
		/// when storing, so parameter names match regardless of case; an unknown name throws
		/// InvalidOperationException.
		/// </summary>
		internal int GetColumnIndex(string parameterName)
		{
			int result;
			if (!this.columnIndexes.TryGetValue(parameterName.ToLower(), out result))
			{
				throw new InvalidOperationException(string.Format("Unknwon parameter '{0}'.", parameterName));
			}
			return result;
		}

		/// <summary>
		/// Allocates a new array sized to the column count and keeps it in values. Slots follow the
		/// stored positions rather than enumeration order, so slot i lines up with the {i}
		/// placeholders produced through GetColumnIndex.
		/// </summary>
		internal object[] ToValueArray(ColumnBinding parametersFinder)
		{
			this.values = new object[this.columnIndexes.Count];
			foreach (KeyValuePair<string, int> keyValuePair in this.columnIndexes)
			{
				ColumnInfo param = parametersFinder.fn(keyValuePair.Key);
				object value = param.br9();
				if (SqlValueFormatter.IsNull(value))
				{
					this.values[keyValuePair.Value] = this.NullLiteral();
				}
				else
				{
					this.values[keyValuePair.Value] = this.FormatUnquoted(param.br6(), value);
				}
			}
			return this.values;
		}

		/// <summary>
		/// Same text as ToValueArray, but returned as a fresh string array that is not kept in
		/// values.
		/// </summary>
		protected string[] ToStringValues(ColumnBinding parametersFinder)
		{
			string[] array = new string[this.columnIndexes.Count];
			foreach (KeyValuePair<string, int> keyValuePair in this.columnIndexes)
			{
				ColumnInfo param = parametersFinder.fn(keyValuePair.Key);
				object value = param.br9();
				if (SqlValueFormatter.IsNull(value))
				{
					array[keyValuePair.Value] = this.NullLiteral();
				}
				else
				{
					array[keyValuePair.Value] = this.FormatUnquoted(param.br6(), value);
				}
			}
			return array;
		}

		/// <summary>
		/// Display form: null and DBNull become lowercase null, and other values use JSON quoting,
		/// so strings and Guids appear in double quotes, Booleans as true or false, and numbers
		/// bare.
		/// </summary>
		protected string[] ToDisplayValues(ColumnBinding parametersFinder)
		{
			string[] array = new string[this.columnIndexes.Count];
			foreach (KeyValuePair<string, int> keyValuePair in this.columnIndexes)
			{
				ColumnInfo param = parametersFinder.fn(keyValuePair.Key);
				object value = param.br9();
				if (SqlValueFormatter.IsNull(value))
				{
					array[keyValuePair.Value] = "null";
				}
				else
				{
					array[keyValuePair.Value] = this.FormatValue(param.br6(), value);
				}
			}
			return array;
		}

		protected string FormatValue(DbType valueDbType, object value)
		{
			return this.Format(valueDbType, value, SqlValueFormatter.ValueQuoting.JsonQuoted);
		}

		internal virtual string FormatUnquoted(DbType valueDbType, object value)
		{
			return this.Format(valueDbType, value, SqlValueFormatter.ValueQuoting.Unquoted);
		}

		/// <summary>
		/// Dispatches on the declared DbType, not the runtime type, and converts the value first;
		/// an incompatible value throws from the cast or the Convert call. A null value yields an
		/// empty string before the type is checked, and a DbType without a case, such as Object or
		/// Xml, throws NotSupportedException. Reserved follows the unquoted path, except that
		/// strings come back as raw text.
		/// </summary>
		private string Format(DbType valueDbType, object value, SqlValueFormatter.ValueQuoting context = SqlValueFormatter.ValueQuoting.Unquoted)
		{
			if (value == null)
			{
				return string.Empty;
			}
			switch (valueDbType)
			{
			// A value that is not a byte array also yields an empty string.
			case DbType.Binary:
			{
				byte[] array = value as byte[];
				// An empty byte array formats the same as null, as an empty string, except in the
				// JSON-quoted context where it becomes an empty quoted string.
				if (array != null && (array.Length > 0 || context == SqlValueFormatter.ValueQuoting.JsonQuoted))
				{
					return (context == SqlValueFormatter.ValueQuoting.JsonQuoted) ? ("\"" + Convert.ToBase64String(array) + "\"") : Convert.ToBase64String(array);
				}
				return string.Empty;
			}
			case DbType.Boolean:
				if (context != SqlValueFormatter.ValueQuoting.JsonQuoted)
				{
					return ((IConvertible)value).ToBoolean(CultureInfo.InvariantCulture) ? this.TrueLiteral() : this.FalseLiteral();
				}
				return ((IConvertible)value).ToBoolean(CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture).ToLower();
			// Strings are parsed with the current culture; any other value must be a DateTime or
			// the cast throws.
			case DbType.Date:
				return ((value is string) ? DateTime.Parse((string)value) : ((DateTime)value)).ToString(this.DateFormat());
			case DbType.DateTime:
			case DbType.DateTime2:
			{
				// Strings are parsed with the current culture. DateTime values keep their zone in
				// the JSON context.
				DateTime dateTime = (value is string) ? DateTime.Parse((string)value) : ((DateTime)value);
				// Unquoted output converts local values to UTC and appends a literal Z; values of
				// unspecified kind are written as they are.
				return (context == SqlValueFormatter.ValueQuoting.JsonQuoted) ? ("\"" + dateTime.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss.fffffffK") + "\"") : (dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : dateTime).ToString(this.IsoDateTimeFormat());
			}
			// Unquoted output keeps only the clock part, for example 14:05:09, while JSON output
			// writes the full round-trip date and time.
			case DbType.Time:
			{
				DateTime dateTime = (value is string) ? DateTime.Parse((string)value) : ((DateTime)value);
				return (context == SqlValueFormatter.ValueQuoting.JsonQuoted) ? ("\"" + dateTime.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss.fffffffK") + "\"") : dateTime.ToString(this.TimeFormat());
			}
			// JSON output reparses the value's text, so a malformed string throws FormatException
			// and a valid one becomes the 36-character hyphenated lowercase form. Outside JSON, a
			// non-Guid value must implement IConvertible and is written as its own text.
			case DbType.Guid:
			{
				if (context == SqlValueFormatter.ValueQuoting.JsonQuoted)
				{
					return "\"" + new Guid(value.ToString()).ToString("D", CultureInfo.InvariantCulture) + "\"";
				}
				if (value is Guid)
				{
					return ((Guid)value).ToString();
				}
				return ((IConvertible)value).ToString(CultureInfo.InvariantCulture);
			}
			// Each integer case converts with Convert and prints with the invariant culture; a
			// value outside the target range throws OverflowException, for example 300 for
			// DbType.Byte.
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
			// Floating-point and decimal cases use the invariant culture on both input strings and
			// output, so the decimal separator is always a dot.
			case DbType.Single:
				return Convert.ToSingle(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
			case DbType.Double:
				return Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
			case DbType.Currency:
			case DbType.Decimal:
			case DbType.VarNumeric:
				return Convert.ToDecimal(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
			case DbType.StringFixedLength:
			case DbType.AnsiString:
			case DbType.String:
			case DbType.AnsiStringFixedLength:
				// Unquoted strings are wrapped in single quotes with embedded backslashes and
				// quotes escaped, so O'Neil becomes 'O\'Neil'. An empty Quote() override returns
				// the text unwrapped.
				if (context == SqlValueFormatter.ValueQuoting.Unquoted)
				{
					if (!string.IsNullOrEmpty(this.Quote()))
					{
						return this.Quote() + value.ToString().Replace("\\", "\\\\").Replace(this.Quote(), this.EscapedQuote()) + this.Quote();
					}
				}
				else if (context == SqlValueFormatter.ValueQuoting.JsonQuoted)
				{
					// Embedded double quotes, backslashes and control characters are escaped.
					return "\"" + SqlValueFormatter.EscapeJson(value.ToString()) + "\"";
				}
				return value.ToString();
			}
			throw new NotSupportedException(string.Format("Type '{0}' is not supported.", valueDbType));
		}

		/// <summary>
		/// DBNull counts as null here, while Format itself checks only for a null reference.
		/// </summary>
		protected static bool IsNull(object value)
		{
			return value == null || value is DBNull;
		}

		private static string EscapeJson(string text)
		{
			StringBuilder sb = new StringBuilder(text.Length);
			foreach (char c in text)
			{
				if (c == '"' || c == '\\')
				{
					sb.Append('\\').Append(c);
				}
				else if (c < ' ')
				{
					sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
				}
				else
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Appends a column at the next position; a name that equals an existing one after
		/// lowercasing makes Dictionary.Add throw ArgumentException.
		/// </summary>
		internal void AddColumn(ColumnInfo parameter)
		{
			this.columnIndexes.Add(parameter.br5().ToLower(), this.columnIndexes.Count);
		}

		/// <summary>
		/// Positions follow the enumeration order of columns, so the first column is 0; duplicate
		/// names after lowercasing throw ArgumentException.
		/// </summary>
		internal SqlValueFormatter(ColumnBinding columns)
		{
			this.columnIndexes = new Dictionary<string, int>();
			int num = 0;
			foreach (ColumnInfo column in columns)
			{
				this.columnIndexes.Add(column.br5().ToLower(), num++);
			}
		}

		/// <summary>
		/// Leaves columnIndexes unassigned, so the members that read it need the ColumnBinding
		/// constructor.
		/// </summary>
		protected SqlValueFormatter()
		{
		}

		/// <summary>
		/// Round-trip pattern with seven fractional digits; K writes Z for UTC values, an offset
		/// such as +02:00 for local ones, and nothing for values of unspecified kind.
		/// </summary>
		private const string RoundTripDateTimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss.fffffffK";

		/// <summary>
		/// Holds the array from the latest ToValueArray call; each call allocates a new array, so
		/// earlier results are not overwritten.
		/// </summary>
		private object[] values;

		private Dictionary<string, int> columnIndexes;

		/// <summary>
		/// Chooses the output form in Format: Unquoted for SQL-style literals and JsonQuoted for
		/// JSON tokens. Neither wrapper passes Reserved, which behaves like Unquoted except that
		/// strings stay raw.
		/// </summary>
		private enum ValueQuoting
		{
			Unquoted,
			JsonQuoted,
			Reserved
		}
	}
}
