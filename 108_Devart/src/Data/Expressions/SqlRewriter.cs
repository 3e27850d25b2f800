/*
 * Builds a new copy of a SQL node tree. Each Visit method creates a fresh node of the same kind,
 * copies its plain properties and rebuilds every child through Visit, which hands this rewriter to
 * the child's Accept. Because children are reached only through Visit, a subclass can override one
 * method to reshape or reject that kind of node wherever it occurs, and the rest of the tree is
 * still rebuilt here. Optional children are visited only when present. The class keeps no state,
 * so Dispose is empty here and exists for subclasses to override.
 */
namespace Devart.Data.Expressions
{
  using System;
  using System.Collections.Generic;

  internal class SqlRewriter : IDisposable
  {
    public virtual void Dispose()
    {
    }

    /// <summary>
    /// Calls Accept on the node directly, so passing null throws NullReferenceException; children
    /// that may be absent are null-checked by the callers below, and unchecked ones such as
    /// Binary's Left and Right must be set.
    /// </summary>
    internal SqlNode Visit(SqlNode node)
    {
      return node.Accept(this);
    }

    /// <summary>
    /// The operation is copied unchanged and Left is rebuilt before Right.
    /// </summary>
    internal virtual SqlNode VisitBinary(SqlBinary expr)
    {
      SqlBinary out_expr = new SqlBinary();
      out_expr.Operation = expr.Operation;
      out_expr.Left = Visit(expr.Left);
      out_expr.Right = Visit(expr.Right);
      return out_expr;
    }

    /// <summary>
    /// When and Then are parallel lists read at the same index, so Then must hold at least as many
    /// entries as When; WHEN a THEN 1 WHEN b THEN 2 yields When [a', b'] and Then [1', 2']. If When
    /// is null, Then is never read and stays unset on the copy.
    /// </summary>
    internal virtual SqlNode VisitCase(SqlCase expr)
    {
      SqlCase out_expr = new SqlCase();
      if (expr.Input != null)
        out_expr.Input = Visit(expr.Input);
      if (expr.When != null)
      {
        out_expr.When = new List<SqlNode>(expr.When.Count);
        out_expr.Then = new List<SqlNode>(expr.When.Count);
        for (int i = 0; i < expr.When.Count; i++)
        {
          out_expr.When.Add(Visit(expr.When[i]));
          out_expr.Then.Add(Visit(expr.Then[i]));
        }
      }
      if (expr.Else != null)
        out_expr.Else = Visit(expr.Else);
      return out_expr;
    }

    internal virtual SqlNode VisitCast(SqlCast expr)
    {
      SqlCast out_expr = new SqlCast();
      out_expr.TypeName = expr.TypeName;
      out_expr.Input = Visit(expr.Input);
      return out_expr;
    }

    internal virtual SqlNode VisitUnary(SqlUnary expr)
    {
      SqlUnary out_expr = new SqlUnary();
      out_expr.Operation = expr.Operation;
      out_expr.Argument = Visit(expr.Argument);
      return out_expr;
    }

    /// <summary>
    /// Expression is visited only when IsExpression is true; otherwise it stays unset on the copy
    /// and is never passed to Visit.
    /// </summary>
    internal virtual SqlNode VisitColumn(SqlColumn expr)
    {
      SqlColumn out_expr = new SqlColumn();
      out_expr.Name = expr.Name;
      out_expr.Alias = expr.Alias;
      out_expr.TableName = expr.TableName;
      out_expr.OwnerAlias = expr.OwnerAlias;
      out_expr.ColumnType = expr.ColumnType;
      if (expr.IsExpression)
        out_expr.Expression = Visit(expr.Expression);
      return out_expr;
    }

    internal virtual SqlNode VisitConstant(SqlConstant expr)
    {
      SqlConstant out_expr = new SqlConstant();
      out_expr.Value = expr.Value;
      out_expr.ValueType = expr.ValueType;
      out_expr.OriginalValue = expr.OriginalValue;
      return out_expr;
    }

    internal virtual SqlNode VisitNull(SqlNull expr)
    {
      return new SqlNull();
    }

    /// <summary>
    /// Right is rebuilt before Left, so a subclass that records state during the walk sees the
    /// right input first. The SqlInput casts let a null result through but throw
    /// InvalidCastException if an override returns some other node type.
    /// </summary>
    internal virtual SqlNode VisitJoin(SqlJoin expr)
    {
      SqlJoin out_expr = new SqlJoin();
      out_expr.JoinType = expr.JoinType;
      out_expr.Scoped = expr.Scoped;
      out_expr.Alias = expr.Alias;
      out_expr.Right = (SqlInput)Visit(expr.Right);
      out_expr.Left = (SqlInput)Visit(expr.Left);
      if (expr.Condition != null)
        out_expr.Condition = Visit(expr.Condition);
      return out_expr;
    }

