/*
 * Code context offering variables, parameters, tables, views, synonyms and databases, and marked
 * as an owner of columns.
 */
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
    public class DmlTargetContext : CodeContext
    {
        public DmlTargetContext(string name) : base(name, DeclarationType.Variable | DeclarationType.Parameter
            | DeclarationType.Table | DeclarationType.View | DeclarationType.Synonym | DeclarationType.Database)
        {
            SetProperty("IsColumnsOwner", true);
        }

        /// <summary>
        /// A variable or parameter qualifies only when it is a table source.
        /// </summary>
        public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext,
            Point position)
        {
            if (declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Parameter)
                return declaration.IsTableSource();

            return base.DeclarationFilterPredicate(declaration, syntaxContext, position);
        }
    }
}
