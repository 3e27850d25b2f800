using System;

namespace Devart.Data.Expressions
{
	/// <summary>
	/// Represents a query visitor.
	/// </summary>
	internal class SqlVisitor : IDisposable
	{
		#region IDisposable Members

		public virtual void Dispose()
		{
		}

		#endregion

		/// <summary>
		/// Executes the visitor pattern by calling Accept on that node.
		/// </summary>
		internal void Visit(SqlNode node)
		{
			node.Accept(this);
		}

		/// <summary>
		/// Gets called from SqlBinary.Accept, and governs visits to all children of this node.
		/// </summary>
		internal virtual void VisitBinary(SqlBinary expr)
		{
			this.Visit(expr.Left);
			this.Visit(expr.Right);
		}

		/// <summary>
		/// Gets called from SqlCase.Accept, and governs visits to all children of this node.
		/// </summary>
		internal virtual void VisitCase(SqlCase expr)
		{
			if (expr.Input != null)
				this.Visit(expr.Input);

			// Unlike the rewriter, all When branches are visited before any Then branch, and When
			// and Then are walked by their own counts.
			for (int i = 0; i < expr.When.Count; i++)
				this.Visit(expr.When[i]);

			for (int i = 0; i < expr.Then.Count; i++)
				this.Visit(expr.Then[i]);

			if (expr.Else != null)
				this.Visit(expr.Else);
		}

		/// <summary>
		/// Gets called from SqlCast.Accept, and governs visits to all children of this node.
		/// </summary>
		internal virtual void VisitCast(SqlCast expr)
		{
			this.Visit(expr.Input);
		}

		/// <summary>
		/// Gets called from SqlUnary.Accept, and governs visits to all children of this node.
		/// </summary>
		internal virtual void VisitUnary(SqlUnary expr)
		{
			this.Visit(expr.Argument);
		}

		/// <summary>
		/// Gets called from SqlColumn.Accept, and governs visits to all children of this node.
		/// </summary>
		internal virtual void VisitColumn(SqlColumn expr)
		{
			if (expr.IsExpression)
				this.Visit(expr.Expression);
		}

		/// <summary>
		/// Gets called from SqlConstant.Accept, and governs visits to all children of this node.
		/// </summary>
		internal virtual void VisitConstant(SqlConstant expr)
		{
		}

		/// <summary>
		/// Gets called from SqlJoin.Accept, and governs visits to all children of this node.
		/// </summary>
		internal virtual void VisitJoin(SqlJoin expr)
		{
			// Left is visited before Right here, the reverse of the rewriter.
			this.Visit(expr.Left);
			this.Visit(expr.Right);

			if (expr.Condition != null)
				this.Visit(expr.Condition);
		}

		/// <summary>
		/// Gets called from SqlSelect.Accept, and governs visits to all children of this node.
		/// </summary>
		internal virtual void VisitSelect(SqlSelect expr)
		{
			if (expr.Columns != null)
			{
				for (int i = 0; i < expr.Columns.Count; i++)
					this.Visit(expr.Columns[i]);
			}

			if (expr.From != null)
				this.Visit(expr.From);

			if (expr.Where != null)
				this.Visit(expr.Where);

			// Order items are visited before GROUP BY and HAVING, which differs from SQL clause
			// order; the arguments are visited directly, not through VisitOrderItem.
			if (expr.HasOrderBy)
			{
				for (int i = 0; i < expr.OrderBy.Count; i++)
					this.Visit(expr.OrderBy[i].Argument);
			}

			if (expr.HasGroupBy)
			{
				for (int i = 0; i < expr.GroupBy.Count; i++)
					this.Visit(expr.GroupBy[i]);
			}

			if (expr.Having != null)
				this.Visit(expr.Having);

			if (expr.Limit != null)
				this.Visit(expr.Limit);
		}

		/// <summary>
		/// Gets called from SqlTable.Accept, and governs visits to all children of this node.
		/// </summary>
		internal virtual void VisitTable(SqlTable expr)
		{
		}

		/// <summary>
		/// Gets called from SqlUnion.Accept, and governs visits to all children of this node.
		/// </summary>
		internal virtual void VisitUnion(SqlUnion expr)
		{
			this.Visit(expr.Left);
			this.Visit(expr.Right);
		}

		/// <summary>
		/// Gets called from SqlExists.Accept, and governs visits to all children of this node.
		/// </summary>
		internal virtual void VisitExists(SqlExists expr)
		{
			this.Visit(expr.Argument);
		}

