/*
 * Models an INSERT statement with an Upsert flag; Clone deep-copies the target table and the
 * Returning select, and Accept sends the node to VisitInsert of either visitor.
 */
namespace Devart.Data.Expressions
{
  /// <summary>
  /// Represents the SQL INSERT command.
  /// </summary>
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
      clone.Upsert = this.Upsert;
      if (this.Table != null)
        clone.Table = (SqlTable)this.Table.Clone();
      if (this.Returning != null)
        clone.Returning = (SqlSelect)this.Returning.Clone();
      // Columns and values are handled by the shared base helper, which is given the new clone.
      this.CloneColumnsAndValues(clone);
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
}
