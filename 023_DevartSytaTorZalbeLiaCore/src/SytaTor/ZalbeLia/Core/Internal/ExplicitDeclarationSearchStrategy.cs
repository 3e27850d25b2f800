/*
 * Finds one declaration whose name matches a new name, ignoring case, in the scopes visible from a
 * declaration path, and skips any declaration at the path's own position. The constructor records
 * the path's ancestors up to the first from-list item, outermost first. When there are any, a
 * candidate must be reached by descending through exactly those ancestors, and the name is
 * compared only among the members of the innermost one. Search narrows each scope to the one
 * around the path's script position, searches it and its child scopes depth first, then climbs
 * correlated parent scopes checking only each parent's own declarations; the first hit ends the
 * search.
 */
namespace SytaTor.ZalbeLia.Core.Internal
{
    using System;
    using System.Collections.Generic;

    using Devart;
    using Devart.ComponentModel;
    using Devart.SytaTor;
    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
    using Devart.SytaTor.ZalbeLia.Core.Search;

    internal class ExplicitDeclarationSearchStrategy : IDeclarationSearchStrategy<IDeclaration>
    {
        private readonly string _name;

        /// <summary>
        /// Ancestors of the current path, outermost first, stopping before any from-list item;
        /// empty when the path's parent is null or is itself a from-list item.
        /// </summary>
        private readonly List<DeclarationPath> _currentPathParentTree;
        private readonly DeclarationPath               _currentPath;
        private readonly SearchStrategyParameters                  _extendedParameters;

        public ExplicitDeclarationSearchStrategy(string newName, DeclarationPath path, SearchStrategyParameters extendedParameters)
        {
            Guard.ArgumentNotNullOrEmpty(newName, nameof(newName));
            Argument.VerifyNotNull(path, nameof(path));
            _name = newName;
            _currentPath = path;
            _extendedParameters = extendedParameters;
            _currentPathParentTree = new List<DeclarationPath>();
            var parent = path.Parent;
            while (parent != null && !IsFromClause(parent))
            {
                // Inserting at 0 because the walk runs inner to outer; for a path whose parents
                // are b then a, the list ends as [a, b].
                _currentPathParentTree.Insert(0, parent);
                parent = parent.Parent;
            }
        }

        /// <summary>
        /// True when the path's Type has the FromListItem flag set, whatever other flags it has.
        /// </summary>
        public bool IsFromClause(DeclarationPath p)
        {
            return (p.Type & DeclarationType.FromListItem) != DeclarationType.None;
        }

        public IDeclaration Search(IList<IScope> scopes, IIncompletesStorage unknownDecls)
        {
            // Only script locations carry a span; for any other location the invalid point makes
            // each scope be searched as given instead of being narrowed to the innermost scope at
            // that point.
            var pt = _currentPath.Location.Type == LocationType.Script ? ((IScriptLocation)_currentPath.Location).Span.Start : PointExtensions.InvalidPoint;

            IDeclaration declaration = null;
            for (var i = 0; i < scopes.Count && declaration == null; i++)
            {
                // The as cast yields null for scopes that are not script scopes, and those are
                // skipped.
                var result = (PointExtensions.IsInvalidPoint(pt) ? scopes[i] : TreeBasedDeclarationSearchStrategy.FindScope(scopes[i], pt, _extendedParameters)) as IScriptScope;
                if (result != null)
                {
                    declaration = this.SearchDeclarations(result);
                    if (declaration == null)
                    {
                        // Climbing stops at the first non-correlated scope or when there is no
                        // next scope; parents get only SearchSelectListAliasInScope, so their
                        // child scopes are not searched.
                        while (declaration == null && TreeBasedDeclarationSearchStrategy.IsCorrelatedScope(result))
                        {
                            var parentScope = TreeBasedDeclarationSearchStrategy.GetNextScope(result);
                            result = parentScope;
                            if (result == null)
                            {
                                break;
                            }

                            declaration = this.SearchSelectListAliasInScope(result);
                        }
                    }
                }
            }

            return declaration;
        }

        /// <summary>
        /// Depth first: the scope's own declarations come first, then each child scope in order,
        /// and the first non-null hit is returned.
        /// </summary>
        private IDeclaration SearchDeclarations(IScriptScope scope)
        {
            var declaration = this.SearchSelectListAliasInScope(scope);
            if (declaration == null)
            {
                foreach (IScriptScope childScope in scope.GetScopes())
                {
                    declaration = this.SearchDeclarations(childScope);
                    if (declaration != null)
                    {
                        break;
                    }
                }
            }

            return declaration;
        }

        private IDeclaration SearchSelectListAliasInScope(IScope scope)
        {
            IDeclaration declaration = null;
            foreach (var d in scope.GetAllDeclarations())
            {
                // With ancestors recorded, only the declaration equal to the outermost one is
                // explored; if that descent finds nothing, the loop goes on with the remaining
                // declarations.
                if (_currentPathParentTree.Count > 0)
                {
                    if (d == _currentPathParentTree[0])
                    {
                        declaration = this.SearchRecursive(d, 1);
                    }
                }
                else if (string.Equals(d.Name, _name, StringComparison.InvariantCultureIgnoreCase) && !IsEqualLocation(d))
                {
                    // The name test ignores case and culture, and IsEqualLocation rules out the
                    // declaration sitting at the current path's own start.
                    declaration = d;
                }

                if (declaration != null)
                {
                    break;
                }
            }

            return declaration;
        }

        /// <summary>
        /// Same position means the same script moniker and the same span start; a declaration or
        /// path outside a script never counts as equal.
        /// </summary>
        private bool IsEqualLocation(IDeclaration declaration)
        {
            if (declaration.Location is IScriptLocation location &&
                _currentPath.Location is IScriptLocation naglocation &&
                location.Moniker == naglocation.Moniker)
            {
                return location.Span.Start == naglocation.Span.Start;
            }

            return false;
        }

        /// <summary>
        /// i is the index into the ancestor list that members must match next; once i reaches the
        /// list's count, members are compared by name instead. Example: with ancestors [a, b],
        /// SearchRecursive(a, 1) looks for b among a's members, and SearchRecursive(b, 2) returns
        /// b's member with the wanted name. A non-composite declaration yields null.
        /// </summary>
        private IDeclaration SearchRecursive(IDeclaration compositeDeclaration, int i)
        {
            IDeclaration declaration = null;
            if (compositeDeclaration is ICompositeDeclaration compositeDeclarationVar)
            {
                var members = compositeDeclarationVar.Members.GroupByType(null);
                // Each tuple's second item holds one group of members; both loops stop at the
                // first hit.
                foreach (var tuple in members)
                {
                    foreach (var item in tuple.Item2)
                    {
                        if (this._currentPathParentTree.Count > i)
                        {
                            if (item == this._currentPathParentTree[i])
                            {
                                declaration = this.SearchRecursive(item, i + 1);
                            }
                        }
                        else if (string.Equals(item.Name, this._name, StringComparison.InvariantCultureIgnoreCase) && !this.IsEqualLocation(item))
                        {
                            declaration = item;
                        }

                        if (declaration != null)
                        {
                            break;
                        }
                    }

                    if (declaration != null)
                    {
                        break;
                    }
                }
            }

            return declaration;
        }

        /// <summary>
        /// Returns the found declaration unchanged, null included.
        /// </summary>
        public IDeclaration FilterResults(IDeclaration decl)
        {
            return decl;
        }
    }
}
