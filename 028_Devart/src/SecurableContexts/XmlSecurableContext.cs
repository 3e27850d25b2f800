using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace SecurableContexts
{
	class XmlSecurableContext : SecurableContext
	{
		public XmlSecurableContext(string name)
			: base(name)
		{
			// Adds schemas and XML schema collections as securables.
			this.AddType(DeclarationType.Schema | DeclarationType.XmlSchemaCollection);
		}
	}
}
