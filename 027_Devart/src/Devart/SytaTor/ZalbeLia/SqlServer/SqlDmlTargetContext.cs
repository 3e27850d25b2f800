/*
 * Extends the local DML target context with aliases, linked servers and servers, and allows
 * parameter info.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlDmlTargetContext : SqlDmlTargetLocalContext
	{
		public SqlDmlTargetContext(CodeContexts name)
			: base(name)
		{
			AddType(DeclarationType.Alias);
			AddType(DeclarationType.LinkedServer);
			AddType(DeclarationType.Server);
			SetProperty("ParameterInfoAllowed", true);
		}
	}
}
