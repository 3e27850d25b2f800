/*
 * Builds join-condition completion items for the clause being typed. For each scope,
 * SearchInternal finds the enclosing clause and takes the last table reference before the caret as
 * the clause table. It treats the earlier valid references as join partners. It then collects
 * conditions from foreign keys in both directions and, when the option is on, from columns with
 * matching names. Single-column foreign keys whose two column names are equal go into a shared
 * list, so the name-based pass does not repeat them. GetFKDeclarations turns each column pairing
 * into items and uses aliases before bare table references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Common;
using Devart.SytaTor.LanguageService;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Search;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Searches join condition completions built from foreign keys and matching column names.
    /// </summary>
    public class JoinConditionsCompletionsSearchStrategy : JoinCompletesBaseSearchStrategy
    {
        #region Fields
        /// <summary>
        /// Set at the start of each SearchInternal call and passed to every Resolver.Resolve call
        /// in this class, so it holds the storage of the search in progress.
        /// </summary>
        private DeclarationRepository.IIncompletesStorage searchStorage = null;
        /// <summary>
        /// Supplies the TableSourceTypes flags used both to pick table members from a clause and to
        /// check what a reference resolves to.
        /// </summary>
        private IServerTypesTree _serverTypesTree;
        #endregion

        #region Constructor

        public JoinConditionsCompletionsSearchStrategy(IIocContainer container, SearchStrategyParameters parameters, NameGenerator nameGenerator)
            : base(container, parameters, nameGenerator)
        {
            _serverTypesTree = container.Resolve<IServerTypesTree>();
        }

        #endregion

        #region Search

        /// <summary>
        /// Each scope that yields a clause table replaces filteredDeclarations instead of adding to
        /// it, so the returned list holds only the results of the last such scope; an empty list is
        /// returned when no scope qualifies.
        /// </summary>
        protected override IList<DeclarationRepository.IDeclaration> SearchInternal(IList<DeclarationRepository.IScope> scopes, DeclarationRepository.IIncompletesStorage loader)
        {
            // Must be stored before GetFirstTable runs, because IsClauseTableValid resolves
            // through it.
            searchStorage = loader;

            var filteredDeclarations = new List<DeclarationRepository.IDeclaration>();

            List<IDeclarationReference> tableReferences;

            foreach (DeclarationRepository.IScope scope in scopes)
            {
                var parent = FindFromListItem(scope); // search for scope of the interested clause
                if (parent == null)
                    continue;

                DeclarationRepository.IDeclarationReference table = GetFirstTable(parent, out tableReferences);
                // Without a clause table or at least one other valid table there is nothing to
                // join against, so the scope is skipped.
                if (table == null || tableReferences.Count == 0) continue;

                // Fresh for each scope: GetForeignKeys fills it with column names already covered
                // by same-name foreign keys, and GetColumnEqualityMatches skips those names.
                List<string> existedConditions = new List<string>();

                filteredDeclarations = GetForeignKeys(table, tableReferences, parent, existedConditions);

                // Name-based matches are appended after the foreign-key items, so foreign-key
                // suggestions come first in the list.
                if (options.SuggestJoinConditionsByColumnNames)
                    filteredDeclarations.AddRange(GetColumnEqualityMatches(table, tableReferences, parent, existedConditions));
            }
            return filteredDeclarations;
        }

        /// <summary>
        /// Returns the last non-subquery table reference before the caret as the clause table and
        /// puts the valid references before it into tables. Example: with references a, b, c where
        /// c is at or after the caret, the scan stops at c, the result is b and tables holds a,
        /// provided a and b pass IsClauseTableValid. If the result fails validation it is still
        /// returned, but tables stays empty, which makes SearchInternal skip the scope.
        /// </summary>
        private DeclarationRepository.IDeclarationReference GetFirstTable(DeclarationRepository.ICompositeDeclaration parent, out List<IDeclarationReference> tables)
        {
            DeclarationRepository.IDeclarationReference result = null;

            tables = new List<DeclarationRepository.IDeclarationReference>();

            var memberTables = parent.Members.GetMembersOfType(_serverTypesTree.TableSourceTypes); // get all tables

            List<DeclarationRepository.IDeclarationReference> declarationReferences = new List<IDeclarationReference>();
            if (memberTables != null)
            {
                foreach (DeclarationRepository.IDeclaration declaration in memberTables)
                {
                    DeclarationRepository.IDeclarationReference declReference = declaration as DeclarationRepository.IDeclarationReference;
                    if (declReference != null)
                    {
                        // Members are walked in order, so the first reference whose relative
                        // position to the caret is zero or more ends the scan; only references
                        // before it are considered.
                        if (GetRelativePos(declReference, this.position) >= 0)
                            break;

                        // A subquery clears the candidate, so if the last reference before the
                        // caret is a subquery the method returns null and tables stays empty.
                        if (declReference is DeclarationRepository.SubqueryReferenceDeclaration)
                        {
                            result = null;
                            continue;
                        }

                        result = declReference;
                        declarationReferences.Add(declReference);
                    }
                }
            }

            if (result != null && IsClauseTableValid(result))
            {
                // The clause table itself is removed so it is never offered as its own join
                // partner.
                declarationReferences.Remove(result);
                if (declarationReferences.Count > 0)
                {
                    foreach (var value in declarationReferences)
                    {
                        if (IsClauseTableValid(value))
                            tables.Add(value);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// True only when the reference resolves, points at a composite declaration, and that
        /// declaration's type shares a flag with TableSourceTypes; the &amp;&amp; chain stops at
        /// the first failing test, so tableSource is read only after it was assigned.
        /// </summary>
        private bool IsClauseTableValid(DeclarationRepository.IDeclarationReference dr)
        {
            DeclarationRepository.ICompositeDeclaration tableSource = null;
            return
                Resolver.Resolve(dr, defaultOwners, false, searchStorage) &&
                (tableSource = dr.ReferencedDeclaration as DeclarationRepository.ICompositeDeclaration) != null &&
                (tableSource.Type & _serverTypesTree.TableSourceTypes) != 0;
        }

        /// <summary>
        /// Collects foreign-key conditions in two passes. The first takes keys declared on the
        /// clause table that point at any of the references. The second takes keys declared on each
        /// reference that point back at the clause table, and swaps Columns and ReferencedColumns
        /// so the clause table's columns always go in the clauseColumns argument.
        /// </summary>
        private List<DeclarationRepository.IDeclaration> GetForeignKeys(DeclarationRepository.IDeclarationReference table, List<DeclarationRepository.IDeclarationReference> references, DeclarationRepository.ICompositeDeclaration parent, List<string> existedConditions)
        {
            var declarations = new List<DeclarationRepository.IDeclaration>();

            foreach (KeyValuePair<DeclarationRepository.IForeignKey, List<DeclarationRepository.IDeclarationReference>> foreignKey in GetForeignKeysByTableSources(table, references))
            {
                var fk = foreignKey.Key;

                declarations.AddRange(GetFKDeclarations(table, foreignKey.Value, fk.Columns, fk.ReferencedColumns, parent, true));

                // Only a single-column key whose two column names are equal by ordinal comparison
                // is recorded: a key from b.Id to a.Id records Id, while a key from AId to Id
                // records nothing, so a name match on those columns can still be offered.
                if (fk.Columns.Count == 1 && string.CompareOrdinal(fk.ReferencedColumns[0], fk.Columns[0]) == 0)
                    existedConditions.Add(fk.Columns[0]);
            }

            foreach (DeclarationRepository.IDeclarationReference declarationReference in references)
            {
                // we're handling a case like: a.Id = b.AId, b.Id = a.AId
                var reference = declarationReference;
                // The clause table is the only target here, so each lookup finds keys from this
                // reference to the clause table.
                var refs = new List<IDeclarationReference>();
                refs.Add(table);

                foreach (KeyValuePair<DeclarationRepository.IForeignKey, List<DeclarationRepository.IDeclarationReference>> foreignKey in GetForeignKeysByTableSources(reference, refs))
                {
                    var fk = foreignKey.Key;

                    // Only this reference is passed as the partner, not every reference the key
                    // matched.
                    declarations.AddRange(GetFKDeclarations(table, new List<DeclarationRepository.IDeclarationReference>() { declarationReference }, fk.ReferencedColumns, fk.Columns, parent, true));

                    // Same rule as in the first pass, checked from the referenced side.
                    if (fk.ReferencedColumns.Count == 1 && string.CompareOrdinal(fk.ReferencedColumns[0], fk.Columns[0]) == 0)
                        existedConditions.Add(fk.ReferencedColumns[0]);
                }
            }

            return declarations;
        }

        /// <summary>
        /// For each clause-table column not already covered, finds columns with the same name,
        /// ignoring case, in the other references and builds one condition per pair with
        /// sameNameOnly false. Example: clause column CustomerId and a reference with customerid
        /// yield one item pairing CustomerId with customerid.
        /// </summary>
        private List<DeclarationRepository.IDeclaration> GetColumnEqualityMatches(DeclarationRepository.IDeclarationReference table, List<DeclarationRepository.IDeclarationReference> references, DeclarationRepository.ICompositeDeclaration parent, List<string> existedConditions)
        {
            var declarations = new List<DeclarationRepository.IDeclaration>();

            var columns = GetMembersFromTable(DeclarationType.Column, table);

            if (columns != null)
            {
                foreach (DeclarationRepository.IDeclaration column in columns)
                {
                    // This is break, not continue: the first metadata column with a negative Id
                    // ends the scan, so no later columns are matched.
                    if (column.Location.Type == LocationType.METADATA && column.Id < 0)
                        break;

                    // This comparison is case-sensitive, unlike the case-insensitive lookup in
                    // GetColumnsWithOtherName.
                    if (existedConditions.Find(columnName => string.CompareOrdinal(columnName, column.Name) == 0) != null)
                        continue;

                    var existedColumns = GetColumnsWithOtherName(references, column.Name);
                    if (existedColumns != null && existedColumns.Count > 0)
                    {
                        var columnNames = new List<string>() { column.Name };
                        foreach (var value in existedColumns)
                        {
                            declarations.AddRange(GetFKDeclarations(table, new List<DeclarationRepository.IDeclarationReference>() { value.Key }, columnNames, new List<string>() { value.Value }, parent, false));
                        }
                    }
                }
            }

            return declarations;
        }
        /// <summary>
        /// Maps each foreign key of table that resolves, and whose referenced declaration is the
        /// final target of at least one of references, to those matching references; keys with no
        /// match are left out.
        /// </summary>
        private Dictionary<DeclarationRepository.IForeignKey, List<DeclarationRepository.IDeclarationReference>> GetForeignKeysByTableSources(DeclarationRepository.IDeclarationReference table, List<DeclarationRepository.IDeclarationReference> references)
        {
            Dictionary<DeclarationRepository.IForeignKey, List<DeclarationRepository.IDeclarationReference>> foundForeignKeys = new Dictionary<DeclarationRepository.IForeignKey, List<DeclarationRepository.IDeclarationReference>>();

            var foreignKeys = GetMembersFromTable(DeclarationType.ForeignKey, table);

            if (foreignKeys != null)
            {
                foreach (DeclarationRepository.IDeclaration foreignKeyDeclaration in foreignKeys)
                {
                    DeclarationRepository.IForeignKey foreignKey = foreignKeyDeclaration as DeclarationRepository.IForeignKey;
                    List<DeclarationRepository.IDeclarationReference> referencedTables = null;

                    if (foreignKey != null && Resolver.Resolve(foreignKeyDeclaration, defaultOwners, false, searchStorage))
                    {
                        // FindReferencedTables returns null instead of an empty list when nothing
                        // matches, and that null is what skips the key here.
                        if ((referencedTables = FindReferencedTables(foreignKey.ReferencedDeclaration, references)) != null)
                        {
                            foundForeignKeys.Add(foreignKey, referencedTables);
                        }
                    }
                }
            }

            return foundForeignKeys;
        }

        /// <summary>
        /// Builds one JoinCondition item per partner: first for each alias that matches one of
        /// tableReferences, then for each reference no alias claimed. Each item carries the
        /// referenced columns followed by the clause columns as its names, with priority 3901 when
        /// sameNameOnly is true and 3900 otherwise.
        /// </summary>
        private List<DeclarationRepository.IDeclaration> GetFKDeclarations(DeclarationRepository.IDeclarationReference clauseTable, List<DeclarationRepository.IDeclarationReference> tableReferences, IList<string> clauseColumns, IList<string> referencedColumns, DeclarationRepository.ICompositeDeclaration parent, bool sameNameOnly)
        {
            List<DeclarationRepository.IDeclaration> result = new List<DeclarationRepository.IDeclaration>();

            List<DeclarationRepository.IDeclaration> aliases = new List<DeclarationRepository.IDeclaration>();
            DeclarationRepository.IDeclaration referencedTable = clauseTable.ReferencedDeclaration;

            // look up for referenced tables, remaining a copy to use it in search by relative position,
            // don't allow multiple search by same reference
            List<IDeclarationReference> tables = new List<IDeclarationReference>(tableReferences);
            DeclarationRepository.IDeclarationReference uniqueReference = null;

            // Aliases are taken from parent and considered only when their relative position to
            // the caret is negative and they resolve.
            IList<DeclarationRepository.IDeclaration> aliasReferences = parent.Members.GetMembersOfType(DeclarationRepository.DeclarationType.Alias);

            if (aliasReferences != null)
            {
                foreach (DeclarationRepository.IDeclarationReference alias in aliasReferences)
                {
                    // alias can't be referenced in the current scope
                    // find aliases with unique relative pos
                    // pick all aliases under unique one
                    if (GetRelativePos(alias, position) < 0 && Resolver.Resolve(alias, defaultOwners, false, searchStorage))
                    {
                        // is alias is unique referenced
                        if (alias.ReferencedDeclaration == referencedTable && GetRelativePos(alias, clauseTable) > 0)
                        {
                            uniqueReference = alias;
                        }
                        else
                        {
                            // Each matching reference is removed from the copy, so one reference
                            // is claimed by at most one alias and is not emitted again as a bare
                            // table in the second loop. Example: with tables [a] and two
                            // qualifying aliases of a, only the first alias found yields an item.
                            DeclarationRepository.IDeclarationReference reference = FindMatchingAlias(alias, tables);
                            if (reference != null)
                            {
                                aliases.Add(alias);
                                tables.Remove(reference);
                            }
                        }
                    }
                }
            }

            // Referenced columns come first, then clause columns; referenced [Id] and clause [AId]
            // give [Id, AId].
            List<string> sameColumnNames = new List<string>(referencedColumns);
            sameColumnNames.AddRange(clauseColumns);

            foreach (DeclarationRepository.IDeclaration alias in aliases)
            {
                List<TextColor> format = new List<TextColor>();
                string conditionText = GenerateCondition(format, alias, GetDeclaration(uniqueReference, referencedTable), referencedColumns, clauseColumns);
                result.Add(new ClauseCompleteItem(conditionText, sameColumnNames.ToArray(), format, DeclarationType.JoinCondition, sameNameOnly ? 3901 : 3900));
            }

            foreach (DeclarationRepository.IDeclarationReference reference in tables)
            {
                List<TextColor> format = new List<TextColor>();
                // References without an alias use the declaration they point at.
                string conditionText = GenerateCondition(format, reference.ReferencedDeclaration, GetDeclaration(uniqueReference, referencedTable), referencedColumns, clauseColumns);
                result.Add(new ClauseCompleteItem(conditionText, sameColumnNames.ToArray(), format, DeclarationType.JoinCondition, sameNameOnly ? 3901 : 3900));
            }

            return result;
        }
        #endregion

        #region Find functions

        /// <summary>
        /// Returns the first reference in list whose referenced declaration is t, or null.
        /// </summary>
        private DeclarationRepository.IDeclarationReference FindReference(DeclarationRepository.IDeclaration t, List<DeclarationRepository.IDeclarationReference> list)
        {
            foreach (DeclarationRepository.IDeclarationReference reference in list)
            {
                if (t == reference.ReferencedDeclaration)
                    return reference;
            }
            return null;
        }

        /// <summary>
        /// Returns null, not an empty list, when no reference leads to table.
        /// </summary>
        private List<DeclarationRepository.IDeclarationReference> FindReferencedTables(DeclarationRepository.IDeclaration table, List<DeclarationRepository.IDeclarationReference> references)
        {
            List<DeclarationRepository.IDeclarationReference> matchingReferences = new List<DeclarationRepository.IDeclarationReference>();

            foreach (DeclarationRepository.IDeclarationReference reference in references)
            {
                if (table == FindReferencedTable(reference))
                {
                    matchingReferences.Add(reference);
                }
            }

            if (matchingReferences.Count <= 0)
                return null;

            return matchingReferences;
        }

        /// <summary>
        /// Follows ReferencedDeclaration through chained references until it reaches something that
        /// is not a reference. Example: a reference to a reference to table T returns T.
        /// </summary>
        private DeclarationRepository.IDeclaration FindReferencedTable(DeclarationRepository.IDeclarationReference reference)
        {
            DeclarationRepository.IDeclarationReference refTable = reference.ReferencedDeclaration as DeclarationRepository.IDeclarationReference;

            if (refTable == null)
                return reference.ReferencedDeclaration;

            return FindReferencedTable(refTable);
        }

        /// <summary>
        /// Picks the first reference in list that points at the same declaration as the alias and
        /// to which the alias has a positive relative position.
        /// </summary>
        private DeclarationRepository.IDeclarationReference FindMatchingAlias(DeclarationRepository.IDeclarationReference table, List<DeclarationRepository.IDeclarationReference> list)
        {
            foreach (DeclarationRepository.IDeclarationReference tableRef in list)
            {
                if (table.ReferencedDeclaration == tableRef.ReferencedDeclaration && GetRelativePos(table, tableRef) > 0)
                {
                    return tableRef;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches columns whose name equals columnName, ignoring case under the invariant culture,
        /// and maps each table with a match to that column's own spelling; tables with no columns
        /// or no match are left out.
        /// </summary>
        private Dictionary<DeclarationRepository.IDeclarationReference, string> GetColumnsWithOtherName(List<DeclarationRepository.IDeclarationReference> tables, string columnName)
        {
            Dictionary<DeclarationRepository.IDeclarationReference, string> dictionary = new Dictionary<DeclarationRepository.IDeclarationReference, string>();

            foreach (var table in tables)
            {
                var columns = GetMembersFromTable(DeclarationType.Column, table);
                var column = columns?.FirstOrDefault(c => c.Name.Equals(columnName, StringComparison.InvariantCultureIgnoreCase));
                if (column != null)
                {
                    dictionary.Add(table, column.Name);
                }
            }
            return dictionary;
        }
        #endregion
    }
}
