/*
 * Models a SQL DELETE statement with a WHERE condition and a Preview flag. Clone deep-copies the
 * table, the condition and the returning select, and Accept dispatches to VisitDelete.
 */
using Devart.Data.Expressions;

namespace Devart.Data.Expressions
{
	internal sealed class SqlDelete : SqlDmlStatement
	{
		internal SqlDelete()
			: base(SqlNodeType.Delete)
		{
		}

		/// <summary>
		/// Table and Returning are inherited members; each one is cloned only when it is set, and
		/// the Preview flag is copied as is.
		/// </summary>
		public override object Clone()
		{
			SqlDelete delete = new SqlDelete();
			delete.Preview = Preview;

			if (Table != null)
				delete.Table = (SqlTable)Table.Clone();
			if (Where != null)
				delete.Where = (SqlNode)Where.Clone();
			if (Returning != null)
				delete.Returning = (SqlSelect)Returning.Clone();
			return delete;
		}

		internal override SqlNode Accept(SqlRewriter visitor)
		{
			return visitor.VisitDelete(this);
		}
		internal override void Accept(SqlVisitor visitor)
		{
			visitor.VisitDelete(this);
		}

		internal bool Preview;
		internal SqlNode Where;
	}
}
