/*
 * Rewrites a parsed SELECT into the reduced form that the Magento service can execute, or yields
 * null when any part cannot be sent to it. Transform runs a Rewriter visitor over the statement.
 * VisitSelect rebuilds the table, the plain columns, WHERE, ORDER BY and LIMIT. Each visit method
 * returns a fresh node or null, and a null at any depth makes the whole result null. The rewriter
 * keeps per-statement state: the table's metadata object, looked up from FROM and read by every
 * filter visit, and the list of fields already filtered on. Objects without search-criteria
 * support accept only equality filters on distinct fields joined by AND. With that support, OR,
 * IN, LIKE and NOT forms are accepted, subject to each field's Filterable, Sortable and
 * equality-only flags.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using Devart.Data.Expressions;


namespace Devart.Data.Magento2
{
  /// <summary>
  /// Transforms SqlSelect statement to subset, which Magento REST / SOAP  service supports.
  /// </summary>
  internal static class MagentoSelectTransformer
  {
    internal static SqlSelect Transform(IServiceMetadata metadata, SqlSelect select)
    {
      using (Rewriter rewriter = new Rewriter(metadata))
        return (SqlSelect)select.Accept(rewriter);
    }

    private sealed class Rewriter : SqlRewriter
    {
      private IServiceMetadata metadata;

      /// <summary>
      /// Fields already used in WHERE; without search criteria, a second condition on the same
      /// field is refused.
      /// </summary>
      private List<MetadataField> whereColumns;

      private MagentoMetadataObject mdObject;
      private bool isNot;
      /// <summary>
      /// orLevel holds the nesting depth of the first OR seen, with -1 meaning none yet; level is
      /// the current depth and starts at 1.
      /// </summary>
      private int orLevel;
      private int level;


      internal Rewriter(IServiceMetadata metadata)
      {
        this.metadata = metadata;
        whereColumns = new List<MetadataField>();
        orLevel = -1;
        level = 1;
      }

      internal void Reset()
      {
        mdObject = null;
        whereColumns.Clear();
      }

      public override void Dispose()
      {
        metadata = null;
        mdObject = null;
        whereColumns = null;
      }

      internal override SqlNode VisitSelect(SqlSelect statement)
      {
        // DISTINCT, GROUP BY, HAVING, an empty column list and a scoped statement cannot be
        // expressed to the service, so they reject the statement.
        if (statement.IsDistinct || statement.Having != null || statement.HasGroupBy)
          return null;

        if (statement.Columns == null || statement.Columns.Count < 1 || (statement.Scoped))
          return null;

        SqlSelect select = new SqlSelect();

        // FROM must be a plain table; joins, unions and other sources visit to null.
        select.From = Visit(statement.From) as SqlTable;
        if (select.From == null)
          return null;

        // mdObject must be set before columns and WHERE are visited, because the filter visits
        // read the field flags from it.
        mdObject = (MagentoMetadataObject)(metadata.GetObject(((SqlTable)select.From).Name));

        // Columns
        for (int i = 0; i < statement.Columns.Count; i++)
        {
          SqlColumn c = statement.Columns[i];
          c = Visit(c) as SqlColumn;
          if (c == null)
            return null;

          select.AddColumn(c);
        }

        // WHERE
        if (statement.Where != null)
        {
          select.Where = Visit(statement.Where);
          if (select.Where == null)
            return null;
        }

        // OrderBy
        if (statement.OrderBy != null)
        {
          // Sorting and limiting both require search-criteria support and are refused for objects
          // that have a parent entity.
          if (!mdObject.SearchCriteria || !string.IsNullOrEmpty(mdObject.ParentEntity))
            return null;

          if (statement.OrderBy.Count < 1)
            return null;
          foreach (OrderItem o in statement.OrderBy)
          {
            SqlNode order = Visit(o);
            if (order == null)
              return null;

            select.AddOrderBy(order, o.Ascending);
          }
        }

        if (statement.Limit != null)
        {
          if (!mdObject.SearchCriteria || !string.IsNullOrEmpty(mdObject.ParentEntity))
            return null;
          select.Limit = Visit(statement.Limit as SqlLimit) as SqlLimit;
          if (select.Limit == null)
            return null;
        }

        return select;
      }

      internal override SqlNode VisitJoin(SqlJoin expr)
      {
        SqlNode node = null;
        return node;
      }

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
        SqlNode node = null;
        return node;
      }

      internal override SqlNode VisitCase(SqlCase expr)
      {
        SqlNode node = null;
        return node;
      }

      internal override SqlNode VisitColumn(SqlColumn expr)
      {
        // Computed column expressions are refused; only plain column references pass through.
        if (expr.IsExpression)
          return null;
        return (SqlColumn)base.VisitColumn(expr);
      }

      internal override SqlNode VisitExists(SqlExists expr)
      {
        SqlNode node = null;
        return node;
      }

      internal override SqlNode VisitAggregateFunction(SqlAggregateFunction expr)
      {
        SqlNode node = null;
        return node;
      }

      internal override SqlNode VisitConstant(SqlConstant expr)
      {
        SqlNode node = new SqlConstant
        {
          Value = expr.Value,
          ValueType = expr.ValueType,
        };
        return node;
      }

      internal override SqlNode VisitLimit(SqlLimit expr)
      {
        SqlLimit limit = new SqlLimit();
        // OFFSET is refused, and a count must be an integer constant of at most 100: LIMIT 50
        // passes, while LIMIT 101 or a parameter count yields null. A limit with no count passes
        // as an empty limit.
        if (expr.Offset != null)
          return null;

        if (expr.Count != null)
        {
          if (expr.Count.Type != SqlNodeType.Constant)
            return null;
          int val;
          if (!int.TryParse(((SqlConstant)expr.Count).Value.ToString(), out val) || val > 100)
            return null;
          limit.Count = Visit(expr.Count);
          if (limit.Count == null)
            return null;
        }

        return limit;
      }

      internal override SqlNode VisitNull(SqlNull expr)
      {
        SqlNode node = (SqlNull)expr.Clone();
        return node;
      }

      internal override SqlNode VisitOrderItem(OrderItem node)
      {
        // Only a plain column whose metadata marks it Sortable can be ordered by.
        if (node.Argument.Type != SqlNodeType.Column)
          return null;

        SqlColumn column = (SqlColumn)node.Argument;

        MagentoMetadataField mdField = (MagentoMetadataField)mdObject.GetField(column.Name);
        if (!mdField.Sortable)
          return null;

        return Visit(node.Argument);
      }
      internal override SqlNode VisitBinary(SqlBinary expr)
      {
        // Arithmetic operators cannot be sent to the service.
        if (expr.IsArithmetic)
          return null;

        if (expr.Operation == BinaryOperation.Or && !mdObject.SearchCriteria)
          return null;
        // An AND is allowed before any OR has been seen, or at the same depth as the first OR. For
        // "a=1 AND (b=2 OR c=3)", the AND at depth 1 passes and the OR then sets orLevel to 2. For
        // "(a=1 AND b=2) OR c=3", the OR sets orLevel to 1, and the AND at depth 2 is refused.
        if (expr.Operation == BinaryOperation.And && orLevel > 0 && orLevel != level)
          return null;

        if (expr.Operation == BinaryOperation.Or && orLevel < 0)
          orLevel = level;

        SqlNodeType leftType = expr.Left.Type;
        SqlNodeType rightType = expr.Right.Type;

        SqlNode left, right;

        switch (leftType)
        {
          case SqlNodeType.Binary:
          case SqlNodeType.Unary:
          case SqlNodeType.Like:
          case SqlNodeType.In:
            {
              // Logical operands must both be conditions, never a column or constant mixed with a
              // condition.
              if (rightType != SqlNodeType.Binary && rightType != SqlNodeType.Unary && rightType != SqlNodeType.Like && rightType != SqlNodeType.In)
                return null;

              // Each operand is visited one level deeper, and level is restored after each visit
              // so both siblings share the same depth.
              int l1 = level;
              level++;
              left = Visit(expr.Left);
              level = l1;
              level++;
              right = Visit(expr.Right);
              level = l1;
              if (left == null || right == null)
                return null;
            }
            break;
          case SqlNodeType.Column:
            // A column operand must be compared against a constant, NULL or parameter.
            if (!expr.IsComparison)
              return null;

            if (rightType != SqlNodeType.Constant && rightType != SqlNodeType.Null && rightType != SqlNodeType.Parameter)
              return null;

            SqlColumn column = (SqlColumn)expr.Left;

            MagentoMetadataField mdField = (MagentoMetadataField)mdObject.GetField(column.Name);

            if (!mdField.Filterable)
              return null;

            // Fields limited to equality filtering refuse every other comparison.
            if (mdField.OnlyEqualFilterSupports && expr.Operation != BinaryOperation.Equals)
              return null;

            // Without search criteria, only a single equality per field can be sent.
            if (!mdObject.SearchCriteria)
            {
              if (expr.Operation != BinaryOperation.Equals || whereColumns.Contains(mdField))
                return null;
            }

            if (!whereColumns.Contains(mdField))
              whereColumns.Add(mdField);

            // Complex (nested) fields cannot be filtered on.
            if (mdField.IsComplexType)
              return null;

            left = Visit(expr.Left);
            if (left == null)
              return null;

            right = Visit(expr.Right);
            break;
          case SqlNodeType.Constant:
          case SqlNodeType.Parameter:
            // Only constant-versus-column pairs are swapped: 5 < Qty is revisited as Qty > 5 and
            // then checked as an ordinary column comparison.
            if (rightType != SqlNodeType.Column)
              return null;

            // A constant or parameter on the left is swapped to the right, so the column is always
            // on the left, and the operator is mirrored.
            return VisitBinary(new SqlBinary { Operation = MirrorOperation(expr.Operation), Left = expr.Right, Right = expr.Left });
          default:
            return null;
        }

        SqlBinary binary = new SqlBinary();
        binary.Operation = expr.Operation;
        binary.Left = left;
        binary.Right = right;

        return binary;
      }

      /// <summary>
      /// Only ordering comparisons are reversed; equality and every other operation read the same
      /// after a swap and are returned unchanged.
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
        // Every unary filter requires search-criteria support.
        if (!mdObject.SearchCriteria)
          return null;

        SqlNode operand = null;
        switch (expr.Operation)
        {
          case UnaryOperation.Not:
            switch (expr.Argument.Type)
            {
              // NOT is accepted only around IN or LIKE; isNot is raised just for the duration of
              // the operand visit.
              case SqlNodeType.In:
              case SqlNodeType.Like:
                isNot = true;
                operand = Visit(expr.Argument);
                isNot = false;
                break;
              default:
                return null;
            }

            break;
          // IS NULL is refused outright.
          case UnaryOperation.IsNull:
            return null;
          default:
            {
              // Other unary operations apply only to a plain column that is filterable, accepts
              // more than equality and is not complex; constants and all other arguments are
              // refused.
              switch (expr.Argument.Type)
              {
                case SqlNodeType.Constant:
                  return null;
                case SqlNodeType.Column:
                  SqlColumn column = (SqlColumn)expr.Argument;
                  MagentoMetadataField mdField = (MagentoMetadataField)mdObject.GetField(column.Name);
                  if (!mdField.Filterable)
                    return null;
                  if (mdField.OnlyEqualFilterSupports)
                    return null;

                  if (!whereColumns.Contains(mdField))
                    whereColumns.Add(mdField);

                  if (mdField.IsComplexType)
                    return null;

                  operand = Visit(expr.Argument);
                  break;
                default:
                  return null;
              }
            }
            break;
        }

        if (operand == null)
          return null;

        SqlUnary unary = new SqlUnary();
        unary.Argument = operand;
        unary.Operation = expr.Operation;

        return unary;
      }

      internal override SqlNode VisitLike(SqlLike expr)
      {
        // LIKE needs search criteria, no ESCAPE clause, a plain column on the left and a constant
        // pattern; enum fields are refused as well.
        if (!mdObject.SearchCriteria)
          return null;

        if (expr.Escape != null)
          return null;

        if (expr.Argument.Type != SqlNodeType.Column)
          return null;

        if (expr.Pattern.Type != SqlNodeType.Constant)
          return null;

        MagentoMetadataField mdField = (MagentoMetadataField)mdObject.GetField(((SqlColumn)expr.Argument).Name);

        if (mdField.Enum)
          return null;

        if (!mdField.Filterable)
          return null;

        if (mdField.OnlyEqualFilterSupports)
          return null;
        
        if (!whereColumns.Contains(mdField))
          whereColumns.Add(mdField);

        if (mdField.IsComplexType)
          return null;

        if (mdField.IsComplexType)
          return null;

        SqlColumn argument = Visit(expr.Argument) as SqlColumn;
        if (argument == null || argument.IsExpression)
          return null;

        SqlNode pattern = Visit(expr.Pattern);
        if (pattern == null)
          return null;

        // The rebuilt LIKE carries only the argument and pattern, since an escape was already
        // refused above.
        SqlLike like = new SqlLike();
        like.Argument = argument;
        like.Pattern = pattern;

        return like;
      }

      internal override SqlNode VisitBetween(SqlBetween expr)
      {
        SqlNode node = null;
        return node;
      }

      internal override SqlNode VisitIn(SqlIn expr)
      {
        if (!mdObject.SearchCriteria)
          return null;

        // IN needs a non-empty literal list over a plain column; subqueries are refused.
        if (expr.IsSubquery || expr.Expressions == null || expr.Expressions.Count == 0 || expr.Argument == null || expr.Argument.Type != SqlNodeType.Column)
          return null;

        MagentoMetadataField mdField = (MagentoMetadataField)mdObject.GetField(((SqlColumn)expr.Argument).Name);
        if (!mdField.Filterable)
          return null;

        if (mdField.OnlyEqualFilterSupports)
          return null;

        if (!whereColumns.Contains(mdField))
          whereColumns.Add(mdField);

        if (mdField.IsComplexType)
          return null;

        SqlColumn argument = Visit(expr.Argument) as SqlColumn;
        if (argument == null)
          return null;

        // Every list item must rewrite on its own, so one unsupported item rejects the whole IN.
        List<SqlNode> list = new List<SqlNode>(expr.Expressions.Count);
        foreach (SqlNode node in expr.Expressions)
        {
          SqlNode interval = Visit(node);
          if (interval == null)
            return null;

          list.Add(interval);
        }

        SqlIn @in = new SqlIn(argument, list);

        return @in;
      }
    }
  }
}
