/*
 * Models an IN predicate, in which an argument is tested against either a list of expressions or a
 * subquery. IsSubquery tells the two forms apart, Clone deep-copies every part, and Accept
 * dispatches to VisitIn.
 */
using Devart.Data.Expressions;
using System;
using System.Collections.Generic;

namespace Devart.Data.Expressions
{
	internal sealed class SqlIn : SqlNode
	{
		internal SqlIn()
			: base(SqlNodeType.In)
		{
		}

		internal SqlIn(SqlNode argument, List<SqlNode> listExprs, SqlNode subquery)
			: this()
		{
			Argument = argument;
			Expressions = listExprs;
			Subquery = subquery;
		}

		/// <summary>
		/// True whenever a subquery is set, even if Expressions also holds items.
		/// </summary>
		internal bool IsSubquery { get { return !(Subquery == null); } }
		public override object Clone()
		{
			SqlIn or = new SqlIn();
			if (Argument != null)
				or.Argument = (SqlNode)Argument.Clone();
			// Each expression is cloned into a new list, so the copy shares no list or node with
			// the source; a null list stays null and an empty list becomes a new empty list.
			if (Expressions != null)
			{
				or.Expressions = new List<SqlNode>(Expressions.Count);
				foreach (SqlNode expression in Expressions)
					or.Expressions.Add((SqlNode)expression.Clone());
			}
			if (Subquery != null)
				or.Subquery = (SqlNode)Subquery.Clone();
			return or;
		}

		internal override SqlNode Accept(SqlRewriter visitor)
		{
			return visitor.VisitIn(this);
		}

		internal override void Accept(SqlVisitor visitor)
		{
			visitor.VisitIn(this);
		}

		internal SqlNode Argument;
		internal List<SqlNode> Expressions;
		internal SqlNode Subquery;
	}
}
