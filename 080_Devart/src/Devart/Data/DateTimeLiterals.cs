/*
 * Rewrites a parsed SQL tree so its parameters take data types from a parameter collection and its
 * date-like constants become UTC DateTime or Date values. Rewrite runs a fresh ParameterRewriter
 * over the tree. Its VisitParameter matches unnamed parameters by running position and named ones
 * by name. Its VisitConstant parses string literals against the per-culture pattern list built by
 * GetDateFormats. The useUtc flag decides whether parsed times are already UTC or are converted
 * from local time.
 */
using System;
using System.Globalization;
using Devart.Data.Expressions;

namespace Devart.Data
{
    internal static class DateTimeLiterals
    {
        private static volatile string[] dateFormats;
        private static volatile CultureInfo cachedCulture;
        static readonly object syncRoot = new object();
        /// <summary>
        /// Keyed weakly by culture, so a change of CurrentCulture builds and caches a separate
        /// pattern list.
        /// </summary>
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<CultureInfo, string[]> formatsByCulture = new System.Runtime.CompilerServices.ConditionalWeakTable<CultureInfo, string[]>();

        private static string[] GetDateFormats()
        {
            // Patterns are cached per culture; the second check under the lock keeps a thread
            // that waited from building them again.
            CultureInfo culture = CultureInfo.CurrentCulture;
            string[] formats;
            if (!formatsByCulture.TryGetValue(culture, out formats))
                lock(syncRoot)
                {
                    if (!formatsByCulture.TryGetValue(culture, out formats))
                    {
                        cachedCulture = culture;
                        // The set merges current-culture and invariant patterns and drops
                        // duplicates, so a literal matching either culture's format is accepted.
                        System.Collections.Generic.HashSet<string> result = new System.Collections.Generic.HashSet<string>(culture.DateTimeFormat.GetAllDateTimePatterns());
                        foreach (string item in CultureInfo.InvariantCulture.DateTimeFormat.GetAllDateTimePatterns())
                            result.Add(item);
                        // Three ISO-style patterns with up to three fraction digits are always
                        // present, whatever the culture provides.
                        if (!result.Contains("yyyy-MM-dd HH:mm:ss.FFF"))
                            result.Add("yyyy-MM-dd HH:mm:ss.FFF");
                        if (!result.Contains("yyyy-MM-dd HH:mm:ss.FFFZ"))
                            result.Add("yyyy-MM-dd HH:mm:ss.FFFZ");
                        if (!result.Contains("yyyy-MM-ddTHH:mm:ss.FFFZ"))
                            result.Add("yyyy-MM-ddTHH:mm:ss.FFFZ");
                        formats = System.Linq.Enumerable.ToArray(result);
                        dateFormats = formats;
                        formatsByCulture.Add(culture, formats);
                    }
                }
            return formats;
        }

        internal static SqlNode Rewrite(SqlNode sql, IParameterCollection parameterCollection, bool useUtc)
        {
            // A new visitor is built per call because it keeps a running parameter position.
            using (ParameterRewriter visitor = new ParameterRewriter(parameterCollection, useUtc))
                return sql.Accept(visitor);
        }

        private class ParameterRewriter : SqlRewriter
        {
            IParameterCollection _parameters;
            /// <summary>
            /// Counts every parameter visited, named or not, so an unnamed parameter's index is its
            /// place among all parameters in visit order.
            /// </summary>
            int position = 0;
            bool useUtc = false;
            internal ParameterRewriter(IParameterCollection parameters, bool useUtc) : base()
            {
                _parameters = parameters;
                this.useUtc = useUtc;
            }

