/*
 * Defines an ORDER BY item node and a base rewriter that walks a SQL expression tree by double
 * dispatch: Visit calls node.Accept(this), and each node type calls back its matching VisitX
 * method. Each default VisitX builds a new node of the same kind, copies its scalar properties and
 * visits its children recursively. An unchanged rewriter therefore returns a deep copy of the
 * tree. Subclasses override single VisitX methods to transform or reject nodes. Parents store
 * whatever a child visit returns, so a null from an override ends up as a null child, and casting
 * null to SqlInput or SqlTable does not throw.
 */
using System;
using System.Collections.Generic;

namespace Devart.Data.Expressions
{
  /// <summary>
  /// Pairs a sort expression with its direction. Clone deep-copies the argument only when one is
  /// present.
  /// </summary>
  internal sealed class OrderItem : SqlNode
  {
    internal SqlNode Argument;
    internal bool Ascending;

    internal OrderItem(SqlNode argument, bool asc)
      : base(SqlNodeType.OrderItem)
    {
      Argument = argument;
      Ascending = asc;
    }

    public override object Clone()
    {
      SqlNode arg = null;
      if (Argument != null)
        arg = (SqlNode)Argument.Clone();
      return new OrderItem(arg, Ascending);
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitOrderItem(this);
    }

    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitOrderItem(this);
    }
  }

  internal class SqlRewriter : IDisposable
  {
    #region IDisposable Members

    /// <summary>
    /// The base rewriter holds no state, so this does nothing; subclasses override it to drop their
    /// references.
    /// </summary>
    public virtual void Dispose()
    {
    }

    #endregion

    /// <summary>
    /// Visit does not check for null; a null node throws NullReferenceException at Accept. That is
    /// why the methods below check optional children before visiting them.
    /// </summary>
    internal SqlNode Visit(SqlNode node)
    {
      return node.Accept(this);
    }

    /// <summary>
    /// Both operands are visited unconditionally, so a binary node must have non-null Left and
    /// Right.
    /// </summary>
    internal virtual SqlNode VisitBinary(SqlBinary expr)
    {
      SqlBinary rewrited = new SqlBinary();
      rewrited.Operation = expr.Operation;
      rewrited.Left = Visit(expr.Left);
      rewrited.Right = Visit(expr.Right);
      return rewrited;
    }

    /// <summary>
    /// Input and Else are optional. When and Then are parallel lists walked by the same index, so
    /// Then must have at least as many entries as When.
    /// </summary>
    internal virtual SqlNode VisitCase(SqlCase expr)
    {
      SqlCase rewrited = new SqlCase();
      if (expr.Input != null)
        rewrited.Input = Visit(expr.Input);
      if (expr.When != null)
      {
        rewrited.When = new List<SqlNode>(expr.When.Count);
        rewrited.Then = new List<SqlNode>(expr.When.Count);
        for (int i = 0; i < expr.When.Count; i++)
        {
          rewrited.When.Add(Visit(expr.When[i]));
          rewrited.Then.Add(Visit(expr.Then[i]));
        }
      }
      if (expr.Else != null)
        rewrited.Else = Visit(expr.Else);

      return rewrited;
    }

    internal virtual SqlNode VisitCast(SqlCast expr)
    {
      SqlCast rewrited = new SqlCast();
      rewrited.TypeName = expr.TypeName;
      rewrited.Input = Visit(expr.Input);

      return rewrited;
    }

    internal virtual SqlNode VisitUnary(SqlUnary expr)
    {
      SqlUnary result = new SqlUnary();
      result.Operation = expr.Operation;
      result.Argument = Visit(expr.Argument);
      return result;
    }

    /// <summary>
    /// The embedded Expression is visited only for expression columns. Plain columns just copy
    /// their metadata.
    /// </summary>
    internal virtual SqlNode VisitColumn(SqlColumn expr)
    {
      SqlColumn sqlColumn = new SqlColumn();
      sqlColumn.Name = expr.Name;
      sqlColumn.Alias = expr.Alias;
      sqlColumn.TableName = expr.TableName;
      sqlColumn.OwnerAlias = expr.OwnerAlias;
      sqlColumn.ColumnType = expr.ColumnType;
      if (expr.IsExpression)
        sqlColumn.Expression = Visit(expr.Expression);
      return sqlColumn;
    }

    /// <summary>
    /// Value and OriginalValue are assigned, not visited. Object values are shared between the old
    /// and new node rather than copied.
    /// </summary>
    internal virtual SqlNode VisitConstant(SqlConstant expr)
    {
      SqlConstant constant = new SqlConstant();
      constant.Value = expr.Value;
      constant.ValueType = expr.ValueType;
      constant.OriginalValue = expr.OriginalValue;
      return constant;
    }

    internal virtual SqlNode VisitNull(SqlNull expr)
    {
      return new SqlNull();
    }

    /// <summary>
    /// Right is visited before Left. A stateful subclass sees the right input first. A result that
    /// is not a SqlInput makes the cast throw InvalidCastException.
    /// </summary>
    internal virtual SqlNode VisitJoin(SqlJoin expr)
    {
      SqlJoin join = new SqlJoin();
      join.JoinType = expr.JoinType;
      join.Scoped = expr.Scoped;
      join.Alias = expr.Alias;
      join.Right = (SqlInput)Visit(expr.Right);
      join.Left = (SqlInput)Visit(expr.Left);
      if (expr.Condition != null)
        join.Condition = Visit(expr.Condition);
      return join;
    }

    /// <summary>
    /// Parts are visited in this order: columns, FROM, WHERE, GROUP BY, HAVING, ORDER BY, LIMIT.
    /// Columns is read without a null check, so it must exist.
    /// </summary>
    internal virtual SqlNode VisitSelect(SqlSelect expr)
    {
      SqlSelect select = new SqlSelect();
      select.Alias = expr.Alias;
      select.IsDistinct = expr.IsDistinct;
      select.Scoped = expr.Scoped;
      for (int i = 0; i < expr.Columns.Count; i++)
        select.AddColumn((SqlColumn)Visit(expr.Columns[i]));
      if (expr.From != null)
        select.From = (SqlInput)Visit(expr.From);
      if (expr.Where != null)
        select.Where = Visit(expr.Where);
      if (expr.HasGroupBy)
      {
        for (int i = 0; i < expr.GroupBy.Count; i++)
          select.AddGroupBy(Visit(expr.GroupBy[i]));
      }
      if (expr.Having != null)
        select.Having = Visit(expr.Having);
      if (expr.HasOrderBy)
      {
        for (int i = 0; i < expr.OrderBy.Count; i++)
        {
          // Order items are not routed through VisitOrderItem. Only the argument is visited, then
          // it is re-added with its original direction, so an override of VisitOrderItem is not
          // called from here.
          OrderItem item = expr.OrderBy[i];
          select.AddOrderBy(Visit(item.Argument), item.Ascending);
        }
      }
      if (expr.Limit != null)
        select.Limit = (SqlLimit)Visit(expr.Limit);
      return select;
    }

    internal virtual SqlNode VisitTable(SqlTable expr)
    {
      SqlTable table = new SqlTable();
      table.Alias = expr.Alias;
      table.Name = expr.Name;
      table.CustomQuery = expr.CustomQuery;
      return table;
    }

    /// <summary>
    /// As in VisitJoin, Right is visited before Left.
    /// </summary>
    internal virtual SqlNode VisitUnion(SqlUnion expr)
    {
      SqlUnion union = new SqlUnion();
      union.Alias = expr.Alias;
      union.Scoped = expr.Scoped;
      union.UnionType = expr.UnionType;
      union.Right = (SqlInput)Visit(expr.Right);
      union.Left = (SqlInput)Visit(expr.Left);
      return union;
    }

    internal virtual SqlNode VisitExists(SqlExists expr)
    {
      SqlExists exists = new SqlExists();
      exists.Argument = (SqlInput)Visit(expr.Argument);
      return exists;
    }

    internal virtual SqlNode VisitAggregateFunction(SqlAggregateFunction expr)
    {
      SqlAggregateFunction aggregate = new SqlAggregateFunction();
      aggregate.IsDistinct = expr.IsDistinct;
      aggregate.AggregationType = expr.AggregationType;
      aggregate.Argument = Visit(expr.Argument);
      return aggregate;
    }

    /// <summary>
    /// The name is passed through unchanged. Arguments must be non-null, and an empty list gives a
    /// function with no arguments.
    /// </summary>
    internal virtual SqlNode VisitCoreFunction(SqlCoreFunction expr)
    {
      SqlCoreFunction core = new SqlCoreFunction(expr.Name);
      core.Arguments = new List<SqlNode>(expr.Arguments.Count);
      for (int i = 0; i < expr.Arguments.Count; i++)
        core.Arguments.Add(Visit(expr.Arguments[i]));
      return core;
    }

    internal virtual SqlNode VisitLimit(SqlLimit expr)
    {
      SqlLimit result = new SqlLimit();
      if (expr.Count != null)
        result.Count = Visit(expr.Count);
      if (expr.Offset != null)
        result.Offset = Visit(expr.Offset);
      return result;
    }

    internal virtual SqlNode VisitParameter(SqlParameter expr)
    {
      SqlParameter parameter = new SqlParameter();
      parameter.Name = expr.Name;
      parameter.DataType = expr.DataType;
      return parameter;
    }

    internal virtual SqlNode VisitLike(SqlLike expr)
    {
      SqlLike like = new SqlLike();
      if (expr.Argument != null)
        like.Argument = Visit(expr.Argument);
      if (expr.Pattern != null)
        like.Pattern = Visit(expr.Pattern);
      if (expr.Escape != null)
        like.Escape = Visit(expr.Escape);
      return like;
    }

    internal virtual SqlNode VisitBetween(SqlBetween expr)
    {
      SqlBetween between = new SqlBetween();
      if (expr.Argument != null)
        between.Argument = Visit(expr.Argument);
      if (expr.Begin != null)
        between.Begin = Visit(expr.Begin);
      if (expr.End != null)
        between.End = Visit(expr.End);
      return between;
    }

    /// <summary>
    /// IsSubquery selects the branch: either the subquery is visited, or every expression in the
    /// list is, never both.
    /// </summary>
    internal virtual SqlNode VisitIn(SqlIn expr)
    {
      SqlIn sqlIn = new SqlIn();
      if (expr.Argument != null)
        sqlIn.Argument = Visit(expr.Argument);
      if (expr.IsSubquery)
        sqlIn.Subquery = Visit(expr.Subquery);
      else
      {
        sqlIn.Expressions = new List<SqlNode>(expr.Expressions.Count);
        for (int i = 0; i < expr.Expressions.Count; i++)
          sqlIn.Expressions.Add(Visit(expr.Expressions[i]));
      }
      return sqlIn;
    }

    /// <summary>
    /// Each column declaration is visited and cast back to SqlColumnDeclaration. A null list stays
    /// null rather than becoming empty.
    /// </summary>
    internal virtual SqlNode VisitTableDeclaration(SqlTableDeclaration declaration)
    {
      SqlTableDeclaration newDeclaration = new SqlTableDeclaration(declaration.Name);
      newDeclaration.IsTemp = declaration.IsTemp;
      if (declaration.ColumnDeclarations != null)
      {
        newDeclaration.ColumnDeclarations = new List<SqlColumnDeclaration>();
        for (int i = 0; i < declaration.ColumnDeclarations.Count; i++)
          newDeclaration.ColumnDeclarations.Add((SqlColumnDeclaration)Visit(declaration.ColumnDeclarations[i]));
      }
      return newDeclaration;
    }

    /// <summary>
    /// Key, NotNull, Precision, Scale and Length are copied as they are; a declaration has no child
    /// nodes to visit.
    /// </summary>
    internal virtual SqlNode VisitColumnDeclaration(SqlColumnDeclaration declaration)
    {
      SqlColumnDeclaration newDeclaration = new SqlColumnDeclaration(declaration.Name,
        declaration.DataType, declaration.Key, declaration.NotNull);
      newDeclaration.Precision = declaration.Precision;
      newDeclaration.Scale = declaration.Scale;
      newDeclaration.Length = declaration.Length;
      return newDeclaration;
    }

    internal virtual SqlNode VisitOrderItem(OrderItem node)
    {
      SqlNode argument = Visit(node.Argument);
      return new OrderItem(argument, node.Ascending);
    }

    /// <summary>
    /// Returning is visited only when HasReturning is set. The table result must be a SqlTable or
    /// the cast throws.
    /// </summary>
    internal virtual SqlNode VisitDelete(SqlDelete node)
    {
      SqlDelete newNode = new SqlDelete();
      newNode.Preview = node.Preview;
      newNode.Table = (SqlTable)Visit(node.Table);
      if (node.Where != null)
        newNode.Where = Visit(node.Where);
      if (node.HasReturning)
        newNode.Returning = (SqlSelect)Visit(node.Returning);

      return newNode;
    }

    /// <summary>
    /// Columns and Values are visited in separate loops. Each keeps its order, so their pairing by
    /// index is preserved.
    /// </summary>
    internal virtual SqlNode VisitInsert(SqlInsert node)
    {
      SqlInsert newNode = new SqlInsert();
      newNode.Upsert = node.Upsert;
      newNode.Table = (SqlTable)Visit(node.Table);
      for (int i = 0; i < node.Columns.Count; i++)
        newNode.AddColumn((SqlColumn)Visit(node.Columns[i]));
      for (int i = 0; i < node.Values.Count; i++)
        newNode.AddValue(Visit(node.Values[i]));
      if (node.HasReturning)
        newNode.Returning = (SqlSelect)Visit(node.Returning);

      return newNode;
    }

    internal virtual SqlNode VisitUpdate(SqlUpdate node)
    {
      SqlUpdate newNode = new SqlUpdate();
      newNode.Preview = node.Preview;
      newNode.Table = (SqlTable)Visit(node.Table);
      for (int i = 0; i < node.Columns.Count; i++)
        newNode.AddColumn((SqlColumn)Visit(node.Columns[i]));
      for (int i = 0; i < node.Values.Count; i++)
        newNode.AddValue(Visit(node.Values[i]));
      if (node.Where != null)
        newNode.Where = Visit(node.Where);
      if (node.HasReturning)
        newNode.Returning = (SqlSelect)Visit(node.Returning);

      return newNode;
    }

    /// <summary>
    /// Only the table name and IfExists travel to the new node.
    /// </summary>
    internal virtual SqlNode VisitDropTable(SqlDropTable node)
    {
      SqlDropTable newNode = new SqlDropTable(node.TableName);
      newNode.IfExists = node.IfExists;
      return newNode;
    }

    internal virtual SqlNode VisitRefreshTable(SqlRefreshTable node)
    {
      SqlRefreshTable newNode = new SqlRefreshTable(node.TableName, true);
      newNode.Force = node.Force;
      newNode.FullRefresh = node.FullRefresh;
      return newNode;
    }

    /// <summary>
    /// Arguments must be non-null. Each argument is visited in order and the name is copied as it
    /// is.
    /// </summary>
    internal virtual SqlNode VisitStoredProcedure(SqlStoredProcedure expr)
    {
      SqlStoredProcedure procedure = new SqlStoredProcedure();
      procedure.Name = expr.Name;
      procedure.Arguments = new List<SqlNode>(expr.Arguments.Count);
      for (int i = 0; i < expr.Arguments.Count; i++)
        procedure.Arguments.Add(Visit(expr.Arguments[i]));
      return procedure;
    }
  }
}
