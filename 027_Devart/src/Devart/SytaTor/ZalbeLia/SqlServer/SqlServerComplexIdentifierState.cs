/*
 * Extends complex-identifier tracking with SQL Server rules. A last token that is an assignment
 * operator or a command resets the collected tokens. Those same tokens, plus a ':' right next to
 * the previous token, may also be added. The schema's double-colon token counts as DoubleColon
 * member access. Each override asks the base first and only widens its answer.
 */
using Devart.Shell.LanguageService;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlServerComplexIdentifierState : ComplexIdentifierState
	{
		private const int AssignmentOperatorTokenType = 24;

		public SqlServerComplexIdentifierState(SqlSyntaxSchema syntaxSchema) : base(syntaxSchema)
		{
		}

		protected override bool ResetTokensCondition(bool isMemberAccess,
			LanguageService.Lexer.IToken currentToken)
		{
			bool resetCondition = base.ResetTokensCondition(isMemberAccess, currentToken);
			// Checked only when the base declines to reset and a last token exists, so LastToken
			// is not read while null.
			if (!resetCondition && (LastToken != null))
			{
				resetCondition = LastToken.Type == AssignmentOperatorTokenType
								 || syntaxSchema.IsCommand(LastToken.Type);
			}
			return resetCondition;
		}

		protected override bool CanAddToken(LanguageService.Lexer.IToken token,
			RelativePosition tokenPosition)
		{
			bool canAdd = base.CanAddToken(token, tokenPosition);
			if (!canAdd)
			{
				canAdd = token.Type == AssignmentOperatorTokenType
						 || syntaxSchema.IsCommand(token.Type)
						 || token.Text == ":" && tokenPosition == RelativePosition.Near;
			}
			return canAdd;
		}

		protected override MemberModifier MemberAccess(LanguageService.Lexer.IToken token)
		{
			if (syntaxSchema.IsDoubleColon(token.Type))
				return MemberModifier.DoubleColon;
			return base.MemberAccess(token);
		}
	}
}
