/*
 * Builds declaration lists for a ZalbeLia feature. GetList clones the code context and lets the
 * subclass adjust it through UpdateSupportedTypes. It then gets a search strategy from the
 * factory, queries the repository over the environment's legal scopes and wraps the result.
 * Incomplete results start the base class's background loading, and the IsIncomplete flag tells
 * callers that a Changed event may follow.
 */
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.Parsers;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia {

    /// <summary>
    /// Pairs the declarations found with whether the repository reported pending scopes for that
    /// search.
    /// </summary>
    public class DataProviderResult {

        public DataProviderResult(IList<IDeclaration> declarations, bool isIncomplete) {
            Declarations = declarations;
            IsIncomplete = isIncomplete;
        }

        #region Properties

        public IList<IDeclaration> Declarations { get; private set; }

        public bool IsIncomplete { get; private set; }

        #endregion
    }

    public abstract class DeclarationsDataProvider : DataProviderBase {

        protected IZalbeLiaFactory zalbeLiaFactory;

        protected DeclarationsDataProvider(IIocContainer container) : base(container) {
            zalbeLiaFactory = container.Resolve<IZalbeLiaFactory>();
        }

        #region Protected methods

        /// <summary>
        /// Selects which default strategy the factory builds for this provider.
        /// </summary>
        protected abstract ZalbeLiaFeature Feature { get; }

        /// <summary>
        /// May modify the cloned code context; returning false makes GetList return null without
        /// searching.
        /// </summary>
        protected abstract bool UpdateSupportedTypes(ISyntaxContext syntaxContext, ICodeContext codeContext);

        #endregion

        public virtual DataProviderResult GetList(IZalbeLiaEnvironmentDescriptor environment, ISyntaxContext syntaxContext, ICodeContext codeContext) {
            IDeclarationRepository repository = ServiceManager.GetService<IDeclarationRepository>();
            if (repository == null)
                return null;

            // Cloned so that changes made by UpdateSupportedTypes stay off the caller's context.
            var currentCodeContext = (ICodeContext)codeContext.Clone();

            if (!UpdateSupportedTypes(syntaxContext, currentCodeContext))
                return null;

            var searchStrategy = CreateSearchStrategy(environment, syntaxContext, currentCodeContext);
            var searchResult = repository.GetDeclarations(searchStrategy, environment.LegalScopes);

            return ProcessSearchResult(searchResult, environment, syntaxContext);
        }

        protected virtual IDeclarationSearchStrategy<IList<IDeclaration>> CreateSearchStrategy(IZalbeLiaEnvironmentDescriptor environment, ISyntaxContext syntaxContext, ICodeContext codeContext) {
            // The explicit cast throws InvalidCastException if the factory returns an object of
            // another type for DefaultStrategy.
            return (IDeclarationSearchStrategy<IList<IDeclaration>>)zalbeLiaFactory.CreateObject(ZalbeLiaObjectType.DefaultStrategy, Feature, environment, syntaxContext, codeContext);
        }

        protected virtual DataProviderResult ProcessSearchResult(IRepositorySearchResult<IList<IDeclaration>> searchResult, IZalbeLiaEnvironmentDescriptor environment, ISyntaxContext syntaxContext) {
            // searchResult.Result is returned as is whether or not the search was incomplete.
            bool isIncomplete = this.UpdateIncomplete(searchResult.IncompleteInfo);
            return new DataProviderResult(searchResult.Result, isIncomplete);
        }

    }

}
