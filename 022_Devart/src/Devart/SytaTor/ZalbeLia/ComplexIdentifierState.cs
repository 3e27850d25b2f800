/*
 * Collects the dotted identifier that ends at the caret, and can accept an asterisk as its last
 * part. It stops collecting when the caret is before a token, at a token's start, or at end of
 * input.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia.Core;

namespace Devart.SytaTor.ZalbeLia
{
	public class ComplexIdentifierState : ComplexIdentifierStateBase
	{
		private bool asteriskAllowed;

		public ComplexIdentifierState(SqlSyntaxSchema syntaxSchema)
			: this(syntaxSchema, false)
		{
		}

		public ComplexIdentifierState(SqlSyntaxSchema syntaxSchema, bool asteriskAllowed)
			: base(syntaxSchema)
		{
			this.asteriskAllowed = asteriskAllowed;
		}

		/// <summary>
		/// Parts are discarded on a reset. When the caret is reached, they survive only if the
		/// previous token was a dot, so "a." followed by the caret keeps "a" and its placeholder.
		/// </summary>
		protected override bool StartCheck(bool isMemberAccess, IToken currentToken, RelativePosition currentPlace)
		{
			if (this.ResetTokensCondition(isMemberAccess, currentToken))
			{
				this.Tokens.Clear();
			}
			if (currentPlace == RelativePosition.BeforeToken || currentPlace == RelativePosition.OnTokenStart || currentToken.IsEof)
			{
				if (this.lastMemberAccess == 0)
				{
					this.Tokens.Clear();
				}
				return false;
			}
			return true;
		}

		protected override bool CanAddToken(IToken token, RelativePosition tokenPosition)
		{
			// An asterisk counts only when it is enabled and the caret is at the asterisk's end.
			// Any other token refused by the base check falls back to the schema's signifier test
			// with 27.
			if (!base.CanAddToken(token, tokenPosition) && (!this.asteriskAllowed || tokenPosition != RelativePosition.OnTokenEnd || !this.syntaxSchema.IsAsterisk(token)))
			{
				return this.syntaxSchema.GetIsSignifier(token.Text, 27);
			}
			return true;
		}
	}
}
