/*
 * Turns a tree of SqlNode objects into one SQLite statement string. Perform creates a fresh nested
 * Visitor, dispatches the root node through the SqlVisitor base, and returns the text that was
 * appended. Each Visit override writes its own keywords into one shared StringBuilder and recurses
 * into child nodes in the order they appear in the SQL, so the output order is the call order. The
 * convert field is the only other shared state. Binary and BETWEEN comparisons set it so that a
 * column compared with a Date or DateTime constant is wrapped in the same strftime form used to
 * write such constants, then restore it.
 */
namespace Devart.Data.Expressions
{
    using Devart.Data.SQLite;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;

    internal static class SQLiteGenerator
    {
        /// <summary>
        /// Each call builds its own Visitor, so neither text nor convert state carries over between
        /// calls, and the caller gets the whole statement as one string.
        /// </summary>
        internal static string Perform(SqlNode expr)
        {
            Visitor visitor = new Visitor();
            visitor.Visit(expr);
            return visitor.GetSql();
        }

        private sealed class Visitor : SqlVisitor
        {
            /// <summary>
            /// Output buffer that every override appends to, so the emitted SQL is exactly the
            /// sequence of appends made during the traversal.
            /// </summary>
            private StringBuilder sb;
            /// <summary>
            /// Column conversion mode read by VisitColumn: 0 means no wrapping, 1 wraps in strftime
            /// with date, time and fractional seconds, and 2 wraps in strftime with the date only.
            /// VisitBinary and VisitBetween set it from GetConvertKind.
            /// </summary>
            private int convert;
            /// <summary>
            /// Prepended to parameter names by VisitParameter unless the name already starts with
            /// "?".
            /// </summary>
            private readonly string prefix = ":";

            #region Visit members

            internal Visitor()
            {
                this.sb = new StringBuilder();
            }

            /// <summary>
            /// Meant to be read after Visit has finished; a call during traversal returns only the
            /// part appended so far.
            /// </summary>
            internal string GetSql()
            {
                return this.sb.ToString();
            }

            #endregion

            #region SqlVisitor overrides

            /// <summary>
            /// Where is optional; without it the statement has no row filter.
            /// </summary>
            internal override void VisitDelete(SqlDelete expr)
            {
                this.sb.Append("DELETE FROM ");
                this.Visit(expr.Table);
                if (expr.Where != null)
                {
                    this.sb.Append(" WHERE ");
                    this.Visit(expr.Where);
                }
            }

            internal override void VisitInsert(SqlInsert expr)
            {
                // Upsert selects SQLite's INSERT OR REPLACE, which replaces a row that conflicts
                // on a unique or primary key instead of failing.
                if (expr.Upsert)
                    this.sb.Append("INSERT OR REPLACE INTO ");
                else
                    this.sb.Append("INSERT INTO ");
                this.Visit(expr.Table);
                // The column list is left out when Columns is null or empty, so the values are
                // then matched to the table's columns by position.
                if (expr.Columns != null && expr.Columns.Count > 0)
                {
                    this.sb.Append(" (");
                    for (int i = 0; i < expr.Columns.Count; i++)
                    {
                        if (i > 0)
                            this.sb.Append(", ");
                        this.Visit(expr.Columns[i]);
                    }
                    this.sb.Append(")");
                }
                // Values is walked unconditionally, so it must not be null even when the column
                // list is left out.
                this.sb.Append(" VALUES (");
                for (int j = 0; j < expr.Values.Count; j++)
                {
                    if (j > 0)
                        this.sb.Append(", ");
                    this.Visit(expr.Values[j]);
                }
                this.sb.Append(")");
            }

            internal override void VisitUpdate(SqlUpdate expr)
            {
                this.sb.Append("UPDATE ");
                this.Visit(expr.Table);
                this.sb.Append(" SET ");
                // Columns[i] is paired with Values[i] and the loop runs by Columns.Count, so
                // Values needs at least as many entries as Columns; columns a, b with values 1, 2
                // give "SET a = 1, b = 2".
                for (int i = 0; i < expr.Columns.Count; i++)
                {
                    if (i > 0)
                        this.sb.Append(", ");
                    this.Visit(expr.Columns[i]);
                    this.sb.Append(" = ");
                    this.Visit(expr.Values[i]);
                }
                if (expr.Where != null)
                {
                    this.sb.Append(" WHERE ");
                    this.Visit(expr.Where);
                }
            }

