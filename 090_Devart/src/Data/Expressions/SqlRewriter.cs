/*
 * Walks an expression tree and builds a new tree of the same shape, creating a fresh node for each
 * node it reaches and rebuilding children through Visit, which dispatches back here via the node's
 * Accept. The base behaviour is a deep copy: names, aliases, flags and types are assigned, and
 * child nodes are rebuilt by recursion. Subclasses override single Visit methods to replace or
 * reject parts of the tree, and whatever an override returns is placed into the parent the base
 * method builds. Dispose does nothing here and exists for subclasses that hold state.
 */
using System;
using System.Collections.Generic;

namespace Devart.Data.Expressions
{
  internal class SqlRewriter : IDisposable
  {
    public virtual void Dispose()
    {
    }

    /// <summary>
    /// Double dispatch: the node chooses the Visit method for its own type. The node must be
    /// non-null, so callers guard optional children before calling this.
    /// </summary>
    internal SqlNode Visit(SqlNode node)
    {
      return node.Accept(this);
    }

    internal virtual SqlNode VisitBinary(SqlBinary expr)
    {
      // Left and Right are visited without a null check, so both must be set on the source.
      SqlBinary result = new SqlBinary();

      result.Operation = expr.Operation;
      result.Left = Visit(expr.Left);
      result.Right = Visit(expr.Right);
      return result;
    }
    
    internal virtual SqlNode VisitCase(SqlCase expr)
    {
      SqlCase result = new SqlCase();

      if (expr.Input != null)
        result.Input = Visit(expr.Input);

      if (expr.When != null)
      {
        // When and Then are parallel lists visited pair by pair, so Then needs at least as many
        // items as When, and the copies keep matching positions.
        result.When = new List<SqlNode>(expr.When.Count);
        result.Then = new List<SqlNode>(expr.When.Count);
        for (int i = 0; i < expr.When.Count; i++)
        { 
          result.When.Add(Visit(expr.When[i]));
          result.Then.Add(Visit(expr.Then[i]));
        }
      }

      if (expr.Else != null)
        result.Else = Visit(expr.Else);

      return result;
    }
    
    internal virtual SqlNode VisitCast(SqlCast expr)
    {
      SqlCast result = new SqlCast();

      result.TypeName = expr.TypeName;
      result.Input = Visit(expr.Input);
      return result;
    }
    
    internal virtual SqlNode VisitUnary(SqlUnary expr)
    {
      SqlUnary result = new SqlUnary();

      result.Operation = expr.Operation;
      result.Argument = Visit(expr.Argument);
      return result;
    }
    
    internal virtual SqlNode VisitColumn(SqlColumn expr)
    {
      SqlColumn result = new SqlColumn();

      result.Name = expr.Name;
      result.Alias = expr.Alias;
      result.TableName = expr.TableName;
      result.OwnerAlias = expr.OwnerAlias;
      result.ColumnType = expr.ColumnType;
      // Only an expression column has a child node to rebuild; a plain column is fully described
      // by the copied names and type.
      if (expr.IsExpression)
        result.Expression = Visit(expr.Expression);

      return result;
    }
    
    internal virtual SqlNode VisitConstant(SqlConstant expr)
    {
     SqlConstant result = new SqlConstant();

     // Value is assigned as is, so a reference-type value is shared between source and copy.
     result.Value = expr.Value;
     result.ValueType = expr.ValueType;
     result.OriginalValue = expr.OriginalValue;
     return result;
    }
    
    /// <summary>
    /// A null literal has no state of its own, so a new instance is the whole copy.
    /// </summary>
    internal virtual SqlNode VisitNull(SqlNull expr)
    {
      return new SqlNull();
    }
    
    internal virtual SqlNode VisitJoin(SqlJoin expr)
    {
      SqlJoin result = new SqlJoin();

      result.JoinType = expr.JoinType;
      result.Scoped = expr.Scoped;
      result.Alias = expr.Alias;
      // Right is visited before Left, so a subclass that keeps state sees the right input first;
      // both results are cast to SqlInput, so overrides must return input nodes for them.
      result.Right = (SqlInput)Visit(expr.Right);
      result.Left = (SqlInput)Visit(expr.Left);
      if (expr.Condition != null)
        result.Condition = Visit(expr.Condition);

      return result;
    }
    