    /// <summary>
    /// Clauses are rebuilt in a fixed order: columns, From, Where, GroupBy, Having, OrderBy, Limit.
    /// </summary>
    internal virtual SqlNode VisitSelect(SqlSelect expr)
    {
      SqlSelect out_expr = new SqlSelect();
      out_expr.Alias = expr.Alias;
      out_expr.IsDistinct = expr.IsDistinct;
      out_expr.Scoped = expr.Scoped;

      // Each column result must be a SqlColumn or the cast throws; a null result is added as null.
      for (int i = 0; i < expr.Columns.Count; i++)
        out_expr.AddColumn((SqlColumn)Visit(expr.Columns[i]));
      if (expr.From != null)
        out_expr.From = (SqlInput)Visit(expr.From);
      if (expr.Where != null)
        out_expr.Where = Visit(expr.Where);
      if (expr.HasGroupBy)
      {
        for (int i = 0; i < expr.GroupBy.Count; i++)
          out_expr.AddGroupBy(Visit(expr.GroupBy[i]));
      }
      if (expr.Having != null)
        out_expr.Having = Visit(expr.Having);
      if (expr.HasOrderBy)
      {
        for (int i = 0; i < expr.OrderBy.Count; i++)
        {
          OrderItem order = expr.OrderBy[i];
          // Only the item's Argument is visited and Ascending is reused, so VisitOrderItem is not
          // reached from here.
          out_expr.AddOrderBy(Visit(order.Argument), order.Ascending);
        }
      }
      if (expr.Limit != null)
        out_expr.Limit = (SqlLimit)Visit(expr.Limit);

      return out_expr;
    }

    internal virtual SqlNode VisitTable(SqlTable expr)
    {
      SqlTable out_expr = new SqlTable();
      out_expr.Alias = expr.Alias;
      out_expr.Name = expr.Name;
      out_expr.CustomQuery = expr.CustomQuery;

      return out_expr;
    }

    internal virtual SqlNode VisitUnion(SqlUnion expr)
    {
      SqlUnion out_expr = new SqlUnion();
      out_expr.Alias = expr.Alias;
      out_expr.Scoped = expr.Scoped;
      out_expr.UnionType = expr.UnionType;
      out_expr.Right = (SqlInput)Visit(expr.Right);
      out_expr.Left = (SqlInput)Visit(expr.Left);
      return out_expr;
    }

    internal virtual SqlNode VisitExists(SqlExists expr)
    {
      SqlExists out_expr = new SqlExists();
      out_expr.Argument = (SqlInput)Visit(expr.Argument);
      return out_expr;
    }

    internal virtual SqlNode VisitAggregateFunction(SqlAggregateFunction expr)
    {
      SqlAggregateFunction out_expr = new SqlAggregateFunction();
      out_expr.IsDistinct = expr.IsDistinct;
      out_expr.AggregationType = expr.AggregationType;
      out_expr.Argument = Visit(expr.Argument);
      return out_expr;
    }

    /// <summary>
    /// Arguments must be non-null; order is kept, and a call with zero arguments gets an empty list
    /// rather than null.
    /// </summary>
    internal virtual SqlNode VisitCoreFunction(SqlCoreFunction expr)
    {
      SqlCoreFunction out_expr = new SqlCoreFunction(expr.Name);
      out_expr.Arguments = new List<SqlNode>(expr.Arguments.Count);
      for (int i = 0; i < expr.Arguments.Count; i++)
        out_expr.Arguments.Add(Visit(expr.Arguments[i]));
      return out_expr;
    }

    /// <summary>
    /// Count and Offset are each optional, so a limit with neither comes back as an empty SqlLimit.
    /// </summary>
    internal virtual SqlNode VisitLimit(SqlLimit expr)
    {
      SqlLimit out_expr = new SqlLimit();
      if (expr.Count != null)
        out_expr.Count = Visit(expr.Count);
      if (expr.Offset != null)
        out_expr.Offset = Visit(expr.Offset);
      return out_expr;
    }

    internal virtual SqlNode VisitParameter(SqlParameter expr)
    {
      SqlParameter out_expr = new SqlParameter();
      out_expr.Name = expr.Name;
      out_expr.DataType = expr.DataType;

      return out_expr;
    }

    internal virtual SqlNode VisitLike(SqlLike expr)
    {
      SqlLike out_expr = new SqlLike();
      if (expr.Argument != null)
        out_expr.Argument = Visit(expr.Argument);
      if (expr.Pattern != null)
        out_expr.Pattern = Visit(expr.Pattern);
      if (expr.Escape != null)
        out_expr.Escape = Visit(expr.Escape);
      return out_expr;
    }

    internal virtual SqlNode VisitBetween(SqlBetween expr)
    {
      SqlBetween out_expr = new SqlBetween();
      if (expr.Argument != null)
        out_expr.Argument = Visit(expr.Argument);
      if (expr.Begin != null)
        out_expr.Begin = Visit(expr.Begin);
      if (expr.End != null)
        out_expr.End = Visit(expr.End);
      return out_expr;
    }

