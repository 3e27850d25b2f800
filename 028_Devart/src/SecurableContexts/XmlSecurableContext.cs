/*
 * Securable context extended with schemas and XML schema collections; its name is a CodeContexts
 * value.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace SecurableContexts
{
	class XmlSecurableContext : SecurableContext
	{
		public XmlSecurableContext(CodeContexts name)
			: base(name)
		{
			this.AddType(DeclarationType.Schema | DeclarationType.XmlSchemaCollection);
		}
	}
}
