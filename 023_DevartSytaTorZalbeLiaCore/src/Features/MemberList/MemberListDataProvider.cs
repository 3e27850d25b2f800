/*
 * Collects member-list declarations and, separately, join suggestions from the declaration
 * repository. GetList searches only when the syntax context is a member-list context and the code
 * context has a type filter. SearchMembers then runs a container-resolved strategy over all legal
 * scopes, fetches the local owners, merges their incompleteness into the result and sorts it.
 * GetJoinSuggestionsSearchResult is called on its own with the owners GetList returned, and both
 * paths share SortDeclarations and a lazily resolved name generator.
 */
using System.Collections.Generic;
using Wintellect.PowerCollections;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.Shell;
using Devart.Shell.LanguageService;
using Devart.Shell.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Interfaces;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Utils;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia.Core.Features.MemberList
{
    public class MemberListDataProvider : DeclarationMembersProvider
    {
        private readonly IIocContainer container;
        private readonly IZalbeLiaEnvironmentDescriptor environment;
        /// <summary>
        /// Resolved from the container on first use by GetNameGenerator and reused for every later
        /// join strategy.
        /// </summary>
        private NameGenerator nameGenerator;

        public MemberListDataProvider(IIocContainer container, IZalbeLiaEnvironmentDescriptor environment) : base(container)
        {
            this.environment = environment;
            this.container = container;
        }

        /// <summary>
        /// When any precondition fails, no search runs. The model list is then built from a null
        /// result with version 0, and the returned result carries a null search result and null
        /// local owners.
        /// </summary>
        public DeclarationModelListResult GetList(EntireContext entireContext)
        {
            ICodeContext codeContext = entireContext.CodeContext;
            bool canSearch = environment != null && entireContext.SyntaxContext is IMemberListContext && codeContext != null && !codeContext.IsEmpty && codeContext.TypeFilter != null && codeContext.TypeFilter != DeclarationType.None;
            LocalOwners localOwners = null;
            var searchResult = canSearch ? SearchMembers(out localOwners, entireContext.CodeContext, entireContext.SyntaxContext) : null;
            return new DeclarationModelListResult(GetModelList(searchResult?.Result, searchResult?.Version ?? 0), searchResult, localOwners);
        }

        private NameGenerator GetNameGenerator()
        {
            return nameGenerator ?? (nameGenerator = container.Resolve<NameGenerator>());
        }

        private IDeclarationSearchStrategy<IList<IDeclaration>> CreateSearchStrategy(ISyntaxContext syntaxContext, ICodeContext codeContext)
        {
            var parameters = new SearchStrategyParameters
            {
                Environment = environment,
                SyntaxContext = syntaxContext,
                CodeContext = codeContext
            };
            return container.Resolve<DeclarationMembersSearchStrategy>(parameters);
        }

        /// <summary>
        /// Returns null when the JoinCompletion feature is off or the code context lacks the
        /// SupportsClauseComplete flag. A JoinCondition type bit takes precedence and searches only
        /// the active scope; otherwise a JoinClause bit searches every legal scope. With neither
        /// bit set, the result is null.
        /// </summary>
        public IRepositorySearchResult<IList<IDeclaration>> GetJoinSuggestionsSearchResult(LocalOwners localOwners, ISyntaxContext syntaxContext, ICodeContext codeContext)
        {
            if (!ServiceManager.Features.IsAvailable("JoinCompletion") || !ZalbeLiaExtensionUtils.GetFlag(codeContext, "SupportsClauseComplete"))
            {
                return null;
            }
            IDeclarationRepository repository = ServiceManager.GetService<IDeclarationRepository>();
            var parameters = new SearchStrategyParameters
            {
                Environment = environment,
                SyntaxContext = syntaxContext,
                CodeContext = codeContext
            };
            IRepositorySearchResult<IList<IDeclaration>> searchResult = null;
            if ((codeContext.TypeFilter & DeclarationType.JoinCondition) != 0UL)
            {
                var conditionsStrategy = new JoinConditionsCompletionsSearchStrategy(container, parameters, GetNameGenerator());
                searchResult = repository.GetDeclarations(conditionsStrategy, new List<string> { environment.ActiveScope });
            }
            else if ((codeContext.TypeFilter & DeclarationType.JoinClause) != 0UL)
            {
                var clauseStrategy = new JoinCompletesSearchStrategy(container, parameters, GetNameGenerator());
                searchResult = repository.GetDeclarations(clauseStrategy, new List<string>(environment.LegalScopes));
            }
            if (searchResult?.Result != null)
            {
                SortDeclarations(searchResult.Result, localOwners, syntaxContext, codeContext);
            }
            return searchResult;
        }

        /// <summary>
        /// localOwners is cleared first so that it is assigned on the early returns for a missing
        /// repository or strategy.
        /// </summary>
        private IRepositorySearchResult<IList<IDeclaration>> SearchMembers(out LocalOwners localOwners, ICodeContext codeContext, ISyntaxContext syntaxContext)
        {
            localOwners = null;
            IDeclarationRepository repository = ServiceManager.GetService<IDeclarationRepository>();
            if (repository == null)
            {
                return null;
            }
            IDeclarationSearchStrategy<IList<IDeclaration>> strategy = CreateSearchStrategy(syntaxContext, codeContext);
            if (strategy == null)
            {
                return null;
            }
            IRepositorySearchResult<IList<IDeclaration>> searchResult = repository.GetDeclarations(strategy, environment.LegalScopes);
            IRepositorySearchResult<LocalOwners> ownersResult = ZalbeLiaExtensionUtils.GetLocalOwnersCorrelated(repository, syntaxContext, codeContext, environment);
            // Merges the owners search's incompleteness into the member result, so the list
            // reports missing data from either search.
            searchResult.IncompleteInfo.CombineIncomplete(ownersResult.IncompleteInfo);
            localOwners = ownersResult.Result;
            // The owners are fetched before sorting because the comparer is built from them.
            SortDeclarations(searchResult.Result, localOwners, syntaxContext, codeContext);
            return searchResult;
        }

        /// <summary>
        /// Sorts in place only when the code context sets NeedSortItems. Because the sort is
        /// stable, declarations the comparer ranks equal keep their repository order.
        /// </summary>
        private void SortDeclarations(IList<IDeclaration> declarations, LocalOwners localOwners, ISyntaxContext syntaxContext, ICodeContext codeContext)
        {
            if (ZalbeLiaExtensionUtils.GetFlag(codeContext, "NeedSortItems"))
            {
                IComparer<IDeclaration> comparer = container.Resolve<IDeclarationsPriorityManager>().GetComparer(syntaxContext, codeContext, localOwners, false);
                Algorithms.StableSortInPlace(declarations, comparer);
            }
        }
    }
}
