/*
 * Filters assignment completion built on u9m8 with parameters, variables and system variables
 * (function keywords excluded). A declaration that resolves to a table-valued function is never
 * offered; instead it sets a sticky flag. Before the flag is set the filter drops variables, after
 * it keeps only variables, in both cases only among what the base filter accepts. CopyTo carries
 * the flag, so a clone keeps the current mode.
 */
namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    using System.Drawing;

    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell.Common;

    internal class SelectVariableAssignContext : u9m8
    {
        /// <summary>
        /// Set once a filtered declaration referred to a table-valued function; stays true afterwards.
        /// </summary>
        private bool parameterTableContained;

        public SelectVariableAssignContext(CodeContexts id)
            : base(id)
        {
            this.AddType(
                DeclarationType.Parameter | DeclarationType.Variable | DeclarationType.SystemVariable,
                KeywordFilter.ExcludeFunction);
            this.SetProperty("ParameterInfoAllowed", true);
        }

        public override bool DeclarationFilterPredicate(
            IDeclaration declaration,
            ISyntaxContext syntaxContext,
            Point position)
        {
            if (this.IdentTableFunction(declaration))
            {
                // Order matters: declarations filtered before the first table-valued function fall
                // under the non-variable rule below, those after it under the variable-only rule.
                this.parameterTableContained = true;
                return false;
            }

            if (!base.DeclarationFilterPredicate(declaration, syntaxContext, position))
            {
                return false;
            }

            bool isVariable = declaration.Type == DeclarationType.Parameter
                              || declaration.Type == DeclarationType.Variable
                              || declaration.Type == DeclarationType.SystemVariable;
            // Once a table-valued function was matched, only variables are kept; otherwise
            // variables are removed here. The base filter has already run.
            return this.parameterTableContained ? isVariable : !isVariable;
        }

        /// <summary>
        /// Resolves what a declaration stands for: a column prefix looks at its referenced
        /// declaration, following one synonym hop; a synonym uses its ReferencedType; anything else
        /// keeps its own type. Only TableValuedFunction yields true.
        /// </summary>
        private bool IdentTableFunction(IDeclaration declaration)
        {
            BitSet referencedType = declaration.Type;
            if (declaration.Type == DeclarationType.ColumnPrefix)
            {
                ReferenceDeclaration reference = (ReferenceDeclaration)declaration;
                if (reference.ReferencedDeclaration != null)
                {
                    // Example: prefix to synonym to table-valued function gives
                    // TableValuedFunction and true; if the synonym's target is null,
                    // referencedType stays ColumnPrefix and the result is false.
                    if (reference.ReferencedDeclaration.Type == DeclarationType.Synonym)
                    {
                        var target = ((ReferenceDeclaration)reference.ReferencedDeclaration).ReferencedDeclaration;
                        if (target != null)
                        {
                            referencedType = target.Type;
                        }
                    }
                    else
                    {
                        referencedType = reference.ReferencedDeclaration.Type;
                    }
                }
            }
            else if (declaration.Type == DeclarationType.Synonym)
            {
                referencedType = ((ReferenceDeclaration)declaration).ReferencedType;
            }

            return referencedType == DeclarationType.TableValuedFunction;
        }

        /// <summary>
        /// Copies the flag onto the target before the base copy so a clone filters in the same
        /// mode; the target must be a SelectVariableAssignContext or the cast throws.
        /// </summary>
        protected override void CopyTo(CodeContext ownerName)
        {
            ((SelectVariableAssignContext)ownerName).parameterTableContained = this.parameterTableContained;
            base.CopyTo(ownerName);
        }
    }
}
