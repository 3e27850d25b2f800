/*
 * SetValueContext variant adding CTEs, schemas, synonyms, linked servers and servers, with columns
 * grouped by table.
 */
namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    using System.Drawing;

    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell.Common;
    using Devart.SytaTor.ZalbeLia.Core.Contexts;

    using static Devart.SytaTor.DeclarationRepository.DeclarationType;

    internal class SetValueFullContext : SetValueContext
    {
        public SetValueFullContext(CodeContexts id)
            : base(id)
        {
            this.AddType(CteTable | Schema | Synonym | LinkedServer | Server);
            this.SetProperty("GroupColumnsByTables", true);
        }

        public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
        {
            // Ignores the inherited predicate; ColumnContext.FilterColumns is the sole filter, as
            // in MergeOutputSetValueFullContext.
            return ColumnContext.FilterColumns(declaration, syntaxContext, position);
        }
    }
}
