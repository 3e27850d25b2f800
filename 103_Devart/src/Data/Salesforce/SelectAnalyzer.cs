/*
 * Decides whether a parsed SELECT is simple. A simple query has no nested SELECT, uses only bare
 * columns with no owner alias that are not date or datetime fields, and has no OFFSET. A query on
 * ContentDocumentLink is never simple. A visitor walks the tree and clears a flag at the first
 * node that disqualifies the query.
 */
using Devart.Data.Expressions;

namespace Devart.Data.Salesforce
{
	internal static class SelectAnalyzer
	{
		internal static bool IsSimpleSelect(SqlSelect select, ISchemaProvider tableName)
		{
			if ("ContentDocumentLink".Equals(tableName.Name))
				return false;

			using (SimpleSelectVisitor checker = new SimpleSelectVisitor(tableName))
			{
				select.Accept(checker);
				return checker.IsSimple();
			}
		}

		private sealed class SimpleSelectVisitor : SqlVisitor
		{
			private bool _isSimpleQuery;
			private int _queriesCount;
			private ISchemaProvider _tableName;

			internal SimpleSelectVisitor(ISchemaProvider tableName)
			{
				_isSimpleQuery = true;
				this._tableName = tableName;
			}

			internal bool IsSimple()
			{
				return _isSimpleQuery;
			}

			internal override void VisitSelect(SqlSelect expr)
			{
				// The counter is 1 while the outer query is being walked, so any SELECT reached
				// inside it is nested and clears the flag.
				if (_queriesCount >= 1)
				{
					_isSimpleQuery = false;
					return;
				}

				_queriesCount++;
				base.VisitSelect(expr);
				--_queriesCount;
			}
			internal override void VisitColumn(SqlColumn expr)
			{
				if (expr.IsExpression)
				{
					_isSimpleQuery = false;
					return;
				}

				if (!string.IsNullOrEmpty(expr.OwnerAlias))
				{
					_isSimpleQuery = false;
					return;
				}

				ColumnMetadata column = _tableName.GetTable(expr.Name);
				if (column.NativeType == (int)Devart.Data.Internal.PartnerService.fieldType.datetime || column.NativeType == (int)Devart.Data.Internal.PartnerService.fieldType.date)
				{
					_isSimpleQuery = false;
					return;
				}

				base.VisitColumn(expr);
			}

			internal override void VisitLimit(SqlLimit expr)
			{
				if (expr.Offset != null)
				{
					_isSimpleQuery = false;
					return;
				}

				base.VisitLimit(expr);
			}
		}
	}
}
