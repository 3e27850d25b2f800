/*
 * Offers table sources such as CTEs, aliases, tables, views, table functions and synonyms, plus
 * schema, database and server qualifiers, with parameter info on and AllowedSmartTag 3.
 */
namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    using System.Drawing;

    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell.Common;

    internal class FunctionFromParametersContext : CodeContext
    {
        public FunctionFromParametersContext(CodeContexts id)
            : base(id, DeclarationType.CteTable | DeclarationType.Alias | DeclarationType.Variable | DeclarationType.Parameter | DeclarationType.Table | DeclarationType.View | DeclarationType.TableValuedFunction | DeclarationType.BuiltInTableFunction | DeclarationType.Synonym | DeclarationType.Variable | DeclarationType.Schema | DeclarationType.Database | DeclarationType.LinkedServer | DeclarationType.Server)
        {
            this.SetProperty("ParameterInfoAllowed", true);
            this.SetProperty("AllowedSmartTag", 3);
        }

        public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
        {
            // Variables and parameters never reach the base filter: TypesTree.IsTableSource alone
            // decides whether they are kept.
            if (declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Parameter)
            {
                return TypesTree.IsTableSource(declaration);
            }

            return base.DeclarationFilterPredicate(declaration, syntaxContext, position);
        }
    }
}
