/*
 * Query-tree node for a row limit, holding a count and an optional offset as expression nodes; the
 * Accept overloads route it to VisitLimit.
 */
namespace Devart.Data.Expressions
{
    sealed class SqlLimit : SqlNode
    {
        internal SqlNode Count;
        internal SqlNode Offset;

        internal SqlLimit()
            : base(SqlNodeType.Limit)
        {
        }

        internal SqlLimit(SqlNode count, SqlNode offset) : this()
        {
            this.Count = count;
            this.Offset = offset;
        }

        /// <summary>
        /// Deep copy: each present part is cloned, and a null part stays null in the copy.
        /// </summary>
        public override object Clone()
        {
            SqlLimit limit = new SqlLimit();
            if (this.Count != null)
                limit.Count = (SqlNode)this.Count.Clone();
            if (this.Offset != null)
                limit.Offset = (SqlNode)this.Offset.Clone();

            return limit;
        }

        #region Accept methods

        internal override SqlNode Accept(SqlRewriter visitor)
        {
            return visitor.VisitLimit(this);
        }

        internal override void Accept(SqlVisitor visitor)
        {
            visitor.VisitLimit(this);
        }
        #endregion
    }
}
