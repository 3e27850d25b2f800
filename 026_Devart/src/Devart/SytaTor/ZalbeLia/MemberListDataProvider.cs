/*
 * Builds a completion list for a member-list context by combining repository declarations,
 * keywords and code snippets into one untyped list. GetList clears the stored state, records the
 * environment, syntax context and code context, and then calls GetDeclarations. GetDeclarations
 * creates or reuses a search strategy, queries the repository over the legal scopes, can merge in
 * join results, correlates local owners and can sort by priority. IsCacheActual checks a new
 * request against the stored fields, and OnChanged clears the incomplete flag when the repository
 * reports changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.ZalbeLia
{


    /// <summary>
    /// Class which provides members, using a specified code context. 
    /// </summary>	
    public class MemberListDataProvider : DataProviderBase
    {
        /// <summary>
        /// Passed to the base class and also used to resolve the members search strategy and the
        /// priority manager.
        /// </summary>
        private IIocContainer _container;
        /// <summary>
        /// Cached strategy that CreateSearchStrategy returns while it is non-null; every reset sets
        /// it back to null.
        /// </summary>
        private IDeclarationSearchStrategy<IList<IDeclaration>> _searchStrategy;
        private IZalbeLiaEnvironmentDescriptor _environment;
        private IMemberListContext _context;
        private ICodeContext _codeContext;
        /// <summary>
        /// True when the last search reported incomplete information. It is exposed as IsLoading
        /// and cleared by a reset or by OnChanged.
        /// </summary>
        private bool _incompleteSearch;
        /// <summary>
        /// Passed only to the join strategies built in FindJoinConditions.
        /// </summary>
        private NameGenerator _nameGenerator;

        /// <summary>
        /// Initializes a new instance of the <see cref="MemberListDataProvider"/> class.
        /// </summary>
        public MemberListDataProvider(IIocContainer container, NameGenerator nameGenerator)
            : base(container)
        {
            _container = container;
            _nameGenerator = nameGenerator;
        }

        #region Methods

        /// <summary>
        /// Reset and update cache
        /// </summary>
        public void Update()
        {
            // Only drops the cached strategy and stored contexts, so IsCacheActual returns false
            // until the next GetList stores new ones.
            Reset_SearchStrategies();
        }

        /// <summary>
        /// Gets a value which indicates whether list is in loading state.
        /// </summary>
        public bool IsLoading
        {
            get { return _incompleteSearch; }
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            // Runs the base-class reset first, then clears this class's search state.
            this.Reset();
            this.Reset_SearchStrategies();
        }
        /// <summary>
        /// Stores the values that CreateSearchStrategy, FindJoinConditions, GetDeclarations and
        /// IsCacheActual read.
        /// </summary>
        private void SetInternalState(IZalbeLiaEnvironmentDescriptor environment, IMemberListContext context, ICodeContext codeContext)
        {
            _environment = environment;
            _context = context;
            _codeContext = codeContext;
        }
        /// <summary>
        /// Gets the list of ICompletionItems
        /// </summary>
        public IList GetList(EntireContext entireContext, bool addSnippets, out LocalOwners localOwners)
        {
            // Holds mixed item types in a fixed order: declarations first, then keywords, then
            // snippets.
            ArrayList result = new ArrayList();
            localOwners = null;
            IMemberListContext context = entireContext.SyntaxContext as IMemberListContext;
            ICodeContext codeContext = entireContext.CodeContext;

            // Clearing before storing keeps CreateSearchStrategy from reusing a strategy built for
            // an earlier context.
            Reset_SearchStrategies();
            SetInternalState(entireContext.Environment, context, codeContext);

            // With no environment, a syntax context that is not an IMemberListContext, or an empty
            // code context, neither members nor keywords are added; snippets may still follow when
            // an environment is set.
            if (entireContext.Environment != null && context != null && codeContext != null && !codeContext.IsEmpty)
            {
                // Members are searched only when a type filter is set and is not None; keywords
                // can still be added without it.
                if (codeContext.TypeFilter != null && codeContext.TypeFilter != DeclarationType.None)
                {					
                    IRepositorySearchResult<IList<IDeclaration>> searchResult = GetDeclarations(out localOwners);					
                    // GetDeclarations can return null when the repository or strategy is missing,
                    // in which case no members are added.
                    _incompleteSearch = searchResult != null && searchResult.IncompleteInfo.IsIncomplete;
                    IList<IDeclaration> declarations = searchResult != null ? searchResult.Result : null;
                    
                    // add members
                    if (declarations != null)
                    {						
                        for (int i = 0; i < declarations.Count; i++)
                        {
                            result.Add(declarations[i]);
                        }
                    }
                }
                // add keywords
                if (codeContext.Keywords != null && context.SearchCriteria.Count == 0 && !context.IsStartQuoteTyped)
                {
                    for (int i = 0; i < codeContext.Keywords.Count; i++)
                        result.Add(codeContext.Keywords[i]);
                }
            }

            // Reads _environment, which was just set from entireContext, so snippets are added
            // even when the syntax context is not a member-list context.
            if (addSnippets && _environment != null)
            {
                // add snippets
                IList<ICodeFragment> snippets = ServiceManager.GetService<ICodeSnippetService>().GetSnippets(_environment.FactoryId);
                if (snippets != null)
                {
                    for (int i = 0; i < snippets.Count; i++)
                    {
                        // Snippets with a null or empty shortcut are skipped.
                        if (!string.IsNullOrEmpty(snippets[i].Shortcut))
                        {
                            result.Add(snippets[i]);
                        }
                    }
                }
            }

            // Leaves the stored fields matching this call, which IsCacheActual compares against
            // later.
            this.SetInternalState(entireContext.Environment, context, codeContext);

            return result;
        }

        protected override void OnChanged(IScope scope, IList<DeclarationUpdateInfo> declarations)
        {
            // A repository change clears the loading flag before the base class handles the
            // update.
            _incompleteSearch = false;
            base.OnChanged(scope, declarations);
        }

        #region Private Stuff
        private void Reset_SearchStrategies()
        {
            // With the strategy nulled, the next CreateSearchStrategy resolves a fresh one from
            // the container.
            _searchStrategy = null;             
            _environment = null;
            _context = null;
            _codeContext = null;
            _incompleteSearch = false;
        }

        private IDeclarationSearchStrategy<IList<IDeclaration>> CreateSearchStrategy()
        {            
            if (_searchStrategy != null)
            {
                return _searchStrategy;
            }
            
            SearchStrategyParameters parameters = new SearchStrategyParameters
                                                      {
                                                          Environment = _environment, 
                                                          SyntaxContext = _context, 
                                                          CodeContext = _codeContext
                                                      };
            // Resolves a new strategy from the current fields. The result is not cached here;
            // GetDeclarations stores it in _searchStrategy.
            return _container.Resolve<DeclarationMembersSearchStrategy>(parameters);
        }

        /// <summary>
        /// Determines whether the cache is actual for the specified parameters
        /// </summary>
        public bool IsCacheActual(IZalbeLiaEnvironmentDescriptor environment, ISyntaxContext syntaxContext, ICodeContext codeContext)
        {
            // Missing or empty inputs never count as cached.
            if (environment == null || syntaxContext == null || codeContext == null || codeContext.IsEmpty)
            {
                return false;
            }            
            // Environment and code context must be the same references that were stored by the
            // last GetList.
            if (environment != _environment || codeContext != _codeContext)
            {
                return false;
            }
            // Only the Start of the syntax context is compared. For example, a stored Start of 10
            // and a new Start of 10 count as actual while loading is finished.
            bool actual = _context != null && syntaxContext.Start == _context.Start;
            // While a search is still incomplete, the cache is reported stale so the caller
            // fetches again.
            if ( actual && this.IsLoading )
            {
                return false;
            }
            return actual;
        }

        #region Search Methods

        private void FindJoinConditions(IRepositorySearchResult<IList<IDeclaration>> foundDeclarations)
        {
            IDeclarationRepository declarationRepository = ServiceManager.GetService<IDeclarationRepository>();

            IDeclarationSearchStrategy<IList<IDeclaration>> joinStrategy = null;
            IRepositorySearchResult<IList<IDeclaration>> joinConditions = null;
            SearchStrategyParameters parameters = new SearchStrategyParameters {Environment = _environment, SyntaxContext = _context, CodeContext = _codeContext};
            // JoinCondition is checked first, so when both flags are set only join conditions are
            // searched, and only in the active scope.
            if ((_codeContext.TypeFilter & DeclarationType.JoinCondition) != 0)
            {                
                joinStrategy = new JoinConditionsCompletionsSearchStrategy(_container, parameters, _nameGenerator);
                joinConditions = declarationRepository.GetDeclarations<IList<IDeclaration>>(joinStrategy, new List<string> { _environment.ActiveScope });                
            }
            else if ((_codeContext.TypeFilter & DeclarationType.JoinClause) != 0)
            {
                joinStrategy = new JoinCompletesSearchStrategy(_container, parameters, _nameGenerator);
                // Join clauses are searched across all legal scopes.
                joinConditions = declarationRepository.GetDeclarations<IList<IDeclaration>>(joinStrategy, new List<string>(_environment.LegalScopes));
            }
            
            if (joinConditions != null)
            {
                // Concatenates the found declarations followed by the join results into a new list
                // sized to hold both.
                foundDeclarations.MergeSearchResults(joinConditions, (list1, list2) =>
                    {
                        List<IDeclaration> list = new List<IDeclaration>(list1.Count + list2.Count);
                        list.AddRange(list1);
                        list.AddRange(list2);
                        return list;
                    });
            }
        }       

        #endregion

        private IRepositorySearchResult<IList<IDeclaration>> GetDeclarations(out LocalOwners localOwners)
        {            
            localOwners = null;

            IDeclarationRepository repository = ServiceManager.GetService<IDeclarationRepository>();
            // Returns null so GetList adds no members and leaves the loading flag false.
            if (repository == null)
            {
                return null;
            }
            
            _searchStrategy = CreateSearchStrategy();
            if (_searchStrategy == null)
            {
                return null;
            }

            // The main search covers every legal scope of the environment.
            IRepositorySearchResult<IList<IDeclaration>> declarations = repository.GetDeclarations(_searchStrategy, _environment.LegalScopes);
            
            // The join search runs only when the code context has this flag set.
            if (_codeContext.GetFlag("SupportsClauseComplete"))
            {
                FindJoinConditions(declarations);
            }

            // The owners' incomplete info is folded into the declarations result, so IsLoading
            // reflects either search being incomplete.
            IRepositorySearchResult<LocalOwners> owners = repository.GetLocalOwnersCorrelated(_context, _codeContext, _environment);

            declarations.IncompleteInfo.CombineIncomplete(owners.IncompleteInfo);
            localOwners = owners.Result;

            // Sorting is optional and follows the comparer settings kept by the priority manager
            // under the code context's name.
            if (_codeContext.GetFlag("NeedSortItems"))
            {
                //use priority by default
                var priorities = _container.Resolve<IDeclarationsPriorityManager>();
                DeclarationComparerSettings comparerSettings = priorities
                    .GetComparer(_codeContext.Name);
                DeclarationPriorityComparer comparer = new DeclarationPriorityComparer(comparerSettings, true, _context, _codeContext, localOwners);
                
                // A stable sort keeps the repository order among declarations of equal priority.
                Algorithms.StableSortInPlace(declarations.Result, comparer);
            }
            // Passes the combined incomplete info to the base class.
            this.UpdateIncomplete(declarations.IncompleteInfo);			
            return declarations;
        }

        #endregion		
        #endregion
    }
}
