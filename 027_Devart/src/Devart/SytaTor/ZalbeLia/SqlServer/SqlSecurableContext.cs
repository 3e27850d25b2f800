namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.ZalbeLia;

    internal class SqlSecurableContext : SecurableContext
    {
        /// <summary>
        /// Adds schemas and XML schema collections to the securables.
        /// </summary>
        public SqlSecurableContext(CodeContexts id)
            : base(id)
        {
            this.AddType(DeclarationType.Schema | DeclarationType.XmlSchemaCollection);
        }
    }
}
