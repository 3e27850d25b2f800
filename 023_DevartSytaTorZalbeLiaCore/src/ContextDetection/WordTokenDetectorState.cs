/*
 * Keeps the last word-like token that a context scan ends on. Update stores a token in LastToken
 * when the position is at that token's end and the token has one of two fixed type codes or is a
 * keyword in the syntax schema.
 */
using System;
using System.Drawing;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell.LanguageService;

namespace Devart.SytaTor.ZalbeLia.Core.ContextDetection
{
	internal class WordTokenDetectorState : IContextDetectorState
	{
		
		public WordTokenDetectorState(ISyntaxSchema syntaxSchema)
		{
			this.syntaxSchema = syntaxSchema;
		}

		
		public IToken LastToken { get; private set; }

		
		public bool Update(IToken token, RelativePosition pos, Point current)
		{
			if (pos == RelativePosition.OnTokenEnd && this.IsWordToken(token, this.syntaxSchema))
			{
				this.LastToken = token;
			}
			// The result is true only when the position lies after the token, so a token stored at
			// OnTokenEnd still returns false.
			return pos == RelativePosition.AfterToken;
		}

		
		public void UpdateOnWhitespace(IToken token, RelativePosition pos)
		{
		}

		private bool IsWordToken(IToken token, ISyntaxSchema syntax)
		{
			// The cast throws InvalidCastException for a token that does not implement ICodeToken.
			ICodeToken codeToken = (ICodeToken)token;
			return codeToken.Type == 16 || codeToken.Type == 19 || syntax.IsKeyword(codeToken.Type);
		}

		private readonly ISyntaxSchema syntaxSchema;
	}
}
