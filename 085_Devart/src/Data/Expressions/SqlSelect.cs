/*
 * Mutable syntax-tree node for a SELECT whose public fields hold each clause; any clause may be
 * null when absent. The Add helpers create their lists on first use, and the Has properties treat
 * null and empty lists alike. Clone deep-copies every clause, so callers can strip clauses from a
 * copy without touching the original. Accept dispatches to the visitor's VisitSelect.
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

		internal void AddRangeOfColumns(ICollection<SqlColumn> range)
		{
			// The list constructor copies range, so later changes to range do not reach Columns.
			if (Columns == null)
				Columns = new List<SqlColumn>(range);
			else
				Columns.AddRange(range);
		}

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
		/// Copies Alias, Scoped and every clause. Each child node is cloned rather than shared, and
		/// a null clause stays null.
		/// </summary>
		public override object Clone()
		{
			SqlSelect copy = new SqlSelect();
			copy.Alias = Alias;
			copy.Scoped = Scoped;
			copy.IsDistinct = IsDistinct;
			if (From != null)
				copy.From = (SqlInput)From.Clone();
			if (Where != null)
				copy.Where = (SqlNode)Where.Clone();
			if (Having != null)
				copy.Having = (SqlNode)Having.Clone();
			if (Limit != null)
				copy.Limit = (SqlLimit)Limit.Clone();

			if (Columns != null)
			{
				copy.Columns = new List<SqlColumn>(Columns.Count);
				foreach (SqlColumn column in Columns)
					copy.Columns.Add((SqlColumn)column.Clone());
			}

			if (GroupBy != null)
			{
				copy.GroupBy = new List<SqlNode>(GroupBy.Count);
				foreach (SqlNode group in GroupBy)
					copy.GroupBy.Add((SqlNode)group.Clone());
			}

			if (OrderBy != null)
			{
				copy.OrderBy = new List<OrderItem>(OrderBy.Count);
				foreach (OrderItem order in OrderBy)
					copy.OrderBy.Add((OrderItem)order.Clone());
			}

			return copy;
		}

		/// <summary>
		/// Returns the node the rewriter produces, which can take this select's place in the tree.
		/// </summary>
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
