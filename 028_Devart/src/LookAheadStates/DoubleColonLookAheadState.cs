/*
 * Identifier look-ahead state that treats a double-colon token as static member access and leaves
 * every other token to the base rules.
 */
using System;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.LanguageService;
using Devart.Shell.Common;

namespace LookAheadStates
{
	class DoubleColonLookAheadState : Devart.SytaTor.ZalbeLia.LookAheadComplexIdentifierState
	{
		public DoubleColonLookAheadState(SqlSyntaxSchema syntaxSchema)
			: base(syntaxSchema)
		{
		}

		protected override MemberModifier MemberAccess(Devart.SytaTor.LanguageService.Lexer.IToken token)
		{
			// The token is read as an ICodeToken to get its type.
			if (syntaxSchema.IsDoubleColon(((ICodeToken)token).Type))
				return MemberModifier.Static;
			return base.MemberAccess(token);
		}
	}
}