            internal override SqlNode VisitParameter(SqlParameter expr)
            {
                SqlParameter sqlParameter = (SqlParameter)base.VisitParameter(expr);
                if (sqlParameter.IsUnnamed)
                {
                    // Unnamed parameters become ?1, ?2 and so on and take the type of the
                    // collection entry at that index; with two entries, a third parameter throws
                    // as ?3 missing.
                    sqlParameter.Name = "?" + (position + 1);
                    if (_parameters != null && position < _parameters.Count)
                        sqlParameter.DataType = _parameters[position].SqlDataType;
                    else
                        throw new System.InvalidOperationException(string.Format("A parameter with name '{0}' is missing in parameter collection.", sqlParameter.Name));
                }
                else
                {
                    // A null or empty collection, or one without this name, throws the same
                    // missing-parameter error.
                    if (_parameters != null && _parameters.Count > 0 && _parameters.Contains(sqlParameter.Name))
                        sqlParameter.DataType = _parameters[sqlParameter.Name].SqlDataType;
                    else
                        throw new InvalidOperationException(string.Format("A parameter with name '{0}' is missing in parameter collection.", sqlParameter.Name));
                }
                position++;
                return sqlParameter;
            }

            internal override SqlNode VisitConstant(SqlConstant expr)
            {
                SqlConstant sqlConstant = (SqlConstant)base.VisitConstant(expr);
                // Only strings that parse exactly against a cached pattern become dates; other
                // strings pass through unchanged.
                if (sqlConstant.ValueType == SqlDataType.String
                    && DateTime.TryParseExact((string)sqlConstant.Value, GetDateFormats(), null, DateTimeStyles.None, out var dateTime))
                {
                    string str = (string)sqlConstant.Value;
                    SqlDataType sqlDataType = SqlDataType.DateTime;
                    bool flag = useUtc;
                    // No kind and a zero time of day means a midnight timestamp or a bare date. If
                    // the text shows 00:00 it stays DateTime and follows useUtc; otherwise it
                    // becomes Date and its ticks are relabelled as UTC, so a date never shifts by
                    // the local offset.
                    if (dateTime.Kind == DateTimeKind.Unspecified && dateTime.TimeOfDay.Ticks == 0)
                    {
                        if (str.Contains("00:00") || str.Contains("00:00:00"))
                        {
                            sqlConstant.ValueType = sqlDataType;
                            sqlConstant.Value = flag ? new DateTime(dateTime.Ticks, DateTimeKind.Utc) : dateTime.ToUniversalTime();
                            sqlConstant.OriginalValue = str;
                            return sqlConstant;
                        }
                        flag = true;
                        sqlDataType = SqlDataType.Date;
                    }
                    else if (dateTime.Kind == DateTimeKind.Local)
                        flag = false;
                    // A Local kind is always converted with ToUniversalTime, even with useUtc set;
                    // other parsed times follow useUtc.
                    sqlConstant.ValueType = sqlDataType;
                    sqlConstant.Value = flag ? new DateTime(dateTime.Ticks, DateTimeKind.Utc) : dateTime.ToUniversalTime();
                    sqlConstant.OriginalValue = str;
                }
                else if (sqlConstant.ValueType == SqlDataType.DateTime || sqlConstant.ValueType == SqlDataType.Date)
                {
                    // Constants already typed as dates stay as they are under useUtc and are
                    // otherwise converted from local to UTC.
                    sqlConstant.Value = useUtc ? sqlConstant.Value : ((DateTime)sqlConstant.Value).ToUniversalTime();
                }
                return sqlConstant;
            }

            internal override SqlNode VisitUnary(SqlUnary expr)
            {
                // A sign on a constant is folded into it: plus returns the constant as is, minus
                // replaces its value with its text prefixed by a minus sign, skipping the date
                // handling above.
                if ((expr.Operation == UnaryOperation.Plus || expr.Operation == UnaryOperation.Minus)
                    && expr.Argument.Type == SqlNodeType.Constant)
                {
                    SqlConstant constant = (SqlConstant)base.VisitConstant((SqlConstant)expr.Argument);
                    if (expr.Operation == UnaryOperation.Minus)
                        constant.Value = "-" + (constant.Value.ToString());
                    return constant;
                }
                else
                    return base.VisitUnary(expr);
            }
        }
    }
}
