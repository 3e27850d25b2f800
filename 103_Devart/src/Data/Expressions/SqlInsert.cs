/*
 * Represents an INSERT statement node carrying an Upsert flag, with the target table, returning
 * select and column/value lists coming from the update-statement base class.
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

        #region Clone

        public override object Clone()
        {
            SqlInsert node = new SqlInsert();
            node.Upsert = Upsert;
            if (Table != null)
                node.Table = (SqlTable)Table.Clone();
            if (Returning != null)
                node.Returning = (SqlSelect)Returning.Clone();
            // The table and returning select are cloned here, while the column and value lists are
            // copied onto the new node by the base-class helper.
            base.CloneColumnsAndValues(node);
            return node;
        }

        #endregion

        #region Accept

        internal override SqlNode Accept(SqlRewriter visitor)
        {
            return visitor.VisitInsert(this);
        }

        internal override void Accept(SqlVisitor visitor)
        {
            visitor.VisitInsert(this);
        }

        #endregion
    }
}
