/*
 * Checks whether a SELECT can be rebuilt in a restricted form over one plain table and, if so,
 * builds that copy. The nested visitor copies each node it accepts and returns null for any node
 * it cannot express, and that null makes the whole rewrite fail. Its checks on comparisons and
 * LIKE look up each column's metadata through the table descriptor fetched in VisitSelect, so that
 * fetch must come before the columns and filters are visited. In group-extraction mode a failed
 * rewrite is tried once more with the WHERE clause removed.
 */
using System;
using System.Collections.Generic;
using Devart.Data;
using Devart.Data.Sugar;
using Devart.Data.Expressions;

namespace Devart.Data.Sugar
{
	static class SelectRewriter
	{
		/// <summary>
		/// Without group extraction the visitor's result comes back as is, so null means the
		/// statement cannot be rewritten. With group extraction only a FROM that is a single table
		/// is tried, and every other FROM gives null.
		/// </summary>
		internal static SqlSelect Rewrite(IColumnCollection m, SqlSelect stmt, bool groupExtraction)
		{
			if (!groupExtraction)
			{
				using (FilterSqlRewriter visitor = new FilterSqlRewriter(m))
				{
					return (SqlSelect)stmt.Accept(visitor);
				}
			}
			else
			{
				if (stmt.From.Type == SqlNodeType.Table)
				{
					// try rewrite full statement
					SqlSelect where = (SqlSelect)stmt.Clone();
					// One visitor serves both attempts, and Reset clears the state it kept from
					// the first pass.
					using (FilterSqlRewriter visitor = new FilterSqlRewriter(m))
					{
						// Runs at most twice: the first pass uses the full cloned statement, and
						// the second runs after WHERE has been set to null on the clone, which
						// makes the next null result break out of the loop.
						while (true)
						{
							SqlSelect filtered = (SqlSelect)where.Accept(visitor);
							if (filtered != null)
								return filtered;

							if (where.Where == null)
								break;

							where.Where = null;
							// Without this, the table descriptor and the OR flag from the failed
							// pass would carry into the retry and could reject a statement that
							// now has no filter.
							visitor.Reset();
						}
					}
				}
				return null;
			}
		}
		/// <summary>
		/// Visitor that copies a supported subset of SQL and returns null at the first node it
		/// cannot express. A parent node that gets null from a child returns null as well, so a
		/// single unsupported node rejects the whole statement.
		/// </summary>
		private sealed class FilterSqlRewriter : SqlRewriter
		{
			private IColumnCollection m;
			/// <summary>
			/// Set in VisitSelect from the FROM table's name; the Binary, Like, Unary and In
			/// visitors call GetTable on it to get a column's metadata.
			/// </summary>
			private ISchemaProvider table;
			/// <summary>
			/// Once an OR is visited this stays true until Reset, so every comparison visited after
			/// it, including that OR's own operands, gets the extra Primary and Decimal checks.
			/// </summary>
			private bool containsOrFilter;

			internal FilterSqlRewriter(IColumnCollection m)
			{
				this.m = m;
			}
			internal void Reset()
			{
				this.table = null;
				this.containsOrFilter = false;
			}

