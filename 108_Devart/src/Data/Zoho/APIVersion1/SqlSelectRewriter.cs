/*
 * Decides whether a SELECT can be passed to the remote service in the form it was written and, if
 * so, rebuilds it as a new tree; any unsupported construct turns the result into null. Rewrite
 * runs a FilterRewriter over the statement, and the overrides here return null for a rejected node
 * and pass a null from a child up to their caller. The rewriter keeps state for the whole visit.
 * That state is the schema of the single FROM table, looked up in VisitSelect before columns,
 * WHERE and ORDER BY are visited. It also holds a count of accepted comparisons and the fields
 * already filtered, which VisitBinary and VisitIn both read and update.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Devart.Data.Expressions;

namespace Devart.Data.Zoho.APIVersion1
{
  internal static class SqlSelectRewriter
  {
    /// <summary>
    /// Casting a null visit result gives null, so the caller gets null when any part is rejected; a
    /// new rewriter per call means counters never carry over between statements.
    /// </summary>
    internal static SqlSelect Rewrite(IColumnCollection connection, SqlSelect statement)
    {
      using (FilterRewriter rewriter = new FilterRewriter(connection))
        return (SqlSelect)statement.Accept(rewriter);
    }

    private sealed class FilterRewriter : SqlRewriter
    {
      private IColumnCollection Connection;
      /// <summary>
      /// Schema of the FROM table, set in VisitSelect; VisitBinary, VisitIn and VisitOrderItem look
      /// fields up in it, so it must be set before they run.
      /// </summary>
      private ISchemaProvider Info;

      /// <summary>
      /// Number of single-value comparisons accepted so far, where each IN item counts as one; the
      /// cap is 1 while CanUseCustomFilter is false and 5 when it is true.
      /// </summary>
      private int FilterCount;
      private bool CanUseCustomFilter;
      /// <summary>
      /// Every field already used in an accepted comparison or IN list, whatever the name suggests;
      /// VisitBinary reads it to keep key and non-key fields apart and to refuse a repeated key
      /// field.
      /// </summary>
      private List<Devart.Data.ColumnMetadata> CanUseKeyFilter;

      internal FilterRewriter(IColumnCollection connection)
      {
        Connection = connection;
        Reset();
      }

      /// <summary>
      /// Called from the constructor so a visit starts with no schema, no accepted filters and the
      /// single-filter limit.
      /// </summary>
      internal void Reset()
      {
        Info = null;
        FilterCount = 0;
        CanUseCustomFilter = false;
        CanUseKeyFilter = new List<Devart.Data.ColumnMetadata>();
      }

      #region IDisposable Members

      public override void Dispose()
      {
        Connection = null;
        Info = null;
        CanUseKeyFilter = null;
      }

      #endregion

      #region Overrides

      /// <summary>
      /// Any of these clauses, or WHERE and ORDER BY together, makes the statement unsupported, so
      /// null is returned before anything is built.
      /// </summary>
      internal override SqlNode VisitSelect(SqlSelect statement)
      {
        if (statement.Limit != null)
          return null;
        if (statement.GroupBy != null)
          return null;
        if (statement.Having != null)
          return null;
        if (statement.IsDistinct)
          return null;
        if (statement.Scoped)
          return null;
        if (statement.Where != null && statement.OrderBy != null)
          return null;
        SqlSelect result = new SqlSelect();

        // FROM must visit to a plain SqlTable; joins, unions and other sources yield null here.
        result.From = Visit(statement.From) as SqlTable;
        if (result.From == null)
          return null;

        // Looked up before columns, WHERE and ORDER BY are visited, because their visitors read
        // Info.
        Info = Connection.GetColumn(((SqlTable)result.From).Name);

        for (int i = 0; i < statement.Columns.Count; i++)
        {
          SqlColumn column = statement.Columns[i];

          // One computed column rejects the whole select; it is not simply dropped.
          column = Visit(column) as SqlColumn;
          if (column == null)
            return null;
          result.AddColumn(column);
        }

        if (statement.Where != null)
        {
          // A table whose schema is not filterable cannot take any WHERE clause.
          if (!Info.Filtrable)
            return null;
          result.Where = Visit(statement.Where);
          if (result.Where == null)
            return null;
        }

        if (statement.OrderBy != null)
        {
          // Only a single sort key is supported, so ORDER BY a, b returns null.
          if (statement.OrderBy.Count != 1)
            return null;

          OrderItem item = statement.OrderBy[0];
          SqlNode node = Visit(item);
          if (node == null)
            return null;

          // The direction comes from the source item because VisitOrderItem returns only the
          // column.
          result.AddOrderBy(node, item.Ascending);
        }

        return result;
      }

      internal override SqlNode VisitTable(SqlTable expr)
      {
        // Only a plain table node passes; any other node type reaching this visitor yields null.
        if (expr.Type != SqlNodeType.Table)
          return null;

        SqlTable result = new SqlTable();
        result.Name = expr.Name;
        result.Alias = expr.Alias;
        return result;
      }

      internal override SqlNode VisitColumn(SqlColumn expr)
      {
        // Computed columns reject the select; plain columns go through the base visitor.
        if (expr.IsExpression)
          return null;

        return (SqlColumn)base.VisitColumn(expr);
      }

      #region IsOrderable

      internal override SqlNode VisitOrderItem(OrderItem node)
      {
        // Sorting is allowed only on a direct column whose metadata is marked Sortable.
        if (node.Argument.Type != SqlNodeType.Column)
          return null;

        SqlColumn column = (SqlColumn)node.Argument;

        Devart.Data.ColumnMetadata field = Info.GetTable(column.Name);
        if (!field.Sortable)
          return null;

        return Visit(node.Argument);
      }

      #endregion

      #region Filtrable operators

      #region Operands

      /// <summary>
      /// Operands are copied into new nodes, so the result tree shares no constant or parameter
      /// nodes with the input.
      /// </summary>
      internal override SqlNode VisitConstant(SqlConstant expr)
      {
        SqlConstant result = new SqlConstant();
        result.Value = expr.Value;
        result.ValueType = expr.ValueType;
        return result;
      }

      internal override SqlNode VisitParameter(SqlParameter expr)
      {
        SqlParameter result = new SqlParameter();
        result.Name = expr.Name;
        result.DataType = expr.DataType;
        return result;
      }

      internal override SqlNode VisitNull(SqlNull expr)
      {
        return (SqlNull)expr.Clone();
      }

      #endregion

      #region Binary

      internal override SqlNode VisitBinary(SqlBinary expr)
      {
        // Arithmetic such as a + 1 has no filter form.
        if (expr.IsArithmetic)
          return null;

        SqlNodeType left_type = expr.Left.Type;
        SqlNodeType right_type = expr.Right.Type;

        SqlNode left = null;
        SqlNode right = null;

        switch (left_type)
        {
          case SqlNodeType.Unary:
          case SqlNodeType.Like:
            return null;
          // Binary or IN on both sides is a combination of filters; each side is rewritten and the
          // shared counters accumulate across both.
          case SqlNodeType.Binary:
          case SqlNodeType.In:
            switch (right_type)
            {
              case SqlNodeType.Binary:
              case SqlNodeType.In:
                left = Visit(expr.Left);
                right = Visit(expr.Right);
                if (left == null || right == null)
                  return null;
                break;
              default:
                return null;
            }
            break;
          case SqlNodeType.Column:
            switch (right_type)
            {
              case SqlNodeType.Constant:
              case SqlNodeType.Parameter:

                // With the custom filter up to five comparisons pass, since counts 0 to 4 are
                // checked before the increment; without it only the first one passes.
                if (CanUseCustomFilter)
                {
                  if (FilterCount >= 5)
                    return null;
                }
                else
                {
                  if (FilterCount > 0)
                    return null;
                }

                SqlColumn column = (SqlColumn)expr.Left;
                Devart.Data.ColumnMetadata field = Info.GetTable(column.Name);

                if (!field.Filterable)
                  return null;

                // A key field takes only equality, may appear once and can't be mixed with non-key
                // fields; a non-key field can't follow a key field and needs one of the six
                // comparison operators. For example, in Id = 5 AND Name = 'x' the second
                // comparison is rejected.
                if (field.Primary)
                {
                  if (expr.Operation != BinaryOperation.Equals)
                    return null;
                  if (CanUseKeyFilter.Contains(field))
                    return null;
                  if (CanUseKeyFilter.Any(field_ => !field_.Primary))
                    return null;
                }
                else if (CanUseKeyFilter.Any(field_ => field_.Primary))
                  return null;
                else if (!IsComparison(expr.Operation))
                  return null;

                left = Visit(expr.Left);
                if (left == null)
                  return null;

                // Fields whose NativeType is 12 or 13 are rejected, even though the column was
                // already visited.
                if (field.NativeType == 12 || field.NativeType == 13)
                  return null;
                // String constants are bounded by column name length plus the literal's six
                // characters plus value length. A 10-character name with an 85-character value
                // gives 101, which is over 100 and rejected; parameters are not measured.
                if (right_type == SqlNodeType.Constant)
                {
                  if (expr.Right is SqlConstant && ((SqlConstant)expr.Right).Value is string && column.Name.Length + "&cvqu=".Length + ((string)((SqlConstant)expr.Right).Value).Length > 100)
                    return null;
                }

                right = Visit(expr.Right);

                if (right == null)
                  return null;

                // The counters change only after both sides succeed, so a rejected comparison
                // leaves the state unchanged.
                FilterCount++;
                CanUseKeyFilter.Add(field);
                break;
              default:
                return null;
            }
            break;
          case SqlNodeType.Constant:
          case SqlNodeType.Parameter:
            // Only a constant or parameter compared with a column is accepted; two constants
            // return null.
            if (right_type != SqlNodeType.Column)
              return null;
            // Constant-first comparisons are swapped so the column is always on the left; the
            // operator is mirrored and the swapped comparison goes through the column checks.
            SqlBinary swapped = new SqlBinary();
            // For example, 5 < Amount becomes Amount > 5.
            swapped.Operation = Mirror(expr.Operation);
            swapped.Left = expr.Right;
            swapped.Right = expr.Left;
            return VisitBinary(swapped);
          default:
            return null;
        }

        // A new node holds the rewritten operands, so the input tree is left unchanged.
        SqlBinary result = new SqlBinary();
        result.Operation = expr.Operation;
        result.Left = left;
        result.Right = right;

        return result;
      }

      /// <summary>
      /// Reverses the direction of ordering comparisons; equality, inequality and any other
      /// operation come back unchanged.
      /// </summary>
      private static BinaryOperation Mirror(BinaryOperation operation)
      {
        switch (operation)
        {
          case BinaryOperation.LessThan:
            return BinaryOperation.GreaterThan;
          case BinaryOperation.LessThanOrEquals:
            return BinaryOperation.GreaterThanOrEquals;
          case BinaryOperation.GreaterThan:
            return BinaryOperation.LessThan;
          case BinaryOperation.GreaterThanOrEquals:
            return BinaryOperation.LessThanOrEquals;
          default:
            return operation;
        }
      }

      /// <summary>
      /// True only for the six relational operators, so VisitBinary rejects any other operation on
      /// a non-key column.
      /// </summary>
      private static bool IsComparison(BinaryOperation operation)
      {
        switch (operation)
        {
          case BinaryOperation.LessThan:
          case BinaryOperation.LessThanOrEquals:
          case BinaryOperation.NotEquals:
          case BinaryOperation.GreaterThan:
          case BinaryOperation.GreaterThanOrEquals:
          case BinaryOperation.Equals:
            return true;
          default:
            return false;
        }
      }

      #endregion

      #region In

      internal override SqlNode VisitIn(SqlIn expr)
      {
        // IN is accepted only under the custom filter, with a non-empty literal list and an
        // argument; a subquery returns null.
        if (!CanUseCustomFilter || expr.IsSubquery || expr.Expressions == null || expr.Expressions.Count == 0 || expr.Argument == null)
          return null;
        // The list shares the five-comparison cap with earlier filters: with two comparisons
        // already accepted, an IN of four items gives 6 and is rejected.
        if (expr.Expressions.Count + FilterCount > 5)
          return null; // too many items
        var column = Visit(expr.Argument) as SqlColumn;
        if (column == null)
          return null;
        Devart.Data.ColumnMetadata field = Info.GetTable(column.Name);
        if (!field.Filterable)
          return null;
        // Key fields are refused here, in line with VisitBinary letting a key appear only once and
        // only with equality.
        if (field.Primary)
          return null;
        List<SqlBinary> newList = new List<SqlBinary>(expr.Expressions.Count);
        // Each item becomes column = item on its own clone of the column, and any item that fails
        // to visit rejects the whole IN.
        for (int i = 0; i < expr.Expressions.Count; i++)
        {
          SqlNode node = Visit(expr.Expressions[i]);
          if (node == null)
            return null;
          SqlBinary item = new SqlBinary();
          item.Operation = BinaryOperation.Equals;
          item.Left = (SqlColumn)column.Clone();
          item.Right = node;
          newList.Add(item);
        }
        // The counter grows by the item count, so later comparisons see the IN as that many
        // filters.
        FilterCount += newList.Count;
        CanUseKeyFilter.Add(field);
        // The equalities are joined into an OR tree of fixed shape for one to five items; for
        // example, IN (a, b, c) becomes col = a OR (col = b OR col = c).
        if (newList.Count == 1)
          return newList[0];
        if (newList.Count == 2)
        {
          SqlBinary node = new SqlBinary();
          node.Operation = BinaryOperation.Or;
          node.Left = newList[0];
          node.Right = newList[1];
          return node;
        }
        if (newList.Count == 3)
        {
          SqlBinary node = new SqlBinary();
          node.Operation = BinaryOperation.Or;
          node.Left = newList[0];
          node.Right = new SqlBinary() { Operation = BinaryOperation.Or, Left = newList[1], Right = newList[2] };
          return node;
        }
        if (newList.Count == 4)
        {
          SqlBinary node = new SqlBinary();
          node.Operation = BinaryOperation.Or;
          node.Left = new SqlBinary() { Operation = BinaryOperation.Or, Left = newList[0], Right = newList[1] };
          node.Right = new SqlBinary() { Operation = BinaryOperation.Or, Left = newList[2], Right = newList[3] };
          return node;
        }
        if (newList.Count == 5)
        {
          SqlBinary node = new SqlBinary();
          node.Operation = BinaryOperation.Or;
          node.Left = new SqlBinary() { Operation = BinaryOperation.Or, Left = newList[0], Right = newList[1] };
          node.Right = new SqlBinary() { Operation = BinaryOperation.Or, Left = newList[2], Right = new SqlBinary() { Operation = BinaryOperation.Or, Left = newList[3], Right = newList[4] } };
          return node;
        }
        return null;
      }

      #endregion

      #region Cant' use

      /// <summary>
      /// LIKE, unary expressions and BETWEEN have no filter form here, and the null they return
      /// makes the enclosing select unsupported.
      /// </summary>
      internal override SqlNode VisitLike(SqlLike expr)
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

      #endregion

      #endregion

      #region Not filtrable

      /// <summary>
      /// Joins, unions, CASE, EXISTS, aggregates and LIMIT nodes each return null, which rejects
      /// the whole statement wherever they appear.
      /// </summary>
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
      internal override SqlNode VisitAggregateFunction(SqlAggregateFunction expr)
      {
        return null;
      }
      internal override SqlNode VisitLimit(SqlLimit expr)
      {
        return null;
      }

      #endregion

      #endregion
    }
  }
}
