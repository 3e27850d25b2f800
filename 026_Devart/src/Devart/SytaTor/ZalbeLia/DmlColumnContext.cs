/*
 * Code context offering columns, variables, parameters, tables, views, table-valued functions,
 * synonyms, column prefixes and databases. It has table sources as its third type set and
 * table-variable validation on.
 */
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
    public class DmlColumnContext : CodeContext
    {
        private static readonly Shell.Common.BitSet TypeFilter1 = DeclarationType.Column | DeclarationType.Variable |
            DeclarationType.Parameter | DeclarationType.Table | DeclarationType.View | DeclarationType.TableValuedFunction |
            DeclarationType.Synonym | DeclarationType.ColumnPrefix | DeclarationType.Database;

        public DmlColumnContext(string name) : base(name, TypeFilter1, null, DeclarationType.TableSource)
        {
            SetProperty("ValidateTableVariable", true);
        }

        /// <summary>
        /// Variables and parameters pass only when they are table sources. Any other declaration is
        /// left to the base filter.
        /// </summary>
        public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
        {
            if (declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Parameter)
                return declaration.IsTableSource();

            return base.DeclarationFilterPredicate(declaration, syntaxContext, position);
        }
    }
}
