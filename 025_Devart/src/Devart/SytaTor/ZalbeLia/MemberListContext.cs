/*
 * Builds a member-list context from an identifier state. Every part except the last becomes a
 * search criterion with the accessor that follows it. The last part becomes either the filter
 * typed so far or one more criterion. As the filter, it has its quotes stripped, may be cut at the
 * caret, and the context span moves to cover just that word. The context also records which quotes
 * were typed, the word after the identifier, and whether auto-commit is allowed, and Clone copies
 * all of these through CopyTo.
 */
using System;
using System.Drawing;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell.LanguageService;

namespace Devart.SytaTor.ZalbeLia
{
	internal class MemberListContext : SyntaxContext, IMemberListContext, ISmartTagContext
	{
		/// <summary>
		/// Used only by Clone; the fields are then filled by CopyTo.
		/// </summary>
		private MemberListContext()
			: base(null, Point.Empty)
		{
		}
		private QuoteKind startQuote;
		private QuoteKind endQuote;
		private string filter = string.Empty;
		private string nextWord;
		private bool canCommit = true;

		public MemberListContext(ComplexIdentifierStateBase identifierState, Point position, IToken afterEnd, ISchemaObjectNameConverter nameConverter, bool cutToOffset)
			:base(new System.Collections.Generic.List<CriteriaInfo>(identifierState.Tokens.Count), position)
		{
			if (identifierState.Tokens.Count != 0)
				InitContext(identifierState, nameConverter, position, cutToOffset);

			// A lone number turns auto-commit off, unless a start quote was typed or there are
			// search criteria, as CanAutoCommit shows.
			canCommit = !identifierState.IdentifierIsNumber;
			if (afterEnd != null)
				nextWord = afterEnd.Text;
		}

		public override bool IsEmpty
		{
			// Empty only when there are no criteria and no filter text.
			get { return base.IsEmpty && string.IsNullOrEmpty(filter); }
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
			get { return startQuote != QuoteKind.None; }
		}

		public bool IsEndQuoteTyped
		{
			get { return endQuote != QuoteKind.None; }
		}

		public QuoteKind StartQuote
		{
			get { return startQuote; }
		}

		public QuoteKind EndQuote
		{
			get { return endQuote; }
			set { endQuote = value; }
		}

		public bool CanAutoCommit
		{
			get { return canCommit || IsStartQuoteTyped || SearchCriteria.Count > 0; }
		}

		public int AllowedType
		{
			get { return 0; }
		}

		private static string Substring(string text, Point start, Point end)
		{
			int startIndex = -1, endIndex = -1;
			if (start.Y == 0 && end.Y == 0)
			{
				startIndex = start.X;
				endIndex = end.X;
			}
			else
			{
				int startY = 0;
				int startX = 0;
				for (int i = 0; i < text.Length; ++i)
				{
					if (text[i] == '\n')
					{
						++startY;
						startX = 0;
					}
					else if (startY == start.Y && startX == start.X)
						startIndex = i;
					else if (startY == end.Y && startX == end.X)
						endIndex = i + 1;

					if (startIndex >= 0 && endIndex >= 0)
						break;

					++startX;
				}

				if (startIndex < 0)
					startIndex = 0;

				if (endIndex < 0)
					endIndex = text.Length;
			}

			return text.Substring(startIndex, endIndex - startIndex);
		}

		private string ClearFilter(IToken token, ISchemaObjectNameConverter nameConverter, Point position, out Point endPosition, bool cutToOffset)
		{
			endPosition = token.End;
			string result = token.Text;

			// Cuts the token at the caret. For example, a token "Customers" starting at (10,2)
			// with the caret at (13,2) gives x = 3 and the filter "Cus".
			if (cutToOffset && PointComparer.ComparePoints(position, endPosition) < 0)
			{
				int x = position.Y == token.Start.Y ? position.X - token.Start.X : position.X;
				result = Substring(result, new Point(0, 0), new Point(x, position.Y - token.Start.Y));
			}

			if (string.IsNullOrEmpty(result))
				return result;

			nameConverter.IsQuoted(result, out startQuote, out endQuote);
			var cleared = nameConverter.ClearQuotes(result);
			// If ClearQuotes removed nothing but a start quote was typed, the quote is unclosed
			// and is stripped by hand. For a single-line token on the caret line, only the text up
			// to the caret is kept: "[Cus" at column 10 with the caret at column 13 gives "Cu",
			// and the span then ends at the caret.
			if (cleared.Length == result.Length && IsStartQuoteTyped)
			{
				if ((token.Start.Y == token.End.Y) && token.Start.Y == Position.Y)
				{
					cleared = Position.X > token.Start.X ? result.Substring(1, Position.X - (token.Start.X + 1)) : string.Empty;
					endPosition = Position;
				}
				else
					cleared = result.Remove(0, 1);

			}

			// A multi-line token keeps only its first line, split at CRLF.
			if(token.Start.Y != token.End.Y)
				cleared = cleared.Split(new string[]{"\r\n"}, StringSplitOptions.None)[0];

			return cleared;
		}

		private void InitContext(ComplexIdentifierStateBase identifierState, ISchemaObjectNameConverter nameConverter, Point position, bool cutToOffset)
		{
			var tokens = identifierState.Tokens;
			var lastToken = identifierState.LastToken;
			for (int i = 0; i < tokens.Count - 1; ++i)
			{
				SearchCriteria.Add(new CriteriaInfo(nameConverter.ClearQuotes(tokens[i].Item1.Text), tokens[i].Item2));
			}

			// As the filter, the last part sets the context span from its own start to the end
			// computed by ClearFilter.
			if (identifierState.IsFilterExists)
			{
				Point endPosition;
				filter = ClearFilter(lastToken, nameConverter, position, out endPosition, cutToOffset);
				Start = lastToken.Start;
				DisplayStart = Start;
				End = endPosition;
				return;
			}
			// Without a filter, the last part is a finished name part and becomes the final
			// criterion.
			SearchCriteria.Add(new CriteriaInfo(nameConverter.ClearQuotes(lastToken.Text), tokens[tokens.Count - 1].Item2));
		}

		public override void StoreInitialData(ISyntaxContext initialContext)
		{
			// Keeps the next word taken from the initial context, when it is a member-list
			// context.
			base.StoreInitialData(initialContext);
			var memberListContext = initialContext as IMemberListContext;
			if (memberListContext != null)
				nextWord = memberListContext.NextWord;
		}

		protected override void CopyTo(SyntaxContext syntaxContext)
		{
			base.CopyTo(syntaxContext);
			var memberListContext = (MemberListContext) syntaxContext;
			memberListContext.filter = filter;
			memberListContext.nextWord = nextWord;
			memberListContext.startQuote = startQuote;
			memberListContext.endQuote = endQuote;
			memberListContext.canCommit = canCommit;
		}

		public override object Clone()
		{
			var result = new MemberListContext();
			CopyTo(result);
			return result;
		}
	}
}
