/*
 * Finds the text spans an SQL editor highlights, by three separate routes. GetSpans with a caret
 * position takes the parsed node under the caret, matches its start or stop token types against
 * highlight items, and collects the token spans of every item in the matching group. GetSpans with
 * a name builds a case-insensitive regex and scans each line the host supplies. GetInsertSpans
 * parses the source asynchronously, climbs from the caret to the enclosing statement that begins
 * with the "insert" token, and wraps it so that Update can pair target columns with values or
 * select items.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;
using System.Threading.Tasks;
using System.Drawing;
using System.Globalization;

using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.LanguageService;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.Shell;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.ZalbeLia
{
	internal class HightlightDataProvider : IDisposable
	{
		/// <summary>
		/// Token number of "insert" from the syntax schema; GetInsertExpressionFromCache climbs
		/// parent nodes until one whose FirstToken equals it.
		/// </summary>
		readonly int createToken;
		IZalbeLiaWindowHost host;
		ISchemaObjectNameConverter converter;
		IDbLanguageService mDbService;
		bool disposed;
		/// <summary>
		/// On a one-character string, a word-boundary match succeeds only when that character is a
		/// word character (letter, digit or underscore).
		/// </summary>
		Regex regTest = new Regex(@"\b");

		[MethodImpl(MethodImplOptions.NoInlining)]
		public HightlightDataProvider(IZalbeLiaWindowHost host, IDbLanguageService service)
		{
			this.createToken = service.SyntaxSchema.GetTokenNumber("insert", 0);
			this.host = host;
			this.converter = service.NameConverter;
			this.mDbService = service;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool CreateSearchPattern(string templateUnit, bool isQuoted, out string pattern)
		{
			string tu = templateUnit;
			pattern = String.Empty;
			if(isQuoted)
			{
				tu = this.converter.ClearQuotes(templateUnit);
			}
			// Empty input, or a quoted name that clears to empty, yields no pattern, so the
			// name-based GetSpans returns an empty list.
			if(String.IsNullOrEmpty(tu))
			{
				return false;
			}
			StringBuilder sb = new StringBuilder(tu.Length * 2);
			for(int i = 0; i < tu.Length; i++)
			{
				var ch = tu[i];
				// Characters in this set get a backslash so they match literally; for example a.b
				// becomes a\.b.
				if(".$^{[(|)*+?\\".IndexOf(ch) >= 0)
				{
					sb.Append('\\');
				}
				sb.Append(ch);
			}
			tu = sb.ToString();

			// A word character at an end gets \b and any other character gets \B, so a name such
			// as t1 does not match inside t12.
			string start = isSeparator(tu[0]);
			string end = isSeparator(tu[tu.Length - 1]);

			// Two alternatives: the name in square brackets, or the bare name behind (?<!@) so an
			// occurrence right after @ is skipped; for t1 the pattern is \B\[t1\]\B|\b(?<!@)t1\b.
			pattern = String.Format(System.Globalization.CultureInfo.InvariantCulture, @"\B\[{0}\]\B|{1}(?<!@){0}{2}", tu, start, end);
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string isSeparator(char ch)
		{
			if(!regTest.Match(ch.ToString()).Success)
			{
				return @"\B";
			}
			return @"\b";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private ICodeToken[] GetTokens(ICodeNode candidate, HighlightItem item)
		{
			// Start-type locations are compared with the node's StartTokens and every other
			// location with its StopTokens.
			if(item.Location == ItemLocation.NodeStart || item.Location == ItemLocation.SubNodeStart)
			{
				return candidate.StartTokens;
			}
			return candidate.StopTokens;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool CheckNodeByItem(ICodeNode candidate, HighlightItem item)
		{
			var candidateTokens = GetTokens(candidate, item);
			// A node fits only when its token array is non-null, has the item's length, and has
			// the same Type at each position.
			bool isFit = candidateTokens != null && candidateTokens.Length == item.Tokens.Length;
			if(isFit)
			{
				for(int j = 0; j < candidateTokens.Length; j++)
				{
					if(candidateTokens[j].Type != item.Tokens[j])
					{
						isFit = false;
						break;
					}
				}
			}
			return isFit;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddTokens(ICodeToken[] tokens, List<TextSpan> spans)
		{
			foreach(var token in tokens)
			{
				spans.Add(token.TextSpan);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool GetTokenSpansByNodeAndItem(ICodeNode candidate, HighlightItem item, List<TextSpan> spans)
		{
			// A null candidate, such as a missing child, counts as not found, which makes GetSpans
			// discard the whole group.
			bool found = candidate != null && CheckNodeByItem(candidate, item);
			if(found)
			{
				var tokens = GetTokens(candidate, item);
				AddTokens(tokens, spans);
			}
			return found;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool CaretInTokensSpan(ICodeNode node, System.Drawing.Point position)
		{
			ICodeToken ct = null;
			if(node != null && node.StartTokens != null)
			{
				// Contains returns 0 when the position lies inside the span; stop tokens are tried
				// only when no start token holds the caret and StartTokens is non-null.
				ct = node.StartTokens.FirstOrDefault(token => token.TextSpan.Contains(position) == 0);
				if(ct == null && node.StopTokens != null)
				{
					ct = node.StopTokens.FirstOrDefault(token => token.TextSpan.Contains(position) == 0);
				}
			}
			return ct != null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<TextSpan> GetSpans(System.Drawing.Point position, IList<HighlightItem> candidatesList,
			IDictionary<int, IList<HighlightItem>> itemsByGroups)
		{
			List<TextSpan> spans = new List<TextSpan>();
			if(this.host.CodeSource != null)
			{
				var codeSource = this.host.CodeSource;
				var node = codeSource.Tree.GetNode(position);

				if(CaretInTokensSpan(node, position))
				{
					var caretNode = node;
					// Each candidate whose tokens match the caret node selects one group; groups
					// are tried in list order.
					foreach(var candidateItem in candidatesList.Where(item =>CheckNodeByItem(caretNode, item)))
					{
						IList<HighlightItem> items = null;
						if(candidateItem != null && itemsByGroups.TryGetValue(candidateItem.GroupId, out items))
						{
							node = caretNode;
							// A SubNodeStart candidate means the caret sits on a child's opening
							// tokens, so the group is resolved from the parent.
							if(candidateItem.Location == ItemLocation.SubNodeStart)
							{
								node = caretNode.ParentNode;
							}
							foreach(var item in items)
							{
								bool found = false;
								if(item.Location == ItemLocation.NodeStart || item.Location == ItemLocation.NodeEnd)
								{
									found = GetTokenSpansByNodeAndItem(node, item, spans);
								}
								else if (item.Location == ItemLocation.SubNodeStart && node.Children != null)
								{
									var subNode = node.Children.FirstOrDefault(candidate => CheckNodeByItem(candidate, item));
									found = GetTokenSpansByNodeAndItem(subNode, item, spans);
								}
								// Spans from earlier items of this group are dropped, so a partial
								// match never reaches the result.
								if(!found)
								{//not all tokens found - clear collection and move to next candidateItem
									spans.Clear();
									break;
								}
							}
							// The first group whose items all match wins; a group with no items
							// leaves spans empty and the search continues.
							if(spans.Count > 0)
							{//all tokens found
								break;
							}
						}
					}
				}
			}
			return spans;
		}

		/// <summary>
		/// CurrentSpan holds the element under the caret and Spans its counterparts.
		/// </summary>
		public class HighlightInsertColumnsResult
		{
			public TextSpan CurrentSpan { get; set; }

			public List<TextSpan> Spans { get { return spans; } }

			readonly List<TextSpan> spans = new List<TextSpan>();
		}

		/// <summary>
		/// Current stays null until Update has run for a caret position.
		/// </summary>
		public class HighlightInsertExpression
		{
			InsertStatement exp;
			HighlightInsertColumnsResult current;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public HighlightInsertExpression(InsertStatement exp)
			{
				this.exp = exp;
			}

			public HighlightInsertColumnsResult Current
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return current; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				private set { current = value; }
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool Contains(Point caret)
			{
				return this.exp.TextSpan.Contains(caret) == 0;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void Update(System.Drawing.Point caret)
			{
				// Whenever a subquery exists, CheckSubQuery returns a non-null result, so the
				// value-list pairing is used only without a subquery.
				Current = CheckSubQuery(caret);
				if(Current == null)
				{
					Current = CkeckValueQuery(caret);
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private HighlightInsertColumnsResult CheckSubQuery(System.Drawing.Point caret)
			{
				if(this.exp.SubQuery == null)
				{
					return null;
				}
				var result = new HighlightInsertColumnsResult();
				int pos = 0;
				// Finds the index of the column under the caret; in INSERT INTO t(a,b) SELECT x,y
				// a caret on b gives index 1, Spans holds y and CurrentSpan is b.
				for(; pos < this.exp.ValuesList.Count; pos++)
				{
					Expression ex = this.exp.ValuesList[pos].Column;
					// A null TextSpan yields null, which is not 0, so that column is skipped.
					if(ex != null && ex.TextSpan?.Contains(caret) == 0)
					{
						break;
					}
				}
				if(pos < this.exp.ValuesList.Count && this.exp.SubQuery.SelectList != null && pos < this.exp.SubQuery.SelectList.Count)
				{
					result.Spans.Add(this.exp.SubQuery.SelectList[pos].TextSpan);
					result.CurrentSpan = this.exp.ValuesList[pos].Column.TextSpan;
				}
				else
				{
					// Otherwise the caret is looked for among the select items and mapped back to
					// the column at the same index.
					var selectList = this.exp.SubQuery.SelectList;
					pos = 0;
					for(; selectList != null && pos < selectList.Count; pos++)
					{
						SelectListItem ex = selectList[pos];
						if(ex != null && ex.TextSpan?.Contains(caret) == 0)
						{
							break;
						}
					}
					if(selectList != null && pos < selectList.Count && pos < this.exp.ValuesList.Count && this.exp.ValuesList[pos].Column != null && this.exp.ValuesList[pos].Column.TextSpan != null)
					{
						result.Spans.Add(this.exp.ValuesList[pos].Column.TextSpan);
						result.CurrentSpan = selectList[pos].TextSpan;
					}
				}
				return result;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private HighlightInsertColumnsResult CkeckValueQuery(System.Drawing.Point caret)
			{
				var result = new HighlightInsertColumnsResult();
				// A caret on a value expression highlights that value's column.
				var node = this.exp.ValuesList.FirstOrDefault(f =>
				{
					var fex = f.Expression;
					if(fex == null)
					{
						return false;
					}
					if(fex.TextSpan?.Contains(caret) != 0)
					{
						return false;
					}
					return true;
				});

				if(node != null && node.Column != null)
				{
					result.CurrentSpan = node.Expression.TextSpan;
					result.Spans.Add(node.Column.TextSpan);
				}
				else
				{
					// Grouping by column collects every expression bound to the column under the
					// caret, so a multi-row VALUES highlights each row's value.
					var group = this.exp.ValuesList.GroupBy(f => f.Column).FirstOrDefault(f =>
					{
						if(f.Key == null)
						{
							return false;
						}
						if(f.Key.TextSpan.Contains(caret) != 0)
						{
							return false;
						}
						return true;
					});

					if(group != null)
					{
						result.CurrentSpan = group.Key.TextSpan;
						if(group.All(f => f.Expression != null))
						{
							result.Spans.AddRange(group.Select(f => f.Expression.TextSpan));
						}
						else
						{
							// If any expression of the group is missing, no result is produced at
							// all.
							return null;
						}
					}
				}
				// When the caret is on neither a value nor a column, an empty but non-null result
				// is returned.
				return result;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public async Task<HighlightInsertExpression> GetInsertSpans()
		{
			var exp = await this.GetInsertExpressionFromCache();
			// Null means no parsable insert statement encloses the caret.
			return exp != null ? new HighlightInsertExpression(exp) : null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<TextSpan> GetSpans(string name, bool isQuoted)
		{
			long startTicks = MiscUtils.StartTiming();
			Tracer.WriteInfoLine("Start search occurrencies");

			List<Devart.Shell.TextSpan> spans = new List<Devart.Shell.TextSpan>();

			string pattern;

			if(this.CreateSearchPattern(name, isQuoted, out pattern))
			{
				Tracer.WriteInfoLine("Search pattern: {0}", pattern);
				var regEx = new Regex(pattern, RegexOptions.IgnoreCase);
				int total = this.host.LinesCount;
				// Every line is scanned; each match becomes a single-line span from the match
				// index to its index plus length.
				for(int line = 0; line < total; line++)
				{
					string lineText = this.host.GetLine(line);
					var matches = regEx.Matches(lineText);
					foreach(Match match in matches)
					{
						Point start = new Point(match.Index, line);
						spans.Add(new Devart.Shell.TextSpan(start.X, start.Y,
							start.X + match.Length, start.Y));
					}
				}
			}
			var spentSec = MiscUtils.FinishTiming(startTicks);
			Tracer.WriteInfoLine("Finish search occurrencies. Search time: {0}", spentSec);
			return spans;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private async Task<InsertStatement> GetInsertExpressionFromCache()
		{
			var codeSource = (Source)this.host.CodeSource;
			try
			{
				// Parsing runs without capturing the context, so the rest of this method may
				// continue on another thread.
				await codeSource.ParseAsync().ConfigureAwait(false);
			}
			catch(SourceChangedException)
			{
				return null;
			}
			// Checked after the await because Dispose may have run while parsing.
			if(this.disposed)
			{
				return null;
			}
			var node = (SqlSyntaxNode)codeSource.Tree.GetNode(this.host.CaretPosition);
			for(; node != null && node.FirstToken != createToken; node = (SqlSyntaxNode)node.Parent)
			{
			}
			if(node == null)
			{
				return null;
			}
			// Only the token range of the found node is parsed, using the DML rule.
			ISqlTokenSource tknSrc = codeSource.GetTokenSource(node.StartPoint, node.EndPoint);
			try
			{
				return (InsertStatement)this.mDbService.GetExpression(tknSrc, StartParseRule.DML, SqlScriptState.Default);
			}
			catch
			{
				return null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Dispose()
		{
			// Only sets the flag; a pending GetInsertSpans then returns null once its parse
			// finishes.
			this.disposed = true;
		}//Dispose
	}
}
