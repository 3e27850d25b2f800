/*
 * Remembers the most recent token that is a dot, a quoted identifier or a keyword of the schema,
 * taken when the position is at that token's end. Update returns true only when the position is
 * after the token, and whitespace is ignored.
 */
#region Using directives

using System.Runtime.CompilerServices;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;

#endregion

namespace KeywordDetection
{
	internal class KeywordContextState : IContextDetectorState
	{
		const int DotTokenType = 13;
		const int QuotedIdentifierTokenType = 16;

		IToken token;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IToken GetLastKeywordToken()
		{
			return token;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Update(IToken currentToken, RelativePosition currentPlace, SqlSyntaxSchema schema)
		{
			// Only the OnTokenEnd position records a token; other positions keep the previous one,
			// which stays null if none qualified.
			if (currentPlace == RelativePosition.OnTokenEnd && IsKeywordLikeToken(currentToken, schema))
				token = currentToken;
			return currentPlace == RelativePosition.AfterToken;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateOnWhitespace(IToken whitespace, RelativePosition currentPlace)
		{
			// Can Be ignored
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		bool IsKeywordLikeToken(IToken token, SqlSyntaxSchema schema)
		{
			return token.Type == DotTokenType || token.Type == QuotedIdentifierTokenType || schema.IsKeyword(token.Type);
		}
	}
}
