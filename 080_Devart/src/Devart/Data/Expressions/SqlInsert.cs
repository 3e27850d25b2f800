/*
 * An INSERT statement node that adds an Upsert flag to the shared update-statement base. Clone
 * copies the flag, table, RETURNING select, columns and values. Both Accept overloads dispatch to
 * VisitInsert.
 */
namespace Devart.Data.Expressions
{
  internal sealed class SqlInsert : SqlUpdateStatementBase
  {
    internal bool Upsert;

    internal SqlInsert()
      : base(SqlNodeType.Insert)
    {
    }

    public override object Clone()
    {
      SqlInsert insert = new SqlInsert();
      insert.Upsert = Upsert;
      // Table and Returning may be null and are cloned only when present.
      if (Table != null)
        insert.Table = (SqlTable)Table.Clone();
      if (Returning != null)
        insert.Returning = (SqlSelect)Returning.Clone();
      CloneColumnsAndValues(insert);
      return insert;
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
}