    internal virtual SqlNode VisitSelect(SqlSelect expr)
    {
      SqlSelect result = new SqlSelect();

      result.Alias = expr.Alias;
      result.IsDistinct = expr.IsDistinct;
      result.Scoped = expr.Scoped;

      // Columns are added through AddColumn and must come back as SqlColumn; the cast throws if an
      // override returns another node type.
      for (int i=0; i < expr.Columns.Count; i++)
        result.AddColumn((SqlColumn)Visit(expr.Columns[i]));

      if (expr.From != null)
        result.From = (SqlInput)Visit(expr.From);

      if (expr.Where != null)
        result.Where = Visit(expr.Where);

      // Group-by and order-by lists are read only when HasGroupBy and HasOrderBy report them; an
      // order item's Argument is visited directly, not through VisitOrderItem, and its Ascending
      // flag is kept.
      if (expr.HasGroupBy)
      {
        for (int i=0; i<expr.GroupBy.Count; i++)
          result.AddGroupBy(Visit(expr.GroupBy[i]));
      }

      if (expr.Having != null)
        result.Having = Visit(expr.Having);

      if (expr.HasOrderBy)
      {
        for (int i=0; i<expr.OrderBy.Count; i++)
        {
          OrderItem item = expr.OrderBy[i];
          result.AddOrderBy(Visit(item.Argument), item.Ascending);
        }
      }

      // The limit must come back as a SqlLimit for the cast to succeed.
      if (expr.Limit != null)
        result.Limit = (SqlLimit)Visit(expr.Limit);

      return result;
    }
    
    internal virtual SqlNode VisitTable(SqlTable expr)
    {
      SqlTable result = new SqlTable();

      result.Alias = expr.Alias;
      result.Name = expr.Name;
      // The table has no child nodes, so copying its three settings completes the copy.
      result.CustomQuery = expr.CustomQuery;

      return result;
    }
    
    internal virtual SqlNode VisitUnion(SqlUnion expr)
    {
      SqlUnion result = new SqlUnion();

      result.Alias = expr.Alias;
      result.Scoped = expr.Scoped;
      result.UnionType = expr.UnionType;
      result.Right = (SqlInput)Visit(expr.Right);
      result.Left = (SqlInput)Visit(expr.Left);

      return result;
    }
    
    internal virtual SqlNode VisitExists(SqlExists expr)
    {
      SqlExists result = new SqlExists();

      result.Argument = (SqlInput)Visit(expr.Argument);

      return result;
    }
    
    internal virtual SqlNode VisitAggregateFunction(SqlAggregateFunction expr)
    {
      SqlAggregateFunction result = new SqlAggregateFunction();

      result.IsDistinct = expr.IsDistinct;
      result.AggregationType = expr.AggregationType;
      result.Argument = Visit(expr.Argument);

      return result;
    }
    
    internal virtual SqlNode VisitCoreFunction(SqlCoreFunction expr)
    {
      // The name goes through the constructor; Arguments must be non-null and is rebuilt in its
      // original order.
      SqlCoreFunction result = new SqlCoreFunction(expr.Name);

      result.Arguments = new List<SqlNode>(expr.Arguments.Count);
      for (int i=0; i<expr.Arguments.Count; i++)
        result.Arguments.Add(Visit(expr.Arguments[i]));

      return result;
    }
    
    internal virtual SqlNode VisitLimit(SqlLimit expr)
    {
      SqlLimit result = new SqlLimit();

      // Count and Offset are each optional and visited only when present, so a limit with only an
      // offset copies with only an offset.
      if (expr.Count != null)
        result.Count = Visit(expr.Count);

      if (expr.Offset != null)
        result.Offset = Visit(expr.Offset);

      return result;
    }

    internal virtual SqlNode VisitParameter(SqlParameter expr)
    {
      SqlParameter result = new SqlParameter();

      result.Name = expr.Name;
      result.DataType = expr.DataType;

      return result;
    }

    internal virtual SqlNode VisitLike(SqlLike expr)
    {
      SqlLike result = new SqlLike();

      if (expr.Argument != null)
        result.Argument = Visit(expr.Argument);

      if (expr.Pattern != null)
        result.Pattern = Visit(expr.Pattern);

      if (expr.Escape != null)
        result.Escape = Visit(expr.Escape);

      return result;
    }

    internal virtual SqlNode VisitBetween(SqlBetween expr)
    {
      SqlBetween result = new SqlBetween();

      if (expr.Argument != null)
        result.Argument = Visit(expr.Argument);
      if (expr.Begin != null)
        result.Begin = Visit(expr.Begin);
      if (expr.End != null)
        result.End = Visit(expr.End);

      return result;
    }

