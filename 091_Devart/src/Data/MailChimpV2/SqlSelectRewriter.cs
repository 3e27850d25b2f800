/*
 * Checks whether a parsed SELECT fits the filtering and paging the API supports, and copies it
 * into a new tree if it does. Every Visit override either returns a new node or returns null to
 * reject a construct, and VisitSelect passes any null upward, so RewriteSelect returns null for
 * the whole query. VisitSelect resolves the table's entity definition from FROM before it visits
 * the columns, WHERE, ORDER BY and LIMIT, because those checks read the column metadata through
 * _table. Across one rewrite the visitor records which columns have been filtered, so each column
 * can take at most one condition.
 */
using System.Collections.Generic;
using Devart.Data.Expressions;
using Devart.Data.MailChimp;

namespace Devart.Data.MailChimpV2
{
  internal static class SqlSelectRewriter
  {
    /// <summary>
    /// A new visitor is created and disposed for each call, so the table and the list of filtered
    /// columns start empty every time.
    /// </summary>
    internal static SqlSelect RewriteSelect(IColumnCollection connection, SqlSelect select)
    {
      using (MailChimpSqlRewriter visitor = new MailChimpSqlRewriter(connection))
        return (SqlSelect)select.Accept(visitor);
    }

    class MailChimpSqlRewriter: Expressions.SqlRewriter
    {
      IColumnCollection _connection;
      EntityDefinition _table;
      /// <summary>
      /// Names of the columns already used in a WHERE comparison during this rewrite; a second
      /// comparison on the same column rejects the query.
      /// </summary>
      List<string> _filterColumnsForUsed;

      internal MailChimpSqlRewriter(IColumnCollection connection)
      {
        _connection = connection;
        _filterColumnsForUsed = new List<string>();
      }

      internal void Reset()
      {
        _table = null;
        _filterColumnsForUsed.Clear();
      }

      public override void Dispose()
      {
        _connection = null;
        _table = null;
        _filterColumnsForUsed.Clear();
        _filterColumnsForUsed = null;
      }

      /// <summary>
      /// DISTINCT, HAVING, GROUP BY, an empty column list and scoped statements are rejected before
      /// any work is done.
      /// </summary>
      internal override SqlNode VisitSelect(SqlSelect statement)
      {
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
        SqlSelect retval = new SqlSelect();
        retval.From = Visit(statement.From) as SqlTable;
        if (retval.From == null)
          return null;

        // Must happen before the columns, WHERE and ORDER BY are visited, because VisitOrderItem
        // and VisitBinary look up column metadata in _table.
        _table = (EntityDefinition)_connection.GetColumn(((SqlTable)retval.From).Name);

        for (int i = 0; i < statement.Columns.Count; i++)
        {
          SqlColumn col = (SqlColumn)statement.Columns[i];
          col = Visit(col) as SqlColumn;
          if (col == null)
            return null;
          retval.AddColumn(col);
        }

        if (statement.Where != null)
        {
          retval.Where = Visit(statement.Where);
          if (retval.Where == null)
            return null;
        }
        
        if (statement.OrderBy != null)
        {
          // Exactly one sort column is accepted; ORDER BY a, b rejects the query.
          if (statement.OrderBy.Count != 1)
            return null;
          OrderItem item = statement.OrderBy[0];
          SqlNode node = Visit(item);
          if (node == null)
            return null;
          retval.AddOrderBy(node, item.Ascending);
        }

        if (statement.Limit != null)
        {
          // The entity itself must allow a limit before the LIMIT clause is even inspected.
          if (!((Table)_table).CheckLimit())
            return null;

          retval.Limit = Visit(statement.Limit) as SqlLimit;
          if (retval.Limit == null)
            return null;
        }
        return retval;
      }

      internal override SqlNode VisitJoin(SqlJoin expr)
      {
        return null;
      }

