using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.Shell;
using System.Collections.Generic;
using Devart.SytaTor;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common
{
    /// <summary>
    /// Data provider for declarations.
    /// </summary>
    public abstract class DeclarationsDataProvider : DataProviderBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeclarationsDataProvider"/> class.
        /// </summary>
        protected DeclarationsDataProvider(IIocContainer container)
            : base(container)
        {
        }

        /// <summary>
        /// Gets the list.
        /// </summary>
        /// <param name="environment">The environment.</param>
        /// <param name="syntaxContext">The syntax context.</param>
        /// <param name="codeContext">The code context.</param>
        /// <returns>Declaration search result with a list of declarations.</returns>
        public virtual IRepositorySearchResult<IList<IDeclaration>> GetList(IZalbeLiaEnvironmentDescriptor environment,
            ISyntaxContext syntaxContext, ICodeContext codeContext)
        {
            // Null is returned, not an empty result, when no repository is registered; callers
            // must check for it.
            IDeclarationRepository repository = ServiceManager.GetService<IDeclarationRepository>();
            if (repository == null)
            {
                return null;
            }

            // The context is cloned because UpdateSupportedTypes and the strategy change it, and
            // the caller's context must stay untouched.
            ICodeContext clonedContext = (ICodeContext)codeContext.Clone();
            // When the derived class reports no change in supported types the search is skipped
            // and null is returned.
            if (!UpdateSupportedTypes(syntaxContext, clonedContext))
            {
                return null;
            }

            IDeclarationSearchStrategy<IList<IDeclaration>> searchStrategy = CreateSearchStrategy(environment, syntaxContext, clonedContext);
            // The search is limited to the environment's legal scopes.
            IRepositorySearchResult<IList<IDeclaration>> declarationsList = repository.GetDeclarations(searchStrategy, environment.LegalScopes);

            return ProcessSearchResult(declarationsList, environment, syntaxContext);
        }

        /// <summary>
        /// Creates the search strategy.
        /// </summary>
        /// <param name="environment">The environment.</param>
        /// <param name="syntaxContext">The syntax context.</param>
        /// <param name="codeContext">The code context.</param>
        /// <returns>Declaration search strategy.</returns>
        protected abstract IDeclarationSearchStrategy<IList<IDeclaration>> CreateSearchStrategy(IZalbeLiaEnvironmentDescriptor environment,
            ISyntaxContext syntaxContext, ICodeContext codeContext);

        /// <summary>
        /// Updates the supported types according to context.
        /// </summary>
        /// <param name="syntaxContext">The syntax context.</param>
        /// <param name="codeContext">The code context.</param>
        /// <returns><c>true</c> if supported types was changed, otherwise - <c>false</c>.</returns>
        protected abstract bool UpdateSupportedTypes(ISyntaxContext syntaxContext, ICodeContext codeContext);

        /// <summary>
        /// Processes the search result to updates needed fields.
        /// </summary>
        /// <param name="searchResult">The search result.</param>
        /// <param name="environment">The environment.</param>
        /// <param name="syntaxContext">The syntax context.</param>
        /// <returns>Declaration search result.</returns>
        protected virtual IRepositorySearchResult<IList<IDeclaration>> ProcessSearchResult(IRepositorySearchResult<IList<IDeclaration>> searchResult,
            IZalbeLiaEnvironmentDescriptor environment, ISyntaxContext syntaxContext)
        {
            // By default the result passes through unchanged; derived classes override this to
            // adjust fields.
            return searchResult;
        }
    }
}
