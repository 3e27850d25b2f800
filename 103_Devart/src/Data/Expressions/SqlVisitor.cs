/*
 * Walks an SQL expression tree depth first. At each node it does nothing except descend into the
 * children, so a subclass overrides only the node kinds it cares about and calls the base method
 * to keep walking. Visit hands a node to its Accept, which calls back the matching method here.
 * Constants, parameters, nulls, tables and similar leaves end the descent. Dispose does nothing,
 * but it lets a subclass be used in a using block.
 */
using System;

namespace Devart.Data.Expressions
{
	internal class SqlVisitor : IDisposable
	{
		public SqlVisitor()
		{
		}

		public virtual void Dispose()
		{
		}

		internal void Visit(SqlNode node)
		{
			// Accept is called without a null check, so a null node throws; the methods below test
			// optional children before passing them.
			node.Accept(this);
		}

		internal virtual void VisitBinary(SqlBinary expr)
		{
			Visit(expr.Left);
			Visit(expr.Right);
		}

		internal virtual void VisitCase(SqlCase expr)
		{
			// Children are visited in this order: the operand, then all When entries, then all
			// Then entries, then Else.
			if (expr.Input != null)
				Visit(expr.Input);
			foreach (SqlNode whenNode in expr.When)
				Visit(whenNode);
			foreach (SqlNode thenNode in expr.Then)
				Visit(thenNode);
			if (expr.Else != null)
				Visit(expr.Else);
		}

		internal virtual void VisitCast(SqlCast expr)
		{
			Visit(expr.Input);
		}

		internal virtual void VisitUnary(SqlUnary expr)
		{
			Visit(expr.Argument);
		}

		internal virtual void VisitColumn(SqlColumn expr)
		{
			if (expr.IsExpression)
				Visit(expr.Expression);
		}

		internal virtual void VisitConstant(SqlConstant expr)
		{
		}

		internal virtual void VisitJoin(SqlJoin expr)
		{
			Visit(expr.Left);
			Visit(expr.Right);
			if (expr.Condition != null)
				Visit(expr.Condition);
		}

		internal virtual void VisitSelect(SqlSelect expr)
		{
			for (int i = 0; i < expr.Columns.Count; i++)
				Visit(expr.Columns[i]);
			if (expr.From != null)
				Visit(expr.From);
			if (expr.Where != null)
				Visit(expr.Where);
			// Only each item's argument is visited, not the OrderItem itself, so an override of
			// VisitOrderItem is not reached from a SELECT.
			if (expr.HasOrderBy)
			{
				for (int i = 0; i < expr.OrderBy.Count; i++)
					Visit(expr.OrderBy[i].Argument);
			}
			if (expr.HasGroupBy)
			{
				for (int i = 0; i < expr.GroupBy.Count; i++)
					Visit(expr.GroupBy[i]);
			}
			if (expr.Having != null)
				Visit(expr.Having);
			// The limit goes through Visit as a node, so an override of VisitLimit sees it and can
			// stop descent into its count and offset.
			if (expr.Limit != null)
				Visit(expr.Limit);
		}

		internal virtual void VisitTable(SqlTable expr)
		{
		}

		internal virtual void VisitUnion(SqlUnion expr)
		{
			Visit(expr.Left);
			Visit(expr.Right);
		}

		internal virtual void VisitExists(SqlExists expr)
		{
			Visit(expr.Argument);
		}

		internal virtual void VisitAggregateFunction(SqlAggregateFunction expr)
		{
			Visit(expr.Argument);
		}

		internal virtual void VisitCoreFunction(SqlCoreFunction expr)
		{
			for (int i = 0; i < expr.Arguments.Count; i++)
				Visit(expr.Arguments[i]);
		}

		internal virtual void VisitLike(SqlLike expr)
		{
			if (expr.Argument != null)
				Visit(expr.Argument);
			if (expr.Pattern != null)
				Visit(expr.Pattern);
			if (expr.Escape != null)
				Visit(expr.Escape);
		}

		internal virtual void VisitBetween(SqlBetween expr)
		{
			if (expr.Argument != null)
				Visit(expr.Argument);
			if (expr.Begin != null)
				Visit(expr.Begin);
			if (expr.End != null)
				Visit(expr.End);
		}

		internal virtual void VisitIn(SqlIn expr)
		{
			if (expr.Argument != null)
				Visit(expr.Argument);
			// A subquery IN visits only the subquery and returns, skipping the expression list.
			if (expr.IsSubquery)
			{
				Visit(expr.Subquery);
				return;
			}
			for (int i = 0; i < expr.Expressions.Count; i++)
				Visit(expr.Expressions[i]);
		}

		internal virtual void VisitLimit(SqlLimit expr)
		{
			if (expr.Count != null)
				Visit(expr.Count);
			if (expr.Offset != null)
				Visit(expr.Offset);
		}

		internal virtual void VisitParameter(SqlParameter expr)
		{
		}

		internal virtual void VisitNull(SqlNull expr)
		{
		}

		internal virtual void VisitInsert(SqlInsert expr)
		{
			// Statement nodes call Accept on their children directly, which is the same dispatch
			// that Visit performs.
			expr.Table.Accept(this);
			if (expr.Columns != null)
			{
				foreach (SqlColumn column in expr.Columns)
					column.Accept(this);
			}
			if (expr.Values != null)
			{
				foreach (SqlNode value in expr.Values)
					value.Accept(this);
			}
			if (expr.HasReturning)
				expr.Returning.Accept(this);
		}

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
			// Each column declaration is dispatched, but the default VisitColumnDeclaration does
			// nothing.
			foreach (SqlColumnDeclaration columnDeclaration in declaration.ColumnDeclarations)
				columnDeclaration.Accept(this);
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
