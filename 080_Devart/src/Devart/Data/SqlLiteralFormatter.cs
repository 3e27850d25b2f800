/*
 * Turns parameter values into literal text for SQL, or into JSON-style text. A name-to-position
 * map is built from the constructor's parameters or from AddColumn. The Build methods walk that
 * map, fetch each parameter by its lowercased name and place the formatted text at the mapped
 * position. Virtual hooks (quote mark, escape, NULL/true/false text and date formats) let
 * subclasses change the dialect. Format picks the rendering by DbType under Normal (SQL) or
 * BrokenJSON (JSON) rules.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Devart.Data
{
    internal abstract class SqlLiteralFormatter
    {
        /// <summary>
        /// Creates a parameter formatter that supports the specified parameters.
        /// </summary>
        /// <param name="parameters">Parameters that are supported by this parameter formatter.</param>
        internal SqlLiteralFormatter(
            IParameterCollection parameters)
        {
            // Names are lowercased, so lookups ignore case, and positions follow the collection's
            // enumeration order. Two names differing only in case make Dictionary.Add throw
            // ArgumentException.
            this.parameterIndices = new Dictionary<string, int>();
            int num = 0;
            foreach (IParameter i in parameters)
                this.parameterIndices.Add(i.Name.ToLower(), num++);
        }

        /// <summary>
        /// Creates a parameter formatter with no parameters supported.
        /// </summary>
        protected SqlLiteralFormatter()
        {
            // Positions can then be added only through AddColumn.
            this.parameterIndices = new Dictionary<string, int>();
        }

        /// <summary>
        /// When this returns empty, Normal-mode strings are written without quotes or escaping.
        /// </summary>
        internal virtual string QuoteMark()
        {
            return "'";
        }

        /// <summary>
        /// An escape starting with a backslash also makes Format double every backslash in the
        /// text.
        /// </summary>
        internal virtual string EscapedQuoteMark()
        {
            return @"\'";
        }

        /// <summary>
        /// Written by BuildValues and BuildStrings for null or DBNull values. BuildNullableStrings
        /// writes "null" instead.
        /// </summary>
        internal virtual string NullText()
        {
            return "NULL";
        }

        /// <summary>
        /// Used only for Normal output; JSON output writes lowercase true and false.
        /// </summary>
        internal virtual string TrueText()
        {
            return "True";
        }

        internal virtual string FalseText()
        {
            return "False";
        }

        /// <summary>
        /// Used for DbType.Date in both modes, so Date values are never quoted.
        /// </summary>
        internal virtual string DateFormat()
        {
            return "yyyy-MM-dd";
        }

        /// <summary>
        /// Used for DbType.Time in Normal mode only; JSON writes the full date and time.
        /// </summary>
        internal virtual string TimeFormat()
        {
            return "HH:mm:ss";
        }

        internal virtual string DateTimeFormat()
        {
            // T and Z are copied literally; local values are converted to UTC first. The ':' in
            // these formats is written as a colon whatever the current culture.
            return "yyyy-MM-ddTHH:mm:ssZ";
        }

        /// <summary>
        /// Gets an index of the parameter with the specified name.
        /// </summary>
        /// <param name="name">Name of the parameter.</param>
        /// <returns>Index of the parameter.</returns>
        internal int GetColumnIndex(string name)
        {
            int result;
            // Unknown names throw InvalidOperationException instead of returning a sentinel index.
            if (!this.parameterIndices.TryGetValue(name.ToLower(), out result)) throw new InvalidOperationException(string.Format("Unknwon parameter '{0}'.", name));
            return result;
        }

        /// <summary>
        /// Gets an array of prepared values acceptable for SQL query.
        /// </summary>
        /// <param name="parameters">Parameter collection of the DataReader.</param>
        /// <returns>Array of parameter values.</returns>
        internal object[] BuildValues(IParameterCollection parameters)
        {
            // A new array replaces the stored one on every call, and that same array is returned.
            this.preparedValues = new object[this.parameterIndices.Count];
            foreach (KeyValuePair<string, int> keyValuePair in this.parameterIndices)
            {
                IParameter i = parameters[keyValuePair.Key];
                DbType dbType = i.DbType;
                object dbValue = i.Value;
                if (SqlLiteralFormatter.IsNull(dbValue))
                    this.preparedValues[keyValuePair.Value] = this.NullText();
                else
                    // For inner values DbValue != null
                    this.preparedValues[keyValuePair.Value] = this.FormatLiteral(dbType, dbValue);
            }
            return this.preparedValues;
        }

        protected string[] BuildStrings(
            IParameterCollection parameters)
        {
            // Same output as BuildValues, but in a new string array that is not stored.
            string[] sqlShimStringArray00 = new string[this.parameterIndices.Count];
            foreach (KeyValuePair<string, int> keyValuePair in this.parameterIndices)
            {
                IParameter sqlShimParameter00 = parameters[keyValuePair.Key];
                object dbValue = sqlShimParameter00.Value;
                if (SqlLiteralFormatter.IsNull(dbValue))
                    sqlShimStringArray00[keyValuePair.Value] = this.NullText();
                else
                    // For inner values DbValue != null
                    sqlShimStringArray00[keyValuePair.Value] = this.FormatLiteral(sqlShimParameter00.DbType, dbValue);
            }
            return sqlShimStringArray00;
        }

        protected string[] BuildNullableStrings(
            IParameterCollection parameters)
        {
            // JSON variant: nulls become the literal null and other values go through
            // FormatQuoted.
            string[] sqlShimStringArray00 = new string[this.parameterIndices.Count];
            foreach (KeyValuePair<string, int> keyValuePair in this.parameterIndices)
            {
                IParameter sqlShimParameter00 = parameters[keyValuePair.Key];
                object dbValue = sqlShimParameter00.Value;
                if (SqlLiteralFormatter.IsNull(dbValue))
                    sqlShimStringArray00[keyValuePair.Value] = "null";
                else
                    // For inner values DbValue != null
                    sqlShimStringArray00[keyValuePair.Value] = this.FormatQuoted(sqlShimParameter00.DbType, dbValue);
            }
            return sqlShimStringArray00;
        }

        protected string FormatQuoted(System.Data.DbType dbType, object value)
        {
            // Strings, binaries, GUIDs and date-times come out in double quotes, while numbers,
            // booleans and Date values do not.
            return this.Format(dbType, value, FormatConstraint.BrokenJSON);
        }

        internal virtual string FormatLiteral(System.Data.DbType dbType, object value)
        {
            return this.Format(dbType, value, FormatConstraint.Normal);
        }

        /// <summary>
        /// Normal selects the dialect's SQL text, and BrokenJSON selects JSON text.
        /// </summary>
        private enum FormatConstraint
        {
            Normal = 0,
            BrokenJSON,
            TableName
        }

        private string Format(System.Data.DbType dbType, object value, FormatConstraint constraint = FormatConstraint.Normal)
        {
            // Null gives empty text. DBNull is not checked here, so the Build methods filter both
            // first.
            if (value == null)
                return string.Empty;
            switch (dbType)
            {
                case System.Data.DbType.AnsiString:
                case System.Data.DbType.String:
                case System.Data.DbType.AnsiStringFixedLength:
                case System.Data.DbType.StringFixedLength:
                    // With quote ' and escape \', the text It's a\b becomes 'It\'s a\\b'.
                    // Backslashes must be doubled before quotes are replaced, or the backslash
                    // added by the escape would be doubled too.
                    if (constraint == FormatConstraint.Normal && !string.IsNullOrEmpty(this.QuoteMark()))
                    {
                        string literalText = value.ToString();
                        string escapedQuoteMark = this.EscapedQuoteMark();
                        // Only escapes starting with a backslash trigger the doubling, so a
                        // doubled-quote escape leaves backslashes alone.
                        if (!string.IsNullOrEmpty(escapedQuoteMark) && escapedQuoteMark.StartsWith("\\", StringComparison.Ordinal))
                            literalText = literalText.Replace("\\", "\\\\");
                        return this.QuoteMark() + literalText.Replace(this.QuoteMark(), escapedQuoteMark) + this.QuoteMark();
                    }
                    else if (constraint == FormatConstraint.BrokenJSON)
                        return "\"" + EscapeJsonString(value.ToString()) + "\"";

                    // Any other case returns the text unchanged, without quotes or escaping.
                    return value.ToString();
                case System.Data.DbType.Binary:
                    byte[] byteArray = value as byte[];
                    // A null or non-byte[] value gives empty text; an empty array gives empty text,
                    // or an empty quoted string in JSON mode.
                    if (byteArray != null && (byteArray.Length > 0 || constraint == FormatConstraint.BrokenJSON))
                    {
                        if (constraint == FormatConstraint.BrokenJSON)
                            return "\"" + Convert.ToBase64String(byteArray) + "\"";

                        return Convert.ToBase64String(byteArray);
                    }
                    return string.Empty;
                case System.Data.DbType.Boolean:
                    // JSON writes lowercase true or false. Strings convert only if they read
                    // "True" or "False".
                    if (constraint == FormatConstraint.BrokenJSON)
                        return Convert.ToBoolean(value).ToString().ToLower();
                    else if (!Convert.ToBoolean(value))
                        return this.FalseText();
                    return this.TrueText();
                case System.Data.DbType.Date:
                    // Text is parsed with the current culture. The result is never quoted.
                    return (value is String ? DateTime.Parse((string)value) : (DateTime)value).ToString(this.DateFormat());
                case System.Data.DbType.DateTime:
                case System.Data.DbType.DateTime2:
                    // Strings are parsed with the current culture, and any other type that is not
                    // a DateTime throws InvalidCastException.
                    DateTime oDateTime = value is String ? DateTime.Parse((string)value) : (DateTime)value;
                    // JSON keeps seven fractional digits, and K adds Z for UTC, the offset for
                    // local time, or nothing for unspecified kind.
                    if (constraint == FormatConstraint.BrokenJSON)
                        return "\"" + oDateTime.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss.fffffffK") + "\"";
                    // Only Local values are converted to UTC. Utc and Unspecified values are
                    // written unchanged, with the format's Z.
                    return (oDateTime.Kind == DateTimeKind.Local ? oDateTime.ToUniversalTime() : oDateTime).ToString(this.DateTimeFormat(), CultureInfo.InvariantCulture);
                case System.Data.DbType.Time:
                    DateTime oTime = value is String ? DateTime.Parse((string)value) : (DateTime)value;
                    if (constraint == FormatConstraint.BrokenJSON)
                        return "\"" + oTime.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss.fffffffK") + "\"";
                    // The date part is dropped and only the time is written.
                    return oTime.ToString(this.TimeFormat(), CultureInfo.InvariantCulture);
                case System.Data.DbType.Guid:
                    // JSON converts the value to text and parses it as a Guid, so text that is not
                    // a GUID throws FormatException. The result uses the hyphenated lowercase D
                    // form.
                    if (constraint == FormatConstraint.BrokenJSON)
                        return "\"" + new Guid(Convert.ToString(value, CultureInfo.InvariantCulture)).ToString("D", CultureInfo.InvariantCulture) + "\"";
                    else if (value is Guid)
                        return ((Guid)value).ToString();
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
                // Integer types use the invariant culture, and Convert throws OverflowException
                // for values outside the target range.
                case System.Data.DbType.SByte:
                    return Convert.ToSByte(value).ToString(CultureInfo.InvariantCulture);
                case System.Data.DbType.Int16:
                    return Convert.ToInt16(value).ToString(CultureInfo.InvariantCulture);
                case System.Data.DbType.Int32:
                    return Convert.ToInt32(value).ToString(CultureInfo.InvariantCulture);
                case System.Data.DbType.Int64:
                    return Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture);
                case System.Data.DbType.Byte:
                    return Convert.ToByte(value).ToString(CultureInfo.InvariantCulture);
                case System.Data.DbType.UInt16:
                    return Convert.ToUInt16(value).ToString(CultureInfo.InvariantCulture);
                case System.Data.DbType.UInt32:
                    return Convert.ToUInt32(value).ToString(CultureInfo.InvariantCulture);
                case System.Data.DbType.UInt64:
                    return Convert.ToUInt64(value).ToString(CultureInfo.InvariantCulture);
                case System.Data.DbType.Single:
                    // Floating and decimal values use the invariant culture for both parsing and
                    // output, so 1.5 is always written "1.5", never "1,5".
                    return Convert.ToSingle(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                case System.Data.DbType.Double:
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                case System.Data.DbType.Currency:
                case System.Data.DbType.Decimal:
                case System.Data.DbType.VarNumeric:
                    return Convert.ToDecimal(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                // DateTimeOffset and every type not listed throw NotSupportedException.
                case System.Data.DbType.DateTimeOffset:
                default:
                    throw new NotSupportedException(string.Format("Type '{0}' is not supported.", dbType));
            }
        }

        private static string EscapeJsonString(string value)
        {
            StringBuilder result = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '"': result.Append("\\\""); break;
                    case '\\': result.Append("\\\\"); break;
                    case '\n': result.Append("\\n"); break;
                    case '\r': result.Append("\\r"); break;
                    case '\t': result.Append("\\t"); break;
                    default:
                        if (c < ' ')
                            result.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        else
                            result.Append(c);
                        break;
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Returns true if the value is a System.DbNull or set to null.
        /// </summary>
        protected static bool IsNull(object value)
        {
            return value != null ? value is System.DBNull : true;
        }

        /// <summary>
        /// Adds a new parameter to this parameter formatter.
        /// </summary>
        /// <param name="parameter">The parameter to add.</param>
        internal void AddColumn(IParameter parameter)
        {
            // Appends at the next free position, which equals the current count. A name that
            // matches an existing one after lowercasing throws ArgumentException.
            this.parameterIndices.Add(parameter.Name.ToLower(), this.parameterIndices.Count);
        }

        #region Fields

        /// <summary>
        /// An array of parameter values that is acceptable for a SQL query.
        /// </summary>
        private object[] preparedValues;

        /// <summary>
        /// Parameter indices for their names. 
        /// </summary>
        /// <remarks>
        /// Parameter name - parameter index.
        /// </remarks>
        private Dictionary<string, int> parameterIndices;

        #endregion
    }
}
