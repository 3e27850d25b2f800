/*
 * Builds join-condition completion items for the table source being joined at the caret. For each
 * scope it takes the last table source before the caret as the joined one, and the earlier sources
 * that resolve to tables as the candidates to join with. Foreign keys in either direction give the
 * first suggestions. If the option is on, equal column names give more, skipping columns already
 * joined by a single-column key on equally named columns. GenerateSuggestList puts aliases in
 * place and wraps each pair in a ClauseCompleteItem. Every resolve call reads fIncompletesLoader,
 * so these helpers only work after SearchInternal has set it.
 */
using Devart.Shell.Drawing;
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Windows.Forms.Drawing;

namespace Devart.SytaTor.ZalbeLia.Core.Search
{
	public class JoinConditionsCompletionsSearchStrategy : JoinCompletesBaseSearchStrategy
	{
		/// <summary>
		/// Assigned at the start of SearchInternal and passed to every Resolver.Resolve call in
		/// this class.
		/// </summary>
		private IIncompletesStorage fIncompletesLoader;
		
		/// <summary>
		/// The two images tell foreign-key suggestions apart from column-name suggestions.
		/// </summary>
		private static readonly ImageResource FK_IMAGE = new ImageDescriptor(3901);
		private static readonly ImageResource COLUMN_NAME_IMAGE = new ImageDescriptor(3900);
		
		private readonly IServerTypesTree serverTypesTree;
		
		public JoinConditionsCompletionsSearchStrategy(IIocContainer container, SearchStrategyParameters parameters, NameGenerator nameGenerator)
			: base(container, parameters, nameGenerator)
		{
			serverTypesTree = container.Resolve<IServerTypesTree>();
		}
		
		protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage loader)
		{
			fIncompletesLoader = loader;
			var result = new List<IDeclaration>();
			foreach (var scope in scopes)
			{
				var statement = FindFromListItem(scope);
				if (statement == null)
					continue;
				//Pair Table and Tables List
				var tableTableSource = GetTableReference(statement, out List<IDeclarationReference> membersReferences);
				if (tableTableSource == null || membersReferences.Count <= 0)
					continue;
				// GetFKJoin fills this list with the column names it has already joined, and
				// GetColumnNameJoin then skips them.
				var columnsName = new List<string>();
				// Assignment, not AddRange: each qualifying scope replaces the list, so the result
				// holds the suggestions of the last scope that reached this point.
				result = GetFKJoin(tableTableSource, membersReferences, statement, columnsName);
				if (options.SuggestJoinConditionsByColumnNames)
					result.AddRange(GetColumnNameJoin(tableTableSource, membersReferences, statement, columnsName));
			}
			return result;
		}

		private IDeclarationReference GetTableReference(ICompositeDeclaration statement, out List<IDeclarationReference> membersReferences)
		{
			IDeclarationReference tableTableSource = null;
			membersReferences = new List<IDeclarationReference>();
			var tableSourcesInStatement = statement.Members.GetMembersOfType(serverTypesTree.TableSourceTypes);
			var tableSourcesInScope = new List<IDeclarationReference>();
			if (tableSourcesInStatement != null)
			{
				foreach (var table in tableSourcesInStatement)
				{
					if (table is not IDeclarationReference reference)
						continue;
					// Sources are visited in member order, and the walk ends at the first one
					// whose relative position to the caret is zero or more.
					if (GetRelativePos(reference, position) >= 0)
						break;
					// A subquery clears the candidate, so a subquery directly before the caret
					// leaves no joined table, and subqueries never become candidates.
					if (reference is SubqueryReferenceDeclaration)
					{
						tableTableSource = null;
						continue;
					}
					tableTableSource = reference;
					tableSourcesInScope.Add(reference);
				}
			}
			if (tableTableSource == null)
				return null;
			// A joined source that does not resolve to a table is returned with no candidates, so
			// SearchInternal skips it.
			if (!IsTable(tableTableSource))
				return tableTableSource;
			// For FROM a JOIN b JOIN c with the caret after c, c is the joined table and a and b
			// stay as candidates if they resolve to tables.
			tableSourcesInScope.Remove(tableTableSource);
			if (tableSourcesInScope.Count > 0)
			{
				foreach (var tSource in tableSourcesInScope)
				{
					if (!IsTable(tSource))
						continue;
					membersReferences.Add(tSource);
				}
			}

			return tableTableSource;
		}
		
