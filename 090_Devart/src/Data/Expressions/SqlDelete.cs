namespace Devart.Data.Expressions
{
  #region SqlDelete class
  internal sealed class SqlDelete : SqlDmlStatement
  {
    internal bool Preview;
    internal SqlNode Where;

    internal SqlDelete()
      : base(SqlNodeType.Delete)
    {
    }

    /// <summary>
    /// Deep copy of table, filter, RETURNING select and Preview flag; a delete has no column list.
    /// </summary>
    public override object Clone()
    {
      SqlDelete clone = new SqlDelete();
      clone.Preview = Preview;

      if (Table != null)
        clone.Table = (SqlTable)Table.Clone();
      if (Where != null)
        clone.Where = (SqlNode)Where.Clone();
      if (Returning != null)
        clone.Returning = (SqlSelect)Returning.Clone();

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
  #endregion SqlDelete class
}
