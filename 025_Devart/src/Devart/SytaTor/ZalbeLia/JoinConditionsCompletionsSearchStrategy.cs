/*
 * Suggests ON conditions for the table joined most recently before the cursor. SearchInternal
 * stores the loader in a field for the helpers, then for each scope with a FROM list
 * GetJoinedTable picks that right-hand table and the earlier table sources. Conditions come first
 * from foreign keys between the right table and those tables in either direction, then, if the
 * option is on, from columns with matching names. A single-column key whose two columns share a
 * name is recorded so the name pass does not repeat it. CreateJoinConditions turns each match into
 * ClauseCompleteItems ranked 3901 for key conditions and 3900 for name conditions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Declaration = Devart.SytaTor.DeclarationRepository.Declaration;
using DeclarationExtensions = Devart.SytaTor.DeclarationRepository.DeclarationExtensions;

namespace Devart.SytaTor.ZalbeLia
{
    public class JoinConditionsCompletionsSearchStrategy : JoinCompletesBaseSearchStrategy
    {
        /// <summary>
        /// Set at the start of SearchInternal; every Resolver call in the helpers reads it, so they
        /// must run after that assignment.
        /// </summary>
        private IIncompletesStorage loader;
        public JoinConditionsCompletionsSearchStrategy(IIocContainer container, SearchStrategyParameters parameters, NameGenerator nameGenerator) : base(container, parameters, nameGenerator)
        {
        }

        protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage loader)
        {
            this.loader = loader;

            List<IDeclaration> list = new List<IDeclaration>();

            foreach (IScope scope in scopes)
            {
                ICompositeDeclaration fromListItem = FindFromListItem(scope) as ICompositeDeclaration;  
                if (fromListItem != null)
                {
                    List<IDeclarationReference> joinedTables;
                    // rightTable is the last table source before the cursor; joinedTables holds
                    // the table sources written before it.
                    IDeclarationReference rightTable = GetJoinedTable(fromListItem, out joinedTables);

                    if (rightTable != null && joinedTables.Count > 0)
                    {
                        // Right-table column names already covered by a key, so the column-name
                        // pass skips them.
                        List<string> mappedRightColumnsNames = new List<string>();
                        // list is reassigned for each scope that yields a right table and joined
                        // tables, so only the last such scope's conditions are returned.
                        list = PerformForeignKeysMapping(rightTable, joinedTables, fromListItem, mappedRightColumnsNames);

                        if (options.SuggestJoinConditionsByColumnNames)
                            list.AddRange(PerformColumnNamesMapping(rightTable, joinedTables, fromListItem, mappedRightColumnsNames));
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Walks the table sources in text order up to the cursor, keeping the last one as the
        /// right table; a subquery clears it. Example: FROM A JOIN B JOIN C ON with the cursor
        /// after ON returns C with tables A and B, while a subquery as the last source before the
        /// cursor returns null with tables empty.
        /// </summary>
        private IDeclarationReference GetJoinedTable(ICompositeDeclaration fromListItem, out List<IDeclarationReference> tables)
        {
            IDeclarationReference mainTable = null;
            tables = new List<IDeclarationReference>();

            IList<IDeclaration> tablesSources = fromListItem.Members.GetMembersOfType(DeclarationType.TableSource);
            List<IDeclarationReference> references = new List<IDeclarationReference>();
            if (tablesSources != null)
            {
                foreach (IDeclaration m in tablesSources)
                {
                    IDeclarationReference reference = m as IDeclarationReference;
                    if (reference != null)
                    {
                        // Stops at the first source at or after the cursor, since later text is
                        // not yet part of the join.
                        if (GetRelativePos(reference, position) >= 0)
                            break;

                        if (reference is SubqueryReferenceDeclaration)
                            mainTable = null;
                        else
                        {
                            mainTable = reference;
                            references.Add(reference);
                        }
                    }
                }
            }

            // The right table must resolve to a table source itself; otherwise tables stays empty,
            // though mainTable is still returned.
            if (mainTable != null && ReferenceIsTableSource(mainTable))
            {
                references.Remove(mainTable);
                if (references.Count > 0)
                {
                    foreach (IDeclarationReference r in references)
                    {
                        if (ReferenceIsTableSource(r))
                            tables.Add(r); 
                    }
                }
            }

            return mainTable;
        }

        /// <summary>
        /// Resolves the reference and is true only when it points at a composite declaration whose
        /// type shares a bit with TableSource.
        /// </summary>
        private bool ReferenceIsTableSource(IDeclarationReference scriptDeclaration)
        {
            ICompositeDeclaration referencedDeclaration = null;
            if (Resolver.Resolve(scriptDeclaration, defaultOwners, false, loader))
            {
                if ((referencedDeclaration = scriptDeclaration.ReferencedDeclaration as ICompositeDeclaration) != null)
                    return (referencedDeclaration.Type & DeclarationType.TableSource) != (BitSet)0UL;
            }
            return false;
        }

        /// <summary>
        /// Pass one takes keys on the right table that point at any left table, with key columns on
        /// the right side and referenced columns on the left; pass two takes keys on each left
        /// table that point at the right table, swapping the roles. Example: right table Orders
        /// with key CustomerId referencing Customers.CustomerId gives a condition between the two
        /// CustomerId columns and records CustomerId as mapped.
        /// </summary>
        private List<IDeclaration> PerformForeignKeysMapping(IDeclarationReference rightTable, List<IDeclarationReference> leftTables,
                                                ICompositeDeclaration fli, List<string> mappedRightColumnsNames)
        {
            List<IDeclaration> conditions = new List<IDeclaration>();

            foreach (KeyValuePair<ForeignKeyDeclaration, List<IDeclarationReference>> constraint in GetReferencedTables(rightTable, leftTables))
            {
                ForeignKeyDeclaration fk = constraint.Key;
                conditions.AddRange(CreateJoinConditions(rightTable, constraint.Value, fk.Columns, fk.ReferencedColumns, fli, true));
                // Only a one-column key whose column names match exactly (ordinal) is recorded;
                // multi-column or renamed keys leave those columns to the name pass.
                if (fk.Columns.Count == 1 && String.CompareOrdinal(fk.ReferencedColumns[0], fk.Columns[0]) == 0)
                    mappedRightColumnsNames.Add(fk.Columns[0]);
            }

            foreach (IDeclarationReference leftTable in leftTables)
            {
                IDeclarationReference local = leftTable;
                List<IDeclarationReference> tables = new List<IDeclarationReference>();
                tables.Add(rightTable);

                foreach (KeyValuePair<ForeignKeyDeclaration, List<IDeclarationReference>> constraint in GetReferencedTables(local, tables))
                {
                    ForeignKeyDeclaration fk = constraint.Key;
                    conditions.AddRange(CreateJoinConditions(rightTable, new List<IDeclarationReference>() { leftTable }, fk.ReferencedColumns, fk.Columns, fli, true));
                    if (fk.ReferencedColumns.Count == 1 && String.CompareOrdinal(fk.ReferencedColumns[0], fk.Columns[0]) == 0)
                        mappedRightColumnsNames.Add(fk.ReferencedColumns[0]);
                }
            }

            return conditions;
        }

        /// <summary>
        /// For every right-table column not already mapped, finds the left tables with a column of
        /// the same name ignoring case and emits one condition per table. The mapped check is
        /// ordinal, so a mapped name in different casing is still offered.
        /// </summary>
        private List<IDeclaration> PerformColumnNamesMapping(IDeclarationReference rightTable, List<IDeclarationReference> leftTables,
                                                   ICompositeDeclaration fli, List<string> alreadyMappedRightColumns)
        {
            List<IDeclaration> conditions = new List<IDeclaration>();

            IList<IDeclaration> rightColumns = GetMembersFromTable(DeclarationType.Column, rightTable);
            if (rightColumns != null)
            {
                foreach (IDeclaration column in rightColumns)
                {
                    if (alreadyMappedRightColumns.Find((string columnName) =>
                            { return String.CompareOrdinal(columnName, column.Name) == 0; }) != null)
                        continue;

                    Dictionary<IDeclarationReference, string> leftColumns = GetTablesWithColumnName(leftTables, column.Name);
                    if (leftColumns == null || leftColumns.Count == 0)
                        continue;

                    List<string> rightColumnName = new List<string>() { column.Name };
                    foreach (KeyValuePair<IDeclarationReference, string> leftColumn in leftColumns)
                        conditions.AddRange(CreateJoinConditions(rightTable, new List<IDeclarationReference>() { leftColumn.Key }, rightColumnName, new List<string>() { leftColumn.Value }, fli, false));
                }
            }

            return conditions;
        }

        /// <summary>
        /// Maps each foreign key of sourceTable that resolves and points at the declaration behind
        /// one or more of referencedTables to those references; keys matching none are left out
        /// because GetScriptDeclarations returns null.
        /// </summary>
        private Dictionary<ForeignKeyDeclaration, List<IDeclarationReference>> GetReferencedTables(IDeclarationReference sourceTable, List<IDeclarationReference> referencedTables)
        {
            Dictionary<ForeignKeyDeclaration, List<IDeclarationReference>> result = new Dictionary<ForeignKeyDeclaration, List<IDeclarationReference>>();

            IList<IDeclaration> constraints = GetMembersFromTable(DeclarationType.Constraint, sourceTable);
            if (constraints != null)
            {
                foreach (IDeclaration constraint in constraints)
                {
                    ForeignKeyDeclaration fk = constraint as ForeignKeyDeclaration;
                    List<IDeclarationReference> targetTables = null;
                    if (fk != null && Resolver.Resolve(fk, defaultOwners, false, loader))
                    {
                        if ((targetTables = GetScriptDeclarations(fk.ReferencedDeclaration, referencedTables)) != null)
                            result.Add(fk, targetTables);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The right table is named by the alias before the cursor that points at it and follows
        /// its table reference; other aliases before the cursor stand in for the left table sources
        /// they follow. Each aliased left table and each remaining source yields one item whose
        /// keyword list holds all left and right column names.
        /// </summary>
        private List<IDeclaration> CreateJoinConditions(IDeclarationReference rightTable, List<IDeclarationReference> leftTables, List<string> rightColumns, List<string> leftColumns, ICompositeDeclaration fromListItem, bool byKey)
        {
            List<IDeclaration> result = new List<IDeclaration>();
            IDeclarationReference alias = null;

            IDeclaration target = rightTable.ReferencedDeclaration;
            List<IDeclaration> tables = new List<IDeclaration>();
            List<IDeclarationReference> sources = new List<IDeclarationReference>(leftTables);
            IDeclarationReference tableSource = null;

            IList<IDeclaration> aliases = fromListItem.Members.GetMembersOfType(DeclarationType.Alias);
            List<TextColor> conditionDefinition;
            if (aliases != null)
                foreach (IDeclarationReference a in aliases)
                {
                    if (GetRelativePos(a, position) >= 0 ||
                        !Resolver.Resolve(a, defaultOwners, false, loader)) continue;
                    // No break, so a later matching alias overrides an earlier one.
                    if (a.ReferencedDeclaration == target && GetRelativePos(a, rightTable) > 0)
                    {
                        alias = a;
                    }
                    else if ((tableSource = FindTableSourceObjectForAlias(a, sources)) != null)
                    {
                        tables.Add(a);
                        // Removing the source keeps it from getting a second, unaliased condition
                        // in the loop below.
                        sources.Remove(tableSource);
                    }
                }

            List<string> allColumnsInCondition = new List<string>(leftColumns);
            allColumnsInCondition.AddRange(rightColumns);

            foreach (IDeclaration t in tables)
            {
                conditionDefinition = new List<TextColor>();
                string conditionText = GenerateCondition(conditionDefinition, t, GetDeclaration(alias, target), leftColumns, rightColumns);
                result.Add(new ClauseCompleteItem(conditionText, allColumnsInCondition.ToArray(), conditionDefinition, DeclarationType.JoinCondition,
                    byKey ? 3901 : 3900));
            }

            foreach (IDeclarationReference s in sources)
            {
                conditionDefinition = new List<TextColor>();
                string conditionText = GenerateCondition(conditionDefinition, s.ReferencedDeclaration, GetDeclaration(alias, target), leftColumns, rightColumns);
                result.Add(new ClauseCompleteItem(conditionText, allColumnsInCondition.ToArray(), conditionDefinition, DeclarationType.JoinCondition,
                    byKey ? 3901 : 3900));
            }

            return result;
        }

        /// <summary>
        /// Returns the first reference whose target is the given declaration, or null.
        /// </summary>
        private IDeclarationReference GetScriptDeclaration(IDeclaration checkedDeclaration, List<IDeclarationReference> targetDeclarations)
        {
            foreach (IDeclarationReference reference in targetDeclarations)
            {
                if (checkedDeclaration == reference.ReferencedDeclaration)
                    return reference;
            }
            return null;
        }

        /// <summary>
        /// Compares against the declaration reached by following reference chains, so a reference
        /// to another reference still matches the table; returns null instead of an empty list when
        /// nothing matches.
        /// </summary>
        private List<IDeclarationReference> GetScriptDeclarations(IDeclaration checkedDeclaration, List<IDeclarationReference> targetDeclarations)
        {
            List<IDeclarationReference> matchedDeclarations = new List<IDeclarationReference>();

            foreach (IDeclarationReference reference in targetDeclarations)
            {
                if (checkedDeclaration == GetDeclarationFrom(reference))
                    matchedDeclarations.Add(reference);
            }

            return matchedDeclarations.Count > 0 ? matchedDeclarations : null;
        }

        /// <summary>
        /// Recurses while the target is itself a reference and returns the first target that is not
        /// one, which may be null.
        /// </summary>
        private IDeclaration GetDeclarationFrom(IDeclarationReference reference)
        {
            IDeclarationReference declaration = reference.ReferencedDeclaration as IDeclarationReference;

            if (declaration == null)
                return reference.ReferencedDeclaration;
            return GetDeclarationFrom(declaration);
        }

        /// <summary>
        /// An alias belongs to a table source when both point at the same object and the alias
        /// comes after that source; the first such source wins.
        /// </summary>
        private IDeclarationReference FindTableSourceObjectForAlias(IDeclarationReference alias, List<IDeclarationReference> tables)
        {
            foreach (IDeclarationReference t in tables)
            {
                if (alias.ReferencedDeclaration == t.ReferencedDeclaration &&
                    GetRelativePos(alias, t) > 0)
                    return t;
            }
            return null;
        }

        /// <summary>
        /// Maps each table that has a column matching columnName, ignoring case, to that table's
        /// own spelling, so customerid against a column CustomerID maps the table to CustomerID.
        /// </summary>
        private Dictionary<IDeclarationReference, string> GetTablesWithColumnName(List<IDeclarationReference> tables, string columnName)
        {
            Dictionary<IDeclarationReference, string> result = new Dictionary<IDeclarationReference, string>();

            foreach (IDeclarationReference table in tables)
            {
                IList<IDeclaration> tableColumns = GetMembersFromTable(DeclarationType.Column, table);
                IDeclaration column = (tableColumns != null ? tableColumns.FirstOrDefault((IDeclaration c) =>
                { return c.Name.Equals(columnName, StringComparison.InvariantCultureIgnoreCase); }) : null);

                if (column != null)
                    result.Add(table, column.Name);
            }
            return result;
        }
    }
}
