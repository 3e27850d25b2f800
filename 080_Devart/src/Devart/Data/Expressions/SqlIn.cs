/*
 * Represents an IN predicate: an argument tested against either a list of expressions or a
 * subquery, with IsSubquery telling which form applies. Clone copies the tree deeply, and the
 * Accept overloads hand the node to a rewriter or a visitor.
 */
using System;
using System.Collections.Generic;

namespace Devart.Data.Expressions
{
  internal sealed class SqlIn : SqlNode
  {
    internal SqlNode Argument;
    internal List<SqlNode> Expressions;
    internal SqlNode Subquery;

    internal SqlIn()
      : base(SqlNodeType.In)
    { }

    internal SqlIn(SqlNode argument, List<SqlNode> listExprs, SqlNode subquery)
      : this()
    {
      Argument = argument;
      Expressions = listExprs;
      Subquery = subquery;
    }

    internal bool IsSubquery
    {
      get { return Subquery != null; }
    }

    public override object Clone()
    {
      // Each child is cloned only when present, so null members stay null; the expression list is
      // rebuilt item by item, so the copy shares no child nodes.
      SqlIn node = new SqlIn();
      if (Argument != null)
        node.Argument = (SqlNode)Argument.Clone();
      if (Expressions != null)
      {
        node.Expressions = new List<SqlNode>(Expressions.Count);
        foreach (SqlNode expr in Expressions)
          node.Expressions.Add((SqlNode)expr.Clone());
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
