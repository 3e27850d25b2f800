/*
 * Remembers the last word whose end the caret reaches, counting types 15 and 18 and keywords as
 * words.
 */
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell.LanguageService;
using System;
using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;

namespace ysxA
{
	internal class LastWordState : IContextDetectorState
	{
		private IToken lastWord;

		public IToken GetLastWord()
		{
			return this.lastWord;
		}

		public bool Update(IToken token, RelativePosition position, SqlSyntaxSchema schema)
		{
			if (position == RelativePosition.OnTokenEnd && this.IsWord(token, schema))
			{
				this.lastWord = token;
			}
			// Returns true only when the caret is past the token, so the caller's feed stops once
			// the caret is on or before a token.
			return position == RelativePosition.AfterToken;
		}

		public void UpdateOnWhitespace(IToken token, RelativePosition position)
		{
		}

		private bool IsWord(IToken token, SqlSyntaxSchema schema)
		{
			return ((ICodeToken)token).Type == 15 || ((ICodeToken)token).Type == 18 || schema.IsKeyword(((ICodeToken)token).Type);
		}
	}
}
