/*
 * Represents an UPDATE statement node, adding an optional filter, a preview flag and an optional
 * RETURNING select to the table, columns and values from its base class.
 */
namespace Devart.Data.Expressions
{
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
      // Table, Where and Returning are cloned when present; the columns and values are copied by
      // the base helper.
      SqlUpdate update = new SqlUpdate();
      update.Preview = Preview;
      if (Table != null) update.Table = (SqlTable)Table.Clone();
      if (Where != null) update.Where = (SqlNode)Where.Clone();
      if (Returning != null) update.Returning = (SqlSelect)Returning.Clone();
      CloneColumnsAndValues(update);
      return update;
    }

    internal override SqlNode Accept(SqlRewriter visitor) { return visitor.VisitUpdate(this); }
    internal override void Accept(SqlVisitor visitor) { visitor.VisitUpdate(this); }
  }
}
