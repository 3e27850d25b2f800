/*
 * Context-detector state that records the token the caret sits at the end of, when it is an
 * identifier, a quoted identifier or a keyword, and returns true only once the position is after
 * the token.
 */
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell.LanguageService;

namespace FoDi
{
	internal class QuickInfoTokenState : IContextDetectorState
	{
		const int IdentifierToken = 15;
		const int QuotedIdentifierToken = 18;

		IToken m_token;

		#region Properties

		public IToken Token { get { return m_token; }}

		#endregion

		#region IContextDetectorState Members

		public bool Update(IToken token, RelativePosition position, Devart.SytaTor.LanguageService.SqlSyntaxSchema schema)
		{
			if(position == RelativePosition.OnTokenEnd)
			{
				// A later qualifying token replaces the earlier one; other tokens leave it
				// unchanged.
				if (IsQuickInfoToken(token, schema))
					m_token = token;
			}
			
			return position == RelativePosition.AfterToken;
		}

		public void UpdateOnWhitespace(IToken token, RelativePosition position)
		{

		}

		#endregion

		bool IsQuickInfoToken(IToken token, SqlSyntaxSchema schema)
		{
			return ((ICodeToken)token).Type == IdentifierToken || ((ICodeToken)token).Type == QuotedIdentifierToken ||
				schema.IsKeyword(((ICodeToken)token).Type);
		}
	}
}
