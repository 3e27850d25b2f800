namespace Devart.Data.Expressions
{
  /// <summary>
  /// SqlLimit
  /// </summary>
  internal sealed class SqlLimit : SqlNode
  {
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
    /// Deep copy: child nodes are cloned so the copy can be rewritten independently.
    /// </summary>
    public override object Clone()
    {
      SqlLimit limit = new SqlLimit();
      if (Count != null)
        limit.Count = (SqlNode)Count.Clone();
      if (Offset != null)
        limit.Offset = (SqlNode)Offset.Clone();
      return limit;
    }

    #region Visitor Pattern

    // The General form required by each concrete element
    // The visitor dispatches control to appropriate method based on double dispatching
    // Then the visitor calls back an appropriate method of concrete element
    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitLimit(this);
    }

    // alternative solution 
    // The visitor walks over the tree and does not change the tree (no new tree is created)
    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitLimit(this);
    }
    #endregion
  }
}
