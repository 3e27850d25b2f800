/*
 * Walks a tree of SQL nodes depth-first: Visit hands a node to its Accept method, which calls back
 * the matching VisitXxx method, and each default VisitXxx calls Visit on the node's children. Leaf
 * kinds such as constants, tables, parameters, nulls, declarations, drop and refresh have empty
 * bodies. A subclass overrides the methods for the node kinds it handles and can call the base
 * method to keep descending. Dispose does nothing here; it is virtual so a subclass holding state
 * can release it.
 */
using System;


namespace Devart.Data.Expressions
{
  /// <summary>
  /// Defines the methods that implement visitor design pattern. 
  /// Accept methods of node classes calls Visit methods with than as an argument.
  /// </summary>
  internal class SqlVisitor : IDisposable
  {
    public virtual void Dispose()
    {
    }

    /// <summary>
    /// Accept is called without a null check, so every child passed here must be non-null; the
    /// methods below test optional children before calling.
    /// </summary>
    internal void Visit(SqlNode node)
    {
      node.Accept(this);
    }
    #region implementation of abstract methods

    /// <summary>
    /// Left is visited before Right, so an override that builds output in visit order keeps operand
    /// order.
    /// </summary>
    internal virtual void VisitBinary(SqlBinary expr)
    {
      Visit(expr.Left);
      Visit(expr.Right);
    }

    /// <summary>
    /// All When branches are visited first and then all Then branches, not as pairs; a subclass
    /// that needs each condition beside its result must override this and walk both lists by index.
    /// </summary>
    internal virtual void VisitCase(SqlCase expr)
    {
      if (expr.Input != null)
        Visit(expr.Input);

      for (int i = 0; i < expr.When.Count; i++)
        Visit(expr.When[i]);

      for (int i = 0; i < expr.Then.Count; i++)
        Visit(expr.Then[i]);

      if (expr.Else != null)
        Visit(expr.Else);
    }

    internal virtual void VisitCast(SqlCast expr)
    {
      Visit(expr.Input);
    }

    internal virtual void VisitUnary(SqlUnary expr)
    {
      Visit(expr.Argument);
    }

    internal virtual void VisitColumn(SqlColumn expr)
    {
      // A plain column reference has no child; only a column defined by an expression descends
      // into that expression.
      if (expr.IsExpression)
        Visit(expr.Expression);
    }

    internal virtual void VisitConstant(SqlConstant expr)
    {
    }

    internal virtual void VisitJoin(SqlJoin expr)
    {
      Visit(expr.Left);
      Visit(expr.Right);
      if (expr.Condition != null)
        Visit(expr.Condition);
    }

    /// <summary>
    /// Clauses are visited in this order: columns, From, Where, order-by arguments, group-by items,
    /// Having, Limit. Order-by items are reached through their Argument directly, so VisitOrderItem
    /// is not called from here.
    /// </summary>
    internal virtual void VisitSelect(SqlSelect expr)
    {
      if (expr.Columns != null)
        for (int i = 0; i < expr.Columns.Count; i++)
          Visit(expr.Columns[i]);

      if (expr.From != null)
        Visit(expr.From);

      if (expr.Where != null)
        Visit(expr.Where);

      if (expr.HasOrderBy)
        for (int i = 0; i < expr.OrderBy.Count; i++)
          Visit(expr.OrderBy[i].Argument);

      if (expr.HasGroupBy)
        for (int i = 0; i < expr.GroupBy.Count; i++)
          Visit(expr.GroupBy[i]);

      if (expr.Having != null)
        Visit(expr.Having);

      if (expr.Limit != null)
        Visit(expr.Limit);
    }

    internal virtual void VisitTable(SqlTable expr)
    {
    }

    internal virtual void VisitUnion(SqlUnion expr)
    {
      Visit(expr.Left);
      Visit(expr.Right);
    }

    internal virtual void VisitExists(SqlExists expr)
    {
      Visit(expr.Argument);
    }