            internal override void VisitTable(SqlTable expr)
            {
                // A defining query is inserted verbatim inside parentheses, without quoting, so it
                // acts as a derived table; otherwise the name goes through QuoteNameIfNeed.
                if (expr.IsDefiningQuery)
                    this.sb.Append("(").Append(expr.CustomQuery).Append(")");
                else
                    this.sb.Append(QuoteNameIfNeed(expr.Name));
                if (!String.IsNullOrEmpty(expr.Alias))
                    this.sb.Append(" AS ").Append(QuoteNameIfNeed(expr.Alias));
            }

            internal override void VisitColumn(SqlColumn expr)
            {
                // The strftime opening is written before the owner alias and name so the wrapper
                // encloses the whole qualified column; with convert 2, owner t and name d this
                // gives strftime('%Y-%m-%d', t.d), assuming neither name needs quoting.
                if (this.convert == 1)
                    this.sb.Append("strftime('%Y-%m-%d %H:%M:%S.%f', ");
                else if (this.convert == 2)
                    this.sb.Append("strftime('%Y-%m-%d', ");

                if (expr.OwnerAlias != null)
                    this.sb.Append(QuoteNameIfNeed(expr.OwnerAlias)).Append(".");

                // A computed column renders its expression tree instead of a name, and any owner
                // alias is still prefixed to it.
                if (!expr.IsExpression)
                    this.sb.Append(QuoteNameIfNeed(expr.Name));
                else
                    this.Visit(expr.Expression);

                // Closes the strftime call before the alias, so " AS alias" stays outside the
                // function call.
                if (this.convert > 0)
                    this.sb.Append(")");
                if (!String.IsNullOrEmpty(expr.Alias))
                    this.sb.Append(" AS ").Append(QuoteNameIfNeed(expr.Alias));
            }

            internal override void VisitSelect(SqlSelect expr)
            {
                // Scoped selects are parenthesized so they can be used as subqueries or derived
                // tables; the alias is appended only in that case and is written without quoting.
                bool scoped = expr.Scoped;
                if (scoped)
                    this.sb.Append("(");
                this.sb.Append("SELECT ");
                if (expr.IsDistinct)
                    this.sb.Append("DISTINCT ");
                for (int i = 0; i < expr.Columns.Count; i++)
                {
                    if (i > 0)
                        this.sb.Append(", ");
                    this.Visit(expr.Columns[i]);
                }
                // FROM, WHERE, GROUP BY, HAVING, ORDER BY and LIMIT are each optional and are
                // written in the order SQLite's grammar requires.
                if (expr.From != null)
                {
                    this.sb.Append(" FROM ");
                    this.Visit(expr.From);
                }
                if (expr.Where != null)
                {
                    this.sb.Append(" WHERE ");
                    this.Visit(expr.Where);
                }
                if (expr.HasGroupBy)
                {
                    this.sb.Append(" GROUP BY ");
                    for (int i = 0; i < expr.GroupBy.Count; i++)
                    {
                        if (i > 0)
                            this.sb.Append(", ");
                        this.Visit(expr.GroupBy[i]);
                    }
                }
                if (expr.Having != null)
                {
                    this.sb.Append(" HAVING ");
                    this.Visit(expr.Having);
                }
                if (expr.HasOrderBy)
                {
                    this.sb.Append(" ORDER BY ");
                    for (int i = 0; i < expr.OrderBy.Count; i++)
                    {
                        if (i > 0)
                            this.sb.Append(", ");
                        this.Visit(expr.OrderBy[i].Argument);
                        // String columns get COLLATE NOCASE so that they sort case-insensitively
                        // in SQLite.
                        if (expr.OrderBy[i].Argument.Type == SqlNodeType.Column)
                        {
                            SqlColumn column = (SqlColumn)expr.OrderBy[i].Argument;
                            if (column.ColumnType == SqlDataType.String)
                                this.sb.Append(" COLLATE NOCASE");
                        }
                        // A positive integer constant is treated as a 1-based position in the
                        // select list, so for ORDER BY 2 the collation depends on Columns[1]; a
                        // null, non-numeric or out-of-range value adds no collation.
                        if (expr.OrderBy[i].Argument.Type == SqlNodeType.Constant)
                        {
                            SqlConstant constant = (SqlConstant)expr.OrderBy[i].Argument;
                            int index;
                            if (constant.Value != null && Int32.TryParse(constant.Value.ToString(), out index) && index > 0 && index <= expr.Columns.Count)
                            {
                                SqlColumn column = expr.Columns[index - 1];
                                if (column.ColumnType == SqlDataType.String)
                                    this.sb.Append(" COLLATE NOCASE");
                            }
                        }
                        // The direction is always written, so ASC appears even though it is
                        // SQLite's default.
                        if (expr.OrderBy[i].Ascending)
                            this.sb.Append(" ASC");
                        else
                            this.sb.Append(" DESC");
                    }
                }
                // VisitLimit writes the LIMIT keyword itself, so only the separating space is
                // added here.
                if (expr.Limit != null)
                {
                    this.sb.Append(" ");
                    this.Visit(expr.Limit);
                }
                if (scoped)
                {
                    this.sb.Append(")");
                    if (!String.IsNullOrEmpty(expr.Alias))
                        this.sb.Append(" AS ").Append(expr.Alias);
                }
            }

