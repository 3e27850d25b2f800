/*
 * Rewrites a parsed SELECT into a copy that keeps only what the service can filter on, or returns
 * null when any part cannot be expressed. Transform runs one Rewriter over the statement and
 * disposes it. VisitSelect rejects clauses such as DISTINCT, LIMIT, GROUP BY and ORDER BY. It then
 * resolves the single FROM table to a metadata object, which the WHERE visitors consult for
 * complex types and for allowed and equality-only columns. Nulls travel upward: wherever a visitor
 * checks its child's result and gets null, it returns null too, and the select is abandoned. A
 * shared list of already-filtered columns lets each column appear at most once in the filter.
 */
namespace Devart.Data.Magento
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using Devart.Common;
	using Devart.Data;
	using Devart.Data.Magento;
	using Devart.Data.Expressions;

	internal static class MagentoSelectTransformer
	{
		/// <summary>
		/// The result is null when the statement cannot be rewritten. The rewriter is disposed
		/// after this single use.
		/// </summary>
		static internal SqlSelect Transform(IServiceMetadata metadata, SqlSelect select)
		{
			using (Rewriter rewriter = new Rewriter(metadata))
				return (SqlSelect)select.Accept(rewriter);
		}

		sealed class Rewriter : SqlRewriter
		{
			IServiceMetadata metadata;
			/// <summary>
			/// Set by VisitSelect from the FROM table and read by every WHERE visitor, so those
			/// visitors rely on VisitSelect running first.
			/// </summary>
			MagentoMetadataObject mdObject;
			/// <summary>
			/// Field names already used in the WHERE clause. A second reference to the same field
			/// makes the visitor return null.
			/// </summary>
			List<string> whereColumns;
			/// <summary>
			/// Raised only while the argument of a NOT over LIKE or IN is being visited, then
			/// lowered again.
			/// </summary>
			bool isNot;

			internal Rewriter(IServiceMetadata metadata)
			{
				this.metadata = metadata;
				whereColumns = new List<string>();
				isNot = false;
			}

			/// <summary>
			/// Clears per-statement state so the same rewriter can process another select.
			/// </summary>
			internal void Reset()
			{
				mdObject = null;
				isNot = false;
				whereColumns.Clear();
			}

			public override void Dispose()
			{
				metadata = null;
				mdObject = null;
				whereColumns.Clear();
				// After disposal the list is null, so the instance cannot be reused.
				whereColumns = null;
			}

			internal override SqlNode VisitSelect(SqlSelect statement)
			{
				if (statement.IsDistinct)
					return null;

				if (statement.Limit != null)
					return null;

				if (statement.Having != null)
					return null;

				if (statement.HasGroupBy)
					return null;

				if (statement.HasOrderBy)
					return null;

				SqlSelect result = new SqlSelect();
				// Joins and non-table sources visit to null, which rejects the select.
				result.From = Visit(statement.From) as SqlTable;
				if (result.From == null)
					return null;

				// The cast assumes the metadata returns a MagentoMetadataObject for the table
				// name.
				mdObject = (MagentoMetadataObject)metadata.GetObject(result.From.Name);
				for (int i = 0; i < statement.Columns.Count; i++)
				{
					SqlColumn column = statement.Columns[i];
					// Expression columns visit to null, so only plain column references survive.
					column = Visit(column) as SqlColumn;
					if (column == null)
						return null;

					result.AddColumn(column);
				}

				if (statement.Where != null)
				{
					// A WHERE clause on an object that is not filterable rejects the whole select.
					if (!mdObject.Filtrable)
						return null;

					result.Where = Visit(statement.Where);
					if (result.Where == null)
						return null;
				}

				return result;
			}

			/// <summary>
			/// Joins, unions, CASE, EXISTS, aggregates, LIMIT and BETWEEN are all unsupported, so
			/// their visitors return null.
			/// </summary>
			internal override SqlNode VisitJoin(SqlJoin expr)
			{
				return null;
			}

			internal override SqlNode VisitTable(SqlTable expr)
			{
				if (expr.Type != SqlNodeType.Table)
					return null;

				return new SqlTable { Name = expr.Name, Alias = expr.Alias };
			}

			internal override SqlNode VisitUnion(SqlUnion expr)
			{
				return null;
			}

			internal override SqlNode VisitCase(SqlCase expr)
			{
				return null;
			}

			internal override SqlNode VisitColumn(SqlColumn expr)
			{
				if (expr.IsExpression)
					return null;

				return (SqlColumn)base.VisitColumn(expr);
			}

			internal override SqlNode VisitExists(SqlExists expr)
			{
				return null;
			}

			internal override SqlNode VisitAggregateFunction(SqlAggregateFunction expr)
			{
				return null;
			}

			internal override SqlNode VisitConstant(SqlConstant expr)
			{
				// Builds a new constant node instead of returning the input, so the result tree
				// does not share this node.
				return new SqlConstant { Value = expr.Value, ValueType = expr.ValueType };
			}

			internal override SqlNode VisitLimit(SqlLimit expr)
			{
				return null;
			}

			internal override SqlNode VisitNull(SqlNull expr)
			{
				return (SqlNull)expr.Clone();
			}

			internal override SqlNode VisitBinary(SqlBinary expr)
			{
				// Arithmetic and OR are rejected, which leaves comparisons of a column with a
				// value, and conjunctions such as AND of predicates.
				if (expr.IsArithmetic || expr.Operation == BinaryOperation.Or)
					return null;

				SqlNodeType leftType = expr.Left.Type;
				SqlNodeType rightType = expr.Right.Type;
				SqlNode leftNode;
				SqlNode rightNode;
				switch(leftType)
				{
					case SqlNodeType.Binary:
					case SqlNodeType.Unary:
					case SqlNodeType.Like:
					case SqlNodeType.In:
						// A predicate on the left must be combined with another predicate on the
						// right.
						if (!(rightType == SqlNodeType.Binary || rightType == SqlNodeType.Unary ||
							rightType == SqlNodeType.Like || rightType == SqlNodeType.In))
							return null;

						leftNode = Visit(expr.Left);
						rightNode = Visit(expr.Right);
						if (leftNode == null || rightNode == null)
							return null;

						break;
					case SqlNodeType.Column:
						if (!(rightType == SqlNodeType.Constant || rightType == SqlNodeType.Null || rightType == SqlNodeType.Parameter))
							return null;

						SqlColumn left = (SqlColumn)expr.Left;
						MagentoMetadataField field = (MagentoMetadataField)mdObject.GetField(left.Name);
						// The duplicate check means a > 1 AND a < 5 fails on the second reference
						// to a, so a range on one column cannot be pushed down.
						if (!whereColumns.Contains(field.Name))
							whereColumns.Add(field.Name);
						else
							return null;

						if (field.IsComplexType)
							return null;

						// When FiltrableColumns is set, the column must appear in it or in
						// SimpleFiltrableColumns, compared case-insensitively. When it is null,
						// this check passes.
						if (mdObject.FiltrableColumns != null && !mdObject.FiltrableColumns.Any(f => String.Equals(f, left.Name, StringComparison.InvariantCultureIgnoreCase)) && 
							(mdObject.SimpleFiltrableColumns == null || !mdObject.SimpleFiltrableColumns.Any(f => String.Equals(f, left.Name, StringComparison.InvariantCultureIgnoreCase))))
							return null;

						// Columns listed as simple filterable accept only equality. For example,
						// status > 1 on such a column returns null.
						if (mdObject.SimpleFiltrableColumns != null && mdObject.SimpleFiltrableColumns.Any(f => String.Equals(f, left.Name, StringComparison.InvariantCultureIgnoreCase)) &&
							expr.Operation != BinaryOperation.Equals)
							return null;
						
						leftNode = Visit(expr.Left);
						if (leftNode == null)
							return null;

						rightNode = Visit(expr.Right);
						if (rightNode == null)
							return null;

						break;
					case SqlNodeType.Constant:
					case SqlNodeType.Parameter:
					case SqlNodeType.Null:
						if (rightType != SqlNodeType.Column)
							return null;

						// Operands are swapped so the column ends up on the left, and the
						// operation is mirrored.
						return VisitBinary(new SqlBinary { Operation = MirrorOperation(expr.Operation), Left = expr.Right, Right = expr.Left });
					default:
						return null;
				}
				return new SqlBinary { Operation = expr.Operation, Left = leftNode, Right = rightNode };
			}

			/// <summary>
			/// Flips only the four inequality operators. Other operations, such as equality, are
			/// returned unchanged.
			/// </summary>
			private static BinaryOperation MirrorOperation(BinaryOperation operation)
			{
				switch (operation)
				{
					case BinaryOperation.GreaterThan: return BinaryOperation.LessThan;
					case BinaryOperation.GreaterThanOrEquals: return BinaryOperation.LessThanOrEquals;
					case BinaryOperation.LessThan: return BinaryOperation.GreaterThan;
					case BinaryOperation.LessThanOrEquals: return BinaryOperation.GreaterThanOrEquals;
					default: return operation;
				}
			}

			internal override SqlNode VisitUnary(SqlUnary expr)
			{
				SqlNode arg = null;
				// NOT is accepted only over LIKE or IN, and NOT BETWEEN or NOT over anything else
				// returns null.
				if (expr.Operation == UnaryOperation.Not)
				{
					switch (expr.Argument.Type)
					{
						case SqlNodeType.Like:
						case SqlNodeType.In:
							isNot = true;
							arg = Visit(expr.Argument);
							isNot = false;
							break;
						case SqlNodeType.Between:
						default:
							return null;
					}
				}
				else if (expr.Argument.Type == SqlNodeType.Column)
				{
					MagentoMetadataField field = (MagentoMetadataField)mdObject.GetField(((SqlColumn)expr.Argument).Name);
					if (!whereColumns.Contains(field.Name))
						whereColumns.Add(field.Name);
					else
						return null;

					if (field.IsComplexType)
						return null;

					if (mdObject.FiltrableColumns != null && !mdObject.FiltrableColumns.Any(f => String.Equals(f, ((SqlColumn)expr.Argument).Name, StringComparison.InvariantCultureIgnoreCase)))
						return null;

					arg = Visit(expr.Argument);
				}
				// A unary operation whose argument is neither NOT over LIKE or IN nor a column
				// leaves arg null, and so it is rejected.
				if (arg == null)
					return null;

				return  new SqlUnary { Argument = arg, Operation = expr.Operation };
			}

			internal override SqlNode VisitLike(SqlLike expr)
			{
				// Only column LIKE constant-pattern without ESCAPE is supported, and the rebuilt
				// node carries no escape.
				if (expr.Escape != null)
					return null;

				if (expr.Argument.Type != SqlNodeType.Column)
					return null;

				if (expr.Pattern.Type != SqlNodeType.Constant)
					return null;

				MagentoMetadataField field = (MagentoMetadataField)mdObject.GetField(((SqlColumn)expr.Argument).Name);
				if (!whereColumns.Contains(field.Name))
					whereColumns.Add(field.Name);
				else
					return null;

				if (field.IsComplexType)
					return null;

				if (mdObject.FiltrableColumns != null && !mdObject.FiltrableColumns.Any(f => String.Equals(f, ((SqlColumn)expr.Argument).Name, StringComparison.InvariantCultureIgnoreCase)))
					return null;

				SqlColumn value = Visit(expr.Argument) as SqlColumn;
				if (value == null || value.IsExpression)
					return null;

				SqlNode pattern = Visit(expr.Pattern);
				if (pattern == null)
					return null;

				return new SqlLike { Argument = value, Pattern = pattern };
			}

			internal override SqlNode VisitIn(SqlIn expr)
			{
				// Only a non-empty value list over a column is accepted. IN with a subquery, an
				// empty list or a non-column argument returns null.
				if (!expr.IsSubquery && expr.Expressions != null && expr.Expressions.Count > 0 && expr.Argument != null && expr.Argument.Type == SqlNodeType.Column)
				{
					MagentoMetadataField field = (MagentoMetadataField)mdObject.GetField(((SqlColumn)expr.Argument).Name);
					if (!whereColumns.Contains(field.Name))
						whereColumns.Add(field.Name);
					else
						return null;

					if (field.IsComplexType)
						return null;

					if (mdObject.FiltrableColumns != null && !mdObject.FiltrableColumns.Any(f => String.Equals(f, ((SqlColumn)expr.Argument).Name, StringComparison.InvariantCultureIgnoreCase)))
						return null;

					SqlColumn argument = Visit(expr.Argument) as SqlColumn;
					if (argument == null)
						return null;

					List<SqlNode> expressions = new List<SqlNode>(expr.Expressions.Count);
					foreach (SqlNode node in expr.Expressions)
					{
						// Any value in the list that cannot be visited rejects the whole IN.
						SqlNode visitNode = Visit(node);
						if (visitNode == null)
							return null;

						expressions.Add(visitNode);
					}
					return new SqlIn(argument, expressions, null);
				}
				return null;
			}

			internal override SqlNode VisitBetween(SqlBetween expr)
			{
				return null;
			}
		}
	}
}
