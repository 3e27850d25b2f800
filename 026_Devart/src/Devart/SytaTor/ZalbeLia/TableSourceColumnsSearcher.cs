/*
 * Gathers the columns visible at the search location: columns declared in that scope plus columns
 * of the local owners found there. When a name has been entered, scope columns are skipped. In
 * that case only the first owner whose trailing name parts match the entered parts,
 * case-insensitively, contributes columns. Without an entered name, every owner contributes. All
 * member lookups call the declaration's GetMembers with this resolver and the default owners.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
    public class TableSourceColumnsSearcher : ScriptScopeSearchStrategy
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TableSourceColumnsSearcher(IIocContainer container, IDeclarationResolver resolver, SearchStrategyParameters parameters)
            : base(container, parameters)
        {
            this.Resolver = resolver;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<IDeclaration> GetColumns(IScope scope, IIncompletesStorage loader)
        {
            var columns = new List<IDeclaration>();
            this.MacrosCheck(scope);

            // A non-empty entered name switches the search to filtering by owner name.
            bool hasFillter = !this.Parameters.IsNameEmpty;
            IList<IDeclaration> invokableMembers = null;
            var scr = FindScope(scope, Parameters.Location);
            // A null result leaves invokableMembers null, so at most the scope's own columns are
            // returned.
            var result = GetLocalOwners(scr, loader);
            if (result != null)
                invokableMembers = result.ScopeOwners;

            // Scope-level columns are added only when no name was entered, because an entered name
            // limits results to one owner.
            if (!hasFillter && scr != null)
                columns.AddRange(scr.GetDeclarations(DeclarationType.Column));
            if (invokableMembers != null)
            {
                if (hasFillter)
                {
                    var invokable = GetInvokableByName(Parameters.EnteredName, invokableMembers);
                    if (invokable != null)
                    {
                        // Only the first matching owner is used. If none matches, no owner columns
                        // are added.
                        columns.AddRange(invokable.GetMembers(DeclarationType.Column, loader, this.Resolver, this.Parameters.DefaultOwners));
                    }
                }
                else
                {
                    foreach (var d in invokableMembers)
                    {
                        columns.AddRange(d.GetMembers(DeclarationType.Column, loader, this.Resolver, this.Parameters.DefaultOwners));
                    }
                }
            }
            return columns;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IDeclaration GetInvokableByName(List<CriteriaInfo> fullName, IList<IDeclaration> declCollection)
        {
            foreach (var d in declCollection)
            {
                if (StringsEqual(GetDeclarationFullName(d), fullName))
                    return d;
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<string> GetDeclarationFullName(IDeclaration d)
        {
            var res = new List<string>();
            // Walks up the parents until it reaches a null or unnamed declaration, inserting each
            // name at the front. For example, T with parent dbo and an unnamed grandparent gives
            // [dbo, T].
            while (d != null && !String.IsNullOrEmpty(d.Name))
            {
                res.Insert(0, d.Name);
                d = d.Parent;
            }
            return res;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool StringsEqual(List<string> fullName, List<CriteriaInfo> entered)
        {
            // Entered parts longer than the full name cannot match, and a null entered list never
            // matches.
            if (entered == null || entered.Count > fullName.Count)
                return false;
            // The comparison runs from the end and ignores case. Entered [t] or [DBO, t] matches
            // [dbo, T], but [x, T] does not. An empty entered list matches any declaration.
            int i = entered.Count - 1;
            int j = fullName.Count - 1;
            while (i >= 0)
            {
                if (String.Compare(entered[i].Text, fullName[j], true) != 0)
                    return false;
                i--;
                j--;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override IList<IDeclaration> GetMembers(IDeclaration declaration, IDeclarationSearchCriteria searchCriteria, IIncompletesStorage loader)
        {
            // Uses the criteria's TypeFilter with this searcher's resolver and default owners.
            return declaration.GetMembers(searchCriteria.TypeFilter, loader, this.Resolver, this.Parameters.DefaultOwners);
        }
    }
}
