/*
 * Represents a call to a named procedure as an expression node holding the name and its argument
 * nodes. Clone makes a deep copy by cloning each argument. The two Accept overloads pass the node
 * either to a rewriter, which may return a replacement node, or to a visitor.
 */
using System;
using System.Collections.Generic;

namespace Devart.Data.Expressions
{
  #region SqlStoredProcedure

  internal sealed class SqlStoredProcedure: SqlNode
  {
    internal string Name;
    internal List<SqlNode> Arguments;

    internal SqlStoredProcedure()
      : base(SqlNodeType.StoredProcedure)
    {
    }

    internal SqlStoredProcedure(List<SqlNode> arguments)
      : base(SqlNodeType.StoredProcedure)
    {
      Arguments = arguments;
    }

    public override object Clone()
    {
      SqlStoredProcedure sqlStoredProcedure = new SqlStoredProcedure();
      sqlStoredProcedure.Name = Name;

      // A null argument list stays null in the copy instead of becoming an empty list.
      if (Arguments != null)
      {
        sqlStoredProcedure.Arguments = new List<SqlNode>(Arguments.Count);
        foreach (SqlNode arg in Arguments)
          sqlStoredProcedure.Arguments.Add((SqlNode)arg.Clone());
      }
      return sqlStoredProcedure;
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitStoredProcedure(this);
    }

    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitStoredProcedure(this);
    }
  }
  #endregion
}
