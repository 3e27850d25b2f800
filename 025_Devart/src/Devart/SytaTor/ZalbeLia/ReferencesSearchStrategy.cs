/*
 * Collects every reference in the given scopes that resolves to one target declaration. Search
 * first narrows the target with GetExactDeclaration and stores it back in the field, so every
 * later comparison uses that result. Each root query scope is then walked recursively. A reference
 * is kept only when it passes, in order, a name and context-type filter, a resolution step that
 * tries macros first and the resolver second, and a correspondence check against the target. An
 * occurrence sitting at the target's own script span in the same moniker is not counted.
 */
namespace Devart.SytaTor.ZalbeLia
{
    using System.Collections.Generic;
    using System.Linq;
    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.Utils;
    using Devart.SytaTor.Utils.Extensions;
    using Devart.Shell;
    using Devart.Shell.Common;

    internal class ReferencesSearchStrategy : IDeclarationSearchStrategy<IList<IReference>>
    {
        private IDeclaration declaration;
        private IDeclarationResolver resolver;
        private IZalbeLiaFactory factory;
        private IDefaultNameMap defaultOwners;

        public ReferencesSearchStrategy(IIocContainer container, IDeclaration declaration, IDefaultNameMap defaultOwners, IDeclarationResolver resolver)
        {
            Guard.ArgumentNotNull(declaration, "declaration");
            Guard.ArgumentNotNull(resolver, "resolver");

            this.defaultOwners = defaultOwners;
            this.declaration = declaration;
            this.resolver = resolver;
            this.factory = container.Resolve<IZalbeLiaFactory>();
        }

        private IEnumerable<IScriptScope> EnumerateScopes(IList<IScope> scopes)
        {
            // An alias declared in a script limits the search to the scope containing the alias's
            // start point. Any other target uses the whole of each top-level scope.
            var position = declaration.Location != null && declaration.Location.Type == LocationType.Script && DeclarationType.Aliases.Contains(declaration.Type)
                ? ((IScriptLocation)declaration.Location).Span.Start
                : PointExtensions.InvalidPoint;

            for (int i = 0; i < scopes.Count; i++)
            {
                // GetRootQueryScope climbs from that scope to its outermost enclosing query, so
                // references in sibling subqueries of the same statement are also visited.
                var scope = GetRootQueryScope(position.IsInvalidPoint() ? scopes[i] : ScriptScopeSearchStrategy.FindScope(scopes[i], position)) as IScriptScope;
                if (scope != null)
                    yield return scope;
            }
        }

        public IList<IReference> Search(IList<IScope> scopes, IIncompletesStorage loader)
        {
            // GetExactDeclaration is called without parent filtering, and its result replaces the
            // field for the rest of the search.
            declaration = this.GetExactDeclaration(declaration, false, loader);
            var result = new List<IReference>();
            foreach (var scope in this.EnumerateScopes(scopes))
            {
                this.SearchInScope(result, scope, loader);
            }

            return result;
        }

        private IScope GetRootQueryScope(IScope scope)
        {
            IScriptScope scriptScope = scope as IScriptScope;
            // The climb continues only while the parent is a query statement. For a subquery Q1
            // inside query Q2 whose parent is not a query, the climb stops at Q2.
            while (scriptScope != null && scriptScope.ParentScope != null && ScriptScopeSearchStrategy.IsQueryStatement(scriptScope.ParentScope))
            {
                scriptScope = scriptScope.ParentScope;
            }

            return scriptScope;
        }

        private void SearchInScope(List<IReference> result, IScriptScope scope, IIncompletesStorage loader)
        {
            var macroses = ScriptScopeSearchStrategy.InitializeMacroses(scope);
            if (scope != null && scope.References != null)
            {
                foreach (var reference in scope.References)
                {
                    // The cheap name test runs first, and only matching references are resolved.
                    // CheckDeclaration then reads the Declaration that the resolution step has
                    // bound.
                    if (this.CheckReference(reference) && this.ResolveInternal(reference, loader, scope, macroses) && this.CheckDeclaration(reference, loader))
                        result.Add(reference);
                }
            }

            foreach (var subscope in scope.Scopes)
            {
                this.SearchInScope(result, subscope, loader);
            }
        }

