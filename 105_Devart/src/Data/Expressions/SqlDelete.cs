namespace Devart.Data.Expressions
{
  #region SqlDelete

  /// <summary>
  /// A DELETE node: the table, the optional filter and the optional returning select, with no
  /// column list.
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
    /// The table, filter and returning select are cloned, so the copy can be rewritten on its
    /// own. A null filter or returning select stays null.
    /// </summary>
    public override object Clone()
    {
      SqlDelete result = new SqlDelete();
      result.Preview = Preview;

      if (Table != null)
        result.Table = (SqlTable)Table.Clone();

      if (Where != null)
        result.Where = (SqlNode)Where.Clone();

      if (Returning != null)
        result.Returning = (SqlSelect)Returning.Clone();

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
