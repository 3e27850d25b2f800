/*
 * SetContext variant adding CTEs, schemas, servers, synonyms, change-source and table-valued
 * functions, with parameter info on, columns grouped by table and multi-part identifiers
 * prohibited.
 */
namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    using System.Drawing;

    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell.Common;
    using Devart.SytaTor.ZalbeLia.Core.Contexts;

    using static Devart.SytaTor.DeclarationRepository.DeclarationType;

    internal class MergeOutputSetValueFullContext : SetContext
    {
        public MergeOutputSetValueFullContext(CodeContexts id)
            : base(id)
        {
            this.AddType(CteTable | Schema | LinkedServer | Server | Synonym | ChangeSourceFunction | TableValuedFunction);
            this.SetProperty("ParameterInfoAllowed", true);
            this.SetProperty("MultiPartIdentifierProhibited", true);
            this.SetProperty("GroupColumnsByTables", true);
        }

        public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
        {
            // Replaces the inherited filter: ColumnContext.FilterColumns alone decides, so
            // SetContext's own predicate is never consulted.
            return ColumnContext.FilterColumns(declaration, syntaxContext, position);
        }
    }
}
