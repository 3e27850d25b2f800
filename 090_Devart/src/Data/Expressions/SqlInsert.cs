/*
 * Defines the INSERT statement node: it adds an upsert flag to the shared update-statement base
 * and, when cloned, deep-copies the target table and RETURNING select before delegating the column
 * and value lists.
 */
namespace Devart.Data.Expressions
{
  #region SqlInsert class
  internal sealed class SqlInsert : SqlUpdateStatementBase
  {
    internal bool Upsert;

    internal SqlInsert()
      : base(SqlNodeType.Insert)
    {
    }

    public override object Clone()
    {
      SqlInsert clone = new SqlInsert();
      clone.Upsert = Upsert;

      if (Table != null)
        clone.Table = (SqlTable)Table.Clone();
      if (Returning != null)
        clone.Returning = (SqlSelect)Returning.Clone();

      // Column and value lists are copied by the base-class helper, so this runs after the fields
      // specific to INSERT are set on the clone.
      CloneColumnsAndValues(clone);
      return clone;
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
  #endregion SqlInsert class
}
