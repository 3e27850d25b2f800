/*
 * Collects the columns, indexes and constraints visible from a scope for a tree-based declaration
 * search. GetColumns finds the scope at the search location and gets its local owners. It then
 * either picks the one owner whose qualified name ends with the entered name parts, or walks every
 * owner. AddItems asks each chosen declaration for its members of each type through the resolver
 * and default owners, applying the optional Filter, and the three lists come back as a tuple.
 */
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.DeclarationRepository;
using System;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.Core.Search
{
    public class TableSourceColumnsSearcher : TreeBasedDeclarationSearchStrategy
    {
        /// <summary>
        /// Applied to members gathered from owners; columns read straight from the found scope
        /// bypass it.
        /// </summary>
        public Func<IDeclaration, bool> Filter { get; set; }
        public TableSourceColumnsSearcher(IIocContainer container, IDeclarationResolver resolver, SearchStrategyParameters parameters)
            : base(container, parameters)
        {
            Resolver = resolver;
        }

        public (List<IDeclaration> Columns, List<IDeclaration> Indexes, List<IDeclaration> Constraints) GetColumns(IScope scope, IIncompletesStorage loader)
        {
            List<IDeclaration> columns = new List<IDeclaration>();
            List<IDeclaration> indexes = new List<IDeclaration>();
            List<IDeclaration> constraints = new List<IDeclaration>();

            MacrosCheck(scope);
            // True when a name was entered. In that case only the owner matching the name
            // contributes members. Otherwise the scope's own columns and the members of every
            // owner are collected.
            bool isNameEmpty = !Parameters.IsNameEmpty;

            IList<IDeclaration> targetOwners = null;
            IScope owner = FindScope(scope, Parameters.Location, Parameters);
            LocalOwners localOwners = GetLocalOwners(owner, loader);
            if (localOwners != null)
            {
                targetOwners = localOwners.ScopeOwners;
            }

            // Columns declared directly in the found scope come first, before any owner members.
            if (!isNameEmpty && owner != null)
            {
                columns.AddRange(owner.GetDeclarations(DeclarationType.Column));
            }

            if (targetOwners != null)
            {
                if (isNameEmpty)
                {
                    // If no owner matches, all three lists stay empty apart from nothing added
                    // here.
                    IDeclaration root = GetTableSource(Parameters.EnteredName, targetOwners);
                    if (root != null)
                    {
                        AddItems(root, loader, columns, indexes, constraints);
                    }
                }
                else
                {
                    foreach (IDeclaration item in targetOwners)
                    {
                        AddItems(item, loader, columns, indexes, constraints);
                    }
                }
            }

            return (columns, indexes, constraints);
        }

        /// <summary>
        /// Uses the same member lookup as GetDeclarations, but takes its type from the search
        /// criteria.
        /// </summary>
        protected override IList<IDeclaration> GetMembers(IDeclaration declaration, IDeclarationSearchCriteria searchCriteria, IIncompletesStorage loader)
        {
            return declaration.GetMembers(searchCriteria.TypeFilter, loader, Resolver, Parameters.DefaultOwners);
        }

        private void AddItems(IDeclaration declaration, IIncompletesStorage loader, List<IDeclaration> columns, List<IDeclaration> indexes, List<IDeclaration> constraints)
        {
            columns.AddRange(GetDeclarations(declaration, loader, DeclarationType.Column));
            indexes.AddRange(GetDeclarations(declaration, loader, DeclarationType.Index));
            constraints.AddRange(GetDeclarations(declaration, loader, DeclarationType.Constraints));
        }

        private IEnumerable<IDeclaration> GetDeclarations(IDeclaration declaration, IIncompletesStorage loader, BitSet declarationType)
        {
            IList<IDeclaration> decl = declaration.GetMembers(declarationType, loader, Resolver, Parameters.DefaultOwners);
            if (Filter != null)
            {
                return decl.Where(Filter);
            }

            return decl;
        }

        private IDeclaration GetTableSource(List<CriteriaInfo> criteria, IList<IDeclaration> owners)
        {
            foreach (IDeclaration owner in owners)
            {
                List<string> names = GetNameIdentifiers(owner);
                
                if (IsMatch(names, criteria))
                {
                    return owner;
                }
            }

            return null;
        }

        /// <summary>
        /// Walks Parent links, inserting at the front, until it reaches a null or unnamed
        /// declaration; for example, table t under schema s yields [s, t].
        /// </summary>
        private List<string> GetNameIdentifiers(IDeclaration declaration)
        {
            List<string> res = new List<string>();
            
            while (declaration != null
                   && !string.IsNullOrEmpty(declaration.Name))
            {
                res.Insert(0, declaration.Name);
                
                declaration = declaration.Parent;
            }

            return res;
        }

        /// <summary>
        /// Matches the criteria as a suffix of the qualified name, compared from the end and
        /// ignoring case. Criteria [t] matches [s, t], while [x, t] fails at x against s. Null
        /// criteria, or criteria longer than the name, fail. Empty criteria match, so
        /// GetTableSource then returns the first owner.
        /// </summary>
        private bool IsMatch(List<string> ids, List<CriteriaInfo> criteria)
        {
            if (criteria == null || criteria.Count > ids.Count)
            {
                return false;
            }

            int currIdIndex = criteria.Count - 1;
            int currCriteriaIndex = ids.Count - 1;
            
            while (currIdIndex >= 0)
            {
                if (string.Compare(criteria[currIdIndex].Text, ids[currCriteriaIndex], true) != 0)
                {
                    return false;
                }

                currIdIndex--;
                currCriteriaIndex--;
            }

            return true;
        }
    }
}
