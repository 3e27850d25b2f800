/*
 * Models a stored procedure call by name and argument list, with a deep Clone and visitor dispatch
 * to VisitStoredProcedure.
 */
using System;
using System.Collections.Generic;

namespace Devart.Data.Expressions
{
  /// <summary>
  /// Represents the SQL stored procedure call.
  /// </summary>
  internal sealed class SqlStoredProcedure : SqlNode
  {
    internal string Name;
    internal List<SqlNode> Arguments;

    internal SqlStoredProcedure()
      : base(SqlNodeType.StoredProcedure)
    {
    }

    /// <summary>
    /// This constructor leaves Name null until the caller sets it.
    /// </summary>
    internal SqlStoredProcedure(List<SqlNode> arguments)
      : base(SqlNodeType.StoredProcedure)
    {
      this.Arguments = arguments;
    }

    public override object Clone()
    {
      SqlStoredProcedure clone = new SqlStoredProcedure();
      clone.Name = this.Name;
      // A null Arguments list stays null; otherwise each argument is cloned in order, so a null
      // element would throw.
      if (this.Arguments != null)
      {
        clone.Arguments = new List<SqlNode>(this.Arguments.Count);
        foreach (SqlNode argument in this.Arguments)
          clone.Arguments.Add((SqlNode)argument.Clone());
      }
      return clone;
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
}
