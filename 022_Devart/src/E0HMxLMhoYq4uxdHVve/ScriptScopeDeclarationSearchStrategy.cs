/*
 * Searches script scopes for declaration references that match the code context's type filter and
 * can be resolved. Search passes the scopes to the inherited SearchInScopes. SearchInternal
 * searches only the first ScriptScope in the list, and SearchInScope collects the matching
 * references from the scope found at the search location. For each match whose declaration has a
 * composite type with members still to load, an update request goes into the incompletes storage.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell.Interfaces;
using Devart.Shell;
using System.Runtime.CompilerServices;
using Devart.SytaTor.ZalbeLia.Core.Search;
namespace E0HMxLMhoYq4uxdHVve
{
    internal class ScriptScopeDeclarationSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
    {
        #region Constructor & fields
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ScriptScopeDeclarationSearchStrategy(IIocContainer resolver, SearchStrategyParameters parameters) : base(resolver, parameters)
        {
            // The declaration resolver comes from the container, built with the search
            // environment, and SearchInScope uses it to resolve each reference.
            this.Resolver = resolver.Resolve<IDeclarationResolver>(new object[] { parameters.Environment });
        }
        #endregion
        #region Override methods & properties
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override List<IDeclaration> SearchInScope(IScope scope, IIncompletesStorage incompletesStorage)
        {
            List<IDeclaration> result = new List<IDeclaration>();
            // The cast result is overwritten at once: the scope searched is the one FindScope
            // returns for the search location, and the result stays empty if that is not a
            // ScriptScope.
            ScriptScope tableScope = scope as ScriptScope;
            tableScope = OwnersBasedSearchStrategy.FindScope(scope, Parameters.Location) as ScriptScope;
            if (tableScope != null)
            {
                // MacrosCheck runs on the scope passed in, not on the scope found, and before any
                // reference is handled.
                this.MacrosCheck(scope);
                foreach (IDeclarationReference item in tableScope.DeclarationReferences)
                {
                    ReferenceDeclaration referenceDeclaration = item as ReferenceDeclaration;
                    if (referenceDeclaration != null)
                    {
                        // Macro substitution applies only to ReferenceDeclaration items and
                        // happens before the filter and resolve check.
                        this.SubstituteMacroses(referenceDeclaration);
                    }
                    // A reference is kept when its type shares a bit with the type filter and
                    // either Resolve succeeds or it already points to a declaration. Because of
                    // the && and ||, a type outside the filter skips Resolve entirely, and the
                    // existing declaration is checked only when Resolve returns false.
                    if ((item.Type & Parameters.CodeContext.TypeFilter) != 0U && 
                        (Resolver.Resolve(item, this.Parameters.DefaultOwners, false, incompletesStorage) || item.ReferencedDeclaration != null))
                    {
                        this.ProcessReferenceDeclarationType(item.ReferencedDeclaration, incompletesStorage);
                        result.Add(item);
                    }
                }
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessReferenceDeclarationType(IDeclaration declaration, IIncompletesStorage incompletesStorage)
        {
            ITypedDeclaration typedDeclaration = declaration as ITypedDeclaration;
            // Only a typed declaration whose type declaration is composite qualifies; a null or
            // untyped declaration gives null and nothing is queued.
            ICompositeDeclaration compositeType = (typedDeclaration != null) ? typedDeclaration.TypeDeclaration as ICompositeDeclaration : null;
            if (compositeType != null && compositeType.Members.NeedLoadMembers)
            {
                // The queued update asks for members, using the composite's own load-up mask.
                incompletesStorage.AddUpdateInfo(ZalbeLiaUtils.GetUpdateInfo(compositeType, DeclarationUpdateReason.Members, compositeType.Members.LoadUpMask));
            }
        }
        #endregion
        #region Public methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage incompletesStorage)
        {
            return this.SearchInScopes(scopes, incompletesStorage);
        }

        #endregion

        #region Protected methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage incompletesStorage)
        {
            // Only the first ScriptScope is searched and later ones are ignored; a list without
            // one returns null rather than an empty list.
            foreach (IScope scope in scopes)
            {
                if (scope is ScriptScope)
                {
                    return this.SearchInScope(scope, incompletesStorage);
                }
            }
            return null;
        }
        #endregion


    }
}
