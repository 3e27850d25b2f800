namespace Devart.Data.Expressions
{
  /// <summary>
  /// Joins two inputs on an optional condition.
  /// </summary>
  internal sealed class SqlJoin : SqlInput
  {
    internal SqlJoinType JoinType;
    internal SqlInput Left;
    internal SqlInput Right;
    internal SqlNode Condition;

    internal SqlJoin()
      : base(SqlNodeType.Join)
    {
    }

    /// <summary>
    /// Deep copy: both sides and the condition are cloned.
    /// </summary>
    public override object Clone()
    {
      SqlJoin join = new SqlJoin();
      join.Alias = this.Alias;
      join.Scoped = this.Scoped;
      join.JoinType = this.JoinType;
      join.Left = this.Left != null ? (SqlInput)this.Left.Clone() : null;
      join.Right = this.Right != null ? (SqlInput)this.Right.Clone() : null;
      join.Condition = this.Condition != null ? (SqlNode)this.Condition.Clone() : null;
      return join;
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
