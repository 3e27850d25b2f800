/*
 * Extends the ORDER BY context with column aliases and turns on column checking.
 */
using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class SqlOrderByContext : OrderByContext
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SqlOrderByContext(string name)
			: base(name)
		{
			base.AddType(DeclarationType.ColumnAlias);
			base.SetProperty("AllowCheckColumns", true);
		}
	}
}
