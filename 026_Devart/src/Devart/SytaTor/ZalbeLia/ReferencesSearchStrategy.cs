/*
 * Gathers the references, in the given scopes, that point to one base declaration. Search first
 * replaces the base declaration with its resolved form through its parent reference. It then walks
 * each search scope and its children recursively, adding references to one list in walk order. A
 * reference is kept only when its text and context fit the base (ValidateReference), when it
 * resolves either to a macros declaration or through the resolver, and when its resolved
 * declaration maps back to the base without being the base's own definition.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using System.Collections.Generic;
using System.Linq;
using IScriptLocation = Devart.SytaTor.IScriptLocation;
using System;

namespace Devart.SytaTor.ZalbeLia
{
    class ReferencesSearchStrategy : IDeclarationSearchStrategy<IList<IReference>>
    {
        /// <summary>
        /// Not readonly because Search overwrites it with the resolved base, and that result
        /// persists across later Search calls on the same instance.
        /// </summary>
        private IDeclaration baseDecl;
        private readonly IDeclarationResolver resolver;
        private readonly IZalbeLiaFactory factory;
        private readonly IDefaultNameMap defaultOwners;

        public ReferencesSearchStrategy(IIocContainer container, IDeclaration declaration, IDefaultNameMap defaultOwners, IDeclarationResolver resolver)
        {
            Guard.ArgumentNotNull(declaration, "declaration");
            Guard.ArgumentNotNull(resolver, "resolver");

            this.defaultOwners = defaultOwners;
            this.baseDecl = declaration;
            this.resolver = resolver;
            factory = container.Resolve<IZalbeLiaFactory>();

        }

        private IEnumerable<IScriptScope> GetSearchScopes(IList<IScope> scopes)
        {
            // Only alias declarations located in a file narrow the search to the scope around
            // their start. Every other declaration searches the given scopes whole.
            var point = baseDecl.Location != null && baseDecl.Location.Type == LocationType.File && DeclarationType.Aliases.Contains(baseDecl.Type)
                            ? ((IScriptLocation)baseDecl.Location).Span.Start
                            : PointExtensions.InvalidPoint;

            for (int i = 0; i < scopes.Count; i++)
            {
                var scope = ApplyTopLevelSearch(point.IsInvalidPoint() ? scopes[i] : ScriptScopeSearchStrategy.FindScope(scopes[i], point)) as IScriptScope;

                if (scope == null)
                {
                    continue;
                }

                yield return scope;
            }
        }

        /// <summary>
        /// Climbs to the outermost enclosing scope that is a query statement, so references
        /// elsewhere in the same query are covered. A non-script scope yields null, which
        /// GetSearchScopes then skips.
        /// </summary>
        private IScope ApplyTopLevelSearch(IScope scope)
        {
            var parentScope = scope as IScriptScope;

            while (parentScope != null && parentScope.ParentScope != null && ScriptScopeSearchStrategy.IsQueryStatement(parentScope.ParentScope))
            {
                parentScope = parentScope.ParentScope;
            }

            return parentScope;
        }

        public IList<IReference> Search(IList<IScope> scopes, IIncompletesStorage loader)
        {
            // With replace false, the base is swapped for the member found through its resolved
            // parent whenever such a member exists.
            baseDecl = ResolveBaseDeclaration(baseDecl, false, loader);
            var result = new List<IReference>();

            foreach (var scope in GetSearchScopes(scopes))
            {
                CollectReferences(result, scope, loader);
            }

            return result;
        }

        private void CollectReferences(List<IReference> result, IScriptScope scope, IIncompletesStorage storage)
        {
            var macroses = ScriptScopeSearchStrategy.InitializeMacroses(scope);

            if (scope != null && scope.References != null)
            {
                foreach (var reference in scope.References)
                {
                    // Order matters. The short-circuit runs the cheap text and context check
                    // first, and ResolveReference sets the declaration that CompareDeclarations
                    // then reads.
                    if (ValidateReference(reference) && ResolveReference(reference, storage, scope, macroses) && CompareDeclarations(reference, storage))
                    {
                        result.Add(reference);
                    }
                }
            }

            foreach (var childScope in scope.Scopes)
            {
                CollectReferences(result, childScope, storage);
            }
        }

        private bool ResolveReference(IReference reference, IIncompletesStorage storage, IScriptScope scope, IList<IDeclaration> macroses)
        {
            // Macros declarations matched by name, ignoring case, take precedence over the
            // resolver, and the first match wins.
            var declaration = macroses.FirstOrDefault(m => m.Name.Equals(reference.Text, StringComparison.InvariantCultureIgnoreCase));

            if (declaration == null)
            {
                return resolver.Resolve(reference, false, storage);
            }

            reference.SetDeclaration(declaration, ReferenceState.NameResolved);
            return true;
        }

        private bool ValidateReference(IReference reference)
        {
            var context = factory.CreateContext(reference.ContextId);

            // A reference is accepted by context if the context's filter allows the base type, or
            // the context allows mapped labels, or the base is a macros variable, or the base is a
            // column alias and the context allows columns.
            var contextIncludesReferenceType = context.TypeFilter.Contains(baseDecl.Type) || baseDecl.Type == DeclarationType.MacrosVariable ||
                                               context.TypeFilter.Contains(DeclarationType.MappedLabel) ||
                                               (baseDecl.Type == DeclarationType.ColumnAlias && context.TypeFilter.Contains(DeclarationType.Column));

            return reference.Text.Equals(baseDecl.Name, StringComparison.InvariantCultureIgnoreCase) && contextIncludesReferenceType;
        }

        private bool CompareDeclarations(IReference reference, IIncompletesStorage storage)
        {
            var scriptLocation = reference.Location as IScriptLocation;

            // Direct match: the resolved declaration shares the base's GetReference and the
            // reference is not the base's own definition.
            if (CheckLocations(reference.Declaration, scriptLocation))
            {
                return true;
            }

            // For a column alias, only the declaration behind a declaration reference is tried
            // next, and the later fallbacks are not reached.
            if (baseDecl.Type == DeclarationType.ColumnAlias)
            {
                var referenceDeclaration = reference.Declaration as IDeclarationReference;

                return referenceDeclaration != null && CheckLocations(referenceDeclaration.ReferencedDeclaration, scriptLocation);
            }

            // Mapped label declarations are accepted without any further comparison.
            if (reference.Declaration.Type == DeclarationType.MappedLabel)
            {
                return true;
            }

            // replace true only substitutes when the resolved parent is the base's parent. An
            // unchanged result means no substitution happened, so the reference is rejected.
            var declaration = ResolveBaseDeclaration(reference.Declaration, true, storage);

            return declaration != reference.Declaration && CheckLocations(declaration, scriptLocation);
        }

        /// <summary>
        /// Rejects the base's own occurrence, meaning the same moniker and an equal span. A base
        /// without a file location accepts any matching reference.
        /// </summary>
        private bool CheckLocations(IDeclaration reference, IScriptLocation location)
        {
            return reference.GetReference() == baseDecl.GetReference() &&
                       (baseDecl.Location == null ||
                        baseDecl.Location.Type != LocationType.File ||
                        baseDecl.Location.Moniker != location.Moniker ||
                        !location.Span.Equals((baseDecl.Location as IScriptLocation).Span));
        }

        /// <summary>
        /// Example: for a declaration c whose parent is a reference to t, this resolves t, takes
        /// its members of c's type, and returns the one named c ignoring case. Otherwise the input
        /// declaration is returned unchanged.
        /// </summary>
        private IDeclaration ResolveBaseDeclaration(IDeclaration declaration, bool replace, IIncompletesStorage storage)
        {
            var reference = declaration.Parent as IDeclarationReference;

            if (reference != null)
            {
                var resolved = resolver.Resolve(reference, defaultOwners, false, storage);

                if (resolved && reference.ReferencedDeclaration != null)
                {
                    if (!replace || reference.ReferencedDeclaration == baseDecl.Parent)
                    {
                        var result = reference.ReferencedDeclaration.GetMembers(declaration.Type, storage, resolver, defaultOwners).
                            FirstOrDefault(s => s.Name.Equals(declaration.Name, StringComparison.InvariantCultureIgnoreCase));

                        if (result != null)
                        {
                            return result;
                        }
                    }
                }
            }

            return declaration;
        }
    }
}
