/*
 * Represents a join of two inputs with a join type and an optional condition. Clone deep-copies
 * the left side, the right side and the condition, keeping nulls as nulls, so the copy can be
 * rewritten without touching the original. Accept dispatches to VisitJoin.
 */
using Devart.Data;

namespace Devart.Data.Expressions
{
  internal sealed class SqlJoin : SqlInput
  {
    internal SqlJoinType JoinType;
    internal SqlInput Left;
    internal SqlInput Right;
    internal SqlNode Condition;

    /// <summary>
    /// Scoped keeps its default of false here, while SqlTable sets it to true.
    /// </summary>
    internal SqlJoin()
      : base(SqlNodeType.Join)
    {
    }

    public override object Clone()
    {
      return (object) new SqlJoin()
      {
        Alias = this.Alias,
        Scoped = this.Scoped,
        JoinType = this.JoinType,
        Left = this.Left != null ? (SqlInput) this.Left.Clone() : (SqlInput) null,
        Right = this.Right != null ? (SqlInput) this.Right.Clone() : (SqlInput) null,
        Condition = this.Condition != null ? (SqlNode) this.Condition.Clone() : (SqlNode) null
      };
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitJoin(this);
    }

    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitJoin(this);
    }
  }
}
