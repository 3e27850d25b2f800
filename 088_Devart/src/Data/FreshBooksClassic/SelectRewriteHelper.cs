/*
 * Tries to reduce a SQL SELECT to the narrow form the service can answer directly: one plain
 * table, plain columns, and a WHERE built only from equality tests and AND, plus >= and <= on the
 * columns "updated" or "date". SelectRewriter walks the tree and returns null as soon as any node
 * falls outside that form, and the null travels up to the caller. RewriteSelectWithFallback runs
 * this walk and, for irreducible statements over a single table, retries once without the WHERE
 * clause before giving up.
 */
namespace Devart.Data.FreshBooksClassic
{
    using System;

    using Devart.Data.Expressions;

    internal static class SelectRewriteHelper
    {
        internal static SqlSelect RewriteSelectWithFallback(FreshBooksModel options, SqlSelect statement, bool irreducible)
        {
            // Reducible statements get exactly one attempt; its result, possibly null, is returned
            // with no fallback.
            if (!irreducible)
            {
                using (SelectRewriter sqlTableFilterRewriter = new SelectRewriter(options))
                {
                    return (SqlSelect)statement.Accept(sqlTableFilterRewriter);
                }
            }
    
            // The fallback applies only when FROM is a plain table; joins, subqueries and other
            // sources return null.
            if (statement.From.Type == SqlNodeType.Table)
            {
                // Works on a clone so that clearing Where below leaves the caller's statement
                // unchanged.
                SqlSelect selectStatement = (SqlSelect)statement.Clone();

                using (SelectRewriter sqlTableFilterRewriter = new SelectRewriter(options))
                {
                    // At most two passes: with Where present, and if that fails, again with Where
                    // set to null; a failure with no Where breaks out and returns null.
                    while (true)
                    {
                        SqlSelect result = (SqlSelect)selectStatement.Accept(sqlTableFilterRewriter);

                        if (result != null)
                            return result;

                        if (selectStatement.Where == null)
                            break;

                        selectStatement.Where = null;
                        // Clears the table and filter flag from the failed pass so the retry
                        // starts like a fresh visitor.
                        sqlTableFilterRewriter.ResetState();
                    }
                }
            }

            return null;
        }

        private sealed class SelectRewriter : SqlRewriter
        {
            private FreshBooksModel options;
            private XmlTableInfo table;
            /// <summary>
            /// True only while the WHERE subtree is being visited, so VisitColumn applies the
            /// Filterable check to filter columns and not to the select list.
            /// </summary>
            private bool inFilter;

            internal SelectRewriter(FreshBooksModel options)
            {
                this.options = options;
            }

            public override void Dispose()
            {
                options = null;
                this.table = null;
            }

            internal void ResetState()
            {
                this.table = null;
                this.inFilter = false;
            }

            internal override SqlNode VisitSelect(SqlSelect statement)
            {
                // Grouping, HAVING, DISTINCT, scoped queries and ORDER BY all make the statement
                // unrewritable; so do an empty column list and, checked further down, a LIMIT.
                if (statement.Columns == null || statement.Columns.Count < 1)
                    return null;
                if (statement.GroupBy != null)
                    return null;
                if (statement.Having != null)
                    return null;
                if (statement.IsDistinct)
                    return null;
                if (statement.Scoped)
                    return null;
                if (statement.OrderBy != null && statement.OrderBy.Count > 0)
                    return null;

                SqlSelect result = new SqlSelect();
                // VisitTable returns null for a defining query, and the cast also yields null for
                // any non-table source.
                result.From = Visit(statement.From) as SqlTable;
                if (result.From == null)
                    return null;

                // Table metadata is looked up from the model by the table name and later used by
                // VisitColumn to decide which columns may be filtered.
                this.table = (XmlTableInfo)options.GetColumn(((SqlTable)result.From).Name);

                for (int i = 0; i < statement.Columns.Count; i++)
                {
                    SqlColumn column = statement.Columns[i];

                    column = Visit(column) as SqlColumn;
                    if (column == null)
                        return null;

                    result.AddColumn(column);
                }

                if (statement.Where != null)
                {
                    inFilter = true;
                    // Any unsupported node inside the filter makes the whole WHERE null, which
                    // rejects the select.
                    result.Where = Visit(statement.Where);
                    inFilter = false;

                    if (result.Where == null)
                        return null;
                }

                if (statement.Limit != null)
                    return null;

                return result;
            }

