/*
 * Code context listing variables, parameters, functions, procedures, synonyms, mapped stored
 * routines, schemas, databases, linked servers and servers, with automatic parentheses suppressed,
 * parameter info allowed and a smart tag setting.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class ExecuteContext : CodeContext
	{
		public ExecuteContext(CodeContexts name)
			: base(name, contextTypes)
		{
			SetProperty("AutoParenthesesSuppressed", true);
			SetProperty("ParameterInfoAllowed", true);
			SetProperty("AllowedSmartTag", 5);
		}

		private static BitSet contextTypes = DeclarationType.Variable | DeclarationType.Parameter | DeclarationType.Function | DeclarationType.Procedure | DeclarationType.Synonym | DeclarationType.MappedStoredRoutine | DeclarationType.Schema | DeclarationType.Database | DeclarationType.LinkedServer | DeclarationType.Server;
	}
}