            internal override void VisitLike(SqlLike expr)
            {
                this.Visit(expr.Argument);
                this.sb.Append(" LIKE ");
                this.Visit(expr.Pattern);
                // ESCAPE is added only when an escape expression is present.
                if (expr.Escape != null)
                {
                    this.sb.Append(" ESCAPE ");
                    this.Visit(expr.Escape);
                }
            }

            internal override void VisitBetween(SqlBetween expr)
            {
                // Only the argument's rendering depends on convert, which is chosen from the
                // Argument/Begin pair before the argument is visited. The previous value is
                // restored at the end so that enclosing expressions are unaffected.
                int save = this.convert;
                this.convert = Visitor.GetConvertKind(expr.Argument, expr.Begin);
                this.Visit(expr.Argument);
                this.sb.Append(" BETWEEN ");
                this.Visit(expr.Begin);
                this.convert = Visitor.GetConvertKind(expr.Argument, expr.End);
                this.sb.Append(" AND ");
                this.Visit(expr.End);
                this.convert = save;
            }

            internal override void VisitIn(SqlIn expr)
            {
                this.Visit(expr.Argument);
                this.sb.Append(" IN (");
                // A subquery goes directly inside the IN parentheses; otherwise the expressions
                // are comma-separated, and an empty Expressions list yields "IN ()".
                if (expr.IsSubquery)
                    this.Visit(expr.Subquery);
                else
                {
                    for (int i = 0; i < expr.Expressions.Count; i++)
                    {
                        this.Visit(expr.Expressions[i]);
                        if (i < expr.Expressions.Count - 1)
                            this.sb.Append(", ");
                    }
                }
                this.sb.Append(")");
            }

            internal override void VisitLimit(SqlLimit expr)
            {
                this.sb.Append("LIMIT ");
                // SQLite accepts OFFSET only after a LIMIT, so a missing count is written as
                // Int64.MaxValue (9223372036854775807). This leaves the row count effectively
                // unbounded while still allowing OFFSET.
                if (expr.Count != null)
                    this.Visit(expr.Count);
                else
                    this.sb.Append(Int64.MaxValue);
                if (expr.Offset != null)
                {
                    this.sb.Append(" OFFSET ");
                    this.Visit(expr.Offset);
                }
            }

            internal override void VisitUnion(SqlUnion expr)
            {
                // Parentheses are added only when Scoped, but the alias is appended unquoted
                // whenever it is set.
                bool scoped = expr.Scoped;
                if (scoped)
                    this.sb.Append("(");
                this.Visit(expr.Left);
                this.sb.Append(" ").Append(Visitor.GetString(expr.UnionType)).Append(" ");
                this.Visit(expr.Right);
                if (scoped)
                    this.sb.Append(")");
                if (!String.IsNullOrEmpty(expr.Alias))
                    this.sb.Append(" AS ").Append(expr.Alias);
            }

            internal override void VisitJoin(SqlJoin expr)
            {
                this.Visit(expr.Left);
                this.sb.Append(" ").Append(Visitor.GetString(expr.JoinType)).Append(" ");
                this.Visit(expr.Right);
                // Condition is optional so that a CROSS JOIN can be written without ON.
                if (expr.Condition != null)
                {
                    this.sb.Append(" ON ");
                    this.Visit(expr.Condition);
                }
            }

