namespace Devart.Data.Expressions
{
  /// <summary>
  /// SqlUpdate
  /// </summary>
  internal sealed class SqlUpdate : SqlUpdateStatementBase
  {
    internal bool Preview;

    /// <summary>
    /// Sql statement has where clause if it is not <c>null</c>.
    /// </summary>
    internal SqlNode Where;

    internal SqlUpdate()
      : base(SqlNodeType.Update)
    {
    }

    /// <summary>
    /// Deep copy of each present child; null parts stay null in the clone.
    /// </summary>
    public override object Clone()
    {
      SqlUpdate update = new SqlUpdate();
      update.Preview = Preview;
      if (Table != null)
        update.Table = (SqlTable)Table.Clone();
      if (Where != null)
        update.Where = (SqlNode)Where.Clone();
      if (Returning != null)
        update.Returning = (SqlSelect)Returning.Clone();
      // Set columns and values are copied by the base class so the clone does not share them.
      CloneColumnsAndValues(update);
      return update;
    }

    #region Visitor Pattern

    // The General form required by each concrete element
    // The visitor dispatches control to appropriate method based on double dispatching
    // Then the visitor calls back an appropriate method of concrete element
    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitUpdate(this);
    }

    // alternative solution 
    // The visitor walks over the tree and does not change the tree (no new tree is created)
    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitUpdate(this);
    }
    #endregion
  }
}
