/*
 * Builds the item list for a member list popup from three kinds of sources: declarations found in
 * the declaration repository, the code context's keywords, and code snippets. GetList first drops
 * the stored state and records the environment, syntax and code contexts of the request. The
 * search methods then read those fields, so SetContexts has to run before any search. A repository
 * search strategy is resolved from the container, join suggestions may be merged in, and the
 * result may be sorted by priority. IsCacheActual compares later requests against the stored
 * contexts and the isLoading flag, which OnChanged clears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Provides information for "show memberlist" action.
    /// Cuts the data according to the filter.
    /// </summary>
    public class MemberListDataProvider : DataProviderBase
    {
        #region fields

        /// <summary>
        /// Resolves the search strategy and the priority manager, and is handed to the join search
        /// strategies.
        /// </summary>
        private Shell.IIocContainer container;

        /// <summary>
        /// Reused by CreateSearchStrategy while it is non-null; ClearCache sets it back to null.
        /// </summary>
        private IDeclarationSearchStrategy<IList<IDeclaration>> searchStrategy;

		#region parsed context

		/// <summary>
		/// These contexts are set by SetContexts, read by the search methods and IsCacheActual, and
		/// nulled by ClearCache.
		/// </summary>
		private IZalbeLiaEnvironmentDescriptor environment;
		private IMemberListContext syntaxContext;
		private ICodeContext codeContext;

		#endregion parsed context

		/// <summary>
		/// True when the last search reported incomplete information; ClearCache and OnChanged set
		/// it back to false.
		/// </summary>
		private bool isLoading;

		/// <summary>
		/// Passed only to the join clause and join condition search strategies.
		/// </summary>
		private NameGenerator nameGenerator;
        #endregion

        #region constructors

        public MemberListDataProvider(Shell.IIocContainer container, NameGenerator nameGenerator)
            : base(container)
        {
            this.container = container;
			this.nameGenerator = nameGenerator;
		}
        #endregion

		#region public
		/// <summary>
		/// Once the stored contexts are nulled, IsCacheActual returns false for every request until
		/// GetList stores new ones.
		/// </summary>
		public void Update()
		{
			ClearCache();
		}

        public bool IsLoading
        {
            get { return this.isLoading; }
        }
        
        public void Clear()
        {
            Reset();
            ClearCache();
        }
        #endregion public

        #region private

        private void SetContexts(IZalbeLiaEnvironmentDescriptor environment, IMemberListContext syntaxContext, ICodeContext codeContext)
        {
            this.environment = environment;
            this.syntaxContext = syntaxContext;
            this.codeContext = codeContext;
        }

        private void ClearCache()
        {
            searchStrategy = null;
            this.environment = null;
            this.syntaxContext = null;
            this.codeContext = null;
            this.isLoading = false;
        }

        /// <summary>
        /// Builds the strategy parameters from the current fields, so the contexts must already be
        /// stored through SetContexts.
        /// </summary>
        private IDeclarationSearchStrategy<IList<IDeclaration>> CreateSearchStrategy()
        {
            if (searchStrategy != null) return searchStrategy;
            SearchStrategyParameters searchParams = new SearchStrategyParameters()
            {
                Environment = this.environment,
                SyntaxContext = this.syntaxContext,
                CodeContext = this.codeContext
            };
            DeclarationMembersSearchStrategy strategy;
			strategy = container.Resolve<DeclarationMembersSearchStrategy>(searchParams);
            return strategy;
        }
        #endregion private

        #region costil

        /// <summary>
        /// Returns true only when the environment and code context are the same instances as the
        /// stored ones, a syntax context is stored, both syntax contexts share the same Start, and
        /// no search is still loading.
        /// </summary>
        public bool IsCacheActual(IZalbeLiaEnvironmentDescriptor environment, ISyntaxContext syntaxContext, ICodeContext codeContext)
        {
            if (environment == null || syntaxContext == null || codeContext == null || codeContext.IsEmpty)
                return false;

            if ((environment != this.environment) || (codeContext != this.codeContext))
                return false;

            bool isSyntaxContextNotLoaded = ((this.syntaxContext != null) && (syntaxContext.Start == this.syntaxContext.Start));
            // Example: same instances and same Start, but the last result was incomplete, so this
            // returns false and the list is fetched again.
            if (isSyntaxContextNotLoaded && IsLoading) return false;

            return isSyntaxContextNotLoaded;
        }

        /// <summary>
        /// Adds join or join condition suggestions to the found declarations, depending on the type filter.
        /// </summary>
        /// <param name="foundDeclarations">Search result the suggestions are merged into.</param>
        private void GetJoinSuggestions(IRepositorySearchResult<IList<IDeclaration>> foundDeclarations)
        {
            IDeclarationRepository repo = Shell.ServiceManager.GetService<IDeclarationRepository>();
            IDeclarationSearchStrategy<IList<IDeclaration>> joinSearchStrategy = null;
            IRepositorySearchResult<IList<IDeclaration>> joinDeclarations = null;
            SearchStrategyParameters searchParams = new SearchStrategyParameters()
            {
                Environment = this.environment,
                SyntaxContext = this.syntaxContext,
                CodeContext = this.codeContext
            };
            
            // The JoinCondition bit is tested first, so when both bits are set only condition
            // suggestions are gathered. Conditions are searched in the active scope only, while
            // join clauses are searched in all legal scopes.
            if ((this.codeContext.TypeFilter & DeclarationType.JoinCondition) != 0)
            {
                joinSearchStrategy = new JoinConditionsCompletionsSearchStrategy(container, searchParams, nameGenerator);
                joinDeclarations = repo.GetDeclarations<IList<IDeclaration>>(joinSearchStrategy, new List<string>() { environment.ActiveScope });
            }
            else if ((this.codeContext.TypeFilter & DeclarationType.JoinClause) != 0)
            {
                joinSearchStrategy = new JoinCompletesSearchStrategy(container, searchParams, nameGenerator);
                joinDeclarations = repo.GetDeclarations<IList<IDeclaration>>(joinSearchStrategy,  new List<string>(this.environment.LegalScopes));
            }

            if (joinDeclarations != null)
            {
                // The merge delegate concatenates the two lists, the first one followed by the
                // second. Lists of 3 and 2 items give a new list of 5.
                foundDeclarations.MergeSearchResults(joinDeclarations,
                    delegate (IList<IDeclaration> list1, IList<IDeclaration> list2)
                    {
                        List<IDeclaration> joinCompletes = new List<IDeclaration>(list1.Count + list2.Count);
                        joinCompletes.AddRange(list1);
                        joinCompletes.AddRange(list2);
                        return joinCompletes;
                    });
            }
        }

        /// <summary>
        /// Returns null, with localOwners null, when there is no repository or no strategy.
        /// Otherwise the result also carries the incomplete information of the local owners lookup.
        /// </summary>
        private IRepositorySearchResult<IList<IDeclaration>> SearchDeclarations(out LocalOwners localOwners)
		{
			localOwners = null;
			IDeclarationRepository repo = Shell.ServiceManager.GetService<IDeclarationRepository>();
			if (repo == null) return null;

			searchStrategy = CreateSearchStrategy();
			if (searchStrategy == null)
			return null;
            IRepositorySearchResult<IList<IDeclaration>> foundDeclarations = repo
                                .GetDeclarations<IList<IDeclaration>>(
                                    searchStrategy,
                                    environment.LegalScopes);

            // Join suggestions are added only when a JoinCompletion feature is registered and the
            // code context sets the SupportsClauseComplete flag.
            if (((Shell.IIocContainerBuilder)Shell.ServiceManager.Container).IsRegistered<IFeature>("JoinCompletion")
                && ZalbeLiaExtensionUtils.GetFlag(codeContext, "SupportsClauseComplete"))
            {
                GetJoinSuggestions(foundDeclarations);
            }
            
            IRepositorySearchResult<LocalOwners> tempResult = ZalbeLiaExtensionUtils.GetLocalOwnersCorrelated(repo, syntaxContext, codeContext, environment);
			// Combining the local owners' incomplete state means that either lookup still loading
			// marks the whole result as incomplete.
			foundDeclarations.IncompleteInfo.CombineIncomplete(tempResult.IncompleteInfo);
			localOwners = tempResult.Result;
			if(ZalbeLiaExtensionUtils.GetFlag(codeContext, "NeedSortItems"))
			{
				DeclarationPriorityComparer comparer = new DeclarationPriorityComparer(container.Resolve<IDeclarationsPriorityManager>().GetComparer(codeContext.Name), true, syntaxContext, codeContext, localOwners);
				// A stable sort keeps declarations of equal priority in the order the repository
				// returned them.
				Wintellect.PowerCollections.Algorithms.StableSortInPlace<IDeclaration>(foundDeclarations.Result, comparer);
			}
			UpdateIncomplete(foundDeclarations.IncompleteInfo);

            return foundDeclarations;
        }

        #endregion

		#region overridden
          
        #region providing list

        /// <summary>
        /// Items are added in a fixed order: declarations first, then keywords, then snippets.
        /// </summary>
        public IList GetList(EntireContext entireContext, bool addSnippets, out LocalOwners localOwners)
        {
            ArrayList list = new ArrayList();
			localOwners = null;

			// A syntax context that is not an IMemberListContext becomes null here, which skips
			// both declarations and keywords.
			IMemberListContext syntaxContext = entireContext.SyntaxContext as IMemberListContext;
			ICodeContext codeContext = entireContext.CodeContext;

            // The old state is dropped and this request's contexts are stored before searching,
            // because the search reads them from fields.
            ClearCache();
            SetContexts(entireContext.Environment, syntaxContext, codeContext);

            if (entireContext.Environment != null 
				&& syntaxContext != null 
				&& codeContext != null
				&& !codeContext.IsEmpty)
            {
                // A None type filter means no declarations are requested, so only keywords and
                // snippets can be added.
                if (codeContext.TypeFilter != null && codeContext.TypeFilter != DeclarationType.None)
                {
					// A null result here, from a missing repository or strategy, adds no
					// declarations.
					IRepositorySearchResult<IList<IDeclaration>> searchResult = SearchDeclarations(out localOwners);
                    // This flag drives IsCacheActual, which keeps refusing the stored contexts
                    // until the data is complete or OnChanged runs.
                    this.isLoading = searchResult != null && searchResult.IncompleteInfo.IsIncomplete;
                    IList<IDeclaration> foundDeclarations = searchResult != null ? searchResult.Result : null;
					if(foundDeclarations != null)
					{
						for(int i = 0; i < foundDeclarations.Count; i++)
						{
							list.Add(foundDeclarations[i]);
						}
					}
                }

                // Keywords are offered only when nothing has been typed into the search criteria
                // and no opening quote is present.
                if (codeContext.Keywords != null 
					&& syntaxContext.SearchCriteria.Count == 0 
					&& !syntaxContext.IsStartQuoteTyped)
                {
                    for (int i = 0; i < codeContext.Keywords.Count; i++)
                    {
                        list.Add(codeContext.Keywords[i]);
                    }
                }
            }

            if (addSnippets && environment != null)
            {
                ICodeSnippetService service = Shell.ServiceManager.GetService<ICodeSnippetService>();
                IList<ICodeFragment> snippets = service.GetSnippets(environment.FactoryId);
                // Snippets with a null or empty shortcut are skipped.
                if (snippets != null)
                    for (int i = 0; i < snippets.Count; i++)
                        if (!string.IsNullOrEmpty(snippets[i].Shortcut))
                            list.Add(snippets[i]);
            }

            SetContexts(entireContext.Environment, syntaxContext, codeContext);
			return list;
		}

        #endregion providing list

        /// <summary>
        /// A repository change clears the loading flag before the base handling runs, so
        /// IsCacheActual can return true again for unchanged contexts.
        /// </summary>
        protected override void OnChanged(IScope scope,  IList<DeclarationUpdateInfo> declarations)
        {
            this.isLoading = false;
            base.OnChanged(scope, declarations);
        }
        #endregion overridden
    }
}
