/*
 * Offers indexes together with tables, views, schemas and databases; null goes as the second
 * argument and tables and views as the third.
 */
namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell.Common;

    using static Devart.SytaTor.DeclarationRepository.DeclarationType;

    internal class IndexOnlyColumnContext : CodeContext
    {
        public IndexOnlyColumnContext(CodeContexts id)
            : base(id, Index | Table | DeclarationType.View | Schema | Database, null, Table | DeclarationType.View)
        {
        }
    }
}
