/*
 * ForeignTableContext variant that adds schemas to the declaration types it offers, after the base
 * constructor has set its own.
 */
namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.ZalbeLia;
    using Devart.SytaTor.ZalbeLia.Core.Contexts;

    internal class SqlForeignTableContext : ForeignTableContext
    {
        public SqlForeignTableContext(CodeContexts id)
            : base(id)
        {
            this.AddType(DeclarationType.Schema);
        }
    }
}
