/*
 * Complex-identifier state that also records whether it refused to start on the last token, so
 * callers can tell a finished name from other rejections.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;

namespace MemberAccessDetection
{
	internal class MemberAccessState : ComplexIdentifierStateBase
	{
		private bool startBlocked;

		public MemberAccessState(SqlSyntaxSchema syntaxSchema)
			: base(syntaxSchema)
		{
		}

		public bool IsStartBlocked
		{
			get
			{
				return this.startBlocked;
			}
		}

		protected override bool StartCheck(bool isNameToken, IToken token, RelativePosition tokenPosition)
		{
			// Blocked only for a non-name token that arrives after at least one collected token
			// while the last member modifier is None; a non-name first token is never blocked
			// because Tokens is empty.
			this.startBlocked = !isNameToken && this.lastMemberAccess == MemberModifier.None && base.Tokens.Count > 0;
			return !this.startBlocked;
		}
	}
}
