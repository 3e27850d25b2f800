/*
 * Resolves names by running the base tree search and returning its flat list of matching
 * declarations. It adds two optional steps. When member loading is requested, each matched
 * composite whose members are not yet loaded has an expanding update queued before the base
 * handles the match. An explicit local owner, if given, is injected at level 0 into the owners the
 * base computes.
 */
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.Search
{
    internal class ResolverSearchStrategy : TreeBasedDeclarationSearchStrategy,
	IDeclarationSearchStrategy<IList<IDeclaration>>
    {
        private readonly IDeclaration localOwner;
        private readonly bool needLoadMembers;

        public ResolverSearchStrategy(IIocContainer container, IDeclarationResolver resolver,
            SearchStrategyParameters parameters, IDeclaration localOwner, bool needLoadMembers)
            : base(container, parameters)
        {
            this.Resolver = resolver;
            this.localOwner = localOwner;
            this.needLoadMembers = needLoadMembers;
            // A negative coordinate on either axis turns off the base's location check.
            this.skipLocationCheck = parameters.Location.X < 0 || parameters.Location.Y < 0;
        }

        public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage loader)
        {
            return this.SearchInScopes(scopes, loader);
        }

        public IList<IDeclaration> FilterResults(IList<IDeclaration> list)
        {
            return list;
        }

        private bool LoadMembers(IDeclaration declaration, IIncompletesStorage loader)
        {
            ICompositeDeclaration compositeDeclaration = declaration as ICompositeDeclaration;
            // Only composites reporting that they need members queue an update, using their own
            // load mask; true means an update was queued.
            if (compositeDeclaration != null && compositeDeclaration.Members.NeedLoadMembers)
            {
                loader.AddUpdateInfo(compositeDeclaration.GetUpdateInfo(DeclarationUpdateReason.Expanding,
                    compositeDeclaration.Members.LoadUpMask));
                return true;
            }
            return false;
        }

        protected override void MatchedDeclarationHandler(List<IDeclaration> resultList, DeclarationMatch match,
            IIncompletesStorage loader)
        {
            if (this.needLoadMembers)
                this.LoadMembers(match.Declaration, loader);
            base.MatchedDeclarationHandler(resultList, match, loader);
        }

        protected override LocalOwners GetAvailableLocalOwners(ScriptScope scope,
            IDefaultNameMap defaultOwners, IIncompletesStorage loader)
        {
            LocalOwners localOwners = base.GetAvailableLocalOwners(scope, defaultOwners, loader);
            if (this.localOwner != null)
            {
                // With no scope owners from the base, a fresh set holding the local owner at level
                // 0 plus the correlated owners at their original levels replaces the base result;
                // otherwise the local owner is added to it.
                if (localOwners.ScopeOwners == null)
                {
                    LocalOwners result = this.Container.Resolve<LocalOwners>();
                    result.Add(this.localOwner, 0);
                    if (localOwners.CorrelatedOwners != null)
                    {
                        foreach (IDeclaration correlatedOwner in localOwners.CorrelatedOwners)
                            result.Add(correlatedOwner, localOwners.GetOwnerLevel(correlatedOwner));
                    }
                    localOwners = result;
                }
                else
                    localOwners.Add(this.localOwner, 0);
            }
            return localOwners;
        }
    }
}
