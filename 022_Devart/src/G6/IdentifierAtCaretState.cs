/*
 * Context-detector state that captures the identifier-like token at the caret, keeping its text
 * and whether it was quoted. Update receives tokens with their position relative to the caret.
 * Near the caret it accepts identifiers, quoted identifiers and unreserved keywords, and it drops
 * the last character from tokens coded 6.
 */
using System;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell.LanguageService;
using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
namespace G6
{
	internal class IdentifierAtCaretState : IContextDetectorState
	{
		public IdentifierAtCaretState(ISyntaxSchema schema)
		{
			this.syntaxSchema = (SqlSyntaxSchema)schema;
		}

		public IToken GetToken()
		{
			return this.token;
		}

		public string Text
		{
			get
			{
				return this.text;
			}
		}

		public bool IsQuoted
		{
			get
			{
				return this.isQuoted;
			}
		}

		public bool Update(IToken token, RelativePosition position)
		{
			bool result;
			if (this.IsNearCaret(position))
			{
				if (this.IsIdentifierToken(token.TokenInfo, out this.isQuoted) || this.IsUnreservedKeyword(token, this.syntaxSchema))
				{
					this.token = token;
					this.text = token.Text;
					result = false;
				}
				else
				{
					if (token.TokenInfo == 6)
					{
						this.token = token;
						this.text = token.Text.Substring(0, token.Text.Length - 1);
						return false;
					}
					result = true;
				}
			}
			else
			{
				// Tokens away from the caret return true, except those positioned Before, which
				// return false.
				result = (position != RelativePosition.Before);
			}
			return result;
		}

		public void UpdateOnWhitespace(IToken token, RelativePosition position)
		{
		}

		private bool IsNearCaret(RelativePosition position)
		{
			return position == RelativePosition.Previous || position == RelativePosition.Current || position == RelativePosition.Next;
		}

		private bool IsIdentifierToken(int tokenInfo, out bool quoted)
		{
			quoted = false;
			// The assignment to quoted runs only when tokenInfo is not 1, so quoted ends up true
			// only for 14; for 36 the assignment runs and leaves it false.
			return tokenInfo == 1 || (quoted = (tokenInfo == 14)) || tokenInfo == 36 || tokenInfo == 20 || tokenInfo == 12 || tokenInfo == 35 || tokenInfo == 23;
		}

		private bool IsUnreservedKeyword(IToken token, ISyntaxSchema schema)
		{
			return token.TokenInfo == 7 && !((SqlSyntaxSchema)schema).IsReserved(token.Type);
		}

		private SqlSyntaxSchema syntaxSchema;

		private IToken token;

		private string text;

		private bool isQuoted;
	}
}
