namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    using System.Drawing;

    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell.Common;

    internal class SelectVariableAssignContext : u9m8
    {
        /// <summary>
        /// Set for every declaration that is filtered; stays true only after the last declaration
        /// referred to a table-valued function.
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
            // The flag is reset on each call, so a table-valued function that was matched earlier
            // does not affect later declarations.
            this.parameterTableContained = false;
            // Declarations that refer to table-valued functions are hidden themselves, and only
            // raise the flag.
            if (this.IdentTableFunction(declaration))
            {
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
            // The flag is false on this path, so this always returns !isVariable: variables are
            // removed here. The base filter has already run.
            return this.parameterTableContained ? isVariable : !isVariable;
        }

        private bool IdentTableFunction(IDeclaration declaration)
        {
            BitSet referencedType = declaration.Type;
            // For a column prefix, the referenced object is followed, and one synonym hop is
            // resolved if present.
            if (declaration.Type == DeclarationType.ColumnPrefix)
            {
                ReferenceDeclaration reference = (ReferenceDeclaration)declaration;
                if (reference.ReferencedDeclaration != null)
                {
                    referencedType = reference.ReferencedDeclaration.Type == DeclarationType.Synonym
                                         ? ((ReferenceDeclaration)reference.ReferencedDeclaration).ReferencedDeclaration.Type
                                         : reference.ReferencedDeclaration.Type;
                }
            }
            else if (declaration.Type == DeclarationType.Synonym)
            {
                // A synonym uses its stored ReferencedType without being resolved further.
                referencedType = ((ReferenceDeclaration)declaration).ReferencedType;
            }

            return referencedType == DeclarationType.TableValuedFunction;
        }

        protected override void CopyTo(CodeContext ownerName)
        {
            ((SelectVariableAssignContext)ownerName).parameterTableContained = this.parameterTableContained;
            // The flag is copied so that clones keep the last filter state.
            base.CopyTo(ownerName);
        }
    }
}
