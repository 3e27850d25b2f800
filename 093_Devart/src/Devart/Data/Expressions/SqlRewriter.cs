/*
 * Builds a new copy of a SQL node tree. Visit passes the node to its Accept together with this
 * rewriter and returns whatever Accept produces. Each Visit* method creates a fresh node, copies
 * its plain properties and rebuilds each child through Visit, so a subclass can override one
 * method to replace those nodes while the rest of the tree is copied as it stands. Optional
 * children that are null stay unset. Where a rebuilt child is cast to SqlInput, SqlColumn,
 * SqlTable, SqlSelect, SqlLimit or SqlColumnDeclaration, an override must return that type, or the
 * cast throws InvalidCastException. The class holds no state, and Dispose does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Devart.Data.Expressions
{
	/// <summary>
	/// Represents a query rewriter.
	/// </summary>
	internal class SqlRewriter : IDisposable
	{
		#region IDisposable Members

		public virtual void Dispose()
		{
		}

		#endregion

		/// <summary>
		/// A null node throws NullReferenceException here, so optional children are checked for
		/// null before they are passed in.
		/// </summary>
		internal SqlNode Visit(SqlNode node)
		{
			return node.Accept(this);
		}

		internal virtual SqlNode VisitBinary(SqlBinary expr)
		{
			// Left and Right are visited without a null check, so a binary node must have both
			// operands.
			return new SqlBinary() { Operation = expr.Operation, Left = this.Visit(expr.Left), Right = this.Visit(expr.Right) };
		}

		internal virtual SqlNode VisitCase(SqlCase expr)
		{
			SqlCase newExpr = new SqlCase();

			if (expr.Input != null)
				newExpr.Input = this.Visit(expr.Input);

			// When and Then are paired by index, so Then needs at least When.Count items or
			// indexing throws; for example, two WHEN branches rebuild When[0] with Then[0], then
			// When[1] with Then[1]. A null When leaves both lists as the new SqlCase sets them.
			if (expr.When != null)
			{
				newExpr.When = new List<SqlNode>(expr.When.Count);
				newExpr.Then = new List<SqlNode>(expr.When.Count);

				for (int i = 0; i < expr.When.Count; i++)
				{
					newExpr.When.Add(this.Visit(expr.When[i]));
					newExpr.Then.Add(this.Visit(expr.Then[i]));
				}
			}

			if (expr.Else != null)
				newExpr.Else = this.Visit(expr.Else);

			return newExpr;
		}

		internal virtual SqlNode VisitCast(SqlCast expr)
		{
			return new SqlCast() { TypeName = expr.TypeName, Input = this.Visit(expr.Input) };
		}

		internal virtual SqlNode VisitUnary(SqlUnary expr)
		{
			return new SqlUnary() { Operation = expr.Operation, Argument = this.Visit(expr.Argument) };
		}

		internal virtual SqlNode VisitColumn(SqlColumn expr)
		{
			SqlColumn newExpr = new SqlColumn();

			newExpr.Name = expr.Name;
			newExpr.Alias = expr.Alias;
			newExpr.TableName = expr.TableName;
			newExpr.OwnerAlias = expr.OwnerAlias;
			newExpr.ColumnType = expr.ColumnType;

			// The embedded expression is rebuilt only when IsExpression is set; otherwise the copy
			// keeps only the name, alias, table and type values.
			if (expr.IsExpression)
				newExpr.Expression = this.Visit(expr.Expression);

			return newExpr;
		}

		internal virtual SqlNode VisitConstant(SqlConstant expr)
		{
			return new SqlConstant() { Value = expr.Value, ValueType = expr.ValueType, OriginalValue = expr.OriginalValue };
		}

		internal virtual SqlNode VisitNull(SqlNull expr)
		{
			return new SqlNull();
		}

		internal virtual SqlNode VisitJoin(SqlJoin expr)
		{
			SqlJoin newExpr = new SqlJoin();

			newExpr.JoinType = expr.JoinType;
			newExpr.Scoped = expr.Scoped;
			newExpr.Alias = expr.Alias;
			// Right is rebuilt before Left, so an override that has side effects sees the right
			// input first.
			newExpr.Right = (SqlInput)this.Visit(expr.Right);
			newExpr.Left = (SqlInput)this.Visit(expr.Left);

			if (expr.Condition != null)
				newExpr.Condition = this.Visit(expr.Condition);

			return newExpr;
		}

		internal virtual SqlNode VisitSelect(SqlSelect expr)
		{
			SqlSelect newExpr = new SqlSelect();
			newExpr.Alias = expr.Alias;
			newExpr.IsDistinct = expr.IsDistinct;
			newExpr.Scoped = expr.Scoped;

			// Columns are rebuilt in their original order and added through AddColumn rather than
			// by assigning the list.
			for (int i = 0; i < expr.Columns.Count; i++)
				newExpr.AddColumn((SqlColumn)this.Visit(expr.Columns[i]));

			if (expr.From != null)
				newExpr.From = (SqlInput)this.Visit(expr.From);

			if (expr.Where != null)
				newExpr.Where = this.Visit(expr.Where);

			if (expr.HasGroupBy)
			{
				for (int i = 0; i < expr.GroupBy.Count; i++)
					newExpr.AddGroupBy(this.Visit(expr.GroupBy[i]));
			}

			if (expr.Having != null)
				newExpr.Having = this.Visit(expr.Having);

			// Order items are rebuilt here from Argument and Ascending, so VisitOrderItem is not
			// reached from a SELECT.
			if (expr.HasOrderBy)
			{
				for (int i = 0; i < expr.OrderBy.Count; i++)
				{
					OrderItem item = expr.OrderBy[i];
					newExpr.AddOrderBy(this.Visit(item.Argument), item.Ascending);
				}
			}

			// The rebuilt limit must still be a SqlLimit because of the cast.
			if (expr.Limit != null)
				newExpr.Limit = (SqlLimit)this.Visit(expr.Limit);

			return newExpr;
		}

		internal virtual SqlNode VisitTable(SqlTable expr)
		{
			return new SqlTable() { Alias = expr.Alias, Name = expr.Name, CustomQuery = expr.CustomQuery };
		}

		internal virtual SqlNode VisitUnion(SqlUnion expr)
		{
			// In the object initializer Right is visited before Left, the same order as VisitJoin.
			return new SqlUnion() { Alias = expr.Alias, Scoped = expr.Scoped, UnionType = expr.UnionType, Right = (SqlInput)this.Visit(expr.Right), Left = (SqlInput)this.Visit(expr.Left) };
		}

		internal virtual SqlNode VisitExists(SqlExists expr)
		{
			return new SqlExists() { Argument = (SqlInput)this.Visit(expr.Argument) };

		}

		internal virtual SqlNode VisitAggregateFunction(SqlAggregateFunction expr)
		{
			return new SqlAggregateFunction() { IsDistinct = expr.IsDistinct, AggregationType = expr.AggregationType, Argument = this.Visit(expr.Argument) };

		}

		internal virtual SqlNode VisitCoreFunction(SqlCoreFunction expr)
		{
			// The name goes through the constructor, and Arguments must be non-null because its
			// Count is read without a check.
			SqlCoreFunction sqlCoreFunction = new SqlCoreFunction(expr.Name);

			sqlCoreFunction.Arguments = new List<SqlNode>(expr.Arguments.Count);

			for (int i = 0; i < expr.Arguments.Count; i++)
				sqlCoreFunction.Arguments.Add(this.Visit(expr.Arguments[i]));

			return sqlCoreFunction;
		}

		internal virtual SqlNode VisitLimit(SqlLimit expr)
		{
			SqlLimit sqlLimit = new SqlLimit();

			if (expr.Count != null)
				sqlLimit.Count = this.Visit(expr.Count);
			if (expr.Offset != null)
				sqlLimit.Offset = this.Visit(expr.Offset);

			return sqlLimit;
		}

		internal virtual SqlNode VisitParameter(SqlParameter expr)
		{
			return new SqlParameter() { Name = expr.Name, DataType = expr.DataType };
		}

		internal virtual SqlNode VisitLike(SqlLike expr)
		{
			SqlLike sqlLike = new SqlLike();

			if (expr.Argument != null)
				sqlLike.Argument = this.Visit(expr.Argument);
			if (expr.Pattern != null)
				sqlLike.Pattern = this.Visit(expr.Pattern);
			if (expr.Escape != null)
				sqlLike.Escape = this.Visit(expr.Escape);

			return sqlLike;
		}

		internal virtual SqlNode VisitBetween(SqlBetween expr)
		{
			SqlBetween sqlBetween = new SqlBetween();

			if (expr.Argument != null)
				sqlBetween.Argument = this.Visit(expr.Argument);
			if (expr.Begin != null)
				sqlBetween.Begin = this.Visit(expr.Begin);
			if (expr.End != null)
				sqlBetween.End = this.Visit(expr.End);

			return sqlBetween;
		}

		internal virtual SqlNode VisitIn(SqlIn expr)
		{
			SqlIn sqlIn = new SqlIn();

			if (expr.Argument != null)
				sqlIn.Argument = this.Visit(expr.Argument);

			// IsSubquery decides which form is rebuilt. In the list form, Expressions must be
			// non-null, and items keep their order.
			if (expr.IsSubquery)
				sqlIn.Subquery = this.Visit(expr.Subquery);
			else
			{
				sqlIn.Expressions = new List<SqlNode>(expr.Expressions.Count);
				for (int i = 0; i < expr.Expressions.Count; i++)
					sqlIn.Expressions.Add(this.Visit(expr.Expressions[i]));
			}

			return sqlIn;

		}

		internal virtual SqlNode VisitTableDeclaration(SqlTableDeclaration declaration)
		{
			SqlTableDeclaration newNode = new SqlTableDeclaration(declaration.Name);
			newNode.IsTemp = declaration.IsTemp;

			// A null ColumnDeclarations list is left as the constructor sets it; otherwise each
			// declaration is rebuilt and must still be a SqlColumnDeclaration.
			if (declaration.ColumnDeclarations != null)
			{
				newNode.ColumnDeclarations = new List<SqlColumnDeclaration>();
				for (int i = 0; i < declaration.ColumnDeclarations.Count; i++)
					newNode.ColumnDeclarations.Add((SqlColumnDeclaration)this.Visit(declaration.ColumnDeclarations[i]));
			}

			return newNode;
		}

		internal virtual SqlNode VisitColumnDeclaration(SqlColumnDeclaration declaration)
		{
			return new SqlColumnDeclaration(declaration.Name, declaration.DataType, declaration.Key, declaration.NotNull) { Precision = declaration.Precision, Scale = declaration.Scale, Length = declaration.Length };
		}

		internal virtual SqlNode VisitOrderItem(OrderItem node)
		{
			return new OrderItem(Visit(node.Argument), node.Ascending);
		}

		internal virtual SqlNode VisitDelete(SqlDelete node)
		{
			SqlDelete sqlDelete = new SqlDelete();

			sqlDelete.Preview = node.Preview;
			// The target table is always rebuilt and must remain a SqlTable. WHERE and RETURNING
			// are rebuilt only when they are present.
			sqlDelete.Table = (SqlTable)Visit(node.Table);
			if (node.Where != null)
				sqlDelete.Where = Visit(node.Where);
			if (node.HasReturning)
				sqlDelete.Returning = (SqlSelect)Visit(node.Returning);

			return sqlDelete;
		}

		internal virtual SqlNode VisitInsert(SqlInsert node)
		{
			SqlInsert sqlInsert = new SqlInsert();
			sqlInsert.Upsert = node.Upsert;
			sqlInsert.Table = (SqlTable)Visit(node.Table);
			// Columns and Values are rebuilt as separate lists in their original order, so a
			// column at index i still lines up with the value at index i.
			for (int i = 0; i < node.Columns.Count; i++)
				sqlInsert.AddColumn((SqlColumn)Visit(node.Columns[i]));
			for (int i = 0; i < node.Values.Count; i++)
				sqlInsert.AddValue(Visit(node.Values[i]));
			if (node.HasReturning)
				sqlInsert.Returning = (SqlSelect)Visit(node.Returning);
			return sqlInsert;
		}

		internal virtual SqlNode VisitUpdate(SqlUpdate node)
		{
			SqlUpdate sqlUpdate = new SqlUpdate();

			sqlUpdate.Preview = node.Preview;
			// Table, Columns and Values are visited without null checks, so an UPDATE must have
			// all three.
			sqlUpdate.Table = (SqlTable)Visit(node.Table);
			for (int i = 0; i < node.Columns.Count; i++)
				sqlUpdate.AddColumn((SqlColumn)Visit(node.Columns[i]));
			for (int i = 0; i < node.Values.Count; i++)
				sqlUpdate.AddValue(Visit(node.Values[i]));
			if (node.Where != null)
				sqlUpdate.Where = Visit(node.Where);
			if (node.HasReturning)
				sqlUpdate.Returning = (SqlSelect)Visit(node.Returning);

			return sqlUpdate;
		}

		internal virtual SqlNode VisitDropTable(SqlDropTable node)
		{
			return new SqlDropTable(node.TableName) { IfExists = node.IfExists };
		}

		internal virtual SqlNode VisitRefreshTable(SqlRefreshTable node)
		{
			// The constructor always gets true as its second argument, whatever the source node
			// holds, and then Force and FullRefresh are copied across.
			return new SqlRefreshTable(node.TableName, true) { Force = node.Force, FullRefresh = node.FullRefresh };
		}
		internal virtual SqlNode VisitStoredProcedure(SqlStoredProcedure expr)
		{
			SqlStoredProcedure sqlStoredProcedure = new SqlStoredProcedure();
			sqlStoredProcedure.Name = expr.Name;
			// Arguments are rebuilt in order, and the source Arguments must be non-null.
			sqlStoredProcedure.Arguments = new List<SqlNode>(expr.Arguments.Count);
			for (int i = 0; i < expr.Arguments.Count; i++)
				sqlStoredProcedure.Arguments.Add(Visit(expr.Arguments[i]));

			return sqlStoredProcedure;
		}

	}
}
