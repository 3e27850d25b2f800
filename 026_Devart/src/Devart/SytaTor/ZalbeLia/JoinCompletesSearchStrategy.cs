/*
 * Builds JOIN clause completions from foreign keys linking a table already named in the FROM item
 * at the caret to another table. SearchInternal first collects that item's resolved table sources,
 * storing the item in a field that createDeclaration later reads for aliases. It then scans
 * foreign keys in every scope and makes one item per matching link. Item text joins
 * generateKeyword's pieces with the condition GenerateCondition appends.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.SqlScripting;
using Devart.Common.SqlBase.Analyzer;
using Devart.Shell;
using Devart.Shell.Common;
using ParallelExtensionsExtras;
using System.Linq;
using Devart.Shell.Controls;
using Devart.SytaTor.ZalbeLia.Core.NameGeneration;
using Devart.SqlBase;
using Devart.SytaTor.ZalbeLia.Analysis;
using Devart.SytaTor.ZalbeLia.Core;

namespace Devart.SytaTor.ZalbeLia
{
	public class JoinCompletesSearchStrategy : JoinCompletesBaseSearchStrategy
	{
		#region Fields

		private ICompositeDeclaration fromListItem;

		#endregion

		#region Constructors

		public JoinCompletesSearchStrategy(IIocContainer container, SearchStrategyParameters parameters, NameGenerator nameGenerator)
			: base(container, parameters, nameGenerator)
		{ }

		#endregion

		#region Methods

		/// <summary>
		/// Remembers the list length before the base call. If the entry placed at that index is the
		/// initial script scope, it is replaced with the given scope.
		/// </summary>
		protected override void PrepareScopeSearch(IList<IScope> scopes, IScope scope, IIncompletesStorage loader)
		{
			Int32 index = scopes.Count;

			base.PrepareScopeSearch(scopes, scope, loader);

			// Add user defined scope to the list instead the script scope
			if (scopes.Count > 0 && scopes[index] == initialScriptScope)
				scopes[index] = scope;
		}

		protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage loader)
		{
			var result = base.SearchInternal(scopes, loader);

			var joinReferences = getJoinReferences(scopes, loader);

			if (joinReferences == null || joinReferences.Count == 0)
				return result;

			foreach (IScope currentScope in scopes)
			{
				List<IDeclaration> constraints = new List<IDeclaration>(currentScope.GetDeclarations(DeclarationType.Constraint));

				foreach (var kvPair in joinReferences)
				{
					// Only table sources that start before the caret are used.
					if (GetRelativePos(kvPair.Key, position) >= 0)
						continue;

					var referencedJoinTable = kvPair.Key.ReferencedDeclaration;

					foreach (ForeignKeyDeclaration constaint in constraints.OfType<ForeignKeyDeclaration>())
					{
						// The key is considered only when its database's full name matches the one
						// stored for the table source.
						List<string> constraintTablename = getFulltableName(constaint);

						bool isTablenamesEquals = areFourPartnameEquals(kvPair.Value, constraintTablename);

						if (!isTablenamesEquals)
							continue;

						if (constaint.State != ReferenceState.Resolved)
							if (NeedResolveDeclaration(constaint, referencedJoinTable))
								Resolver.Resolve(constaint, defaultOwners, false, loader);

						Declaration referencedDeclaration = null;

						// A key owned by the table joins to the table it references, with the
						// key's columns on the left. A key referencing the table joins to its
						// owner, with the column lists swapped.
						if (constaint.Parent == referencedJoinTable)
							referencedDeclaration = createDeclaration(kvPair.Key, constaint.ReferencedDeclaration, constaint.Columns, constaint.ReferencedColumns, loader);
						else if (constaint.ReferencedDeclaration == kvPair.Key.ReferencedDeclaration)
							referencedDeclaration = createDeclaration(kvPair.Key, constaint.Parent, constaint.ReferencedColumns, constaint.Columns, loader);

						if (referencedDeclaration != null)
							result.Add(referencedDeclaration);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Only the first active script scope is used, and the FROM item is looked up in
		/// initialScriptScope. Returns null if that scope has no FROM item. Table sources that stay
		/// unresolved after macro substitution are left out.
		/// </summary>
		private Dictionary<IDeclarationReference, List<string>> getJoinReferences(IList<IScope> scopes, IIncompletesStorage loader)
		{
			Dictionary<IDeclarationReference, List<string>> joinReferences = null;

			foreach (IScope scope in scopes)
			{
				if (!IsActiveScriptScope(scope))
					continue;

				fromListItem = FindFromListItem(initialScriptScope);

				IList<IDeclaration> references = fromListItem != null ? fromListItem.Members.GetMembersOfType(DeclarationType.TableSource) : null;

				if (references == null)
					continue;

				joinReferences = new Dictionary<IDeclarationReference, List<string>>();
				foreach (IDeclarationReference reference in references)
				{
					SubstituteMacroses(reference);
					Resolver.Resolve(reference, defaultOwners, false, loader);
					if (reference.State == ReferenceState.Resolved)
						joinReferences.Add(reference, getFulltableName(reference.ReferencedDeclaration));
				}
				break;
			}
			return joinReferences;
		}

		/// <summary>
		/// Walks up the parents to the nearest Database declaration and returns its full name under
		/// the default owners. Returns null when there is no such ancestor or the declaration is
		/// null.
		/// </summary>
		private List<string> getFulltableName(IDeclaration declaration)
		{
			if (declaration == null)
				return null;

			IDeclaration root = declaration.Parent;
			while (root != null && root.Type != DeclarationType.Database)
				root = root.Parent;

			if (root != null)
				return root.GetFullName(Parameters.DefaultOwners);
			else
				return null;
		}

		/// <summary>
		/// Two null lists count as equal; a single null list or a length mismatch counts as
		/// different. Parts are compared case-insensitively.
		/// </summary>
		private bool areFourPartnameEquals(List<string> name1, List<string> name2)
		{
			if (name1 != null && name2 != null)
			{
				if (name1.Count != name2.Count)
					return false;

				for (int i = 0; i < name1.Count; i++)
					if (String.Compare(name1[i], name2[i], StringComparison.InvariantCultureIgnoreCase) != 0)
						return false;
				return true;
			}
			else
				return (name1 == null && name2 == null);
		}

		/// <summary>
		/// Besides a key owned by the candidate, a key whose ReferenceText ends with the
		/// candidate's name matches, ignoring quoters. Example: "dbo.Orders" matches a candidate
		/// named Orders.
		/// </summary>
		private bool NeedResolveDeclaration(ForeignKeyDeclaration foreignKey, IDeclaration candidate)
		{
			if (foreignKey.Parent == candidate)
				return true;
			var nameConverter = this.NameConverter;
			string[] nameParts = nameConverter.Split(foreignKey.ReferenceText, true);
			return nameParts != null && nameParts.Length > 0 && nameConverter.Compare(nameParts[nameParts.Length - 1], candidate.Name, ValidateOptions.Quoters) == 0;
		}

		/// <summary>
		/// The left side uses the first alias in the FROM item that resolves to the table, starts
		/// after the table reference ends and starts before the caret. Without such an alias, the
		/// table itself is used.
		/// </summary>
		private Declaration createDeclaration(IDeclarationReference leftTable, IDeclaration rightTable, List<string> leftColumns, List<string> rightColumns, IIncompletesStorage loader)
		{
			IDeclaration table = leftTable.ReferencedDeclaration;
			if (table == null || rightTable == null)
				return null;

			IDeclaration tableAlias = null;
			IDeclaration withAlias = null;

			var aliases = fromListItem.Members.GetMembersOfType(DeclarationType.Alias);

			if (aliases != null)
				foreach (IDeclarationReference aliasRef in aliases)
				{
					if (!Resolver.Resolve(aliasRef, defaultOwners, false, loader))
						continue;
					if (
						aliasRef.ReferencedDeclaration == table &&
						GetRelativePos(aliasRef, leftTable) > 0 &&
						GetRelativePos(aliasRef, position) < 0)
					{
						tableAlias = aliasRef;
						break;
					}
				}


			var clauseItem = rightTable as ICompletionItem;
			var settings = CreateGenerationSettings();

			var result = nameGenerator.Generate(clauseItem, settings);
			string fourPartsName = result.Text;
			// The last part of the name is taken as the bare table name, and generateKeyword
			// expects the full name to end with it.
			var parts = NameConverter.Split(fourPartsName, false);
			string tableName = parts[parts.Length - 1];
			var aliasGenerator = nameGenerator.GetAliasGenerator();
			string aliasName = aliasGenerator.Generate(clauseItem, settings).Text;

			if (!string.IsNullOrEmpty(aliasName))
			{
				withAlias = new ResolvedReferenceDeclaration(aliasName, DeclarationType.Alias, -1, rightTable.Location, rightTable, true);
			}

			List<TextColor> colorInfo = generateKeyword(tableName, fourPartsName, aliasGenerator.ShouldGenerateAsClause(), aliasName);

			// The condition reaches the item through the pieces appended to colorInfo.
			GenerateCondition(colorInfo, GetDeclaration(tableAlias, table), GetDeclaration(withAlias, rightTable), leftColumns, rightColumns);

			return new ClauseCompleteItem(generateName(colorInfo), new string[]{rightTable.Name}, colorInfo, DeclarationType.JoinClause, 50000);
		}

		/// <summary>
		/// The prefix before the table name, such as "dbo." for dbo.Orders, is colored as an
		/// operator. An alias follows with a leading space, preceded by AS when requested. ON is
		/// always appended last.
		/// </summary>
		private List<TextColor> generateKeyword(string tableName, string fourPartsName, bool genreteAs, string aliasName)
		{
			SortedList<string, ColoredElement> options = (SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions");
			Color fieldColor = ((TextElement)options["Identifier"]).ForeColor;
			Color keywordColor = ((TextElement)options["Keyword"]).ForeColor;
			Color operatorColor = ((TextElement)options["Operator"]).ForeColor;

			List<TextColor> result = new List<TextColor>();

			string secondOwner = fourPartsName.Substring(0, fourPartsName.Length - tableName.Length);
			result.Add(new TextColor(secondOwner, operatorColor));
			result.Add(new TextColor(tableName, fieldColor));

			if (!string.IsNullOrEmpty(aliasName))
			{
				if (genreteAs)
				{
					string asString = nameGenerator.GenerateKeyword(" AS");
					result.Add(new TextColor(asString, keywordColor));
				}
				result.Add(new TextColor(" " + aliasName, fieldColor));
			}
			result.Add(new TextColor(nameGenerator.GenerateKeyword(" ON "), keywordColor));
			return result;
		}

		/// <summary>
		/// Concatenates every piece's text in order; an empty list gives an empty string.
		/// </summary>
		private string generateName(List<TextColor> colorInfo)
		{
			string result = string.Empty;
			foreach (TextColor tc in colorInfo)
			{
				result += tc.Text;
			}
			return result;
		}
		#endregion
	}
}
