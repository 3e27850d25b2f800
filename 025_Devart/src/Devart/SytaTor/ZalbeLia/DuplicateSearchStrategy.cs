/*
 * Searches scopes for another declaration that would clash with a declaration renamed to newName.
 * The constructor records the declaration's ancestor chain, outermost first, up to the first
 * ancestor for which IsFLI is true. The search then walks that same chain by reference through the
 * scope's declarations and composite members. At the chain's end, it looks for a case-insensitive
 * name match that is not the declaration itself. The first match found ends the search.
 */
using System;

using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;


namespace Devart.SytaTor.ZalbeLia
{
    internal class DuplicateSearchStrategy : IDeclarationSearchStrategy<IDeclaration>
    {
        private string newName;
        private IDeclaration declaration;
        private List<IDeclaration> parents;

        public DuplicateSearchStrategy(string newName, IDeclaration declaration)
        {
            Guard.ArgumentNotNullOrEmpty(newName, "newName");
            Guard.ArgumentNotNull(declaration, "declaration");
            this.newName = newName;
            this.declaration = declaration;

            parents = new List<IDeclaration>();
            var d = declaration.Parent;
            // Inserting at 0 puts the outermost ancestor first, so scope-level declarations are
            // compared with parents[0] and members at a given depth with parents[depth]. Example:
            // a member of t whose chain stops above t gives parents [t].
            while (d != null && !DeclarationExtensions.IsFLI(d))
            {
                parents.Insert(0, d);
                d = d.Parent;
            }
        }

        #region IDeclarationSearchStrategy<IDeclaration> Members

        public IDeclaration Search(IList<IScope> scopes, IIncompletesStorage loader)
        {
            // For a declaration in a script, its start point narrows each scope to the inner scope
            // containing it; otherwise each scope is searched whole.
            var p = declaration.Location.Type == Devart.SytaTor.LocationType.Script ? ((IScriptLocation)declaration.Location).Span.Start : PointExtensions.InvalidPoint;

            IDeclaration result = null;
            // Stops at the first scope that yields a match.
            for (int i = 0; i < scopes.Count && result == null; i++)
            {
                var found = (PointExtensions.IsInvalidPoint(p) ? scopes[i] : ScriptScopeSearchStrategy.FindScope(scopes[i], p)) as IScriptScope;
                if (found != null)
                {
                    result = SearchInScope(found);
                    // For a correlated scope, the following scopes are also checked while they are
                    // query statements, but only for their own declarations, not their children.
                    if (ScriptScopeSearchStrategy.IsCorrelatedScope(found))
                    {
                        found = ScriptScopeSearchStrategy.GetNextScope(found);
                        while (result == null && found != null && ScriptScopeSearchStrategy.IsQueryStatement(found))
                        {
                            result = SearchDeclaration(found);
                            found = ScriptScopeSearchStrategy.GetNextScope(found);
                        }
                    }
                }
            }
            return result;
        }

        #endregion

        private IDeclaration SearchInScope(IScriptScope scope)
        {
            IDeclaration result = SearchDeclaration(scope);
            if (result == null)
            {
                // Depth-first: children are searched only when the scope's own declarations give
                // nothing.
                foreach (IScriptScope child in scope.Scopes)
                {
                    result = SearchInScope(child);
                    if (result != null)
                        break;
                }
            }
            return result;
        }

        private IDeclaration SearchDeclaration(IScope scope)
        {
            IDeclaration result = null;
            foreach (var item in scope.GetAllDeclarations())
            {
                if (parents.Count > 0)
                {
                    // Reference equality: the ancestor itself must be found, not merely one with
                    // the same name.
                    if (item == parents[0])
                    {
                        result = SearchChild(item, 1);
                    }
                }
                else
                {
                    if (string.Equals(item.Name, newName, StringComparison.InvariantCultureIgnoreCase) && !IsSameLocation(item))
                    {
                        result = item;
                    }
                }
                if (result != null)
                    break;
            }
            return result;
        }

        private bool IsSameLocation(IDeclaration item)
        {
            // Only two script locations with the same moniker and start point count as the same
            // place, and any other pair counts as different, so that item can be reported.
            var itemLocation = item.Location as IScriptLocation;
            var baseLocation = declaration.Location as IScriptLocation;
            return itemLocation != null && baseLocation != null && itemLocation.Moniker == baseLocation.Moniker && itemLocation.Span.Start == baseLocation.Span.Start;
        }

        private IDeclaration SearchChild(IDeclaration parent, int depth)
        {
            IDeclaration result = null;
            var ctp1 = parent as ICompositeDeclaration;
            if (ctp1 != null)
            {
                foreach (var typeList in ctp1.Members)
                {
                    foreach (var item in typeList.Value)
                    {
                        // While still inside the ancestor chain, the search descends only into the
                        // member that is the next ancestor; past the chain's end, it compares
                        // names.
                        if (parents.Count > depth)
                        {
                            if (item == parents[depth])
                            {
                                result = SearchChild(item, depth + 1);
                            }
                        }
                        else
                        {
                            if (string.Equals(item.Name, newName, StringComparison.InvariantCultureIgnoreCase) && !IsSameLocation(item))
                            {
                                result = item;
                            }
                        }
                        if (result != null)
                            break;
                    }
                    if (result != null)
                        break;
                }
            }
            return result;
        }
    }
}
