/*
 * Models a SELECT query node: distinct flag, column list, source, filter, grouping, having,
 * ordering and limit. The list members start as null and are created on first use by the Add
 * methods, so the Has properties treat null and empty alike. Clone produces a deep copy that keeps
 * each list's null-versus-empty state, and the two Accept overloads dispatch to a rewriter or to a
 * read-only visitor.
 */
using System.Collections.Generic;

namespace Devart.Data.Expressions
{
    internal sealed class SqlSelect : SqlInput
    {
        internal bool IsDistinct;
        internal List<SqlColumn> Columns;
        internal SqlInput From;
        internal SqlNode Where;
        internal SqlNode Having;
        internal List<OrderItem> OrderBy;
        internal List<SqlNode> GroupBy;
        internal SqlLimit Limit;

        internal SqlSelect()
            : base(SqlNodeType.Select)
        {
        }

        internal bool HasColumns
        {
            get { return Columns != null && Columns.Count > 0; }
        }

        internal bool HasGroupBy
        {
            get { return GroupBy != null && GroupBy.Count > 0; }
        }

        internal bool HasOrderBy
        {
            get { return OrderBy != null && OrderBy.Count > 0; }
        }

        internal void AddColumn(SqlColumn column)
        {
            if (Columns == null)
                Columns = new List<SqlColumn>();
            Columns.Add(column);
        }

        /// <summary>
        /// On first use the list is built from range; after that, range is appended. A null range
        /// throws ArgumentNullException in either branch.
        /// </summary>
        internal void AddRangeOfColumns(ICollection<SqlColumn> range)
        {
            if (Columns == null)
                Columns = new List<SqlColumn>(range);
            else
                Columns.AddRange(range);
        }

        /// <summary>
        /// Items are appended in call order, so the first call gives the leading sort key; the list
        /// is created lazily on the first call.
        /// </summary>
        internal void AddOrderBy(SqlNode expr, bool asc)
        {
            if (OrderBy == null)
                OrderBy = new List<OrderItem>();
            OrderBy.Add(new OrderItem(expr, asc));
        }

        internal void AddGroupBy(SqlNode expr)
        {
            if (GroupBy == null)
                GroupBy = new List<SqlNode>();
            GroupBy.Add(expr);
        }

        /// <summary>
        /// Alias and Scoped are copied as they are, while every child node and every list element
        /// is cloned rather than shared with the copy.
        /// </summary>
        public override object Clone()
        {
            SqlSelect node = new SqlSelect();
            node.Alias = Alias;
            node.Scoped = Scoped;
            node.IsDistinct = IsDistinct;

            if (From != null)
                node.From = (SqlInput)From.Clone();
            if (Where != null)
                node.Where = (SqlNode)Where.Clone();
            if (Having != null)
                node.Having = (SqlNode)Having.Clone();
            if (Limit != null)
                node.Limit = (SqlLimit)Limit.Clone();

            // A non-null list is recreated even when it is empty, so an empty Columns list stays
            // empty in the copy instead of becoming null.
            if (Columns != null)
            {
                node.Columns = new List<SqlColumn>(Columns.Count);
                foreach (SqlColumn item in Columns)
                    node.Columns.Add((SqlColumn)item.Clone());
            }

            if (GroupBy != null)
            {
                node.GroupBy = new List<SqlNode>(GroupBy.Count);
                foreach (SqlNode item in GroupBy)
                    node.GroupBy.Add((SqlNode)item.Clone());
            }

            if (OrderBy != null)
            {
                node.OrderBy = new List<OrderItem>(OrderBy.Count);
                foreach (OrderItem item in OrderBy)
                    node.OrderBy.Add((OrderItem)item.Clone());
            }

            return node;
        }

        internal override SqlNode Accept(SqlRewriter visitor)
        {
            return visitor.VisitSelect(this);
        }

        internal override void Accept(SqlVisitor visitor)
        {
            visitor.VisitSelect(this);
        }
    }
}