            internal override SqlNode VisitTable(SqlTable expr)
            {
                if (expr.IsDefiningQuery)
                    return null;
                else
                    return base.VisitTable(expr);
            }

            internal override SqlNode VisitColumn(SqlColumn expr)
            {
                // Inside a WHERE, a column whose metadata is not Filterable rejects the filter;
                // for example, status = 'x' fails unless "status" is Filterable.
                if (inFilter && !table.GetTable(expr.Name).Filterable)
                    return null;
                // Computed columns cannot be passed to the service, so only plain column
                // references survive.
                if (expr.IsExpression)
                    return null;

                SqlColumn result = new SqlColumn();
                result.Name = expr.Name;
                result.Alias = expr.Alias;
                result.TableName = expr.TableName;
                result.OwnerAlias = expr.OwnerAlias;

                result.ColumnType = expr.ColumnType;

                return result;
            }

            internal override SqlNode VisitBinary(SqlBinary expr)
            {
                // Both sides are rewritten first, so filterability and nested AND terms are
                // checked before the operator rules below.
                SqlNode left = Visit(expr.Left);
                SqlNode right = Visit(expr.Right);
                BinaryOperation op = expr.Operation;

                if (left == null || right == null)
                    return null;

                switch (op)
                {
                    // Equality must have a column on the left and a constant or parameter on the
                    // right; a reversed form such as 5 = id is rejected.
                    case BinaryOperation.Equals:
                        if (left.Type != SqlNodeType.Column)
                            return null;
                        if (right.Type != SqlNodeType.Constant && right.Type != SqlNodeType.Parameter)
                            return null;
                        break;
                    case BinaryOperation.GreaterThanOrEquals:
                    case BinaryOperation.LessThanOrEquals:
                        if (left.Type != SqlNodeType.Column)
                            return null;
                        if (right.Type != SqlNodeType.Constant && right.Type != SqlNodeType.Parameter)
                            return null;
                        // Range comparisons are allowed only on "updated" or "date", compared
                        // without regard to case; for example, amount >= 10 is rejected.
                        if (((SqlColumn)expr.Left).Name.ToLower() != "updated"
                              && ((SqlColumn)expr.Left).Name.ToLower() != "date")
                            return null;
                        break;
                    // AND needs no extra test here because both operands were already rewritten
                    // successfully; OR and every other operator go to the default branch and are
                    // rejected.
                    case BinaryOperation.And:
                        break;
                    default:
                        return null;
                }

                SqlBinary result = new SqlBinary();
                result.Operation = op;
                result.Left = left;
                result.Right = right;

                return result;
            }

            /// <summary>
            /// Aggregates and the node kinds below (LIKE, IN, unary, BETWEEN, joins, unions, CASE,
            /// EXISTS, core functions) all return null, so any one of them anywhere makes the whole
            /// select unrewritable.
            /// </summary>
            internal override SqlNode VisitAggregateFunction(SqlAggregateFunction expr)
            {
                return null;
            }

            internal override SqlNode VisitLike(SqlLike expr)
            {
                return null;
            }

            internal override SqlNode VisitIn(SqlIn expr)
            {
                return null;
            }

            internal override SqlNode VisitUnary(SqlUnary expr)
            {
                return null;
            }

            internal override SqlNode VisitBetween(SqlBetween expr)
            {
                return null;
            }

            internal override SqlNode VisitJoin(SqlJoin expr)
            {
                return null;
            }

            internal override SqlNode VisitUnion(SqlUnion expr)
            {
                return null;
            }

            internal override SqlNode VisitCase(SqlCase expr)
            {
                return null;
            }

            internal override SqlNode VisitExists(SqlExists expr)
            {
                return null;
            }

            internal override SqlNode VisitCoreFunction(SqlCoreFunction expr)
            {
                return null;
            }
        }
    }

}
