/*
 * Finds, in a list of scopes, the declaration that now carries a new name. The constructor records
 * the renamed declaration's ancestors. Search then takes each scope in turn and narrows it to the
 * one holding the declaration's script position when that position is known. It probes that scope
 * depth-first through FindRenamedDeclaration. For correlated scopes it also probes the query
 * statement scopes that follow. DeclarationExists and the Search overload match ancestors by
 * reference and compare names, ignoring case, only at the last level.
 */
namespace RenameSearch
{
    using Devart.SytaTor;
    using Devart.Shell.Common;
    using Devart;
    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Use this strategy to search declaration renamed in the IDE.
    /// </summary>
    internal class RenameDeclarationSearchStrategy : IDeclarationSearchStrategy<IDeclaration>
    {
        private string name;
        private IDeclaration renameBeingDeclaration;
        /// <summary>
        /// Ancestors of the renamed declaration, outermost first, stopping below the first ancestor
        /// for which IsFLI is true; empty when the direct parent is null or already satisfies
        /// IsFLI.
        /// </summary>
        private List<IDeclaration> parentDeclarations;

        /// <summary>
        /// Initializes new instance of <see cref="RenameDeclarationSearchStrategy"/>
        /// </summary>
        /// <param name="newName">New name of renamed declaration</param>
        /// <param name="rename">Renamed declaration</param>
        /// <exception cref="ArgumentException">Argument <paramref name="newName"/> should be not null or empty.</exception>
        /// <exception cref="ArgumentNullException">Argument <paramref name="rename"/> should be not null</exception>
        public RenameDeclarationSearchStrategy(string newName, IDeclaration rename)
        {
            Guard.ArgumentNotNullOrEmpty(newName, "newName");
            Guard.ArgumentNotNull(rename, "declaration");

            this.name = newName;
            this.renameBeingDeclaration = rename;

            this.parentDeclarations = new List<IDeclaration>();
            var parent = rename.Parent;
            // Inserting at the front reverses the upward walk, so the chain P1 → P2 → F, where F
            // satisfies IsFLI, yields the list [P2, P1].
            while (parent != null && !parent.IsFLI())
            {
                this.parentDeclarations.Insert(0, parent);
                parent = parent.Parent;
            }
        }

        /// <inheritdoc/>
        public IDeclaration Search(IList<IScope> scopes, IIncompletesStorage results)
        {
            // Only script locations supply a position; otherwise the invalid point makes the loop
            // use each given scope whole.
            var pos = this.renameBeingDeclaration.Location.Type == LocationType.Script ? ((IScriptLocation)this.renameBeingDeclaration.Location).Span.Start : PointExtensions.InvalidPoint;

            IDeclaration renamedDeclaration = null;
            for (int i = 0; i < scopes.Count && renamedDeclaration == null; i++)
            {
                var scope = PointExtensions.IsInvalidPoint(pos) ? scopes[i] : OwnersBasedSearchStrategy.FindScope(scopes[i], pos);
                var sqlScope = scope as IScriptScope;
                if (sqlScope != null)
                {
                    renamedDeclaration = this.FindRenamedDeclaration(sqlScope);
                    // For a correlated scope, the following query statement scopes are checked
                    // too, but only for their own declarations, not their nested scopes, and only
                    // until a match is found.
                    if (OwnersBasedSearchStrategy.IsCorrelatedScope(sqlScope))
                    {
                        sqlScope = OwnersBasedSearchStrategy.NextScope(sqlScope);
                        while (renamedDeclaration == null && sqlScope != null && OwnersBasedSearchStrategy.IsQueryStatement(sqlScope))
                        {
                            renamedDeclaration = this.DeclarationExists(sqlScope);
                            sqlScope = OwnersBasedSearchStrategy.NextScope(sqlScope);
                        }
                    }
                }
            }

            return renamedDeclaration;
        }

        /// <summary>
        /// Depth-first: the scope's own declarations are checked before its nested scopes, and the
        /// first match ends the search.
        /// </summary>
        private IDeclaration FindRenamedDeclaration(IScriptScope scope)
        {
            var d = this.DeclarationExists(scope);
            if (d == null)
            {
                foreach (IScriptScope nestedScope in scope.Scopes)
                {
                    d = this.FindRenamedDeclaration(nestedScope);
                    if (d != null)
                    {
                        break;
                    }
                }
            }

            return d;
        }

        private IDeclaration DeclarationExists(IScope scope)
        {
            IDeclaration decl = null;
            var declarations = scope.GetAllDeclarations();
            foreach (var d in declarations)
            {
                // When ancestors were recorded, only the declaration that is the outermost
                // ancestor object itself is descended into; a matching name at this level is not
                // enough.
                if (this.parentDeclarations.Count > 0)
                {
                    if (object.ReferenceEquals(d, this.parentDeclarations[0]))
                    {
                        decl = this.Search(d, 1);
                    }
                }
                else
                {
                    if (string.Equals(d.Name, this.name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        decl = d;
                    }
                }

                if (decl != null)
                {
                    break;
                }
            }

            return decl;
        }

        /// <summary>
        /// Descends one level, with i indexing the ancestor to match next. With ancestors [P2, P1],
        /// Search(P2, 1) finds member P1, then Search(P1, 2) returns the member of P1 whose name
        /// equals the new name, ignoring case. A declaration that is not composite yields null.
        /// </summary>
        private IDeclaration Search(IDeclaration d, int i)
        {
            IDeclaration dd = null;

            var cd = d as ICompositeDeclaration;
            if (cd != null)
            {
                foreach (var decl in cd.Members.GroupByType())
                {
                    foreach (var m in decl.Item2)
                    {
                        if (this.parentDeclarations.Count > i)
                        {
                            if (object.ReferenceEquals(m, this.parentDeclarations[i]))
                            {
                                dd = this.Search(m, i + 1);
                            }
                        }
                        else if (string.Equals(m.Name, this.name, StringComparison.InvariantCultureIgnoreCase))
                        {
                            dd = m;
                        }

                        if (dd != null)
                        {
                            break;
                        }
                    }

                    if (dd != null)
                    {
                        break;
                    }
                }
            }

            return dd;
        }
    }
}
