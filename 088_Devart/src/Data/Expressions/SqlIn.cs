/*
 * Represents an IN predicate in the SQL expression tree, where an argument is tested against
 * either a list of expressions or a subquery. Clone gives a deep copy, and both Accept overloads
 * route to VisitIn.
 */
#region Using Directives
using System;
using System.Data.Common;
using System.Collections.Generic;

using Devart.Data.FreshBooks;
#endregion

namespace Devart.Data.Expressions
{
	internal sealed class SqlIn : SqlNode
	{
		internal SqlNode Argument;
		internal List<SqlNode> Expressions;
		internal SqlNode Subquery;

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

		internal bool IsSubquery
		{
			// A non-null subquery makes this true even when Expressions is also set.
			get { return Subquery != null; }
		}

		public override object Clone()
		{
			SqlIn clone = new SqlIn();
			if (Argument != null)
				clone.Argument = (SqlNode)Argument.Clone();
			if (Expressions != null)
			{
				// Each list item is cloned, so the copy shares no nodes with the source, and a
				// null list stays null.
				clone.Expressions = new List<SqlNode>(Expressions.Count);
				foreach (SqlNode item in Expressions)
					clone.Expressions.Add((SqlNode)item.Clone());
			}
			if (Subquery != null)
				clone.Subquery = (SqlNode)Subquery.Clone();
			return clone;
		}

		internal override SqlNode Accept(SqlRewriter visitor)
		{
			return visitor.VisitIn(this);
		}

		internal override void Accept(SqlVisitor visitor)
		{
			visitor.VisitIn(this);
		}
	}
}
