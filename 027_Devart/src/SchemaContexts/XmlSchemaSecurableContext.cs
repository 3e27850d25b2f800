/*
 * A securable code context that accepts schemas and XML schema collections as candidate
 * declarations.
 */
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace SchemaContexts
{
    internal class XmlSchemaSecurableContext : SecurableContext
    {
        public XmlSchemaSecurableContext(CodeContexts codeContexts)
            : base(codeContexts)
        {
            // Both kinds are registered in one call as a single combined flag value.
            this.AddType(DeclarationType.Schema | DeclarationType.XmlSchemaCollection);
        }
    }
}