    internal virtual void VisitAggregateFunction(SqlAggregateFunction expr)
    {
      Visit(expr.Argument);
    }

    internal virtual void VisitCoreFunction(SqlCoreFunction expr)
    {
      for (int i = 0; i< expr.Arguments.Count; i++)
        Visit(expr.Arguments[i]);
    }

    internal virtual void VisitLike(SqlLike expr)
    {
      if (expr.Argument != null)
        Visit(expr.Argument);
      if (expr.Pattern != null)
        Visit(expr.Pattern);
      if (expr.Escape != null)
        Visit(expr.Escape);
    }

    internal virtual void VisitBetween(SqlBetween expr)
    {
      if (expr.Argument != null)
        Visit(expr.Argument);
      if (expr.Begin != null)
        Visit(expr.Begin);
      if (expr.End != null)
        Visit(expr.End);
    }

    internal virtual void VisitIn(SqlIn expr)
    {
      if (expr.Argument != null)
        Visit(expr.Argument);
      // IsSubquery chooses between the subquery and the value list, and only one of them is
      // visited.
      if (expr.IsSubquery)
        Visit(expr.Subquery);
      else
      {
        for (int i = 0; i < expr.Expressions.Count; i++)
          Visit(expr.Expressions[i]);
      }
    }

    internal virtual void VisitLimit(SqlLimit expr)
    {
      if (expr.Count != null)
        Visit(expr.Count);
      if (expr.Offset != null)
        Visit(expr.Offset);
    }

    internal virtual void VisitParameter(SqlParameter expr)
    {
    }

    internal virtual void VisitNull(SqlNull expr)
    {
    }

    /// <summary>
    /// Insert, delete and update call Accept directly, which dispatches the same way as Visit;
    /// Table must be non-null, and Returning is visited only when HasReturning is true.
    /// </summary>
    internal virtual void VisitInsert(SqlInsert expr)
    {
      expr.Table.Accept(this);
      if (expr.Columns != null)
      {
        foreach (SqlColumn column in expr.Columns)
          column.Accept(this);
      }

      if (expr.Values != null)
      {
        foreach (SqlNode value in expr.Values)
          value.Accept(this);
      }

      if (expr.HasReturning)
        expr.Returning.Accept(this);
    }

    internal virtual void VisitDelete(SqlDelete expr)
    {
      expr.Table.Accept(this);
      if (expr.Where != null)
        expr.Where.Accept(this);
    }

    internal virtual void VisitUpdate(SqlUpdate expr)
    {
      expr.Table.Accept(this);
      // Unlike insert, Columns and Values are iterated without null checks, so an update node must
      // carry both lists.
      foreach (SqlColumn column in expr.Columns)
        column.Accept(this);
      foreach (SqlNode value in expr.Values)
        value.Accept(this);
      if (expr.Where != null)
        expr.Where.Accept(this);
      if (expr.HasReturning)
        expr.Returning.Accept(this);
    }

    internal virtual void VisitTableDeclaration(SqlTableDeclaration declaration)
    {
      foreach (SqlColumnDeclaration column in declaration.ColumnDeclarations)
        column.Accept(this);
    }

    internal virtual void VisitColumnDeclaration(SqlColumnDeclaration declaration)
    {
    }

    internal virtual void VisitDropTable(SqlDropTable expr)
    {
    }

    internal virtual void VisitOrderItem(OrderItem node)
    {
      if (node.Argument != null)
        node.Argument.Accept(this);
    }

    internal virtual void VisitRefreshTable(SqlRefreshTable node)
    {
    }

    /// <summary>
    /// A null Arguments list means the procedure has no children to visit.
    /// </summary>
    internal virtual void VisitStoredProcedure(SqlStoredProcedure expr)
    {
      if (expr.Arguments != null)
        for (int i = 0; i < expr.Arguments.Count; i++)
          Visit(expr.Arguments[i]);
    }

    #endregion
  }
}
