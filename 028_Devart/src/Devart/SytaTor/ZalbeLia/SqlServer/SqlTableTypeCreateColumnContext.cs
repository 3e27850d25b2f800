/*
 * Defines a context for columns in a table-type definition. Instead of extending an inherited set,
 * it passes three declaration-type sets and a keyword filter that excludes functions straight to
 * CodeContext, and it allows parameter info.
 */
using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class SqlTableTypeCreateColumnContext : CodeContext
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SqlTableTypeCreateColumnContext(string name)
			: base(name, DeclarationType.Column | DeclarationType.BuiltInFunction | DeclarationType.SystemVariable, DeclarationType.Database | DeclarationType.Schema | DeclarationType.Table | DeclarationType.Variable | DeclarationType.Parameter, DeclarationType.Table | DeclarationType.Variable | DeclarationType.Parameter, KeywordFilter.ExcludeFunction)
		{
			base.SetProperty("ParameterInfoAllowed", true);
		}
	}
}
