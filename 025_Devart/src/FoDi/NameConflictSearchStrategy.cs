/*
 * Looks for a declaration, other than the one being renamed, that already carries the proposed new
 * name under the same parents. The constructor records the declaration's parents outermost first.
 * Search starts at the scope holding the declaration, searches it and its nested scopes, and for a
 * correlated scope also the following query-statement scopes. With a parent chain, the lookup
 * descends through exactly those parents' members and compares names only at the declaration's own
 * level. The first conflict found ends the whole search.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using Devart;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell.Common;

namespace FoDi
{
    /// <summary>
    /// Searches for a declaration, other than the given one, that already has the new name.
    /// </summary>
    class NameConflictSearchStrategy : IDeclarationSearchStrategy<IDeclaration>
    {
        private readonly string newName;
        private readonly IDeclaration declaration;
        /// <summary>
        /// Parents ordered outermost first, stopping below the first parent for which IsFLI is
        /// true. Example: with parent A whose parent B satisfies IsFLI the chain is [A]; if instead
        /// B's parent C satisfied it, the chain would be [B, A].
        /// </summary>
        private readonly List<IDeclaration> parentChain;


        /// <summary>
        /// Initializes a new instance of the <see cref="NameConflictSearchStrategy"/> class.
        /// </summary>
        /// <param name="newName">The new CTE name.</param>
        /// <param name="declaration">The CTE declaration.</param>
        public NameConflictSearchStrategy(string newName, IDeclaration declaration)
        {
            Guard.ArgumentNotNullOrEmpty(newName, "newName");
            Guard.ArgumentNotNull(declaration, "declaration");
            this.newName = newName;
            this.declaration = declaration;
            parentChain = new List<IDeclaration>();
            for (IDeclaration parent = declaration.Parent; parent != null && !parent.IsFLI(); parent = parent.Parent)
            {
                // Inserting at the front turns the upward walk into top-down order, which
                // FindInScope and FindInMembers index by level.
                parentChain.Insert(0, parent);
            }
        }

        #region IDeclarationSearchStrategy<IDeclaration> Members

        /// <summary>
        /// Searches the specified input.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="storage">The incompletes storage.</param>
        /// <param name="token">A cancellation token which can be used to cancel the process.</param>
        /// <returns>A new IDeclaration that is a result of the search.</returns>
        public IDeclaration Search(IList<IScope> input, IIncompletesStorage storage, CancellationToken token)
        {
            // With a script location the search begins at the scope containing the declaration's
            // start; otherwise each input scope is used as given.
            Point start = (declaration.Location.Type == LocationType.Script) ? ((IScriptLocation)declaration.Location).Span.Start : PointExtensions.InvalidPoint;
            IDeclaration result = null;
            // Stops at the first input that yields a conflict.
            for (int index = 0; index < input.Count && result == null; index++)
            {
                IScriptScope scope = (PointExtensions.IsInvalidPoint(start) ? input[index] : ScriptScopeSearchStrategy.FindScope(input[index], start)) as IScriptScope;
                if (scope != null)
                {
                    result = FindInScopeTree(scope);
                    // For a correlated scope, the following scopes are also checked while they are
                    // query statements; only their own declarations are searched there, not their
                    // nested scopes.
                    if (ScriptScopeSearchStrategy.IsCorrelatedScope(scope))
                    {
                        scope = ScriptScopeSearchStrategy.GetNextScope(scope);
                        while (result == null && (scope != null && ScriptScopeSearchStrategy.IsQueryStatement(scope)))
                        {
                            result = FindInScope(scope);
                            scope = ScriptScopeSearchStrategy.GetNextScope(scope);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Filters the search results and returns the most suitable declaration.
        /// </summary>
        /// <param name="input">The search results.</param>
        /// <returns>The most suitable declaration.</returns>
        public IDeclaration FilterResults(IDeclaration input)
        {
            return input;
        }

        #endregion

        private IDeclaration FindInScopeTree(IScriptScope scope)
        {
            // Depth-first: the scope's own declarations come first, then each child tree in order,
            // returning the first hit.
            IDeclaration result = FindInScope(scope);
            if (result == null)
            {
                foreach (IScriptScope child in scope.Scopes)
                {
                    result = FindInScopeTree(child);
                    if (result != null)
                    {
                        break;
                    }
                }
            }
            return result;
        }

        private IDeclaration FindInScope(IScope scope)
        {
            IDeclaration result = null;
            foreach (IDeclaration item in scope.GetAllDeclarations())
            {
                // With a parent chain, only the declaration that is the outermost parent is
                // followed, and names are compared inside its members; with no chain, declarations
                // here are compared directly by case-insensitive name. If following the parent
                // finds nothing, scanning goes on.
                if (parentChain.Count > 0)
                {
                    if (item == parentChain[0])
                    {
                        result = FindInMembers(item, 1);
                    }
                }
                else if (string.Equals(item.Name, newName, System.StringComparison.InvariantCultureIgnoreCase) && !IsSameLocation(item))
                {
                    result = item;
                }
                if (result != null)
                {
                    break;
                }
            }
            return result;
        }

        private bool IsSameLocation(IDeclaration item)
        {
            // Only moniker and start point are compared, not the whole span; if either side lacks
            // a script location the items never count as the same, so a same-named item is
            // reported.
            IScriptLocation itemLocation = item.Location as IScriptLocation;
            IScriptLocation declarationLocation = declaration.Location as IScriptLocation;
            return itemLocation != null && declarationLocation != null && itemLocation.Moniker == declarationLocation.Moniker && itemLocation.Span.Start == declarationLocation.Span.Start;
        }

        private IDeclaration FindInMembers(IDeclaration item, int level)
        {
            IDeclaration result = null;
            // Items that are not composite have no members and give null.
            ICompositeDeclaration composite = item as ICompositeDeclaration;
            if (composite != null)
            {
                foreach (KeyValuePair<BitSet, IList<IDeclaration>> group in composite.Members)
                {
                    foreach (IDeclaration member in group.Value)
                    {
                        // level indexes parentChain: while deeper parents remain, only the member
                        // that is the next parent is followed; at the last level members are
                        // compared by name, so only the declaration's siblings can conflict.
                        if (parentChain.Count > level)
                        {
                            if (member == parentChain[level])
                            {
                                result = FindInMembers(member, level + 1);
                            }
                        }
                        else if (string.Equals(member.Name, newName, System.StringComparison.InvariantCultureIgnoreCase) && !IsSameLocation(member))
                        {
                            result = member;
                        }
                        if (result != null)
                        {
                            break;
                        }
                    }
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
