/*
 * Finds text spans to highlight in the host's document in two ways. FindSyntaxOccurrences takes
 * the parse-tree node at a position, picks the first candidate item whose token types match that
 * node, and collects the token spans of every item in that item's group, returning nothing unless
 * all of them match. FindTextOccurrences builds a case-insensitive regex from the word, escaping
 * special characters and choosing boundary anchors by the word's first and last characters, then
 * scans each line. Only the host and name converter are kept between calls.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.LanguageService;

namespace OccurrenceSearch
{
    internal class OccurrenceFinder
    {
        private IZalbeLiaWindowHost host;
        private ISchemaObjectNameConverter converter;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public OccurrenceFinder(IZalbeLiaWindowHost host, ISchemaObjectNameConverter converter)
        {
            this.host = host;
            this.converter = converter;
        }

        /// <summary>
        /// Matching \b against a one-character string tells whether the character is a word
        /// character: a lone letter has boundaries, while a lone '#' has none.
        /// </summary>
        Regex wordBoundaryRegex = new Regex(@"\b");

        /// <summary>
        /// Returns false with an empty pattern when the name is null or empty after quote
        /// stripping.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ConvertTextToPatern(string text, bool isQouted, out string pattern)
        {
            string name = text;
            pattern = string.Empty;
            if (isQouted)
                name = converter.ClearQuotes(text);
            if (string.IsNullOrEmpty(name))
                return false;

            StringBuilder sb = new StringBuilder(name.Length * 2);
            for (int ind = 0; ind < name.Length; ++ind)
            {
                char ch = name[ind];
                // Backslash-escapes regex metacharacters so the name matches literally, e.g. a.b
                // becomes a\.b.
                if (".$^{[(|)*+?\\".IndexOf(ch) >= 0)
                    sb.Append('\\');
                sb.Append(ch);
            }
            name = sb.ToString();
            string start = GetBoundaryForChar(name[0]);
            string stop = GetBoundaryForChar(name[name.Length - 1]);
            // The pattern has two alternatives: the name in square brackets, or the bare name
            // between boundaries and not preceded by @. For col1 it is
            // \B\[col1\]\B|\b(?<!@)col1\b, which matches col1 and [col1] as a whole, but not @col1
            // or col10.
            pattern = string.Format(CultureInfo.InvariantCulture, @"\B\[{0}\]\B|{1}(?<!@){0}{2}", name, start, stop);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetBoundaryForChar(char ch)
        {
            if (!wordBoundaryRegex.Match(ch.ToString()).Success)
                return @"\B";
            else
                return @"\b";
        }

        /// <summary>
        /// Items at a node start or sub-node start compare against the node's start tokens; any
        /// other location uses its stop tokens.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ICodeToken[] GetCurrentTokens(ICodeNode node, HighlightItem highlightItem)
        {
            if (highlightItem.Location == ItemLocation.NodeStart || highlightItem.Location == ItemLocation.SubNodeStart)
                return node.StartTokens;
            return node.StopTokens;
        }

        /// <summary>
        /// A node matches when the chosen token array has exactly the item's length and the same
        /// token types in order; a null array never matches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsMatchNode(ICodeNode node, HighlightItem highlightItem)
        {
            ICodeToken[] tokens = GetCurrentTokens(node, highlightItem);
            bool result = tokens != null && tokens.Length == highlightItem.Tokens.Length;
            if (result)
            {
                for (int i = 0; i < tokens.Length; i++)
                {
                    if (tokens[i].Type != highlightItem.Tokens[i])
                    {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendResult(ICodeToken[] tokens, List<TextSpan> list)
        {
            foreach (var token in tokens)
            {
                list.Add(token.TextSpan);
            }
        }


        /// <summary>
        /// Adds the spans only on a match and reports the match so the caller can drop the group; a
        /// null node counts as no match.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AppendHightlighItemSpan(ICodeNode node, HighlightItem item, List<TextSpan> list)
        {
            bool result = node != null && IsMatchNode(node, item);
            if (result)
            {
                ICodeToken[] tokens = GetCurrentTokens(node, item);
                AppendResult(tokens, list);
            }
            return result;
        }

        /// <summary>
        /// True when the position lies in one of the node's start tokens or, failing that, its stop
        /// tokens; a node without start tokens gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool FindTokenOnPosition(ICodeNode node, Point position)
        {
            ICodeToken token = null;
            if (node != null && node.StartTokens != null)
            {
                token = node.StartTokens.FirstOrDefault(tok => tok.TextSpan.Contains(position) == 0);
                if (token == null && node.StopTokens != null)
                {
                    token = node.StopTokens.FirstOrDefault(tok => tok.TextSpan.Contains(position) == 0);
                }
            }
            return token != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<TextSpan> FindSyntaxOccurrences(Point position, IList<HighlightItem> candidatesList, IDictionary<int, IList<HighlightItem>> itemsByGroups)
        {
            List<TextSpan> resultList = new List<TextSpan>();

            // Without a code source, the result is empty.
            if (host.CodeSource != null)
            {
                ICodeSource source = host.CodeSource;
                ICodeNode node = source.Tree.GetNode(position);
                if (FindTokenOnPosition(node, position))
                {
                    // The first candidate whose tokens match the node decides which group is
                    // highlighted.
                    HighlightItem firstItem = candidatesList.FirstOrDefault(it => IsMatchNode(node, it));
                    IList<HighlightItem> itemsGroup = null;
                    if (firstItem != null && itemsByGroups.TryGetValue(firstItem.GroupId, out itemsGroup))
                    {
                        // A sub-node item matched the child itself, so the search moves up to the
                        // parent, which holds the whole group.
                        if (firstItem.Location == ItemLocation.SubNodeStart)
                        {
                            node = node.ParentNode;
                        }
                        foreach (HighlightItem item in itemsGroup)
                        {
                            bool found = false;
                            // Start and end items must match this node; sub-node items must match
                            // one of its children, and the first matching child is used.
                            if (item.Location == ItemLocation.NodeStart || item.Location == ItemLocation.NodeEnd)
                            {
                                found = AppendHightlighItemSpan(node, item, resultList);
                            }
                            else if (item.Location == ItemLocation.SubNodeStart && node.Children != null)
                            {
                                ICodeNode candidate = node.Children.FirstOrDefault(cand => IsMatchNode(cand, item));
                                found = AppendHightlighItemSpan(candidate, item, resultList);
                            }
                            // All or nothing: one unmatched item empties the list, so a group made
                            // of a start item and an end item yields both spans or none.
                            if (!found)
                            {
                                resultList.Clear();
                                break;
                            }
                        }
                    }
                }
            }
            return resultList;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<TextSpan> FindTextOccurrences(string text, bool isQouted)
        {
            long h = MiscUtils.StartTiming();
            Tracer.WriteInfoLine("Start search occurrencies");
            List<TextSpan> resultList = new List<TextSpan>();

            string pattern;
            if (ConvertTextToPatern(text, isQouted, out pattern))
            {
                Tracer.WriteInfoLine("Search pattern: {0}", pattern);
                // IgnoreCase lets occurrences written in a different letter case still match.
                Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
                int linesCount = host.LinesCount;
                for (int line = 0; line < linesCount; line++)
                {
                    string lineOfRext = host.GetLine(line);
                    MatchCollection matches = regex.Matches(lineOfRext);
                    foreach (Match match in matches)
                    {
                        Point position = new Point(match.Index, line);
                        resultList.Add(new TextSpan(position.X, position.Y, position.X + match.Length, position.Y));
                    }
                }
            }

            // Timing and tracing run even when no pattern could be built, and the list is then
            // empty.
            double dt = MiscUtils.FinishTiming(h);
            Tracer.WriteInfoLine("Finish search occurrencies. Search time: {0}", dt);
            return resultList;
        }
    }

}
