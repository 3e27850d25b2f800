/*
 * Decides whether a SELECT can be passed to the Magento API and, if so, builds a copy holding only
 * the supported parts. RewriteSelect runs a MagentoSelectVisitor over the statement; each visit
 * method returns either a rebuilt node or null for anything unsupported, and callers pass that
 * null up, so one unsupported part rejects the whole query. The visitor resolves the target entity
 * from the FROM table before visiting columns, filters and ordering, and across the walk it keeps
 * the list of filtered fields and the nesting level of the first OR. Entities for which
 * GetIsReadOnly() is false get a narrower set: equality filters joined by AND, each field once,
 * with no ordering or limit.
 */
using System;
using System.Collections.Generic;
using Devart.Data.Expressions;

namespace Devart.Data.Magento2
{
  internal static class SqlSelectRewriter
  {
    internal static SqlSelect RewriteSelect(IColumnCollection command, SqlSelect select) {
      using (MagentoSelectVisitor visitor = new MagentoSelectVisitor(command))
        return (SqlSelect)select.Accept(visitor);
    }

    private sealed class MagentoSelectVisitor : SqlRewriter
    {
      private IColumnCollection command;
      /// <summary>
      /// Fields already used in a filter; on a non-read-only entity a second filter on the same
      /// field is rejected.
      /// </summary>
      private List<ApiField> filters;
      /// <summary>
      /// Entity for the FROM table, set in VisitSelect before any filter or ordering is visited,
      /// because those look their fields up on it.
      /// </summary>
      private EntityLink entity;
      private bool negated;
      /// <summary>
      /// Level at which the first OR was met, or -1 before any; once set it is not cleared, not
      /// even by Reset.
      /// </summary>
      private int orLevel;
      /// <summary>
      /// Current depth in the WHERE tree; it starts at 1, and VisitBinary raises it by one while
      /// visiting each child of a logical pair and then restores it.
      /// </summary>
      private int level;

      internal MagentoSelectVisitor(IColumnCollection command) {
        this.command = command;
        this.filters = new List<ApiField>();
        this.orLevel = -1;
        this.level = 1;
      }

      /// <summary>
      /// Clears only the entity and the filter list; orLevel and level keep their values.
      /// </summary>
      internal void Reset() {
        this.entity = null;
        this.filters.Clear();
      }

      public override void Dispose() {
        this.command = null;
        this.entity = null;
        this.filters = null;
      }

      internal override SqlNode VisitSelect(SqlSelect statement) {
        // DISTINCT, HAVING, GROUP BY, an empty column list and scoped statements all make the
        // statement untranslatable.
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

        var select = new SqlSelect();
        select.From = Visit(statement.From) as SqlTable;
        if (select.From == null)
          return null;

        entity = (EntityLink) this.command.bo1(((SqlTable) select.From).Name);

        for (var i = 0; i < statement.Columns.Count; i++) {
          var column = statement.Columns[i];
          column = Visit(column) as SqlColumn;
          if (column == null)
            return null;
          select.AddColumn(column);
        }

        if (statement.Where != null) {
          select.Where = Visit(statement.Where);
          if (select.Where == null)
            return null;
        }

        if (statement.OrderBy != null) {
          // Ordering and limits are passed on only for read-only entities with no next link name,
          // and an empty ORDER BY list is rejected too.
          if (!entity.GetIsReadOnly() || !String.IsNullOrEmpty(entity.GetNextLinkName()))
            return null;
          if (statement.OrderBy.Count < 1)
            return null;
          foreach (OrderItem item in statement.OrderBy) {
            SqlNode expression = Visit(item);
            if (expression == null)
              return null;
            select.AddOrderBy(expression, item.Ascending);
          }
        }

        if (statement.Limit != null) {
          if (!entity.GetIsReadOnly() || !String.IsNullOrEmpty(entity.GetNextLinkName()))
            return null;
          select.Limit = Visit(statement.Limit) as SqlLimit;
          if (select.Limit == null)
            return null;
        }

        return select;
      }

      /// <summary>
      /// Joins, unions, CASE, EXISTS, aggregates and BETWEEN all return null, so any statement
      /// containing one is rejected.
      /// </summary>
      internal override SqlNode VisitJoin(SqlJoin expr) {
        return null;
      }

      internal override SqlNode VisitTable(SqlTable expr) {
        // Only plain tables pass, and the copy keeps just the name and alias.
        if (expr.Type != SqlNodeType.Table)
          return null;

        var result = new SqlTable();
        result.Name = expr.Name;
        result.Alias = expr.Alias;
        return result;
      }

      internal override SqlNode VisitUnion(SqlUnion expr) {
        return null;
      }

      internal override SqlNode VisitCase(SqlCase expr) {
        return null;
      }

      internal override SqlNode VisitColumn(SqlColumn expr) {
        // Computed columns are rejected; plain columns go through the base rewriter.
        if (expr.IsExpression)
          return null;

        return base.VisitColumn(expr);
      }

      internal override SqlNode VisitExists(SqlExists expr) {
        return null;
      }

      internal override SqlNode VisitAggregateFunction(SqlAggregateFunction expr) {
        return null;
      }

