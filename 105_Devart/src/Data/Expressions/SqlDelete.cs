namespace Devart.Data.Expressions
{
  #region SqlDelete

  /// <summary>
  /// A DELETE node. Only the table and the optional filter are kept, with no column list or
  /// returning clause.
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
    /// The table and filter are cloned, so the copy can be rewritten on its own. A null filter
    /// stays null.
    /// </summary>
    public override object Clone()
    {
      SqlDelete result = new SqlDelete();
      result.Preview = Preview;

      if (Table != null)
        result.Table = (SqlTable)Table.Clone();

      if (Where != null)
        result.Where = (SqlNode)Where.Clone();

      return result;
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

  #endregion
}