			public override void Dispose()
			{
				this.m = null;
				this.table = null;
			}
			/// <summary>
			/// Rejects any statement that has no columns or uses LIMIT, GROUP BY, HAVING, DISTINCT
			/// or scoping. It then rebuilds FROM, the columns, WHERE and ORDER BY in that order,
			/// because the column and filter checks need the table descriptor found from FROM.
			/// </summary>
			internal override SqlNode VisitSelect(SqlSelect statement)
			{
				if (statement.Columns == null || statement.Columns.Count < 1)
					return null;
				if (statement.Limit != null)
					return null;
				if (statement.GroupBy != null)
					return null;
				if (statement.Having != null)
					return null;
				if (statement.IsDistinct)
					return null;
				if (statement.Scoped)
					return null;

				SqlSelect select = new SqlSelect();
				// A join, union or non-table source gives null here, because VisitJoin, VisitUnion
				// and VisitTable return null for them.
				select.From = Visit(statement.From) as SqlTable;

				if (select.From == null)
					return null;

				// This sets the descriptor that every later column check in this pass reads.
				table = m.GetColumn(((SqlTable)select.From).Name);

				if (!table.Filtrable)
					return null;

				for (int i = 0; i < statement.Columns.Count; i++)
				{
					SqlColumn column = statement.Columns[i];
					column = Visit(column) as SqlColumn;
					if (column == null)
						return null;

					select.AddColumn(column);
				}

				if (statement.Where != null)
				{
					select.Where = Visit(statement.Where);
					if (select.Where == null)
						return null;
				}
				if (statement.OrderBy != null)
				{
					// An ORDER BY list that exists but is empty is also rejected.
					if (statement.OrderBy.Count < 1)
						return null;
					foreach (OrderItem item in statement.OrderBy)
					{
						// VisitOrderItem returns the visited column, not an order item, so the
						// direction is copied separately from item.Ascending.
						SqlNode sqlNode = Visit(item);
						if (sqlNode == null)
							return null;
						select.AddOrderBy(sqlNode, item.Ascending);
					}
				}
				return select;
			}
			internal override SqlNode VisitTable(SqlTable expr)
			{
				if (expr.Type != SqlNodeType.Table)
					return null;
				return new SqlTable
				{
					Name = expr.Name,
					Alias = expr.Alias
				};
			}
			/// <summary>
			/// Computed columns are rejected, and only plain column references go on to the base
			/// copy.
			/// </summary>
			internal override SqlNode VisitColumn(SqlColumn expr)
			{
				if (expr.IsExpression)
					return null;

				return (SqlColumn)base.VisitColumn(expr);
			}
			internal override SqlNode VisitOrderItem(OrderItem node)
			{
				if (node.Argument.Type != SqlNodeType.Column)
					return null;
				return Visit(node.Argument);
			}

			internal override SqlNode VisitConstant(SqlConstant expr)
			{
				return new SqlConstant
				{
					Value = expr.Value,
					ValueType = expr.ValueType
				};
			}

			internal override SqlNode VisitNull(SqlNull expr)
			{
				return (SqlNull)expr.Clone();
			}

