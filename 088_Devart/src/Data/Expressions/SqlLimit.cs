/*
 * Represents a LIMIT clause as optional count and offset sub-expressions. The class supports deep
 * cloning and dispatches to both the rewriting visitor and the read-only visitor.
 */
namespace Devart.Data.Expressions
{
  internal sealed class SqlLimit : SqlNode
  {
    /// <summary>
    /// Either part may be null. Clone and SqlRewriter.VisitLimit copy only the parts that are
    /// present.
    /// </summary>
    internal SqlNode Count, Offset;

    internal SqlLimit() : base(SqlNodeType.Limit)
    {
    }

    internal SqlLimit(SqlNode count, SqlNode offset)
      : this()
    {
      Count = count;
      Offset = offset;
    }

    public override object Clone()
    {
      SqlLimit limit = new SqlLimit();
      if (Count != null)
        limit.Count = (SqlNode)Count.Clone();
      if (Offset != null)
        limit.Offset = (SqlNode)Offset.Clone();
      return limit;
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitLimit(this);
    }

    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitLimit(this);
    }
  }
}
