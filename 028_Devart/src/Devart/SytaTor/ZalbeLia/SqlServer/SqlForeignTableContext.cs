/*
 * Adds Schema to the types of the base foreign table context.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class SqlForeignTableContext : ForeignTableContext
	{
		public SqlForeignTableContext(string name)
			: base(name)
		{
			this.AddType(DeclarationType.Schema);
		}
	}
}
