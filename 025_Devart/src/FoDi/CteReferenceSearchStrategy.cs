/*
 * Finds every reference in the given script scopes that points at one declaration, such as a CTE,
 * alias or column alias. Search first re-resolves the declaration through its parent reference. It
 * then picks a start scope from each input, widens it to the outermost enclosing query, and walks
 * that scope tree recursively. A reference is kept only if it passes a name and context check,
 * resolves (to a scope macro first, otherwise through the resolver) and maps back to the
 * declaration. Search replaces the declaration field, and the later helpers compare against the
 * replaced value.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using Devart;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common;

namespace FoDi
{
    /// <summary>
    /// Defines the logic behind the CTE reference search.
    /// </summary>
    class CteReferenceSearchStrategy : IDeclarationSearchStrategy<IList<IReference>>
    {
        /// <summary>
        /// Not readonly because Search swaps it for the member resolved through its parent, and
        /// every later check compares against that value.
        /// </summary>
        private IDeclaration declaration;
        private readonly IDeclarationResolver resolver;
        private readonly IZalbeLiaFactory factory;
        private readonly IDefaultNameMap nameMap;

        /// <summary>
        /// Initializes a new instance of the <see cref="CteReferenceSearchStrategy"/> class.
        /// </summary>
        /// <param name="container">Ioc container.</param>
        /// <param name="declaration">The CTE declaration.</param>
        /// <param name="nameMap">The default name map.</param>
        /// <param name="resolver">The references resolver.</param>
        public CteReferenceSearchStrategy(IIocContainer container, IDeclaration declaration, IDefaultNameMap nameMap, IDeclarationResolver resolver)
        {
            Guard.ArgumentNotNull(declaration, "declaration");
            Guard.ArgumentNotNull(resolver, "resolver");
            this.nameMap = nameMap;
            this.declaration = declaration;
            this.resolver = resolver;
            factory = container.Resolve<IZalbeLiaFactory>();
        }

        #region IDeclarationSearchStrategy<IList<IReference>> Members

        /// <summary>
        /// Searches the specified input.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="storage">The incompletes storage.</param>
        /// <param name="token">A cancellation token which can be used to cancel the process.</param>
        /// <returns>A list of references that is a result of the search.</returns>
        public IList<IReference> Search(IList<IScope> input, IIncompletesStorage storage, CancellationToken token)
        {
            // With parentMustMatch false, any resolvable parent is accepted; if it has no member
            // with the same type and name, the original declaration is kept.
            declaration = ResolveMember(declaration, false, storage, token);
            List<IReference> references = new List<IReference>();
            // Results from all start scopes go into one list with no deduplication, so two inputs
            // that widen to the same outermost scope add its references twice.
            foreach (IScriptScope scope in GetSearchScopes(input))
            {
                CollectReferences(references, scope, storage, token);
            }
            return references;
        }

        /// <summary>
        /// Filters the search results and returns the most suitable object.
        /// </summary>
        /// <param name="input">The search results.</param>
        /// <returns>The most suitable CTE object.</returns>
        public IList<IReference> FilterResults(IList<IReference> input)
        {
            return input;
        }

        #endregion

        private IEnumerable<IScriptScope> GetSearchScopes(IList<IScope> scopes)
        {
            // Only alias-type declarations with a script location narrow the search to the scope
            // containing their start point; otherwise the invalid point means each input scope is
            // used as given.
            Point start = (declaration.Location != null && declaration.Location.Type == LocationType.Script && DeclarationType.Aliases.Contains(declaration.Type)) ? ((IScriptLocation)declaration.Location).Span.Start : PointExtensions.InvalidPoint;
            for (int index = 0; index < scopes.Count; index++)
            {
                // Scopes that are not script scopes give null here and are skipped.
                IScriptScope scope = GetOutermostQueryScope(PointExtensions.IsInvalidPoint(start) ? scopes[index] : ScriptScopeSearchStrategy.FindScope(scopes[index], start)) as IScriptScope;
                if (scope != null)
                {
                    yield return scope;
                }
            }
        }

        private IScope GetOutermostQueryScope(IScope scope)
        {
            IScriptScope current = scope as IScriptScope;
            // Climbs while the parent is a query statement, so a nested subquery widens to the
            // whole enclosing statement; it stops at the first non-query parent or at the root.
            for (; current != null && current.ParentScope != null && ScriptScopeSearchStrategy.IsQueryStatement(current.ParentScope); current = current.ParentScope)
            {
            }
            return current;
        }

        private void CollectReferences(List<IReference> references, IScriptScope scope, IIncompletesStorage storage, CancellationToken token)
        {
            // Macros are gathered again for each scope in the recursion, so each level matches
            // names against its own scope's macros.
            IList<IDeclaration> macroses = ScriptScopeSearchStrategy.InitializeMacroses(scope);
            if (scope != null && scope.References != null)
            {
                foreach (IReference reference in scope.References)
                {
                    // Order matters: the cheap name and context test runs first, and resolution
                    // must succeed before the reference's declaration can be compared.
                    if (IsCandidate(reference) && ResolveReference(reference, storage, scope, macroses) && IsReferenceToDeclaration(reference, storage, token))
                    {
                        references.Add(reference);
                    }
                }
            }
            foreach (IScriptScope child in scope.Scopes)
            {
                CollectReferences(references, child, storage, token);
            }
        }

        private bool ResolveReference(IReference reference, IIncompletesStorage storage, IScriptScope scope, IList<IDeclaration> macroses)
        {
            // A macro whose name matches the reference text, ignoring case, takes priority over
            // the resolver; the first such macro is used.
            IDeclaration macros = System.Linq.Enumerable.FirstOrDefault(macroses, delegate(IDeclaration m) { return m.Name.Equals(reference.Text, System.StringComparison.InvariantCultureIgnoreCase); });
            if (macros == null)
            {
                return resolver.Resolve(reference, false, storage);
            }
            reference.SetDeclaration(macros, ReferenceState.ResolvedSource);
            return true;
        }

        private bool IsCandidate(IReference reference)
        {
            BitSet typeFilter = factory.CreateContext(reference.ContextId).TypeFilter;
            // Besides a case-insensitive name match, the reference's context must allow the
            // declaration's type, unless the declaration is a macro variable, the context allows
            // mapped labels, or a column alias is referenced where a column is expected.
            return reference.Text.Equals(declaration.Name, System.StringComparison.InvariantCultureIgnoreCase) && (typeFilter.Contains(declaration.Type) || declaration.Type == DeclarationType.MacrosVariable || typeFilter.Contains(DeclarationType.MappedLabel) || declaration.Type == DeclarationType.ColumnAlias && typeFilter.Contains(DeclarationType.Column));
        }

        private bool IsReferenceToDeclaration(IReference reference, IIncompletesStorage storage, CancellationToken token)
        {
            // Plain aliases need the very same declaration object; no member lookup is tried for
            // them.
            if (declaration.Type == DeclarationType.Alias && reference.Declaration != declaration)
            {
                return false;
            }
            IScriptLocation location = reference.Location as IScriptLocation;
            // A direct match succeeds at once, except for a reference sitting at the declaration's
            // own span.
            if (IsSameDeclaration(reference.Declaration, location))
            {
                return true;
            }
            // Column aliases can be reached through a declaration reference, so the target of that
            // reference is compared instead.
            if (declaration.Type == DeclarationType.ColumnAlias)
            {
                IDeclarationReference declarationReference = reference.Declaration as IDeclarationReference;
                return declarationReference != null && IsSameDeclaration(declarationReference.ReferencedDeclaration, location);
            }
            // Mapped labels are accepted without further checks.
            if (reference.Declaration.Type == DeclarationType.MappedLabel)
            {
                return true;
            }
            // The reference's declaration is resolved as a member of a parent that must equal the
            // declaration's parent; if that returns the same object, the direct comparison above
            // already failed, so the reference is rejected.
            IDeclaration member = ResolveMember(reference.Declaration, true, storage, token);
            return member != reference.Declaration && IsSameDeclaration(member, location);
        }

        private bool IsSameDeclaration(IDeclaration item, IScriptLocation location)
        {
            // Items match when their GetReference results compare equal, but a location whose
            // moniker and span equal the declaration's script location is excluded, so the
            // defining occurrence is not reported.
            return item.GetReference() == declaration.GetReference() && (declaration.Location == null || declaration.Location.Type != LocationType.Script || declaration.Location.Moniker != location.Moniker || !location.Span.Equals(((IScriptLocation)declaration.Location).Span));
        }

        private IDeclaration ResolveMember(IDeclaration item, bool parentMustMatch, IIncompletesStorage storage, CancellationToken token)
        {
            IDeclarationReference parentReference = item.Parent as IDeclarationReference;
            if (parentReference != null && resolver.Resolve(parentReference, nameMap, false, storage, token) && parentReference.ReferencedDeclaration != null)
            {
                // In member mode the resolved parent must be the declaration's own parent, so
                // same-named members of other parents are not taken as matches.
                if (!parentMustMatch || parentReference.ReferencedDeclaration == declaration.Parent)
                {
                    // Takes the first member of the resolved parent that has the item's type and,
                    // ignoring case, its name.
                    IDeclaration member = System.Linq.Enumerable.FirstOrDefault(parentReference.ReferencedDeclaration.GetMembers(item.Type, storage, resolver, nameMap), delegate(IDeclaration s) { return s.Name.Equals(item.Name, System.StringComparison.InvariantCultureIgnoreCase); });
                    if (member != null)
                    {
                        return member;
                    }
                }
            }
            // If the parent is not a declaration reference, fails to resolve, or has no matching
            // member, the item comes back unchanged, which IsReferenceToDeclaration treats as no
            // member found.
            return item;
        }
    }
}
