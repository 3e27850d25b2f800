/*
 * Builds the member-list completion context for a dotted identifier. Every name part except the
 * last becomes a search criterion with its quotes cleared, and the last part becomes either the
 * filter text or one more criterion. When a filter exists, GetTextInRange trims the last token to
 * the caret, records which quotes were typed and sets Start and End to the filter's span. Clone
 * relies on the private constructor plus CopyTo, so any new field must also be copied there.
 */
using System;
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell.LanguageService;

namespace Devart.SytaTor.ZalbeLia
{
	internal class MemberListContext : SyntaxContext, IMemberListContext, ISmartTagContext
	{
		private string filter = string.Empty;
		private QuoteKind startQuoteKind;
		private QuoteKind endQuoteKind;
		private string nextWord;
		/// <summary>
		/// Cleared when the identifier was detected as a number; CanAutoCommit then needs a typed
		/// start quote or at least one criterion.
		/// </summary>
		private bool identifierMayBeNumber = true;

		private MemberListContext()
			: base(null, Point.Empty)
		{
		}

		public MemberListContext(
			ComplexIdentifierStateBase identifierState,
			Point position,
			IToken afterEnd, ISchemaObjectNameConverter nameConverter, bool cutToOffset)
			: base(new System.Collections.Generic.List<CriteriaInfo>(identifierState.Tokens.Count), position)
		{
            if (identifierState.Tokens.Count != 0)
                Construct(identifierState, nameConverter, position, cutToOffset);

            identifierMayBeNumber = !identifierState.IdentifierIsNumber;

            if (afterEnd != null)
				nextWord = ((ICodeToken) afterEnd).Text;
		}

		public override bool IsEmpty
		{
			// Empty only when the base has no criteria and no filter text was typed.
			get { return (base.IsEmpty && string.IsNullOrEmpty(filter)); }
		}

		public string Filter
		{
			get { return filter; }
		}

		public string NextWord
		{
			get { return nextWord; }
		}

		public bool IsStartQuoteTyped
		{
			get { return (startQuoteKind != QuoteKind.None); }
		}

		public bool IsEndQuoteTyped
		{
			get { return (endQuoteKind != QuoteKind.None); }
		}

		public QuoteKind StartQuote
		{
			get { return startQuoteKind; }
		}

		public QuoteKind EndQuote
		{
			get { return endQuoteKind; }
			set { endQuoteKind = value; }
		}

		public bool CanAutoCommit
		{
			get { return (identifierMayBeNumber || IsStartQuoteTyped || SearchCriteria.Count > 0); }
		}

        public int AllowedType
        {
            get { return 0; }
        }

		/// <summary>
		/// Cuts text between two line/column points measured from the start of text. When both lie
		/// on row 0, the columns are used directly as start and exclusive end, e.g. "abcdef" with
		/// (0,0) and (3,0) gives "abc". Otherwise the scan below includes the character at end. A
		/// point that is never reached falls back to the start or the end of the text.
		/// </summary>
		private static string GetTokenText(string text, Point start, Point end)
		{
			int fromIndex = -1, toIndex = -1;
			if (start.Y == 0 && end.Y == 0)
			{
				fromIndex = start.X;
				toIndex = end.X;
			}
			else
			{
				int lines = 0, cols = 0;
				for (int i = 0; i < text.Length; i++)
				{
					// Only '\n' ends a line; a '\r' before it is counted as an ordinary column.
					if (text[i] == '\n')
					{
						lines++;
						cols = 0;
					}
					else
					{
						if (lines == start.Y && cols == start.X)
							fromIndex = i;
						else
							if (lines == end.Y && cols == end.X)
								toIndex = i + 1;
					}

					if (fromIndex >= 0 && toIndex >= 0)
						break;

					cols++;
				}

				if (fromIndex < 0)
					fromIndex = 0;
				if (toIndex < 0)
					toIndex = text.Length;
			}

			return text.Substring(fromIndex, toIndex - fromIndex);
		}

