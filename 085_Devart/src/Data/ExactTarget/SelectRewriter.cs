/*
 * Translates a parsed SELECT into a reduced copy that holds only what a remote filter can express,
 * or into null when any part cannot be expressed. TableRewriter visits the tree bottom-up, and
 * each Visit override either builds a fresh node or returns null. A null from any child propagates
 * up through VisitSelect to the caller. VisitSelect sets the table field from the FROM name before
 * it visits columns and conditions, because the comparison, BETWEEN, IN and null-test visitors
 * look up column metadata through it.
 */
using System.Collections.Generic;
using Devart.Data.Expressions;

namespace Devart.Data.ExactTarget
{
    static class SelectRewriter
    {
        /// <summary>
        /// The rewriter is disposed after a single use, and the cast passes a null result through
        /// unchanged.
        /// </summary>
        internal static SqlSelect Rewrite(IColumnCollection context, SqlSelect statement)
        {
            using (TableRewriter processor = new TableRewriter(context))
            {
                return (SqlSelect)statement.Accept(processor);
            }
        }

        private sealed class TableRewriter : SqlRewriter
        {
            /// <summary>
            /// Source of the table's column lookup, queried by table name in VisitSelect.
            /// </summary>
            IColumnCollection context;
            /// <summary>
            /// Metadata of the table in FROM. It stays null until VisitSelect runs, so the visitor
            /// methods that read it depend on that order.
            /// </summary>
            ISchemaProvider table;

            internal TableRewriter(IColumnCollection context)
            {
                this.context = context;
            }

            /// <summary>
            /// Forgets the table lookup; VisitSelect must set it again before the next metadata
            /// lookup.
            /// </summary>
            internal void ClearTableMap()
            {
                this.table = null;
            }

            /// <summary>
            /// Clears both references once the using block in Rewrite ends.
            /// </summary>
            public override void Dispose()
            {
                this.context = null;
                this.table = null;
            }

            #region Expression Nodes
            internal override SqlNode VisitSelect(SqlSelect statement)
            {
                // DISTINCT, HAVING, GROUP BY and ORDER BY are not carried over; any of them makes
                // the whole rewrite return null.
                if (statement.IsDistinct)
                    return null;
                if (statement.Having != null)
                    return null;
                if (statement.HasGroupBy)
                    return null;
                if (statement.HasOrderBy)
                    return null;

                SqlSelect select = new SqlSelect();
                // A join, a union or anything that is not a plain table visits to null, which
                // leaves only single-table queries.
                select.From = Visit(statement.From) as SqlTable;
                if (select.From == null)
                    return null;
                // Set before columns and WHERE are visited, since their visitors look up column
                // metadata here.
                this.table = this.context.GetColumn(((SqlTable)select.From).Name);

                // Each column is visited in order, and a single expression column rejects the
                // whole query.
                for (int i = 0; i < statement.Columns.Count; i++)
                {
                    SqlColumn column = statement.Columns[i];
                    column = Visit(column) as SqlColumn;
                    if (column == null)
                        return null;
                    select.AddColumn(column);
                }

                if (statement.Where != null)
                {
                    select.Where = Visit(statement.Where);
                    if (select.Where == null)
                        return null;
                }

                // A LIMIT is kept only without an offset: LIMIT 10 is copied, while LIMIT 10
                // OFFSET 20 rejects the query.
                if (statement.Limit != null)
                {
                    if (statement.Limit.Offset != null)
                        return null;

                    SqlLimit limit = Visit(statement.Limit) as SqlLimit;
                    if (limit == null)
                        return null;
                    select.Limit = limit;
                }

                return select;
            }

            internal override SqlNode VisitJoin(SqlJoin expr)
            {
                return null;
            }

            internal override SqlNode VisitTable(SqlTable expr)
            {
                // Only a plain table node passes; the copy keeps Name and Alias but not
                // CustomQuery.
                if (expr.Type != SqlNodeType.Table)
                    return null;

                SqlTable table = new SqlTable();
                table.Name = expr.Name;
                table.Alias = expr.Alias;
                return table;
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
                // Expression columns are rejected; plain ones are handed to the base rewriter.
                if (expr.IsExpression)
                    return null;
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

            /// <summary>
            /// Constants are copied by value and type into a new node rather than shared with the
            /// source tree.
            /// </summary>
            internal override SqlNode VisitConstant(SqlConstant expr)
            {
                SqlConstant constant = new SqlConstant();
                constant.Value = expr.Value;
                constant.ValueType = expr.ValueType;
                return constant;
            }

            internal override SqlNode VisitNull(SqlNull expr)
            {
                return (SqlNull)expr.Clone();
            }

            internal override SqlNode VisitBinary(SqlBinary expr)
            {
                // Arithmetic operators are rejected outright; the remaining operators are judged
                // by the node types of their two sides.
                if (expr.IsArithmetic)
                    return null;

                SqlNodeType leftType = expr.Left.Type;
                SqlNodeType rightType = expr.Right.Type;

                SqlNode left, right;
                BinaryOperation operation = expr.Operation;
                // Three shapes are accepted. The first is two predicates joined by a
                // non-arithmetic operator, each rewritten in turn. The second is a column compared
                // to a constant, null or parameter, and the third is the same comparison with the
                // sides swapped. Column against column and every other pairing return null.
                switch (leftType)
                {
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
                                {
                                    // Both sides must rewrite, and a LIKE on either side always
                                    // yields null. So a = 1 combined with b LIKE 'x%' is rejected
                                    // as a whole.
                                    left = (SqlNode)Visit(expr.Left);
                                    right = (SqlNode)Visit(expr.Right);
                                    if (left != null && right != null)
                                        break;
                                    return null;
                                }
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
                                {
                                    SqlColumn column = (SqlColumn)expr.Left;
                                    // The column must be filterable. A case-insensitive column
                                    // refuses the four ordering comparisons, so equality on it
                                    // passes while col > 'm' does not.
                                    ColumnMetadata tableColumn = (ColumnMetadata)this.table.GetTable(column.Name);
                                    if (!tableColumn.Filterable)
                                        return null;
                                    if (tableColumn.NativeType == 6 && expr.Operation == BinaryOperation.Equals)
                                        return null;
                                    if (((ExactTargetColumn)tableColumn).CaseInsensitive)
                                        if (expr.Operation == BinaryOperation.GreaterThan ||
                                            expr.Operation == BinaryOperation.GreaterThanOrEquals ||
                                            expr.Operation == BinaryOperation.LessThan ||
                                            expr.Operation == BinaryOperation.LessThanOrEquals)
                                            return null;
                                    left = (SqlNode)Visit(expr.Left);
                                    if (left == null)
                                        return null;
                                    right = (SqlNode)Visit(expr.Right);
                                    if (right != null)
                                        break;
                                    return null;
                                }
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
                                {
                                    // A constant-on-the-left comparison is normalized so the
                                    // column comes first, and the operator is mirrored.
                                    // For example, 5 < col becomes col > 5.
                                    operation = Mirror(operation);
                                    // The column side is visited as the left operand, so the
                                    // rebuilt node always has the column on the left.
                                    left = (SqlNode)Visit(expr.Right);
                                    if (left == null)
                                        return null;
                                    right = (SqlNode)Visit(expr.Left);
                                    if (right != null)
                                        break;
                                    return null;
                                }
                            default:
                                return null;
                        }
                        break;
                    default:
                        return null;
                }

                SqlBinary res = new SqlBinary();
                res.Operation = operation;
                res.Left = left;
                res.Right = right;
                return res;
            }

