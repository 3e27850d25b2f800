/*
 * SecurableContext variant that also offers schemas and XML schema collections, added after the
 * base constructor's own types.
 */
namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.ZalbeLia;
    using Devart.SytaTor.ZalbeLia.Core.Contexts;

    internal class SqlSecurableContext : SecurableContext
    {
        public SqlSecurableContext(CodeContexts id)
            : base(id)
        {
            this.AddType(DeclarationType.Schema | DeclarationType.XmlSchemaCollection);
        }
    }
}