      /// <summary>
      /// Only a node whose Type is Table is accepted, and only its name and alias are copied.
      /// </summary>
      internal override SqlNode VisitTable(SqlTable expr)
      {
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

      /// <summary>
      /// Computed select items are rejected; plain column references are copied by the base
      /// rewriter.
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

      internal override SqlNode VisitConstant(SqlConstant expr)
      {
        SqlConstant cons = new SqlConstant();
        cons.Value = expr.Value;
        cons.ValueType = expr.ValueType;
        return cons;
      }

      /// <summary>
      /// The count, if present, must be a constant that parses as an int no greater than 100: LIMIT
      /// 50 passes, LIMIT 200 is rejected. The offset, if present, must also be a constant.
      /// </summary>
      internal override SqlNode VisitLimit(SqlLimit expr)
      {
        SqlLimit limit = new SqlLimit();
        if (expr.Count != null)
        {
          if (expr.Count.Type != SqlNodeType.Constant)
            return null;
          int c;
          if (!int.TryParse(((SqlConstant)expr.Count).Value.ToString(), out c) || c > 100)
            return null;
          limit.Count = Visit(expr.Count);
          if (limit.Count == null)
            return null;
        }
        if (expr.Offset != null)
        {
          if (expr.Offset.Type != SqlNodeType.Constant)
            return null;
          limit.Offset = Visit(expr.Offset);
          if (limit.Offset == null)
            return null;
        }
        return limit;
      }

      internal override SqlNode VisitNull(SqlNull expr)
      {
        return (SqlNull)expr.Clone();
      }

      /// <summary>
      /// Sorting is allowed only on a plain column whose metadata reports IsNullable; any other
      /// case rejects the query.
      /// </summary>
      internal override SqlNode VisitOrderItem(OrderItem node)
      {
        if (node.Argument.Type != SqlNodeType.Column)
          return null;

        SqlColumn col = (SqlColumn)node.Argument;
        MailChimpField schema = (MailChimpField)_table.GetTable(col.Name);
        if (!schema.IsNullable)
          return null; 
        return Visit(node.Argument);
      }

      /// <summary>
      /// Arithmetic and OR are rejected. A binary on both sides, such as the AND of two
      /// comparisons, is checked one side at a time. A column compared with a constant or parameter
      /// must be searchable and use =, &gt;=, &gt; or &lt;= with the matching flag set in
      /// SupportedFilterOperation, so a &gt;= 3 passes only if GreaterThanOrEqual is supported.
      /// </summary>
      internal override SqlNode VisitBinary(SqlBinary expr)
      {
        if (expr.IsArithmetic)
          return null;
        if (expr.Operation == BinaryOperation.Or)
          return null;
        SqlNodeType left = expr.Left.Type;
        SqlNodeType right = expr.Right.Type;
        SqlNode lres, rres;
        switch (left)
        {
          case SqlNodeType.Binary:
            if (right != SqlNodeType.Binary)
              return null;
            lres = Visit(expr.Left);
            rres = Visit(expr.Right);
            if (lres == null || rres == null)
              return null;
            break;
          case SqlNodeType.Column:
            {
              if (!expr.IsComparison)
                return null;
              switch (right)
              {
                case SqlNodeType.Constant:                  
                case SqlNodeType.Parameter:
                  SqlColumn col1 = (SqlColumn)expr.Left;
                  MailChimpField schema = (MailChimpField)_table.GetTable(col1.Name);

                  if (!schema.IsSearchable)
                    return null;
                  if ((expr.Operation != BinaryOperation.Equals || (schema.SupportedFilterOperation & FilterOperation.Equal) != FilterOperation.Equal) &&
                    (expr.Operation != BinaryOperation.GreaterThanOrEquals || (schema.SupportedFilterOperation & FilterOperation.GreaterThanOrEqual) != FilterOperation.GreaterThanOrEqual) &&
                    (expr.Operation != BinaryOperation.GreaterThan || (schema.SupportedFilterOperation & FilterOperation.GreaterThan) != FilterOperation.GreaterThan) &&
                    (expr.Operation != BinaryOperation.LessThanOrEquals || (schema.SupportedFilterOperation & FilterOperation.LessThanOrEqual) != FilterOperation.LessThanOrEqual))
                    return null;

                  // Limits each column to one condition: a >= 1 AND a <= 5 is rejected at its
                  // second comparison because a has already been recorded.
                  if (_filterColumnsForUsed.Contains(schema.Name))
                    return null;

                  _filterColumnsForUsed.Add(schema.Name);
                  lres = Visit(expr.Left);
                  if (lres == null)
                    return null;
                  rres = Visit(expr.Right);

                  break;
                default:
                  return null;
              }
              break;
            }
          // A constant on the left is swapped so the column comes first, e.g. 5 = a becomes a = 5;
          // the operator is mirrored, e.g. 5 > a becomes a < 5, and the column checks then apply.
          case SqlNodeType.Constant:
          case SqlNodeType.Parameter:
            if (right != SqlNodeType.Column)
              return null;
            SqlBinary mirrored = new SqlBinary();
            mirrored.Operation = MirrorOperation(expr.Operation);
            mirrored.Left = expr.Right;
            mirrored.Right = expr.Left;
            return VisitBinary(mirrored);
          default:
            return null;
        }
        SqlBinary binary = new SqlBinary();
        binary.Operation = expr.Operation;
        binary.Left = lres;
        binary.Right = rres;
        return binary;
      }

      /// <summary>
      /// Swaps the direction of ordering comparisons so that the operands can change sides;
      /// equality and all other operations come back unchanged.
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
  }
}
