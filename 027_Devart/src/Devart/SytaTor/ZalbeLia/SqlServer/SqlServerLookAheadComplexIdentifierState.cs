/*
 * Makes the look-ahead for complex identifiers treat a token that the syntax schema calls a double
 * colon as access into a member, returning ToMember; every other token falls back to the base
 * rule.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlServerLookAheadComplexIdentifierState : LookAheadComplexIdentifierState
	{
		public SqlServerLookAheadComplexIdentifierState(SqlSyntaxSchema syntaxSchema) : base(syntaxSchema)
		{
		}

		protected override MemberModifier MemberAccess(IToken token)
		{
			if (syntaxSchema.IsDoubleColon(token.Type))
			{
				return MemberModifier.ToMember;
			}
			return base.MemberAccess(token);
		}
	}
}