    /// <summary>
    /// IsSubquery picks whether Subquery or Expressions is rebuilt; the other stays unset on the
    /// copy, and Expressions must be non-null when IsSubquery is false.
    /// </summary>
    internal virtual SqlNode VisitIn(SqlIn expr)
    {
      SqlIn out_expr = new SqlIn();
      if (expr.Argument != null)
        out_expr.Argument = Visit(expr.Argument);
      if (expr.IsSubquery)
        out_expr.Subquery = Visit(expr.Subquery);
      else
      {
        out_expr.Expressions = new List<SqlNode>(expr.Expressions.Count);
        for (int i = 0; i < expr.Expressions.Count; i++)
          out_expr.Expressions.Add(Visit(expr.Expressions[i]));
      }
      return out_expr;
    }

    /// <summary>
    /// A null ColumnDeclarations stays null, while an empty list becomes a new empty list; each
    /// visited entry must come back as a SqlColumnDeclaration or the cast throws.
    /// </summary>
    internal virtual SqlNode VisitTableDeclaration(SqlTableDeclaration declaration)
    {
      SqlTableDeclaration target = new SqlTableDeclaration(declaration.Name);
      target.IsTemp = declaration.IsTemp;
      if (declaration.ColumnDeclarations != null)
      {
        target.ColumnDeclarations = new List<SqlColumnDeclaration>();
        for (int i = 0; i < declaration.ColumnDeclarations.Count; i++)
          target.ColumnDeclarations.Add((SqlColumnDeclaration)Visit(declaration.ColumnDeclarations[i]));
      }
      return target;
    }

    internal virtual SqlNode VisitColumnDeclaration(SqlColumnDeclaration declaration)
    {
      SqlColumnDeclaration target = new SqlColumnDeclaration(declaration.Name, declaration.DataType, declaration.Key, declaration.NotNull);
      target.Precision = declaration.Precision;
      target.Scale = declaration.Scale;
      target.Length = declaration.Length;
      return target;
    }

    /// <summary>
    /// Unlike the ORDER BY loop in VisitSelect, this wraps the visited Argument in a new OrderItem.
    /// </summary>
    internal virtual SqlNode VisitOrderItem(OrderItem node)
    {
      return new OrderItem(Visit(node.Argument), node.Ascending);
    }

    /// <summary>
    /// Table is required and must come back as a SqlTable; Returning is copied only when
    /// HasReturning reports one.
    /// </summary>
    internal virtual SqlNode VisitDelete(SqlDelete node)
    {
      SqlDelete target = new SqlDelete();
      target.Preview = node.Preview;
      target.Table = (SqlTable)Visit(node.Table);
      if (node.Where != null)
        target.Where = Visit(node.Where);
      if (node.HasReturning)
        target.Returning = (SqlSelect)Visit(node.Returning);

      return target;
    }

    /// <summary>
    /// Columns and Values are rebuilt in two separate passes, each keeping its original order.
    /// </summary>
    internal virtual SqlNode VisitInsert(SqlInsert node)
    {
      SqlInsert target = new SqlInsert();
      target.Upsert = node.Upsert;
      target.Table = (SqlTable)Visit(node.Table);
      for (int i = 0; i < node.Columns.Count; i++)
        target.AddColumn((SqlColumn)Visit(node.Columns[i]));
      for (int i = 0; i < node.Values.Count; i++)
        target.AddValue(Visit(node.Values[i]));

      if (node.HasReturning)
        target.Returning = (SqlSelect)Visit(node.Returning);

      return target;
    }

    internal virtual SqlNode VisitUpdate(SqlUpdate node)
    {
      SqlUpdate target = new SqlUpdate();
      target.Preview = node.Preview;
      target.Table = (SqlTable)Visit(node.Table);
      for (int i = 0; i < node.Columns.Count; i++)
        target.AddColumn((SqlColumn)Visit(node.Columns[i]));
      for (int i = 0; i < node.Values.Count; i++)
        target.AddValue(Visit(node.Values[i]));
      if (node.Where != null)
        target.Where = Visit(node.Where);

      if (node.HasReturning)
        target.Returning = (SqlSelect)Visit(node.Returning);

      return target;
    }

    internal virtual SqlNode VisitDropTable(SqlDropTable node)
    {
      SqlDropTable target = new SqlDropTable(node.TableName);
      target.IfExists = node.IfExists;
      return target;
    }

    /// <summary>
    /// The constructor's second argument is fixed rather than read from the source node; Force and
    /// FullRefresh are copied afterwards.
    /// </summary>
    internal virtual SqlNode VisitRefreshTable(SqlRefreshTable node)
    {
      SqlRefreshTable target = new SqlRefreshTable(node.TableName, true);
      target.Force = node.Force;
      target.FullRefresh = node.FullRefresh;
      return target;
    }

    /// <summary>
    /// Arguments must be non-null and keeps its order.
    /// </summary>
    internal virtual SqlNode VisitStoredProcedure(SqlStoredProcedure expr)
    {
      SqlStoredProcedure out_expr = new SqlStoredProcedure();
      out_expr.Name = expr.Name;
      out_expr.Arguments = new List<SqlNode>(expr.Arguments.Count);
      for (int i = 0; i < expr.Arguments.Count; i++)
        out_expr.Arguments.Add(Visit(expr.Arguments[i]));
      return out_expr;
    }
  }
}
