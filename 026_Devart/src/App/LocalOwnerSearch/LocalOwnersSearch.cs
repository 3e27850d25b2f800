/*
 * Builds a LocalOwners set from the local owners of each scope returned by PrepareSearch. Only
 * owners whose type shares a flag with the context's LocalOwnersFilter are kept, each with its
 * level in its scope. The caller supplies the resolver. The list-returning SearchInternal path
 * throws, so only Search yields results.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common;

namespace App.LocalOwnerSearch
{
    /// <summary>
    /// Search strategy for Table References that can have Alias
    /// </summary>
    internal class LocalOwnersSearch : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<LocalOwners>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LocalOwnersSearch(IIocContainer container, IDeclarationResolver resolver, SearchStrategyParameters parameters)
            : base(container, parameters)
        {
            this.Resolver = resolver;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage loader)
        {
            // The list-based base entry point has no meaning for this strategy. Owners are
            // returned only through Search.
            throw new System.InvalidOperationException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LocalOwners Search(IList<IScope> scopes, IIncompletesStorage loader)
        {
            // PrepareSearch may return a different list, so the loop runs over its result rather
            // than the argument.
            scopes = this.PrepareSearch(scopes, loader);

            // The container supplies the LocalOwners instance that gathers owners across all
            // scopes.
            LocalOwners owners = this.Container.Resolve<LocalOwners>();
            foreach (var s in scopes)
            {
                var scopeOwners = this.GetLocalOwners(s, loader);
                // A scope with no owners (null or empty) adds nothing.
                if (scopeOwners == null || scopeOwners.IsEmpty)
                    continue;
                foreach (var ownerDeclaration in scopeOwners.GetAllOwners())
                {
                    // An owner is kept when its type shares any flag with the filter.
                    if ((ownerDeclaration.Type & this.Parameters.CodeContext.LocalOwnersFilter) != DeclarationType.None)
                        owners.Add(ownerDeclaration, scopeOwners.GetOwnerLevel(ownerDeclaration));
                }
            }
            return owners;
        }
    }
}
