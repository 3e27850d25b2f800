/*
 * Defines a context that accepts columns and passes three declaration-type sets directly to
 * CodeContext.
 */
using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class SqlUpdateFunctionContext : CodeContext
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SqlUpdateFunctionContext(string name)
			: base(name, DeclarationType.Column, DeclarationType.Table | DeclarationType.View | DeclarationType.Schema | DeclarationType.Database, DeclarationType.Table | DeclarationType.View)
		{
		}
	}
}
