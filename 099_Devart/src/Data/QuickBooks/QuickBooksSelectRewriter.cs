/*
 * Decides whether a SELECT can be passed on in a narrow supported form and, if so, returns a
 * rebuilt copy of it; null means it cannot. FilteredSelectRewriter reuses the base SqlRewriter
 * copy logic, but each override returns null for any construct it does not accept, and parents
 * pass that null upward, so one rejected node rejects the whole statement. State is shared across
 * calls: the table's ColumnInfo set in VisitSelect, an isFilter flag raised only while WHERE is
 * visited, and flags and a counter for aggregates, AND nodes and the Active column, which
 * ResetState clears between attempts.
 */
using Devart.Data.Expressions;
using System;
using System.Collections.Generic;

namespace Devart.Data.QuickBooks
{
  internal static class QuickBooksSelectRewriter
  {
    /// <summary>
    /// With simpleDml false the select is rewritten once and may come back null. With simpleDml
    /// true only a select whose From is a plain table is tried; if the full statement is rejected,
    /// its WHERE is dropped and it is tried once more, so there are at most two attempts and null
    /// is returned when both fail.
    /// </summary>
    internal static SqlSelect RewriteSelect(IColumnCollection connection, SqlSelect source, bool simpleDml)
    {
      if (!simpleDml)
      {
        using (FilteredSelectRewriter rewriter = new FilteredSelectRewriter(connection))
          return (SqlSelect)source.Accept(rewriter);
      }
      else
      {
        if (source.From.Type == SqlNodeType.Table)
        {
          // The WHERE reset below is applied to this clone rather than to source.
          SqlSelect select = (SqlSelect)source.Clone();
          using (FilteredSelectRewriter rewriter = new FilteredSelectRewriter(connection))
          {
            while (true)
            {
              SqlSelect simpleRead = (SqlSelect)select.Accept(rewriter);
              if (simpleRead != null)
                return simpleRead;
              if (select.Where != null)
              {
                select.Where = null;
                // Flags and counters left from the rejected pass would otherwise skew the next
                // one.
                rewriter.ResetState();
              }
              else
                break;
            }
          }
        }
        return null;
      }
    }

    private sealed class FilteredSelectRewriter : SqlRewriter
    {
      private IColumnCollection FConnection;
      private ColumnInfo FTableInfo;
      private bool hasAggregate;
      private bool isFilter;
      private bool hasActiveColumn;
      /// <summary>
      /// Counts AND nodes written in the WHERE tree; ANDs that VisitBinary builds itself are not
      /// counted.
      /// </summary>
      private int FAndCount;

      internal FilteredSelectRewriter(IColumnCollection connection)
      {
        FConnection = connection;
      }

      internal void ResetState()
      {
        FTableInfo = null;
        hasAggregate = false;
        isFilter = false;
        hasActiveColumn = false;
        FAndCount = 0;
      }

      public override void Dispose()
      {
        FConnection = null;
        FTableInfo = null;
      }

