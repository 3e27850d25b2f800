/*
 * Searches declarations through their owners and carries each scope's search on down the chain
 * that NextScope returns. An optional extra owner, given at construction, is added to the local
 * owners of every scope. When loadMembers is set, each matched composite declaration whose members
 * are not loaded yet is queued in the incompletes storage. The base handler then records the
 * match. Candidates must also pass CheckDynamicTable against the active scope before the base
 * criteria apply.
 */
using System.Collections.Generic;

using Devart.SytaTor;

using Devart.SytaTor.ZalbeLia;

using Devart.SytaTor.DeclarationRepository;

using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor.ZalbeLia.Core.Search;
using DeclarationResolver = Devart.SytaTor.ZalbeLia.DeclarationResolver;

namespace G6
{
	internal class OwnerScopeSearchStrategy : OwnersBasedSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
	{
		private IDeclaration additionalOwner;

		private bool loadMembers;

		public OwnerScopeSearchStrategy(IIocContainer container, DeclarationResolver resolver, SearchStrategyParameters parameters, IDeclaration owner, bool loadMembers) : base(container, parameters)
		{
			this.Resolver = resolver;
			this.additionalOwner = owner;
			this.loadMembers = loadMembers;
			return;
		}

		public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage incompletes)
		{
			return base.SearchInScopes(scopes, incompletes);
		}

		/// <summary>
		/// Recursion appends this scope's hits, then those of NextScope(scope), then that scope's
		/// next, until null. For scopes A→B→C the result is A's hits, then B's, then C's, with no
		/// duplicate removal.
		/// </summary>
		protected override List<IDeclaration> SearchInScopeInternal(IScope scope, IIncompletesStorage incompletes)
		{
			List<IDeclaration> list = base.SearchInScopeInternal(scope, incompletes);
			IScope nextScope = OwnersBasedSearchStrategy.NextScope(scope);
			if (nextScope != null)
			{
				list.AddRange(this.SearchInScopeInternal(nextScope, incompletes));
			}
			return list;
		}

		/// <summary>
		/// Returns true only when an update was queued; MatchedDeclarationHandler ignores the
		/// result.
		/// </summary>
		private bool RequestMembersLoad(IDeclaration declaration, IIncompletesStorage incompletes)
		{
			ICompositeDeclaration compositeDeclaration = declaration as ICompositeDeclaration;
			if (compositeDeclaration != null && compositeDeclaration.Members.NeedLoadMembers)
			{
				DeclarationUpdateInfo updateInfo = ZalbeLiaUtils.GetUpdateInfo(compositeDeclaration, DeclarationUpdateReason.Reference, compositeDeclaration.Members.LoadUpMask);
				incompletes.AddUpdateInfo(updateInfo);
				return true;
			}
			return false;
		}

		protected override void MatchedDeclarationHandler(List<IDeclaration> result, TreeBasedDeclarationSearchStrategy.DeclarationMatch match, IIncompletesStorage incompletes)
		{
			// The load request is queued before the base handler adds the match, so the update is
			// pending whatever the base does with it.
			if (this.loadMembers)
			{
				this.RequestMembersLoad(match.Declaration, incompletes);
			}
			base.MatchedDeclarationHandler(result, match, incompletes);
		}

		protected override bool IsDeclarationAllowed(IDeclaration declaration, IDeclarationSearchCriteria criteria)
		{
			return OwnersBasedSearchStrategy.CheckDynamicTable(declaration, this.activeScope) && base.IsDeclarationAllowed(declaration, criteria);
		}

		protected override LocalOwners GetAvailableLocalOwners(IScope scope, IDefaultNameMap nameMap, IIncompletesStorage incompletes)
		{
			LocalOwners availableLocalOwners = base.GetAvailableLocalOwners(scope, nameMap, incompletes);
			if (this.additionalOwner != null)
			{
				// If the base produced no ScopeOwners list, a one-element list is built and
				// CorrelatedOwners is kept. Otherwise the extra owner is appended in place to the
				// list the base returned.
				if (availableLocalOwners.ScopeOwners == null)
				{
					availableLocalOwners = new LocalOwners(new List<IDeclaration>
					{
						this.additionalOwner
					}, availableLocalOwners.CorrelatedOwners);
				}
				else
				{
					availableLocalOwners.ScopeOwners.Add(this.additionalOwner);
				}
			}
			return availableLocalOwners;
		}
	}
}
