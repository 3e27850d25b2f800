/*
 * Builds a member-list context for a dotted identifier under the caret. Every name part except the
 * last becomes a search criterion. The last part becomes either the filter being typed, with its
 * quotes and span worked out, or one more criterion. It also records the following word and
 * whether typing may auto-commit.
 */
using Devart.Shell;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.Core.Analysis
{
	internal class ObjectRelativeContext : SyntaxContext, IMemberListContext, ISyntaxContext, ISmartTagContext
	{
		private string                  nextWord;

		private bool                    isStartQuoteTyped;

		private QuoteKind               startQuote;

		private QuoteKind               endQuote;

		private string                  filter                    = string.Empty;

		private readonly bool           allowsAutoCommit          = true;

		/// <summary>
		/// The criteria list is sized to the token count. An empty token list adds no criteria and
		/// sets no filter.
		/// </summary>
		public                          ObjectRelativeContext(ComplexIdentifierStateBase state, Point position, IToken nextToken, ISchemaObjectNameConverter nameConverter) : base(new List<CriteriaInfo>(state.Tokens.Count), position)
		{
			if (state.Tokens.Count != 0)
			{
				this.FillCriteria(state, nameConverter, position);
			}
			// An identifier that ends with a separator blocks auto-commit, unless a start quote
			// was typed or criteria exist.
			this.allowsAutoCommit  = !state.EndsWithSeparator();
			if (nextToken != null)
			{
				this.NextWord  = nextToken.Text;
			}
		}

		public string                   Filter
		{
			get
			{
				return this.filter;
			}
			private set
			{
				this.filter  = value;
			}
		}

		public string                   NextWord
		{
			get
			{
				return this.nextWord;
			}
			private set
			{
				this.nextWord  = value;
			}
		}

		public bool                     IsStartQuoteTyped
		{
			get
			{
				return this.isStartQuoteTyped;
			}
			private set
			{
				this.isStartQuoteTyped  = value;
			}
		}

		/// <summary>
		/// True only when a closing quote was found and it is the same kind as the opening one.
		/// </summary>
		public bool                     IsEndQuoteTyped => this.endQuote != QuoteKind.None && this.startQuote == this.endQuote;

		public QuoteKind                StartQuote => this.startQuote;

		public QuoteKind                EndQuote => this.endQuote;

		public bool                     CanAutoCommit
		{
			get
			{
				return this.allowsAutoCommit || this.IsStartQuoteTyped || this.SearchCriteria.Count > 0;
			}
		}

		public int                      AllowedType
		{
			get
			{
				// Always 0 for this context.
				return 0;
			}
		}

		private string                  GetFilter(IToken token, ISchemaObjectNameConverter nameConverter, Point position, out Point end)
		{
			end = token.End;
			// The filter is empty for a zero-width token or one on another line than the caret; in
			// that case the quote fields are not updated.
			if (token.Start.Equals(token.End) || position.Y != token.Start.Y)
			{
				return string.Empty;
			}
			nameConverter.IsQuoted(token.Text, out startQuote, out endQuote);
			this.IsStartQuoteTyped  = (startQuote != 0);
			// An unclosed quote, where the start quote is set and the end quote differs, loses
			// only its first character; otherwise all quotes are cleared.
			string text  = this.IsStartQuoteTyped && endQuote != startQuote ? token.Text.Substring(1) : nameConverter.ClearQuotes(token.Text);
			// An unquoted token, or a caret at the token's end, keeps the whole text.
			if (!this.IsStartQuoteTyped || token.End.Equals(position))
			{
				return text;
			}
			return this.TrimQuotedFilter(token, position, text, out end);
		}

		private string                  TrimQuotedFilter(IToken token, Point position, string text, out Point end)
		{
			// Example: a token at X=10 with text "[ab cd", an unclosed bracket and the caret at
			// X=12. The text becomes "ab cd" and FindWordEnd returns 2, so the filter is "ab " and
			// end X is 10+3+1=14, the extra 1 counting the quote.
			int num  = ObjectRelativeContext.FindWordEnd(token, text, position);
			// int.MinValue means no word end was found, so the filter keeps its full text and the
			// end stays at the token's end.
			if (num != -2147483648)
			{
				text  = text.Substring(0, num + 1);
				int num2  = token.Start.X + text.Length + (this.IsStartQuoteTyped ? 1 : 0);
				end  = new Point(num2, token.Start.Y);
			}
			else
			{
				end  = token.End;
			}
			return text;
		}

		private static int              FindWordEnd(IToken token, string text, Point position)
		{
			char[] array  = new char[]
			{
				' ',
				'.',
				'\t'
			};
			// The token's first character, its opening quote, is used to detect the start of a new
			// quoted name.
			char c2  = token.Text[0];
			int num  = int.MinValue;
			// The scan starts at the caret's offset inside the text, which is one less than its
			// offset in the token because the quote was removed.
			for (int i  = System.Math.Max(0, position.X - token.Start.X - 1); i < text.Length; i++)
			{
				char c3  = text[i];
				// On the first space, dot or tab, an incomplete token ends right there; for a
				// complete token the index is remembered and the scan goes on.
				if (num == int.MinValue && array.Contains(c3))
				{
					if (!token.IsComplete)
					{
						return i;
					}
					num  = i;
				}
				else
				{
					// An opening-quote character right after a separator starts another name, so
					// the word ends before that separator.
					if (c3 == c2 && i > 0 && array.Contains(text[i - 1]))
					{
						return i - 1;
					}
					else if (c3 == '\r' || c3 == '\n')
					{
						// A line break ends the scan at the remembered separator if there is one,
						// otherwise at the character before the break.
						if (num != int.MinValue)
						{
							return num;
						}
						return i - 1;
					}
				}
			}
			// Returns the remembered separator index, or int.MinValue if none was found.
			return num;
		}

		private void                    FillCriteria(ComplexIdentifierStateBase state, ISchemaObjectNameConverter nameConverter, Point position)
		{
			IReadOnlyList<Tuple<IToken, MemberModifier>> tokens  = state.Tokens;
			IToken lastToken  = state.LastToken;
			// Every part but the last becomes a criterion with its quotes cleared.
			for (int i  = 0; i < tokens.Count - 1; i++)
			{
				this.SearchCriteria.Add(new CriteriaInfo(nameConverter.ClearQuotes(tokens[i].Item1.Text), tokens[i].Item2, null));
			}
			// With a filter, the last token sets the filter and the span; without one, it becomes
			// the final criterion.
			if (state.IsFilterExists)
			{
				Point point;
				this.Filter                    = this.GetFilter(lastToken, nameConverter, position, out point);
				this.DisplayStart              = (this.Start = lastToken.Start);
				this.End                       = point;
				return;
			}
			this.SearchCriteria.Add(new CriteriaInfo(nameConverter.ClearQuotes(lastToken.Text), tokens[tokens.Count - 1].Item2, null));
		}

		public override void            StoreInitialData(ISyntaxContext context)
		{
			base.StoreInitialData(context);
			IMemberListContext memberListContext  = context as IMemberListContext;
			if (memberListContext != null)
			{
				// The next word from the earlier member-list context replaces the one taken from
				// the next token.
				this.NextWord  = memberListContext.NextWord;
			}
		}
	}
}