      /// <summary>
      /// Accepts only a single-table select without GROUP BY, HAVING, DISTINCT or Scoped. The
      /// table's ColumnInfo is looked up before the WHERE and ORDER BY parts are visited because
      /// their checks read it.
      /// </summary>
      internal override SqlNode VisitSelect(SqlSelect statement)
      {
        if (statement.Columns == null || statement.Columns.Count < 1)
          return (SqlNode)null;
        if (statement.GroupBy != null)
          return (SqlNode)null;
        if (statement.Having != null)
          return (SqlNode)null;
        if (statement.IsDistinct)
          return (SqlNode)null;
        if (statement.Scoped)
          return (SqlNode)null;
        if (statement.From.Type != SqlNodeType.Table)
          return (SqlNode)null;
        SqlSelect result = new SqlSelect();
        result.From = Visit(statement.From) as SqlTable;
        if (result.From == null)
          return (SqlNode)null;
        this.FTableInfo = (ColumnInfo)this.FConnection.GetColumn(((SqlTable)result.From).Name);
        for (int i = 0; i < statement.Columns.Count; ++i)
        {
          SqlColumn column = statement.Columns[i];
          column = Visit(column) as SqlColumn;
          if (column == null)
            return (SqlNode)null;
          result.AddColumn(column);
        }
        // An aggregate is allowed only as the sole column: SELECT COUNT(*) passes, SELECT Name,
        // COUNT(*) is rejected.
        if (statement.Columns.Count > 1 && this.hasAggregate)
          return (SqlNode)null;
        if (statement.Where != null && statement.OrderBy != null)
          return (SqlNode)null;
        // For a table whose ColumnInfo has Sortable set, only a plain column list passes: any
        // WHERE, ORDER BY, LIMIT or aggregate rejects the statement.
        if (FTableInfo.Sortable && (statement.Where != null || statement.OrderBy != null || (statement.Limit != null || this.hasAggregate)))
          return (SqlNode)null;
        if (statement.Where != null)
        {
          // isFilter makes VisitColumn check column metadata; it is lowered again so ORDER BY
          // columns skip those checks.
          this.isFilter = true;
          result.Where = Visit(statement.Where);
          this.isFilter = false;
          if (result.Where == null)
            return (SqlNode)null;
          // A filter touching the Active column may contain no written AND: given columns that
          // pass the other checks, WHERE Name = 'a' AND Active = true gives one AND with the
          // Active flag set and is rejected.
          if (this.hasActiveColumn && this.FAndCount > 0)
            return (SqlNode)null;
        }
        if (statement.OrderBy != null)
        {
          if (statement.OrderBy.Count < 1)
            return (SqlNode)null;
          foreach (OrderItem item in statement.OrderBy)
          {
            OrderItem orderItem = Visit(item) as OrderItem;
            if (orderItem == null)
              return (SqlNode)null;
            result.AddOrderBy(orderItem.Argument, orderItem.Ascending);
          }
        }
        if (statement.Limit != null)
        {
          SqlLimit limit = Visit(statement.Limit) as SqlLimit;
          if (limit == null)
            return (SqlNode)null;
          result.Limit = limit;
        }
        return (SqlNode)result;
      }

      internal override SqlNode VisitTable(SqlTable expr)
      {
        // Tables defined by a query are rejected; others are copied by the base method.
        if (expr.IsDefiningQuery)
          return (SqlNode)null;
        return base.VisitTable(expr);
      }

      internal override SqlNode VisitColumn(SqlColumn expr)
      {
        SqlColumn sqlColumn = new SqlColumn();
        sqlColumn.Name = expr.Name;
        sqlColumn.Alias = expr.Alias;
        sqlColumn.TableName = expr.TableName;
        sqlColumn.OwnerAlias = expr.OwnerAlias;
        sqlColumn.ColumnType = expr.ColumnType;
        // In WHERE only: unfilterable and array-typed columns are rejected, and a column whose
        // metadata name is Active is noted for the AND check in VisitSelect.
        if (this.isFilter)
        {
          ColumnMetadata column = FTableInfo.GetTable(expr.Name);
          if (column.Name == "Active")
            this.hasActiveColumn = true;
          if (!column.Filterable)
            return (SqlNode)null;
          if (column.NativeType == (int)NativeType.Array)
            return (SqlNode)null;
        }
        // A computed column is kept only when its expression rewrites to an aggregate, which
        // VisitAggregateFunction limits to COUNT over a star column.
        if (expr.IsExpression)
        {
          SqlAggregateFunction argument = Visit(expr.Expression) as SqlAggregateFunction;
          if (argument != null)
          {
            this.hasAggregate = true;
            sqlColumn.Expression = argument;
          }
          else
            return (SqlNode)null;
        }
        return (SqlNode)sqlColumn;
      }

      internal override SqlNode VisitAggregateFunction(SqlAggregateFunction expr)
      {
        // Only COUNT is accepted and its argument must rewrite to a star column, so COUNT(*)
        // passes while COUNT(Name) and SUM(x) do not.
        if (expr.AggregationType != SqlAggregationType.Count)
          return (SqlNode)null;
        SqlAggregateFunction aggregateFunction = (SqlAggregateFunction)base.VisitAggregateFunction(expr);
        SqlColumn sqlColumn = aggregateFunction.Argument as SqlColumn;
        if (sqlColumn == null || !sqlColumn.IsStar)
          return (SqlNode)null;
        return (SqlNode)aggregateFunction;
      }

