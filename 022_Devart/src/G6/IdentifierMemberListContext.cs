/*
 * Builds the member-list context for a dotted identifier at the caret. Every part except the last
 * becomes a search criterion with its quotes removed, and the last part becomes either the typed
 * filter or one more criterion. The context also keeps the token after the caret, the quotes the
 * filter was typed with, and whether the list may commit on its own. CopyTo and Clone carry all of
 * this state to copies.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Refactor;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using ComplexIdentifierStateBase = Devart.SytaTor.ZalbeLia.ComplexIdentifierStateBase;
namespace G6
{
	internal class IdentifierMemberListContext : SyntaxContext, IMemberListContext, ISyntaxContext, ICloneable
	{
		private IdentifierMemberListContext() : base(null, Point.Empty)
		{
		}

		/// <summary>
		/// The criteria list is presized to the token count, which is the most entries Initialize
		/// can add.
		/// </summary>
		public IdentifierMemberListContext(ComplexIdentifierStateBase state, Point position, IToken nextToken, ISchemaObjectNameConverter converter) : base(new List<string>(state.Tokens.Count), position)
		{
			// With no tokens, Initialize is skipped and the filter keeps its empty default.
			if (state.Tokens.Count != 0)
			{
				this.Initialize(state, converter);
			}
			this.canAutoCommit = !state.Kyw();
			if (nextToken != null)
			{
				this.nextWord = nextToken.Text;
			}
		}

		public override bool IsEmpty
		{
			get
			{
				return base.IsEmpty && string.IsNullOrEmpty(this.filter);
			}
		}

		public string Filter
		{
			get
			{
				return this.filter;
			}
		}

		public string NextWord
		{
			get
			{
				return this.nextWord;
			}
		}

		public bool IsStartQuoteTyped
		{
			get
			{
				return this.startQuote != QuoteKind.NONE;
			}
		}

		public bool IsEndQuoteTyped
		{
			get
			{
				return this.endQuote != QuoteKind.NONE;
			}
		}

		public QuoteKind StartQuote
		{
			get
			{
				return this.startQuote;
			}
		}

		public QuoteKind EndQuote
		{
			get
			{
				return this.endQuote;
			}
			set
			{
				this.endQuote = value;
			}
		}

		public bool CanAutoCommit
		{
			get
			{
				// Returns true when the state did not report Kyw, when a start quote was typed, or
				// when any qualifier part exists.
				return this.canAutoCommit || this.IsStartQuoteTyped || base.SearchCriteria.Count > 0;
			}
		}

		private string ParseFilter(string value, ISchemaObjectNameConverter converter)
		{
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}
			converter.IsQuoted(value, out this.startQuote, out this.endQuote);
			string text = converter.ClearQuotes(value);
			// If ClearQuotes removed nothing but a start quote was detected, the first character
			// is dropped by hand, so a 4-character value yields its last 3 characters.
			if (text.Length == value.Length && this.IsStartQuoteTyped)
			{
				text = value.Remove(0, 1);
			}
			return text;
		}

		private void Initialize(ComplexIdentifierStateBase state, ISchemaObjectNameConverter converter)
		{
			IList<IToken> tokens = state.Tokens;
			IToken token = tokens[tokens.Count - 1];
			for (int i = 0; i < tokens.Count - 1; i++)
			{
				base.SearchCriteria.Add(converter.ClearQuotes(tokens[i].Text));
			}
			// For example, parts a, b, c with a filter give criteria a, b and filter c, with the
			// context span set to c; without a filter the criteria are a, b, c.
			if (state.IsFilterExists)
			{
				this.filter = this.ParseFilter(token.Text, converter);
				base.DisplayStart = (base.Start = token.Start);
				base.End = token.End;
				return;
			}
			base.SearchCriteria.Add(converter.ClearQuotes(token.Text));
		}

		public override void StoreInitialData(ISyntaxContext context)
		{
			base.StoreInitialData(context);
			IMemberListContext memberListContext = context as IMemberListContext;
			if (memberListContext != null)
			{
				this.nextWord = memberListContext.NextWord;
			}
		}

		protected override void CopyTo(SyntaxContext target)
		{
			base.CopyTo(target);
			IdentifierMemberListContext context = (IdentifierMemberListContext)target;
			context.filter = this.filter;
			context.nextWord = this.nextWord;
			context.startQuote = this.startQuote;
			context.endQuote = this.endQuote;
			context.canAutoCommit = this.canAutoCommit;
		}

		/// <summary>
		/// The private constructor leaves every field at its default, and CopyTo then fills in both
		/// the base fields and this class's own fields.
		/// </summary>
		public override object Clone()
		{
			IdentifierMemberListContext context = new IdentifierMemberListContext();
			this.CopyTo(context);
			return context;
		}

		private QuoteKind startQuote;

		private QuoteKind endQuote;

		private string nextWord;

		private string filter = string.Empty;

		private bool canAutoCommit = true;
	}
}
