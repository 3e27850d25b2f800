/*
 * Code context for column definitions. It is built from two static type sets plus table sources
 * and the function-excluding keyword filter, and it allows parameter info.
 */
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
    public class CreateColumnContext : CodeContext
    {
        private static readonly Shell.Common.BitSet TypeFilter1 = DeclarationType.Column | DeclarationType.Table |
            DeclarationType.Function | DeclarationType.BuiltInFunction;

        private static readonly Shell.Common.BitSet TypeFilter2 = DeclarationType.Database | DeclarationType.Variable
            | DeclarationType.Parameter;

        public CreateColumnContext(string name) : base(name, TypeFilter1, TypeFilter2, DeclarationType.TableSource,
            KeywordFilter.ExcludeFunction)
        {
            SetProperty("ParameterInfoAllowed", true);
        }

        /// <summary>
        /// Variables and parameters pass only when they are table sources. Every other declaration
        /// goes to the base filter.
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
