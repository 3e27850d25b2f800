using System;
using System.Linq;

using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.DeclarationRepository.SqlServer;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell.LanguageService;

namespace CallStackItems
{
	/// <summary>
	/// Contains a current situation during stream collecting.
	/// </summary>
	internal class TokenAwareIdentifierState : Devart.SytaTor.ZalbeLia.ComplexIdentifierState
	{
		/// <summary>
		/// Token type number used for the "::" token in the shown checks; it must match the lexer's
		/// numbering.
		/// </summary>
		private const int DoubleColonTokenType = 24;

		/// <summary>
		/// Initializes a new instance of the TokenAwareIdentifierState.
		/// </summary>
		/// <param name="syntaxSchema">An instance of the SqlSyntaxSchema.</param>
		public TokenAwareIdentifierState(Devart.SytaTor.LanguageService.SqlSyntaxSchema syntaxSchema)
			: base(syntaxSchema)
		{

		}

		/// <summary>
		/// Reset tokens.
		/// </summary>
		/// <param name="isMemberAccess">True, if member access.</param>
		/// <param name="currentToken">The current token.</param>
		/// <returns><c>true</c> if the collected tokens should be reset; otherwise, <c>false</c>.</returns>
		protected override bool ResetTokensCondition(bool isMemberAccess, IToken currentToken)
		{
			bool isResetCondition = base.ResetTokensCondition(isMemberAccess, currentToken);

			//If after "." stand "::", than reset collected tokens
            if(!isResetCondition && this.LastToken != null)
			{
				// A "::" or a command keyword before the current token ends the identifier, so
				// collected tokens are dropped.
				isResetCondition = this.LastToken.Type == DoubleColonTokenType || this.syntaxSchema.IsCommand(this.LastToken.Type);
            }

			return isResetCondition;
		}

		/// <summary>
		/// Checks if token can be added to TokenPosition list.
		/// </summary>
		/// <param name="token">An instance which implements IToken interface.</param>
		/// <param name="identifierPos">The position of the token relative to the identifier.</param>
		/// <returns><c>true</c> if the token can be added; otherwise, <c>false</c>.</returns>
		protected override bool CanAddToken(IToken token, RelativePosition identifierPos)
		{
			bool result = base.CanAddToken(token, identifierPos);

			if(!result)
            {
				// A lone ":" is accepted only after the identifier, so a "::" being typed is kept
				// while a leading colon is not.
				result = token.Type == DoubleColonTokenType || this.syntaxSchema.IsCommand(token.Type) || (token.Text == ":" && identifierPos == RelativePosition.After);
			}

			return result;
		}

		/// <summary>
		/// Gets a current state of member access which is take from token type.
		/// </summary>
		/// <param name="token">An instance which implements IToken interface.</param>
		/// <returns>An instance of MemberModifier.</returns>
		protected override MemberModifier MemberAccess(IToken token)
		{
			// "::" marks method access, as on a type's static member.
			if (this.syntaxSchema.IsDoubleColon(token.Type))
				return MemberModifier.MethodAccess;
			else
				return base.MemberAccess(token);
		}
	}
}
