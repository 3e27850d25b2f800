/*
 * Decides whether a parsed SELECT can be served by the FreshBooks API: it returns a reduced
 * SqlSelect when it can and null when it cannot. A private rewriter accepts only a single-table
 * select of plain columns, with an optional WHERE made of AND-ed comparisons between a column and
 * a constant or parameter. Any unsupported node returns null, and VisitSelect and VisitBinary pass
 * that null upward so the whole rewrite fails. In selectOnly mode, a table query that fails is
 * retried once without its WHERE clause. The visitor shares the current table definition, an
 * isSearch flag set while WHERE is converted, and a list of the columns seen in WHERE.
 */
using System;
using System.Collections.Generic;
using Devart.Data.Expressions;

namespace Devart.Data.FreshBooks
{
  // Tries to convert SQL query into FreshBooks API call.
  internal static class FreshBooksSelectRewriter
  {
    /// <summary>
    /// With selectOnly false there is a single attempt. With selectOnly true, a FROM that is not a
    /// plain table returns null at once.
    /// </summary>
    internal static SqlSelect RewriteSelect(FreshBooksModel metaDataCollections, SqlSelect original, bool selectOnly)
    {
      if (selectOnly)
      {
        if (original.From.Type == SqlNodeType.Table)
        {
          // try removing the where clause to see if the rest would work
          SqlSelect origWithoutWhere = (SqlSelect)original.Clone();
          using (FilterPushdownRewriter converter = new FilterPushdownRewriter(metaDataCollections))
          {
            // The loop runs at most twice. The second pass runs with Where null, and then either
            // succeeds or breaks out to return null.
            while (true)
            {
              SqlSelect select = (SqlSelect)origWithoutWhere.Accept(converter);
              if (select != null)
                return select;
              else if (origWithoutWhere.Where != null)
              {
                origWithoutWhere.Where = null;
                // Clears the table and flag left over from the failed pass before the same
                // converter is reused.
                converter.ResetState();
              }
              else break;
            }
          }
        }
        return null;
      }

      using (FilterPushdownRewriter converter = new FilterPushdownRewriter(metaDataCollections))
        return (SqlSelect)original.Accept(converter);
    }

    #region FilterPushdownRewriter

    // visitor class
    private sealed class FilterPushdownRewriter : SqlRewriter
    {
      private FreshBooksModel metaDataCollections;
      /// <summary>
      /// Set in VisitSelect from the FROM table before any column is visited. VisitColumn and
      /// VisitBinary look up column definitions through it.
      /// </summary>
      private TableDefinition currentObj;
      private bool isSearch;
      /// <summary>
      /// Receives every column visited while isSearch is true. Convert uses the entries to check
      /// which filters are allowed on public objects.
      /// </summary>
      private readonly List<ColumnDefinition> searchColumns = new List<ColumnDefinition>();

      internal FilterPushdownRewriter(FreshBooksModel metaDataCollections)
      {
        this.metaDataCollections = metaDataCollections;
      }

      public override void Dispose()
      {
        metaDataCollections = null;
        currentObj = null;
      }

      internal void ResetState()
      {
        currentObj         = null;
        isSearch            = false;
      }

      internal override SqlNode VisitSelect(SqlSelect statement)
      {
        // Grouping, HAVING, DISTINCT, scoping, ordering and (below) LIMIT all cause rejection.
        // Only projection and filtering are pushed down.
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

        SqlSelect stmt = new SqlSelect();
        // Subqueries, joins and unions do not come back as SqlTable, so "as" turns them into null
        // and the select is rejected.
        stmt.From = Visit(statement.From) as SqlTable;
        if (stmt.From == null)
          return null;
        currentObj = (TableDefinition)metaDataCollections.GetColumn(((SqlTable)stmt.From).Name);

        for (int ord = 0; ord < statement.Columns.Count; ord++)
        {
          SqlColumn column = statement.Columns[ord];
          column          = Visit(column) as SqlColumn;
          if (column == null)
            return null;
          stmt.AddColumn(column);
        }
        if (statement.Where != null)
        {
          // The WHERE clause goes through Convert so the column checks run in search mode; a
          // rejected filter fails the whole select.
          stmt.Where = Convert(statement.Where);
          if (stmt.Where == null)
            return null;
        }
        if (statement.Limit != null)
          return null;

        return stmt;
      }