		private bool IsTable(IDeclarationReference tableSource)
		{
			if (!Resolver.Resolve(tableSource, defaultOwners, false, fIncompletesLoader))
				return false;
			// Counts as a table when the resolved target is composite and its type shares a bit
			// with the table-source types.
			return tableSource.ReferencedDeclaration is ICompositeDeclaration composite && (composite.Type & serverTypesTree.TableSourceTypes) != (BitSet)0UL;
		}
		
		private List<IDeclaration> GetFKJoin(IDeclarationReference tableTableSource, List<IDeclarationReference> tableSourcesInScope, ICompositeDeclaration statement, List<string> joinedColumns)
		{
			var suggestList = new List<IDeclaration>();
			// The first pass uses keys declared on the joined table that reference a candidate,
			// with the joined table's columns on the current side.
			foreach (var tSource in GetFKsByReferencedTable(tableTableSource, tableSourcesInScope))
			{
				var foreignKey = tSource.Key;
				suggestList.AddRange(GenerateSuggestList(tableTableSource, tSource.Value, foreignKey.Columns, foreignKey.ReferencedColumns, statement, true));
				// Only a single-column key with the same name on both sides is recorded. For
				// example, orders.customer_id referencing customers.customer_id records
				// customer_id, while multi-column keys are never recorded.
				if (foreignKey.Columns.Count == 1 && string.CompareOrdinal(foreignKey.ReferencedColumns[0], foreignKey.Columns[0]) == 0)
					joinedColumns.Add(foreignKey.Columns[0]);
			}
			
			foreach (var source in tableSourcesInScope)
			{
				var currentSource = source;
				var references = new List<IDeclarationReference>() {tableTableSource};
				
				// The second pass uses keys on each candidate that reference the joined table, so
				// the column lists are swapped to keep the joined table's columns on the current
				// side.
				foreach (var tSource in GetFKsByReferencedTable(currentSource, references))
				{
					var foreignKey = tSource.Key;
					suggestList.AddRange(GenerateSuggestList(tableTableSource, new List<IDeclarationReference>() {source}, foreignKey.ReferencedColumns, foreignKey.Columns, statement, true));
					if (foreignKey.ReferencedColumns.Count == 1 && string.CompareOrdinal(foreignKey.ReferencedColumns[0], foreignKey.Columns[0]) == 0)
						joinedColumns.Add(foreignKey.ReferencedColumns[0]);
				}
			}
			return suggestList;
		}

		private List<IDeclaration> GetColumnNameJoin(IDeclarationReference tableTableSource, List<IDeclarationReference> tableSourcesInScope, ICompositeDeclaration statement, List<string> joinedColumns)
		{
			var suggestList = new List<IDeclaration>();
			var columnsInDBTable = GetMembersFromTable(DeclarationType.Column, tableTableSource);
			if (columnsInDBTable == null)
				return suggestList;
			foreach (IDeclaration tableColumn in columnsInDBTable)
			{
				// The loop ends at the first system column, and no later column is checked.
				if (tableColumn.IsSystemColumn())
					break;
				// exclude system columns
				if (joinedColumns.Find(columnName => string.CompareOrdinal(columnName, tableColumn.Name) == 0) != null)
					continue;
				var columnsInScope = GetMembersMathColumnInDBTable(tableSourcesInScope, tableColumn.Name);
				if (columnsInScope == null || columnsInScope.Count <= 0)
					continue;
				// Each matching candidate yields its own item, pairing the joined column with the
				// candidate's column name as that candidate spells it.
				var columnNamesInScope = new List<string>() {tableColumn.Name};
				foreach (var columnInScope in columnsInScope)
				{
					suggestList.AddRange(GenerateSuggestList(tableTableSource, new List<IDeclarationReference>() {columnInScope.Key}, columnNamesInScope, new List<string>() {columnInScope.Value}, statement, false));
				}
			}
			return suggestList;
		}
		
		private Dictionary<IForeignKey, List<IDeclarationReference>> GetFKsByReferencedTable(IDeclarationReference tableSource, List<IDeclarationReference> tableSourcesInScope)
		{
			var dictionary = new Dictionary<IForeignKey, List<IDeclarationReference>>();
			var fKeys = GetMembersFromTable(DeclarationType.ForeignKey, tableSource);
			if (fKeys is {Count: > 0})
			{
				foreach (IDeclaration fk in fKeys)
				{
					// Keys that are not foreign keys or fail to resolve are skipped, as are keys
					// whose referenced table matches none of the given sources.
					if (fk is not IForeignKey foreignKey || !Resolver.Resolve(fk, defaultOwners, false, fIncompletesLoader))
						continue;
					var currentScopes = GetFKTables(foreignKey.ReferencedDeclaration, tableSourcesInScope);
					if (currentScopes == null)
						continue;
					dictionary.Add(foreignKey, currentScopes);
				}
			}
			return dictionary;
		}
		
