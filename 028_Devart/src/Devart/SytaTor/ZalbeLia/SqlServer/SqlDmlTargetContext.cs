/*
 * Builds on the local DML target context by adding aliases and linked servers and turning on
 * parameter info.
 */
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class SqlDmlTargetContext : SqlDmlTargetLocalContext
	{
		public SqlDmlTargetContext(string name)
			: base(name)
		{
			this.AddType(DeclarationType.Alias);
			this.AddType(DeclarationType.LinkedServer);
			this.SetProperty(SqlContextProps.ParameterInfoAllowed, true);
		}
	}
}