      internal override SqlNode VisitTable(SqlTable expr)
      {
        if (expr.IsDefiningQuery)
          return null;
        return base.VisitTable(expr);
      }

      /// <summary>
      /// isSearch is true only while the filter tree is visited, so the projected columns are not
      /// checked for searchability.
      /// </summary>
      private SqlNode Convert(SqlNode expr)
      {
        isSearch  = true;
        SqlNode node = Visit(expr);
        isSearch   = false;

        // For public objects a filter may touch exactly one column that is searchable or a key, or
        // exactly two columns where one is named LineId and the other is a key. Zero columns, or
        // three or more, are rejected.
        if (node != null && currentObj.IsPublic)
        {
          if (searchColumns.Count < 1 || searchColumns.Count > 2)
            return null;

          if (searchColumns.Count == 2)
            if (!(searchColumns[0].Name == "LineId" && searchColumns[1].IsKey) &&
                !(searchColumns[1].Name == "LineId" && searchColumns[0].IsKey))
              return null;

          if (searchColumns.Count == 1 &&
              !searchColumns[0].IsSearchable && !searchColumns[0].IsKey)
            return null;
        }
        return node;
      }

      internal override SqlNode VisitColumn(SqlColumn expr)
      {
        // Computed columns are rejected. In search mode a column that is not searchable is
        // rejected too. The copy leaves out any Expression.
        if (expr.IsExpression)
          return null;
        Devart.Data.ColumnDefinition column = (Devart.Data.ColumnDefinition)currentObj.GetTable(expr.Name);
        if (isSearch && !column.IsSearchable)
          return null;
        if (isSearch)
          searchColumns.Add((ColumnDefinition)column);
        return new SqlColumn
        {
          Name        = expr.Name,
          Alias       = expr.Alias,
          TableName   = expr.TableName,
          OwnerAlias  = expr.OwnerAlias,
          ColumnType  = expr.ColumnType
        };
      }

      internal override SqlNode VisitBinary(SqlBinary expr)
      {
        SqlNode left  = Visit(expr.Left);
        SqlNode right = Visit(expr.Right);
        BinaryOperation oper        = expr.Operation;

        if (left == null || right == null)
          return null;

        switch (oper)
        {
          // Only the form column = constant/parameter is accepted, with the column on the left, so
          // 5 = Amount is rejected. The column must support Equals or Between filtering, or be
          // searchable.
          case BinaryOperation.Equals:
            if (left.Type != SqlNodeType.Column || (right.Type != SqlNodeType.Constant && right.Type != SqlNodeType.Parameter))
              return null;
            ColumnDefinition cEquals = (ColumnDefinition)currentObj.GetTable(((SqlColumn)left).Name);
            if (!cEquals.TypeInfo.Supports(FilterType.Equals) && !cEquals.TypeInfo.Supports(FilterType.Between) && !cEquals.IsSearchable)
              return null;
            break;

          case BinaryOperation.NotEquals:
            if (left.Type != SqlNodeType.Column || (right.Type != SqlNodeType.Constant && right.Type != SqlNodeType.Parameter))
              return null;
            ColumnDefinition cNotEquals = (ColumnDefinition)currentObj.GetTable(((SqlColumn)left).Name);
            if (!cNotEquals.TypeInfo.Supports(FilterType.NotEquals))
              return null;
            break;

          // All four range comparisons need the column to support Between filtering.
          case BinaryOperation.LessThan:
          case BinaryOperation.LessThanOrEquals:
          case BinaryOperation.GreaterThan:
          case BinaryOperation.GreaterThanOrEquals:
            if (left.Type != SqlNodeType.Column || (right.Type != SqlNodeType.Constant && right.Type != SqlNodeType.Parameter))
              return null;
            ColumnDefinition cBetween = (ColumnDefinition)currentObj.GetTable(((SqlColumn)left).Name);
            if (!cBetween.TypeInfo.Supports(FilterType.Between))
              return null;
            break;

          // AND only joins sides that were already checked. OR and every other operator fall to
          // default and are rejected.
          case BinaryOperation.And:
            break;

          default:
            return null;
        }

        SqlBinary sqlBinary = new SqlBinary { Operation = oper, Left = left, Right = right };
        return sqlBinary;
      }

      /// <summary>
      /// Each override from here on returns null, rejecting aggregates, LIKE, IN, unary operators,
      /// BETWEEN, joins, unions, CASE, EXISTS and function calls.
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

    #endregion
  }
}
