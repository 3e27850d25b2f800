/*
 * Rewrites a SELECT or a UNION chain so that column aliases and literal types line up with the
 * columns they are used with. RewriteStatement accepts only those two node types and throws for
 * any other. In a union, the left side is cast to a select, and the right side recurses while it
 * is another union. Each select goes through AliasAndTypeRewriter. That rewriter names unaliased
 * expression columns, moves the column to the left of a comparison, and converts constants or
 * retypes parameters to the column's known type in comparisons, IN, BETWEEN and LIKE.
 */
using System;
using Devart.Data.Expressions;

namespace Devart.Data
{
  internal static class SqlStatementRewriter
  {
    internal static SqlNode RewriteStatement(SqlNode statement)
    {
      switch (statement.Type)
      {
      case SqlNodeType.Select:
        return RewriteSelect((SqlSelect)statement);
      case SqlNodeType.Union:
        return RewriteUnion((SqlUnion)statement);
      }
      throw new InvalidOperationException(string.Format("Statement type '{0}' is not supported.", statement.Type));
    }

    private static SqlUnion RewriteUnion(SqlUnion union)
    {
      SqlSelect left = (SqlSelect)union.Left;
      SqlSelect newLeft = RewriteSelect(left);
      SqlInput right = union.Right;
      SqlInput rewrittenRight;
      if (right.Type != SqlNodeType.Select)
        rewrittenRight = RewriteUnion((SqlUnion)right);
      else
        rewrittenRight = RewriteSelect((SqlSelect)right);
      SqlInput newRight = rewrittenRight;
      // Sides are compared by reference: a new SqlUnion is built only when either side came back
      // as a different object, otherwise the original is returned.
      if (left != newLeft || right != newRight)
      {
        SqlUnion result = new SqlUnion();
        result.UnionType = union.UnionType;
        result.Left = newLeft;
        result.Right = newRight;
        return result;
      }
      return union;
    }

    private static SqlSelect RewriteSelect(SqlSelect select)
    {
      // A new rewriter is used for each select, and the result is cast back, so rewriting a select
      // must yield a select.
      using (AliasAndTypeRewriter rewriter = new AliasAndTypeRewriter())
        return (SqlSelect)(select.Accept(rewriter));
    }

    private class AliasAndTypeRewriter : SqlRewriter
    {
      internal override SqlNode VisitSelect(SqlSelect expr)
      {
        SqlSelect select = base.VisitSelect(expr) as SqlSelect;
        if (select != null)
        {
          // Numbering is per select and counts only expression columns lacking an alias. Example:
          // columns a, x+1, y*2 AS z, COUNT(*) give x+1 the alias Column1 and COUNT(*) the alias
          // Column2.
          int columnNumber = 1;
          if (select.Columns == null)
            throw new InvalidOperationException("There are no columns for this SQL statement.");
          foreach (var column in select.Columns)
            if (column.IsExpression && string.IsNullOrEmpty(column.Alias))
              column.Alias = "Column" + columnNumber++;
        }

        return select;
      }

