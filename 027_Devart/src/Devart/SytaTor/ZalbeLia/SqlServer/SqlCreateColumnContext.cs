/*
 * Column-creation context that adds schemas and synonyms to the base's types.
 */
using Devart.SytaTor.ZalbeLia.Core.Contexts;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlCreateColumnContext : CreateColumnContext
	{
		public SqlCreateColumnContext(CodeContexts name)
			: base(name)
		{
			AddType(DeclarationType.Schema | DeclarationType.Synonym);
		}
	}
}
