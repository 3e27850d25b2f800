/*
 * Builds a member-list context from a look-ahead state. Every token except the last becomes a
 * search criterion. The last token either becomes the filter text or is added as one more
 * criterion. The filter text is cut at the caret, unquoted and limited to one line, and the quotes
 * found on it are recorded. The context also keeps the word after the caret and whether
 * auto-commit is allowed. Clone and CopyTo carry all of these fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.DeclarationRepository.ResultElements;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell.LanguageService;
using Devart.SytaTor.Compatibility;
using System.Runtime.CompilerServices;

namespace MemberListSupport
{
    class MemberListContext : SyntaxContext, IMemberListContext, ISmartTagContext
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private MemberListContext()
            : base(null, Point.Empty)
        { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MemberListContext(ComplexIdentifierStateBase lookAheadState, Point caretPos, IToken token, ISchemaObjectNameConverter nameConverter, bool filterExists)
            : base(new List<CriteriaInfo>(lookAheadState.Tokens.Count), caretPos)
        {
            // With no tokens, no criteria and no filter are set, so IsEmpty stays true.
            if (lookAheadState.Tokens.Count != 0)
                Process(lookAheadState, nameConverter, caretPos, filterExists);

            // Auto-commit is turned off when the state's IsSingleNumber reports true.
            canAutoCommitField = !lookAheadState.IsSingleNumber();
            if (token != null)
                nextWordField = token.Text;
        }

        /// <summary>
        /// Empty only when there are neither criteria nor filter text.
        /// </summary>
        public override bool IsEmpty
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.IsEmpty && string.IsNullOrEmpty(filterField); }
        }


        string filterField = String.Empty;
        public string Filter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return filterField; }
        }

        string nextWordField;
        public string NextWord
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return nextWordField; }
        }

        QuoteKind startQuoteField;
        QuoteKind endQuoteField;
        
        public bool IsStartQuoteTyped
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return startQuoteField != QuoteKind.None; }
        }
        
        public bool IsEndQuoteTyped
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return endQuoteField != QuoteKind.None; }
        }
        public QuoteKind StartQuote
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return startQuoteField; }
        }
        public QuoteKind EndQuote
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return endQuoteField; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { endQuoteField = value; }
        }

        bool canAutoCommitField = true;
        public bool CanAutoCommit
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return canAutoCommitField || IsStartQuoteTyped || SearchCriteria.Count > 0; }
        }

        public int AllowedType
        {
            // Always 0.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return 0; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string ActivateFilter(IToken filter, ISchemaObjectNameConverter nameConverter, Point caretPos, out Point filterEnd, bool filterExists)
        {
            // filterEnd defaults to the token end and moves only when an opened quote is trimmed
            // below.
            filterEnd = filter.End;
            string result = filter.Text;

            // When the caller asks for it and the caret lies before the token end, the text is cut
            // at the caret; a token "Customers" starting at X 10 with the caret at X 13 gives
            // "Cus".
            if (filterExists)
                if (PointComparer.ComparePoints(caretPos, filterEnd) < 0)
                    result = result.Substring(0, caretPos.X - filter.Start.X);

            // Empty text is returned before any quote kinds are set.
            if (string.IsNullOrEmpty(result))
                return result;

            nameConverter.IsQuoted(result, out startQuoteField, out endQuoteField);
            string clearResult = nameConverter.ClearQuotes(result);

            // Equal lengths mean ClearQuotes removed nothing. If an opening quote was still
            // detected, it is stripped here. Example on one line: the token starts at X 10, the
            // caret is at X 14 and the text has a quote plus "Cus"; Substring(1, 14 - 11) gives
            // "Cus" and filterEnd moves to the caret. A caret at or before the token start gives
            // an empty filter.
            if (clearResult.Length == result.Length)
            {
                if (IsStartQuoteTyped)
                {
                    if (filter.Start.Y == filter.End.Y && filter.Start.Y == Position.Y)
                    {
                        clearResult = (Position.X > filter.Start.X) ? result.Substring(1, Position.X - (filter.Start.X + 1)) : string.Empty;
                        filterEnd = Position;
                    }
                    else
                        clearResult = result.Remove(0, 1);
                }
            }
            
            // A token spanning lines keeps only its text up to the first CRLF.
            if (filter.Start.Y != filter.End.Y)
                clearResult = clearResult.Split(new string[] { "\r\n" }, StringSplitOptions.None)[0];

            return clearResult;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Process(ComplexIdentifierStateBase lookAheadState, ISchemaObjectNameConverter nameConverter, Point caretPos, bool filterExists)
        {
            IList<Tuple<IToken, MemberModifier>> lookAheadTokens = lookAheadState.Tokens;
            IToken filter = lookAheadState.LastToken;

            // All tokens except the last become criteria.
            for (int i = 0; i < lookAheadTokens.Count - 1; i++)
                SearchCriteria.Add(new CriteriaInfo(nameConverter.ClearQuotes(lookAheadTokens[i].Item1.Text), lookAheadTokens[i].Item2));

            // The state's IsFilterExists decides whether the last token is a filter; the
            // filterExists parameter only decides whether it is cut at the caret.
            if (lookAheadState.IsFilterExists)
            {
                Point filterEnd;
                filterField = ActivateFilter(filter, nameConverter, caretPos, out filterEnd, filterExists);
                // The range becomes the filter token span, ending at filterEnd, so Contains tests
                // against the partial word.
                DisplayStart = Start = filter.Start;
                End = filterEnd;
            }
            else
                SearchCriteria.Add(new CriteriaInfo(nameConverter.ClearQuotes(filter.Text), lookAheadTokens[lookAheadTokens.Count - 1].Item2));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void StoreInitialData(ISyntaxContext initialContext)
        {
            base.StoreInitialData(initialContext);
            // The next word is copied only when the initial context is also a member-list context.
            IMemberListContext initialMemberListContext = initialContext as IMemberListContext;
            if (initialMemberListContext != null)
                nextWordField = initialMemberListContext.NextWord;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void CopyTo(SyntaxContext syntaxContext)
        {
            base.CopyTo(syntaxContext);
            // The cast requires a MemberListContext, which Clone supplies.
            MemberListContext context = (MemberListContext)syntaxContext;
            context.filterField = filterField;
            context.nextWordField = nextWordField;
            context.startQuoteField = startQuoteField;
            context.endQuoteField = endQuoteField;
            context.canAutoCommitField = canAutoCommitField;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Clone()
        {
            MemberListContext result = new MemberListContext();
            CopyTo(result);
            return result;
        }
    }
}
