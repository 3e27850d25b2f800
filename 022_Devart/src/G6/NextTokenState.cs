/*
 * Records the last token at the Next position whose code is 1, 14 or 7, the codes
 * IdentifierAtCaretState treats as identifier, quoted identifier and keyword. Update returns true
 * only for tokens at the After position.
 */
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
namespace G6
{
	internal class NextTokenState : IContextDetectorState
	{
		public IToken GetNextToken()
		{
			return this.nextToken;
		}

		public bool Update(IToken token, RelativePosition position)
		{
			if (position == RelativePosition.Next && this.IsSignificantToken(token.TokenInfo))
			{
				this.nextToken = token;
			}
			return position == RelativePosition.After;
		}

		public void UpdateOnWhitespace(IToken token, RelativePosition position)
		{
		}

		private bool IsSignificantToken(int tokenInfo)
		{
			return tokenInfo == 1 || tokenInfo == 14 || tokenInfo == 7;
		}

		private IToken nextToken;
	}
}
