/*
 * Models a row limit made of a count node and an offset node. Either node may be null; Clone
 * deep-copies whichever is set, and Accept dispatches to VisitLimit.
 */
using Devart.Data.Expressions;

namespace Devart.Data.Expressions
{
	internal sealed class SqlLimit : SqlNode
	{
		internal SqlLimit()
			: base(SqlNodeType.Limit)
		{
		}

		/// <summary>
		/// Either argument may be null, for example a count given with no offset.
		/// </summary>
		internal SqlLimit(SqlNode count, SqlNode offset)
			: this()
		{
			this.Count = count;
			this.Offset = offset;
		}

		public override object Clone()
		{
			SqlLimit limit = new SqlLimit();

			if (Count != null)
				limit.Count = (SqlNode)this.Count.Clone();
			if (Offset != null)
				limit.Offset = (SqlNode)Offset.Clone();

			return limit;
		}

		internal override SqlNode Accept(SqlRewriter visitor)
		{
			return visitor.VisitLimit(this);
		}

		internal override void Accept(SqlVisitor visitor)
		{
			visitor.VisitLimit(this);
		}

		internal SqlNode Count;
		internal SqlNode Offset;
	}
}
