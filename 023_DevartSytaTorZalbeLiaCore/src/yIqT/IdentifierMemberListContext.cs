/*
 * Builds the completion-list context for a dotted, possibly quoted identifier being typed. Every
 * name part before the last one becomes a search criterion. The last part becomes either the
 * filter text, which also sets the span that will be replaced, or one more criterion. The context
 * also records which quote kinds open and close the last part, the word after the caret, and
 * whether the list may commit on its own. Clone and CopyTo carry all of this state along with the
 * base state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Devart.SytaTor;
using Devart.Shell;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using Devart.Shell.LanguageService;
using ComplexIdentifierStateBase = Devart.SytaTor.ZalbeLia.Core.SyntaxContexts.ComplexIdentifierStateBase;

namespace yIqT {
    internal class IdentifierMemberListContext : SyntaxContext, IMemberListContext
    {
        private QuoteKind _startQuote;
        private QuoteKind _endQuote;
        private string _nextWord;
        private bool _canAutoCommit = true;
        private string _criteria = string.Empty;

        /// <summary>
        /// This constructor is used only by Clone, and CopyTo fills in every field afterwards.
        /// </summary>
        private IdentifierMemberListContext() : base(null, Point.Empty) { ; }

        public IdentifierMemberListContext(ComplexIdentifierStateBase identifierState, Point position, IToken nextToken, ISchemaObjectNameConverter sqlConverter, bool isKeystroke)
            : base(new List<CriteriaInfo>(identifierState.Tokens.Count), position)
        {
            // With no tokens the criteria stay empty and Filter keeps its empty-string default.
            if (identifierState.Tokens.Count > 0)
                InitializeCriteria(identifierState, sqlConverter, position, isKeystroke);

            // Even when this is false, CanAutoCommit turns true once a start quote is typed or any
            // criterion exists.
            _canAutoCommit = !identifierState.IsFromClauseComplex();

            if (nextToken != null)
                NextWord = nextToken.Text;
        }

        public string Filter
        {
            get { return _criteria; }
            private set { _criteria = value; }
        }

        public string NextWord
        {
            get { return _nextWord; }
            private set { _nextWord = value; }
        }

        public bool IsStartQuoteTyped
        {
            get { return _startQuote != QuoteKind.None; }
        }

        public bool IsEndQuoteTyped
        {
            // A closing quote counts only when it is of the same kind as the opening one.
            get { return _endQuote != QuoteKind.None && _startQuote == _endQuote; }
        }

        public QuoteKind StartQuote
        {
            get { return _startQuote; }
        }

        public QuoteKind EndQuote
        {
            get { return _endQuote; }
            set { _endQuote = value; }
        }

        public bool CanAutoCommit
        {
            get { return _canAutoCommit || IsStartQuoteTyped || SearchCriteria.Count > 0; }
        }

        public int AllowedType
        {
            get { return 0; }
        }

        private static string GetIdentifier(string text, Point start, Point end) {
            int startIndex = -1;
            int endIndex = -1;

            if (start.Y == 0 && end.Y == 0) // Single line
            {
                startIndex = start.X;
                endIndex = end.X;
            }
            else {
                int line = 0;
                int character = 0;

                for (int i = 0; i < text.Length; i++) {
                    if (text[i] == '\n') {
                        line++;
                        character = 0;
                    }
                    else if (line == start.Y && character == start.X)
                        startIndex = i;
                    else if (line == end.Y && character == end.X)
                        endIndex = i + 1;

                    if (startIndex >= 0 && endIndex >= 0)
                        break;

                    character++;
                }

                if (startIndex < 0)
                    startIndex = 0;

                if (endIndex < 0)
                    endIndex = text.Length;
            }

            return text.Substring(startIndex, endIndex - startIndex);
        }

        /// <summary>
        /// Returns the filter for the last identifier part, sets both quote-kind fields, and
        /// reports through end where the replaced region stops. It starts from the whole token and
        /// its end.
        /// </summary>
        private string GetLastFilter(IToken token, ISchemaObjectNameConverter sqlConverter, Point position, out Point end, bool isKeystroke) {
            end = token.End;
            string tokenText = token.Text;

            // When a keystroke leaves the caret inside the token, only the text before the caret
            // counts. For example, for a token "Customers" at column 10 with the caret at column
            // 14 on the same line, filterEnd is (4,0) and the text becomes "Cust".
            if (isKeystroke && PointComparer.ComparePoints(position, end) < 0) {
                var filterEnd = new Point(position.Y == token.Start.Y ? position.X - token.Start.X : position.X, position.Y - token.Start.Y);
                tokenText = GetIdentifier(tokenText, new Point(0, 0), filterEnd);
            }

            // Empty text leaves both quote fields untouched.
            if (String.IsNullOrEmpty(tokenText))
                return tokenText;

            sqlConverter.IsQuoted(tokenText, out _startQuote, out _endQuote); // defines whether identifier contains quote chars
            string filter = sqlConverter.ClearQuotes(tokenText); // the real identifier

            // The condition concerns unclosed string and bracketed ids -- last words.
            if (IsStartQuoteTyped && !IsEndQuoteTyped && ((token.Start.Y == token.End.Y && token.Start.Y == Position.Y) ||
                    ((TokenInfo.IsString(token.Type) || token.Type == 15) && token.Start.Y != token.End.Y)))
            {
                // For an unclosed quote on the caret's line, the filter is the text between the
                // opening quote and the context position. For example, with "[Cus" starting at X=5
                // and Position.X=9, this is Substring(1, 3), which is "Cus". End is then moved to
                // that position.
                filter = Position.X > token.Start.X ? tokenText.Substring(1, Position.X - (token.Start.X + 1)) : string.Empty;
                end = Position;
            }
            else if (IsStartQuoteTyped && !IsEndQuoteTyped)
                filter = tokenText.Remove(0, 1);

            // A token that spans several lines contributes only its first line, split at CRLF.
            if (token.Start.Y != token.End.Y)
                filter = filter.Split(new[] { "\r\n" }, StringSplitOptions.None)[0];

            return filter;
        }

        /// <summary>
        /// Each token before the last is added as a criterion with its quotes cleared, together
        /// with its paired value.
        /// </summary>
        private void InitializeCriteria(ComplexIdentifierStateBase identifierState, ISchemaObjectNameConverter sqlConverter, Point position, bool isKeystroke) {
            var preTokens = identifierState.Tokens;
            var lastToken = identifierState.LastToken;

            for (int i = 0; i < preTokens.Count - 1; i++)
                SearchCriteria.Add(new CriteriaInfo(sqlConverter.ClearQuotes(preTokens[i].Item1.Text), preTokens[i].Item2));

            // With no filter, the last token becomes one more criterion instead, and Start and End
            // keep their base values.
            if (identifierState.IsFilterExists) {
                Point end;
                Filter = GetLastFilter(lastToken, sqlConverter, position, out end, isKeystroke);
                DisplayStart = Start = lastToken.Start;
                End = end;
            }
            else
                SearchCriteria.Add(new CriteriaInfo(sqlConverter.ClearQuotes(lastToken.Text), preTokens[preTokens.Count - 1].Item2));
        }

        /// <summary>
        /// Carries the next word over from a previous member-list context, so the value survives
        /// when the context is rebuilt.
        /// </summary>
        public override void StoreInitialData(ISyntaxContext context) {
            base.StoreInitialData(context);
            var memberContext = context as IMemberListContext;

            if (memberContext != null)
                NextWord = memberContext.NextWord;
        }

        /// <summary>
        /// The cast requires that the target is an IdentifierMemberListContext, and it throws for
        /// any other type. Every own field is copied, so a clone keeps the same filter, quotes and
        /// auto-commit state.
        /// </summary>
        protected override void CopyTo(SyntaxContext targetContext) {
            base.CopyTo(targetContext);

            var targetMemberContext = (IdentifierMemberListContext)targetContext;
            targetMemberContext.Filter = Filter;
            targetMemberContext.NextWord = NextWord;
            targetMemberContext._startQuote = _startQuote;
            targetMemberContext._endQuote = _endQuote;
            targetMemberContext._canAutoCommit = _canAutoCommit;
        }

        public override object Clone() {
            var clone = new IdentifierMemberListContext();
            CopyTo(clone);
            return clone;
        }
    }
}
