/*
 * Code context listing indexes, tables, views, schemas and databases, with tables and views as the
 * last base argument.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlIndexObjectsContext : CodeContext
	{
		public SqlIndexObjectsContext(CodeContexts name)
			: base(name, DeclarationType.Index | DeclarationType.Table | DeclarationType.View | DeclarationType.Schema | DeclarationType.Database, null, DeclarationType.Table | DeclarationType.View)
		{
		}
	}
}
