/*
 * Rewrites a parsed SQL tree before execution and inspects it. ParameterRewriter names positional
 * parameters "?1", "?2" and so on, and gives every parameter its SQL data type from the supplied
 * collection. It also turns string constants that parse as a date or time into DateTime or Date
 * constants normalized to UTC, and folds unary plus and minus applied to constants. The date
 * patterns come from a cache keyed on the current culture. TableReferences collects the distinct
 * table names a statement uses and can resolve them to schema entities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Data.Expressions;
using Devart.Data.Internal;
using System.Globalization;

namespace Devart.Data
{
    internal static class SqlParameterRewriter
    {
        private static volatile string[] _dateTimeFormats;
        private static volatile CultureInfo _cultureInfo;
        private static volatile Tuple<CultureInfo, string[]> _formatsCache;

        private class ParameterRewriter : SqlRewriter
        {
            private IParameterCollection parameters;
            private bool utcDatetime;
            private int pos;

            internal ParameterRewriter(IParameterCollection parameters, bool utcDatetime)
            {
                this.parameters = parameters;
                this.utcDatetime = utcDatetime;
            }

            /// <summary>
            /// pos counts every visited parameter, named or not, so an unnamed parameter after one
            /// named parameter becomes "?2" and takes its type from index 1. Unnamed parameters are
            /// typed by position and named ones by name. A missing entry or a null collection
            /// throws InvalidOperationException.
            /// </summary>
            internal override SqlNode VisitParameter(SqlParameter expr)
            {
                SqlParameter expr2 = (SqlParameter)base.VisitParameter(expr);

                if (expr2.IsUnnamed)
                {
                    expr2.Name = "?" + (pos + 1).ToString();
                    if (this.parameters != null && this.parameters.Count > pos)
                    {
                        expr2.DataType = this.parameters[pos].SqlDataType;
                    }
                    else
                    { throw new System.InvalidOperationException(string.Format("A parameter with name '{0}' is missing in parameter collection.", expr2.Name)); }
                }
                else
                {
                    if (this.parameters != null && this.parameters.Count > 0 && this.parameters.Contains(expr2.Name))
                    { expr2.DataType = this.parameters[expr2.Name].SqlDataType; }
                    else
                    { throw new System.InvalidOperationException(string.Format("A parameter with name '{0}' is missing in parameter collection.", expr2.Name)); }
                }

                pos++;
                return expr2;
            }

            /// <summary>
            /// A string constant that exactly matches any cached pattern becomes a date/time
            /// constant, and its source text is kept in OriginalValue. An Unspecified value at
            /// midnight whose text lacks "00:00", such as a bare date, becomes a Date treated as
            /// UTC. A Local value is always converted with ToUniversalTime; otherwise utcDatetime
            /// decides. Constants that are already DateTime or Date are shifted to UTC only when
            /// utcDatetime is false.
            /// </summary>
            internal override SqlNode VisitConstant(SqlConstant expr)
            {
                SqlConstant expr2 = (SqlConstant)base.VisitConstant(expr);                

                DateTime dt;
                if (expr2.ValueType == SqlDataType.String && DateTime.TryParseExact((string)expr2.Value, GetDateTimeFormats(), null, DateTimeStyles.None, out dt))
                {
                    string str = (string)expr2.Value;
                    SqlDataType dataType = SqlDataType.DateTime;
                    bool utcDatetime = this.utcDatetime;

                    if (dt.Kind == DateTimeKind.Unspecified)
                    {
                        if (dt.TimeOfDay.Ticks == 0)
                        {
                            if (str.Contains("00:00") || str.Contains("00:00:00"))
                                ;
                            else
                            {
                                utcDatetime = true;
                                dataType = SqlDataType.Date;
                            }
                        }
                    }
                    else if (dt.Kind == DateTimeKind.Local)
                        utcDatetime = false;

                    expr2.ValueType = dataType;
                    // With utcDatetime set, the same ticks are relabeled as UTC with no shift.
                    // Without it, ToUniversalTime shifts by the local offset and treats
                    // Unspecified as local time.
                    expr2.Value = utcDatetime ?
                        new DateTime(dt.Ticks, DateTimeKind.Utc) :
                        dt.ToUniversalTime();

                    expr2.OriginalValue = str;

                }
                else if (expr2.ValueType == SqlDataType.DateTime || expr2.ValueType == SqlDataType.Date)
                    expr2.Value = this.utcDatetime ? expr2.Value : ((DateTime)expr2.Value).ToUniversalTime();

                return expr2;
            }

            /// <summary>
            /// A plus or minus applied directly to a constant collapses into the constant itself.
            /// Plus is dropped, and minus prefixes "-" to the value's text, so -5 becomes a
            /// constant whose value is the string "-5". Other unary expressions go through the base
            /// rewriter.
            /// </summary>
            internal override SqlNode VisitUnary(SqlUnary expr)
            {
                if ((expr.Operation == UnaryOperation.Plus || expr.Operation == UnaryOperation.Minus))
                {
                    if (expr.Argument.Type == SqlNodeType.Constant)
                    {
                        var con = (SqlConstant)base.VisitConstant((SqlConstant)expr.Argument);

                        if (expr.Operation == UnaryOperation.Minus)
                            con.Value = "-" + con.Value.ToString();
                        
                        return con;
                    }
                }

                return base.VisitUnary(expr);
            }
        }

        /// <summary>
        /// Patterns are rebuilt when the CurrentCulture object changes, compared by reference. The
        /// lock uses double-checking, and the culture and its array are published together in one
        /// volatile reference, so the unlocked read sees a matching, fully built pair.
        /// </summary>
        private static string[] GetDateTimeFormats()
        {
            var cache = _formatsCache;
            if (cache == null || !object.ReferenceEquals(cache.Item1, CultureInfo.CurrentCulture))
            {
                lock (_syncRoot)
                {
                    cache = _formatsCache;
                    if (cache == null || !object.ReferenceEquals(cache.Item1, CultureInfo.CurrentCulture))
                    {
                        _cultureInfo = CultureInfo.CurrentCulture;

                        // The pattern set is the union of the current and invariant culture
                        // patterns plus three fixed ISO-style patterns with optional fractional
                        // seconds, one of them with a literal 'T' and two with a literal 'Z'. The
                        // HashSet drops duplicates.
                        var patternsSet = new HashSet<string>(
                                CultureInfo.CurrentCulture.DateTimeFormat.GetAllDateTimePatterns());

                        foreach (var str in CultureInfo.InvariantCulture.DateTimeFormat.GetAllDateTimePatterns())
                            patternsSet.Add(str);

                        if (!patternsSet.Contains("yyyy-MM-dd HH:mm:ss.FFF"))
                            patternsSet.Add("yyyy-MM-dd HH:mm:ss.FFF");

                        if (!patternsSet.Contains("yyyy-MM-dd HH:mm:ss.FFFZ"))
                            patternsSet.Add("yyyy-MM-dd HH:mm:ss.FFFZ");


                        if (!patternsSet.Contains("yyyy-MM-ddTHH:mm:ss.FFFZ"))
                            patternsSet.Add("yyyy-MM-ddTHH:mm:ss.FFFZ");

                        _dateTimeFormats = patternsSet.ToArray();
                        cache = Tuple.Create(_cultureInfo, _dateTimeFormats);
                        _formatsCache = cache;
                    }
                }
            }

            return cache.Item2;
        }

        private static readonly object _syncRoot = new object();

        /// <summary>
        /// The rewriter is disposed once Accept has returned the rewritten root.
        /// </summary>
        internal static SqlNode Rewrite(SqlNode node, IParameterCollection parameters, bool utcDatetime)
        {
            using (ParameterRewriter rewriter = new ParameterRewriter(parameters, utcDatetime))
            {
                return node.Accept(rewriter);
            }
        }
    }

    internal static class TableReferences
    {
        /// <summary>
        /// Records each visited table name in a HashSet created when the first table is visited.
        /// Duplicates are dropped, while names that differ only in case are kept as separate
        /// entries.
        /// </summary>
        private sealed class TableNameCollector : SqlVisitor
        {
            HashSet<string> set;
            internal TableNameCollector() : base()
            {

            }

            /// <summary>
            /// Returns null, not an empty array, when no table was visited.
            /// </summary>
            internal string[] ToArray()
            {
                if (this.set != null)
                {
                    string[] tables = new string[this.set.Count];
                    int ind = 0;
                    foreach (string table in set)
                        tables[ind++] = table;
                    return tables;
                }
                else
                    return null;
            }

            /// <summary>
            /// Clears and drops the set, so ToArray must be called before disposal, as
            /// CollectTableNames does inside its using block.
            /// </summary>
            public override void Dispose()
            {
                if (this.set != null)
                {
                    this.set.Clear();
                    this.set = null;
                }
            }

            internal override void VisitTable(SqlTable expr)
            {
                if (this.set == null)
                    this.set = new HashSet<string>();

                set.Add(expr.Name);

                base.VisitTable(expr);
            }
        }


        /// <summary>
        /// Looks up each collected name through source.GetTableFromSchema. When the statement names
        /// no tables, the result is null.
        /// </summary>
        internal static EntityDefinition[] ResolveTables(IColumnCollection source, SqlNode statement)
        {
            var names = CollectTableNames(statement);
            return names == null ? null : names.Select(n => source.GetTableFromSchema(n)).ToArray();
        }

        internal static string[] CollectTableNames(SqlNode statement)
        {
            using (TableNameCollector visitor = new TableNameCollector())
            {
                visitor.Visit(statement);
                return visitor.ToArray();
            }
        }
    }

}
