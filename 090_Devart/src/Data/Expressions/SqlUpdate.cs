/*
 * Defines the UPDATE statement node: on top of the column and value lists in the shared base it
 * adds a WHERE filter and a Preview flag, and Clone deep-copies both along with the table and
 * RETURNING select.
 */
namespace Devart.Data.Expressions
{
  #region SqlUpdate class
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
      clone.Preview = Preview;

      if (Table != null)
        clone.Table = (SqlTable)Table.Clone();
      if (Where != null)
        clone.Where = (SqlNode)Where.Clone();
      if (Returning != null)
        clone.Returning = (SqlSelect)Returning.Clone();

      // The base helper copies the column and value lists after the fields specific to UPDATE have
      // been set.
      CloneColumnsAndValues(clone);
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
  #endregion SqlUpdate class
}
