/*
 * Collects local owner declarations from a list of scopes into one LocalOwners set, keeping each
 * owner's level as its scope reports it. The declaration resolver is passed in directly. The
 * list-returning SearchInternal throws, so results come only through Search, which first runs the
 * inherited PrepareSearch on the scopes.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell.Interfaces;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell;
using System.Runtime.CompilerServices;

namespace LocalOwnerSearch
{
    internal class LocalOwnerSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<LocalOwners>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LocalOwnerSearchStrategy(IIocContainer resolver, IDeclarationResolver declarationResolver, SearchStrategyParameters parameters) : base(resolver, parameters)
        {
            this.Resolver = declarationResolver;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage incompletesStorage)
        {
            //Should be called only by 'new' version of the method
            throw new InvalidOperationException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LocalOwners Search(IList<IScope> scopes, IIncompletesStorage incompletesStorage)
        {
            // The prepared list replaces the caller's list, so the loop walks whatever
            // PrepareSearch returns.
            scopes = this.PrepareSearch(scopes, incompletesStorage);
            LocalOwners locals = new LocalOwners();
            foreach (IScope scope in scopes)
            {
                LocalOwners owners = GetLocalOwners(scope, incompletesStorage);
                if (owners != null && !owners.IsEmpty)
                {
                    foreach (IDeclaration owner in owners.GetAllOwners())
                    {
                        // An owner is added only if its type shares a bit with the context's local
                        // owners filter; the level stored is the one from this scope's owner set.
                        if ((owner.Type & base.Parameters.CodeContext.LocalOwnersFilter) != DeclarationType.None)
                        {
                            locals.Add(owner, owners.GetOwnerLevel(owner));
                        }
                    }
                }
            }
            return locals;
        }
    }
}
