/*
 * SelectTransformer rewrites a parsed SELECT into a reduced copy that holds only what the
 * FreshBooks query path accepts. Any construct it cannot keep makes the rewrite return null.
 * Rewriter walks the tree: it allows one plain table, plain columns, and a WHERE made of AND,
 * column = value, or a range on Updated or Date. It rejects grouping, ordering, DISTINCT, LIMIT
 * and all other node kinds. In partial mode a failed rewrite is retried once with the WHERE
 * removed, so rows can still be fetched unfiltered.
 */
using Devart.Data.Expressions;

namespace Devart.Data.FreshBooks
{
  internal static class SelectTransformer
  {
    internal static SqlSelect Transform(FreshBooksMetadata metadata, SqlSelect select, bool partial)
    {
      if (!partial)
      {
        using (Rewriter freshBooksRewriter = new Rewriter(metadata))
          return (SqlSelect)select.Accept(freshBooksRewriter);
      }
      else
      {
        // Partial mode only handles a FROM that is a single table; any other source gives null at
        // once.
        if (select.From.Type == SqlNodeType.Table)
        {
          // The clone keeps the caller's statement whole when its WHERE is dropped below.
          SqlSelect fromSelect = (SqlSelect)select.Clone();
          using (Rewriter freshBooksRewriter = new Rewriter(metadata))
          {
            // There are at most two passes: the first with the WHERE, and after a failure one more
            // without it. If the second also fails, or there was no WHERE, the loop ends and null
            // is returned.
            while (true)
            {
              SqlSelect sqlSelect = (SqlSelect)fromSelect.Accept(freshBooksRewriter);
              if (sqlSelect != null)
                return sqlSelect;
              if (fromSelect.Where != null)
              {
                fromSelect.Where = null;
                // Clears the mdObject and inWhere left by the failed pass before the rewriter is
                // reused.
                freshBooksRewriter.Reset();
              }
              else
                break;
            }
          }
        }
        return (SqlSelect) null;
      }
    }

    private sealed class Rewriter : SqlRewriter
    {
      private FreshBooksMetadata metadata;
      private FreshBooksMetadataObject mdObject;
      private bool inWhere;

      internal Rewriter(FreshBooksMetadata metadata)
      {
        this.metadata = metadata;
      }

      public override void Dispose()
      {
        metadata = (FreshBooksMetadata) null;
        mdObject = (FreshBooksMetadataObject) null;
      }

      internal void Reset()
      {
        mdObject = (FreshBooksMetadataObject)null;
        inWhere = false;
      }

      internal override SqlNode VisitSelect(SqlSelect statement)
      {
        // Statements with no columns, GROUP BY, HAVING, DISTINCT, Scoped set or a non-empty ORDER
        // BY are rejected before anything is built.
        if (statement.Columns == null || statement.Columns.Count < 1 || (statement.GroupBy != null || statement.Having != null) || (statement.IsDistinct || statement.Scoped || (statement.OrderBy != null && statement.OrderBy.Count > 0)))
          return (SqlNode) null;
        SqlSelect sqlSelect = new SqlSelect();
        sqlSelect.From = Visit(statement.From) as SqlTable;
        if (sqlSelect.From == null)
          return (SqlNode) null;
        // mdObject must be set before the columns and the WHERE are visited, because VisitColumn
        // checks Filterable on it.
        mdObject = (FreshBooksMetadataObject) metadata.GetObject(((SqlTable) sqlSelect.From).Name);
        for (int index = 0; index < statement.Columns.Count; ++index)
        {
          SqlColumn expr = statement.Columns[index];
          SqlColumn sqlColumn = Visit((SqlNode) expr) as SqlColumn;
          if (sqlColumn == null)
            return (SqlNode) null;
          sqlSelect.AddColumn(sqlColumn);
        }
        if (statement.Where != null)
        {
          // inWhere makes VisitColumn demand filterable fields only while the WHERE clause is
          // being visited; select-list columns are not checked.
          inWhere = true;
          sqlSelect.Where = Visit(statement.Where);
          inWhere = false;
          if (sqlSelect.Where == null)
            return (SqlNode) null;
        }
        // A LIMIT rejects the statement even after the rest has been rewritten successfully.
        if (statement.Limit != null)
          return (SqlNode) null;
        return (SqlNode) sqlSelect;
      }

