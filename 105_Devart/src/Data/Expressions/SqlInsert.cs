/*
 * An INSERT node that carries an Upsert flag on top of the shared table, columns and values. Clone
 * copies the flag, clones the table and the returning select, and leaves the columns and values to
 * CloneColumnsAndValues. Visitors dispatch to VisitInsert.
 */
namespace Devart.Data.Expressions
{
  #region SqlInsert

  internal sealed class SqlInsert : SqlUpdateStatementBase
  {
    internal bool Upsert;

    internal SqlInsert()
      : base(SqlNodeType.Insert)
    {
    }

    public override object Clone()
    {
      SqlInsert result = new SqlInsert();
      result.Upsert = Upsert;

      if (Table != null)
        result.Table = (SqlTable)Table.Clone();

      if (Returning != null)
        result.Returning = (SqlSelect)Returning.Clone();

      CloneColumnsAndValues(result);

      return result;
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitInsert(this);
    }

    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitInsert(this);
    }
  }

  #endregion
}
