/*
 * Query-tree node for one sort term: the ordered expression and its direction. Clone deep-copies
 * the argument when present, and both Accept overloads dispatch to the visitor's VisitOrderItem.
 */
namespace Devart.Data.Expressions
{
    sealed class OrderItem : SqlNode
    {
        internal SqlNode Argument;
        internal bool Ascending;

        internal OrderItem(SqlNode argument, bool asc)
            : base(SqlNodeType.OrderItem)
        {
            this.Argument = argument;
            this.Ascending = asc;
        }

        public override object Clone()
        {
            SqlNode arg = null;
            if (this.Argument != null)
                arg = (SqlNode)this.Argument.Clone();
            return new OrderItem(arg, this.Ascending);
        }

        internal override SqlNode Accept(SqlRewriter visitor)
        {
            return visitor.VisitOrderItem(this);
        }

        internal override void Accept(SqlVisitor visitor)
        {
            visitor.VisitOrderItem(this);
        }
    }
}
