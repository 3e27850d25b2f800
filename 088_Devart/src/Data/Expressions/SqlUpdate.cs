/*
 * Models an UPDATE statement with a Preview flag and a Where filter. Clone deep-copies the table,
 * the filter and the Returning select and hands columns and values to the shared base helper,
 * while Accept dispatches to VisitUpdate.
 */
namespace Devart.Data.Expressions
{
  /// <summary>
  /// Represents the SQL UPDATE command.
  /// </summary>
  internal sealed class SqlUpdate : SqlUpdateStatementBase
  {
    internal bool Preview;
    internal SqlNode Where;

    internal SqlUpdate()
      : base(SqlNodeType.Update)
    {
    }

    public override object Clone()
    {
      SqlUpdate clone = new SqlUpdate();
      clone.Preview = this.Preview;
      if (this.Table != null)
        clone.Table = (SqlTable)this.Table.Clone();
      // A missing Where stays null in the clone instead of becoming an empty filter.
      if (this.Where != null)
        clone.Where = (SqlNode)this.Where.Clone();
      if (this.Returning != null)
        clone.Returning = (SqlSelect)this.Returning.Clone();
      this.CloneColumnsAndValues(clone);
      return clone;
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitUpdate(this);
    }

    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitUpdate(this);
    }
  }
}
