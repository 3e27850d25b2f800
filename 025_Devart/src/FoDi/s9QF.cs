/*
 * Search strategies for references, rename, asterisk expansion and occurrences, all built on the
 * script scope search. References and rename return the declarations found in script scopes,
 * queuing member loads for composites through the incompletes storage. Asterisk expansion reuses
 * the rename strategy but returns the columns of the table sources in scope, without built-in
 * variables. The occurrences strategy does not return declarations at all: it collects the local
 * owners of every scope, filtered by the code context, and its declaration-list search throws.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using System.Threading;
using Devart.SytaTor.ZalbeLia.Services;

namespace FoDi
{
    /// <summary>
    /// Поиск деклараций для Find All References
    /// </summary>
    internal class ReferencesSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
    {
        private readonly IDeclaration searchedDeclaration;
        /// <summary>
        /// When set, each matched composite that still needs its members has a member load queued.
        /// </summary>
        private readonly bool findAllReferences;
        
        public ReferencesSearchStrategy(IIocContainer container, DeclarationResolver resolver, SearchStrategyParameters parameters, IDeclaration searchedDeclaration, bool findAllReferences)
            : base(container, parameters)
        {
            Resolver = resolver;
            this.searchedDeclaration = searchedDeclaration;
            this.findAllReferences = findAllReferences;
            // A negative X or Y in the location means there is no position, so the location check
            // is skipped.
            skipLocationCheck = parameters.Location.X < 0 || parameters.Location.Y < 0;
        }

        #region IDeclarationSearchStrategy<IList<IDeclaration>> Members

        public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage incStorage, CancellationToken token)
        {
            return SearchInScopes(scopes, incStorage, token);
        }

        public IList<IDeclaration> FilterResults(IList<IDeclaration> list)
        {
            return list;
        }

        #endregion
        
        /// <summary>
        /// Queues a short-query member load for a composite whose members are not yet loaded;
        /// returns whether a load was queued.
        /// </summary>
        private bool RequestMembersLoading(IDeclaration decl, IIncompletesStorage incStorage)
        {
            ICompositeDeclaration compDecl = decl as ICompositeDeclaration;
            if (compDecl != null && compDecl.Members.NeedLoadMembers)
            {
                DeclarationUpdateInfo info = ZalbeLiaUtils.GetUpdateInfo(compDecl, DeclarationUpdateReason.ShortQuery, compDecl.Members.LoadUpMask);
                incStorage.AddUpdateInfo(info);
                return true;
            }
            return false;
        }
        
        protected override void MatchedDeclarationHandler(List<IDeclaration> result, TreeBasedDeclarationSearchStrategy.DeclarationMatch match, IIncompletesStorage incStorage)
        {
            if (findAllReferences)
            {
                RequestMembersLoading(match.Declaration, incStorage);
            }
            base.MatchedDeclarationHandler(result, match, incStorage);
        }

        /// <summary>
        /// Adds the searched declaration as an owner at level 0 so references can be resolved
        /// against it. When the base result has no scope owners, a fresh owners object from the
        /// container is filled with the searched declaration and the correlated owners at their
        /// original levels. Otherwise the declaration is added to the base result in place.
        /// </summary>
        protected override LocalOwners GetAvailableLocalOwners(ScriptScope scope, IDefaultNameMap defaultNameMap, IIncompletesStorage incStorage, System.Threading.CancellationToken token)
        {
            LocalOwners result = base.GetAvailableLocalOwners(scope, defaultNameMap, incStorage, token);
            if (searchedDeclaration != null)
            {
                if (result.ScopeOwners == null)
                {
                    LocalOwners owners = Container.Resolve<LocalOwners>();
                    owners.Add(searchedDeclaration, 0);
                    if (result.CorrelatedOwners != null)
                    {
                        foreach (IDeclaration ow in result.CorrelatedOwners)
                        {
                            owners.Add(ow, result.GetOwnerLevel(ow));
                        }
                    }
                    result = owners;
                }
                else
                {
                    result.Add(searchedDeclaration, 0);
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Поиск деклараций для Rename
    /// </summary>
    internal class RenameSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
    {
        public RenameSearchStrategy(IIocContainer container, SearchStrategyParameters parameters)
            : base(container, parameters)
        {
            Resolver = container.Resolve<IDeclarationResolver>(parameters.Environment);
        }

        /// <summary>
        /// Collects the resolved declaration references of the script scope found at the requested
        /// location. Each reference has its macros substituted, is kept only if its type passes the
        /// code context's type filter, and is added when it resolves or already has a referenced
        /// declaration. Returns an empty list when no script scope is found there.
        /// </summary>
        protected override List<IDeclaration> SearchInScope(IScope scope, IIncompletesStorage incStorage, System.Threading.CancellationToken token)
        {
            List<IDeclaration> results = new List<IDeclaration>();
            ScriptScope scriptScope = scope as ScriptScope;
            // The scope searched is the one found at Parameters.Location within the given scope.
            scriptScope = ScriptScopeSearchStrategy.FindScope(scope, Parameters.Location) as ScriptScope;
            
            if (scriptScope != null)
            {
                MacrosCheck(scope);
                foreach (IDeclarationReference declRef in scriptScope.DeclarationReferences)
                {
                    ReferenceDeclaration refDecl = declRef as ReferenceDeclaration;
                    if (refDecl != null)
                    {
                        SubstituteMacroses(refDecl);
                    }
                    if ((((IDeclaration)declRef).Type & Parameters.CodeContext.TypeFilter) != (BitSet)0ul)
                    {
                        // `||` means a reference that fails to resolve now but has a referenced
                        // declaration from earlier is still kept.
                        if (Resolver.Resolve(declRef, Parameters.DefaultOwners, false, incStorage, token) || declRef.ReferencedDeclaration != null)
                        {
                            ExpandReturnType(declRef.ReferencedDeclaration, incStorage);
                            results.Add(declRef);
                        }
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// For a typed declaration whose type is a composite with unloaded members, queues a
        /// short-query load of those members; anything else is left alone, including null.
        /// </summary>
        private void ExpandReturnType(IDeclaration refDecl, IIncompletesStorage incStorage)
        {
            ITypedDeclaration typedDecl = refDecl as ITypedDeclaration;
            ICompositeDeclaration compDecl = typedDecl != null ? typedDecl.TypeDeclaration as ICompositeDeclaration : null;
            if (compDecl != null && compDecl.Members.NeedLoadMembers)
            {
                incStorage.AddUpdateInfo(ZalbeLiaUtils.GetUpdateInfo(compDecl, DeclarationUpdateReason.ShortQuery, compDecl.Members.LoadUpMask));
            }
        }

        #region IDeclarationSearchStrategy<IList<IDeclaration>> Members

        public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage incStorage, System.Threading.CancellationToken token)
        {
            return SearchInScopes(scopes, incStorage, token);
        }

        /// <summary>
        /// Only the first script scope in the list is searched and its result returned; when the
        /// list has no script scope the result is null.
        /// </summary>
        protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage incStorage, System.Threading.CancellationToken token)
        {
            foreach (IScope scope in scopes)
            {
                if (scope is ScriptScope)
                {
                    return SearchInScope(scope, incStorage, token);
                }
            }
            return null;
        }

        public IList<IDeclaration> FilterResults(IList<IDeclaration> list)
        {
            return list;
        }

        #endregion
    }

    /// <summary>
    /// Выполняет поиск управляющим символом "*".
    /// </summary>
    internal class AsteriskSearchStrategy : RenameSearchStrategy
    {
        public AsteriskSearchStrategy(IIocContainer container, SearchStrategyParameters parameters)
            : base(container, parameters)
        {
        }

        /// <summary>
        /// Created on first use with a filter that drops built-in variables, then reused.
        /// </summary>
        private TableSourceColumnsSearcher columnsSearcher;
        protected TableSourceColumnsSearcher GetColumnsSearcher()
        {
            if (columnsSearcher == null)
            {
                columnsSearcher = new TableSourceColumnsSearcher(Container, Resolver, Parameters) { Filter = IsNotBuiltInVariable };
            }
            return columnsSearcher;
        }

        /// <summary>
        /// Returns only the first of the three column lists from the searcher; the other two are
        /// not used here.
        /// </summary>
        protected override List<IDeclaration> SearchInScope(IScope scope, IIncompletesStorage incStorage, CancellationToken token)
        {
            var tuple = GetColumnsSearcher().GetColumns(scope, incStorage);
            return tuple.Item1;
        }
        
        private bool IsNotBuiltInVariable(IDeclaration decl)
        {
            // A declaration is kept if it has a non-empty location or a non-negative id; only
            // declarations with an empty location and a negative id are dropped.
            return (decl.Location.Type != LocationType.Empty) || decl.Id >= 0; // исключение встроенных в SQL-92 переменных
        }
    }

    /// <summary>
    /// Поиск деклараций для Find Occurrences
    /// </summary>
    internal class OccurrencesSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<LocalOwners>
    {
        public OccurrencesSearchStrategy(IIocContainer container, IDeclarationResolver resolver, SearchStrategyParameters parameters)
            : base(container, parameters)
        {
            Resolver = resolver;
        }

        /// <summary>
        /// Throws, so the inherited declaration-list search path is not used by this strategy.
        /// </summary>
        protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage incStorage, System.Threading.CancellationToken token)
        {
            throw new System.InvalidOperationException();
        }

        #region IDeclarationSearchStrategy<LocalOwners> Members

        /// <summary>
        /// Prepares the scopes, then merges each non-empty set of local owners into one owners
        /// object from the container. Only owners whose type matches the code context's
        /// local-owners filter are kept, each at its own level. With no scopes, or no owners that
        /// pass, an empty owners object is returned.
        /// </summary>
        public LocalOwners Search(IList<IScope> scopes, IIncompletesStorage incStorage, System.Threading.CancellationToken token)
        {
            scopes = this.PrepareSearch(scopes, incStorage);
            LocalOwners localOwners = Container.Resolve<LocalOwners>();
            foreach (IScope scope in scopes)
            {
                LocalOwners list = GetLocalOwners(scope, incStorage, token);
                if (list != null && !list.IsEmpty)
                {
                    foreach (IDeclaration decl in list.GetAllOwners())
                    {
                        if ((decl.Type & Parameters.CodeContext.LocalOwnersFilter) != DeclarationType.None)
                        {
                            localOwners.Add(decl, list.GetOwnerLevel(decl));
                        }
                    }
                }
            }
            return localOwners;
        }

        public LocalOwners FilterResults(LocalOwners list)
        {
            return list;
        }

        #endregion
    }
}