			/// <summary>
			/// Accepts only logical combinations of nested predicates, or relational comparisons
			/// between a filterable column and a constant, NULL or parameter on either side.
			/// Arithmetic is rejected. The copy keeps the original operation with the visited
			/// operands.
			/// </summary>
			internal override SqlNode VisitBinary(SqlBinary expr)
			{
				if (expr.IsArithmetic)
					return null;

				if (expr.Operation == BinaryOperation.Or)
					this.containsOrFilter = true;

				SqlNodeType leftNodeType = expr.Left.Type;
				SqlNodeType rightNodeType = expr.Right.Type;

				SqlNode left, right;
				// Both operands of a logical node must be predicates (Binary, Unary, Like or In);
				// a predicate beside a column or constant rejects the node.
				switch (leftNodeType)
				{
					case SqlNodeType.Binary:
					case SqlNodeType.Unary:
					case SqlNodeType.Like:
					case SqlNodeType.In:
						switch (rightNodeType)
						{
							case SqlNodeType.Binary:
							case SqlNodeType.Unary:
							case SqlNodeType.Like:
							case SqlNodeType.In:
								left = Visit(expr.Left);
								right = Visit(expr.Right);
								if (left != null && right != null)
									break; // create SqlBinary
								else
									return null;
							default:
								return null;
						}
						break;

					case SqlNodeType.Column:
						// When the column is on the left, it must be filterable and the right side
						// must be a constant, NULL or parameter.
						if (!this.table.GetTable(((SqlColumn)expr.Left).Name).Filterable)
							return null;
						switch (rightNodeType)
						{
							case SqlNodeType.Constant:
							case SqlNodeType.Null:
							case SqlNodeType.Parameter:
								if (!IsRelational(expr.Operation))
									return null;

								// While the OR flag is set, a comparison on a primary column is
								// rejected. On a Decimal column, only whole-number values are
								// accepted.
								if (containsOrFilter)
								{
									SqlColumn exprLeft = (SqlColumn)expr.Left;
									ColumnMetadata columnInfo = table.GetTable(exprLeft.Name);
									if (columnInfo.Primary)
										return null;
									if (columnInfo != null && columnInfo.DbType == System.Data.DbType.Decimal)
									{
										try
										{
											decimal decValue;
											if (((SqlConstant)expr.Right).Value is string)
												decValue = decimal.Parse((string)((SqlConstant)expr.Right).Value, System.Globalization.CultureInfo.InvariantCulture);
											else
												decValue = Convert.ToDecimal(((SqlConstant)expr.Right).Value);

											// Ceiling leaves whole numbers unchanged, so 3.0
											// passes, while 2.5 becomes 3, which is not equal, and
											// the comparison is rejected. Any exception raised in
											// this block, such as a string that does not parse,
											// also gives null.
											if (decimal.Ceiling(decValue) != decValue)
												return null;
										}
										catch
										{
											return null;
										}
									}
								}

								left = Visit(expr.Left);
								if (left == null)
									return null;

								right = Visit(expr.Right);
								if (right == null)
									return null;

								break; // create SqlBinary
							default:
								return null;
						}
						break;

					// This is the mirror case, with the value on the left and the column on the
					// right, and it applies the same checks.
					case SqlNodeType.Constant:
					case SqlNodeType.Parameter:
					case SqlNodeType.Null:
						if (rightNodeType != SqlNodeType.Column)
							return null;
						if (!IsRelational(expr.Operation))
							return null;
						if (!this.table.GetTable(((SqlColumn)expr.Right).Name).Filterable)
							return null;
						if (containsOrFilter)
						{
							ColumnMetadata rightInfo = table.GetTable(((SqlColumn)expr.Right).Name);
							if (rightInfo.Primary)
								return null;
							if (rightInfo.DbType == System.Data.DbType.Decimal)
							{
								try
								{
									decimal decValue;
									if (((SqlConstant)expr.Left).Value is string)
										decValue = decimal.Parse((string)((SqlConstant)expr.Left).Value, System.Globalization.CultureInfo.InvariantCulture);
									else
										decValue = Convert.ToDecimal(((SqlConstant)expr.Left).Value);

									if (decimal.Ceiling(decValue) != decValue)
										return null;
								}
								catch
								{
									return null;
								}
							}
						}
						// The right operand is visited first here, but it makes no difference to
						// the result, because either operand being null rejects the comparison.
						right = Visit(expr.Right);
						if (right == null)
							return null;
						left = Visit(expr.Left);
						if (left == null)
							return null;

						break; // create SqlBinary

					default: return null;
				}

				SqlBinary newBinary = new SqlBinary();
				newBinary.Operation = expr.Operation;
				newBinary.Left = left;
				newBinary.Right = right;
				return newBinary;
			}

			/// <summary>
			/// Only the six comparison operators pass; logical and arithmetic operations do not.
			/// </summary>
			private static bool IsRelational(BinaryOperation op)
			{
				switch (op)
				{
					case BinaryOperation.Equals:
					case BinaryOperation.NotEquals:
					case BinaryOperation.GreaterThan:
					case BinaryOperation.GreaterThanOrEquals:
					case BinaryOperation.LessThan:
					case BinaryOperation.LessThanOrEquals:
						return true;
					default:
						return false;
				}
			}

