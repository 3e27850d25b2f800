namespace Devart.Data.Expressions
{
  /// <summary>
  /// SqlDelete
  /// </summary>
  internal sealed class SqlDelete : SqlDmlStatement
  {
    internal bool Preview;

    /// <summary>
    /// Sql statement has where clause if it is not <c>null</c>.
    /// </summary>
    internal SqlNode Where;

    internal SqlDelete()
      : base(SqlNodeType.Delete)
    {
    }

    /// <summary>
    /// Preview is copied, and Table, Where and Returning are each cloned when present.
    /// </summary>
    public override object Clone()
    {
      SqlDelete delete = new SqlDelete();

      delete.Preview = Preview;

      if (Table != null)
        delete.Table = (SqlTable)Table.Clone();
      if (Where != null)
        delete.Where = (SqlNode)Where.Clone();
      if (Returning != null)
        delete.Returning = (SqlSelect)Returning.Clone();

      return delete;
    }

    #region Visitor Pattern

    // The General form required by each concrete element
    // The visitor dispatches control to appropriate method based on double dispatching
    // Then the visitor calls back an appropriate method of concrete element
    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitDelete(this);
    }

    // alternative solution 
    // The visitor walks over the tree and does not change the tree (no new tree is created)
    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitDelete(this);
    }
    #endregion
  }
}
