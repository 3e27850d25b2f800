/*
 * Makes the identifier lexing state read a double-colon token as static member access, so the name
 * after it resolves as a static member, while every other token keeps the inherited member-access
 * rules.
 */
namespace ZalbeLia.DoubleColon
{
	using System;
	using Devart.SytaTor.DeclarationRepository;
	using Devart.SytaTor.LanguageService.Lexer;

	internal class DoubleColonAwareIdentifierState : Devart.SytaTor.ZalbeLia.LookAheadComplexIdentifierState
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public DoubleColonAwareIdentifierState(Devart.SytaTor.LanguageService.SqlSyntaxSchema syntaxSchema) : base(syntaxSchema)
		{			
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override MemberModifier MemberAccess(IToken token)
		{
		  // The double colon is checked before the base call, so it never reaches the inherited
		  // member-access logic.
		  if (syntaxSchema.IsDoubleColon(token.Type))
		  {
		    return MemberModifier.StaticModifier;
		  }
		  return base.MemberAccess(token);
		}
	}
}
