/*
 * Builds the member-list syntax context from a complex-identifier state: each name part before the
 * last becomes a search criterion, and the last part becomes either the typed filter or one more
 * criterion. It also records the quote kinds found in the typed text, the commit token's text as
 * NextWord, and whether auto-commit is allowed. Clone copies these fields into a fresh instance
 * through CopyTo.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.LanguageService;
using Devart.Shell.LanguageService;

namespace FoDi
{
	internal class MemberListContext : SyntaxContext, IMemberListContext
	{
		private const int IdentifierToken = 15;

		private string m_filter = String.Empty;
		QuoteKind m_startQuoteKind;
		QuoteKind m_endQuoteKind;
		string m_nextWord;
		bool m_canAutoCommit = true;

		/// <summary>
		/// Used by Clone, which fills the fields afterwards through CopyTo.
		/// </summary>
		private MemberListContext()
			: base(null, new Point())
		{}

		public MemberListContext(ComplexIdentifierStateBase state, Point caret, IToken commit,
			ISchemaObjectNameConverter converter, bool isLightEditor)
			: base(new List<CriteriaInfo>(state.Tokens.Count), caret)
		{
			// With no tokens, both the criteria and the filter stay empty.
			if (state.Tokens.Count != 0)
				Initialize(state, converter, caret, isLightEditor);

			// A macro at the start disables auto-commit here, but CanAutoCommit still allows it
			// once a start quote is typed or criteria exist.
			m_canAutoCommit = !state.IsMacroAtStart;

			if (commit != null)
				m_nextWord = ((ICodeToken)commit).Text;
		}

		#region Properties
		public override bool IsEmpty
		{
			// Empty only when the base has nothing and no filter text was typed.
			get { return base.IsEmpty && String.IsNullOrEmpty(m_filter); }
		}
		
		public string Filter { get { return m_filter; } }
		
		public string NextWord { get { return m_nextWord; } }
		
		public bool IsStartQuoteTyped { get { return m_startQuoteKind != default(QuoteKind); } }
		
		public bool IsEndQuoteTyped { get { return m_endQuoteKind != default(QuoteKind); } }

        public QuoteKind StartQuote { get { return m_startQuoteKind; } }

		public QuoteKind EndQuote {
			get { return m_endQuoteKind; }
			set { m_endQuoteKind = value; }
		}

		public bool CanAutoCommit { get { return m_canAutoCommit || this.IsStartQuoteTyped || this.SearchCriteria.Count > 0; } }
		
		public int AllowedType { get { return 0; } }
		#endregion

		private static string GetSubstring(string text, Point start, Point end)
		{
			int index = -1;
			int endIndex = -1;
			if (start.Y == 0 && end.Y == 0)
			{
				index = start.X;
				endIndex = end.X;
			}
			else
			{
				int line = 0, charNumber = 0;
				for (int i = 0; i < text.Length; i++)
				{
					if (text[i] == '\n')
					{
						line++;
						charNumber = 0;
					}
					else if (line == start.Y && charNumber == start.X)
						index = i;
					else if (line == end.Y && charNumber == end.X)
						endIndex = i + 1;

					if (index >= 0 && endIndex >= 0)
						break;

					charNumber++;
				}
				if (index < 0)
					index = 0;
				if (endIndex < 0)
					endIndex = text.Length;
			}

			return text.Substring(index, endIndex - index);
		}

		string GetTypedText(IToken token, ISchemaObjectNameConverter converter, Point caret, out Point start, bool isLightEditor)
		{
			start = token.End;
            string retVal = ((ICodeToken)token).Text;
            // In the light editor a caret inside the token limits the text to what precedes the
            // caret. Example: a token at column 10 with text [abcd and the caret at column 13 on
            // the same line gives length 3 and text [ab.
            if(isLightEditor && PointComparer.ComparePoints(caret, start) < 0)
            {
                int length = (caret.Y == token.Start.Y) ? caret.X - token.Start.X : caret.X;
                retVal = GetSubstring(((ICodeToken)token).Text, new Point(0, 0), new Point(length, caret.Y - token.Start.Y));
            }
			
			string filter;
			if (String.IsNullOrEmpty(retVal))
				return retVal;
			
			// Sets both quote kinds from the raw text, so IsStartQuoteTyped and IsEndQuoteTyped
			// reflect this token.
			converter.IsQuoted(retVal, out m_startQuoteKind, out m_endQuoteKind);
			
			filter = converter.ClearQuotes(retVal);
			// Same length means ClearQuotes removed nothing although a start quote was detected,
			// so the opening character is cut off here instead.
			if (filter.Length == retVal.Length && this.IsStartQuoteTyped)
			{
                if (((token.Start.Y == token.End.Y) && (token.Start.Y == this.Position.Y))
                    ||
                    (((Devart.SytaTor.LanguageService.TokenInfo.IsString(((ICodeToken)token).Type)) || (((ICodeToken)token).Type == IdentifierToken))
                        && (token.Start.Y != token.End.Y)))
                {
                    // Takes the text between the opening character and the caret, and the span end
                    // moves to the caret. Example: a token at column 4 with text [abc and
                    // Position.X 7 gives Substring(1, 2), which is ab.
                    filter = (this.Position.X > token.Start.X) ?
                        retVal.Substring(1, this.Position.X - token.Start.X - 1) : String.Empty;
                    start = this.Position;                  
                }
                else
                {
                    filter = retVal.Remove(0, 1);
                }
			}

			// For a token spanning lines only the part before the first CRLF is kept.
			if (token.Start.Y != token.End.Y)
				filter = filter.Split(new string[] { "\r\n" }, StringSplitOptions.None)[0];

			return filter;
		}

		private void Initialize(ComplexIdentifierStateBase state,
			ISchemaObjectNameConverter converter, Point position, bool isLightEditor)
		{
			var tokens = state.Tokens;
			var commitToken = state.LastToken;
            
            // Each token except the last becomes a criterion with quotes removed and its own
            // modifier.
            for (int i = 0; i < tokens.Count - 1; i++)
                base.SearchCriteria.Add(new CriteriaInfo(converter.ClearQuotes(((ICodeToken)tokens[i].Item1).Text), tokens[i].Item2));
			
			if (state.IsFilterExists)
			{
				Point end;
				// The last token's typed text becomes the filter; the span starts at that token
				// and ends where GetTypedText reports.
				m_filter = GetTypedText(commitToken, converter, position, out end, isLightEditor);
				DisplayStart = Start = commitToken.Start;
				End = end;
			}
			else
			{
                // Without a filter the last part is a criterion too; its text comes from
                // state.LastToken while the modifier comes from the final tuple.
                SearchCriteria.Add(new CriteriaInfo(converter.ClearQuotes(((ICodeToken)commitToken).Text), tokens[tokens.Count - 1].Item2));
			}
		}

		public override void StoreInitialData(ISyntaxContext context)
		{
			base.StoreInitialData(context);

			IMemberListContext memberListContext = context as IMemberListContext;
			// NextWord is copied only from member-list contexts; other context types leave it
			// unchanged.
			if (memberListContext != null)
				m_nextWord = memberListContext.NextWord;
		}

		protected override void CopyTo(SyntaxContext newContext)
		{
			base.CopyTo(newContext);

			MemberListContext memberListContext = (MemberListContext)newContext;
            memberListContext.m_filter = m_filter;
			memberListContext.m_nextWord = m_nextWord;
			memberListContext.m_startQuoteKind = m_startQuoteKind;
			memberListContext.m_endQuoteKind = m_endQuoteKind;
			memberListContext.m_canAutoCommit = m_canAutoCommit;
		}

		public override object Clone()
		{
			MemberListContext context = new MemberListContext();
			CopyTo(context);
			return context;
		}
	}
}
