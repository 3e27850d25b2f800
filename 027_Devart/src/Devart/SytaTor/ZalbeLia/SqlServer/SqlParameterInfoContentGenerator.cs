/*
 * Builds parameter-info return text: table-valued and built-in table functions show "returns
 * table", a synonym is resolved one level to its referenced declaration, and everything else uses
 * the base generator.
 */
namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.ZalbeLia;
    using Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo;

    internal class SqlParameterInfoContentGenerator : ParameterInfoContentGenerator
    {
        public SqlParameterInfoContentGenerator()
            : base()
        {
        }

        public override string GetReturnText(IDeclaration declaration)
        {
            if (declaration.Type == DeclarationType.TableValuedFunction || declaration.Type == DeclarationType.BuiltInTableFunction)
            {
                return "returns table";
            }

            if (declaration.Type == DeclarationType.Synonym)
            {
                ReferenceDeclaration reference = (ReferenceDeclaration)declaration;
                // Example: a synonym for a table-valued function gives "returns table", while a
                // synonym for a scalar function hands its target to the base. Requires a
                // ReferenceDeclaration with a non-null ReferencedDeclaration.
                if (reference.ReferencedDeclaration.Type == DeclarationType.TableValuedFunction)
                {
                    return "returns table";
                }
                return base.GetReturnText(reference.ReferencedDeclaration);
            }

            return base.GetReturnText(declaration);
        }
    }
}
