/*
 * Finds the declaration at a text position. Search takes the given scopes in order and, for each,
 * locates the script scope holding the position with TreeBasedDeclarationSearchStrategy.FindScope.
 * FindWalkingScope then checks that scope and, if nothing matches, the scopes that GetNextScope
 * returns after it. The first hit ends the loop, and the result, possibly null, is passed to the
 * resolver with the default owners before it is returned.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.Core.Search
{
    public class DeclarationByPositionSearchStrategy : IDeclarationSearchStrategy<IDeclaration>
    {
        readonly SearchStrategyParameters parameters;
        readonly IDeclarationResolver resolver;

        readonly bool onlyScriptObject;
        /// <summary>
        /// The point counts as inside a span only when Span.Contains returns 0, as DoesContain
        /// tests.
        /// </summary>
        Point searchPosition;

        public DeclarationByPositionSearchStrategy(Point position, bool onlyScriptObject, IDeclarationResolver resolver, SearchStrategyParameters parameters)
        {
            searchPosition = position;
            this.resolver = resolver;
            this.onlyScriptObject = onlyScriptObject;
            this.parameters = parameters;
        }

        public IDeclaration Search(IList<IScope> scopes, IIncompletesStorage loader)
        {
            IDeclaration result = null;
            for (int i = 0; i < scopes.Count && result == null; i++)
            {
                var currentScope = TreeBasedDeclarationSearchStrategy.FindScope(scopes[i], searchPosition, parameters) as IScriptScope;

                result = FindWalkingScope(currentScope, loader);
                if (result != null)
                    break;
            }
            resolver.Resolve(result, parameters.DefaultOwners, false, loader);
            return result;
        }

        public IDeclaration FilterResults(IDeclaration item)
        {
            return item;
        }

        bool SatisfyScriptObjectCondition(IReference node)
        {
            // With onlyScriptObject false every reference passes. Otherwise the declaration must
            // be a script object whose location, cast to IScriptLocation, has a span.
            return !onlyScriptObject || node.Declaration.IsScriptObject() && ((IScriptLocation)node.Declaration.Location).Span != null;
        }

        /// <summary>
        /// The checks run in a fixed order. First come declarations whose span holds the point,
        /// then the reference at the point, then declaration references, and only then the next
        /// scope.
        /// </summary>
        IDeclaration FindWalkingScope(IScriptScope scope, IIncompletesStorage loader)
        {
            IDeclaration declaration = FindFirstMacroOrReference(scope);
            if (declaration != null)
                return declaration;

            var reference = FindReference(scope);
            if (reference != null)
            {
                var macroses = TreeBasedDeclarationSearchStrategy.InitializeMacroses(scope);
                // Macro names are compared ignoring case with invariant culture, so a reference
                // "FOO" matches a macro "Foo" and the macro wins over resolving the reference.
                var macros = macroses.FirstOrDefault(m => m.Name.Equals(reference.Text, System.StringComparison.InvariantCultureIgnoreCase));
                if (macros != null)
                    return macros;

                // The reference's declaration is taken only when resolution succeeds and the
                // script-object condition holds; otherwise the search falls through to declaration
                // references.
                if (resolver.Resolve(reference, true, loader) && SatisfyScriptObjectCondition(reference))
                    declaration = reference.Declaration;
                if (declaration != null)
                    return declaration;
            }

            declaration = TryFindReferenceInDeclarationReferences(scope, loader);
            if (declaration != null)
                return declaration;

            // Recurses into the next scope; a null next scope ends the walk with null.
            var nextScope = TreeBasedDeclarationSearchStrategy.GetNextScope(scope);
            if (nextScope != null)
                declaration = FindWalkingScope(nextScope, loader);

            return declaration;
        }

        bool DoesContain(IScriptLocation location, Point position)
        {
            return location != null && location.Span != null && location.Span.Contains(position) == 0;
        }

        IReference FindReference(IScriptScope walkingScope)
        {
            if (walkingScope != null && walkingScope.References != null)
            {
                foreach (var reference in walkingScope.References)
                {
                    if (DoesContain(reference.Location as IScriptLocation, searchPosition))
                        return reference;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first declaration whose span holds the point. Declarations flagged
        /// BuiltInReference are skipped, and so are ScriptVirtualOwner instances marked Invisible;
        /// other types count as visible because the null result defaults to false.
        /// </summary>
        IDeclaration FindFirstMacroOrReference(IScriptScope walkingScope)
        {
            if (walkingScope != null)
            {
                var declarations = walkingScope.GetAllDeclarations();
                foreach (IDeclaration declaration in declarations)
                {
                    if (DoesContain(declaration.Location as IScriptLocation, searchPosition))
                        if (!declaration.Properties.GetProperty<bool>("BuiltInReference"))
                        {
                            ScriptVirtualOwner virtualOwner = declaration as ScriptVirtualOwner;
                            if (!(virtualOwner?.Invisible).GetValueOrDefault())
                                return declaration;
                        }

                }
            }

            return null;
        }

        /// <summary>
        /// Only ScriptScope instances carry declaration references. The first reference whose span
        /// holds the point decides the result. A reference whose parent is a CTE table is returned
        /// itself without resolving; any other is resolved, and its referenced declaration,
        /// possibly null, is returned.
        /// </summary>
        IDeclaration TryFindReferenceInDeclarationReferences(IScriptScope walkingScope, IIncompletesStorage loader)
        {
            var scope = walkingScope as ScriptScope;
            if (scope == null) return null;

            foreach (var reference in scope.DeclarationReferences)
            {
                if(DoesContain(reference.Location as IScriptLocation, searchPosition))
                {
                    if(reference.Parent != null && reference.Parent.Type == DeclarationType.CteTable)
                        return reference;
                    
                    resolver.Resolve(reference, parameters.DefaultOwners, false, loader);
                    return reference.ReferencedDeclaration;
                }
            }

            return null;
        }
    }
}