        private bool ResolveInternal(IReference reference, IIncompletesStorage loader, IScriptScope scope, IList<IDeclaration> macroses)
        {
            // A macro with the same name, ignoring case, is bound with state Success, and the
            // resolver is skipped.
            var decl = macroses.FirstOrDefault(m => m.Name.Equals(reference.Text, System.StringComparison.InvariantCultureIgnoreCase));
            if (decl == null)
                return this.resolver.Resolve(reference, false, loader);

            reference.SetDeclaration(decl, ReferenceState.Success);

            return true;
        }

        private bool CheckReference(IReference reference)
        {
            // The type filter comes from the context created for the reference's context id.
            var types = this.factory.CreateContext(reference.ContextId).TypeFilter;
            // The name must match, ignoring case. In addition, one of these must hold: the filter
            // accepts the target's type, the target is a macro variable, the filter accepts mapped
            // labels, or the target is a column alias and the filter accepts columns.
            return
                reference.Text.Equals(this.declaration.Name, System.StringComparison.InvariantCultureIgnoreCase) &&
                    (types.Contains(this.declaration.Type) ||
                     this.declaration.Type == DeclarationType.MacrosVariable ||
                     types.Contains(DeclarationType.MappedLabel) ||
                     (this.declaration.Type == DeclarationType.ColumnAlias && types.Contains(DeclarationType.Column)));
        }

        private bool CheckDeclaration(IReference candidate, IIncompletesStorage loader)
        {
            var location = candidate.Location as IScriptLocation;
            if (this.IsCorrespondingReference(candidate.Declaration, location))
                return true;

            // For a column alias, the candidate must be bound to a declaration reference whose
            // referenced declaration corresponds to the target.
            if (this.declaration.Type == DeclarationType.ColumnAlias)
            {
                var decl = candidate.Declaration as IDeclarationReference;
                return decl != null && this.IsCorrespondingReference(decl.ReferencedDeclaration, location);
            }
            else if (candidate.Declaration.Type == DeclarationType.MappedLabel)
                return true;

            // As a last resort, the exact member is looked up under the target's parent. The
            // candidate passes only if that lookup finds a different object and that object
            // corresponds to the target.
            var exact = this.GetExactDeclaration(candidate.Declaration, true, loader);
            return exact != candidate.Declaration && this.IsCorrespondingReference(exact, location);
        }

        private bool IsCorrespondingReference(IDeclaration candidate, IScriptLocation location)
        {
            // The candidate must be the target object itself. When the target lives in a script, a
            // reference at exactly the target's span in the same moniker is rejected, which keeps
            // the declaring occurrence out of the results.
            return candidate == this.declaration && (this.declaration.Location == null || this.declaration.Location.Type != LocationType.Script ||
                (this.declaration.Location.Moniker != location.Moniker || !location.Span.Equals((this.declaration.Location as IScriptLocation).Span)));
        }

        private IDeclaration GetExactDeclaration(IDeclaration decl, bool filterByParent, IIncompletesStorage loader)
        {
            // This applies only when the parent is a declaration reference that resolves and has a
            // referenced declaration. A member of the same type and name, ignoring case, is then
            // looked up in that referenced declaration. With filterByParent, the referenced
            // declaration must also be the target's parent. Otherwise decl itself is returned.
            if (decl.Parent is IDeclarationReference &&
                this.resolver.Resolve((IDeclarationReference)decl.Parent, this.defaultOwners, false, loader) &&
                ((IDeclarationReference)decl.Parent).ReferencedDeclaration != null)
            {
                var referencedDeclaration = (IDeclarationReference)decl.Parent;
                if (!filterByParent || referencedDeclaration.ReferencedDeclaration == this.declaration.Parent)
                {
                    var exact = referencedDeclaration.ReferencedDeclaration
                        .GetMembers(decl.Type, loader, this.resolver, this.defaultOwners)
                        .FirstOrDefault(s => s.Name.Equals(decl.Name, System.StringComparison.InvariantCultureIgnoreCase));

                    if (exact != null)
                        return exact;
                }
            }

            return decl;
        }
    }
}