        private string GetTextInRange(IToken token, ISchemaObjectNameConverter nameConverter, Point position, out Point textEnd, bool cutToOffset)
        {
			textEnd = token.End;
			string tokenText = ((ICodeToken) token).Text;
			// The text is cut only when the caret lies before the token end. The cut column is
			// relative to the token start on its first line and absolute on later lines.
			if (cutToOffset && (PointComparer.ComparePoints(position, textEnd) < 0))
            {
                int startIndex = position.Y == token.Start.Y
                    ? position.X - token.Start.X
                    : position.X;
				tokenText = GetTokenText(tokenText, new Point(0, 0), new Point(startIndex, position.Y - token.Start.Y));
            }

			if (string.IsNullOrEmpty(tokenText))
				return tokenText;

			// Fills startQuoteKind and endQuoteKind, which IsStartQuoteTyped below and the quote
			// properties read.
			nameConverter.IsQuoted(tokenText, out startQuoteKind, out endQuoteKind);

			string result = nameConverter.ClearQuotes(tokenText);

			// Reached when ClearQuotes left the length unchanged although a start quote was
			// reported. For a single-line token on the caret line, e.g. text "[abc" starting at
			// column 10 with the caret at column 13, the result is Substring(1, 13 - 11) = "ab"
			// and the end moves to the caret. Otherwise only the first character is dropped.
			if (result.Length == tokenText.Length && IsStartQuoteTyped)
            {
                if (token.Start.Y == token.End.Y && (token.Start.Y == Position.Y))
                {
                    result = Position.X > token.Start.X
                        ? tokenText.Substring(1, Position.X - (token.Start.X + 1))
                        : string.Empty;
                    textEnd = Position;
                }
                else
                {
                    result = tokenText.Remove(0, 1);
                }
            }

			// For a multi-line token, only the part before the first "\r\n" is kept.
			if (token.Start.Y != token.End.Y)
                result = result.Split(new [] {"\r\n"}, StringSplitOptions.None)[0];

			return result;
		}

		private void Construct(
			ComplexIdentifierStateBase identifierState,
			ISchemaObjectNameConverter nameConverter, Point position,
			bool cutToOffset)
		{
			var tokens = identifierState.Tokens;
			var lastToken = identifierState.LastToken;
			// Every token except the last becomes a criterion, keeping its Item2 value.
			for (int i = 0; i < tokens.Count - 1; i++)
				SearchCriteria.Add(new CriteriaInfo(nameConverter.ClearQuotes(((ICodeToken) tokens[i].Item1).Text), tokens[i].Item2));

			if (identifierState.IsFilterExists)
			{
                Point filterEnd;
                filter = GetTextInRange(lastToken, nameConverter, position, out filterEnd, cutToOffset);
                // The context span runs from the last token's start to the end reported by
                // GetTextInRange, which may be the caret.
                DisplayStart = Start = lastToken.Start;
				End = filterEnd;
            }
			else
			{
				SearchCriteria.Add(new CriteriaInfo(nameConverter.ClearQuotes(((ICodeToken) lastToken).Text), tokens[tokens.Count - 1].Item2));
			}
		}

		public override void StoreInitialData(ISyntaxContext initialContext)
		{
			base.StoreInitialData(initialContext);
			// Only NextWord is taken over, and only from another member-list context.
			var context = initialContext as IMemberListContext;
			if (context != null)
				nextWord = context.NextWord;
		}

		protected override void CopyTo(SyntaxContext syntaxContext)
		{
			base.CopyTo(syntaxContext);
			var copiedContext = (MemberListContext) syntaxContext;

			copiedContext.filter = filter;
			copiedContext.nextWord = nextWord;
			copiedContext.startQuoteKind = startQuoteKind;
			copiedContext.endQuoteKind = endQuoteKind;
			copiedContext.identifierMayBeNumber = identifierMayBeNumber;
		}

		public override object Clone()
		{
			MemberListContext context = new MemberListContext();
			CopyTo(context);
			return context;
		}
	}
}
