/*
 * Identifier-collecting state for quick info. Once the caret is reached it stops resetting, and it
 * records the index of the collected token at the caret as the filter index.
 */
using System;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell.LanguageService;
using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
namespace G6
{
	internal class QuickInfoIdentifierState : ComplexIdentifierStateBase
	{
		public QuickInfoIdentifierState(SqlSyntaxSchema schema) : base(schema)
		{
			this.syntaxSchema = schema;
		}

		public int GetFilterIndex()
		{
			return this.filterIndex;
		}

		public override bool IsFilterExists
		{
			get
			{
				return this.filterIndex >= 0;
			}
		}

		protected override bool StartCheck(bool reset, IToken token, RelativePosition position)
		{
			if (base.ResetTokensCondition(reset, token))
			{
				// After the caret is reached, a reset condition ends collection instead of
				// discarding the tokens already gathered.
				if (this.caretReached)
				{
					return false;
				}
				base.ClearTokens();
			}
			if (position == RelativePosition.BeforeToken || position == RelativePosition.OnTokenStart)
			{
				this.caretReached = true;
			}
			return token.Type != Antlr.Runtime.Token.EOF;
		}

		protected override bool UpdateFilter(bool added, RelativePosition position)
		{
			// The non-short-circuit & makes base.UpdateFilter run even when nothing was added, and
			// this method always returns false.
			if ((base.UpdateFilter(added, position) || position == RelativePosition.OnTokenStart) & added)
			{
				this.filterIndex = base.Tokens.Count - 1;
				this.caretReached = true;
			}
			return false;
		}

		protected override bool CanAddToken(IToken token, RelativePosition position)
		{
			// Numbers are refused, but an asterisk is accepted even when the base check would
			// refuse it.
			return !TokenInfo.IsNumber(token.Type) && base.CanAddToken(token, position) || this.syntaxSchema.IsAsterisk(token);
		}

		private bool caretReached;

		private int filterIndex = -1;
	}
}
