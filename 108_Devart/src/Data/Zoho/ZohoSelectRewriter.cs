/*
 * Works out how much of a SELECT can be handed to a remote source that supports only simple
 * filtering, sorting and paging. RemoteQueryVisitor rebuilds a query like the base rewriter but
 * returns null when it meets anything unsupported, and VisitSelect turns a null from any clause
 * into a null result. RewriteWithPartialFilter and BuildRemoteSelect strip grouping, HAVING,
 * DISTINCT, ORDER BY and LIMIT from a clone and try the whole query first. On failure the first
 * keeps up to 10 supported comparisons and the second drops WHERE.
 */
namespace Devart.Data.Zoho
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Devart.Data.Expressions;
  
  internal static class ZohoSelectRewriter
  {
    /// <summary>
    /// A fresh visitor per call means filter counts start at zero for each query; a null result
    /// means the query cannot be pushed as a whole.
    /// </summary>
    internal static SqlSelect RewriteSelect(IColumnCollection options, SqlSelect query)
    {
      using (RemoteQueryVisitor visitor = new RemoteQueryVisitor(options))
      {
        return (SqlSelect)query.Accept(visitor);
      }

    }

    /// <summary>
    /// If the stripped query is still rejected and FROM is a single table, WHERE is replaced by its
    /// supported conjuncts. Example: a = 1 AND (b = 2 OR c = 3) AND d &gt; 5, with a allowing
    /// Equals, yields WHERE a = 1, dropping the OR branch and the &gt; test. Null is returned when
    /// FROM is not a table, there is no WHERE, or no conjunct qualifies.
    /// </summary>
    internal static SqlSelect RewriteWithPartialFilter(IColumnCollection options, SqlSelect query)
    {
      SqlSelect expr = (SqlSelect)query.Clone();
      expr.GroupBy = null;
      expr.Having = null;
      expr.IsDistinct = false;
      expr.Limit = null;
      expr.OrderBy = null;

      SqlSelect filterExpr = RewriteSelect(options, expr);
      if (filterExpr != null)
        return filterExpr;

      if (expr.Where != null && query.From is SqlTable)
      {
        EntityDefinition table = (EntityDefinition)options.GetColumn(((SqlTable)query.From).Name);

        List<SqlBinary> filterStack = new List<SqlBinary>();
        CollectComparisons(expr.Where, filterStack, false);

        List<SqlBinary> conditions = new List<SqlBinary>();
        // Only comparisons with a column on the left are kept, so one written as value = column is
        // skipped; the column's table name must be empty or resolve to the FROM table.
        foreach (SqlBinary cond in filterStack.Where(f => f.Left is SqlColumn && (string.IsNullOrEmpty(((SqlColumn)f.Left).TableName) || options.GetColumn(((SqlColumn)f.Left).TableName).Name == table.Name)))
        {
          ColumnMetadata column = (ColumnMetadata)table.GetTable(((SqlColumn)cond.Left).Name);
          if ((cond.Operation == BinaryOperation.Equals && (column.SupportedFilterOperation & FilterOperations.Equals) == FilterOperations.Equals) ||
              (cond.Operation == BinaryOperation.GreaterThanOrEquals && (column.SupportedFilterOperation & FilterOperations.GreaterThanOrEquals) == FilterOperations.GreaterThanOrEquals))
          {
            conditions.Add(cond);

            // The cap of 10 matches the visitor's own limit on filters per query.
            if (conditions.Count >= 10)
              break;
          }
        }

        if (conditions.Count > 0)
        {
          expr.Where = CombineBinary(conditions, BinaryOperation.And, 0);

          // If the visitor still rejects the narrowed query, for example because a right side is
          // another column, it is returned as built instead of null.
          filterExpr = RewriteSelect(options, expr);
          if (filterExpr != null)
            return filterExpr;

          return expr;
        }
        else
          return null;
      }

      return null;
    }

    /// <summary>
    /// The fallback keeps the columns and FROM as written and removes WHERE without asking the
    /// visitor again.
    /// </summary>
    internal static SqlSelect BuildRemoteSelect(IColumnCollection options, SqlSelect query)
    {
      SqlSelect expr = (SqlSelect)query.Clone();
      expr.GroupBy = null;
      expr.Having = null;
      expr.IsDistinct = false;
      expr.Limit = null;
      expr.OrderBy = null;

      SqlSelect exprRes = RewriteSelect(options, expr);
      if (exprRes != null)
        return exprRes;

      expr.Where = null; 

      return expr;
    }

    /// <summary>
    /// parentAnd passes down unchanged, so with false any OR cuts off its whole subtree and only
    /// top-level conjuncts are collected: (a = 1 AND b = 2) OR c = 3 collects nothing. Non-binary
    /// leaves are ignored.
    /// </summary>
    internal static void CollectComparisons(SqlNode e, List<SqlBinary> filterStack, bool parentAnd)
    {
      if (CheckLogicOperation(e))
      {        
        if (!parentAnd && ((SqlBinary)e).Operation == BinaryOperation.Or)
          return;
        CollectComparisons(((SqlBinary)e).Left, filterStack, parentAnd);
        CollectComparisons(((SqlBinary)e).Right, filterStack, parentAnd);
        return;
      }
      if (e.Type == SqlNodeType.Binary)
        filterStack.Add((SqlBinary)e);
    }

    private static bool CheckLogicOperation(SqlNode e)
    {
      if (e.Type == SqlNodeType.Binary)
        if (((SqlBinary)e).Operation == BinaryOperation.And || ((SqlBinary)e).Operation == BinaryOperation.Or)
          return true;
      return false;
    }

    /// <summary>
    /// Builds a right-nested chain: [a, b, c] gives a AND (b AND c), and one entry is returned as
    /// is. The list must be non-empty, or indexing it throws.
    /// </summary>
    internal static SqlBinary CombineBinary(List<SqlBinary> conditions, BinaryOperation operation, int index)
    {
      if (index >= conditions.Count - 1)
        return conditions[index];
      SqlBinary expr = new SqlBinary();
      expr.Operation = operation;
      expr.Left = conditions[index];
      expr.Right = CombineBinary(conditions, operation, index + 1);
      return expr;
    }

    #region RemoteQueryVisitor

    /// <summary>
    /// Joins, unions, CASE, EXISTS, aggregates, unary nodes, LIKE, BETWEEN and IN are rejected
    /// wherever they appear.
    /// </summary>
    private sealed class RemoteQueryVisitor : SqlRewriter
    {

      private IColumnCollection _options;
      private List<ColumnDefinition> _filters;
      /// <summary>
      /// Filled from the table's ParentTables keys only when the query has a WHERE.
      /// </summary>
      private List<ColumnDefinition> _fullColumns;
      /// <summary>
      /// Set by VisitSelect before columns, WHERE and ORDER BY are visited; VisitOrderItem and
      /// VisitBinary dereference it.
      /// </summary>
      private TableMetadata _table;
      private int _notDirectFlag;

      internal RemoteQueryVisitor(IColumnCollection options)
      {
        _options = options;
        _filters = new List<ColumnDefinition>();
        _fullColumns = new List<ColumnDefinition>();
      }

      internal void Reset()
      {
        _table = null;
        _filters.Clear();
        _fullColumns.Clear();
        _notDirectFlag = 0;
      }

      public override void Dispose()
      {
        _options = null;
        _table = null;
        _filters = null;
        _fullColumns = null;
      }

      internal override SqlNode VisitSelect(SqlSelect statement)
      {
        if (statement.IsDistinct) return null;
        if (statement.Having != null) return null;
        if (statement.HasGroupBy) return null;
        if (statement.Columns == null || statement.Columns.Count < 1) return null;
        if (statement.Scoped) return null;

        SqlSelect target = new SqlSelect();

        // Only a plain table survives the as-cast; joins and unions visit to null.
        target.From = Visit(statement.From) as SqlTable;
        if (target.From == null) return null;
        _table = (TableMetadata)_options.GetColumn(((SqlTable)target.From).Name);

        for (int i = 0; i < statement.Columns.Count; i++)
        {
          SqlColumn column = statement.Columns[i];
          column = Visit(column) as SqlColumn;
          if (column == null) return null;
          target.AddColumn(column);
        }

        if (statement.Where != null)
        {
          _fullColumns.AddRange(_table.ParentTables().Keys.ToArray());
          target.Where = Visit(statement.Where);
          if (target.Where == null) return null;
        }

        if (statement.OrderBy != null)
        {
          // Sorting is pushed only with no WHERE, exactly one ORDER BY item and an empty d(); the
          // visited item comes back as the bare column, so Ascending is read from the source item.
          if (target.Where != null || statement.OrderBy.Count != 1 || !string.IsNullOrEmpty(_table.d())) return null;
          OrderItem orderItem = statement.OrderBy[0];
          SqlNode orderExpr = Visit(orderItem);
          if (orderExpr == null) return null;
          target.AddOrderBy(orderExpr, orderItem.Ascending);
        }

        if (statement.Limit != null)
        {
          // Paging needs IsUsePaging and an empty d() on the table.
          if (!_table.IsUsePaging() || !String.IsNullOrEmpty(_table.d())) return null;
          target.Limit = Visit(statement.Limit) as SqlLimit;
          if (target.Limit == null) return null;
        }

        return target;
      }

      internal override SqlNode VisitJoin(SqlJoin expr)
      {
        return null;
      }

      internal override SqlNode VisitTable(SqlTable expr)
      {
        if (expr.Type != SqlNodeType.Table) return null;
        SqlTable target = new SqlTable();
        target.Name = expr.Name;
        target.Alias = expr.Alias;
        return target;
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
        SqlConstant target = new SqlConstant();
        target.Value = expr.Value;
        target.ValueType = expr.ValueType;
        return target;
      }

      /// <summary>
      /// Only a bare count is accepted: an Offset, a missing or non-constant Count, or a value that
      /// does not parse as an int or exceeds 200 gives null, so LIMIT 50 passes while LIMIT 500
      /// does not.
      /// </summary>
      internal override SqlNode VisitLimit(SqlLimit expr)
      {
        SqlLimit target = new SqlLimit();
        if (expr.Offset != null)
          return null;
        if (expr.Count != null)
        {
          if (expr.Count.Type != SqlNodeType.Constant)
            return null;
          int count;
          if (!Int32.TryParse(((SqlConstant)expr.Count).Value.ToString(), out count) || count > 200)
            return null;
          target.Count = Visit(expr.Count);
          if (target.Count == null)
            return null;
          return target;
        }
        return null;
      }

      internal override SqlNode VisitNull(SqlNull expr)
      {
        return (SqlNull)expr.Clone();
      }

      internal override SqlNode VisitOrderItem(OrderItem node)
      {
        // The column must be plain and marked sortable.
        if (node.Argument.Type != SqlNodeType.Column)
          return null;
        SqlColumn column = (SqlColumn)node.Argument;
        ColumnMetadata zColumn = (ColumnMetadata)_table.GetColumn(column.Name);
        if (!zColumn.IsSortable())
          return null;
        return Visit(node.Argument);
      }

      internal override SqlNode VisitBinary(SqlBinary expr)
      {
        if (expr.IsArithmetic) return null;
        SqlNodeType leftType = expr.Left.Type;
        SqlNodeType rightType = expr.Right.Type;

        SqlNode left;
        SqlNode right;
        switch (leftType)
        {
          // Two binary sides cover AND/OR trees of comparisons; a null from either side rejects
          // the node.
          case SqlNodeType.Binary:
            if (rightType != SqlNodeType.Binary) return null;
            left = Visit(expr.Left);
            right = Visit(expr.Right);
            if (left == null || right == null) return null;
            break;
          case SqlNodeType.Column:
            if (!expr.IsComparison) return null;
            switch (rightType)
            {
              case SqlNodeType.Constant:
              case SqlNodeType.Parameter:
                SqlColumn column = (SqlColumn)expr.Left;
                ColumnMetadata zColumn = (ColumnMetadata)_table.GetColumn(column.Name);
                if (!zColumn.IsFilterable()) return null;

                // Only Equals or >= pass, each needing the matching SupportedFilterOperation flag,
                // so col > 5 is rejected.
                if ((expr.Operation != BinaryOperation.Equals || (zColumn.SupportedFilterOperation & FilterOperations.Equals) != FilterOperations.Equals) &&
                  (expr.Operation != BinaryOperation.GreaterThanOrEquals || (zColumn.SupportedFilterOperation & FilterOperations.GreaterThanOrEquals) != FilterOperations.GreaterThanOrEquals))
                  return null;

                if (_filters.Count >= 10) return null;

                // A parent-table key column p must be the first accepted filter; Left is visited
                // before Right, so p = 1 AND a = 2 passes while a = 2 AND p = 1 is rejected.
                if (_fullColumns.Contains(zColumn))
                {
                  if (_filters.Count > 0)
                    return null;
                }
                else
                {
                  if (_notDirectFlag > 0)
                    return null;
                }

                _filters.Add(zColumn);

                left = Visit(expr.Left);
                if (left == null) return null;
                right = Visit(expr.Right);
                break;
              default:
                return null;
            }
            break;
          case SqlNodeType.Constant:
          case SqlNodeType.Parameter:
            // value = column is turned into column = value, the operator mirrored (5 <= col becomes
            // col >= 5), and checked in that form.
            if (rightType != SqlNodeType.Column) return null;
            SqlBinary swapped = new SqlBinary();
            swapped.Operation = MirrorOperation(expr.Operation);
            swapped.Left = expr.Right;
            swapped.Right = expr.Left;
            return VisitBinary(swapped);
          default:
            return null;
        }

        SqlBinary target = new SqlBinary();
        target.Operation = expr.Operation;
        target.Left = left;
        target.Right = right;
        return target;
      }

      /// <summary>
      /// Only the four ordering operators are swapped; other operations are returned as given.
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

      /// <summary>
      /// Unary nodes, LIKE, BETWEEN and IN are always rejected.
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
    }
    #endregion
  }
}
