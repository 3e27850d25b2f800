/*
 * Lets each variable name through only once per filter instance and passes every other declaration
 * type unchanged. Allowed variables are kept in a list that nothing clears, so a reused instance
 * keeps rejecting names it has already seen.
 */
using System;
using System.Collections.Generic;

using System.Linq.Expressions;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.Search;
using SyntaxContexts = Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;

namespace Devart.SytaTor.ZalbeLia.Core.Internal
{
    // Filters out variables whose names repeat an already allowed variable
    internal class DuplicateVariableFilter : IDeclarationFilter
    {
        public bool IsSingleScopeFilter => false;
        private readonly List<IDeclaration> decls = new List<IDeclaration>();

        public DuplicateVariableFilter()
        {
        }
        
        /// <summary>
        /// Ignores its input and leaves earlier names in place.
        /// </summary>
        public void Init(IEnumerable<IDeclaration> toInitFilter)
        {
        }
        
        public bool IsAllowed(IDeclaration declaration)
        {
            if (declaration.Type == DeclarationType.Variable)
            {
                // The incoming declaration decides case handling: if it is quoted, @A after @a is
                // allowed because the names differ in case; if it is unquoted, @A is rejected.
                var comparisonType =
                    declaration.Properties != null && declaration.Properties.IsPropertySupported("IsQuoted")
                    && declaration.Properties.GetProperty<bool>("IsQuoted")
                        ? StringComparison.InvariantCulture
                        : StringComparison.InvariantCultureIgnoreCase;

                bool result = decls.FindIndex(decl => String.Compare(decl.Name, declaration.Name, comparisonType) == 0) < 0;
                if (result)
                {
                    decls.Add(declaration);
                }

                return result;
            }

            return true;
        }
    }
}
