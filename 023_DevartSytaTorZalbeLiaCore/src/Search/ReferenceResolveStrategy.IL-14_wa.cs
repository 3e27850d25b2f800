/*
 * Collects every reference in the given script scopes that resolves to one target declaration. The
 * target is first remapped to a member of its parent's resolved owner where one exists. Each scope
 * is widened to its outermost enclosing query, and then its references are walked recursively. A
 * reference is kept only if its name matches, it resolves (macros first, then the resolver), and
 * its resolved declaration sits at the target's location.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.ComponentModel;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.Core.Search
{
    internal class DeclarationReferencesSearchStrategy : IDeclarationSearchStrategy<IList<IReference>>
    {
        private IDeclaration declaration;
        private readonly SearchStrategyParameters parameters;
        private readonly IDeclarationResolver resolver;
        private readonly ICodeContextsFactory codeContextsFactory;
        private readonly ISchemaObjectNameConverter nameConverter;

        public DeclarationReferencesSearchStrategy(IIocContainer container, IDeclaration declaration, IDeclarationResolver resolver,
            SearchStrategyParameters parameters)
        {
            Argument.VerifyNotNull(declaration, "declaration");
            Argument.VerifyNotNull(resolver, "resolver");

            this.parameters = parameters;
            this.declaration = declaration;
            this.resolver = resolver;
            this.codeContextsFactory = container.Resolve<ICodeContextsFactory>();
            this.nameConverter = container.Resolve<ISchemaObjectNameConverter>();
        }

        public IList<IReference> Search(IList<IScope> scopes, IIncompletesStorage loader)
        {
            // The target is replaced before scopes are enumerated, so the lazy GetSearchScopes and
            // every matcher see the remapped member.
            this.declaration = this.FindMemberDeclaration(this.declaration, false, loader);
            List<IReference> list = new List<IReference>();
            foreach (IScriptScope scriptScope in this.GetSearchScopes(scopes))
                this.CollectReferences(list, scriptScope, loader);
            return list;
        }

        public IList<IReference> FilterResults(IList<IReference> list)
        {
            return list;
        }

        private IEnumerable<IScriptScope> GetSearchScopes(IList<IScope> scopes)
        {
            // Only alias-type declarations in a file or auxiliary location narrow each scope to
            // the one containing their start point; other declarations keep the scope as given. In
            // both cases the scope is then widened to its outermost query statement, and results
            // that are not script scopes are dropped.
            Point locationOverride = (this.declaration.Location.Type == LocationType.File ||
                                      this.declaration.Location.Type == LocationType.Auxiliary) &&
                                     DeclarationType.Aliases.Contains(this.declaration.Type)
                ? ((IScriptLocation)this.declaration.Location).Span.Start
                : PointExtensions.InvalidPoint;
            for (int index = 0; index < scopes.Count; ++index)
            {
                IScriptScope scriptScope =
                    this.GetOuterQueryScope(PointExtensions.IsInvalidPoint(locationOverride)
                        ? scopes[index]
                        : TreeBasedDeclarationSearchStrategy.FindScope(scopes[index], locationOverride,
                            this.parameters)) as IScriptScope;
                if (scriptScope != null)
                    yield return scriptScope;
            }
        }

        private IScope GetOuterQueryScope(IScope scope)
        {
            IScriptScope scriptScope = scope as IScriptScope;
            // Climbs while the parent is a query statement; input that is not a script scope
            // yields null.
            for (;
                scriptScope != null && scriptScope.ParentScope != null &&
                TreeBasedDeclarationSearchStrategy.IsQueryStatement(scriptScope.ParentScope);
                scriptScope = scriptScope.ParentScope)
            {
            }
            return scriptScope;
        }

        private void CollectReferences(List<IReference> list, IScriptScope scope, IIncompletesStorage loader)
        {
            IList<IDeclaration> declarationList = TreeBasedDeclarationSearchStrategy.InitializeMacroses(scope);
            if (scope != null && scope.References != null)
            {
                foreach (IReference reference in scope.References)
                {
                    // The name check runs first as the cheap filter, and resolving must come
                    // before IsDeclarationMatch because it sets the Declaration that the match
                    // reads.
                    if (this.IsNameMatch(reference) && (this.ResolveReference(reference, loader, declarationList) &&
                                                        this.IsDeclarationMatch(reference, loader)))
                        list.Add(reference);
                }
            }
            if (scope == null)
                return;
            foreach (IScriptScope scriptScope in scope.GetScopes())
                this.CollectReferences(list, scriptScope, loader);
        }

        private bool ResolveReference(IReference reference, IIncompletesStorage loader, IList<IDeclaration> macroses)
        {
            // A macro whose name equals the reference text, ignoring case, takes precedence and is
            // attached as pre-resolved. Otherwise the resolver decides, and it is told whether the
            // reference is in an auxiliary location.
            IDeclaration macros = macroses.FirstOrDefault<IDeclaration>(
                m => m.Name.Equals(reference.Text, StringComparison.InvariantCultureIgnoreCase));
            if (macros == null)
                return this.resolver.Resolve(reference, reference.Location.Type == LocationType.Auxiliary, loader);
            reference.SetDeclaration(macros, ReferenceState.PreResolved);
            return true;
        }

        private bool IsNameMatch(IReference reference)
        {
            // A compare result of zero means the names are equal. User declarations use the
            // user-name comparison and all others a case-insensitive one. The context's type
            // filter must then admit the target directly, as a macro variable, when it admits
            // mapped labels, or as a column alias where a column is expected.
            if ((this.declaration.Type == DeclarationType.User
                    ? this.nameConverter.CompareUserNames(this.declaration.Name, reference.Text)
                    : this.nameConverter.Compare(this.declaration.Name, reference.Text, ValidateOptions.IgnoreCase)) != 0)
                return false;
            BitSet typeFilter = this.codeContextsFactory.CreateContext(reference.ContextId, (string)null).TypeFilter;
            return typeFilter.Contains(this.declaration.Type) ||
                   this.declaration.Type == DeclarationType.MacrosVariable ||
                   typeFilter.Contains(DeclarationType.MappedLabel) ||
                   this.declaration.Type == DeclarationType.ColumnAlias &&
                   typeFilter.Contains(DeclarationType.Column);
        }

        private bool IsDeclarationMatch(IReference reference, IIncompletesStorage loader)
        {
            // Aliases match only by identity. Other declarations pass when they share the target's
            // location. Column aliases are then checked through their reference form, and mapped
            // labels always pass. Otherwise the reference's declaration is remapped to a member of
            // the target's parent, and that member must differ from the original and share the
            // location.
            if (this.declaration.Type == DeclarationType.Alias && reference.Declaration != this.declaration)
                return false;
            IScriptLocation location = reference.Location as IScriptLocation;
            if (this.IsSameLocation(reference.Declaration, location))
                return true;
            if (this.declaration.Type == DeclarationType.ColumnAlias)
            {
                IDeclarationReference declarationReference = reference.Declaration as IDeclarationReference;
                return declarationReference != null && this.IsSameLocation((IDeclaration)declarationReference, location);
            }
            if (reference.Declaration.Type == DeclarationType.MappedLabel)
                return true;
            IDeclaration memberDeclaration = this.FindMemberDeclaration(reference.Declaration, true, loader);
            return memberDeclaration != reference.Declaration && this.IsSameLocation(memberDeclaration, location);
        }

        private bool IsSameLocation(IDeclaration declaration, IScriptLocation location)
        {
            // The first clause accepts a declaration with no location or with the target's
            // location. For file-located targets, the second rejects a reference at the target's
            // own location, so the declaring occurrence is not counted.
            return (declaration.Location == null || this.declaration.Location.Equals(declaration.Location)) &&
                   (this.declaration.Location == null || this.declaration.Location.Type != LocationType.File ||
                    (this.declaration.Location.Moniker != location.Moniker || !this.declaration.Location.Equals(location)));
        }

        private IDeclaration FindMemberDeclaration(IDeclaration declaration, bool checkParent, IIncompletesStorage loader)
        {
            // For example, for col whose parent t resolves to owner T, T's members of col's type
            // are searched by name ignoring case, and T's col is returned. With checkParent, T
            // must also be the target's parent. Any failed step returns the input unchanged.
            IDeclarationReference declarationReference = declaration.Parent as IDeclarationReference;
            if (declarationReference != null && this.resolver.Resolve((IDeclaration)declarationReference,
                    this.parameters.DefaultOwners, false, loader) &&
                declarationReference.ReferencedDeclaration != null &&
                (!checkParent || declarationReference.ReferencedDeclaration == this.declaration.Parent))
            {
                IDeclaration member = declarationReference.ReferencedDeclaration.GetMembers(
                        declaration.Type, loader,
                        this.resolver, this.parameters.DefaultOwners)
                    .FirstOrDefault<IDeclaration>(
                        s => s.Name.Equals(declaration.Name, StringComparison.InvariantCultureIgnoreCase));
                if (member != null)
                    return member;
            }
            return declaration;
        }
    }
}
