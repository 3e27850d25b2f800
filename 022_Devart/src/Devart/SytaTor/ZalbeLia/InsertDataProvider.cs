/*
 * Finds the INSERT statement around the caret and pairs its target columns with the values or
 * select-list items that feed them, so matching spans can be shown together. GetInsertSpans parses
 * the host's code source, climbs the syntax tree from the caret to the nearest node that starts
 * with the insert token, and parses that node's tokens into an InsertStatement wrapped in an
 * InsertExpression. Callers then call Update with a caret point and read Current. Dispose sets a
 * flag that makes a pending lookup return null once parsing finishes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.Shell;
using Devart.Shell.TextEditor;
using Devart.Shell.LanguageService;
using ILanguageService = Devart.Shell.LanguageService.ILanguageService;

namespace Devart.SytaTor.ZalbeLia
{
	internal class InsertDataProvider : IDisposable
	{
		/// <summary>
		/// CurrentSpan is the element under the caret; Spans holds its counterparts in the other
		/// half of the statement.
		/// </summary>
		public class InsertColumnsResult
		{
			public TextSpan CurrentSpan { get; set; }
			public List<TextSpan> Spans { get; } = new List<TextSpan>();
		}

		public class InsertExpression
		{
			private InsertStatement exp;

			public InsertExpression(InsertStatement exp)
			{
				this.exp = exp;
			}

			public InsertColumnsResult Current { get; private set; }

			public bool Contains(Point caret)
			{
				return exp.TextSpan.Contains(caret) == 0;
			}

			/// <summary>
			/// The subquery pairing wins whenever a subquery exists, even if it finds no match,
			/// because GetFromSubQuery returns null only when there is no subquery.
			/// </summary>
			public void Update(Point caret)
			{
				Current = GetFromSubQuery(caret);
				if (Current == null)
				{
					Current = GetFromValuesPairList(caret);
				}
			}

			private InsertColumnsResult GetFromSubQuery(Point a)
			{
				if (exp.SubQuery == null)
					return null;

				var currResult = new InsertColumnsResult();

				// The index outlives the loop: it ends as the matched column's position, or as
				// Count when no column holds the caret.
				int i;
				for (i = 0; i < exp.ValuesList.Count; i++)
				{
					var f = exp.ValuesList[i].Column;
					if (f?.TextSpan?.Contains(a) == 0)
					{
						break;
					}
				}
				// Columns pair with select items by position, so a caret on the third column
				// selects the third select item; the bounds checks cover a select list shorter
				// than the column list.
				if (i < exp.ValuesList.Count && exp.SubQuery.SelectList != null && i < exp.SubQuery.SelectList.Count)
				{
					currResult.Spans.Add(exp.SubQuery.SelectList[i].TextSpan);
					currResult.CurrentSpan = exp.ValuesList[i].Column.TextSpan;
				}
				else
				{
					// The caret is not on a column, so search the select list and map back to the
					// column at the same index.
					var col = exp.SubQuery.SelectList;
					for (i = 0; i < (col?.Count ?? 0); i++)
					{
						if (col[i]?.TextSpan?.Contains(a) == 0)
						{
							break;
						}
					}

					if (i < (col?.Count ?? 0) && i < exp.ValuesList.Count && exp.ValuesList[i].Column?.TextSpan != null)
					{
						currResult.Spans.Add(exp.ValuesList[i].Column.TextSpan);
						currResult.CurrentSpan = col[i].TextSpan;
					}
				}

				return currResult;
			}

			private InsertColumnsResult GetFromValuesPairList(Point caret)
			{
				var columnsResult = new InsertColumnsResult();
				// A caret inside a value expression pairs that value with its column.
				var pair = exp.ValuesList.FirstOrDefault(f => f.Expression?.TextSpan?.Contains(caret) == 0);
				if (pair != null && pair.Column != null)
				{
					columnsResult.CurrentSpan = pair.Expression.TextSpan;
					columnsResult.Spans.Add(pair.Column.TextSpan);
				}
				else
				{
					// Grouping by column collects every value written for that column, so with
					// three VALUES rows a column gets three expression spans.
					var group = exp.ValuesList.GroupBy(f => f.Column).FirstOrDefault(f =>
					{
						return f.Key != null && f.Key.TextSpan.Contains(caret) == 0;
					});
					if (group != null)
					{
						columnsResult.CurrentSpan = group.Key.TextSpan;
						if (group.All(f => f.Expression != null))
						{
							columnsResult.Spans.AddRange(group.Select(f => f.Expression.TextSpan));
						}
						else
						{
							// Any row without an expression yields no result rather than a partial
							// set.
							return null;
						}
					}
				}

				return columnsResult;
			}


		}

		public InsertDataProvider(IZalbeLiaWindowHost host, ILanguageService service)
		{
			this.host = host;
			this.service = service;
			// Cached once so each parent node's FirstToken can be compared to it directly.
			tokenInsert = service.SyntaxSchema.GetTokenNumber("insert", 0);
		}

		protected IZalbeLiaWindowHost Host => host;
		private IZalbeLiaWindowHost host;
		private ILanguageService service;
		private readonly int tokenInsert;
		private bool isDisposed;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public async Task<InsertExpression> GetInsertSpans()
		{
			var stmt = await GetQueryStatement();
			return stmt == null ? null : new InsertExpression(stmt);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private async Task<Devart.SytaTor.LanguageService.StatementExpressions.InsertStatement> GetQueryStatement()
		{
			var ssource = (Devart.SytaTor.LanguageService.Source)host.CodeSource;
			try
			{
				await ssource.ParseAsync().ConfigureAwait(false);
			}
			catch (SourceChangedException)
			{
				// The text changed during parsing, so the tree would be stale.
				return null;
			}
			// Dispose may have run while the parse was awaited.
			if (isDisposed)
				return null;

			var node = (Devart.SytaTor.LanguageService.SqlSyntaxNode)ssource.Tree.GetNode(host.CaretPosition);

			while (node != null && node.FirstToken != tokenInsert)
			{
				node = (Devart.SytaTor.LanguageService.SqlSyntaxNode)node.Parent;
			}

			if (node == null)
				return null;

			// Only the statement's own token range is parsed again; any parse or cast failure
			// below returns null.
			var isource = ssource.GetTokenSource(node.StartPoint, node.EndPoint);

			try
			{
				return (Devart.SytaTor.LanguageService.StatementExpressions.InsertStatement)service.GetExpression(isource, StartParseRule.Default, SqlScriptState.Default);
			}
			catch
			{
				return null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Dispose()
		{
			isDisposed = true;
		}
	}
}
