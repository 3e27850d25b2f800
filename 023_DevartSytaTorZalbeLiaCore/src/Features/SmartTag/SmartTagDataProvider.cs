/*
 * Runs smart-tag lookups against the declaration repository taken from ServiceManager. GetList
 * picks a searcher by the context's allowed type and queries the environment's legal scopes.
 * UpdateDeclaration looks up a given declaration again through OriginalDeclarationSearchStrategy,
 * using the active scope and default owners. Both return null when no repository service is
 * registered, so callers must handle a null result as well as a search result.
 */
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.Shell;
using System.Collections.Generic;

using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using Devart.SytaTor.ZalbeLia.Core.Internal;

namespace Devart.SytaTor.ZalbeLia.Core.Features.SmartTag
{
    public class SmartTagDataProvider : DataProviderBase
    {
        /// <summary>
        /// Passed to each searcher that GetList creates.
        /// </summary>
        private readonly IIocContainer container;

        public SmartTagDataProvider(IIocContainer container) : base(container)
        {
            this.container = container;
        }

        public IRepositorySearchResult<IList<IDeclaration>> GetList(IZalbeLiaEnvironmentDescriptor environment,
            ISmartTagContext smartTagContext, ICodeContext codeContext)
        {
            IDeclarationRepository repository = ServiceManager.GetService<IDeclarationRepository>();
            if (repository == null)
            {
                return null;
            }

            // The smart-tag context is passed as the syntax context, so the searcher reads the
            // entered name and allowed type from it.
            SearchStrategyParameters parameters = new SearchStrategyParameters()
            {
                SyntaxContext = smartTagContext,
                CodeContext = codeContext,
                Environment = environment
            };

            // ColumnOrTable contexts get SmartTagColumnOrTableSearcher, held here through the
            // SmartTagAnySearcher type; every other allowed type gets SmartTagAnySearcher itself.
            SmartTagAnySearcher searcher =
                smartTagContext.AllowedType == SmartTagAllowedType.ColumnOrTable
                    ? new SmartTagColumnOrTableSearcher(container, parameters)
                    : new SmartTagAnySearcher(container, parameters);

            IRepositorySearchResult<IList<IDeclaration>> result =
                repository.GetDeclarations<IList<IDeclaration>>(searcher, environment.LegalScopes);
            return result;
        }

        public IRepositorySearchResult<IDeclaration> UpdateDeclaration(IZalbeLiaEnvironmentDescriptor environment,
            IDeclaration declaration)
        {
            IDeclarationRepository repository = ServiceManager.GetService<IDeclarationRepository>();
            if (repository == null)
            {
                return null;
            }

            // Default owners are taken at Point.Empty because this method has no caret location to
            // pass.
            IDefaultNameMap defaultOwners = environment.GetDefaultOwners(System.Drawing.Point.Empty);
            SearchStrategyParameters parameters = new SearchStrategyParameters
            {
                ActiveScriptMoniker = environment.ActiveScope,
                DefaultOwners = defaultOwners,
                Environment = environment
            };

            OriginalDeclarationSearchStrategy searchStrategy =
                new OriginalDeclarationSearchStrategy(declaration, parameters);
            IRepositorySearchResult<IDeclaration> result =
                repository.GetDeclarations(searchStrategy, environment.LegalScopes);
            
            return result;
        }
    }
}