      internal override SqlNode VisitConstant(SqlConstant expr) {
        var result = new SqlConstant();
        result.Value = expr.Value;
        result.ValueType = expr.ValueType;
        return result;
      }

      internal override SqlNode VisitLimit(SqlLimit expr) {
        var result = new SqlLimit();
        // OFFSET is never accepted. A count must be a constant that parses as an Int32 of at most
        // 100: LIMIT 50 passes, while LIMIT 150 or a parameter count does not. A limit without a
        // count comes back as an empty SqlLimit.
        if (expr.Offset != null)
          return null;
        if (expr.Count != null) {
          if (expr.Count.Type != SqlNodeType.Constant)
            return null;
          int count;
          if (!Int32.TryParse(((SqlConstant) expr.Count).Value.ToString(), out count) || count > 100)
            return null;

          result.Count = Visit(expr.Count);
          if (result.Count == null)
            return null;
        }

        return result;
      }

      internal override SqlNode VisitNull(SqlNull expr) {
        return (SqlNull) expr.Clone();
      }

      internal override SqlNode VisitOrderItem(OrderItem node) {
        // Only a plain column can be sorted on, and only when its field passes bpv().
        if (node.Argument.Type != SqlNodeType.Column)
          return null;
        var columnArg = (SqlColumn) node.Argument;

        var m = (ApiField) entity.GetTable(columnArg.Name);
        if (!m.bpv())
          return null;

        return Visit(node.Argument);
      }

      /// <summary>
      /// Logical pairs (both sides binary, unary, LIKE or IN) are visited one level deeper; a
      /// column compared with a value is checked against its field's filter rules; a constant or
      /// parameter on the left is mirrored.
      /// </summary>
      internal override SqlNode VisitBinary(SqlBinary expr) {
        if (expr.IsArithmetic)
          return null;

        if (expr.Operation == BinaryOperation.Or && !this.entity.GetIsReadOnly())
          return null;

        // An AND is rejected once an OR was recorded at a different level. For a = 1 OR (b = 2 AND
        // c = 3), the OR at level 1 sets orLevel to 1, its children run at level 2, and the AND
        // there fails because 1 != 2. In a = 1 AND (b = 2 OR c = 3) the AND is checked first, at
        // level 1 while orLevel is still -1, so it passes.
        if (expr.Operation == BinaryOperation.And && this.orLevel > 0 && this.orLevel != this.level)
          return null;

        if (expr.Operation == BinaryOperation.Or && this.orLevel < 0)
          this.orLevel = this.level;

        var leftType = expr.Left.Type;
        var rightType = expr.Right.Type;

        SqlNode left;
        SqlNode right;

        switch (leftType) {
          case SqlNodeType.Binary:
          case SqlNodeType.Unary:
          case SqlNodeType.Like:
          case SqlNodeType.In:
            switch (rightType) {
              case SqlNodeType.Binary:
              case SqlNodeType.Unary:
              case SqlNodeType.Like:
              case SqlNodeType.In:
                // level is saved and restored around each child so that both siblings are visited
                // at the same depth.
                var rec = this.level;

                this.level++;
                left = Visit(expr.Left);
                this.level = rec;

                this.level++;
                right = Visit(expr.Right);
                this.level = rec;

                if (left == null || right == null)
                  return null;
                break;

              default:
                return null;
            }
            break;

          case SqlNodeType.Column:
            // A column on the left must be compared with a constant, NULL or parameter; comparing
            // two columns is rejected.
            if (!expr.IsComparison)
              return null;

            switch (rightType) {
              case SqlNodeType.Constant:
              case SqlNodeType.Null:
              case SqlNodeType.Parameter:
                var columnArg = (SqlColumn) expr.Left;

                var m = (ApiField) entity.GetTable(columnArg.Name);
                // The field must pass bpw(), and a field flagged OnlyEqualFilterSupports accepts
                // only equality.
                if (!m.bpw())
                  return null;
                if (m.OnlyEqualFilterSupports && expr.Operation != BinaryOperation.Equals)
                  return null;

                // On a non-read-only entity each field may be filtered once and only with
                // equality, so WHERE id = 1 AND id = 2 is rejected.
                if ((!entity.GetIsReadOnly())) {
                  if (expr.Operation != BinaryOperation.Equals || filters.Contains(m))
                    return null;
                }

                if (!filters.Contains(m))
                  filters.Add(m);

                // Complex-type fields cannot be filtered.
                if (m.IsComplexType)
                  return null;

                left = Visit(expr.Left);
                if (left == null)
                  return null;
                right = Visit(expr.Right);
                break;

              default:
                return null;
            }
            break;

          // A constant or parameter on the left is accepted only when the right side is a column,
          // as in 5 = col. It is turned round (5 < col becomes col > 5) and checked as the
          // column's own condition, so the filter keeps the column on its left.
          case SqlNodeType.Constant:
          case SqlNodeType.Parameter:
            if (rightType != SqlNodeType.Column)
              return null;
            var mirrored = new SqlBinary();
            mirrored.Operation = MirrorOperation(expr.Operation);
            mirrored.Left = expr.Right;
            mirrored.Right = expr.Left;
            return VisitBinary(mirrored);

          default:
            return null;
        }

        var result = new SqlBinary();
        result.Operation = expr.Operation;
        result.Left = left;
        result.Right = right;
        return result;
      }

