/*
 * Decides whether a parsed SELECT can be executed by the API and, if so, builds a copy holding
 * only the supported parts; any unsupported construct makes the rewrite yield null. Rewrite runs a
 * SelectRewriter visitor that accepts a single plain table and plain columns. It also accepts a
 * WHERE made of AND-combined comparisons between searchable fields and constants or parameters,
 * one ORDER BY on a nullable field, and a constant LIMIT of at most 100 on read-only tables. While
 * visiting WHERE, it tracks the fields already filtered, so that each field is filtered once and a
 * primary-key filter combines only with fields in the table's field map.
 */
using Devart.Data.Expressions;
using System.Collections.Generic;
using System.Linq;

namespace Devart.Data.MailChimp
{
    internal static class QueryRewriter
    {
        /// <summary>
        /// A null from the visitor comes back as null and means the statement cannot be sent to the
        /// API as is; the rewriter is disposed after the single visit.
        /// </summary>
        internal static SqlSelect Rewrite(IColumnCollection schema, SqlSelect sqlSelect)
        {
            using (SelectRewriter rewriter = new SelectRewriter(schema))
            {
                return (SqlSelect)sqlSelect.Accept(rewriter);
            }
        }
        private sealed class SelectRewriter : SqlRewriter
        {
            private IColumnCollection schema;
            /// <summary>
            /// Fields already used in WHERE comparisons, in visit order.
            /// </summary>
            private List<ColumnMetadata> filtered;
            /// <summary>
            /// Fields allowed in the same WHERE as a primary-key filter; this list is filled from
            /// the table's field map only when a WHERE exists.
            /// </summary>
            private List<ColumnMetadata> okToFilter;
            /// <summary>
            /// Table info for the FROM table; set before columns and WHERE are visited, because
            /// VisitBinary and VisitOrderItem read it.
            /// </summary>
            private ApiTableInfo request;

            internal SelectRewriter(IColumnCollection schema)
            {
                this.schema = schema;
                this.filtered = new List<ColumnMetadata>();
                this.okToFilter = new List<ColumnMetadata>();
            }

            internal void Reset()
            {
                this.request = null;
                this.filtered.Clear();
                this.okToFilter.Clear();
            }

            /// <summary>
            /// Drops all references, so the instance cannot visit again after disposal.
            /// </summary>
            public override void Dispose()
            {
                this.schema = null;
                this.request = null;
                this.filtered = null;
                this.okToFilter = null;
            }