      internal override SqlNode VisitOrderItem(OrderItem node)
      {
        // The sort key must be a bare column whose metadata has Sortable set.
        if (node.Argument.Type != SqlNodeType.Column)
          return (SqlNode)null;
        if (!this.FTableInfo.GetTable(((SqlColumn)node.Argument).Name).Sortable)
          return (SqlNode)null;
        OrderItem orderItem = new OrderItem(this.Visit(node.Argument), node.Ascending);
        if (orderItem.Argument == null)
          return (SqlNode)null;
        return (SqlNode)orderItem;
      }

      internal override SqlNode VisitLimit(SqlLimit expr)
      {
        // Count is required and Offset optional, but each must be a constant: LIMIT 10 OFFSET 20
        // passes, a parameter count is rejected.
        if (expr.Count == null || expr.Count.Type != SqlNodeType.Constant)
          return (SqlNode)null;
        if (expr.Offset != null && expr.Offset.Type != SqlNodeType.Constant)
          return (SqlNode)null;
        SqlLimit sqlLimit = (SqlLimit)base.VisitLimit(expr);
        if (sqlLimit.Count == null)
          return (SqlNode)null;
        if (expr.Offset != null && sqlLimit.Offset == null)
          return (SqlNode)null;
        return (SqlNode)sqlLimit;
      }

      internal override SqlNode VisitLike(SqlLike expr)
      {
        // Only column LIKE constant-or-parameter with no ESCAPE clause is accepted, and not on a
        // column whose metadata is marked Primary.
        if (expr.Argument.Type != SqlNodeType.Column || expr.Pattern.Type != SqlNodeType.Constant && expr.Pattern.Type != SqlNodeType.Parameter || expr.Escape != null)
          return (SqlNode)null;
        if (this.FTableInfo.GetTable(((SqlColumn)expr.Argument).Name).Primary)
          return (SqlNode)null;
        SqlLike sqlLike = (SqlLike)base.VisitLike(expr);
        if (sqlLike.Argument == null || sqlLike.Pattern == null)
          return (SqlNode)null;
        return (SqlNode)sqlLike;
      }

      internal override SqlNode VisitIn(SqlIn expr)
      {
        // Only a non-empty list IN on a column is accepted, each item a constant or parameter:
        // Name IN ('a', @p) passes, Name IN (SELECT ...) does not.
        if (expr.IsSubquery || expr.Argument == null || expr.Argument.Type != SqlNodeType.Column)
          return (SqlNode)null;
        if (expr.Expressions == null || expr.Expressions.Count < 1)
          return (SqlNode)null;
        SqlIn sqlIn = new SqlIn();
        sqlIn.Argument = Visit(expr.Argument);
        if (sqlIn.Argument == null)
          return (SqlNode)null;
        sqlIn.Expressions = new List<SqlNode>(expr.Expressions.Count);
        foreach (SqlNode node in expr.Expressions)
        {
          if (node == null || node.Type != SqlNodeType.Constant && node.Type != SqlNodeType.Parameter)
            return (SqlNode)null;
          SqlNode sqlNode = Visit(node);
          if (sqlNode == null)
            return (SqlNode)null;
          sqlIn.Expressions.Add(sqlNode);
        }
        return (SqlNode)sqlIn;
      }