      /// <summary>
      /// Swaps the direction of ordering comparisons so that 5 &gt;= col becomes col &lt;= 5;
      /// equality and every other operation come back unchanged.
      /// </summary>
      private static BinaryOperation MirrorOperation(BinaryOperation operation) {
        switch (operation) {
          case BinaryOperation.GreaterThan: return BinaryOperation.LessThan;
          case BinaryOperation.GreaterThanOrEquals: return BinaryOperation.LessThanOrEquals;
          case BinaryOperation.LessThan: return BinaryOperation.GreaterThan;
          case BinaryOperation.LessThanOrEquals: return BinaryOperation.GreaterThanOrEquals;
          default: return operation;
        }
      }

      internal override SqlNode VisitUnary(SqlUnary expr) {
        // Unary filters need a read-only entity. NOT is accepted only over LIKE or IN, IS NULL is
        // rejected, and any other operation must apply to a column whose field passes bpw() and is
        // neither equality-only nor complex.
        if (!entity.GetIsReadOnly())
          return null;

        SqlNode operand = null;
        var op = expr.Operation;

        switch (op) {
          case UnaryOperation.Not:
            switch (expr.Argument.Type) {
              case SqlNodeType.Like:
              case SqlNodeType.In:
                negated = true;
                operand = Visit(expr.Argument);
                negated = false;
                break;
              default:
                return null;
            }
            break;

          case UnaryOperation.IsNull:
            return null;

          default:
            var nodetype = expr.Argument.Type;
            switch (nodetype) {
              case SqlNodeType.Column:
                var columnArg = (SqlColumn) expr.Argument;

                var m = (ApiField) entity.GetTable(columnArg.Name);
                if (!m.bpw())
                  return null;

                if (m.OnlyEqualFilterSupports)
                  return null;

                if (!filters.Contains(m))
                  filters.Add(m);

                if (m.IsComplexType)
                  return null;

                operand = Visit(expr.Argument);
                break;

              case SqlNodeType.Constant:
                return null;

              default:
                return null;
            }
            break;
        }

        if (operand == null)
          return null;

        var result = new SqlUnary();
        result.Argument = operand;
        result.Operation = expr.Operation;
        return result;
      }

      internal override SqlNode VisitLike(SqlLike expr) {
        // LIKE needs a read-only entity, no ESCAPE clause, a column argument and a constant
        // pattern; the field is rejected when bp4() is true, when bpw() is false, or when it is
        // equality-only or complex.
        if (!entity.GetIsReadOnly())
          return null;

        if (expr.Escape != null)
          return null;

        if (expr.Argument.Type != SqlNodeType.Column)
          return null;

        if (expr.Pattern.Type != SqlNodeType.Constant)
          return null;

        var m = (ApiField) entity.GetTable(((SqlColumn) expr.Argument).Name);

        if (m.bp4())
          return null;

        if (!m.bpw())
          return null;

        if (m.OnlyEqualFilterSupports)
          return null;

        if (!filters.Contains(m))
          filters.Add(m);

        if (m.IsComplexType)
          return null;

        if (m.IsComplexType)
          return null;

        var argument = Visit(expr.Argument) as SqlColumn;
        if (argument == null || argument.IsExpression)
          return null;

        var pattern = Visit(expr.Pattern);
        if (pattern == null)
          return null;

        // The rebuilt LIKE carries only the argument and the pattern.
        var result = new SqlLike();
        result.Argument = argument;
        result.Pattern = pattern;
        return result;
      }

      internal override SqlNode VisitBetween(SqlBetween expr) {
        return null;
      }

      internal override SqlNode VisitIn(SqlIn expr) {
        if (!entity.GetIsReadOnly())
          return null;

        // Subqueries, empty value lists and a missing or non-column argument are rejected; only a
        // literal list such as col IN (1, 2) is translated.
        if (expr.IsSubquery || expr.Expressions == null || expr.Expressions.Count == 0 || expr.Argument == null || expr.Argument.Type != SqlNodeType.Column)
          return null;

        // The field rules match those for LIKE, except that bp4() is not checked.
        var m = (ApiField) entity.GetTable(((SqlColumn) expr.Argument).Name);
        if (!m.bpw())
          return null;
        if (m.OnlyEqualFilterSupports)
          return null;

        if (!filters.Contains(m))
          filters.Add(m);

        if (m.IsComplexType)
          return null;

        var argument = Visit(expr.Argument) as SqlColumn;
        if (argument == null)
          return null;

        var expressions = new List<SqlNode>(expr.Expressions.Count);
        // Each list item is visited in turn, and one rejected item rejects the whole IN.
        foreach (SqlNode node in expr.Expressions) {
          var item = Visit(node);
          if (item == null)
            return null;
          expressions.Add(item);
        }

        return new SqlIn(argument, expressions, null);
      }
    }
  }
}
