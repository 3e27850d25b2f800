/*
 * A node for a stored procedure call that holds the name and the argument expressions. Clone
 * copies the name and clones each argument, and visitors dispatch to VisitStoredProcedure.
 */
namespace Devart.Data.Expressions
{
  #region Using Directives

  using System.Collections.Generic;

  #endregion Using Directives

  #region SqlStoredProcedure

  internal sealed class SqlStoredProcedure : SqlNode
  {
    internal string Name;
    internal List<SqlNode> Arguments;

    internal SqlStoredProcedure()
      : base(SqlNodeType.StoredProcedure)
    {
    }

    /// <summary>
    /// Keeps the caller's list itself rather than a copy, so later changes to that list show up in
    /// this node.
    /// </summary>
    internal SqlStoredProcedure(List<SqlNode> arguments)
      : base(SqlNodeType.StoredProcedure)
    {
      Arguments = arguments;
    }

    public override object Clone()
    {
      SqlStoredProcedure result = new SqlStoredProcedure();
      result.Name = Name;

      if (Arguments != null)
      {
        result.Arguments = new List<SqlNode>(Arguments.Count);
        foreach (SqlNode x in Arguments)
          result.Arguments.Add((SqlNode)x.Clone());
      }

      return result;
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
