/*
 * Extends the column-creation context so that schemas and synonyms are also accepted.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class SqlCreateColumnContext : CreateColumnContext
	{
		public SqlCreateColumnContext(string name)
			: base(name)
		{
			this.AddType(DeclarationType.Schema | DeclarationType.Synonym);
		}
	}
}
