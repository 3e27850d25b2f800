/*
 * Tracks a procedure name as a complex identifier and records, for each token checked, whether
 * that token begins a new name rather than continuing the current one.
 */
using Devart.Shell.LanguageService;
using Devart.Shell;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.DeclarationRepository.SqlServer;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.LanguageService.SqlServer;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class ProcedureNameState : ComplexIdentifierStateBase
	{
		private bool lastTokenStartsName;

		public ProcedureNameState(SqlSyntaxSchema schema) : base(schema)
		{
		}

		#region Properties

		public bool LastTokenStartsName
		{
			get { return lastTokenStartsName; }
		}

		#endregion

		protected override bool StartCheck(bool isMemberAccess, IToken currentToken, RelativePosition currentPlace)
		{
			// A token starts a new name when it is not member access, the previous separator was
			// None, and some tokens are already collected. In that case StartCheck returns false.
			lastTokenStartsName = !isMemberAccess && lastMemberAccess == MemberModifier.None && Tokens.Count > 0;
			return !lastTokenStartsName;
		}
	}
}
