/*
 * Syntax-tree nodes for an ORDER BY item and for a LIMIT/OFFSET clause. Each supports a deep Clone
 * that copies its child nodes, and double dispatch through Accept, which calls the matching Visit
 * method on a SqlRewriter (which returns a node) or a SqlVisitor (which returns nothing).
 */
namespace Devart.Data.Expressions
{
  internal sealed class OrderItem: SqlNode
  {
    /// <summary>
    /// The expression being sorted on; the rewriter accepts it only when it is a column.
    /// </summary>
    internal SqlNode Argument;
    internal bool Ascending;

    internal OrderItem(SqlNode argument, bool asc)
      : base(SqlNodeType.OrderItem)
    {
      Argument = argument;
      Ascending = asc;
    }

    /// <summary>
    /// Deep copy: the argument is cloned too, so changing the copy leaves the original tree
    /// untouched; a null argument stays null.
    /// </summary>
    public override object Clone()
    {
      SqlNode argument = null;
      if (Argument != null)
        argument = (SqlNode)Argument.Clone();
      return new OrderItem(argument, Ascending);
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

  internal sealed class SqlLimit : SqlNode
  {
    /// <summary>
    /// Both parts are optional; either may be null when the query gave only a count or only an
    /// offset.
    /// </summary>
    internal SqlNode Count;
    internal SqlNode Offset;

    internal SqlLimit()
      : base(SqlNodeType.Limit)
    {
    }

    internal SqlLimit(SqlNode count, SqlNode offset)
      : this()
    {
      Count = count;
      Offset = offset;
    }

    /// <summary>
    /// Starts from the empty constructor and clones only the parts that are present, so absent
    /// parts stay null in the copy.
    /// </summary>
    public override object Clone()
    {
      SqlLimit clone = new SqlLimit();
      if (Count != null)
        clone.Count = (SqlNode)Count.Clone();
      if (Offset != null)
        clone.Offset = (SqlNode)Offset.Clone();
      return clone;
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
