/*
 * An UPDATE node that adds a Preview flag and a filter to the shared table, columns and values.
 * Clone copies the flag, clones the table, the filter and the returning select, then copies the
 * columns and values through CloneColumnsAndValues. Visitors dispatch to VisitUpdate.
 */
namespace Devart.Data.Expressions
{
  #region SqlUpdate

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
      SqlUpdate result = new SqlUpdate();
      result.Preview = Preview;

      if (Table != null)
        result.Table = (SqlTable)Table.Clone();

      if (Where != null)
        result.Where = (SqlNode)Where.Clone();

      if (Returning != null)
        result.Returning = (SqlSelect)Returning.Clone();

      CloneColumnsAndValues(result);

      return result;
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

  #endregion
}