            /// <summary>
            /// Only the four ordering comparisons swap direction; every other operator is returned
            /// unchanged.
            /// </summary>
            private static BinaryOperation Mirror(BinaryOperation operation)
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
                // Only IS NULL and IS NOT NULL on a filterable column are pushed down; other
                // unary operations fall to the null return.
                switch (expr.Operation)
                {
                    case UnaryOperation.IsNotNull:
                    case UnaryOperation.IsNull:
                        if (expr.Argument.Type != SqlNodeType.Column)
                            return null;
                        ColumnMetadata tableColumn = (ColumnMetadata)this.table.GetTable(((SqlColumn)expr.Argument).Name);
                        if (!tableColumn.Filterable)
                            return null;
                        SqlNode argument = (SqlNode)Visit(expr.Argument);
                        if (argument == null)
                            return null;
                        SqlUnary res = new SqlUnary();
                        res.Argument = argument;
                        res.Operation = expr.Operation;
                        return res;
                    default:
                        break;
                }
                return null;
            }

            internal override SqlNode VisitLike(SqlLike expr)
            {
                return null;
            }

            internal override SqlNode VisitBetween(SqlBetween expr)
            {
                // BETWEEN passes only on a filterable plain column, and its bounds are rewritten
                // by the same rules. So col BETWEEN 1 AND 5 is kept, while a bound with arithmetic
                // is rejected.
                if (expr.Argument.Type != SqlNodeType.Column)
                    return null;
                ColumnMetadata tableColumn = (ColumnMetadata)this.table.GetTable(((SqlColumn)expr.Argument).Name);
                if (!tableColumn.Filterable)
                    return null;

                SqlNode argument = (SqlNode)Visit(expr.Argument);
                if (argument == null)
                    return null;

                SqlNode begin = (SqlNode)Visit(expr.Begin);
                if (begin == null)
                    return null;

                SqlNode end = (SqlNode)Visit(expr.End);
                if (end == null)
                    return null;

                return new SqlBetween(argument, begin, end);
            }

            internal override SqlNode VisitIn(SqlIn expr)
            {
                // Subqueries, empty lists and a missing argument are rejected before any metadata
                // is read.
                if (expr.IsSubquery ||
                    expr.Expressions == null ||
                    expr.Expressions.Count == 0 ||
                    expr.Argument == null)
                    return null;

                // The argument must rewrite to a plain column; anything else returns null.
                SqlColumn sqlColumn = Visit(expr.Argument) as SqlColumn;
                if (sqlColumn == null)
                    return null;

                ColumnMetadata tableColumn = (ColumnMetadata)this.table.GetTable(sqlColumn.Name);
                if (!tableColumn.Filterable)
                    return null;

                SqlNode node;

                // A one-item list becomes an equality, so col IN (5) is returned as col = 5. This
                // path is taken before the multi-value checks below.
                if (expr.Expressions.Count == 1)
                {
                    node = (SqlNode)Visit(expr.Expressions[0]);
                    if (node == null)
                        return null;

                    return new SqlBinary(BinaryOperation.Equals, sqlColumn, node);
                }

                // Lists of two or more values are refused for MultiEnum or Encoded columns.
                // Otherwise each item is rewritten, and one failure rejects the whole IN.
                if (tableColumn.MultiEnum || ((ExactTargetColumn)tableColumn).Encoded)
                    return null;

                List<SqlNode> expressions = new List<SqlNode>(expr.Expressions.Count);
                foreach (SqlNode item in expr.Expressions)
                {
                    node = (SqlNode)Visit(item);
                    if (node == null)
                        return null;
                    expressions.Add(node);
                }
                
                return new SqlIn(sqlColumn, expressions, null);
            }            
            #endregion
        }
    }
}