      internal override SqlNode VisitBinary(SqlBinary expr)
      {
        // Both sides are rewritten first, so a rejection anywhere below nulls this node too; only
        // AND and the six comparisons are accepted, OR and any other operator reject.
        SqlNode left = Visit(expr.Left);
        SqlNode right = Visit(expr.Right);
        BinaryOperation binaryOperation = expr.Operation;
        if (left == null || right == null)
          return (SqlNode)null;
        switch (binaryOperation)
        {
          case BinaryOperation.And:
            ++this.FAndCount;
            break;
          case BinaryOperation.LessThan:
          case BinaryOperation.LessThanOrEquals:
          case BinaryOperation.NotEquals:
          case BinaryOperation.GreaterThan:
          case BinaryOperation.GreaterThanOrEquals:
          case BinaryOperation.Equals:
            // A comparison needs a column on the left and a constant or parameter on the right; 5
            // = Id or Id = OtherId is rejected.
            if (left.Type != SqlNodeType.Column || right.Type != SqlNodeType.Constant && right.Type != SqlNodeType.Parameter)
              return (SqlNode)null;
            // Active <> constant becomes Active IN (true, false) AND Active = !constant; Active <>
            // true gives Active IN (true, false) AND Active = false. The constant changed here is
            // the fresh copy from the base VisitConstant, so the source tree keeps its value.
            if (binaryOperation == BinaryOperation.NotEquals && this.FTableInfo.GetTable(((SqlColumn)left).Name).Name == "Active" && right.Type == SqlNodeType.Constant)
            {
              SqlIn sqlIn = new SqlIn();
              sqlIn.Argument = left;
              sqlIn.Expressions = new List<SqlNode>();
              sqlIn.Expressions.Add((SqlNode)new SqlConstant((object)true));
              sqlIn.Expressions.Add((SqlNode)new SqlConstant((object)false));
              SqlBinary sqlBinary = new SqlBinary();
              sqlBinary.Operation = BinaryOperation.Equals;
              sqlBinary.Left = left;
              ((SqlConstant)right).Value = (object)!Convert.ToBoolean(((SqlConstant)right).Value);
              sqlBinary.Right = right;
              left = (SqlNode)sqlIn;
              right = (SqlNode)sqlBinary;
              binaryOperation = BinaryOperation.And;
            }
            else if (this.FTableInfo.GetTable(((SqlColumn)left).Name).NativeType == (int)NativeType.String && this.FTableInfo.GetTable(((SqlColumn)left).Name).Nullable)
            {
              // For a nullable string column the comparison is kept and paired with IS NOT NULL:
              // Name = 'a' becomes (Name = 'a') AND Name IS NOT NULL.
              SqlBinary sqlBinary1 = new SqlBinary();
              sqlBinary1.Operation = expr.Operation;
              sqlBinary1.Left = left;
              sqlBinary1.Right = right;
              SqlUnary sqlUnary = new SqlUnary(UnaryOperation.IsNotNull, left);
              left = (SqlNode)sqlBinary1;
              right = (SqlNode)sqlUnary;
              binaryOperation = BinaryOperation.And;
            }
            else
            {
              // Otherwise <> is allowed only on string columns and range comparisons are refused
              // on boolean columns, while = passes for any type.
              if (binaryOperation == BinaryOperation.NotEquals && this.FTableInfo.GetTable(((SqlColumn)left).Name).DbType != System.Data.DbType.String)
                return (SqlNode)null;
              if ((binaryOperation == BinaryOperation.LessThan || binaryOperation == BinaryOperation.LessThanOrEquals || (binaryOperation == BinaryOperation.GreaterThan || binaryOperation == BinaryOperation.GreaterThanOrEquals)) && this.FTableInfo.GetTable(((SqlColumn)left).Name).DbType == System.Data.DbType.Boolean)
                return (SqlNode)null;
            }
            break;
          default:
            return (SqlNode)null;
        }
        return (SqlNode)new SqlBinary()
        {
          Operation = binaryOperation,
          Left = left,
          Right = right
        };
      }

      internal override SqlNode VisitUnary(SqlUnary expr)
      {
        // Only IS NULL and IS NOT NULL on a column are accepted, and then only for a string column
        // whose native type is not Attr.
        if (expr.Operation != UnaryOperation.IsNotNull && expr.Operation != UnaryOperation.IsNull || expr.Argument.Type != SqlNodeType.Column)
          return (SqlNode)null;
        SqlUnary sqlUnary = (SqlUnary)base.VisitUnary(expr);
        if (sqlUnary.Argument == null)
          return (SqlNode)null;
        ColumnMetadata column = this.FTableInfo.GetTable(((SqlColumn)sqlUnary.Argument).Name);
        if (column.DbType != System.Data.DbType.String || column.NativeType == (int)NativeType.Attr)
          return (SqlNode)null;
        return (SqlNode)sqlUnary;
      }

      /// <summary>
      /// This and the following constructs are never accepted, so meeting one rejects the whole
      /// statement.
      /// </summary>
      internal override SqlNode VisitBetween(SqlBetween expr)
      {
        return (SqlNode)null;
      }

      internal override SqlNode VisitJoin(SqlJoin expr)
      {
        return (SqlNode)null;
      }

      internal override SqlNode VisitUnion(SqlUnion expr)
      {
        return (SqlNode)null;
      }

      internal override SqlNode VisitCase(SqlCase expr)
      {
        return (SqlNode)null;
      }

      internal override SqlNode VisitExists(SqlExists expr)
      {
        return (SqlNode)null;
      }

      internal override SqlNode VisitCoreFunction(SqlCoreFunction expr)
      {
        return (SqlNode)null;
      }
    }
  }
}