      internal override SqlNode VisitTable(SqlTable expr)
      {
        if (expr.IsDefiningQuery)
          return (SqlNode) null;
        else
          return base.VisitTable(expr);
      }

      internal override SqlNode VisitColumn(SqlColumn expr)
      {
        // Inside WHERE, a column whose metadata field is not Filterable rejects the whole
        // condition.
        if (inWhere && !mdObject.GetField(expr.Name).Filterable)
          return (SqlNode) null;
        if (expr.IsExpression)
          return (SqlNode) null;
        // Only the name, alias, table, owner alias and column type are copied into the new column.
        return (SqlNode) new SqlColumn()
        {
          Name = expr.Name,
          Alias = expr.Alias,
          TableName = expr.TableName,
          OwnerAlias = expr.OwnerAlias,
          ColumnType = expr.ColumnType
        };
      }

      internal override SqlNode VisitBinary(SqlBinary expr)
      {
        // Both sides are visited before the operator is checked, so a rejected operand anywhere
        // under an AND rejects the whole expression.
        SqlNode right1 = Visit(expr.Left);
        SqlNode right2 = Visit(expr.Right);
        BinaryOperation operation = expr.Operation;
        if (right1 == null || right2 == null)
          return (SqlNode) null;
        switch (operation)
        {
          case BinaryOperation.And:
            break;
          case BinaryOperation.Equals:
            // Equality needs a column on the left and a constant or parameter on the right, so
            // "Status = :s" passes and ":s = Status" does not.
            if (right1.Type != SqlNodeType.Column || right2.Type != SqlNodeType.Constant && right2.Type != SqlNodeType.Parameter)
              return (SqlNode) null;
            break;
          case BinaryOperation.LessThanOrEquals:
          case BinaryOperation.GreaterThanOrEquals:
            // Range comparisons are allowed only on columns named "updated" or "date", ignoring
            // case. "Updated >= :since" passes, while "Amount >= 10", strict < or >, and OR are
            // all rejected.
            if (right1.Type != SqlNodeType.Column || right2.Type != SqlNodeType.Constant && right2.Type != SqlNodeType.Parameter || ((SqlColumn) right1).Name.ToLower() != "updated" && ((SqlColumn) right1).Name.ToLower() != "date")
              return (SqlNode) null;
            break;
          default:
            return (SqlNode) null;
        }
        return (SqlNode) new SqlBinary()
        {
          Operation = operation,
          Left = right1,
          Right = right2
        };
      }

      internal override SqlNode VisitAggregateFunction(SqlAggregateFunction expr)
      {
        // This visitor and every visitor after it return null unconditionally, so aggregates,
        // LIKE, IN, unary operators, BETWEEN, joins, unions, CASE, EXISTS and core functions each
        // make the whole rewrite fail.
        return (SqlNode) null;
      }

      internal override SqlNode VisitLike(SqlLike expr)
      {
        return (SqlNode) null;
      }

      internal override SqlNode VisitIn(SqlIn expr)
      {
        return (SqlNode) null;
      }

      internal override SqlNode VisitUnary(SqlUnary expr)
      {
        return (SqlNode) null;
      }

      internal override SqlNode VisitBetween(SqlBetween expr)
      {
        return (SqlNode) null;
      }

      internal override SqlNode VisitJoin(SqlJoin expr)
      {
        return (SqlNode) null;
      }

      internal override SqlNode VisitUnion(SqlUnion expr)
      {
        return (SqlNode) null;
      }

      internal override SqlNode VisitCase(SqlCase expr)
      {
        return (SqlNode) null;
      }

      internal override SqlNode VisitExists(SqlExists expr)
      {
        return (SqlNode) null;
      }

      internal override SqlNode VisitCoreFunction(SqlCoreFunction expr)
      {
        return (SqlNode) null;
      }
    }
  }
}
