/*
 * Adds JOIN clause completion items to the results of the base SearchInternal.
 * GetFromListReferences resolves the FROM list's table sources into a map from each reference to
 * its database full name. It also stores the FROM list item in a field that CreateJoinClause
 * reads, so it must run first. SearchInternal matches each foreign key against those references by
 * database and, when one end of the key is a FROM table, builds a clause joining the other end.
 * CreateTextColors and JoinText turn the generated name, alias and ON keyword into coloured and
 * plain text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.UI;
using Devart.Windows.Forms.Drawing;

namespace Devart.SytaTor.ZalbeLia.Core.Search
{
	public class JoinCompletesSearchStrategy : JoinCompletesBaseSearchStrategy
	{
		/// <summary>
		/// Assigned in GetFromListReferences once an active script scope is met. CreateJoinClause
		/// reads its alias members, so it must be set before any clause is built.
		/// </summary>
		private Devart.SytaTor.DeclarationRepository.ICompositeDeclaration fromListItem;

		/// <summary>
		/// One image shared by every join item this class creates.
		/// </summary>
		private static readonly Devart.Windows.Forms.Drawing.ImageResource JoinImage = new Devart.Shell.Drawing.ImageDescriptor(3900);

		public JoinCompletesSearchStrategy(IIocContainer container, SearchStrategyParameters parameters, NameGenerator nameGenerator)
			: base(container, parameters, nameGenerator)
		{
		}

		/// <summary>
		/// count is taken before the base call, so scopes[count] is the first entry past those
		/// already present. If that entry is the initial script scope, it is replaced by the scope
		/// given here.
		/// </summary>
		protected override void PrepareScopeSearch(IList<Devart.SytaTor.IScope> scopes, Devart.SytaTor.IScope scope, IIncompletesStorage loader)
		{
			int count = scopes.Count;
			base.PrepareScopeSearch(scopes, scope, loader);
			if (scopes.Count > 0 && scopes[count] == base.initialScriptScope)
			{
				scopes[count] = scope;
			}
		}

		protected override IList<Devart.SytaTor.IDeclaration> SearchInternal(IList<Devart.SytaTor.IScope> scopes, IIncompletesStorage loader)
		{
			IList<Devart.SytaTor.IDeclaration> list = base.SearchInternal(scopes, loader);
			Dictionary<Devart.SytaTor.DeclarationRepository.IDeclarationReference, List<string>> dictionary = GetFromListReferences(scopes, loader);
			// With no resolved FROM references there are no join items, and the base results are
			// returned as they are.
			if (dictionary == null || dictionary.Count == 0)
			{
				return list;
			}
			foreach (Devart.SytaTor.IScope scope in scopes)
			{
				List<Devart.SytaTor.IDeclaration> list2 = new List<Devart.SytaTor.IDeclaration>(scope.GetDeclarations(DeclarationType.ForeignKey));
				foreach (KeyValuePair<Devart.SytaTor.DeclarationRepository.IDeclarationReference, List<string>> item in dictionary)
				{
					// A FROM reference for which IsDeclarationBeforePosition holds, not inclusive
					// (a reference that contains the place does not count), gets no suggestions.
					if (IsDeclarationBeforePosition(item.Key, base.position, inclusive: false))
					{
						continue;
					}
					Devart.SytaTor.IDeclaration referencedDeclaration = item.Key.ReferencedDeclaration;
					foreach (Devart.SytaTor.DeclarationRepository.IForeignKey item2 in list2)
					{
						// The key's database is found from its parent upward. A key and a
						// reference that both lack a database ancestor give null and still count
						// as equal.
						List<string> fullName = GetDatabaseFullName(item2);
						if (!AreNamesEqual(item.Value, fullName))
						{
							continue;
						}
						// An unresolved key is resolved only when IsForeignKeyOf ties it to the
						// FROM table. Keys still lacking columns on either side are skipped next.
						if (item2.State != ReferenceState.Resolved && IsForeignKeyOf(item2, referencedDeclaration))
						{
							Resolver.Resolve(item2, base.defaultOwners, false, loader);
						}
						if (item2.Columns.Count == 0 || item2.ReferencedColumns.Count == 0)
						{
							continue;
						}
						Devart.SytaTor.DeclarationRepository.Declaration declaration = null;
						// Example: key orders(customer_id) → customers(id) with customers in FROM.
						// The parent is orders, so the second branch joins orders with fromColumns
						// [id] and toColumns [customer_id]. With orders in FROM instead, the first
						// branch joins customers with [customer_id] and [id].
						if (item2.Parent == referencedDeclaration)
						{
							declaration = CreateJoinClause(item.Key, item2.ReferencedDeclaration, item2.Columns, item2.ReferencedColumns, loader);
						}
						else if (item2.ReferencedDeclaration == item.Key.ReferencedDeclaration)
						{
							declaration = CreateJoinClause(item.Key, item2.Parent, item2.ReferencedColumns, item2.Columns, loader);
						}
						if (declaration != null)
						{
							list.Add(declaration);
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// For the first active script scope, the FROM list item is looked up in the initial script
		/// scope, not the current one. Once it has table-source members, the map is built and the
		/// loop stops. Each member has its macros substituted and is resolved, and only resolved
		/// ones are kept. The result is null when no FROM list item is found.
		/// </summary>
		private Dictionary<Devart.SytaTor.DeclarationRepository.IDeclarationReference, List<string>> GetFromListReferences(IList<Devart.SytaTor.IScope> scopes, IIncompletesStorage loader)
		{
			Dictionary<Devart.SytaTor.DeclarationRepository.IDeclarationReference, List<string>> dictionary = null;
			using (IEnumerator<Devart.SytaTor.IScope> enumerator = scopes.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Devart.SytaTor.IScope current = enumerator.Current;
					if (!IsActiveScriptScope(current))
					{
						continue;
					}
					fromListItem = FindFromListItem(base.initialScriptScope);
					IList<Devart.SytaTor.IDeclaration> obj = ((fromListItem != null) ? ((IDeclarationCollectionView)fromListItem.Members).GetMembersOfType(Container.Resolve<IServerTypesTree>().TableSourceTypes) : null);
					if (obj != null)
					{
						dictionary = new Dictionary<Devart.SytaTor.DeclarationRepository.IDeclarationReference, List<string>>();
						using (IEnumerator<Devart.SytaTor.IDeclaration> enumerator2 = obj.GetEnumerator())
						{
							Devart.SytaTor.DeclarationRepository.IDeclarationReference declarationReference;
							while (enumerator2.MoveNext())
							{
								declarationReference = (Devart.SytaTor.DeclarationRepository.IDeclarationReference)enumerator2.Current;
								SubstituteMacroses(declarationReference);
								Resolver.Resolve(declarationReference, defaultOwners, false, loader);
								if (declarationReference.State == ReferenceState.Resolved)
								{
									dictionary.Add(declarationReference, GetDatabaseFullName(declarationReference.ReferencedDeclaration));
								}
							}
						}
						break;
					}
				}
			}
			return dictionary;
		}

		/// <summary>
		/// The walk starts at decl.Parent, so decl itself is never taken as the database. Null
		/// comes back for a null decl or when no ancestor is a database.
		/// </summary>
		private List<string> GetDatabaseFullName(Devart.SytaTor.IDeclaration decl)
		{
			if (decl == null)
			{
				return null;
			}
			Devart.SytaTor.IDeclaration declarationForCompletion;
			for (declarationForCompletion = decl.Parent; declarationForCompletion != null && declarationForCompletion.Type != DeclarationType.Database; declarationForCompletion = declarationForCompletion.Parent)
			{
			}
			if (declarationForCompletion == null)
			{
				return null;
			}
			return declarationForCompletion.GetFullName(base.Parameters.DefaultOwners);
		}

		/// <summary>
		/// Both null match. Otherwise the lists need equal length and each part equal ignoring
		/// case: ["Sales"] matches ["SALES"], but ["Sales"] does not match null.
		/// </summary>
		private bool AreNamesEqual(List<string> testList, List<string> baseList)
		{
			if (testList != null && baseList != null)
			{
				if (testList.Count != baseList.Count)
				{
					return false;
				}
				for (int num = 0; num < testList.Count; num++)
				{
					if (string.Compare(testList[num], baseList[num], StringComparison.InvariantCultureIgnoreCase) != 0)
					{
						return false;
					}
				}
				return true;
			}
			return testList == null && baseList == null;
		}

		/// <summary>
		/// True when the key's parent is decl. Otherwise the last ReferenceNames entry is compared
		/// with decl's name ignoring case, so ["dbo", "orders"] matches Orders. No names gives
		/// false.
		/// </summary>
		private bool IsForeignKeyOf(Devart.SytaTor.DeclarationRepository.IDeclarationReference foreignKey, Devart.SytaTor.IDeclaration decl)
		{
			if (foreignKey.Parent != decl)
			{
				if (foreignKey.ReferenceNames != null)
				{
					return NameConverter.Compare(new List<string>(foreignKey.ReferenceNames).Last(), decl.Name, ValidateOptions.IgnoreCase) == 0;
				}
				return false;
			}
			return true;
		}

		private Devart.SytaTor.DeclarationRepository.Declaration CreateJoinClause(Devart.SytaTor.DeclarationRepository.IDeclarationReference fromList, Devart.SytaTor.IDeclaration cloneDeclaration, IList<string> fromColumns, IList<string> toColumns, IIncompletesStorage loader)
		{
			Devart.SytaTor.IDeclaration referencedDeclaration = fromList.ReferencedDeclaration;
			if (referencedDeclaration == null || cloneDeclaration == null)
			{
				return null;
			}
			Devart.SytaTor.IDeclaration declaration = null;
			Devart.SytaTor.IDeclaration aliasDeclaration = null;
			// An existing alias is reused only if it resolves to the same table, is declared at or
			// before the FROM reference, and lies before the position.
			IList<Devart.SytaTor.IDeclaration> membersOfType = ((IDeclarationCollectionView)fromListItem.Members).GetMembersOfType(DeclarationType.Alias);
			if (membersOfType != null)
			{
				foreach (Devart.SytaTor.DeclarationRepository.IDeclarationReference item in membersOfType)
				{
					if (Resolver.Resolve(item, defaultOwners, false, loader) && item.ReferencedDeclaration == referencedDeclaration && IsDeclarationBeforePosition(item, fromList, inclusive: true) && GetRelativePos(item, base.position) < 0)
					{
						declaration = item;
						break;
					}
				}
			}
			ICompletionItem cloneDeclarationItem = (ICompletionItem)cloneDeclaration;
			GenerationSettings generationSettings = CreateGenerationSettings();
			// The generated text may be qualified. Its last split part is name, and the whole text
			// is kept so the qualifier can be coloured apart.
			string text = nameGenerator.Generate(cloneDeclarationItem, generationSettings).Text;
			string[] source = NameConverter.Split(text, dotsOnly: false);
			string name = source.Last();
			AliasGenerator aliasGenerator = nameGenerator.GetAliasGenerator();
			string aliasText = aliasGenerator.Generate(cloneDeclarationItem, generationSettings).Text;
			// An alias declaration is made only when the generator returns text. Its name drops
			// quotes, while the displayed aliasText keeps them.
			if (!string.IsNullOrEmpty(aliasText))
			{
				aliasDeclaration = new ReferenceDeclaration(cloneDeclaration, NameConverter.ClearQuotes(aliasText), DeclarationType.Alias, null, cloneDeclaration.Location, addToParent: true);
			}
			List<TextColor> textColors = CreateTextColors(name, text, aliasGenerator.GenerateAsClause, aliasText);
			// Each side of the condition gets an alias or null together with its table. A new
			// alias belongs to the joined table, and a found one belongs to the FROM table.
			GenerateCondition(textColors, GetDeclaration(declaration, referencedDeclaration), GetDeclaration(aliasDeclaration, cloneDeclaration), fromColumns, toColumns);
			// The display text is all coloured parts joined, and the name array holds only
			// cloneDeclaration's name.
			return new ClauseCompleteItem(JoinText(textColors), new string[] { cloneDeclaration.Name }, textColors, DeclarationType.JoinClause, JoinImage);
		}

		/// <summary>
		/// Colours come from the Text font options. The prefix is subDecl with decl's length cut
		/// from its end, so decl must be no longer than subDecl. For example, "dbo.Orders" and
		/// "Orders" give "dbo." as the operator-coloured part.
		/// </summary>
		private List<TextColor> CreateTextColors(string decl, string subDecl, bool withAs, string alias)
		{
			SortedList<string, ColoredElement> sortedList = (SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions");
			Color identifierColor = ((TextElement)sortedList["Identifier"]).ForeColor;
			Color keywordColor = ((TextElement)sortedList["Keyword"]).ForeColor;
			Color operatorColor = ((TextElement)sortedList["Operator"]).ForeColor;
			List<TextColor> list = new List<TextColor>();
			string text = subDecl.Substring(0, subDecl.Length - decl.Length);
			list.Add(new TextColor(text, operatorColor));
			list.Add(new TextColor(decl, identifierColor));
			if (!string.IsNullOrEmpty(alias))
			{
				// AS is written only when an alias exists and withAs is set.
				if (withAs)
				{
					list.Add(new TextColor(nameGenerator.GenerateKeyword(" AS"), keywordColor));
				}
				list.Add(new TextColor(" " + alias, identifierColor));
			}
			// ON always closes the list; with alias o and withAs set, the parts read dbo., Orders,
			// AS, o, ON.
			list.Add(new TextColor(nameGenerator.GenerateKeyword(" ON "), keywordColor));
			return list;
		}

		private string JoinText(List<TextColor> textColors)
		{
			string text = string.Empty;
			foreach (TextColor textColor in textColors)
			{
				text += textColor.Text;
			}
			return text;
		}
	}
}
