/*
 * Builds the candidate list for a member list. It gathers declarations found by a repository
 * search strategy, optionally adds join completions, and sorts by priority when the code context
 * asks for it. Keywords are added when nothing has been typed yet, and so are code snippets that
 * have a shortcut. Each GetList call resets the cache and records the syntax and code contexts it
 * ran with, so IsCacheActual can tell a caller whether the previous list still fits. IsLoading
 * follows the search's incomplete info and is cleared by a repository change or a reset. Event
 * arguments for a checked completion item sit alongside.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Wintellect.PowerCollections;
using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators;

namespace Devart.SytaTor.ZalbeLia
{
	public class MemberListDataProvider : DataProviderBase
	{
		public MemberListDataProvider(IIocContainer container, IZalbeLiaEnvironmentDescriptor environment) : base(container)
		{
			this.iocContainer = container;
			this.environmentDescriptor = environment;
		}

		/// <summary>
		/// Declared with new, so this hides the base member: a call through a DataProviderBase
		/// reference runs the base Update instead of this reset.
		/// </summary>
		public new void Update()
		{
			this.ResetCache();
		}

		public bool IsLoading
		{
			get
			{
				return this.isLoading;
			}
			private set
			{
				this.isLoading = value;
			}
		}

		public new void Clear()
		{
			this.ResetCache();
		}

		private void SetCachedContext(IMemberListContext memberListContext, ICodeContext codeContext)
		{
			this.cachedMemberListContext = memberListContext;
			this.cachedCodeContext = codeContext;
		}

		/// <summary>
		/// localOwners stays null unless a declaration search runs; order of the result is
		/// declarations, then keywords, then snippets.
		/// </summary>
		public IList GetList(EntireContext entireContext, bool addSnippets, out LocalOwners localOwners)
		{
			ArrayList arrayList = new ArrayList();
			localOwners = null;
			// The as cast yields null when the syntax context is not a member-list context, which
			// skips declarations and keywords but still allows snippets.
			IMemberListContext memberListContext = entireContext.SyntaxContext as IMemberListContext;
			ICodeContext codeContext = entireContext.CodeContext;
			this.ResetCache();
			this.SetCachedContext(memberListContext, codeContext);
			if (entireContext.Environment != null && memberListContext != null && codeContext != null && !codeContext.IsEmpty)
			{
				// A null or None type filter skips the repository search entirely.
				if (codeContext.TypeFilter != null && codeContext.TypeFilter != DeclarationType.None)
				{
					IRepositorySearchResult<IList<IDeclaration>> repositorySearchResult = this.SearchDeclarations(out localOwners, memberListContext, codeContext);
					if (repositorySearchResult != null)
					{
						arrayList.AddRange((ICollection)repositorySearchResult.Result);
						// Incomplete results mark the provider as loading, which keeps
						// IsCacheActual false until OnChanged clears the flag.
						this.IsLoading = repositorySearchResult.IncompleteInfo.IsIncomplete;
					}
				}
				// Keywords are offered only before any search criteria exist and when no opening
				// quote has been typed.
				if (codeContext.Keywords != null && ((ISyntaxContext)memberListContext).SearchCriteria.Count == 0 && !memberListContext.IsStartQuoteTyped)
				{
					arrayList.AddRange((ICollection)codeContext.Keywords);
				}
			}
			if (addSnippets && ServiceManager.Features.IsAvailable("CodeSnippets"))
			{
				IList<ICodeFragment> snippets = ServiceManager.GetService<ICodeSnippetService>().GetSnippets(this.environmentDescriptor.FactoryId);
				// A null snippet list makes collection null through the null-conditional, so
				// nothing is added.
				ICollection collection = snippets?.Where((ICodeFragment s) => !string.IsNullOrEmpty(s.Shortcut)).ToArray<ICodeFragment>();
				if (collection != null)
				{
					arrayList.AddRange(collection);
				}
			}
			this.SetCachedContext(memberListContext, codeContext);
			return arrayList;
		}

		protected override void OnChanged(global::Devart.SytaTor.IScope scope, global::System.Collections.Generic.IList<DeclarationUpdateInfo> declarations)
		{
			// Cleared before the base handler runs, so a repository change lets the cached list
			// count as actual again.
			this.IsLoading = false;
			base.OnChanged(scope, declarations);
		}

		/// <summary>
		/// Resolved once and reused by both join search strategies.
		/// </summary>
		private NameGenerator GetNameGenerator()
		{
			if (this.nameGenerator == null)
			{
				this.nameGenerator = this.iocContainer.Resolve<NameGenerator>(Array.Empty<object>());
			}
			return this.nameGenerator;
		}

		private void ResetCache()
		{
			this.cachedSearchStrategy = null;
			this.cachedMemberListContext = null;
			this.cachedCodeContext = null;
			this.IsLoading = false;
		}

		/// <summary>
		/// Returns the cached strategy if one exists; because GetList resets the cache first, each
		/// GetList resolves a fresh strategy. Storing it is left to SearchDeclarations.
		/// </summary>
		private IDeclarationSearchStrategy<IList<IDeclaration>> GetSearchStrategy(ISyntaxContext iSyntaxContext, ICodeContext iCodeContext)
		{
			if (this.cachedSearchStrategy != null)
			{
				return this.cachedSearchStrategy;
			}
			SearchStrategyParameters arg = new SearchStrategyParameters
			{
				Environment = this.environmentDescriptor,
				SyntaxContext = iSyntaxContext,
				CodeContext = iCodeContext
			};
			return this.iocContainer.Resolve<DeclarationMembersSearchStrategy>(new object[] { arg });
		}

		/// <summary>
		/// The cache holds only if the same code context instance is passed, the start matches the
		/// cached member list context and loading is finished. For example, a cached start of 12
		/// and a query start of 15 gives false.
		/// </summary>
		public bool IsCacheActual(ISyntaxContext syntaxContext, ICodeContext codeContext)
		{
			if (syntaxContext == null)
			{
				return false;
			}
			if (codeContext == null || codeContext.IsEmpty)
			{
				return false;
			}
			if (codeContext != this.cachedCodeContext)
			{
				return false;
			}
			bool flag = this.cachedMemberListContext != null && syntaxContext.Start == ((ISyntaxContext)this.cachedMemberListContext).Start;
			return flag && !this.IsLoading;
		}

		/// <summary>
		/// JoinCondition wins over JoinClause when both bits are set. Conditions are searched only
		/// in the active scope, clauses in all legal scopes.
		/// </summary>
		private void MergeJoinCompletions(IRepositorySearchResult<IList<IDeclaration>> combinedResults, ISyntaxContext syntaxContext, ICodeContext codeContext)
		{
			IDeclarationRepository declarationRepository = ServiceManager.GetService<IDeclarationRepository>();
			IDeclarationSearchStrategy<IList<IDeclaration>> strategy = null;
			IRepositorySearchResult<IList<IDeclaration>> repositorySearchResult = null;
			SearchStrategyParameters arg = new SearchStrategyParameters
			{
				Environment = this.environmentDescriptor,
				SyntaxContext = syntaxContext,
				CodeContext = codeContext
			};
			if ((codeContext.TypeFilter & DeclarationType.JoinCondition) != (BitSet)0UL)
			{
				strategy = new JoinConditionsCompletionsSearchStrategy(this.iocContainer, arg, this.GetNameGenerator());
				repositorySearchResult = declarationRepository.GetDeclarations<IList<IDeclaration>>(strategy, new List<string>
				{
					this.environmentDescriptor.ActiveScope
				});
			}
			else if ((codeContext.TypeFilter & DeclarationType.JoinClause) != (BitSet)0UL)
			{
				strategy = new JoinCompletesSearchStrategy(this.iocContainer, arg, this.GetNameGenerator());
				repositorySearchResult = declarationRepository.GetDeclarations<IList<IDeclaration>>(strategy, new List<string>(this.environmentDescriptor.LegalScopes));
			}
			if (repositorySearchResult != null)
			{
				// The merge function concatenates the first list and then the second into a list
				// presized to their combined count.
				combinedResults.MergeSearchResults(repositorySearchResult, (IList<IDeclaration> list1, IList<IDeclaration> list2) =>
				{
					List<IDeclaration> list3 = new List<IDeclaration>(list1.Count + list2.Count);
					list3.AddRange(list1);
					list3.AddRange(list2);
					return list3;
				});
			}
		}

		/// <summary>
		/// Order matters: join results are merged before sorting so they are ranked with the rest,
		/// and local owners are needed by the comparer.
		/// </summary>
		private IRepositorySearchResult<IList<IDeclaration>> SearchDeclarations(out LocalOwners localOwners, ISyntaxContext iSyntaxContext, ICodeContext iCodeContext)
		{
			localOwners = null;
			IDeclarationRepository service = ServiceManager.GetService<IDeclarationRepository>();
			if (service == null)
			{
				return null;
			}
			this.cachedSearchStrategy = this.GetSearchStrategy(iSyntaxContext, iCodeContext);
			IDeclarationSearchStrategy<IList<IDeclaration>> declarationSearchStrategy = this.cachedSearchStrategy;
			if (declarationSearchStrategy == null)
			{
				return null;
			}
			IRepositorySearchResult<IList<IDeclaration>> repositorySearchResult = service.GetDeclarations<IList<IDeclaration>>(declarationSearchStrategy, this.environmentDescriptor.LegalScopes);
			if (ServiceManager.Features.IsAvailable("JoinCompletion") && iCodeContext.GetFlag("SupportsClauseComplete"))
			{
				this.MergeJoinCompletions(repositorySearchResult, iSyntaxContext, iCodeContext);
			}
			IRepositorySearchResult<LocalOwners> localOwnersCorrelated = ZalbeLiaExtensionUtils.GetLocalOwnersCorrelated(service, iSyntaxContext, iCodeContext, this.environmentDescriptor);
			// Folds the local owners' incomplete state into the result, so IsLoading also reflects
			// that lookup.
			repositorySearchResult.IncompleteInfo.CombineIncomplete(localOwnersCorrelated.IncompleteInfo);
			localOwners = localOwnersCorrelated.Result;
			if (iCodeContext.GetFlag("NeedSortItems"))
			{
				DeclarationPriorityComparer comparer = new DeclarationPriorityComparer(this.iocContainer.Resolve<IDeclarationsPriorityManager>(Array.Empty<object>()).GetComparer(iCodeContext.Id), true, iSyntaxContext, iCodeContext, localOwners);
				// A stable sort keeps repository order among declarations of equal priority.
				Algorithms.StableSortInPlace<IDeclaration>(repositorySearchResult.Result, comparer);
			}
			this.UpdateMemberList(repositorySearchResult.IncompleteInfo);
			return repositorySearchResult;
		}

		/// <summary>
		/// Being async void, the caller does not wait for UpdateIncomplete to finish.
		/// </summary>
		public async void UpdateMemberList(IIncompletesStorage storage)
		{
			await this.UpdateIncomplete(storage);
		}

		private readonly IIocContainer iocContainer;

		private readonly IZalbeLiaEnvironmentDescriptor environmentDescriptor;

		/// <summary>
		/// Set by SearchDeclarations and cleared by ResetCache; GetSearchStrategy returns it when
		/// present.
		/// </summary>
		private IDeclarationSearchStrategy<IList<IDeclaration>> cachedSearchStrategy;

		/// <summary>
		/// Compared by Start in IsCacheActual.
		/// </summary>
		private IMemberListContext cachedMemberListContext;

		/// <summary>
		/// Compared by reference in IsCacheActual.
		/// </summary>
		private ICodeContext cachedCodeContext;

		private NameGenerator nameGenerator;

		private bool isLoading;
	}

	/// <summary>
	/// Carries the item, its internal index and the new check state for a check change.
	/// </summary>
	public class ItemCheckedEventArgs : EventArgs
	{
		public ItemCheckedEventArgs(ICompletionItem item, int internalIndex, CheckState checkState)
		{
			this.item = item;
			this.internalIndex = internalIndex;
			this.checkState = checkState;
		}

		public ICompletionItem Item
		{
			get
			{
				return this.item;
			}
		}

		public int InternalIndex
		{
			get
			{
				return this.internalIndex;
			}
		}

		public CheckState CheckState
		{
			get
			{
				return this.checkState;
			}
		}

		/// <summary>
		/// Only CheckState.Checked counts; Indeterminate and Unchecked both give false.
		/// </summary>
		public bool IsChecked
		{
			get
			{
				return this.checkState == CheckState.Checked;
			}
		}

		private ICompletionItem item;

		private int internalIndex;

		private CheckState checkState;
	}
}
