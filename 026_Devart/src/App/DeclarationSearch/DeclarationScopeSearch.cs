/*
 * Collects the declaration references in the script scope at the search location that pass the
 * code-context type filter and resolve to a declaration. For each kept reference whose type is
 * composite and still needs its members loaded, a demand update is queued. Search hands the scopes
 * to the inherited SearchInScopes. SearchInternal searches only the first ScriptScope in the list.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common;

namespace App.DeclarationSearch
{
    /// <summary>
    /// Search strategy for objects defined in user scripts
    /// </summary>
    internal class DeclarationScopeSearch : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DeclarationScopeSearch(IIocContainer container, SearchStrategyParameters parameters)
            : base(container, parameters)
        {
            // The resolver is chosen by the parameter environment, and subclasses such as
            // TableColumnSearch reuse it.
            this.Resolver = container.Resolve<IDeclarationResolver>(parameters.Environment);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override List<IDeclaration> SearchInScope(IScope scope, IIncompletesStorage loader)
        {
            var declarations = new List<IDeclaration>();
            var storage = scope as ScriptScope;
            // FindScope picks the scope at Parameters.Location. If that scope is not a
            // ScriptScope, storage is null and an empty list is returned.
            storage = FindScope(scope, this.Parameters.Location) as ScriptScope;
            if (storage != null)
            {
                MacrosCheck(scope);

                foreach (var reference in storage.DeclarationReferences)
                {
                    var referenceDeclaration = reference as ReferenceDeclaration;
                    if (referenceDeclaration != null)
                    {
                        // Macro substitution runs before the type filter and the resolve call, so
                        // both of them see the reference as altered.
                        this.SubstituteMacroses(referenceDeclaration);
                    }

                    // Type is a flag set, so a reference is kept only if it shares at least one
                    // bit with TypeFilter. References with no shared bit are skipped before any
                    // resolve work.
                    if ((reference.Type & this.Parameters.CodeContext.TypeFilter) == 0)
                        continue;

                    // A reference is kept if it resolves now or already has a referenced
                    // declaration. Because of the short-circuit, a true result from Resolve skips
                    // the second check.
                    if (this.Resolver.Resolve(reference, this.Parameters.DefaultOwners, false, loader)
                        || reference.ReferencedDeclaration != null)
                    {
                        LoadMembers(reference.ReferencedDeclaration, loader);
                        declarations.Add(reference);
                    }
                }
            }
            return declarations;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadMembers(IDeclaration d, IIncompletesStorage storage)
        {
            // The casts yield null for a null or untyped declaration, so nothing is queued in
            // those cases.
            var type = d as ITypedDeclaration;
            var moreStructDeclaration = type != null ? type.TypeDeclaration as ICompositeDeclaration : null;
            if (moreStructDeclaration != null && moreStructDeclaration.Members.NeedLoadMembers)
            {
                // Members are not loaded here. Instead, an update request carrying the Demand
                // reason and the members' load mask is added to the storage.
                storage.AddUpdateInfo(ZalbeLiaUtils.GetUpdateInfo(moreStructDeclaration, DeclarationUpdateReason.Demand, moreStructDeclaration.Members.LoadUpMask));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage loader)
        {
            return this.SearchInScopes(scopes, loader);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage loader)
        {
            foreach (var s in scopes)
            {
                // Only the first ScriptScope found is searched. Later scopes are ignored, and null
                // is returned if the list has none.
                if (s is ScriptScope)
                {
                    return this.SearchInScope(s, loader);
                }
            }
            return null;
        }
    }
}
