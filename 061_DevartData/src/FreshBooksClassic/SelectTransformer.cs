/*
 * Checks whether a parsed SELECT can be sent to FreshBooks as-is and rebuilds a reduced copy of
 * it, or returns null when it cannot. The Rewriter walks the tree. Any node it does not accept
 * yields null, and the null propagates up through VisitBinary and VisitSelect. In partial mode a
 * failed rewrite is retried once with the WHERE removed, so at least the table and columns can be
 * fetched.
 */
using System;

using Devart.Data.Expressions;

namespace Devart.Data.FreshBooksClassic
{
    internal static class SelectTransformer
    {
        /// <summary>
        /// When partial is false the result is either the full rewrite or null. When partial is
        /// true, only a plain table source is tried; it gets at most two attempts, with the WHERE
        /// and then without.
        /// </summary>
        internal static SqlSelect Transform(FreshBooksMetadata metadata, SqlSelect select, bool partial)
        {
            if (!partial)
                using (Rewriter rewriter = new Rewriter(metadata))
                {
                    return (SqlSelect)select.Accept(rewriter);
                }
            else
            {
                if (select.From.Type != SqlNodeType.Table)
                    return null;

                // The WHERE is cleared on this clone, not on the select passed in.
                SqlSelect clonedSelect = (SqlSelect)select.Clone();
                using (Rewriter rewriter = new Rewriter(metadata))
                {
                    while (true)
                    {
                        SqlSelect result = (SqlSelect)clonedSelect.Accept(rewriter);
                        if (result != null)
                            return result;

                        if (clonedSelect.Where != null)
                        {
                            clonedSelect.Where = null;
                            // Clears the object and inWhere state left by the failed attempt, so
                            // the retry starts fresh.
                            rewriter.Reset();
                        }
                        else
                            break;
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Copies only the supported subset of a SELECT; every override returning null marks a
        /// construct FreshBooks filtering cannot express.
        /// </summary>
        private sealed class Rewriter : SqlRewriter
        {
            private FreshBooksMetadata metadata;
            private FreshBooksMetadataObject mdObject;
            private bool inWhere = false;

            internal Rewriter(FreshBooksMetadata metadata)
            {
                this.metadata = metadata;
            }

            public override void Dispose()
            {
                metadata = null;
                mdObject = null;
            }

            internal void Reset()
            {
                mdObject = null;
                inWhere = false;
            }

            /// <summary>
            /// Rejects grouping, HAVING, DISTINCT, scoped selects, ORDER BY, LIMIT and empty column
            /// lists. The table is visited before the columns because mdObject must be set before
            /// VisitColumn checks filterability.
            /// </summary>
            internal override SqlNode VisitSelect(SqlSelect statement)
            {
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

                result.From = Visit(statement.From) as SqlTable;
                if (result.From == null)
                    return null;

                mdObject = (FreshBooksMetadataObject)metadata.GetObject(((SqlTable)result.From).Name);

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
                    // inWhere makes VisitColumn reject columns whose field is not Filterable,
                    // while the same columns are accepted in the select list.
                    inWhere = true;
                    result.Where = Visit(statement.Where);
                    inWhere = false;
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

                return base.VisitTable(expr);
            }

            /// <summary>
            /// Returns a fresh column with the same name, alias, table, owner alias and type;
            /// expression columns are rejected.
            /// </summary>
            internal override SqlNode VisitColumn(SqlColumn expr)
            {
                if (inWhere && !mdObject.GetField(expr.Name).Filterable)
                    return null;

                if (expr.IsExpression)
                    return null;

                return new SqlColumn()
                {
                    Name = expr.Name,
                    Alias = expr.Alias,
                    TableName = expr.TableName,
                    OwnerAlias = expr.OwnerAlias,
                    ColumnType = expr.ColumnType
                };
            }

            /// <summary>
            /// Both sides are visited first, so a rejected column or sub-condition rejects the
            /// whole comparison. Only AND, column = constant or parameter, and &gt;= or &lt;= on a
            /// column named updated or date (any case) are kept. For example, Date &gt;= :from
            /// passes, while Amount &gt;= 10 or a = b returns null.
            /// </summary>
            internal override SqlNode VisitBinary(SqlBinary expr)
            {
                SqlNode left = Visit(expr.Left);
                SqlNode right = Visit(expr.Right);
                BinaryOperation op = expr.Operation;

                if (left == null || right == null)
                    return null;

                switch (op)
                {
                    case BinaryOperation.And:
                        break;
                    case BinaryOperation.Equals:
                        if (left.Type != SqlNodeType.Column || right.Type != SqlNodeType.Constant && right.Type != SqlNodeType.Parameter)
                            return null;
                        break;
                    case BinaryOperation.GreaterThanOrEquals:
                        if (left.Type != SqlNodeType.Column || right.Type != SqlNodeType.Constant && right.Type != SqlNodeType.Parameter)
                            return null;

                        if (((SqlColumn)expr.Left).Name.ToLower() != "updated" &&
                            ((SqlColumn)expr.Left).Name.ToLower() != "date"
                            )
                            return null;
                        break;
                    case BinaryOperation.LessThanOrEquals:
                        if (left.Type != SqlNodeType.Column || right.Type != SqlNodeType.Constant && right.Type != SqlNodeType.Parameter)
                            return null;

                        if (((SqlColumn)expr.Left).Name.ToLower() != "updated" &&
                            ((SqlColumn)expr.Left).Name.ToLower() != "date"
                            )
                            return null;
                        break;
                    default:
                        return null;
                }

                return new SqlBinary()
                {
                    Operation = op,
                    Left = left,
                    Right = right,
                };
            }

            /// <summary>
            /// LIKE, IN, unary, BETWEEN, joins, unions, CASE, EXISTS and functions have no
            /// FreshBooks filter form, so each makes the enclosing select unsupported.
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
