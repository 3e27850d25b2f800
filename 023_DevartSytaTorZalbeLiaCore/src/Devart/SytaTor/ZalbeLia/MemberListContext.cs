/*
 * Turns the tokens of a dotted, possibly quoted name at the caret into member-list search state.
 * Each qualifier token becomes a search criterion, and the last token becomes either one more
 * criterion or the typed filter. The constructor runs FillSearchCriteria, which calls
 * GetFilterText when a filter exists. GetFilterText records the quote kinds in the shared fields
 * and, for a quoted name with the caret inside it, uses TrimFilter and FindFilterEnd to find where
 * the filter stops.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia
{
    internal class MemberListContext : SyntaxContext, IMemberListContext
    {
        private string nextWord;
        private bool isStartQuoteTyped;
        private QuoteKind startQuote, endQuote;

        private readonly bool canAutoCommit = true;

        private string filter = string.Empty;

        /// <summary>
        /// The criteria list is sized to the token count, which is its maximum. With no tokens it
        /// stays empty, and only the auto-commit flag and NextWord are set.
        /// </summary>
        public MemberListContext(ComplexIdentifierStateBase state, Point location, IToken nextToken, ISchemaObjectNameConverter nameConverter) : base(new List<CriteriaInfo>(state.Tokens.Count), location)
        {
            if (state.Tokens.Count != 0)
            {
                FillSearchCriteria(state, nameConverter, location);
            }
            canAutoCommit = !state.IsFilterEmpty();
            if (nextToken != null)
            {
                NextWord = nextToken.Text;
            }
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

        public bool IsStartQuoteTyped
        {
            get { return isStartQuoteTyped; }
            private set { isStartQuoteTyped = value; }
        }

        /// <summary>
        /// Counts only when a recorded end quote is of the same kind as the opening one.
        /// </summary>
        public bool IsEndQuoteTyped => endQuote != QuoteKind.None && startQuote == endQuote;

        public QuoteKind StartQuote => startQuote;

        public QuoteKind EndQuote => endQuote;

        public bool CanAutoCommit
        {
            // Auto-commit is allowed for a nonempty typed filter, a typed opening quote or any
            // qualifier criterion.
            get { return canAutoCommit || IsStartQuoteTyped || SearchCriteria.Count > 0; }
        }

        public int AllowedType => 0;

        /// <summary>
        /// Gives an empty filter for an empty token or when the caret is on a different line from
        /// the token's start. filterEnd stays at the token's end unless TrimFilter cuts the text,
        /// which can happen only for a quoted token whose end is not at the caret.
        /// </summary>
        private string GetFilterText(IToken token, ISchemaObjectNameConverter nameConverter, Point location, out Point filterEnd)
        {
            filterEnd = token.End;
            if (token.Start.Equals(token.End) || location.Y != token.Start.Y)
            {
                return string.Empty;
            }
            nameConverter.IsQuoted(token.Text, out startQuote, out endQuote);
            IsStartQuoteTyped = startQuote != 0;
            // An unclosed quote leaves only its leading character to strip; otherwise the
            // converter clears the quotes.
            string text = IsStartQuoteTyped && endQuote != startQuote ? token.Text.Substring(1) : nameConverter.ClearQuotes(token.Text);
            if (!IsStartQuoteTyped || token.End.Equals(location))
            {
                return text;
            }
            return TrimFilter(token, location, text, ref filterEnd);
        }

        /// <summary>
        /// Keeps the characters up to and including the index FindFilterEnd reports, then moves
        /// filterEnd to match, adding one column for the opening quote. Example: an incomplete
        /// token made of a double quote and ab cd starts at column 10, with the caret at column 12.
        /// The scan finds the space at index 2, the filter becomes "ab " and the end column is 10 +
        /// 3 + 1 = 14. int.MinValue keeps the text whole.
        /// </summary>
        private string TrimFilter(IToken token, Point location, string text, ref Point filterEnd)
        {
            int endIndex = FindFilterEnd(token, text, location);
            if (endIndex != int.MinValue)
            {
                text = text.Substring(0, endIndex + 1);
                int endColumn = token.Start.X + text.Length + (IsStartQuoteTyped ? 1 : 0);
                filterEnd = new Point(endColumn, token.Start.Y);
            }
            return text;
        }

        /// <summary>
        /// Scans the unquoted text from the caret's offset, which is the caret column minus the
        /// token start minus one for the quote. In an incomplete token the first space, dot or tab
        /// ends the filter at once. In a complete token that separator is only remembered, and a
        /// later line break or a quote right after a separator can decide instead.
        /// </summary>
        private static int FindFilterEnd(IToken token, string text, Point location)
        {
            char[] separators = new[] { ' ', '.', '\t' };
            char quote = token.Text[0];
            int separatorIndex = int.MinValue;
            for (int index = System.Math.Max(0, location.X - token.Start.X - 1); index < text.Length; index++)
            {
                char current = text[index];
                if (separatorIndex == int.MinValue && separators.Contains(current))
                {
                    if (!token.IsComplete)
                    {
                        return index;
                    }
                    separatorIndex = index;
                }
                else
                {
                    if (current == quote && index > 0 && separators.Contains(text[index - 1]))
                    {
                        return index - 1;
                    }
                    if (current == '\r' || current == '\n')
                    {
                        return separatorIndex != int.MinValue ? separatorIndex : index - 1;
                    }
                }
            }
            return separatorIndex;
        }

        /// <summary>
        /// All tokens but the last become criteria with quotes cleared. When a filter exists, the
        /// context's start and display start move to the last token and its end to the computed
        /// filter end; otherwise the last token becomes one more criterion.
        /// </summary>
        private void FillSearchCriteria(ComplexIdentifierStateBase state, ISchemaObjectNameConverter nameConverter, Point location)
        {
            var tokens = state.Tokens;
            IToken lastToken = state.LastToken;
            for (int i = 0; i < tokens.Count - 1; i++)
            {
                SearchCriteria.Add(new CriteriaInfo(nameConverter.ClearQuotes(tokens[i].Item1.Text), tokens[i].Item2, null));
            }
            if (state.IsFilterExists)
            {
                Point filterEnd;
                Filter = GetFilterText(lastToken, nameConverter, location, out filterEnd);
                DisplayStart = Start = lastToken.Start;
                End = filterEnd;
            }
            else
            {
                SearchCriteria.Add(new CriteriaInfo(nameConverter.ClearQuotes(lastToken.Text), tokens[tokens.Count - 1].Item2, null));
            }
        }

        /// <summary>
        /// After the base copies its data, the next word is also taken from the earlier context
        /// when that context is a member-list context.
        /// </summary>
        public override void StoreInitialData(ISyntaxContext context)
        {
            base.StoreInitialData(context);
            IMemberListContext memberListContext = context as IMemberListContext;
            if (memberListContext != null)
            {
                NextWord = memberListContext.NextWord;
            }
        }
    }
}
