/*
 * Supplies the syntax contexts and helper classes behind member-list completion and editor
 * highlighting. Member-list contexts turn a chain of identifier tokens into search criteria, plus
 * a filter taken from the last token, and track quote state for partly typed quoted names. The
 * bracket and block highlighters walk tokens or the syntax tree from the caret to pair matching
 * brackets or block tokens. The occurrence searcher scans every text line with a regex built from
 * a word. Keyword lists keep completion keywords in relevance or comparer order, and the other
 * types are small holders, a string-list converter and a request key with value equality.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.LanguageService;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Contexts;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
using Devart.SytaTor.ZalbeLia.Core.Features.Highlight;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.ZalbeLia.Core
{
    /// <summary>
    /// Context for a member access: its only search criterion is the given dot text with no
    /// modifier, the cursor goes to the base, and Start is stored separately.
    /// </summary>
    internal class MemberAccessSyntaxContext : Devart.SytaTor.ZalbeLia.Core.SyntaxContexts.SyntaxContext
    {
        public MemberAccessSyntaxContext(string dotInMemberAccess, Point start, Point cursor)
            : base(new List<CriteriaInfo> { new CriteriaInfo(dotInMemberAccess, MemberModifier.None) }, cursor)
        {
            Start = start;
        }
    }

    /// <summary>
    /// Tracks the last identifier-like token seen while a context detector steps through tokens.
    /// </summary>
    internal class IdentifierDetectorState : IContextDetectorState
    {
        /// <summary>
        /// Token type numbers compared against ICodeToken.Type; a token counts as identifier-like
        /// when its type equals either constant or the schema reports it as a keyword.
        /// </summary>
        private const int IdentifierTokenType = 15;
        private const int QuotedIdentifierTokenType = 18;

        private ISyntaxSchema syntaxSchema;
        private IToken lastToken;

        public IdentifierDetectorState(ISyntaxSchema syntaxSchema)
        {
            this.syntaxSchema = syntaxSchema;
        }

        public IToken LastToken
        {
            get { return this.lastToken; }
            private set { this.lastToken = value; }
        }

        /// <summary>
        /// Records the token only when the position is at the token's end and the token is
        /// identifier-like. The return value depends only on the position, true just for
        /// AfterToken, so the token itself never changes it.
        /// </summary>
        public bool Update(IToken token, RelativePosition position, Point caretPos)
        {
            if (((position == RelativePosition.OnTokenEnd && (IsIdentifierOrKeyword(token, syntaxSchema)))))
                LastToken = token;

            return (position == RelativePosition.AfterToken);
        }

        /// <summary>
        /// Whitespace leaves the state unchanged, so LastToken keeps the last identifier-like token
        /// across spaces.
        /// </summary>
        public void UpdateOnWhitespace(IToken token, RelativePosition position)
        {
        }

        private bool IsIdentifierOrKeyword(IToken token, ISyntaxSchema syntaxSchema)
        {
            int tokenType = ((ICodeToken)token).Type;
            return tokenType == IdentifierTokenType || tokenType == QuotedIdentifierTokenType || syntaxSchema.IsKeyword(tokenType);
        }
    }

    /// <summary>
    /// Completion context for a qualified name: every qualifier before the last becomes a search
    /// criterion, and the last token becomes either one more criterion or the filter text, with its
    /// quote state recorded.
    /// </summary>
    internal class MemberListSyntaxContext : Devart.SytaTor.ZalbeLia.Core.SyntaxContexts.SyntaxContext, IMemberListContext, ISyntaxContext, ICloneable, ISmartTagContext
    {
        private const int IdentifierTokenType = 15;

        private QuoteKind startQuote;
        private QuoteKind endQuote;
        private string nextWord;
        private bool canAutoCommit = true;
        private string filter = string.Empty;

        /// <summary>
        /// Used only by Clone; it leaves the criteria null and Clone fills the fields through
        /// CopyTo.
        /// </summary>
        private MemberListSyntaxContext()
            : base((List<CriteriaInfo>)null, Point.Empty)
        {
        }

        /// <summary>
        /// The criteria list's capacity is the token count, and an empty token list leaves it empty
        /// with no filter. Auto-commit is turned off when the identifier ends with a separator,
        /// though CanAutoCommit can still report true; the next token's text is kept as NextWord.
        /// </summary>
        public MemberListSyntaxContext(ComplexIdentifierStateBase state, Point caretPos, IToken nextToken, ISchemaObjectNameConverter nameConverter, bool trimToCaret)
            : base(new List<CriteriaInfo>(state.Tokens.Count), caretPos)
        {
            if (state.Tokens.Count != 0)
                FillSearchCriteria(state, nameConverter, caretPos, trimToCaret);

            canAutoCommit = !state.EndsWithSeparator();
            if (nextToken != null)
                NextWord = ((ICodeToken)nextToken).Text;
        }

        public string Filter
        {
            get { return filter; }
            private set { filter = value; }
        }

        public string NextWord
        {
            get { return nextWord; }
            private set { nextWord = value; }
        }

        /// <summary>
        /// default(QuoteKind) means no opening quote was found in the filter text.
        /// </summary>
        public bool IsStartQuoteTyped => startQuote != default(QuoteKind);

        /// <summary>
        /// An end quote only counts when its kind matches the opening one, so a mismatched pair
        /// still leaves the name open.
        /// </summary>
        public bool IsEndQuoteTyped => endQuote != default(QuoteKind) && startQuote == endQuote;

        public QuoteKind StartQuote => startQuote;

        public QuoteKind EndQuote
        {
            get { return endQuote; }
            set { endQuote = value; }
        }

        /// <summary>
        /// True when the state did not end with a separator, when an opening quote was typed, or
        /// when at least one criterion exists.
        /// </summary>
        public bool CanAutoCommit => canAutoCommit || IsStartQuoteTyped || SearchCriteria.Count > 0;

        public int AllowedType => 0;

        private static string ExtractText(string text, Point start, Point end)
        {
            int startIndex = -1;
            int endIndex = -1;
            if (start.Y == 0 && end.Y == 0)
            {
                startIndex = start.X;
                endIndex = end.X;
            }
            else
            {
                int line = 0;
                int column = 0;
                for (int index = 0; index < text.Length; index++, column++)
                {
                    if (text[index] == '\n')
                    {
                        line++;
                        column = 0;
                    }
                    else if (line == start.Y && column == start.X)
                        startIndex = index;
                    else if (line == end.Y && column == end.X)
                        endIndex = index + 1;

                    if (startIndex >= 0 && endIndex >= 0)
                        break;
                }

                if (startIndex < 0)
                    startIndex = 0;
                if (endIndex < 0)
                    endIndex = text.Length;
            }

            return text.Substring(startIndex, endIndex - startIndex);
        }

        /// <summary>
        /// Computes the filter from the last token and reports where its span ends. With
        /// trimToCaret and the caret before the token's end, the text is cut at the caret: token
        /// "abcdef" starting at (10,3) with the caret at (13,3) gives column 3 and filter "abc".
        /// Quotes are then detected and removed, and a multi-line result keeps only its first line.
        /// </summary>
        private string GetFilter(IToken token, ISchemaObjectNameConverter nameConverter, Point caretPos, out Point end, bool trimToCaret)
        {
            end = token.End;
            string tokenText = ((ICodeToken)token).Text;
            if (trimToCaret && PointComparer.ComparePoints(caretPos, end) < 0)
            {
                // On the token's first line the caret column is made relative to the token start;
                // on later lines the caret's own X is already a column within that line.
                int caretColumn = caretPos.Y == token.Start.Y ? caretPos.X - token.Start.X : caretPos.X;
                tokenText = ExtractText(tokenText, new Point(0, 0), new Point(caretColumn, caretPos.Y - token.Start.Y));
            }

            // Empty text skips quote detection, so startQuote and endQuote keep their earlier
            // values.
            if (string.IsNullOrEmpty(tokenText))
                return tokenText;

            nameConverter.IsQuoted(tokenText, out startQuote, out endQuote);
            string result = nameConverter.ClearQuotes(tokenText);
            // An opening quote without a matching closing one: the filter is the text between the
            // quote and Position, and the span ends at Position. For the text "ab preceded by a
            // double quote, starting at X 5 with Position.X 8, Substring(1, 8 - 6) gives "ab"; a
            // Position at or before the token start gives an empty filter.
            if (IsStartQuoteTyped && !IsEndQuoteTyped)
            {
                int tokenType = ((ICodeToken)token).Type;
                bool isMultiline = token.Start.Y != token.End.Y;
                if ((!isMultiline && token.Start.Y == Position.Y) || ((TokenInfo.IsString(tokenType) || tokenType == IdentifierTokenType) && isMultiline))
                {
                    result = Position.X > token.Start.X ? tokenText.Substring(1, Position.X - (token.Start.X + 1)) : string.Empty;
                    end = Position;
                }
                else
                {
                    // Any other token, such as a single-line token on a different line from
                    // Position, just loses its first, quote character.
                    result = tokenText.Remove(0, 1);
                }
            }

            // Multi-line tokens keep only the text before the first CRLF.
            if (token.Start.Y != token.End.Y)
                result = result.Split(new[] { "\r\n" }, StringSplitOptions.None)[0];

            return result;
        }

        /// <summary>
        /// Each token but the last adds a criterion with its quotes cleared and its own modifier.
        /// When a filter exists, the last token becomes the filter and sets Start, DisplayStart and
        /// End to its span. Otherwise it becomes one more criterion. With tokens a, b, c, a filter
        /// and LastToken c, the criteria are a and b and the filter is c.
        /// </summary>
        private void FillSearchCriteria(ComplexIdentifierStateBase state, ISchemaObjectNameConverter nameConverter, Point caretPos, bool trimToCaret)
        {
            IReadOnlyList<Tuple<IToken, MemberModifier>> tokens = state.Tokens;
            IToken lastToken = state.LastToken;
            for (int i = 0; i < tokens.Count - 1; i++)
                SearchCriteria.Add(new CriteriaInfo(nameConverter.ClearQuotes(((ICodeToken)tokens[i].Item1).Text), tokens[i].Item2));

            if (state.IsFilterExists)
            {
                Point end;
                Filter = GetFilter(lastToken, nameConverter, caretPos, out end, trimToCaret);
                DisplayStart = Start = lastToken.Start;
                End = end;
                return;
            }

            // The text comes from state.LastToken while the modifier comes from the last entry of
            // Tokens.
            SearchCriteria.Add(new CriteriaInfo(nameConverter.ClearQuotes(((ICodeToken)lastToken).Text), tokens[tokens.Count - 1].Item2));
        }

        /// <summary>
        /// Besides the base data, takes NextWord from any member-list context.
        /// </summary>
        public override void StoreInitialData(ISyntaxContext context)
        {
            base.StoreInitialData(context);
            IMemberListContext memberListContext = context as IMemberListContext;
            if (memberListContext != null)
                NextWord = memberListContext.NextWord;
        }

        /// <summary>
        /// Copies the filter, next word, both quote kinds and the auto-commit flag; Clone relies on
        /// this to produce an equivalent context.
        /// </summary>
        protected override void CopyTo(Devart.SytaTor.ZalbeLia.Core.SyntaxContexts.SyntaxContext context)
        {
            base.CopyTo(context);
            var target = (MemberListSyntaxContext)context;
            target.Filter = Filter;
            target.NextWord = NextWord;
            target.startQuote = startQuote;
            target.endQuote = endQuote;
            target.canAutoCommit = canAutoCommit;
        }

        public override object Clone()
        {
            var clone = new MemberListSyntaxContext();
            CopyTo(clone);
            return clone;
        }
    }

    #region CompleteClasses

    /// <summary>
    /// Finds the pair of matching round brackets for a bracket token, counting nesting so inner
    /// pairs are skipped.
    /// </summary>
    internal class BracketHighlighter
    {
        /// <summary>
        /// Token numbers of "(" and ")", looked up from the syntax schema at construction.
        /// </summary>
        public readonly int OpenBracketToken;
        public readonly int CloseBracketToken;
        readonly IDbEditorSource editorSource;


        public BracketHighlighter(IIocContainer iocContainer, IDbEditorSource editorSource)
        {
            this.editorSource = editorSource;
            ISyntaxSchema syntaxSchema = iocContainer.Resolve<ISyntaxSchema>();
            OpenBracketToken = syntaxSchema.GetTokenNumber("(", 0);
            CloseBracketToken = syntaxSchema.GetTokenNumber(")", 0);
        }

        /// <summary>
        /// Returns null when there is no editor source or script context; otherwise returns at most
        /// two spans, ordered opening then closing. An opening bracket scans forward up to the end
        /// of the script context; any other token type scans tokens in reverse.
        /// </summary>
        public List<HighlightSpan> GetHighlightSpans(Point position, int tokenType)
        {
            var scriptContext = editorSource?.GetScriptContext(position, TextAction.Format);
            if (scriptContext == null)
                return null;

            bool fromStart = tokenType == OpenBracketToken;
            var tokenSource = fromStart
                ? editorSource.GetTokenSource(position, scriptContext.TextSpan.End)
                : editorSource.GetReverseTokens(position);

            // Balance counts nesting in the scan direction: the starting bracket brings it to 1
            // and its partner returns it to 0. Forward over "(a(b))" it goes 1, 2, 1, 0, so the
            // outer brackets are taken and the inner pair is skipped.
            var balance = 0;
            var result = new List<HighlightSpan>(2);
            while (result.Count < 2 && tokenSource.NextToken())
            {
                var token = (ICodeToken)tokenSource.CurrentToken;

                if (token.Type == OpenBracketToken)
                    balance += fromStart ? 1 : -1;
                else if (token.Type == CloseBracketToken)
                    balance += fromStart ? -1 : 1;

                // The first span is taken when balance first reaches 1, the second when it returns
                // to 0; the loop ends once both are found.
                if ((result.Count == 0 && balance == 1) || (result.Count == 1 && balance == 0))
                {
                    var span = new HighlightSpan(token.TextSpan, HighlightIntensity.Strong,
                        token.Type == CloseBracketToken ? SpanPosition.BackEdge : SpanPosition.FrontEdge,
                        token.Type == CloseBracketToken ? NavigationTarget.ToBackEdge : NavigationTarget.ToFrontEdge);

                    // Reverse scans insert at the front so the opening bracket still comes first.
                    if (fromStart)
                        result.Add(span);
                    else
                        result.Insert(0, span);
                }

                // A reverse scan stops after the token covering the script context's start, so
                // fewer than two spans may be returned.
                if (!fromStart && token.TextSpan.GetIntersect(scriptContext.TextSpan.Start) > 0)
                    break;
            }

            return result;
        }
    }

    /// <summary>
    /// Highlights the parts of a block, taken from the start or stop tokens of syntax nodes and
    /// matched against highlight items from the blocks container.
    /// </summary>
    internal class BlockHighlighter
    {
        readonly IHighlightBlocksContainer blocksContainer;
        readonly IDbEditorSource editorSource;

        public BlockHighlighter(IIocContainer iocContainer, IDbEditorSource editorSource)
        {
            blocksContainer = iocContainer.Resolve<IHighlightBlocksContainer>();
            this.editorSource = editorSource;
        }

        /// <summary>
        /// Tries each highlight item that contains the token type and returns the first group
        /// yielding two or more spans; a single span alone is not treated as a block.
        /// </summary>
        public List<HighlightSpan> GetHighlightSpans(Point position, int tokenType)
        {
            foreach (var item in blocksContainer.GetContainingItems(tokenType))
            {
                var result = GetGroupSpans(position, item);
                if (result?.Count > 1)
                    return result;
            }
            return null;
        }

        /// <summary>
        /// Adds a span over the node's start or stop tokens when its first RequiredTokensCount
        /// token types equal the item's tokens; a missing or too short token array adds nothing.
        /// </summary>
        private bool TryAddNodeTokens(ICodeNode node, HighlightItem item, List<HighlightSpan> output)
        {
            ICodeToken[] tokens = GetNodeTokens(node, item);
            if (tokens == null || item.RequiredTokensCount > tokens.Length)
                return false;

            for (int i = 0; i < item.RequiredTokensCount; i++)
            {
                if (tokens[i].Type != item.Tokens[i])
                    return false;
            }

            output.Add(new HighlightSpan(tokens.Select(t => t.TextSpan)));

            // Start-located items replace the span just added with one that navigates to the back
            // edge.
            if (item.Location == ItemLocation.NodeStart || item.Location == ItemLocation.SubNodeStart)
                output[output.Count - 1] = new HighlightSpan(tokens.Select(t => t.TextSpan), navigateTo: NavigationTarget.ToBackEdge);
            return true;
        }

        /// <summary>
        /// Adds every matching child; for a cascaded item the first matching child is descended
        /// into and later siblings are skipped, so a chain of nested sub-blocks is collected.
        /// </summary>
        private void AddSubNodeTokens(ICodeNode node, HighlightItem item, List<HighlightSpan> output)
        {
            var children = node.Children;
            if (children == null)
                return;

            foreach (var child in children)
            {
                if (TryAddNodeTokens(child, item, output) && item.Cascaded)
                {
                    AddSubNodeTokens(child, item, output);
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the tree node at the position. SubNodeStart items move to the parent instead:
        /// one step when not cascaded, otherwise upward until a node's first start token type
        /// equals the group's first token, or null when no parent remains.
        /// </summary>
        private ICodeNode FindNode(Point position, HighlightItem item, HighlightItem groupItem)
        {
            ICodeNode node = editorSource?.Tree.GetNode(position);
            if (item.Location != ItemLocation.SubNodeStart)
                return node;

            do
            {
                node = node.ParentNode;
                if (node == null || !item.Cascaded)
                    break;
            } while (node.StartTokens?.FirstOrDefault()?.Type != groupItem.Tokens.First());

            return node;
        }

        private ICodeToken[] GetNodeTokens(ICodeNode node, HighlightItem item)
        {
            return item.Location == ItemLocation.NodeStart || item.Location == ItemLocation.SubNodeStart
                ? node.StartTokens
                : node.StopTokens;
        }

        /// <summary>
        /// Finds the node once, from the triggering item and the group's first item, then each
        /// group item adds tokens from that same node according to its location. A null node gives
        /// a null result.
        /// </summary>
        private List<HighlightSpan> GetGroupSpans(Point position, HighlightItem item)
        {
            ICodeNode node = null;
            List<HighlightSpan> result = new List<HighlightSpan>();

            foreach (var curItem in blocksContainer.GetHighlightBlocks(item.GroupId))
            {
                node = node ?? FindNode(position, item, curItem);
                if (node == null)
                    return null;

                if (curItem.Location == ItemLocation.NodeStart || curItem.Location == ItemLocation.NodeEnd)
                    TryAddNodeTokens(node, curItem, result);
                else if (curItem.Location == ItemLocation.SubNodeStart)
                    AddSubNodeTokens(node, curItem, result);
            }

            return result;
        }
    }

    /// <summary>
    /// Carries the highlighted text as its only search criterion, together with the highlight type
    /// and the token types.
    /// </summary>
    internal class HighlightingSyntaxContext : Devart.SytaTor.ZalbeLia.Core.SyntaxContexts.SyntaxContext
    {
        private readonly IEnumerable<int> tokenTypes;
        private readonly HighlightType type;

        public HighlightingSyntaxContext(HighlightType type, string text, IEnumerable<IToken> tokens, Point cursorPos)
            : base(cursorPos, new List<string> { text })
        {
            // Select is deferred, so the types are read from the tokens each time TokenTypes is
            // enumerated; null tokens give null TokenTypes.
            tokenTypes = tokens?.Select(t => ((ICodeToken)t).Type);
            this.type = type;
        }

        public string Text => SearchCriteria[0].Text;

        public IEnumerable<int> TokenTypes => tokenTypes;

        public HighlightType Type => type;
    }

    /// <summary>
    /// Finds case-insensitive occurrences of a word in each of the provider's lines.
    /// </summary>
    internal class OccurrenceSearcher
    {
        private readonly IStringListEx textProvider;
        private readonly Regex wordBoundaryRegex = new Regex(@"\b");

        public OccurrenceSearcher(IStringListEx textProvider)
        {
            this.textProvider = textProvider;
        }

        /// <summary>
        /// On a one-character string \b matches only when that character is a word character, so
        /// word characters get \b and others \B, keeping the edge check valid for either kind of
        /// first or last character.
        /// </summary>
        private string GetBoundary(char ch)
        {
            return wordBoundaryRegex.Match(ch.ToString()).Success ? @"\b" : @"\B";
        }

        /// <summary>
        /// Escapes regex metacharacters and builds two alternatives: the word in square brackets
        /// with no word characters beside it, or the bare word with edge boundaries and no '@'
        /// before it. For "id" the result is \B\[id\]\B|\b(?&lt;!@)id\b; empty input yields false.
        /// </summary>
        private bool TryBuildPattern(string pattern, out string result)
        {
            result = string.Empty;
            if (string.IsNullOrEmpty(pattern))
                return false;

            StringBuilder sb = new StringBuilder(pattern.Length * 2);
            for (int i = 0; i < pattern.Length; i++)
            {
                char symbol = pattern[i];
                if (@".$^{[(|)*+?\".IndexOf(symbol) >= 0)
                    sb.Append('\\');
                sb.Append(symbol);
            }
            pattern = sb.ToString();

            // The boundaries come from the escaped text, so an escaped first or last character is
            // tested as a backslash, which is a non-word character like the metacharacter itself.
            string boundForward = GetBoundary(pattern[0]);
            string boundBackward = GetBoundary(pattern[pattern.Length - 1]);

            result = string.Format(CultureInfo.InvariantCulture, @"\B\[{0}\]\B|{1}(?<!@){0}{2}", pattern, boundForward, boundBackward);
            return true;
        }

        /// <summary>
        /// Returns one single-line span per match, with the line index as Y and the match column as
        /// X; an empty search yields an empty list. The elapsed time is written to the tracer.
        /// </summary>
        public List<HighlightSpan> FindOccurrences(string search)
        {
            long timeStart = MiscUtils.StartTiming();
            Tracer.WriteInfoLine("Start search occurrencies");
            List<HighlightSpan> editSpans = new List<HighlightSpan>();

            string searchPattern;
            if (TryBuildPattern(search, out searchPattern))
            {
                Tracer.WriteInfoLine("Search pattern: {0}", searchPattern);
                var regex = new Regex(searchPattern, RegexOptions.IgnoreCase);
                // The provider is read through ICollection and IList casts to get the line count
                // and each line.
                int lineCount = ((ICollection<string>)textProvider).Count;

                for (int lineIndex = 0; lineIndex < lineCount; lineIndex++)
                {
                    var lineSource = ((IList<string>)textProvider)[lineIndex];
                    foreach (Match m in regex.Matches(lineSource))
                    {
                        var startPos = new Point(m.Index, lineIndex);
                        editSpans.Add(new HighlightSpan(startPos.X, startPos.Y, startPos.X + m.Length, startPos.Y));
                    }
                }
            }

            double executionTime = MiscUtils.FinishTiming(timeStart);
            Tracer.WriteInfoLine("Finish search occurrencies. Search time: {0}", executionTime);
            return editSpans;
        }
    }

    /// <summary>
    /// Keyword completion list whose order follows the SortKeywordsByRelevance option: relevance
    /// mode prepends items and sorts with the surround comparer, otherwise the resolved completion
    /// item comparer is used.
    /// </summary>
    internal sealed class KeywordList : List<KeywordItem>, IKeywordList
    {
        private readonly IComparer<int> surroundRelevanceComparer;
        private readonly IComparer<ICompletionItem> completionItemComparer;
        private readonly bool sortByRelevance;
        private int groupStartCount;

        /// <summary>
        /// Holds every token passed to AddKeyword, for ContainsToken.
        /// </summary>
        private readonly SortedSet<int> tokens = new SortedSet<int>();
        int expectedDataTypesNumber, expectedFunctionsNumber;
        bool isDeclarationExpected, isIdentifierExpected;

        public KeywordList(IIocContainer iocContainer, ZalbeLiaOptionGroup optionGroup, IComparer<int> surroundRelevanceComparer)
        {
            this.surroundRelevanceComparer = surroundRelevanceComparer;
            this.completionItemComparer = iocContainer.Resolve<IComparer<ICompletionItem>>();
            sortByRelevance = optionGroup.SortKeywordsByRelevance;
        }

        public int ExpectedDataTypesNumber
        {
            get { return expectedDataTypesNumber; }
            set { expectedDataTypesNumber = value; }
        }
        public int ExpectedFunctionsNumber
        {
            get { return expectedFunctionsNumber; }
            set { expectedFunctionsNumber = value; }
        }
        public bool IsDeclarationExpected
        {
            get { return isDeclarationExpected; }
            set { isDeclarationExpected = value; }
        }
        public bool IsIdentifierExpected
        {
            get { return isIdentifierExpected; }
            set { isIdentifierExpected = value; }
        }

        public bool ContainsToken(int token)
        {
            return tokens.Contains(token);
        }

        /// <summary>
        /// In relevance mode items go to the front, so the newest keyword comes first; otherwise
        /// they are appended.
        /// </summary>
        public void AddKeyword(KeywordItem item)
        {
            if (sortByRelevance)
                Insert(0, item);
            else
                Add(item);
            tokens.Add(item.Token);
        }

        /// <summary>
        /// Marks the count before a group is added; only relevance mode uses it.
        /// </summary>
        public void BeginGroup()
        {
            if (sortByRelevance)
                groupStartCount = Count;
        }

        /// <summary>
        /// In relevance mode the group added since BeginGroup sits at the front, so sorting the
        /// first Count - groupStartCount items orders just that group. With 5 items at BeginGroup
        /// and 8 now, indices 0 to 2 are sorted.
        /// </summary>
        public void SortGroup()
        {
            if (sortByRelevance && Count > groupStartCount)
                Sort(0, Count - groupStartCount, completionItemComparer);
        }

        /// <summary>
        /// Relevance mode stable-sorts by token with the surround comparer, keeping the current
        /// order of equal tokens, and does nothing without that comparer; otherwise the whole list
        /// is sorted with the completion item comparer.
        /// </summary>
        public void SortAll()
        {
            if (sortByRelevance)
            {
                if (surroundRelevanceComparer != null)
                    Algorithms.StableSortInPlace(this, CompareByRelevance);
            }
            else
            {
                Sort(completionItemComparer);
            }
        }

        /// <summary>
        /// Walks backward so RemoveAt never shifts items still to be checked; a null predicate
        /// removes nothing.
        /// </summary>
        public void RemoveWhere(Predicate<KeywordItem> removeFromStartFilter)
        {
            if (removeFromStartFilter != null) for (var i = this.Count - 1; i >= 0; i--)
                    if (removeFromStartFilter(this[i])) this.RemoveAt(i);
        }

        private int CompareByRelevance(KeywordItem keyItem, KeywordItem item) => surroundRelevanceComparer.Compare(keyItem.Token, item.Token);
    }

    /// <summary>
    /// Keyword made of several words: the base keeps the first word and Text joins all of them with
    /// single spaces. {"GROUP", "BY"} shows "GROUP BY", and FirstWordItem is a plain item for
    /// "GROUP"; texts needs at least one element.
    /// </summary>
    internal class CompositeKeywordItem : KeywordItem
    {
        private readonly string text;

        public CompositeKeywordItem(int token, string[] texts, TokenCategory category) : base(token, texts[0], category)
        {
            text = string.Join(" ", texts);
        }

        public override string Text => text;

        public ICompletionItem FirstWordItem => new KeywordItem(Token, base.Text, Category);
    }

    internal class GeneratedAliasedResult : AliasedResult
    {
        public bool PrimaryFlag, SecondaryFlag;
        public List<CharInputPolicy> CharInputPolicies;

        public GeneratedAliasedResult(string command, string displayText, int position) : base(command, displayText, position) { }
    }

    #endregion

    #region CompleteMenu

    /// <summary>
    /// Converts between a string with one item per line and a list of strings, splitting and
    /// joining on Environment.NewLine.
    /// </summary>
    internal class StringListConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return typeof(string) == sourceType;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return typeof(string) == destinationType;
        }

        /// <summary>
        /// Empty entries are dropped, so "a", a blank line and "b" give two items, and a round trip
        /// loses blank lines.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string[] items = ((string)value).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            return new List<string>(items);
        }

        /// <summary>
        /// Joins the items with Environment.NewLine and no trailing separator; value must be an
        /// IList&lt;string&gt;.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var sb = new StringBuilder();
            foreach (var item in (IList<string>)value)
            {
                if (sb.Length > 0)
                    sb.Append(Environment.NewLine);
                sb.Append(item);
            }
            return sb.ToString();
        }
    }

    #endregion

    #region IdebContextSourceSqlCompletion

    /// <summary>
    /// Column context that passes the column declaration type and the table source type sets to the
    /// base; the meaning of the two sets comes from CodeContext.
    /// </summary>
    internal class TableSourceColumnContext : CodeContext
    {
        public TableSourceColumnContext(CodeContexts contexts) : base(contexts, DeclarationType.Column, TypesTree.TableSourceTypes | DeclarationType.Database, TypesTree.TableSourceTypes) { }
    }

    #endregion

    /// <summary>
    /// Value key for a feature request at a position, explicit or not, with equality over all three
    /// fields.
    /// </summary>
    internal struct FeatureRequestKey
    {
        private readonly bool isExplicit;
        private readonly ZalbeLiaFeature feature;
        private readonly Point position;

        public FeatureRequestKey(Point p, bool c, ZalbeLiaFeature f)
        {
            this.isExplicit = c;
            this.feature = f;
            this.position = p;
        }

        public bool IsExplicit => isExplicit;
        public ZalbeLiaFeature Feature => feature;
        public Point Position => position;

        /// <summary>
        /// Mixes the position hash with the flag's hash shifted left by 29 and the feature's hash
        /// shifted left by 30, so keys that differ only in flag or feature usually hash
        /// differently.
        /// </summary>
        public override int GetHashCode()
        {
            return Position.GetHashCode() ^ (IsExplicit.GetHashCode() << 29) ^ (Feature.GetHashCode() << 30);
        }

        /// <summary>
        /// Equal only to another FeatureRequestKey with the same position, flag and feature; any
        /// other object gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is FeatureRequestKey)
            {
                FeatureRequestKey t = (FeatureRequestKey)obj;
                return Position.Equals(t.Position) && IsExplicit == t.IsExplicit && Feature == t.Feature;
            }

            return false;
        }
    }
}
