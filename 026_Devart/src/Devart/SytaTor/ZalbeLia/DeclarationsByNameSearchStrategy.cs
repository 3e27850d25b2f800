namespace Devart.SytaTor.ZalbeLia
{
    using System.Collections.Generic;
    using Devart.SytaTor.Data.Interfaces;
    using Devart.SytaTor.DeclarationRepository;
    using Devart.Shell;

    /// <summary>
    /// Class DeclarationsByNameSearchStrategy is a search algorithm for search declaration of column.
    /// </summary>
    public class DeclarationsByNameSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeclarationsByNameSearchStrategy"/> class.
        /// </summary>
        /// <param name="container">The steward IoC.</param>
        /// <param name="parameters">The parameters values.</param>
        public DeclarationsByNameSearchStrategy(IIocContainer container, SearchStrategyParameters parameters)
            : base(container, parameters)
        {
            // The resolver is resolved from the container for the parameters' environment, so the
            // same container can serve different environments.
            this.Resolver = container.Resolve<IDeclarationResolver>(parameters.Environment);
        }

        /// <summary>
        /// Performs a search.
        /// </summary>
        /// <param name="scopes">The scopes.</param>
        /// <param name="loader">The loader.</param>
        /// <returns>
        /// Result declaration.
        /// </returns>
        public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage loader) 
        {
            // No SearchInternal override is shown here, so the search is whatever the base class
            // does for scopes.
            return this.SearchInScopes(scopes, loader);
        }
    }
}
