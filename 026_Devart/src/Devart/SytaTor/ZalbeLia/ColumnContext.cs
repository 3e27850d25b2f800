/*
 * Expression context that also offers columns, aliases, DML aliases, cursor parameters, tables and
 * views. Subclasses can change the column set by overriding GetColumns.
 */
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
    public class ColumnContext : ExpressionContext
    {
        public ColumnContext(string name) : base(name)
        {
            // GetColumns is virtual and is called here, so an override runs before its own class's
            // constructor body.
            AddType(GetColumns()
                | DeclarationType.Alias
                | DeclarationType.DmlAlias
                | DeclarationType.CursorParameter
                | DeclarationType.Table
                | DeclarationType.View);
        }

        protected virtual Shell.Common.BitSet GetColumns()
        {
            return DeclarationType.Column;
        }

        /// <summary>
        /// With no search criteria, a column or column keyword that has a parent passes only when
        /// the parent is an unnamed query. All other declarations, and any call with criteria,
        /// pass.
        /// </summary>
        public static bool FilterColumns(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
        {
            if (syntaxContext.SearchCriteria == null || syntaxContext.SearchCriteria.Count == 0)
            {
                if ((declaration.Type == DeclarationType.Column || declaration.Type == DeclarationType.ColumnKeyword)
                    && declaration.Parent != null)
                    return declaration.Parent.Type == DeclarationType.UnnamedQuery;
            }

            return true;
        }
    }
}
