/*
 * Order-by context that adds column aliases and turns on column checks.
 */
using Devart.SytaTor.ZalbeLia.Core.Contexts;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlOrderByContext : OrderByContext
	{
		public SqlOrderByContext(CodeContexts name)
			: base(name)
		{
			AddType(DeclarationType.ColumnAlias);
			SetProperty("AllowCheckColumns", true);
		}
	}
}