            internal override SqlNode VisitSelect(SqlSelect statement)
            {
                // DISTINCT, HAVING, GROUP BY, an empty column list and scoped statements all
                // reject the whole query.
                if (statement.IsDistinct)
                    return null;

                if (statement.Having != null)
                    return null;

                if (statement.HasGroupBy)
                    return null;

                if (statement.Columns == null || statement.Columns.Count < 1)
                    return null;

                if (statement.Scoped)
                    return null;

                SqlSelect select = new SqlSelect();

                // FROM is visited first because the table info looked up from its name is needed
                // by the column, WHERE and ORDER BY steps.
                select.From = this.Visit(statement.From) as SqlTable;
                if (select.From == null)
                    return null;

                this.request = (ApiTableInfo)this.schema.GetColumn(((SqlTable)select.From).Name);

                for (int i = 0; i < statement.Columns.Count; i++)
                {
                    SqlColumn column = statement.Columns[i];

                    column = this.Visit(column) as SqlColumn;
                    if (column == null)
                        return null;

                    select.AddColumn(column);
                }

                if (statement.Where != null)
                {
                    // The field map keys become the fields that may accompany a primary-key filter
                    // in this WHERE.
                    this.okToFilter.AddRange(this.request.BuildFieldMap().Keys.ToArray());

                    select.Where = this.Visit(statement.Where);
                    if (select.Where == null)
                        return null;
                }

                if (statement.OrderBy != null)
                {
                    // Only a single ORDER BY item is accepted, and only for tables without a
                    // ValueLabel.
                    if (statement.OrderBy.Count != 1 || !string.IsNullOrEmpty(this.request.ValueLabel))
                        return null;

                    OrderItem orderItem = statement.OrderBy[0];
                    SqlNode argument = this.Visit(orderItem);
                    if (argument == null)
                        return null;

                    select.AddOrderBy(argument, orderItem.Ascending);
                }

                if (statement.Limit != null)
                {
                    // LIMIT is accepted only on read-only tables that have no ValueLabel.
                    if (!this.request.IsReadOnly || !string.IsNullOrEmpty(this.request.ValueLabel))
                        return null;

                    select.Limit = this.Visit(statement.Limit) as SqlLimit;
                    if (select.Limit == null)
                        return null;
                }

                return select;
            }
            internal override SqlNode VisitJoin(SqlJoin expr)
            {
                return null;
            }
            /// <summary>
            /// Only plain table nodes pass; name and alias are copied into a fresh node.
            /// </summary>
            internal override SqlNode VisitTable(SqlTable expr)
            {
                SqlTable table;

                if (expr.Type != SqlNodeType.Table)
                    return null;

                table = new SqlTable();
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
            /// <summary>
            /// Computed column expressions are rejected; plain columns go through the base visitor.
            /// </summary>
            internal override SqlNode VisitColumn(SqlColumn expr)
            {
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
            /// Copies the constant's value and type into a new node.
            /// </summary>
            internal override SqlNode VisitConstant(SqlConstant expr)
            {
                SqlConstant result = new SqlConstant();
                result.Value = expr.Value;
                result.ValueType = expr.ValueType;
                return result;
            }
            internal override SqlNode VisitLimit(SqlLimit expr)
            {
                SqlLimit result = new SqlLimit();

                if (expr.Count != null)
                {
                    if (expr.Count.Type != SqlNodeType.Constant)
                        return null;

                    int limit;
                    // The count must be a constant whose text parses as an int no greater than
                    // 100: LIMIT 50 passes, while LIMIT 150 or a non-numeric value makes the query
                    // unsupported.
                    if (!int.TryParse(((SqlConstant)expr.Count).Value.ToString(), out limit) || limit > 100)
                        return null;

                    result.Count = this.Visit(expr.Count);
                    if (result.Count == null)
                        return null;
                }

                if (expr.Offset != null)
                {
                    // The offset only has to be a constant; no range is checked.
                    if (expr.Offset.Type != SqlNodeType.Constant)
                        return null;

                    result.Offset = this.Visit(expr.Offset);
                    if (result.Offset == null)
                        return null;
                }

                return result;
            }
            internal override SqlNode VisitNull(SqlNull expr)
            {
                return (SqlNull)expr.Clone();
            }

            /// <summary>
            /// Ordering is allowed only on a plain column whose field is nullable; an expression or
            /// non-nullable field rejects the query.
            /// </summary>
            internal override SqlNode VisitOrderItem(OrderItem node)
            {
                ApiFieldInfo field;
                if (node.Argument.Type != SqlNodeType.Column)
                    return null;

                SqlColumn sqlColumn = (SqlColumn)node.Argument;
                field = (ApiFieldInfo)this.request.GetTable(sqlColumn.Name);
                if (!field.IsNullable)
                    return null;

                return this.Visit(node.Argument);
            }
            internal override SqlNode VisitBinary(SqlBinary expr)
            {
                // Arithmetic and OR are rejected, so a WHERE can only combine comparisons with
                // AND.
                if (expr.IsArithmetic)
                    return null;

                if (expr.Operation == BinaryOperation.Or)
                    return null;

                SqlNodeType lType = expr.Left.Type;
                SqlNodeType rType = expr.Right.Type;
                SqlNode left, right;
                SqlBinary sqlBinary;

                switch (lType)
                {
                    // Both sides must be binary, as in (a = 1) AND (b = 2); mixing a comparison
                    // with a bare column or constant at the top level is rejected.
                    case SqlNodeType.Binary:
                        {
                            if (rType != SqlNodeType.Binary)
                                return null;

                            left = this.Visit(expr.Left);
                            right = this.Visit(expr.Right);
                            if (left == null || right == null)
                                return null;

                            break;
                        }
                    case SqlNodeType.Column:
                        {
                            // A column on the left must be compared, and only with a constant or a
                            // parameter.
                            if (!expr.IsComparison)
                                return null;

                            switch (rType)
                            {
                                case SqlNodeType.Constant:
                                case SqlNodeType.Parameter:
                                    {
                                        SqlColumn check = (SqlColumn)expr.Left;
                                        ApiFieldInfo param = (ApiFieldInfo)this.request.GetTable(check.Name);
                                        if (!param.IsSearchable)
                                            return null;

                                        // Only four operator-and-flag pairs pass: Equals with b,
                                        // GreaterThanOrEquals with c, GreaterThan with e, and
                                        // LessThanOrEquals with d. Any other operator, including
                                        // LessThan, is rejected.
                                        if ((expr.Operation != BinaryOperation.Equals || (param.SupportedFilterOperation & FilterOperation.b) != FilterOperation.b)
                                            && (expr.Operation != BinaryOperation.GreaterThanOrEquals || (param.SupportedFilterOperation & FilterOperation.c) != FilterOperation.c)
                                            && (expr.Operation != BinaryOperation.GreaterThan || (param.SupportedFilterOperation & FilterOperation.e) != FilterOperation.e)
                                            && (expr.Operation != BinaryOperation.LessThanOrEquals || (param.SupportedFilterOperation & FilterOperation.d) != FilterOperation.d))
                                            return null;

                                        // Each field may be filtered once, so x >= 1 AND x <= 5
                                        // fails on the second comparison.
                                        if (this.filtered.Contains(param))
                                            return null;

                                        // After a primary key has been filtered, every later field
                                        // must come from the field map.
                                        if (this.filtered.Any(IsPrimary) && !this.okToFilter.Contains(param))
                                            return null;

                                        // This covers the reverse order: a primary key filtered
                                        // after a field outside the field map is also rejected.
                                        if (param.IsPrimaryKey && this.filtered.Any(this.NotOkToFilter))
                                            return null;

                                        // The field is recorded before the operands are visited,
                                        // so the later checks in this WHERE see it.
                                        this.filtered.Add(param);

                                        left = this.Visit(expr.Left);
                                        if (left == null)
                                            return null;

                                        right = this.Visit(expr.Right);
                                        break;
                                    }
                                default:
                                    return null;
                            }
                            break;
                        }
                    // A comparison written as constant op column is checked as column op constant,
                    // with the operator mirrored (5 > x becomes x < 5).
                    case SqlNodeType.Constant:
                    case SqlNodeType.Parameter:
                        {
                            if (rType != SqlNodeType.Column)
                                return null;

                            return this.VisitBinary(new SqlBinary(MirrorOperation(expr.Operation), expr.Right, expr.Left));
                        }
                    default:
                        return null;
                }

                sqlBinary = new SqlBinary();
                sqlBinary.Operation = expr.Operation;
                sqlBinary.Left = left;
                sqlBinary.Right = right;
                return sqlBinary;
            }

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

            /// <summary>
            /// Unary expressions, LIKE, BETWEEN and IN are all rejected, so WHERE accepts only the
            /// comparisons handled in VisitBinary.
            /// </summary>
            internal override SqlNode VisitUnary(SqlUnary expr)
            {
                return null;
            }
            internal override SqlNode VisitLike(SqlLike expr)
            {
                return null;
            }
            internal override SqlNode VisitBetween(SqlBetween expr)
            {
                return null;
            }
            internal override SqlNode VisitIn(SqlIn expr)
            {
                return null;
            }
            /// <summary>
            /// Static predicate used with Any to detect whether a primary-key field has already
            /// been filtered.
            /// </summary>
            private static bool IsPrimary(ColumnMetadata field)
            {
                return field.Primary;
            }
            /// <summary>
            /// True for a filtered field that may not be combined with a primary-key filter.
            /// </summary>
            private bool NotOkToFilter(ColumnMetadata field)
            {
                return !this.okToFilter.Contains(field);
            }
        }
    }
}
