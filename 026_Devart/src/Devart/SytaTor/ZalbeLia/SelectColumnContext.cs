/*
 * Column context for SELECT statements. It re-adds its current type filter plus column keywords,
 * with table sources and aliases as a third type set. It also turns on table-variable validation,
 * grouping of columns by tables and the select flag.
 */
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
    public class SelectColumnContext : ColumnContext
    {
        public SelectColumnContext(string name) : base(name)
        {
            AddType(TypeFilter | DeclarationType.ColumnKeyword, null, DeclarationType.TableSource | DeclarationType.Alias);

            SetProperty("ValidateTableVariable", true);
            SetProperty("GroupColumnsByTables", true);
            SetProperty("IsSelectStatement", true);
        }

        /// <summary>
        /// A declaration must pass FilterColumns first, and because &amp;&amp; short-circuits, the
        /// base filter runs only for declarations that do.
        /// </summary>
        public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
        {
            return ColumnContext.FilterColumns(declaration, syntaxContext, position) &&
                    base.DeclarationFilterPredicate(declaration, syntaxContext, position);
        }
    }
}
