namespace Devart.SytaTor.ZalbeLia
{
    using System.Collections.Generic;
    using Devart.SytaTor.Data.Interfaces;
    using Devart.SytaTor.DeclarationRepository;
    using Devart.Shell;

    /// <summary>
    /// Class ColumnsSearchStrategy is a search algorithm for search column declaration.
    /// </summary>
    public class ColumnsSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnsSearchStrategy"/> class.
        /// </summary>
        /// <param name="container">The steward IoC.</param>
        /// <param name="parameters">The parameters values.</param>
        /// <param name="resolver">The declaration resolver.</param>
        public ColumnsSearchStrategy(IIocContainer container, SearchStrategyParameters parameters, IDeclarationResolver resolver)
            : base(container, parameters)
        {
            // The resolver is supplied by the caller here rather than taken from the container.
            this.Resolver = resolver;
        }

        /// <summary>
        /// Finds the declarations in a list of scopes.
        /// </summary>
        /// <param name="scopes">The scopes.</param>
        /// <param name="loader">The loader.</param>
        /// <returns>
        /// The declarations.
        /// </returns>
        public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage loader)
        {
            return this.SearchInScopes(scopes, loader);
        }

        /// <summary>
        /// Gets the searchInternal (internal function).
        /// </summary>
        /// <param name="scopes">The scopes.</param>
        /// <param name="loader">The loader.</param>
        /// <returns>
        /// The column declaration.
        /// </returns>
        protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage loader)
        {
            // Matches from every scope are appended in scope order; duplicates across scopes are
            // not removed, and an empty scope list yields an empty list, never null.
            List<IDeclaration> results = new List<IDeclaration>();
            foreach (var scope in scopes)
            {
                // Either GetLocalOwners returning null or an owners object with no ScopeOwners
                // leaves this null, so the scope is skipped.
                IList<IDeclaration> scopeOwners = null;
                var owners = this.GetLocalOwners(scope, loader);
                if (owners != null)
                {
                    scopeOwners = owners.ScopeOwners;
                }

                if (scopeOwners != null)
                {
                    foreach (var declaration in scopeOwners)
                    {
                        // Owners carrying any ColumnPrefix flag are skipped; only owners with none
                        // of those bits contribute column members.
                        if ((declaration.Type & DeclarationType.ColumnPrefix) == DeclarationType.None)
                        {
                            // Only members of type Column are requested; GetMembers receives the
                            // loader so it can queue loads for owners whose members are not yet
                            // available.
                            results.AddRange(this.GetMembers(declaration, new DeclarationSearchCriteria(DeclarationType.Column), loader));
                        }
                    }
                }
            }

            return results;
        }
    }
}