		private List<IDeclaration> GenerateSuggestList(IDeclarationReference tableTableSource, List<IDeclarationReference> scopesList, IList<string> curentColumns, IList<string> tableColumns, ICompositeDeclaration statement, bool isForeignKey)
		{
			var list = new List<IDeclaration>();
			IDeclaration alias = null;
			var finalList = new List<IDeclaration>();
			var declarationInDBtable = tableTableSource.ReferencedDeclaration;
			var scopes = new List<IDeclarationReference>(scopesList);
			//Get aliases from statement
			var listInStmt = statement.Members.GetMembersOfType(DeclarationType.Alias);
			if (listInStmt != null)
			{
				foreach (IDeclarationReference table in listInStmt)
				{
					if (GetRelativePos(table, position) >= 0)
						continue;
					if (!Resolver.Resolve(table, defaultOwners, false, fIncompletesLoader))
						continue;
					// An alias of the joined table that comes before it supplies the joined side's
					// name. If several match, the last one wins.
					if (ReferenceEquals(table.ReferencedDeclaration, declarationInDBtable) && IsDeclarationBeforePosition(table, tableTableSource, false))
					{
						alias = table;
						continue;
					}
					var equalTable = GetEqualTableInScopes(table, scopes);
					if (equalTable == null)
						continue;
					finalList.Add(table);
					// Removing the matched source stops it from appearing twice, once through its
					// alias and once through its declaration.
					scopes.Remove(equalTable);
				}
			}
			// Sources with no alias before the caret take part through their referenced
			// declarations, after the aliased ones.
			finalList = Enumerable.Concat(finalList, scopes.Select(t => t.ReferencedDeclaration)).ToList();
			
			foreach (var member in finalList)
			{
				var tempList = new List<TextColor>();
				// The alias, or null if none was found, goes with the table's declaration to
				// GetDeclaration for the joined side.
				var generatedCompletion = GenerateCondition(tempList, member, GetDeclaration(alias, declarationInDBtable), tableColumns, curentColumns);
				list.Add(new ClauseCompleteItem(generatedCompletion.condition, generatedCompletion.parameters, tempList, DeclarationType.JoinCondition, isForeignKey ? FK_IMAGE : COLUMN_NAME_IMAGE));
			}

			return list;
		}
		
		private List<IDeclarationReference> GetFKTables(IDeclaration referenceTable, List<IDeclarationReference> referenceTableList)
		{
			var result = new List<IDeclarationReference>();
			foreach (var table in referenceTableList)
			{
				if (!ReferenceEquals(referenceTable, GetReferenceTable(table)))
					continue;
				result.Add(table);
			}
			// Null rather than an empty list, which GetFKsByReferencedTable uses to skip the key.
			if (result.Count <= 0)
				return null;
			return result;
		}
		
		private IDeclaration GetReferenceTable(IDeclarationReference table)
		{
			// Follows chains of references until a non-reference target, so sources are compared
			// by the declaration they finally point to.
			if (table.ReferencedDeclaration is not IDeclarationReference tableReference)
				return table.ReferencedDeclaration;
			return GetReferenceTable(tableReference);
		}

		private IDeclarationReference GetEqualTableInScopes(IDeclarationReference table, List<IDeclarationReference> scopesList)
		{
			foreach (var source in scopesList)
			{
				// Takes the first source with the same target for which
				// IsDeclarationBeforePosition accepts the alias.
				if (!ReferenceEquals(table.ReferencedDeclaration, source.ReferencedDeclaration) ||
				    !IsDeclarationBeforePosition(table, source, false))
					continue;
				return source;
			}
			return null;
		}
		
		private Dictionary<IDeclarationReference, string> GetMembersMathColumnInDBTable(List<IDeclarationReference> tableSourcesInScope, string columnName)
		{
			var scopesWithColumns = new Dictionary<IDeclarationReference, string>();
			foreach (var reference in tableSourcesInScope)
			{
				var members = GetMembersFromTable(DeclarationType.Column, reference);
				// A candidate whose column list is null is skipped. The match ignores case and
				// stores the candidate's own spelling.
				var member = members?.FirstOrDefault(c => c.Name.Equals(columnName, StringComparison.InvariantCultureIgnoreCase));
				if (member != null) {
					scopesWithColumns.Add (reference, member.Name);
				}
			}
			return scopesWithColumns;
		}
	}
}
