/*
 * Finds every reference inside script scopes that points to one target declaration. The public
 * Search first swaps the target for the matching member of its parent's referenced declaration, if
 * there is one. GetScriptScopes then turns each input scope into a script scope for a query
 * statement. The private Search walks each such scope and its children recursively. Each reference
 * must pass three checks in order: a name and type-filter match, resolution (macros before the
 * resolver), and an identity test against the target.
 */
using Devart;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace DeclarationSearch
{
    internal class ReferenceSearchStrategy: IDeclarationSearchStrategy<IList<IReference>>
    {
        /// <summary>
        /// The target declaration. The public Search overwrites it with the resolved member, so
        /// later calls start from that member.
        /// </summary>
        private IDeclaration declaration;
        private IDeclarationResolver resolver;
        /// <summary>
        /// Resolved from the container once in the constructor; HasSameText uses it to build a
        /// context for each reference's ContextId.
        /// </summary>
        private IZalbeLiaFactory factory;
        private IDefaultNameMap defaultNameMap;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ReferenceSearchStrategy"/> class.
        /// </summary>
        /// <param name="container">The container used to resolve the factory.</param>
        /// <param name="declaration">The declaration.</param>
        /// <param name="defaultNameMap">The default name map.</param>
        /// <param name="resolver">The resolver.</param>
        /// <exception cref="System.ArgumentNullException"><c>declaration</c> or <c>resolver</c> is a null reference.</exception>
        public ReferenceSearchStrategy(IIocContainer container, IDeclaration declaration, IDefaultNameMap defaultNameMap, IDeclarationResolver resolver)
        {
            Guard.ArgumentNotNull(declaration, "declaration");
            Guard.ArgumentNotNull(resolver, "resolver");
            this.defaultNameMap = defaultNameMap;
            this.declaration = declaration;
            this.resolver = resolver;
            // Only declaration and resolver are guarded; defaultNameMap is stored as given and
            // passed to the resolver and GetMembers.
            factory = container.Resolve<IZalbeLiaFactory>();
        }
        
        /// <summary>
        /// Returns script scopes to search.
        /// </summary>
        /// <param name="scopes">The scopes.</param>
        /// <returns>Local scripts for search.</returns>
        private IEnumerable<IScriptScope> GetScriptScopes(IList<IScope> scopes)
        {
            // Only alias-type declarations placed in a script get a start point; every other
            // declaration searches each whole input scope.
            Point start = declaration.Location != null && declaration.Location.Type == LocationType.Script && DeclarationType.Aliases.Contains(declaration.Type)
					? ((IScriptLocation)declaration.Location).Span.Start
					: PointExtensions.InvalidPoint;
            
            for (int index = 0; index < scopes.Count; index++)
            {
                // For an alias, the search is narrowed to the scope found at the alias's own start
                // position inside each input scope.
                IScope scope = PointExtensions.IsInvalidPoint(start) ? scopes[index] : ScriptScopeSearchStrategy.FindScope(scopes[index], start);

                // Scopes that are not script scopes come back as null and are skipped.
                var scriptScope = GetStatementScope(scope) as IScriptScope;
                if (scriptScope != null)
                {
                    yield return scriptScope;
                }
            }
        }
        
        /// <summary>
        /// Finds all references to the passed declaration.
        /// </summary>
        /// <param name="scopes">The scopes to search.</param>
		/// <param name="incompleteStorage">The storage from which incomplete declarations are read.</param>
        /// <returns>all references to the passed declaration.</returns>
        public IList<IReference> Search(IList<IScope> scopes, IIncompletesStorage incompleteStorage)
        {
            // This must happen before the scope enumeration, because GetScriptScopes is lazy. Its
            // start point is only read once the foreach begins, so it is taken from the resolved
            // member.
            declaration = ResolveMember(declaration, false, incompleteStorage);
            var result = new List<IReference>();
			var scripts = GetScriptScopes(scopes);
            foreach (IScriptScope c in scripts)
            {
                Search(result, c, incompleteStorage);
            }
            return result;
        }
        
        /// <summary>
        /// Returns a statement scope if the <paramref name="scope"/> belongs to.
        /// </summary>
        /// <param name="scope">The scope.</param>
        /// <returns>Script scope contains given <paramref name="scope"/>.</returns>
        private IScope GetStatementScope(IScope scope)
        {
            IScriptScope scriptScope = scope as IScriptScope;
            // Climbs while the parent is a query statement, so a nested query part maps to its
            // outermost enclosing query-statement scope.
            for (; scriptScope != null && scriptScope.ParentScope != null && ScriptScopeSearchStrategy.IsQueryStatement(scriptScope.ParentScope); scriptScope = scriptScope.ParentScope)
            {
            }
            return scriptScope;
        }
        
        private void Search(List<IReference> result, IScriptScope scope, IIncompletesStorage incompleteStorage)
        {
			// Macros are gathered again for each nested scope, so every level uses its own list.
			IList<IDeclaration> macroses = ScriptScopeSearchStrategy.InitializeMacroses(scope);
            if (scope != null && scope.References != null)
            {
                foreach (IReference reference in scope.References)
                {
                    // The checks are ordered from cheapest to most costly. ResolveInternal also
                    // sets the reference's Declaration, and IsSame reads it.
                    if (HasSameText(reference) && ResolveInternal(reference, incompleteStorage, scope, macroses) && IsSame(reference, incompleteStorage))
                    {
                        result.Add(reference);
                    }
                }
            }
            
            foreach (IScriptScope c in scope.Scopes)
            {
                Search(result, c, incompleteStorage);
            }
        }
        
        private bool ResolveInternal(IReference reference, IIncompletesStorage loader, IScriptScope scope, IList<IDeclaration> macroses)
        {
            // A macro whose name matches the reference text, ignoring case, wins over normal
            // resolution. The reference is then bound to it directly as Resolved.
            IDeclaration declaration = macroses.FirstOrDefault(m => m.Name.Equals(reference.Text, StringComparison.InvariantCultureIgnoreCase));
            if (declaration == null)
            {
                return resolver.Resolve(reference, false, loader);
            }
            
            reference.SetDeclaration(declaration, ReferenceState.Resolved);
            return true;
        }
        
        private bool HasSameText(IReference reference)
        {
            BitSet typeFilter = factory.CreateContext(reference.ContextId).TypeFilter;
            // The name must match ignoring case. The context's type filter must accept the
            // target's type, unless the target is a macros variable, the filter accepts mapped
            // labels, or a column alias meets a filter that accepts columns.
            return reference.Text.Equals(declaration.Name, StringComparison.InvariantCultureIgnoreCase) &&
                (typeFilter.Contains(declaration.Type) || declaration.Type == DeclarationType.MacrosVariable ||
                typeFilter.Contains(DeclarationType.MappedLabel) ||
                declaration.Type == DeclarationType.ColumnAlias && typeFilter.Contains(DeclarationType.Column));
        }
        
        private bool IsSame(IReference reference, IIncompletesStorage incompleteStorage)
        {
            IScriptLocation scriptLocation = reference.Location as IScriptLocation;
			if ( Equal( reference.Declaration, scriptLocation ) )
            {
                return true;
            }

            // A column alias is matched through the declaration that the resolved
            // declaration-reference points to, not through that reference itself.
            if (declaration.Type == DeclarationType.ColumnAlias)
            {
                IDeclarationReference declarationReference = reference.Declaration as IDeclarationReference;
				return declarationReference != null && Equal( declarationReference.ReferencedDeclaration, scriptLocation );
            }

            // Any reference resolved to a mapped label is accepted once its name has matched.
            if (reference.Declaration.Type == DeclarationType.MappedLabel)
            {
                return true;
            }

			// The fallback only counts when member resolution gives a new object within the
			// target's own parent. A result equal to the input means nothing was found.
			IDeclaration resolved = ResolveMember(reference.Declaration, true, incompleteStorage);
			return resolved != reference.Declaration && Equal( resolved, scriptLocation );
        }
        
		private bool Equal( IDeclaration candidate, IScriptLocation location )
        {
			// The candidate must be the target itself, but the reference must not sit at the
			// target's own script span. This keeps the defining occurrence out of the results,
			// while references in another moniker or at another span still count.
			return candidate == declaration && (declaration.Location == null || declaration.Location.Type != LocationType.Script ||
				declaration.Location.Moniker != location.Moniker ||
				!location.Span.Equals( ( declaration.Location as IScriptLocation ).Span ) );
        }
        
		private IDeclaration ResolveMember( IDeclaration decl, bool sameParentOnly, IIncompletesStorage incompleteStorage )
        {
			IDeclarationReference parentReference = decl.Parent as IDeclarationReference;
			// Resolves the parent reference, for example a qualifier pointing at a table. The
			// member is then looked up among the table's members of the same declaration type, by
			// name ignoring case.
			if ( parentReference != null && resolver.Resolve( (IDeclaration)parentReference, defaultNameMap, false, incompleteStorage ) && parentReference.ReferencedDeclaration != null )
            {
                // With sameParentOnly set, lookup only happens when the parent resolves to the
                // same object as the target's parent.
                if ( !sameParentOnly || parentReference.ReferencedDeclaration == declaration.Parent )
                {
                    IDeclaration member = parentReference.ReferencedDeclaration.GetMembers( decl.Type, incompleteStorage, resolver, defaultNameMap ).FirstOrDefault( s => s.Name.Equals( decl.Name, StringComparison.InvariantCultureIgnoreCase ) );
                    if (member != null)
                    {
                        return member;
                    }
                }
            }

            // When there is no parent reference, resolution fails, or no member matches, the input
            // is returned unchanged.
            return decl;
        }
    }
}
