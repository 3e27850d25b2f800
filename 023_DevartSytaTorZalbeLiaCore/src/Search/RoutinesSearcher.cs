/*
 * Searches for routines across scopes using the tree-based strategy. An optional declaration can
 * be supplied as an extra local owner at level 0. When loadMembers is set, each matched composite
 * declaration whose members are not yet loaded queues a load-up request in the incompletes storage
 * before normal match handling.
 */
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.Extensions.ZalbeLia.Search;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.Core.Search
{
    internal class RoutinesSearcher : TreeBasedDeclarationSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
    {
        private readonly IDeclaration scope;
        private readonly bool loadMembers;
        public RoutinesSearcher(IIocContainer container, IDeclarationResolver resolver, SearchStrategyParameters parameters, IDeclaration scope, bool loadMembers)
            : base(container, parameters)
        {
            Resolver = resolver;
            this.scope = scope;
            this.loadMembers = loadMembers;
            // A negative X or Y in the search location turns off the location check for this
            // search.
            skipLocationCheck = parameters.Location.X < 0 || parameters.Location.Y < 0;
        }

        public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage incompletesStorage)
        {
            return SearchInScopes(scopes, incompletesStorage);
        }

        public IList<IDeclaration> FilterResults(IList<IDeclaration> item)
        {
            return item;
        }

        /// <summary>
        /// Records a load-up update for a composite declaration that still needs its members.
        /// Returns whether it did so; the caller below ignores the result.
        /// </summary>
        bool HasNotLoadedMembers(IDeclaration declaration, IIncompletesStorage incompletes)
        {
            var compDeclaration = declaration as ICompositeDeclaration;
            if (compDeclaration != null && compDeclaration.Members.NeedLoadMembers)
            {
                incompletes.AddUpdateInfo(compDeclaration.GetUpdateInfo(DeclarationUpdateReason.LoadUp, compDeclaration.Members.LoadUpMask));
                return true;
            }
            return false;
        }

        protected override void MatchedDeclarationHandler(List<IDeclaration> matchedDeclarations, DeclarationMatch match, IIncompletesStorage incompletesStorage)
        {
            if (loadMembers)
            {
                HasNotLoadedMembers(match.Declaration, incompletesStorage);
            }
            base.MatchedDeclarationHandler(matchedDeclarations, match, incompletesStorage);
        }

        /// <summary>
        /// Adds the extra declaration at owner level 0. When the base result has no scope owners, a
        /// new set is built from that declaration plus only the correlated owners, each at its
        /// original level. Otherwise the declaration is added to the base result itself.
        /// </summary>
        protected override LocalOwners GetAvailableLocalOwners(ScriptScope scope, IDefaultNameMap defaultMap, IIncompletesStorage incompletesStorage)
        {
            var result = base.GetAvailableLocalOwners(scope, defaultMap, incompletesStorage);
            if (this.scope != null)
            {
                if (result.ScopeOwners == null)
                {
                    var newResult = Container.Resolve<LocalOwners>();
                    newResult.Add(this.scope, 0);
                    if (result.CorrelatedOwners != null)
                    {
                        foreach (var o in result.CorrelatedOwners)
                        {
                            newResult.Add(o, result.GetOwnerLevel(o));
                        }
                    }
                    result = newResult;
                }
                else
                {
                    result.Add(this.scope, 0);
                }
            }
            return result;
        }

    }
}
