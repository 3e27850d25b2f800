namespace Devart.Data.Expressions
{
  /// <summary>
  /// Represents the SQL DELETE command.
  /// </summary>
  internal sealed class SqlDelete : SqlDmlStatement
  {
    internal bool Preview;
    internal SqlNode Where;

    internal SqlDelete()
      : base(SqlNodeType.Delete)
    {
    }

    /// <summary>
    /// Table, Where and Returning are cloned deeply, so rewriting the copy leaves the source
    /// statement unchanged.
    /// </summary>
    public override object Clone()
    {
      SqlDelete clone = new SqlDelete();
      clone.Preview = Preview;
      if (this.Table != null)
        clone.Table = (SqlTable)this.Table.Clone();
      if (this.Where != null)
        clone.Where = (SqlNode)this.Where.Clone();
      if (this.Returning != null)
        clone.Returning = (SqlSelect)this.Returning.Clone();
      return clone;
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitDelete(this);
    }

    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitDelete(this);
    }
  }
}
