/*
 * Builds the quick-info context from the parts of a dotted identifier. It records which part holds
 * the caret filter and chooses the prompt kind when the name ends in an asterisk.
 */
using System;
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Refactor;
using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
namespace G6
{
	internal class IdentifierQuickInfoContext : SyntaxContext, IQuickInfoContext, ISyntaxContext, ICloneable
	{
		public IdentifierQuickInfoContext(QuickInfoIdentifierState state, SqlSyntaxSchema schema, ISchemaObjectNameConverter converter, Point position) : base(null, position)
		{
			this.Initialize(state, schema, converter);
		}

		private void Initialize(QuickInfoIdentifierState state, SqlSyntaxSchema schema, ISchemaObjectNameConverter converter)
		{
			if (!state.IsFilterExists)
			{
				return;
			}
			System.Collections.Generic.IList<IToken> tokens = state.Tokens;
			IToken token = tokens[state.GetFilterIndex()];
			IToken token2 = tokens[tokens.Count - 1];
			this.promptType = QuickInfoPromptType.Item;
			// A trailing asterisk is removed from the token list; if the asterisk was the filter
			// part the prompt is Schema, otherwise it is Item while parts remain and None when
			// none do.
			if (schema.IsAsterisk(token2))
			{
				tokens.Remove(token2);
				this.promptType = ((token == token2) ? QuickInfoPromptType.Schema : ((tokens.Count > 0) ? QuickInfoPromptType.Item : QuickInfoPromptType.None));
			}
			base.DisplayStart = (base.Start = token.Start);
			base.End = token.End;
			this.activeNamePartIndex = state.GetFilterIndex();
			foreach (IToken token3 in tokens)
			{
				string text = converter.ClearQuotes(token3.Text);
				// Tokens coded 6 lose their last character after their quotes are cleared. For
				// example, parts x, y, * with the filter on the asterisk give prompt Schema,
				// criteria x, y and index 2.
				if (token3.TokenInfo == 6)
				{
					text = text.Substring(0, text.Length - 1);
				}
				base.SearchCriteria.Add(text);
			}
		}

		public int ActiveNamePartIndex
		{
			get
			{
				return this.activeNamePartIndex;
			}
		}

		public QuickInfoPromptType Type
		{
			get
			{
				return this.promptType;
			}
		}

		private int activeNamePartIndex;

		private QuickInfoPromptType promptType;
	}
}