      internal override SqlNode VisitBinary(SqlBinary expr)
      {
        // Operands are rewritten first, so nested comparisons are already adjusted when this one
        // is examined.
        SqlNode left = expr.Left.Accept(this);
        SqlNode right = expr.Right.Accept(this);

        BinaryOperation operation = expr.Operation;

        // A literal or parameter left of a column is moved to the right so the checks below see
        // the column first, for example 5 < t.a becomes t.a > 5.
        if (left.Type == SqlNodeType.Constant || left.Type == SqlNodeType.Parameter)
          if (right.Type == SqlNodeType.Column)
            operation = Transpose(ref left, ref right, expr.Operation);

        if (left.Type == SqlNodeType.Column)
        {
          if (right.Type == SqlNodeType.Constant)
            ContextualizeConstant((SqlConstant)right, (SqlColumn)left);
          else if (right.Type == SqlNodeType.Parameter)
          {
            // A parameter takes the column's type only when that type is known and differs;
            // constants are converted through ContextualizeConstant instead.
            var column = (SqlColumn)left;
            SqlParameter parameter = (SqlParameter)right;
            if (column.ColumnType != SqlDataType.Unknown && column.ColumnType != parameter.DataType)
              parameter.DataType = column.ColumnType;
          }
        }
        else if (left.Type == SqlNodeType.Constant && right.Type == SqlNodeType.Column)
          ContextualizeConstant((SqlConstant)left, (SqlColumn)right);
        else if (left.Type == SqlNodeType.Unary && ((SqlUnary)left).Argument.Type == SqlNodeType.Column)
          if (right.Type == SqlNodeType.Constant)
            ContextualizeConstant((SqlConstant)right, (SqlColumn)((SqlUnary)left).Argument);
          else if (right.Type == SqlNodeType.Parameter)
          {
            // Covers the negated column that Transpose builds: 10 - t.a became -(t.a) + 10, and
            // the 10 or a parameter in its place is typed from t.a.
            var column = (SqlColumn)((SqlUnary)left).Argument;
            SqlParameter parameter = (SqlParameter)(right);
            if (column.ColumnType != SqlDataType.Unknown && column.ColumnType != parameter.DataType)
              parameter.DataType = column.ColumnType;
          }

        // A new SqlBinary is returned every time. The constant-left branch above is reached for
        // Divide, Concat and Modulus, which Transpose leaves in order, as in 'x' || t.name.
        return new SqlBinary(operation, left, right);
      }

      internal override SqlNode VisitIn(SqlIn expr)
      {
        SqlIn inExpr = (SqlIn)(base.VisitIn(expr));

        // Only a literal value list with a column argument is handled; a subquery IN or a
        // non-column argument is returned as the base rewrite produced it.
        if (inExpr.Argument.Type == SqlNodeType.Column && !inExpr.IsSubquery)
        {
          SqlColumn column = (SqlColumn)inExpr.Argument;
          foreach (SqlNode item in inExpr.Expressions)
          {
            if (item is SqlConstant)
              ContextualizeConstant((SqlConstant)item, (SqlColumn)inExpr.Argument);
            else if (item is SqlParameter)
            {
              SqlParameter parameter = (SqlParameter)item;
              if (column.ColumnType != SqlDataType.Unknown && column.ColumnType != parameter.DataType)
                parameter.DataType = column.ColumnType;
            }
          }
        }

        return inExpr;
      }

      internal override SqlNode VisitBetween(SqlBetween expr)
      {
        SqlBetween between = (SqlBetween)(base.VisitBetween(expr));

        // Begin and end are typed independently, so one may be a constant and the other a
        // parameter.
        if (between.Argument.Type == SqlNodeType.Column)
        {
          SqlColumn column = (SqlColumn)between.Argument;
          if (between.Begin.Type == SqlNodeType.Constant)
            ContextualizeConstant((SqlConstant)between.Begin, column);
          else if (between.Begin.Type == SqlNodeType.Parameter)
          {
            SqlParameter beginParameter = (SqlParameter)between.Begin;
            if (column.ColumnType != SqlDataType.Unknown && column.ColumnType != beginParameter.DataType)
              beginParameter.DataType = column.ColumnType;
          }

          if (between.End.Type == SqlNodeType.Constant)
            ContextualizeConstant((SqlConstant)between.End, column);
          else if (between.End.Type == SqlNodeType.Parameter)
          {
            SqlParameter endParameter = (SqlParameter)between.End;
            if (column.ColumnType != SqlDataType.Unknown && column.ColumnType != endParameter.DataType)
              endParameter.DataType = column.ColumnType;
          }
        }

        return between;
      }

