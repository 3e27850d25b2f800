/*
 * Supplies the return text shown in parameter info. Table-valued functions, built-in table
 * functions and synonyms to a table-valued function get "returns table"; every other declaration
 * uses the base text.
 */
using System;
using Devart.SytaTor.DeclarationRepository;

namespace ReturnTextHints
{
    internal class ParameterInfoReturnTextGenerator : Devart.SytaTor.ZalbeLia.ParameterInfoContentGenerator
    {
        public ParameterInfoReturnTextGenerator(IDeclarationRenderer declarationRenderer)
            : base(declarationRenderer)
        { }

        protected override string GetReturnText(IDeclaration d)
        {
            if (d.Type == DeclarationType.TableValuedFunction ||
                d.Type == DeclarationType.BuiltInTableFunction)
                return "returns table";
            if (d.Type == DeclarationType.Synonym)
            {
                // A synonym is resolved only one level. For example, a synonym to a scalar
                // function gets that function's base return text.
                ReferenceDeclaration refDecl = (ReferenceDeclaration)d;
                if (refDecl.ReferencedDeclaration.Type == DeclarationType.TableValuedFunction)
                    return "returns table";
                else
                    return base.GetReturnText(refDecl.ReferencedDeclaration);
            }
            return base.GetReturnText(d);
        }
    }
}
