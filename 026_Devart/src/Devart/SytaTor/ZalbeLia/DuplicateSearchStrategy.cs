/*
 * Looks for an existing declaration that would clash with renaming the given declaration to a new
 * name, comparing names case-insensitively. The constructor records the declaration's ancestors,
 * outermost first, stopping before any ancestor where IsFLI() holds. Search narrows each scope to
 * the declaration's start point when it lies in a file. It walks that scope depth-first through
 * DoSearch, and CheckScope either follows the ancestor chain through CheckParents or, with no
 * ancestors, compares names directly. A declaration at the renamed one's own moniker and start
 * position is skipped, and the first hit ends the whole search.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
    class DuplicateSearchStrategy : IDeclarationSearchStrategy<IDeclaration>
    {
        private readonly string newName;
        private readonly IDeclaration declaration;
        /// <summary>
        /// Ancestor chain ordered outermost first: parents[0] is matched among a scope's
        /// declarations, and each later index one member level deeper.
        /// </summary>
        private readonly List<IDeclaration> parents;

        public DuplicateSearchStrategy(string newName, IDeclaration declaration)
        {
            Guard.ArgumentNotNullOrEmpty(newName, "newName");
            Guard.ArgumentNotNull(declaration, "declaration");

            this.newName = newName;
            this.declaration = declaration;

            parents = new List<IDeclaration>();
            var parent = declaration.Parent;
            while (parent != null && !parent.IsFLI())
            {
                // Inserting at the front reverses the upward walk. For a declaration whose parent
                // is P inside Q, the loop adds P and then puts Q before it, giving [Q, P].
                parents.Insert(0, parent);
                parent = parent.Parent;
            }
        }

        public IDeclaration Search(IList<IScope> scopes, IIncompletesStorage loader)
        {
            // Only file locations carry a span. Otherwise the invalid point makes each scope be
            // searched whole instead of narrowed.
            var point = declaration.Location.Type == LocationType.File
                        ? ((IScriptLocation)declaration.Location).Span.Start
                        : PointExtensions.InvalidPoint;

            IDeclaration result = null;

            // The loop condition stops at the first hit, so earlier scopes in the list take
            // precedence.
            for (int i = 0; i < scopes.Count && result == null; i++)
            {
                var scope = (point.IsInvalidPoint() ? scopes[i] : ScriptScopeSearchStrategy.FindScope(scopes[i], point)) as IScriptScope;

                if (scope != null)
                {
                    result = DoSearch(scope);

                    // For a correlated scope, the following scopes that are query statements are
                    // checked as well, but only at their own level through CheckScope, not their
                    // children.
                    if (ScriptScopeSearchStrategy.IsCorrelatedScope(scope))
                    {
                        scope = ScriptScopeSearchStrategy.GetNextScope(scope);

                        while (result == null && scope != null && ScriptScopeSearchStrategy.IsQueryStatement(scope))
                        {
                            result = CheckScope(scope);

                            scope = ScriptScopeSearchStrategy.GetNextScope(scope);
                        }
                    }

                }
            }

            return result;
        }

        private IDeclaration DoSearch(IScriptScope scope)
        {
            var result = CheckScope(scope);

            if (result == null)
            {
                foreach (var childScope in scope.Scopes)
                {
                    result = DoSearch(childScope);

                    if (result != null)
                    {
                        break;
                    }
                }
            }

            return result;
        }

        private IDeclaration CheckScope(IScope scope)
        {
            IDeclaration result = null;

            foreach (var currentDeclaration in scope.GetAllDeclarations())
            {
                // With an ancestor chain, only the declaration that is the outermost ancestor
                // (compared by reference) is descended into, and all others in the scope are
                // ignored.
                if (parents.Count > 0)
                {
                    if (currentDeclaration == parents[0])
                    {
                        result = CheckParents(currentDeclaration, 1);
                    }
                }
                else if (string.Equals(currentDeclaration.Name, newName, StringComparison.InvariantCultureIgnoreCase) && !IsTheSameDeclaration(currentDeclaration))
                {
                    result = currentDeclaration;
                }

                if (result != null)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Treats a declaration as the renamed one only when both have script locations with the
        /// same moniker and the same span start. If either location is not a script location, they
        /// count as different.
        /// </summary>
        private bool IsTheSameDeclaration(IDeclaration a)
        {
            var aLocation = a.Location as IScriptLocation;
            var bLocation = declaration.Location as IScriptLocation;

            return aLocation != null && bLocation != null &&
                   aLocation.Moniker == bLocation.Moniker &&
                   aLocation.Span.Start == bLocation.Span.Start;
        }

        /// <summary>
        /// index is the next position in parents to match. Once it reaches parents.Count, members
        /// are compared by name instead. Example with parents [Q, P]: CheckScope finds Q,
        /// CheckParents(Q, 1) finds P among Q's members, and CheckParents(P, 2) compares P's
        /// members with newName. A non-composite declaration yields null.
        /// </summary>
        private IDeclaration CheckParents(IDeclaration d, int index)
        {
            IDeclaration result = null;
            var compositeDeclaration = d as ICompositeDeclaration;

            if (compositeDeclaration != null)
            {
                foreach (var pair in compositeDeclaration.Members)
                {
                    foreach (var decl in pair.Value)
                    {
                        if (parents.Count > index)
                        {
                            if (decl == parents[index])
                            {
                                result = CheckParents(decl, index + 1);
                            }
                        }
                        else if (string.Equals(decl.Name, newName, StringComparison.InvariantCultureIgnoreCase) && !IsTheSameDeclaration(decl))
                        {
                            result = decl;
                        }

                        if (result != null)
                        {
                            break;
                        }
                    }

                    // Stops the outer loop over member groups once an inner group produced a hit.
                    if (result != null)
                    {
                        break;
                    }
                }
            }

            return result;
        }
    }
}