    internal virtual SqlNode VisitIn(SqlIn expr)
    {
      SqlIn result = new SqlIn();

      if (expr.Argument != null)
        result.Argument = Visit(expr.Argument);
      // A subquery IN copies only the subquery and leaves Expressions null; otherwise Expressions
      // must be non-null and each item is visited in order.
      if (expr.IsSubquery)
        result.Subquery = Visit(expr.Subquery);
      else
      {
        result.Expressions = new List<SqlNode>(expr.Expressions.Count);

        for (int i = 0; i < expr.Expressions.Count; i++)
          result.Expressions.Add(Visit(expr.Expressions[i]));
      }

      return result;
    }

    internal virtual SqlNode VisitTableDeclaration(SqlTableDeclaration declaration)
    {
      SqlTableDeclaration result = new SqlTableDeclaration(declaration.Name);

      result.IsTemp = declaration.IsTemp;
      if (declaration.ColumnDeclarations != null)
      {
        result.ColumnDeclarations = new List<SqlColumnDeclaration>();

        for (int i = 0; i < declaration.ColumnDeclarations.Count; i++)
          result.ColumnDeclarations.Add((SqlColumnDeclaration)Visit(declaration.ColumnDeclarations[i]));
      }

      return result;
    }

    internal virtual SqlNode VisitColumnDeclaration(SqlColumnDeclaration declaration)
    {
      // Name, type, key and not-null settings go through the constructor; precision, scale and
      // length are set afterwards.
      SqlColumnDeclaration result = new SqlColumnDeclaration(declaration.Name, declaration.DataType, declaration.Key, declaration.NotNull);

      result.Precision = declaration.Precision;
      result.Scale = declaration.Scale;
      result.Length = declaration.Length;

      return result;
    }

    internal virtual SqlNode VisitOrderItem(OrderItem node)
    {
      // Unlike the other methods, the new node is built in one step from the visited argument and
      // the kept direction flag.
      return new OrderItem(Visit(node.Argument), node.Ascending);
    }

    internal virtual SqlNode VisitDelete(SqlDelete node)
    {
      SqlDelete result = new SqlDelete();

      result.Preview = node.Preview;
      // The target table must come back as SqlTable; Where is visited only when present and
      // Returning only when HasReturning reports it.
      result.Table = (SqlTable) Visit(node.Table);
      if (node.Where != null)
        result.Where = Visit(node.Where);
      if (node.HasReturning)
        result.Returning = (SqlSelect) Visit(node.Returning);

      return result;
    }

    internal virtual SqlNode VisitInsert(SqlInsert node)
    {
      SqlInsert result = new SqlInsert();

      result.Upsert = node.Upsert;
      result.Table = (SqlTable) Visit(node.Table);
      // Columns and Values are rebuilt as two separate lists, each in its original order, so
      // positions in the two lists line up as they did in the source.
      for (int i = 0; i < node.Columns.Count; i++)
        result.AddColumn((SqlColumn)Visit(node.Columns[i]));
      for (int i = 0; i < node.Values.Count; i++)
        result.AddValue(Visit(node.Values[i]));
      if (node.HasReturning)
        result.Returning = (SqlSelect) Visit(node.Returning);

      return result;
    }

    internal virtual SqlNode VisitUpdate(SqlUpdate node)
    {
      SqlUpdate result = new SqlUpdate();

      result.Preview = node.Preview;
      result.Table = (SqlTable) Visit(node.Table);
      for (int i = 0; i < node.Columns.Count; i++)
        result.AddColumn((SqlColumn)Visit(node.Columns[i]));
      for (int i = 0; i < node.Values.Count; i++)
        result.AddValue(Visit(node.Values[i]));
      if (node.Where != null)
        result.Where = Visit(node.Where);
      if (node.HasReturning)
        result.Returning = (SqlSelect) Visit(node.Returning);

      return result;
    }

    internal virtual SqlNode VisitDropTable(SqlDropTable node)
    {
      SqlDropTable result = new SqlDropTable(node.TableName);

      result.IfExists = node.IfExists;

      return result;
    }

    internal virtual SqlNode VisitRefreshTable(SqlRefreshTable node)
    {
      // Force and FullRefresh are taken from the source after construction.
      SqlRefreshTable result = new SqlRefreshTable(node.TableName, true);

      result.Force = node.Force;
      result.FullRefresh = node.FullRefresh;

      return result;
    }

    internal virtual SqlNode VisitStoredProcedure(SqlStoredProcedure expr)
    {
      SqlStoredProcedure result = new SqlStoredProcedure();

      result.Name = expr.Name;
      // Name is copied and every argument is visited in order into a list sized to the source.
      result.Arguments = new List<SqlNode>(expr.Arguments.Count);

      for (int i = 0; i < expr.Arguments.Count; i++)
        result.Arguments.Add(Visit(expr.Arguments[i]));

      return result;
    }
  }
}
