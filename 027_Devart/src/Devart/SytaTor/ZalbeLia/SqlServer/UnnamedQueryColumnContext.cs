/*
 * Column completion over F9mS that, until search criteria exist, shows only columns of unnamed
 * queries and groups columns by table.
 */
namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    using System.Drawing;

    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.ZalbeLia;

    internal class UnnamedQueryColumnContext : F9mS
    {
        public UnnamedQueryColumnContext(CodeContexts id)
            : base(id)
        {
            this.AddType(DeclarationType.Column | DeclarationType.Alias, null, null, TypesTree.TableSourceTypes);
            this.SetProperty("GroupColumnsByTables", true);
        }

        public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
        {
            // With null or empty criteria the base filter is skipped: columns and column keywords
            // that have a parent pass only if that parent is UnnamedQuery, while parentless
            // columns and all other declarations pass. Once criteria exist, the base filter alone
            // decides.
            if (syntaxContext.SearchCriteria == null || syntaxContext.SearchCriteria.Count == 0)
            {
                if ((declaration.Type == DeclarationType.Column || declaration.Type == DeclarationType.ColumnKeyword) && declaration.Parent != null)
                {
                    return declaration.Parent.Type == DeclarationType.UnnamedQuery;
                }

                return true;
            }

            return base.DeclarationFilterPredicate(declaration, syntaxContext, position);
        }
    }
}
