/*
 * Defines three expression-tree nodes: a one-argument operation, a LIKE test with an optional
 * escape, and an IN test whose right side is either a list of expressions or a subquery. Each node
 * deep-copies itself in Clone, cloning child nodes only where they are non-null. Accept sends the
 * node to the matching method of a rewriter, which returns a replacement node, or of a visitor,
 * which returns nothing.
 */
using System;
using System.Collections.Generic;

namespace Devart.Data.Expressions
{
  internal sealed class SqlUnary : SqlNode
  {
    internal UnaryOperation Operation;
    internal SqlNode Argument;

    /// <summary>
    /// The parameterless constructor fixes the node type passed to the base, and the other
    /// constructors chain to it, so every instance carries SqlNodeType.Unary.
    /// </summary>
    internal SqlUnary()
      : base(SqlNodeType.Unary)
    {
    }

    internal SqlUnary(UnaryOperation operation)
      : this()
    { 
      Operation = operation;
    }
    
    internal SqlUnary(UnaryOperation operation, SqlNode argument)
      : this(operation)
    { 
      Argument = argument;
    }

    /// <summary>
    /// Operation is copied by value; Argument is cloned only when present, so a node without an
    /// argument clones to one with a null Argument.
    /// </summary>
    public override object Clone()
    {
      SqlUnary node = new SqlUnary();
      node.Operation = Operation;
      if (Argument != null)
        node.Argument = (SqlNode)Argument.Clone();

      return node;
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitUnary(this);
    }

    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitUnary(this);
    }
  }

  internal sealed class SqlLike : SqlNode
  {
    internal SqlNode Argument;
    internal SqlNode Pattern;
    internal SqlNode Escape;

    internal SqlLike()
      : base(SqlNodeType.Like)
    {
    }

    internal SqlLike(SqlNode argument, SqlNode pattern, SqlNode escape)
      : this()
    {
      Argument = argument;
      Pattern = pattern;
      Escape = escape;
    }

    public override object Clone()
    {
      SqlLike node = new SqlLike();
      if (Argument != null)
        node.Argument = (SqlNode)Argument.Clone();
      if (Pattern != null)
        node.Pattern = (SqlNode)Pattern.Clone();
      if (Escape != null)
        node.Escape = (SqlNode)Escape.Clone();

      return node;
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitLike(this);
    }

    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitLike(this);
    }
  }

  internal sealed class SqlIn : SqlNode
  {
    internal SqlNode Argument;
    internal List<SqlNode> Expressions;
    internal SqlNode Subquery;

    internal SqlIn()
      : base(SqlNodeType.In)
    { 
    }

    internal SqlIn(SqlNode argument, List<SqlNode> listExprs, SqlNode subquery)
      : this()
    {
      Argument = argument;
      Expressions = listExprs;
      Subquery = subquery;
    }

    /// <summary>
    /// True whenever Subquery is set, whatever Expressions holds; rewriters use it to decide which
    /// side of the IN to read.
    /// </summary>
    internal bool IsSubquery
    {
      get { return Subquery != null; }
    }

    public override object Clone()
    {
      SqlIn node = new SqlIn();
      if (Argument != null)
        node.Argument = (SqlNode)Argument.Clone();
      // Each item is cloned into a new list sized to the source, so the copy shares no list nodes
      // with the original; items must be non-null, and a null list stays null.
      if (Expressions != null)
      {
        node.Expressions = new List<SqlNode>(Expressions.Count);
        foreach (SqlNode item in Expressions)
          node.Expressions.Add((SqlNode)item.Clone());
      }
      if (Subquery != null)
        node.Subquery = (SqlNode)Subquery.Clone();

      return node;
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitIn(this);
    }

    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitIn(this);
    }
  }
}