      internal override SqlNode VisitLike(SqlLike expr)
      {
        SqlLike like = (SqlLike)(base.VisitLike(expr));

        if (like.Argument.Type == SqlNodeType.Column)
        {
          SqlColumn column = (SqlColumn)like.Argument;
          if (like.Pattern.Type == SqlNodeType.Constant)
            ContextualizeConstant((SqlConstant)like.Pattern, (SqlColumn)column);
          else if (like.Pattern.Type == SqlNodeType.Parameter)
          {
            SqlParameter parameter = (SqlParameter)like.Pattern;
            if (column.ColumnType != SqlDataType.Unknown && column.ColumnType != parameter.DataType)
              parameter.DataType = column.ColumnType;
          }
        }

        return like;
      }

      private void ContextualizeConstant(SqlConstant constant, SqlColumn column)
      {
        // Nothing changes when the types already match or the column type is Unknown.
        if (constant.ValueType != column.ColumnType && column.ColumnType != SqlDataType.Unknown)
        {
          // Column types not listed below leave the constant unchanged.
          switch (column.ColumnType)
          {
          // Byte and Decimal columns keep the constant's value and type as they are.
          case SqlDataType.Byte:
            return;
          case SqlDataType.Decimal:
            return;
          case SqlDataType.DateTime:
          case SqlDataType.Time:
          case SqlDataType.Date:
            // Only string values are parsed, with DateTime.Parse under the current culture, which
            // throws FormatException on text it cannot read.
            constant.Value = ToDateTime(constant.Value);
            constant.ValueType = column.ColumnType;
            return;
          case SqlDataType.Boolean:
            // Example: "1" becomes true, "0" false, "True" parses to true; any other text makes
            // Boolean.Parse throw.
            constant.Value = ToBoolean(constant.Value);
            constant.ValueType = column.ColumnType;
            return;
          case SqlDataType.Double:
            // Only the type tag changes; the stored value is not converted.
            constant.ValueType = column.ColumnType;
            return;
          case SqlDataType.String:
            // A date literal compared with a string column returns to its source text when that
            // text was kept; otherwise it stays a date.
            if (constant.ValueType == SqlDataType.DateTime || constant.ValueType == SqlDataType.Date)
              if (!string.IsNullOrEmpty(constant.OriginalValue))
              {
                constant.Value = constant.OriginalValue;
                constant.ValueType = column.ColumnType;
              }
            return;
          }
        }
      }

      private static object ToDateTime(object value)
      {
        if (value != null && value is string)
          return DateTime.Parse((string)value);
        return value;
      }

      private static object ToBoolean(object value)
      {
        if (value != null && value is string)
        {
          if (value.ToString() == "0")
            return false;
          else if (value.ToString() == "1")
            return true;
          return Boolean.Parse((string)value);
        }
        return value;
      }

      private BinaryOperation Transpose(ref SqlNode nodeLeft, ref SqlNode nodeRight, BinaryOperation operation)
      {
        BinaryOperation result = operation;
        switch (operation)
        {
        // Divide, Concat and Modulus keep their operand order, since swapping would change the
        // result.
        case BinaryOperation.Divide:
        case BinaryOperation.Concat:
        case BinaryOperation.Modulus:
          return result;
        }

        // The swap happens before the operator is chosen, so the default case returns swapped
        // operands with the same operator, as for Equals or Plus.
        SqlNode temp = nodeRight;
        nodeRight = nodeLeft;
        nodeLeft = temp;
        switch (operation)
        {
        case BinaryOperation.LessThan:
          result = BinaryOperation.GreaterThan;
          break;
        case BinaryOperation.LessThanOrEquals:
          result = BinaryOperation.GreaterThanOrEquals;
          break;
        case BinaryOperation.GreaterThan:
          result = BinaryOperation.LessThan;
          break;
        case BinaryOperation.GreaterThanOrEquals:
          result = BinaryOperation.LessThanOrEquals;
          break;
        // a - b becomes -b + a; for example, 10 - t.a turns into -(t.a) + 10, with the column now
        // inside the left operand.
        case BinaryOperation.Minus:
          result = BinaryOperation.Plus;
          nodeLeft = new SqlUnary(UnaryOperation.Minus, nodeLeft);
          break;
        default:
          return result;
        }

        return result;
      }
    }
  }
}