			/// <summary>
			/// Accepts only column LIKE constant without an ESCAPE clause, on a filterable column.
			/// The copy carries only the argument and the pattern.
			/// </summary>
			internal override SqlNode VisitLike(SqlLike expr)
			{
				if (expr.Escape != null)
					return null;

				if (expr.Argument.Type != SqlNodeType.Column)
					return null;

				if (expr.Pattern.Type != SqlNodeType.Constant)
					return null;

				SqlColumn column = Visit(expr.Argument) as SqlColumn;

				if (column == null || column.IsExpression)
					return null;

				ColumnMetadata columnInfo = this.table.GetTable(column.Name);

				// Besides non-filterable columns, columns whose native type is one of the three
				// listed codes are rejected.
				if (!columnInfo.Filterable || columnInfo.NativeType == 13 || columnInfo.NativeType == 14 || columnInfo.NativeType == 15)
					return null;

				SqlNode pattern = Visit(expr.Pattern);

				if (pattern == null)
					return null;

				SqlLike newLike = new SqlLike();
				newLike.Argument = column;
				newLike.Pattern = pattern;
				return newLike;
			}

			/// <summary>
			/// Operation -1 is accepted only as a wrapper around IN. Any other operation is
			/// accepted only on a filterable column, and every other argument leaves the operand
			/// null, which rejects the node.
			/// </summary>
			internal override SqlNode VisitUnary(SqlUnary expr)
			{
				SqlNode operand = null;

				UnaryOperation operation = expr.Operation;
				switch (operation)
				{
					case (UnaryOperation)(-1): // None, a bare wrapper of another version of the node; 080's parser makes none
						switch (expr.Argument.Type)
						{
							case SqlNodeType.In:
								operand = Visit(expr.Argument);
								break; // create SqlUnary

							default:
								return null;
						}
						break;

					default:
						if (expr.Argument.Type == SqlNodeType.Column)
						{
							if (!this.table.GetTable(((SqlColumn)expr.Argument).Name).Filterable)
								return null;

							operand = Visit(expr.Argument);
						}
						break;
				}

				if (operand == null)
					return null;

				SqlUnary newUnary = new SqlUnary();
				newUnary.Argument = operand;
				newUnary.Operation = expr.Operation;
				return newUnary;
			}

			/// <summary>
			/// Accepts only a column IN a non-empty list of values that are not a subquery; the
			/// copy is built from the visited column and the visited values.
			/// </summary>
			internal override SqlNode VisitIn(SqlIn expr)
			{
				if (expr.IsSubquery || expr.Expressions == null || expr.Expressions.Count == 0 || expr.Argument == null)
					return null;

				SqlColumn column = Visit(expr.Argument) as SqlColumn;
				if (column == null)
					return null;

				if (!this.table.GetTable(column.Name).Filterable)
					return null;

				List<SqlNode> lst = new List<SqlNode>(expr.Expressions.Count);
				foreach (SqlNode sqlNode in expr.Expressions)
				{
					SqlNode node = Visit(sqlNode);
					if (node == null)
						return null;
					lst.Add(node);
				}

				return new SqlIn(column, lst, null);
			}

			/// <summary>
			/// These node kinds, together with those in the overrides below, always reject the
			/// rewrite.
			/// </summary>
			internal override SqlNode VisitBetween(SqlBetween expr)
			{
				return null;
			}

			internal override SqlNode VisitJoin(SqlJoin expr)
			{
				return null;
			}

			internal override SqlNode VisitUnion(SqlUnion expr)
			{
				return null;
			}

			internal override SqlNode VisitCase(SqlCase expr)
			{
				return null;
			}

			internal override SqlNode VisitExists(SqlExists expr)
			{
				return null;
			}

			internal override SqlNode VisitAggregateFunction(SqlAggregateFunction expr)
			{
				return null;
			}

			internal override SqlNode VisitLimit(SqlLimit expr)
			{
				return null;
			}
		}
	}
}
