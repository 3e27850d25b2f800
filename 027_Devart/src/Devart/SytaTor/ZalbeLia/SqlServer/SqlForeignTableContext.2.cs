/*
 * Foreign table context that adds schemas to its base types.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlForeignTableContext : ForeignTableContext
	{
		public SqlForeignTableContext(string name)
			: base(name)
		{
			AddType(DeclarationType.Schema);
		}
	}
}
