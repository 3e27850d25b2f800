/*
 * Represents an UPDATE statement node: the inherited target table, column/value lists and
 * returning select, plus an optional filter and a Preview flag, with deep cloning and visitor
 * dispatch.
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

        #region Clone

        /// <summary>
        /// Cloning follows SqlDelete for the table, filter and returning select, then the base
        /// helper copies the column/value lists onto the new node.
        /// </summary>
        public override object Clone()
        {
            SqlUpdate node = new SqlUpdate();
            node.Preview = Preview;
            if (Table != null)
                node.Table = (SqlTable)Table.Clone();
            if (Where != null)
                node.Where = (SqlNode)Where.Clone();
            if (Returning != null)
                node.Returning = (SqlSelect)Returning.Clone();
            base.CloneColumnsAndValues(node);
            return node;
        }

        #endregion

        #region Accept

        internal override SqlNode Accept(SqlRewriter visitor)
        {
            return visitor.VisitUpdate(this);
        }

        internal override void Accept(SqlVisitor visitor)
        {
            visitor.VisitUpdate(this);
        }

        #endregion

    }
}
