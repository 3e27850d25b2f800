/*
 * Finds the text spans to highlight for an occurrence in one of two ways. FindOccurrences works on
 * the parsed tree: it takes the node at a position and picks the first candidate item whose token
 * types match that node. It then collects the token spans of every item in that candidate's group,
 * and returns nothing unless all of them match. SearchText works on raw text: it turns a string
 * into a case-insensitive regex with word-boundary and bracket-quoted alternatives, then scans the
 * host window line by line. No state is kept between calls beyond the host, the converter and the
 * boundary regex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace OccurrenceSearch
{
	internal class OccurrenceFinder
	{
		#region Fields (3) 

		/// <summary>
		/// Supplies line text for SearchText and, when it is also an IZalbeLiaSourcedHost, the
		/// parsed source tree for FindOccurrences.
		/// </summary>
		private Devart.SytaTor.IZalbeLiaWindowHost
			_queryWnd;
		private Devart.SytaTor.ISchemaObjectNameConverter
			_nameConverter;
		/// <summary>
		/// Matched against a one-character string, \b succeeds only if that character is a word
		/// character, because a lone non-word character has no boundary on either side.
		/// </summary>
		private Regex
			_wordBoundaryRegex = new Regex(@"\b");

		#endregion Fields 

		[
			System
				.Runtime
				.CompilerServices
				.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)
		]
		public OccurrenceFinder(Devart.SytaTor.IZalbeLiaWindowHost queryWnd, Devart.SytaTor.ISchemaObjectNameConverter nameConverter)
		{
			_queryWnd = queryWnd;
			_nameConverter = nameConverter;
		}

		[
			System
				.Runtime
				.CompilerServices
				.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)
		]
		private bool TryBuildSearchPattern(string text, bool clearQuotes, out string pattern)
		{
			string searchText = text;
			pattern = string.Empty;

			// Returns false with an empty pattern when the text, after optional quote clearing, is
			// null or empty; for example S.ID escapes to S\.ID, both ends are word characters, and
			// the result is \B\[S\.ID\]\B|\b(?<!@)S\.ID\b.
			if (clearQuotes)
			{
				searchText = _nameConverter.ClearQuotes(text);
			}

			if (string.IsNullOrEmpty(searchText))
			{
				return false;
			}

			// Capacity is twice the length because each character gains at most one backslash.
			StringBuilder builder = new StringBuilder(searchText.Length * 2);

			// for safety all characters which need quoting in regex syntax are quoted with '\'
			for (int index = 0; index < searchText.Length; index++)
			{
				char ch = searchText[index];

				if (".$^{[(|)*+?\\" // see .NET Regex help topic "Regular Expression Language" section "Character Escapes"
					.IndexOf(ch) >= 0)
				{
					builder.Append('\\');
				}

				builder.Append(ch);
			}

			searchText = builder.ToString();

			// adding word boundaries to a pattern if first or last characters
			// are not word symbols
			// this will allow facilitate the hightlight algorithm and allow search
			// like Where to [WHERE] searching where searching in[g] searching
			// patterns like S\.ID -> [S.ID]
			string startBoundary = GetBoundaryPattern(searchText[0]);
			// A leading backslash added by escaping is a non-word character, like the character it
			// quotes, so the boundary choice is unchanged. In the pattern, the first alternative
			// takes a bracket-quoted occurrence together with its brackets. The (?<!@) in the
			// second alternative rejects a match right after '@', so searching x does not hit @x.
			string endBoundary = GetBoundaryPattern(searchText[searchText.Length - 1]);

			// NOTE! There should be no any additional braces outside main alternation expression,
			// because the alternation will ignore them as matches parts of the main pattern.
			// WARNING order of the alternation expressions is important:
			// MatchCollection will perform matching at every position in the string
			// starting at the last match. So it will add the same match positions.
			pattern = string.Format(System.Globalization.CultureInfo.InvariantCulture, @"\B\[{0}\]\B|{1}(?<!@){0}{2}", new object[] { searchText, startBoundary, endBoundary });

			return true;
		}

		[
			System
				.Runtime
				.CompilerServices
				.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)
		]
		private string GetBoundaryPattern(char ch)
		{
			// A pattern that starts with '@' gets \B, so it still matches where the preceding
			// position is also non-word, such as the start of the line or after a space.
			if (!_wordBoundaryRegex.Match(ch.ToString()).Success)
			{
				return @"\B"; // non-word boundary
			}

			return @"\b"; // word boundary
		}

		[
			System
				.Runtime
				.CompilerServices
				.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)
		]
		private Devart.Shell.LanguageService.ICodeToken[] GetItemTokens(Devart.Shell.LanguageService.ICodeNode node, Devart.SytaTor.ZalbeLia.HighlightItem item)
		{
			// NodeStart and SubNodeStart items compare against the node's start tokens; every
			// other location uses its stop tokens.
			if (item.Location == Devart.SytaTor.ZalbeLia.ItemLocation.NodeStart ||
				item.Location == Devart.SytaTor.ZalbeLia.ItemLocation.SubNodeStart)
			{
				return node.StartTokens;
			}
			else
			{
				return node.StopTokens;
			}
		}

		[
			System
				.Runtime
				.CompilerServices
				.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)
		]
		private bool MatchesTokens(Devart.Shell.LanguageService.ICodeNode node, Devart.SytaTor.ZalbeLia.HighlightItem item)
		{
			Devart.Shell.LanguageService.ICodeToken[] tokens =
				GetItemTokens(node, item);

			// A match needs equal lengths and the same token type at each index; a node with null
			// tokens never matches.
			bool matches = (tokens != null) && (tokens.Length == item.Tokens.Length);

			if (matches)
			{
				for (int index = 0; index < tokens.Length; index++)
				{
					if (tokens[index].Type != item.Tokens[index])
					{
						matches = false;
						break;
					}
				}
			}

			return matches;
		}

		[
			System
				.Runtime
				.CompilerServices
				.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)
		]
		private void AddTokenSpans(Devart.Shell.LanguageService.ICodeToken[] tokens, System.Collections.Generic.List<Devart.Shell.TextSpan>
			list)
		{
			foreach (Devart.Shell.LanguageService.ICodeToken token in tokens)
			{
				list.Add(token.TextSpan);
			}
		}

		[
			System
				.Runtime
				.CompilerServices
				.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)
		]
		private bool TryAddNodeTokens(Devart.Shell.LanguageService.ICodeNode node, Devart.SytaTor.ZalbeLia.HighlightItem item, System.Collections.Generic.List<Devart.Shell.TextSpan>
			list)
		{
			// A null node, as when no child matched in FindOccurrences, reports false and adds
			// nothing.
			bool
				matched = ((node != null) && MatchesTokens(node, item)),
				result = matched;

			if (matched)
			{
				Devart.Shell.LanguageService.ICodeToken[] tokens = GetItemTokens(node, item);
				AddTokenSpans(tokens, list);
			}

			return result;
		}

		[
			System
				.Runtime
				.CompilerServices
				.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)
		]
		private bool IsPositionOnNodeToken(Devart.Shell.LanguageService.ICodeNode node, System.Drawing.Point
			position)
		{
			// Contains returning 0 is taken as the position lying inside the token span.
			var matchingToken =
				(node == null || node.StartTokens == null) ? null : (node.StartTokens.FirstOrDefault(
					token => token.TextSpan.Contains(position) == 0));

			// Stop tokens are searched only when no start token holds the position and the node
			// does have start tokens.
			if (matchingToken == null && node != null && node.StartTokens != null)
			{
				matchingToken =
					(node.StopTokens == null) ? null : (node.StopTokens.FirstOrDefault(
						token => token.TextSpan.Contains(position) == 0));
			}

			return (matchingToken != null);
		}

		#region Methods (2) 

		// Public Methods (2) 

		[
			System
				.Runtime
				.CompilerServices
				.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)
		]
		public System.Collections.Generic.List<Devart.Shell.TextSpan>
			FindOccurrences(System.Drawing.Point
				position, System.Collections.Generic.IList<Devart.SytaTor.ZalbeLia.HighlightItem>
				candidatesList, System.Collections.Generic.IDictionary<int, System.Collections.Generic.IList<Devart.SytaTor.ZalbeLia.HighlightItem>>
				itemsByGroups)
		{
			List<Devart.Shell.TextSpan>
				list = new List<Devart.Shell.TextSpan>();

			// Without a sourced host there is no tree, and an empty list is returned.
			var srcHost = _queryWnd as Devart.SytaTor.ZalbeLia.IZalbeLiaSourcedHost;

			if (srcHost != null)
			{
				var src = srcHost.Source;
				var node = src.Tree.GetNode(position);

				if (IsPositionOnNodeToken(node, position))
				{
					// Only the first candidate whose tokens match the node decides the group;
					// later matches are ignored.
					var item = candidatesList.FirstOrDefault(i => MatchesTokens(node, i));
					IList<Devart.SytaTor.ZalbeLia.HighlightItem> candidates = null;

					if (item != null)
					{
						// A group missing from itemsByGroups yields no spans.
						if (itemsByGroups.TryGetValue(item.GroupId, out candidates))
						{
							if (item.Location == Devart.SytaTor.ZalbeLia.ItemLocation.SubNodeStart)
							{
								// A SubNodeStart item matched a child node, so the group is
								// resolved against the parent: its own start and stop tokens and
								// its children.
								node = node.ParentNode;
							}

							foreach (Devart.SytaTor.ZalbeLia.HighlightItem i in candidates)
							{
								bool
									found = false;

								if (i.Location == Devart.SytaTor.ZalbeLia.ItemLocation.NodeStart ||
									i.Location == Devart.SytaTor.ZalbeLia.ItemLocation.NodeEnd)
								{
									found = TryAddNodeTokens(node, i, list);
								}
								else if (i.Location == Devart.SytaTor.ZalbeLia.ItemLocation.SubNodeStart &&
										 node.Children != null)
								{
									// Only the first child whose token types match the item is
									// used.
									var child = node.Children.FirstOrDefault(candidate => MatchesTokens(candidate, i));

									found = TryAddNodeTokens(child, i, list);
								}

								// The result is all or nothing. Any unmatched item empties the
								// list, including an item with another location or a SubNodeStart
								// item on a node without children.
								if (!found)
								{
									list.Clear();

									break;
								}
							}
						}
					}
				}
			}

			return list;
		}

		[
			System
				.Runtime
				.CompilerServices
				.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)
		]
		public System.Collections.Generic.List<Devart.Shell.TextSpan>
			SearchText(string
				text, bool clearQuotes)
		{
			// Elapsed time is traced at the end whether or not a search ran.
			long startTime = Devart.Shell.Common.Utils.MiscUtils.StartTiming();

			Devart.Shell.Common.Tracer.WriteInfoLine("Start search occurrencies");

			List<Devart.Shell.TextSpan>
				list = new List<Devart.Shell.TextSpan>();
			string
				pattern;

			// If the text is empty after optional quote clearing, no search runs and an empty list
			// is returned.
			if (TryBuildSearchPattern(text, clearQuotes, out pattern))
			{
				Devart.Shell.Common.Tracer.WriteInfoLine("Search pattern: {0}", new object[] { pattern });

				// IgnoreCase lets where match WHERE and Where.
				Regex regex = new Regex(pattern
					, RegexOptions.IgnoreCase
					);

				// Lines are matched one at a time, so an occurrence never spans a line break.
				for (int linesCount = _queryWnd.LinesCount, lineIndex = 0; lineIndex < linesCount; lineIndex++)
				{
					string lineText = _queryWnd.GetLine(lineIndex);

					// Matches continues scanning from the end of each match, so the found
					// occurrences do not overlap.
					var matches =
						regex.Matches(lineText);

					foreach (Match
						match in
						matches)
					{
						var
							start = new System.Drawing.Point(match.Index, lineIndex);

						list.Add(new Devart.Shell.TextSpan(start.X,
														  start.Y,
														  start.X + match.Length,
														  start.Y));
					}
				}
			}

			double
				searchTime = Devart.Shell.Common.Utils.MiscUtils.FinishTiming(startTime);

			Devart.Shell.Common.Tracer.WriteInfoLine("Finish search occurrencies. Search time: {0}", new object[] { searchTime });

			return list;
		}

		#endregion Methods 
	}
}
