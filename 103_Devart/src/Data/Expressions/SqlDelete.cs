/*
 * Represents a DELETE statement node in the SQL expression tree: a target table and returning
 * select inherited from the DML base, plus an optional filter and a Preview flag, with cloning and
 * visitor dispatch.
 */
namespace Devart.Data.Expressions
{
    internal sealed class SqlDelete : SqlDmlStatement
    {
        internal bool Preview;
        internal SqlNode Where;

        internal SqlDelete()
            : base(SqlNodeType.Delete)
        {
        }

        #region Clone

        /// <summary>
        /// Deep copy of the table, filter and returning select; Preview is copied by value.
        /// </summary>
        public override object Clone()
        {

            SqlDelete node = new SqlDelete();
            node.Preview = Preview;
            if (Table != null)
                node.Table = (SqlTable)Table.Clone();
            if (Where != null)
                node.Where = (SqlNode)Where.Clone();
            if (Returning != null)
                node.Returning = (SqlSelect)Returning.Clone();
            return node;
        }

        #endregion

        #region Accept

        /// <summary>
        /// Double dispatch: the rewriter overload returns whatever SqlNode VisitDelete produces,
        /// while the visitor overload only walks the node.
        /// </summary>
        internal override SqlNode Accept(SqlRewriter visitor)
        {
            return visitor.VisitDelete(this);
        }

        internal override void Accept(SqlVisitor visitor)
        {
            visitor.VisitDelete(this);
        }

        #endregion
    }
}
