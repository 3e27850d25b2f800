/*
 * Adapts the script-scope search so a caller can add one extra owner declaration at level 0 and,
 * when asked, queue member loading for each matched composite declaration through the incompletes
 * storage. Search forwards to SearchInScopes, and the base class then calls back into
 * MatchedDeclarationHandler and GetAvailableLocalOwners during matching.
 */
namespace Devart.SytaTor.ZalbeLia
{
	using System.Collections.Generic;
	using Devart.SytaTor;
	using Devart.SytaTor.DeclarationRepository;
	using Devart.SytaTor.ZalbeLia.DeclarationRepository;
	using Devart.Shell;
	using Devart.Shell.Common;
	using Wintellect.PowerCollections;

	internal class ResolverSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
	{
		private IDeclaration localOwner;
		private bool needLoadMembers;

		public ResolverSearchStrategy(IIocContainer container, DeclarationResolver resolver, SearchStrategyParameters parameters, IDeclaration localOwner, bool needloadMembers)
			: base(container, parameters)
		{
			Resolver = resolver;
			this.localOwner = localOwner;
			needLoadMembers = needloadMembers;
			// Either coordinate below zero sets skipLocationCheck; for example, (-1, 5) gives true
			// and (0, 0) gives false.
			skipLocationCheck = parameters.Location.X < 0 || parameters.Location.Y < 0;
		}

		public new IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage loader)
		{
			return SearchInScopes(scopes, loader);
		}

		/// <summary>
		/// Queues a reload for a composite declaration whose members still need loading, using its
		/// LoadUpMask and the Corrupted reason, and returns whether anything was queued.
		/// </summary>
		private bool LoadMembers(IDeclaration declaration, IIncompletesStorage loader)
		{
			ICompositeDeclaration compositeDeclaration = declaration as ICompositeDeclaration;
			if (compositeDeclaration != null && compositeDeclaration.Members.NeedLoadMembers)
			{
				DeclarationUpdateInfo info = ZalbeLiaUtils.GetUpdateInfo(compositeDeclaration, DeclarationUpdateReason.Corrupted, compositeDeclaration.Members.LoadUpMask);
				loader.AddUpdateInfo(info);
				return true;
			}
			return false;
		}

		protected override void MatchedDeclarationHandler(List<IDeclaration> resultList, TreeBasedDeclarationSearchStrategy.DeclarationMatch match, IIncompletesStorage loader)
		{
			// Loading is only queued here, and the match still reaches the base handler in the
			// same call.
			if (needLoadMembers)
				LoadMembers(match.Declaration, loader);
			base.MatchedDeclarationHandler(resultList, match, loader);
		}

		protected override LocalOwners GetAvailableLocalOwners(ScriptScope scope, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
		{
			LocalOwners localOwners = base.GetAvailableLocalOwners(scope, defaultOwners, loader);
			if (localOwner != null)
			{
				// When the base found no scope owners, a new LocalOwners from the container
				// replaces its result. It holds the injected owner at level 0, followed by any
				// correlated owners at their original levels.
				if (localOwners.ScopeOwners == null)
				{
					LocalOwners newLocalOwners = Container.Resolve<LocalOwners>();
					newLocalOwners.Add(localOwner, 0);
					if (localOwners.CorrelatedOwners != null)
						foreach (IDeclaration declaration in localOwners.CorrelatedOwners)
							newLocalOwners.Add(declaration, localOwners.GetOwnerLevel(declaration));
					localOwners = newLocalOwners;
				}
				else
					localOwners.Add(localOwner, 0);
			}
			return localOwners;
		}
	}
}
