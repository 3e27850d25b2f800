/*
 * Collects highlight spans for the parts of the INSERT or MERGE statement around the caret.
 * GetData finds the enclosing statement node and re-parses just its tokens with a parser that
 * reports to this object through DoAction. DoAction takes numbered actions under this target's
 * prefix and fills spans and bracketRows, counting delayed round-bracket nesting. GetData then
 * builds rows: row i pairs spans[i] with the i-th span of every bracket row long enough to have
 * one. The lists are instance state filled during Parse and read right after it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Highlight
{
	internal class HighlightDmlService : ISyntaxActionTarget
	{
		/// <summary>
		/// DoAction handles action ids equal to this prefix plus 1 through 7.
		/// </summary>
		private const uint HighlightWordsPrefix = 720896;

		private readonly int insertType;
		private readonly int mergeType;
		private readonly IIocContainer container;
		/// <summary>
		/// While above zero, actions 3 and 4 are ignored.
		/// </summary>
		private int roundBracketsNesting;
		/// <summary>
		/// Each span is opened at a point by action 1 and closed by action 2; action 7 clears the
		/// list.
		/// </summary>
		private readonly List<TextSpan> spans = new List<TextSpan>();
		/// <summary>
		/// Each inner list is a row started by action 5, holding spans opened by action 3 and
		/// closed by action 4.
		/// </summary>
		private readonly List<List<TextSpan>> bracketRows = new List<List<TextSpan>>();

		public HighlightDmlService(IIocContainer container)
		{
			this.container = container;
			ISyntaxSchema syntax = container.Resolve<ISyntaxSchema>();
			insertType = syntax.GetTokenNumber("insert");
			mergeType = syntax.GetTokenNumber("merge");
		}

		public HighlightBracketsResult GetData(IDbEditorSource editorSource, Point position)
		{
			var tup = GetStatement(editorSource, position);
			ISqlTokenSource tokens = tup.Item1;
			TextSpan statementSpan = tup.Item2;
			if (tokens == null)
				return null;

			// The stream covers only the statement's tokens; the parser registered below calls
			// DoAction while parsing it.
			ITokenStreamEx stream = container.Resolve<ITokenStreamProvider>().CreateTokenStream(tokens, editorSource.ServerInformation, true);
			ISqlParser tmp = ServiceManager.GetService<ILanguageService>().Resolve<ISqlParser>(editorSource.ServerInformation, stream);
			tmp.AddActionTarget(this);
			tmp.Parse(editorSource.GetScriptState(position));

			List<HighlightBracketsRow> result = new List<HighlightBracketsRow>(this.spans.Count);
			for (int i = 0; i < this.spans.Count; i++)
			{
				// Example: spans [s0, s1] with bracket rows [[a0, a1], [b0]] give the rows (s0:
				// a0, b0) and (s1: a1).
				HighlightBracketsRow row = new HighlightBracketsRow(spans[i], from list in bracketRows where i < list.Count select list[i]);
				result.Add(row);
			}
			return new HighlightBracketsResult(result, statementSpan);
		}

		#region ISyntaxActionTarget Members

		public uint Prefix => HighlightWordsPrefix;

		/// <summary>
		/// The first parameter is either the position (a Point) or a delayed flag (a bool); when it
		/// is missing or of another type, point stays default and delayed stays false.
		/// </summary>
		public object DoAction(uint actionId, params object[] parameters)
		{
			Point point = default(Point);
			bool delayed = false;
			if (parameters.Length > 0)
			{
				if (parameters[0] is Point)
				{
					Point p = (Point)parameters[0];
					point = p;
				}
				else
				{
					delayed = (parameters[0] is bool) && (bool)parameters[0];
				}
			}

			switch (actionId)
			{
				case HighlightWordsPrefix + 1:
					spans.Add(new TextSpan(point, point));
					break;
				case HighlightWordsPrefix + 2:
					// Assigning End through Last() compiles only for a reference type, so this
					// edits the span already in the list; Last throws when spans is empty.
					spans.Last().End = point;
					break;
				case HighlightWordsPrefix + 3:
					// Bracket spans are recorded only outside delayed nesting, and they are
					// dropped when no row exists yet.
					if (roundBracketsNesting == 0)
						bracketRows.LastOrDefault()?.Add(new TextSpan(point, point));
					break;
				case HighlightWordsPrefix + 4:
					if (roundBracketsNesting == 0)
					{
						IList<TextSpan> row = bracketRows.LastOrDefault();
						if (row != null)
							row.Last().End = point;
					}
					break;
				case HighlightWordsPrefix + 5:
					// A non-delayed opening always starts a new row; a delayed one starts a row
					// only when none exists, and otherwise raises the nesting.
					if (!delayed || bracketRows.Count == 0)
						bracketRows.Add(new List<TextSpan>(spans.Count));
					else
						roundBracketsNesting++;
					break;
				case HighlightWordsPrefix + 6:
					if (roundBracketsNesting > 0)
						roundBracketsNesting--;
					break;
				case HighlightWordsPrefix + 7:
					// Clears spans and nesting but keeps bracketRows.
					spans.Clear();
					roundBracketsNesting = 0;
					break;
			}

			return null;
		}

		public void OnSyntaxError(IError error)
		{
			return;
		}
		#endregion

		private Tuple<ISqlTokenSource, TextSpan> GetStatement(IDbEditorSource editorSource, Point position)
		{
			// Parses the editor source, then climbs from the node at the position to the nearest
			// ancestor whose first token is insert or merge. A SourceChangedException is
			// swallowed, and the node reached so far is used. A null node gives (null, Empty),
			// which GetData treats as no data.
			SqlSyntaxNode node = null;
			try
			{
				editorSource.Parse();
				node = (SqlSyntaxNode)editorSource.Tree.GetNode(position);
				while (node != null && node.FirstToken != insertType && node.FirstToken != mergeType)
					node = (SqlSyntaxNode)node.Parent;
			}
			catch (SourceChangedException)
			{
			}

			if (node == null)
				return new Tuple<ISqlTokenSource, TextSpan>(null, TextSpan.Empty);
			return new Tuple<ISqlTokenSource, TextSpan>(editorSource.GetTokenSource(node.StartPoint, node.EndPoint), new TextSpan(node.StartPoint, node.EndPoint));
		}
	}
}
