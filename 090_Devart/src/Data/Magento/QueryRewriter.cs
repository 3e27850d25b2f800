/*
 * Checks a parsed SELECT against a narrow accepted shape and returns a rebuilt copy when it fits,
 * or null when it doesn't. The nested rewriter returns null from a Visit method to reject a part,
 * and each caller passes that null upward, so one rejected node rejects the whole statement.
 * VisitSelect resolves the single source table and loads its metadata before visiting columns and
 * WHERE, because the condition handlers read it. Each filtered column is recorded, so a column may
 * be constrained only once, and only when the table metadata allows it.
 */
namespace Devart.Data.Magento
{
    using Devart.Data;
    using Devart.Data.Expressions;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal static class QueryRewriter
    {
        internal static SqlSelect Rewrite(IColumnCollection connection, SqlSelect expr)
        {
            // A new rewriter per call means the used-column list starts empty; a null from the
            // visit comes out of the cast as a null result.
            using (SelectRewriter rewriter = new SelectRewriter(connection))
                return (SqlSelect)expr.Accept(rewriter);
        }

        private sealed class SelectRewriter : SqlRewriter
        {
            /// <summary>
            /// Per-statement state: _metadata is set by VisitSelect and read by every condition
            /// handler, and _alreadyUsedColumns holds the metadata names of columns already
            /// constrained in WHERE.
            /// </summary>
            private IColumnCollection Connection;
            private MagentoTable _metadata;
            private List<string> _alreadyUsedColumns;
            /// <summary>
            /// Set to true only while the argument of a NOT is being visited.
            /// </summary>
            private bool isIn;

            internal SelectRewriter(IColumnCollection connection)
            {
                this.Connection = connection;
                _alreadyUsedColumns = new List<string>();
                isIn = false;
            }

            /// <summary>
            /// Clears all per-statement state so the instance can take another statement.
            /// </summary>
            internal void Reset()
            {
                _metadata = null;
                isIn = false;
                _alreadyUsedColumns.Clear();
            }

            public override void Dispose()
            {
                this.Connection = null;
                _metadata = null;
                _alreadyUsedColumns.Clear();
                _alreadyUsedColumns = null;
            }

            /// <summary>
            /// DISTINCT, LIMIT, HAVING, GROUP BY and ORDER BY are each rejected before anything is
            /// built.
            /// </summary>
            internal override SqlNode VisitSelect(SqlSelect statement)
            {
                if (statement.IsDistinct) return null;
                if (statement.Limit != null) return null;
                if (statement.Having != null) return null;
                if (statement.HasGroupBy) return null;
                if (statement.HasOrderBy) return null;

                SqlSelect result = new SqlSelect();
                // The as cast turns any result other than a plain table into null, which rejects
                // the statement.
                result.From = Visit(statement.From) as SqlTable;
                if (result.From == null) return null;
                // _metadata has to be set here, before columns and WHERE, because VisitBinary,
                // VisitUnary, VisitLike and VisitIn all read it; it is found by table name and
                // cast to MagentoTable.
                _metadata = (MagentoTable)this.Connection.GetColumn(((SqlTable)result.From).Name);

                // Only From, the columns and Where reach the result; the source's alias and other
                // settings are not carried over.
                for (int i = 0; i < statement.Columns.Count; i++)
                {
                    SqlColumn column = statement.Columns[i];

                    column = Visit(column) as SqlColumn;
                    if (column == null) return null;

                    result.AddColumn(column);
                }

                if (statement.Where != null)
                {
                    // A WHERE clause is accepted only when the table metadata is Searchable.
                    if (!_metadata.Searchable) return null;

                    result.Where = Visit(statement.Where);
                    if (result.Where == null) return null;
                }
                
                return result;
            }

            /// <summary>
            /// Joins, unions, CASE, EXISTS, aggregates, LIMIT and BETWEEN have no accepted form
            /// here and always return null.
            /// </summary>
            internal override SqlNode VisitJoin(SqlJoin expr)
            {
                return null;
            }

            internal override SqlNode VisitTable(SqlTable expr)
            {
                // A node reaching here with a Type other than Table is rejected; only Name and
                // Alias are copied, so CustomQuery is not carried over.
                if (expr.Type != SqlNodeType.Table) return null;

                SqlTable result = new SqlTable();

                result.Name = expr.Name;
                result.Alias = expr.Alias;

                return result;
            }

            internal override SqlNode VisitUnion(SqlUnion expr)
            {
                return null;
            }

            internal override SqlNode VisitCase(SqlCase expr)
            {
                return null;
            }

            internal override SqlNode VisitColumn(SqlColumn expr)
            {
                // Computed columns are rejected; a plain column is copied by the base method.
                if (expr.IsExpression) return null;

                return (SqlColumn)base.VisitColumn(expr);
            }

            internal override SqlNode VisitExists(SqlExists expr)
            {
                return null;
            }

            internal override SqlNode VisitAggregateFunction(SqlAggregateFunction expr)
            {
                return null;
            }

            internal override SqlNode VisitConstant(SqlConstant expr)
            {
                // Only Value and ValueType are copied; OriginalValue, which the base copies, is
                // left unset.
                SqlConstant result = new SqlConstant();

                result.Value = expr.Value;
                result.ValueType = expr.ValueType;
                return result;
            }

            internal override SqlNode VisitLimit(SqlLimit expr)
            {
                return null;
            }

            /// <summary>
            /// The null literal is cloned rather than built anew.
            /// </summary>
            internal override SqlNode VisitNull(SqlNull expr)
            {
                return (SqlNull)expr.Clone();
            }

            internal override SqlNode VisitBinary(SqlBinary expr)
            {
                // Arithmetic and OR are rejected, so a WHERE can only be an AND of simple
                // conditions. The left and right node types pick the path: two condition nodes, a
                // column against a constant, null or parameter, or that pairing reversed, which is
                // mirrored; any other pairing returns null.
                if (expr.IsArithmetic || expr.Operation == BinaryOperation.Or) return null;

                SqlNodeType leftType = expr.Left.Type;
                SqlNodeType rightType = expr.Right.Type;

                SqlColumn column;
                SqlNode left, right;
                switch (leftType)
                {
                    // Both sides must be condition nodes, for example a = 1 AND b LIKE 'x%'; each
                    // side is visited under the same rules, and null from either side rejects the
                    // whole condition.
                    case SqlNodeType.Binary:
                    case SqlNodeType.Unary:
                    case SqlNodeType.Like:
                    case SqlNodeType.In:
                        switch (rightType)
                        {
                            case SqlNodeType.Binary:
                            case SqlNodeType.Unary:
                            case SqlNodeType.Like:
                            case SqlNodeType.In:
                                left = Visit(expr.Left);
                                right = Visit(expr.Right);
                                if (left != null && right != null)
                                    break;
                                return null;
                            default:
                                return null;
                        }
                        break;
                    case SqlNodeType.Column:
                        switch (rightType)
                        {
                            case SqlNodeType.Constant:
                            case SqlNodeType.Null:
                            case SqlNodeType.Parameter:

                                // The column is looked up in the table metadata and recorded; a
                                // second condition on the same column, as in a = 1 AND a < 5,
                                // returns null here.
                                column = (SqlColumn)expr.Left;

                                EntityColumn metadata = (EntityColumn)_metadata.GetTable(column.Name);
                                if (!_alreadyUsedColumns.Contains(metadata.Name)) _alreadyUsedColumns.Add(metadata.Name);
                                else return null;

                                // Columns whose metadata reports a parent are rejected.
                                if (metadata.HasParent())
                                    return null;

                                // When an index list exists, a column missing from it is still
                                // allowed if it is in the unique list. Unique columns accept only
                                // Equals: with sku unique and not indexed, sku = 'x' passes and
                                // sku > 'x' returns null. Names compare case-insensitively; with
                                // no index list only the unique-column rule applies.
                                if (_metadata.IndexColumns != null && !_metadata.IndexColumns.Any(name =>
                                    string.Equals(name, column.Name, StringComparison.InvariantCultureIgnoreCase)))
                                {
                                    if (_metadata.UniqueColumns == null || !_metadata.UniqueColumns.Any(name =>
                                        string.Equals(name, column.Name, StringComparison.InvariantCultureIgnoreCase)))
                                        return null;
                                }
                                if (_metadata.UniqueColumns != null && _metadata.UniqueColumns.Any(name =>
                                    string.Equals(name, column.Name, StringComparison.InvariantCultureIgnoreCase)) && expr.Operation != BinaryOperation.Equals)
                                    return null;

                                left = Visit(expr.Left);
                                if (left == null) return null;
                                right = Visit(expr.Right);
                                if (right == null) return null;
                                break;
                            default:
                                return null;
                        }
                        break;
                    case SqlNodeType.Constant:
                    case SqlNodeType.Parameter:
                    case SqlNodeType.Null:
                        switch (rightType)
                        {
                            case SqlNodeType.Column:
                                // The condition is turned round so the column ends up on the
                                // left (5 < col becomes col > 5), and is checked as the column's
                                // own condition.
                                SqlBinary mirrored = new SqlBinary();
                                mirrored.Operation = MirrorOperation(expr.Operation);
                                mirrored.Left = expr.Right;
                                mirrored.Right = expr.Left;
                                // The mirrored node has the column on the left, so this recursion
                                // takes the Column branch and runs all of its checks.
                                return VisitBinary(mirrored);
                            default:
                                return null;
                        }
                        break;
                    default:
                        return null;
                };

                // Reached only from the two branches that break out of the switch, with left and
                // right both set.
                SqlBinary result = new SqlBinary();

                result.Operation = expr.Operation;
                result.Left = left;
                result.Right = right;

                return result;
            }

            /// <summary>
            /// Flips the direction of the four ordering comparisons; every other operation is
            /// returned unchanged.
            /// </summary>
            private static BinaryOperation MirrorOperation(BinaryOperation operation)
            {
                switch (operation)
                {
                    case BinaryOperation.GreaterThan: return BinaryOperation.LessThan;
                    case BinaryOperation.GreaterThanOrEquals: return BinaryOperation.LessThanOrEquals;
                    case BinaryOperation.LessThan: return BinaryOperation.GreaterThan;
                    case BinaryOperation.LessThanOrEquals: return BinaryOperation.GreaterThanOrEquals;
                    default: return operation;
                }
            }

            internal override SqlNode VisitUnary(SqlUnary expr)
            {
                SqlNode arg = null;
                // NOT is accepted only over LIKE or IN, whose own handlers do the column checks;
                // NOT over anything else returns null. Other operations fall through to the column
                // check below.
                switch (expr.Operation)
                {
                    case UnaryOperation.Not:
                        switch (expr.Argument.Type)
                        {
                            case SqlNodeType.Like:
                            case SqlNodeType.In:
                                isIn = true;
                                arg = Visit(expr.Argument);
                                isIn = false;
                                break;
                            default:
                                return null;
                        }
                        break;
                };

                // A non-NOT operation on a column goes through the same used-once, no-parent and
                // index checks as a comparison, but with no unique-column exception; any other
                // argument leaves arg null and is rejected.
                if (expr.Argument.Type == SqlNodeType.Column)
                {
                    EntityColumn metadata = (EntityColumn)_metadata.GetTable(((SqlColumn)expr.Argument).Name);
                    if (!_alreadyUsedColumns.Contains(metadata.Name)) _alreadyUsedColumns.Add(metadata.Name);
                    else return null;

                    if (metadata.HasParent())
                        return null;

                    if (_metadata.IndexColumns != null && !_metadata.IndexColumns.Any(name =>
                        string.Equals(name, ((SqlColumn)expr.Argument).Name, StringComparison.InvariantCultureIgnoreCase)))
                        return null;

                    arg = Visit(expr.Argument);

                }

                if (arg == null) return null;

                SqlUnary result = new SqlUnary();

                result.Argument = arg;
                result.Operation = expr.Operation;
                return result;
            }

            internal override SqlNode VisitLike(SqlLike expr)
            {
                // Only column LIKE constant without ESCAPE is accepted, and the column then passes
                // the same used-once, no-parent and index checks.
                if (expr.Escape != null)
                    return null;

                if (expr.Argument.Type != SqlNodeType.Column)
                    return null;

                if (expr.Pattern.Type != SqlNodeType.Constant)
                    return null;

                EntityColumn metadata = (EntityColumn)_metadata.GetTable(((SqlColumn)expr.Argument).Name);
                if (!_alreadyUsedColumns.Contains(metadata.Name)) _alreadyUsedColumns.Add(metadata.Name);
                else return null;

                if (metadata.HasParent())
                    return null;

                if (_metadata.IndexColumns != null && !_metadata.IndexColumns.Any(name =>
                    string.Equals(name, ((SqlColumn)expr.Argument).Name, StringComparison.InvariantCultureIgnoreCase)))
                    return null;

                SqlColumn left = Visit(expr.Argument) as SqlColumn;
                if (left == null || left.IsExpression) return null;
                SqlNode right = Visit(expr.Pattern);
                if (right == null) return null;

                // The returned copy has no Escape, which was required to be null on entry.
                SqlLike result = new SqlLike();
                result.Argument = left;
                result.Pattern = right;
                return result;
            }

            internal override SqlNode VisitIn(SqlIn expr)
            {
                // A subquery IN, an empty or missing list, and any argument other than a column
                // are all rejected.
                if (expr.IsSubquery)
                    return null;

                if (expr.Expressions == null || expr.Expressions.Count == 0 || expr.Argument == null || expr.Argument.Type != SqlNodeType.Column)
                    return null;

                EntityColumn metadata = (EntityColumn)_metadata.GetTable(((SqlColumn)expr.Argument).Name);
                if (!_alreadyUsedColumns.Contains(metadata.Name)) _alreadyUsedColumns.Add(metadata.Name);
                else return null;

                if (metadata.HasParent())
                    return null;

                if (_metadata.IndexColumns != null && !_metadata.IndexColumns.Any(name =>
                    string.Equals(name, ((SqlColumn)expr.Argument).Name, StringComparison.InvariantCultureIgnoreCase)))
                    return null;

                SqlColumn left = Visit(expr.Argument) as SqlColumn;
                if (left == null) return null;

                // Every list item is visited, and a single null result, such as a CASE among the
                // values, rejects the whole IN.
                List<SqlNode> right = new List<SqlNode>(expr.Expressions.Count);
                foreach (SqlNode n in expr.Expressions)
                {
                    SqlNode node = Visit(n);
                    if (node == null) return null;

                    right.Add((SqlNode)node);
                }

                // The result is always a list IN with no subquery.
                return new SqlIn((SqlNode)left, right, (SqlNode)null);
            }

            internal override SqlNode VisitBetween(SqlBetween expr)
            {
                return null;
            }
        }
    }
}