		/// <summary>
		/// Gets called from SqlAggregateFunction.Accept, and governs visits to all children of this node.
		/// </summary>
		internal virtual void VisitAggregateFunction(SqlAggregateFunction expr)
		{
			this.Visit(expr.Argument);
		}

		/// <summary>
		/// Gets called from SqlCoreFunction.Accept, and governs visits to all children of this node.
		/// </summary>
		internal virtual void VisitCoreFunction(SqlCoreFunction expr)
		{
			for (int i = 0; i < expr.Arguments.Count; i++)
				this.Visit(expr.Arguments[i]);
		}
		/// <summary>
		/// Gets called from SqlLike.Accept, and governs visits to all children of this node.
		/// </summary>
		internal virtual void VisitLike(SqlLike expr)
		{
			if (expr.Argument != null)
				Visit(expr.Argument);
			if (expr.Pattern != null)
				Visit(expr.Pattern);
			if (expr.Escape != null)
				Visit(expr.Escape);
		}
		/// <summary>
		/// Gets called from SqlBetween.Accept, and governs visits to all children of this node.
		/// </summary>
		internal virtual void VisitBetween(SqlBetween expr)
		{
			if (expr.Argument != null)
				Visit(expr.Argument);
			if (expr.Begin != null)
				Visit(expr.Begin);
			if (expr.End != null)
				Visit(expr.End);
		}
		/// <summary>
		/// Gets called from SqlIn.Accept, and governs visits to all children of this node.
		/// </summary>
		internal virtual void VisitIn(SqlIn expr)
		{
			if (expr.Argument != null)
				Visit(expr.Argument);
			if (expr.IsSubquery)
				Visit(expr.Subquery);
			else
			{
				for (int i = 0; i < expr.Expressions.Count; i++)
					Visit(expr.Expressions[i]);
			}
		}
		/// <summary>
		/// Gets called from SqlLimit.Accept, and governs visits to all children of this node.
		/// </summary>
		internal virtual void VisitLimit(SqlLimit expr)
		{
			if (expr.Count != null)
				Visit(expr.Count);
			if (expr.Offset != null)
				Visit(expr.Offset);
		}
		/// <summary>
		/// Gets called from SqlParameter.Accept, and governs visits to all children of this node.
		/// </summary>
		internal virtual void VisitParameter(SqlParameter expr)
		{
		}

		internal virtual void VisitNull(SqlNull expr)
		{
		}

		internal virtual void VisitInsert(SqlInsert expr)
		{
			expr.Table.Accept(this);
			// Null Columns or Values lists are skipped for insert, but update walks both lists
			// without a null check.
			if (expr.Columns != null)
				foreach (SqlColumn column in expr.Columns)
					column.Accept(this);
			if (expr.Values != null)
				foreach (SqlNode value in expr.Values)
					value.Accept(this);

			if (expr.HasReturning)
				expr.Returning.Accept(this);
		}

		/// <summary>
		/// Delete visits only the table and WHERE; a RETURNING select is not walked, unlike insert
		/// and update.
		/// </summary>
		internal virtual void VisitDelete(SqlDelete expr)
		{
			expr.Table.Accept(this);
			if (expr.Where != null)
				expr.Where.Accept(this);
		}

		internal virtual void VisitUpdate(SqlUpdate expr)
		{
			expr.Table.Accept(this);
			foreach (SqlColumn column in expr.Columns)
				column.Accept(this);
			foreach (SqlNode value in expr.Values)
				value.Accept(this);
			if (expr.Where != null)
				expr.Where.Accept(this);
			if (expr.HasReturning)
				expr.Returning.Accept(this);
		}

		internal virtual void VisitTableDeclaration(SqlTableDeclaration declaration)
		{
			// A null column declaration list throws here, while the rewriter accepts it.
			foreach (SqlColumnDeclaration c in declaration.ColumnDeclarations)
				c.Accept(this);
		}

		internal virtual void VisitColumnDeclaration(SqlColumnDeclaration declaration)
		{
		}

		internal virtual void VisitDropTable(SqlDropTable expr)
		{
		}

		internal virtual void VisitOrderItem(OrderItem node)
		{
			if (node.Argument != null)
				node.Argument.Accept(this);
		}

		internal virtual void VisitRefreshTable(SqlRefreshTable node)
		{
		}

		internal virtual void VisitStoredProcedure(SqlStoredProcedure expr)
		{
			for (int i = 0; i < expr.Arguments.Count; i++)
				Visit(expr.Arguments[i]);
		}
	}
}
