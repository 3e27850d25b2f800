/*
 * Securable context that adds schemas and XML schema collections to its base types.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlSecurableContext : SecurableContext
	{
		public SqlSecurableContext(string name)
			: base(name)
		{
			AddType(DeclarationType.Schema | DeclarationType.XmlSchemaCollection);
		}
	}
}
