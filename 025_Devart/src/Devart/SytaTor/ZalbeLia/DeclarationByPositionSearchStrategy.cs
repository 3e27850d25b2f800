/*
 * Finds the declaration under a point by searching the given scopes in order and stopping at the
 * first one that yields a result. That result is then resolved once against the default owner
 * names before it is returned. Within a scope, SearchInScope tries four sources in a fixed
 * priority: a declaration whose span holds the point, a reference at the point, a declaration
 * reference at the point, and finally the scope returned by GetNextScope. The point, resolver and
 * owner map are set at construction and are read by every helper.
 */
namespace Devart.SytaTor.ZalbeLia
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using Devart.SytaTor.DeclarationRepository;

    public class DeclarationByPositionSearchStrategy : IDeclarationSearchStrategy<IDeclaration>
    {
        private Point position;
        private IDeclarationResolver resolver;
        private IDefaultNameMap defaultOwners;

        public DeclarationByPositionSearchStrategy(Point position, IDeclarationResolver resolver, IDefaultNameMap defaultOwners)
        {
            this.position = position;
            this.resolver = resolver;
            this.defaultOwners = defaultOwners;
        }

        public IDeclaration Search(IList<IScope> scopes, IIncompletesStorage loader)
        {
            IDeclaration declaration = null;
            for (int i = 0; i < scopes.Count && declaration == null; i++)
            {
                // FindScope narrows each top-level scope to the scope it returns for the point.
                // When that scope is not an IScriptScope the cast gives null, and FindDeclaration,
                // FindReference and FindDeclarationReference all return null for a null scope.
                var scriptScope = ScriptScopeSearchStrategy.FindScope(scopes[i], this.position) as IScriptScope;
                declaration = this.SearchInScope(scriptScope, loader);
                if (declaration != null)
                    break;
            }

            // Owner-name resolution runs once, on the final result, rather than on each candidate
            // tried in the scopes.
            this.resolver.Resolve(declaration, this.defaultOwners, false, loader);
            return declaration;
        }

        /// <summary>
        /// The order of the checks sets the priority. A declaration written at the point beats a
        /// reference there, and a reference beats a declaration reference.
        /// </summary>
        private IDeclaration SearchInScope(IScriptScope scriptScope, IIncompletesStorage loader)
        {
            IDeclaration declaration = this.FindDeclaration(scriptScope);
            if (declaration != null)
                return declaration;

            IReference reference = this.FindReference(scriptScope);
            if (reference != null)
            {
                var macroses = ScriptScopeSearchStrategy.InitializeMacroses(scriptScope);
                // A macro whose name matches the reference text, ignoring case, is returned
                // directly, so the resolver is never consulted for it.
                var decl = macroses.FirstOrDefault(m => m.Name.Equals(reference.Text, System.StringComparison.InvariantCultureIgnoreCase));
                if (decl != null)
                    return decl;

                // The resolved declaration is accepted only when resolution succeeds, the
                // declaration passes IsScriptObject and its location has a span.
                if (this.resolver.Resolve(reference, true, loader) && reference.Declaration.IsScriptObject() && ((IScriptLocation)reference.Declaration.Location).Span != null)
                {
                    declaration = reference.Declaration;
                }

                if (declaration != null)
                    return declaration;
            }

            declaration = this.FindDeclarationReference(scriptScope, loader);
            if (declaration != null)
                return declaration;

            // With nothing found here, the search moves to the scope returned by GetNextScope. The
            // recursion ends when that method returns null.
            var nextScope = ScriptScopeSearchStrategy.GetNextScope(scriptScope);
            if (nextScope != null)
                declaration = this.SearchInScope(nextScope, loader);

            return declaration;
        }

        private bool HasPoint(IScriptLocation location, Point position)
        {
            // A null location or null span counts as a miss, and only HitTest.Inside counts as a
            // hit.
            return location != null && location.Span != null && location.Span.Contains(position) == HitTest.Inside;
        }

        private IReference FindReference(IScriptScope scope)
        {
            if (scope != null && scope.References != null)
                foreach (var reference in scope.References)
                {
                    if (this.HasPoint(reference.Location as IScriptLocation, this.position))
                        return reference;
                }

            return null;
        }

        private IDeclaration FindDeclaration(IScriptScope scope)
        {
            if (scope != null)
                foreach (var declaration in scope.GetAllDeclarations())
                {
                    // Declarations flagged with the BuiltInReference property are skipped, so a
                    // point on one of them falls through to the reference checks.
                    if (this.HasPoint(declaration.Location as IScriptLocation, this.position) && !declaration.Properties.GetProperty<bool>("BuiltInReference"))
                        return declaration;
                }

            return null;
        }

        private IDeclaration FindDeclarationReference(IScriptScope scope, IIncompletesStorage loader)
        {
            var query = scope as ScriptScope;
            if (query == null)
                return null;

            foreach (var reference in query.DeclarationReferences)
            {
                if (this.HasPoint(reference.Location as IScriptLocation, this.position))
                {
                    // When the reference's parent is a CTE table, the reference is returned as it
                    // is, without resolving. Otherwise it is resolved with the default owners and
                    // its referenced declaration is returned.
                    if (reference.Parent == null || reference.Parent.Type != DeclarationType.CteTable)
                    {
                        this.resolver.Resolve(reference, this.defaultOwners, false, loader);
                        return reference.ReferencedDeclaration;
                    }

                    return reference;
                }
            }

            return null;
        }
    }
}
