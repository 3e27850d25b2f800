/*
 * Looks through a list of scopes for a declaration whose name matches newName case-insensitively
 * and that sits under the same chain of parent declarations as the given declaration, leaving out
 * the given declaration itself. The constructor records that parent chain once. Search then picks
 * a start scope for each root: the scope holding the declaration's script start point, or the
 * whole root when there is no such point. It searches that scope and its child scopes depth-first,
 * and for correlated scopes it goes on into the query-statement scopes that follow. The first
 * match found ends the whole search.
 */
using Devart;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Devart.SytaTor;

namespace DeclarationSearch2
{
    internal class DeclarationSearchStrategy : IDeclarationSearchStrategy<IDeclaration>
    {
        #region Auxiliary

        private string newName;
        private IDeclaration declaration;
        private List<IDeclaration> parents;

        #endregion Auxiliary

        public DeclarationSearchStrategy(string newName, IDeclaration declaration)
        {
            Guard.ArgumentNotNullOrEmpty(newName, "newName");
            Guard.ArgumentNotNull(declaration, "declaration");
            this.newName = newName;
            this.declaration = declaration;
            parents = new List<IDeclaration>();
            // Walks up from the immediate parent, inserting each at index 0, so parents ends up
            // outermost first. The walk stops at the first parent for which IsFLI is true, and
            // that parent is not included. Example: for the chain A > B > declaration, parents is
            // [A, B].
            for (IDeclaration parent = declaration.Parent; parent != null && !parent.IsFLI(); parent = parent.Parent)
            {
                parents.Insert(0, parent);
            }
        }

        public IDeclaration Search(IList<IScope> scopes, IIncompletesStorage incompletesStorage)
        {
            // Only a script location yields a point; any other location gives InvalidPoint, so
            // each root scope is then searched as a whole.
            Point location = declaration.Location.Type == LocationType.Script ? ((IScriptLocation)declaration.Location).Span.Start : PointExtensions.InvalidPoint;
            IDeclaration result = null;
            // The loop ends at the first non-null result, so later root scopes are never examined.
            for (int i = 0; i < scopes.Count && result == null; i++)
            {
                // A scope that is not an IScriptScope is skipped for this root.
                IScriptScope currentScope = (PointExtensions.IsInvalidPoint(location) ? scopes[i] : ScriptScopeSearchStrategy.FindScope(scopes[i], location)) as IScriptScope;
                if (currentScope != null)
                {
                    result = Search(currentScope);
                    // After a correlated scope, each following scope from GetNextScope is also
                    // searched, but only while it is a query statement and nothing has been found
                    // yet. Those scopes are searched through the IScope overload, so only their
                    // own declarations are checked, not their children.
                    if (ScriptScopeSearchStrategy.IsCorrelatedScope(currentScope))
                    {
                        currentScope = ScriptScopeSearchStrategy.GetNextScope(currentScope);
                        while (result == null && currentScope != null && ScriptScopeSearchStrategy.IsQueryStatement(currentScope))
                        {
                            result = Search((IScope)currentScope);
                            currentScope = ScriptScopeSearchStrategy.GetNextScope(currentScope);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Depth-first: this scope's own declarations are checked first, then each child scope
        /// recursively, stopping at the first hit.
        /// </summary>
        private IDeclaration Search(IScriptScope scope)
        {
            IDeclaration declaration = Search((IScope)scope);
            if (declaration == null)
            {
                foreach (IScriptScope childScope in scope.Scopes)
                {
                    declaration = Search(childScope);
                    if (declaration != null)
                    {
                        break;
                    }
                }
            }
            return declaration;
        }

        /// <summary>
        /// With a non-empty parent chain, only the declaration that is the same object as
        /// parents[0] is descended into, and no name is compared at this level. A failed descent
        /// leaves result null, so the loop keeps going.
        /// </summary>
        private IDeclaration Search(IScope scope)
        {
            IDeclaration result = null;
            foreach (IDeclaration current in scope.GetAllDeclarations())
            {
                if (this.parents.Count > 0)
                {
                    if (current == this.parents[0])
                        result = this.Search(current, 1);
                }
                else if (String.Equals(current.Name, this.newName, StringComparison.InvariantCultureIgnoreCase)
                    && !this.Skip(current))
                {
                    result = current;
                }
                if (result != null)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// True only when both locations are script locations with the same moniker and the same
        /// start point, which is how the original declaration is excluded. A declaration without a
        /// script location is never skipped.
        /// </summary>
        private bool Skip(IDeclaration decl)
        {
            IScriptLocation scriptLocation = decl.Location as IScriptLocation;
            IScriptLocation scriptLocation2 = this.declaration.Location as IScriptLocation;
            return scriptLocation != null && scriptLocation2 != null && scriptLocation.Moniker == scriptLocation2.Moniker && scriptLocation.Span.Start == scriptLocation2.Span.Start;
        }

        /// <summary>
        /// i is the index in parents of the level expected next. A declaration that is not
        /// composite has no members, so the result is null. The second break carries the first hit
        /// out of both loops.
        /// </summary>
        private IDeclaration Search(IDeclaration decl, int i)
        {
            IDeclaration decr = null;
            ICompositeDeclaration compositeDeclaration = decl as ICompositeDeclaration;
            if (compositeDeclaration != null)
            {
                foreach (var memberPair in compositeDeclaration.Members)
                {
                    foreach (IDeclaration current in memberPair.Value)
                    {
                        if (this.parents.Count > i)
                        {
                            if (current == this.parents[i])
                                decr = Search(current, i + 1);
                        }
                        else if (String.Equals(current.Name, this.newName, StringComparison.InvariantCultureIgnoreCase)
                            && !this.Skip(current))
                        {
                            decr = current;
                        }
                        if (decr != null)
                        {
                            break;
                        }
                    }
                    if (decr != null)
                    {
                        break;
                    }
                }
            }
            return decr;
        }
    }
}
