/*
 * Builds join-condition completion items for the table source being joined in a FROM list.
 * SearchInternal stores the incompletes storage in a field that each Resolver.Resolve call here
 * reads, then asks FindTargetTable for the target table and the earlier table sources it can join
 * to. Conditions come first from foreign keys in both directions and then, when the option is on,
 * from columns with matching names. A shared list of column names lets the name pass skip pairs
 * that a single-column key already covers. CreateConditions turns each pairing into
 * ClauseCompleteItem entries, using aliases declared before `position` in place of the tables they
 * name.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
	public class JoinConditionsCompletionsSearchStrategy : JoinCompletesBaseSearchStrategy
	{
		/// <summary>
		/// Assigned at the start of each SearchInternal call and read by every resolve in this
		/// class, so it must be set before FindTargetTable runs.
		/// </summary>
		private IIncompletesStorage incompletesStorage;

		public JoinConditionsCompletionsSearchStrategy(IIocContainer container, SearchStrategyParameters parameters, NameGenerator nameGenerator)
			: base(container, parameters, nameGenerator)
		{
		}

		protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage loader)
		{
			incompletesStorage = loader;
			List<IDeclaration> declarations = new List<IDeclaration>();
			foreach (IScope scope in scopes)
			{
				// A scope for which FindFromListItem finds nothing gives no suggestions.
				ICompositeDeclaration compositeDeclaration = FindFromListItem(scope);
				if (compositeDeclaration == null)
				{
					continue;
				}
				List<IDeclarationReference> tables = null;
                IDeclarationReference targetDeclarationReference = FindTargetTable(compositeDeclaration, out tables);
				// FindTargetTable always assigns a new list to tables, so this check is free of
				// null; an empty list means there is no earlier table to join against.
				if (targetDeclarationReference != null && tables.Count > 0)
				{
					// The foreign-key pass fills this list and the column-name pass reads it, so
					// columns a key already pairs by identical name are not offered twice.
					List<string> alreadyMappedRightColumns = new List<string>();
					declarations = GetForeignKeyConditions(targetDeclarationReference, tables, compositeDeclaration, alreadyMappedRightColumns);
					if (options.SuggestJoinConditionsByColumnNames)
					{
						declarations.AddRange(GetColumnNameConditions(targetDeclarationReference, tables, compositeDeclaration, alreadyMappedRightColumns));
					}
				}
			}
			return declarations;
		}

        /// <summary>
        /// Walks the section's table sources in order and stops at the first one whose
        /// GetRelativePos against `position` is non-negative. A subquery clears the candidate but
        /// is not collected. Example: sources A, B, a subquery, C, then the stop gives result C,
        /// list [A, B, C], and tables [A, B] once C is removed and A and B pass IsTableSource. With
        /// A, B and then a subquery, the result is null and tables stays empty.
        /// </summary>
        private IDeclarationReference FindTargetTable(ICompositeDeclaration parentSection, out List<IDeclarationReference> tables)
		{
			IDeclarationReference result = null;
			tables = new List<IDeclarationReference>();
			IList<IDeclaration> membersOfType = parentSection.Members.GetMembersOfType(DeclarationType.TableSource);
			List<IDeclarationReference> list = new List<IDeclarationReference>();
			if (membersOfType != null)
			{
				foreach (IDeclaration item in membersOfType)
				{
					var declarationReference = item as IDeclarationReference;
					if (declarationReference != null)
					{
						if (GetRelativePos(declarationReference, position) >= 0)
						{
							break;
						}
						if (declarationReference is SubqueryReferenceDeclaration)
						{
							result = null;
							continue;
						}
						result = declarationReference;
						list.Add(declarationReference);
					}
				}
			}
            // The target must itself resolve to a table source, or tables stays empty and the
            // caller suggests nothing.
            if (result != null && IsTableSource(result))
			{
				// Removing the target leaves only earlier sources as join partners.
				list.Remove(result);
				if (list.Count > 0)
				{
					foreach (IDeclarationReference item2 in list)
					{
                        if (IsTableSource(item2))
						{
							tables.Add(item2);
						}
					}
				}
			}
			return result;
		}

        /// <summary>
        /// Resolving fills ReferencedDeclaration, which GetForeignKeys, GetColumnNameConditions and
        /// FindColumns later cast to ICompositeDeclaration without a check; only references that
        /// pass here reach them. The bitwise test accepts any declaration whose Type includes the
        /// TableSource flag.
        /// </summary>
        private bool IsTableSource(IDeclarationReference referece)
		{
			ICompositeDeclaration compositeDeclaration = null;
			if (Resolver.Resolve(referece, defaultOwners, false, incompletesStorage))
			{
				compositeDeclaration = referece.ReferencedDeclaration as ICompositeDeclaration;
				if (compositeDeclaration != null)
				{
					return (compositeDeclaration.Type & DeclarationType.TableSource) != 0;
				}
			}
			return false;
		}

        /// <summary>
        /// The first loop handles keys declared on the target that point at earlier tables:
        /// key.Columns belong to the target and go in as rightColumns. The second loop handles keys
        /// on each earlier table that point at the target, so the roles swap and the target's
        /// columns stay on the right.
        /// </summary>
        private List<IDeclaration> GetForeignKeyConditions(IDeclarationReference leftReference, List<IDeclarationReference> leftTables, ICompositeDeclaration parentSection, List<string> mappedRightColumnsNames)
		{
			List<IDeclaration> trailingJoinConditions = new List<IDeclaration>();
            foreach (KeyValuePair<ForeignKeyDeclaration, List<IDeclarationReference>> dependentValue in GetForeignKeys(leftReference, leftTables))
            {
                ForeignKeyDeclaration key = dependentValue.Key;
                List<IDeclarationReference> value = dependentValue.Value;
                trailingJoinConditions.AddRange(CreateConditions(leftReference, value, key.Columns, key.ReferencedColumns, parentSection, true));
			    // Only single-column keys whose two column names match ordinally are recorded. A
			    // key CustomerId -> CustomerId records "CustomerId", but a key CustomerId -> Id
			    // records nothing, so the name pass can still pair those columns by name.
			    if (key.Columns.Count == 1 && string.CompareOrdinal(key.ReferencedColumns[0], key.Columns[0]) == 0)
			    {
				    mappedRightColumnsNames.Add(key.Columns[0]);
			    }
			}
			foreach (IDeclarationReference rightReference in leftTables)
			{
                // Passing only the target keeps just the keys of this table that reference it.
                foreach (KeyValuePair<ForeignKeyDeclaration, List<IDeclarationReference>> dependentValue2 in GetForeignKeys(rightReference, new List<IDeclarationReference>
                {
                    leftReference
                }))
                {
                    ForeignKeyDeclaration key2 = dependentValue2.Key;
                    trailingJoinConditions.AddRange(CreateConditions(leftReference, new List<IDeclarationReference>
                    {
                        rightReference
                    }, key2.ReferencedColumns, key2.Columns, parentSection, true));
                    if (key2.ReferencedColumns.Count == 1 && string.CompareOrdinal(key2.ReferencedColumns[0], key2.Columns[0]) == 0)
                    {
                        mappedRightColumnsNames.Add(key2.ReferencedColumns[0]);
                    }
                }
            }
			return trailingJoinConditions;
		}

		/// <summary>
		/// For each target column not already paired by a key, finds same-named columns in the
		/// earlier tables and emits one condition per table that has one, with isForeignKey false.
		/// Example: target column Id, with tables A and B both declaring Id, gives two items.
		/// </summary>
		private List<IDeclaration> GetColumnNameConditions(IDeclarationReference leftReference, List<IDeclarationReference> leftTables, ICompositeDeclaration parentSection, List<string> alreadyMappedRightColumns)
		{
			List<IDeclaration> list = new List<IDeclaration>();
			IList<IDeclaration> membersOfType = ((ICompositeDeclaration)leftReference.ReferencedDeclaration).Members.GetMembersOfType(DeclarationType.Column);
			if (membersOfType != null)
			{
				using (IEnumerator<IDeclaration> enumerator = membersOfType.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						IDeclaration column = enumerator.Current;
                        // The comparison is ordinal, so a mapped name that differs only in case
                        // does not suppress the column.
                        if (alreadyMappedRightColumns.Find(columnName => string.CompareOrdinal(columnName, column.Name) == 0) != null)
						{
							continue;
						}
						Dictionary<IDeclarationReference, string> dictionary = FindColumns(leftTables, column.Name);
						if (dictionary == null || dictionary.Count <= 0)
						{
							continue;
						}
						List<string> rightColumns = new List<string>
						{
							column.Name
						};
						foreach (KeyValuePair<IDeclarationReference, string> item in dictionary)
						{
							list.AddRange(CreateConditions(leftReference, new List<IDeclarationReference>
							{
								item.Key
							}, rightColumns, new List<string>
							{
								item.Value
							}, parentSection, false));
						}
					}
				}
			}
			return list;
		}

        /// <summary>
        /// Keeps only constraints that are ForeignKeyDeclaration and resolve. Each kept key maps to
        /// every candidate reference whose declaration is the very object the key references, so a
        /// table that appears twice gives both references.
        /// </summary>
        private Dictionary<ForeignKeyDeclaration, List<IDeclarationReference>> GetForeignKeys(IDeclarationReference leftReference, List<IDeclarationReference> referencedTables)
		{
			Dictionary<ForeignKeyDeclaration, List<IDeclarationReference>> dictionary = new Dictionary<ForeignKeyDeclaration, List<IDeclarationReference>>();
			IList<IDeclaration> membersOfType = ((ICompositeDeclaration)leftReference.ReferencedDeclaration).Members.GetMembersOfType(DeclarationType.Constraint);
			if (membersOfType != null)
			{
				foreach (IDeclaration item2 in membersOfType)
				{
					var foreignKeyDeclaration = item2 as ForeignKeyDeclaration;
					List<IDeclarationReference> list = null;
					if (foreignKeyDeclaration != null && Resolver.Resolve(foreignKeyDeclaration, defaultOwners, false, incompletesStorage))
					{
						list = FindReferences(foreignKeyDeclaration.ReferencedDeclaration, referencedTables);
						// FindReferences returns null rather than an empty list when nothing
						// matches, which drops keys that point at other tables.
						if (list != null)
						{
							dictionary.Add(foreignKeyDeclaration, list);
						}
					}
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Considers only aliases for which GetRelativePos against `position` is negative and that
		/// resolve. An alias of the target's own declaration positioned after targetTable becomes
		/// the target-side argument to GetDeclaration, and the last such alias wins. Any other
		/// alias that matches a still-unclaimed left table takes that table's place: it goes into
		/// list2 and the table leaves list3, so each table yields one item.
		/// </summary>
		private List<IDeclaration> CreateConditions(IDeclarationReference targetTable, List<IDeclarationReference> leftTables, List<string> rightColumns, List<string> leftColumns, ICompositeDeclaration parentSelection, bool isForeignKey)
		{
			List<IDeclaration> list = new List<IDeclaration>();
			IDeclarationReference declarationReference = null;
			List<IDeclaration> list2 = new List<IDeclaration>();
			IDeclaration referencedDeclaration = targetTable.ReferencedDeclaration;
			List<IDeclarationReference> list3 = new List<IDeclarationReference>(leftTables);
			IDeclarationReference declarationReference2 = null;
			IList<IDeclaration> membersOfType = parentSelection.Members.GetMembersOfType(DeclarationType.Alias);
			if (membersOfType != null)
			{
				foreach (IDeclarationReference item in membersOfType)
				{
					if (GetRelativePos(item, position) < 0 && Resolver.Resolve(item, defaultOwners, false, incompletesStorage))
					{
						if (item.ReferencedDeclaration == referencedDeclaration && GetRelativePos(item, targetTable) > 0)
						{
							declarationReference = item;
						}
						else if ((declarationReference2 = FindAliasedTable(item, list3)) != null)
                        {
							list2.Add(item);
							list3.Remove(declarationReference2);
						}
					}
				}
			}
			List<string> list4 = new List<string>(leftColumns);
			list4.AddRange(rightColumns);
			// Example: leftTables [A, B] with an alias a1 of A gives one item from a1 and one from
			// B's declaration. Every item gets the same column array, with left columns first and
			// then right.
			foreach (IDeclaration item2 in list2)
			{
				List<TextColor> colorArray = new List<TextColor>();
				string item = GenerateCondition(colorArray, item2, GetDeclaration(declarationReference, referencedDeclaration), leftColumns, rightColumns);
				// isForeignKey selects 50001 for key-based items and 50000 for name-based ones.
				list.Add(new ClauseCompleteItem(item, list4.ToArray(), colorArray, DeclarationType.JoinCondition, isForeignKey ? 50001 : 50000));
			}
			foreach (IDeclarationReference item3 in list3)
			{
				List<TextColor> colorArray2 = new List<TextColor>();
				string item4 = GenerateCondition(colorArray2, item3.ReferencedDeclaration, GetDeclaration(declarationReference, referencedDeclaration), leftColumns, rightColumns);
				list.Add(new ClauseCompleteItem(item4, list4.ToArray(), colorArray2, DeclarationType.JoinCondition, isForeignKey ? 50001 : 50000));
			}
			return list;
		}

        private List<IDeclarationReference> FindReferences(IDeclaration targetDeclaration, List<IDeclarationReference> targetDeclarations)
		{
			List<IDeclarationReference> list = new List<IDeclarationReference>();
			foreach (IDeclarationReference targetDeclaration2 in targetDeclarations)
			{
				if (targetDeclaration == targetDeclaration2.ReferencedDeclaration)
				{
					list.Add(targetDeclaration2);
				}
			}
			if (list.Count <= 0)
			{
				return null;
			}
			return list;
		}

		/// <summary>
		/// Returns the first table whose declaration is the same object as the alias's and for
		/// which GetRelativePos(reference, table) is positive; otherwise returns null.
		/// </summary>
		private IDeclarationReference FindAliasedTable(IDeclarationReference reference, List<IDeclarationReference> tables)
		{
			foreach (IDeclarationReference table in tables)
			{
				if (reference.ReferencedDeclaration == table.ReferencedDeclaration && GetRelativePos(reference, table) > 0)
				{
					return table;
				}
			}
			return null;
		}

        /// <summary>
        /// Results are keyed by table reference. The value is the column name as that table
        /// declares it, and this name becomes the left column text in the condition.
        /// </summary>
        private Dictionary<IDeclarationReference, string> FindColumns(List<IDeclarationReference> tables, string columnName)
		{
			Dictionary<IDeclarationReference, string> dictionary = new Dictionary<IDeclarationReference, string>();
			foreach (IDeclarationReference table in tables)
			{
				ICompositeDeclaration section = (ICompositeDeclaration)table.ReferencedDeclaration;
				IDeclaration declaration = FindColumnDeclaration(columnName, section);
				if (declaration != null)
				{
					dictionary.Add(table, declaration.Name);
				}
			}
			return dictionary;
		}
	}
}