            internal override void VisitConstant(SqlConstant expr)
            {
                switch (expr.ValueType)
                {
                    case SqlDataType.Guid:
                    case SqlDataType.String:
                        // Strings and GUIDs become single-quoted literals with embedded quotes
                        // doubled, so it's becomes 'it''s'; ToString is called on Value, so Value
                        // must be non-null here.
                        sb.Append("'").Append(expr.Value.ToString().Replace("'", "''")).Append("'");
                        break;
                    // Booleans become 1 or 0, since SQLite has no separate boolean storage.
                    case SqlDataType.Boolean:
                        this.sb.Append((bool)expr.Value ? "1" : "0");
                        break;
                    case SqlDataType.Date:
                        {
                            // The date is zero-padded to a four-digit year and two-digit month and
                            // day, then wrapped in the same strftime format that VisitColumn uses
                            // for convert mode 2, so both sides of a comparison produce comparable
                            // text.
                            DateTime dt = (DateTime)expr.Value;
                            this.sb.Append("strftime('%Y-%m-%d', '");
                            this.sb.Append(String.Format("{0:D4}-{1:D2}-{2:D2}", dt.Year, dt.Month, dt.Day));
                            this.sb.Append("')");
                        }
                        break;
                    case SqlDataType.DateTime:
                        {
                            // Same as the Date case but adds the time with three-digit
                            // milliseconds, matching convert mode 1, whose %f gives seconds with
                            // three decimal places.
                            DateTime dt = (DateTime)expr.Value;
                            this.sb.Append("strftime('%Y-%m-%d %H:%M:%S.%f', '");
                            this.sb.Append(String.Format("{0:D4}-{1:D2}-{2:D2} {3:D2}:{4:D2}:{5:D2}.{6:D3}", dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, dt.Millisecond));
                            this.sb.Append("')");
                        }
                        break;
                    case SqlDataType.Time:
                        {
                            String str = null;
                            // A TimeSpan renders with milliseconds, so 9 h 5 min 3 s 7 ms gives
                            // '09:05:03.007'. Any other value is cast to DateTime and rendered as
                            // HH:mm:ss without milliseconds; the cast throws if the value is not a
                            // DateTime.
                            if (expr.Value is TimeSpan)
                            {
                                TimeSpan ts = (TimeSpan)expr.Value;
                                str = String.Format("{0:D2}:{1:D2}:{2:D2}.{3:D3}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);
                            }
                            else
                                str = ((DateTime)expr.Value).ToString("HH:mm:ss");
                            this.sb.Append("'").Append(str).Append("'");
                            break;
                        }
                    default:
                        // Numbers and other types are formatted with the invariant culture, so
                        // the decimal separator is always a period.
                        this.sb.Append(Convert.ToString(expr.Value, CultureInfo.InvariantCulture));
                        break;
                }
            }

            internal override void VisitUnary(SqlUnary expr)
            {
                // Operands other than a column, constant, parameter or aggregate are parenthesized
                // so that the operator applies to the whole operand.
                bool scoped = Visitor.IsScoped(expr.Argument.Type);
                // For IS NULL and IS NOT NULL the parentheses surround the argument together with
                // the test, so a binary argument x + y gives (x + y IS NULL).
                if (expr.Operation == UnaryOperation.IsNull || expr.Operation == UnaryOperation.IsNotNull)
                {
                    if (scoped)
                        this.sb.Append("(");
                    this.Visit(expr.Argument);
                    this.sb.Append(expr.Operation == UnaryOperation.IsNull ? " IS NULL" : " IS NOT NULL");
                    if (scoped)
                        this.sb.Append(")");
                }
                else
                {
                    // Prefix operators come before the argument, followed by a space, so the
                    // output is NOT (a = b) or - x.
                    this.sb.Append(Visitor.GetString(expr.Operation)).Append(" ");
                    if (scoped)
                        this.sb.Append("(");
                    this.Visit(expr.Argument);
                    if (scoped)
                        this.sb.Append(")");
                }
            }

            internal override void VisitBinary(SqlBinary expr)
            {
                // convert is set from Left/Right before the left side and from Right/Left before
                // the right side, so a column on either side of a comparison with a Date or
                // DateTime constant gets wrapped. A column compared with a DateTime constant gives
                // strftime(..., col) > strftime(..., '...'). The saved value is restored so that
                // sibling nodes are unaffected.
                int save = this.convert;
                this.convert = Visitor.GetConvertKind(expr.Left, expr.Right);
                // Compound operands are parenthesized so the tree's grouping survives: And(x,
                // Or(y, z)) gives x AND (y OR z).
                bool scoped = Visitor.IsScoped(expr.Left.Type);
                if (scoped)
                    this.sb.Append("(");
                this.Visit(expr.Left);
                if (scoped)
                    this.sb.Append(")");
                this.sb.Append(" ").Append(Visitor.GetString(expr.Operation)).Append(" ");
                this.convert = Visitor.GetConvertKind(expr.Right, expr.Left);
                scoped = Visitor.IsScoped(expr.Right.Type);
                if (scoped)
                    this.sb.Append("(");
                this.Visit(expr.Right);
                if (scoped)
                    this.sb.Append(")");
                this.convert = save;
            }

            internal override void VisitCase(SqlCase expr)
            {
                // With Input this is a simple CASE that compares Input to each WHEN; without it,
                // each WHEN is a condition. When[i] pairs with Then[i], so Then needs at least
                // When.Count entries.
                this.sb.Append("CASE");
                if (expr.Input != null)
                {
                    this.sb.Append(" ");
                    this.Visit(expr.Input);
                }
                for (int i = 0; i < expr.When.Count; i++)
                {
                    this.sb.Append(" WHEN ");
                    this.Visit(expr.When[i]);
                    this.sb.Append(" THEN ");
                    this.Visit(expr.Then[i]);
                }
                if (expr.Else != null)
                {
                    this.sb.Append(" ELSE ");
                    this.Visit(expr.Else);
                }
                this.sb.Append(" END");
            }

            internal override void VisitCast(SqlCast expr)
            {
                this.sb.Append("CAST(");
                this.Visit(expr.Input);
                this.sb.Append(" AS ");
                // TypeName is written as given, without quoting and without mapping through
                // GetString.
                this.sb.Append(expr.TypeName);
                this.sb.Append(")");
            }

            internal override void VisitExists(SqlExists expr)
            {
                this.sb.Append("EXISTS (");
                this.Visit(expr.Argument);
                this.sb.Append(")");
            }

            internal override void VisitAggregateFunction(SqlAggregateFunction expr)
            {
                // The function name comes from the aggregation type, and DISTINCT goes inside the
                // parentheses, as in COUNT(DISTINCT x).
                this.sb.Append(Visitor.GetString(expr.AggregationType));
                this.sb.Append("(");
                if (expr.IsDistinct)
                    this.sb.Append("DISTINCT ");
                this.Visit(expr.Argument);
                this.sb.Append(")");
            }

            internal override void VisitCoreFunction(SqlCoreFunction expr)
            {
                // The function name is emitted verbatim and the arguments follow in order; zero
                // arguments give name().
                this.sb.Append(expr.Name);
                this.sb.Append("(");
                for (int i = 0; i < expr.Arguments.Count; i++)
                {
                    this.Visit(expr.Arguments[i]);
                    if (i < expr.Arguments.Count - 1)
                        this.sb.Append(", ");
                }
                this.sb.Append(")");
            }

            internal override void VisitParameter(SqlParameter expr)
            {
                // Names that already start with "?" are written as they are; all others get the
                // ":" prefix, so "id" becomes ":id" while "?1" stays "?1".
                if (!expr.Name.StartsWith("?"))
                    this.sb.Append(prefix);
                this.sb.Append(expr.Name);
            }

            internal override void VisitNull(SqlNull expr)
            {
                this.sb.Append("NULL");
            }

            internal override void VisitTableDeclaration(SqlTableDeclaration declaration)
            {
                this.sb.Append("CREATE");
                this.sb.Append(" TABLE ");
                // Temporary tables get the prefix "tmp." in front of the name, and this prefix
                // sits outside QuoteNameIfNeed.
                if (declaration.IsTemp)
                    this.sb.Append("tmp.");
                this.sb.Append(QuoteNameIfNeed(declaration.Name));

                // Key column names are collected during the column pass so that one table-level
                // PRIMARY KEY constraint can list them after all the columns.
                List<String> keys = new List<String>();

                this.sb.Append(" ( ");
                foreach (SqlColumnDeclaration column in declaration.ColumnDeclarations)
                {
                    if (column.Key)
                        keys.Add(column.Name);
                    this.Visit(column);
                    // Every column declaration is followed by a comma. The last comma is later
                    // overwritten with a space, either after the key list or in the else branch
                    // when there are no keys.
                    this.sb.Append(",");
                }
                if (keys.Count > 0)
                {
                    this.sb.Append(" CONSTRAINT ");
                    // The constraint name is "PK_" plus the table name, quoted as one identifier.
                    this.sb.Append(QuoteNameIfNeed("PK_" + declaration.Name));
                    this.sb.Append(" PRIMARY KEY (");
                    foreach (String key in keys)
                    {
                        this.sb.Append(QuoteNameIfNeed(key));
                        this.sb.Append(",");
                    }
                    // Overwrites the trailing comma in place. For table t with columns a INT (key)
                    // and b TEXT, and names needing no quoting, the result is CREATE TABLE t ( a
                    // INT,b TEXT, CONSTRAINT PK_t PRIMARY KEY (a )).
                    this.sb[this.sb.Length - 1] = ' ';
                    this.sb.Append(")");
                }
                else
                    this.sb[this.sb.Length - 1] = ' ';
                this.sb.Append(")");
            }

            internal override void VisitColumnDeclaration(SqlColumnDeclaration declaration)
            {
                this.sb.Append(QuoteNameIfNeed(declaration.Name));
                this.sb.Append(" ");
                this.sb.Append(Visitor.GetString(declaration.DataType));

                // Double and Decimal get (precision,scale) when either value is positive, so
                // Decimal 10,2 gives NUMERIC(10,2); String gets (length) when the length is
                // positive, as in TEXT(50).
                if ((declaration.DataType == SqlDataType.Double || declaration.DataType == SqlDataType.Decimal))
                    if (declaration.Precision > 0 || declaration.Scale > 0)
                        this.sb.Append("(").Append(declaration.Precision).Append(",").Append(declaration.Scale).Append(")");
                if (declaration.DataType == SqlDataType.String && declaration.Length > 0)
                    this.sb.Append("(").Append(declaration.Length).Append(")");
                // UNIQUE is skipped for key columns, which the table-level PRIMARY KEY constraint
                // already covers.
                if (declaration.Unique && !declaration.Key)
                    this.sb.Append(" UNIQUE");
                if (declaration.NotNull)
                    this.sb.Append(" NOT NULL");
            }

            internal override void VisitDropTable(SqlDropTable expr)
            {
                this.sb.Append("DROP TABLE ");
                // IF EXISTS makes SQLite skip a missing table instead of raising an error.
                if (expr.IfExists)
                    this.sb.Append("IF EXISTS ");
                this.sb.Append(QuoteNameIfNeed(expr.TableName));
            }

            #endregion

            #region Utilities

            /// <summary>
            /// Decides whether an operand needs parentheses: leaf nodes and aggregate calls do not,
            /// and everything else does, including nested binaries, subqueries and core function
            /// calls.
            /// </summary>
            private static bool IsScoped(SqlNodeType type)
            {
                switch (type)
                {
                    case SqlNodeType.Column:
                    case SqlNodeType.Constant:
                    case SqlNodeType.Parameter:
                    case SqlNodeType.AggregateFunction:
                        return false;
                    default:
                        return true;
                }
            }

            /// <summary>
            /// This and the following GetString overloads map enum values to SQL keywords. For a
            /// value without a mapping they throw NotSupportedException, so Perform never returns a
            /// statement with a missing keyword.
            /// </summary>
            private static string GetString(SqlUnionType type)
            {
                switch (type)
                {
                    case SqlUnionType.Union:
                        return "UNION";
                    case SqlUnionType.UnionAll:
                        return "UNION ALL";
                    case SqlUnionType.Except:
                        return "EXCEPT";
                    case SqlUnionType.Intersect:
                        return "INTERSECT";
                    default:
                        throw new NotSupportedException(String.Format("Unsupported union type '{0}'.", type));
                }
            }

            private static string GetString(SqlAggregationType type)
            {
                switch (type)
                {
                    case SqlAggregationType.Avg:
                        return "AVG";
                    case SqlAggregationType.Count:
                        return "COUNT";
                    case SqlAggregationType.Max:
                        return "MAX";
                    case SqlAggregationType.Min:
                        return "MIN";
                    case SqlAggregationType.Sum:
                        return "SUM";
                    default:
                        throw new NotSupportedException(String.Format("Unsupported aggregation type '{0}'.", type));
                }
            }

            private static string GetString(SqlJoinType type)
            {
                switch (type)
                {
                    case SqlJoinType.Inner:
                        return "INNER JOIN";
                    case SqlJoinType.Left:
                        return "LEFT JOIN";
                    case SqlJoinType.Right:
                        return "RIGHT JOIN";
                    case SqlJoinType.Cross:
                        return "CROSS JOIN";
                    case SqlJoinType.Full:
                        return "FULL OUTER JOIN";
                    default:
                        throw new NotSupportedException(String.Format("Unsupported join '{0}'.", type));
                }
            }

            private static string GetString(UnaryOperation type)
            {
                switch (type)
                {
                    case UnaryOperation.Not:
                        return "NOT";
                    case UnaryOperation.Minus:
                        return "-";
                    default:
                        throw new NotSupportedException(String.Format("Unsupported unary operation '{0}'.", type));
                }
            }

            private static string GetString(BinaryOperation type)
            {
                switch (type)
                {
                    // Logical
                    case BinaryOperation.And:
                        return "AND";
                    case BinaryOperation.Or:
                        return "OR";
                    // Algebraic
                    case BinaryOperation.Divide:
                        return "/";
                    case BinaryOperation.Minus:
                        return "-";
                    case BinaryOperation.Multiply:
                        return "*";
                    case BinaryOperation.Modulus:
                        return "%";
                    case BinaryOperation.Plus:
                        return "+";
                    // Relational
                    case BinaryOperation.Equals:
                        return "=";
                    case BinaryOperation.NotEquals:
                        return "!=";
                    case BinaryOperation.GreaterThan:
                        return ">";
                    case BinaryOperation.GreaterThanOrEquals:
                        return ">=";
                    case BinaryOperation.LessThan:
                        return "<";
                    case BinaryOperation.LessThanOrEquals:
                        return "<=";
                    case BinaryOperation.Concat:
                        return "||";
                    default:
                        throw new NotSupportedException(String.Format("Unsupported binary operation '{0}'.", type));
                }
            }

            /// <summary>
            /// Unlike the other overloads, an unmapped data type falls back to NONE instead of
            /// throwing.
            /// </summary>
            private static string GetString(SqlDataType type)
            {
                switch (type)
                {
                    case SqlDataType.Binary:
                        return "BLOB";
                    case SqlDataType.Boolean:
                        return "BOOLEAN";
                    case SqlDataType.Byte:
                        return "TINYINT";
                    case SqlDataType.DateTime:
                        return "DATETIME";
                    case SqlDataType.Decimal:
                        return "NUMERIC";
                    case SqlDataType.Double:
                        return "DOUBLE";
                    case SqlDataType.Guid:
                        return "GUID";
                    case SqlDataType.Single:
                        return "REAL";
                    case SqlDataType.Int16:
                        return "SMALLINT";
                    case SqlDataType.Int32:
                        return "INT";
                    case SqlDataType.Int64:
                        return "BIGINT";
                    case SqlDataType.String:
                        return "TEXT";
                    case SqlDataType.Time:
                        return "TIME";
                    case SqlDataType.Date:
                        return "DATE";
                    case SqlDataType.Unknown:
                    default:
                        return "NONE";
                }
            }

            /// <summary>
            /// Only a column paired with a constant, in that order, yields a nonzero kind: 1 for a
            /// DateTime constant and 2 for a Date constant. Any other pair yields 0, so callers
            /// swap the arguments to cover the constant-first order.
            /// </summary>
            private static int GetConvertKind(SqlNode arg1, SqlNode arg2)
            {
                if (arg1.Type == SqlNodeType.Column && arg2.Type == SqlNodeType.Constant)
                {
                    SqlConstant constant = (SqlConstant)arg2;
                    if (constant.ValueType == SqlDataType.DateTime)
                        return 1;
                    else if (constant.ValueType == SqlDataType.Date)
                        return 2;
                    else
                        return 0;
                }
                return 0;
            }

            /// <summary>
            /// "*" is passed through unchanged so that SELECT * and t.* are not quoted as
            /// identifiers; every other name goes to SQLiteUtils.QuoteIfNeed.
            /// </summary>
            private static string QuoteNameIfNeed(string name)
            {
                if (name == "*")
                    return name;
                return SQLiteUtils.QuoteIfNeed(name);
            }
            #endregion
        }
    }
}
