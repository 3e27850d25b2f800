/*
 * Turns the entered search name into a tree of search nodes by matching each name part against the
 * server types tree. BuildSearchTree fills a BuilderContext, splits the criteria into NameParts
 * and builds the root node. It then walks the types tree recursively, consuming one name part per
 * level and inserting implicit default-owner folders at the first level. For local member owners,
 * each owner's declaration chain is merged with the entered name into one or more expanded name
 * lists, and each list is walked again from the types root into the same root node. A branch is
 * attached to its parent only if its subtree reports a result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.Core.Search
{
	public class SearchTreeBuilder
	{
		#region Methods

		public SearchTreeBuilder(Devart.Shell.IIocContainer container)
		{
			// The types tree is resolved once and shared by every build run on this instance.
			this.TypesTree = container.Resolve<Devart.SytaTor.ZalbeLia.IServerTypesTree>();
		}

		/// <summary>
		/// Добавляет в список элемент имени, полученный из критерия поиска
		/// </summary>
		/// <param name="list">Уже добавленные элементы имени</param>
		/// <param name="part">Элемент имени, который требуется добавить</param>
		/// <param name="allowedOwnersTypes">Допустимые типы владельцев</param>
		protected virtual void AppendNamePart(System.Collections.Generic.List<NamePart> list, CriteriaInfo part, DbObjectType allowedOwnersTypes)
		{
			// A part with no arguments that is not the call operator is a plain name segment; an
			// empty text marks an implicit default owner.
			if (part.Arguments == null && FunctionCallOperatorToken.OperatorText != part.Text)
				list.Add(new NamePart { Text = part.Text, AllowedTypes = allowedOwnersTypes, IsDefaultOwner = string.IsNullOrEmpty(part.Text), MemberModifier = part.Access });
			else if (list.Count == 0)
				list.Add(new NamePart { IsFunction = true, AllowedTypes = allowedOwnersTypes, MemberModifier = part.Access });
			else
				list[list.Count - 1].IsFunction = true;
		}

		/// <summary>
		/// Строит список элементов имени из введённых критериев поиска
		/// </summary>
		/// <param name="nameParts">Введённые критерии поиска</param>
		/// <param name="allowedOwnersTypes">Допустимые типы владельцев</param>
		/// <param name="allowedResultTypes">Допустимые типы последнего элемента имени</param>
		/// <param name="extractMembers">Признак построения для членов объекта</param>
		private System.Collections.Generic.List<NamePart> BuildNamePart(System.Collections.Generic.List<CriteriaInfo> nameParts, DbObjectType allowedOwnersTypes, DbObjectType allowedResultTypes, bool extractMembers)
		{
			var parts = new System.Collections.Generic.List<NamePart>(nameParts.Count);

			for (int i = 0; i < nameParts.Count; i++)
				this.AppendNamePart(parts, nameParts[i], allowedOwnersTypes);

			// Only the final part triggers the action. When not building for members, it is also
			// restricted to the allowed result types, while earlier parts keep the owner types.
			if (parts.Count > 0)
			{
				var lastPart = parts[parts.Count - 1];
				lastPart.PerformAction = true;
				if (!extractMembers)
					lastPart.AllowedTypes = allowedResultTypes;
			}
			return parts;
		}

		private System.Collections.Generic.List<NamePart> BuildNameParts(IDeclaration declaration, IDefaultNameMap defaultNameMap)
		{
			var declarationExpanded = new System.Collections.Generic.List<NamePart>(8);
			// Walks up the Parent chain, inserting at the front, so the list ends up ordered from
			// the outermost declaration to the innermost.
			while (declaration != null && declaration.Name != null && !declaration.IsFLI())
			{
				// Such declarations are replaced by the current default owner for their type, or
				// dropped when the map has none.
				if (declaration.IsUnreal())
				{
					string currentOwner = defaultNameMap != null ? defaultNameMap.GetCurrentOwner(declaration.Type) : null;
					if (currentOwner != null)
						declarationExpanded.Insert(0, new NamePart
						{
							Text = currentOwner,
							AllowedTypes = (DbObjectType)declaration.Type
						});
				}
				else
				{
					declarationExpanded.Insert(0, new NamePart
					{
						Text = declaration.Name,
						AllowedTypes = (DbObjectType)declaration.Type,
						IsDefaultOwner = defaultNameMap != null && defaultNameMap.IsDefaultOwner(declaration.Type, declaration.Name)
					});
				}

				declaration = declaration.Parent;
			}
			return declarationExpanded;
		}

		protected virtual bool IsTypedObject(DbObjectType type)
		{
			return (type & DeclarationType.TypedItems) != DbObjectType.Unknown;
		}

		#endregion Methods

		#region Properties

		protected Devart.SytaTor.ZalbeLia.IServerTypesTree TypesTree { get; private set; }

		#endregion Properties

		#region Methods

		/// <summary>
		/// Starts from the allowed local owner types and changes them only when they include table
		/// sources. In that case it adds the types of local owners that are table source
		/// references, then removes synonyms, parameters and variables.
		/// </summary>
		protected virtual DbObjectType GetOwnersFilter(SearchStrategyParameters parameters, System.Collections.Generic.IList<IDeclaration> localMemberOwners)
		{
			DbObjectType localOwnersTypes = DbObjectType.FromBits(parameters.AllowedLocalOwnersTypes);
			if (localOwnersTypes != DbObjectType.Unknown && (localOwnersTypes & DeclarationType.TableSource) != DbObjectType.Unknown)
			{
				if (localMemberOwners != null)
				{
					foreach (IDeclaration localOwner in localMemberOwners)
					{
						DbObjectType localObjType = (DbObjectType)localOwner.Type;
						if ((localObjType & DeclarationType.TableSourceReferences) != DbObjectType.Unknown)
							localOwnersTypes = localOwnersTypes | localObjType;
					}
				}
				localOwnersTypes = localOwnersTypes & ~DeclarationType.Synonym;
				localOwnersTypes = localOwnersTypes & ~(DbObjectType.Parameter | DbObjectType.Variable);
			}

			return localOwnersTypes;
		}

		private SearchTreeNode BuildRootNode(BuilderContext context)
		{
			DbObjectType ownersResultTypes = context.TypesTree.Root.ChildrenMask & context.AllowedResultTypes;
			// The root itself is an action point only when nothing was typed and the root has
			// children of an allowed result type.
			bool isRootVisible = context.InputName.Count == 0 && ownersResultTypes != DbObjectType.Unknown;
			return this.CreateSearchNode(null, context.TypesTree.Root.Type, false, false, isRootVisible, false, ownersResultTypes);
		}

		public SearchTreeNode BuildSearchTree(SearchStrategyParameters parameters, System.Collections.Generic.IList<IDeclaration> localMemberOwners, bool buildForMembers)
		{
			BuilderContext context = new BuilderContext
			{
				SearchParameters = parameters,
				LocalOwners = localMemberOwners,
				BuildForMembers = buildForMembers,
				TypesTree = this.TypesTree,
				AllowedOwnersTypes = DbObjectType.FromBits(parameters.AllowedOwnersTypes),
				AllowedResultTypes = DbObjectType.FromBits(parameters.AllowedResultTypes),
			};

			var extractMembers = localMemberOwners != null && localMemberOwners.Count > 0;
			// With local owners, or when the code context requests local owners only, types coming
			// from local owners are removed from the global filters, so the main walk does not
			// produce them; the per-owner walks below supply them instead.
			if (extractMembers || (parameters.CodeContext?.GetProperty<bool>("AllowLocalOwnersOnly") ?? false))
			{
				DbObjectType localOwnersFilter = this.GetOwnersFilter(parameters, localMemberOwners);
				if (localOwnersFilter != DbObjectType.Unknown)
				{
					context.AllowedResultTypes &= ~localOwnersFilter;
					context.AllowedOwnersTypes &= ~localOwnersFilter;
				}
			}

			// The name parts are built from the already reduced filters.
			context.InputName = this.BuildNamePart(parameters.EnteredName, context.AllowedOwnersTypes, context.AllowedResultTypes, buildForMembers);

			SearchTreeNode rootNode = this.BuildRootNode(context);

			this.BuildSearchSubTree(context, rootNode, context.TypesTree.Root, 0);

			// Each accepted local owner contributes its own subtrees into the same root. These use
			// the parameters' unreduced filters, because the owner-derived types are needed there.
			if (extractMembers)
				foreach (IDeclaration localOwner in localMemberOwners)
				{
					// An owner is accepted if its type is an allowed owner type, if no local owner
					// types are allowed at all, or if its type is one of them.
					if (parameters.AllowedOwnersTypes.Contains(localOwner.Type) || parameters.AllowedLocalOwnersTypes == DeclarationType.None
						|| parameters.AllowedLocalOwnersTypes.Contains(localOwner.Type))
					{
						var ownerNameParts = this.BuildNameParts(localOwner, context.InputName, parameters.DefaultOwners);
						foreach (var nameParts in ownerNameParts)
							this.BuildDeclarationSearchSubTree(context, rootNode, nameParts, parameters.AllowedOwnersTypes, parameters.AllowedResultTypes);
					}
				}

			return rootNode;
		}

		/// <summary>
		/// Advances i from startIndex in the first list and k from zero in the second while the
		/// texts match, ignoring case. An empty text in the second list is resolved to the current
		/// default owner for the first list's part type. The result is the pair of first unmatched
		/// positions.
		/// </summary>
		private System.Tuple<int, int> CompareDeclarationNameParts(List<NamePart> searchNameParts, int startIndex, List<NamePart> previousDeclarationNameParts, IDefaultNameMap defaultNameMap)
		{
			int i = startIndex, k = 0;

			for (; i < searchNameParts.Count && k < previousDeclarationNameParts.Count; i++, k++)
			{
				NamePart searchNamePart = searchNameParts[i];
				string ownerName = previousDeclarationNameParts[k].Text;
				if (string.IsNullOrEmpty(ownerName))
					ownerName = defaultNameMap.GetCurrentOwner(searchNamePart.AllowedTypes);

				if (!string.Equals(searchNamePart.Text, ownerName, StringComparison.OrdinalIgnoreCase))
					break;
			}

			return new System.Tuple<int, int>(i, k);
		}

		private System.Collections.Generic.List<NamePart> CreateExpandedNameParts(List<NamePart> declarationNameParts, List<NamePart> searchNameParts, int searchNamePartsStartIndex, OwnerAccessKind localOwnerAccess)
		{
			// A new list holding the same NamePart objects, so appending here does not change the
			// caller's declaration list.
			var expandedNameParts = new System.Collections.Generic.List<NamePart>(declarationNameParts);

			// A remaining tail of the entered name is appended after the declaration parts.
			if (searchNamePartsStartIndex >= 0 && searchNamePartsStartIndex < searchNameParts.Count)
			{
				expandedNameParts.AddRange(searchNameParts.GetRange(searchNamePartsStartIndex, searchNameParts.Count - searchNamePartsStartIndex));
			}
			else
			{
				// With no tail left, the last part is replaced by a new object rather than
				// modified, because the declaration's parts are shared by every expansion built
				// from it.
				int lastIndex = expandedNameParts.Count - 1;
				NamePart lastPart = expandedNameParts[lastIndex];
				expandedNameParts[lastIndex] = new NamePart
				{
					AllowedTypes = lastPart.AllowedTypes,
					IsFunction = lastPart.IsFunction,
					Text = lastPart.Text,
					PerformAction = true,
					LocalOwnerAccess = localOwnerAccess
				};
			}

			return expandedNameParts;
		}

		private System.Collections.Generic.List<System.Collections.Generic.List<NamePart>> BuildNameParts(IDeclaration declaration, List<NamePart> searchNameParts, IDefaultNameMap defaultNameMap)
		{
			var declarationNameParts = this.BuildNameParts(declaration, defaultNameMap);
			var parts = new System.Collections.Generic.List<System.Collections.Generic.List<NamePart>>();
			// Each start index lets leading default-owner parts be skipped before matching.
			// Example: declaration [dbo, T] where dbo is a default owner and input [T, c]. Start 0
			// fails at once; start 1 matches T and yields (2, 1), giving [dbo, T, c].
			for (int declarationNamePartStartIndex = 0; declarationNamePartStartIndex < declarationNameParts.Count; declarationNamePartStartIndex++)
			{
				// The declaration parts are passed as the first list and the entered parts as the
				// second, so Item1 indexes the declaration and Item2 the input.
				Tuple<int, int> namePartsComparisonResult = this.CompareDeclarationNameParts(declarationNameParts, declarationNamePartStartIndex, searchNameParts, defaultNameMap);
				int lastMatchedDeclarationNamePartIndex = namePartsComparisonResult.Item1;
				int lastMatchedSearchNamePartIndex = namePartsComparisonResult.Item2;

				// The whole declaration matched, so any rest of the input names its members.
				if (lastMatchedDeclarationNamePartIndex == declarationNameParts.Count)
					parts.Add(this.CreateExpandedNameParts(declarationNameParts, searchNameParts, lastMatchedSearchNamePartIndex, OwnerAccessKind.Members));
				else if (lastMatchedDeclarationNamePartIndex == declarationNameParts.Count - 1 && lastMatchedSearchNamePartIndex == searchNameParts.Count)
					parts.Add(this.CreateExpandedNameParts(declarationNameParts, searchNameParts, lastMatchedSearchNamePartIndex, searchNameParts.Count == 0 ? OwnerAccessKind.Both : OwnerAccessKind.Object));

				// Stops at the first part that is not a default owner, because only those may be
				// skipped.
				if (!declarationNameParts[declarationNamePartStartIndex].IsDefaultOwner)
					break;
			}

			if (searchNameParts.Count > 0)
			{
				// Unless the input already names a default owner, the input is also tried as
				// members beneath the full declaration, without any prefix match.
				if (!searchNameParts.Exists(x => x.IsDefaultOwner))
					parts.Add(this.CreateExpandedNameParts(declarationNameParts, searchNameParts, 0, OwnerAccessKind.Members));
			}
			else if (parts.Count == 0 && declarationNameParts.Count > 0)
				parts.Add(this.CreateExpandedNameParts(declarationNameParts, searchNameParts, 0, OwnerAccessKind.Both));

			return parts;
		}

		/// <summary>
		/// Runs a separate walk over the same parameters but with the expanded name and the given
		/// filters, adding its results under the given parent.
		/// </summary>
		private bool BuildDeclarationSearchSubTree(BuilderContext context, SearchTreeNode parentSearchNode, List<NamePart> searchNameParts, BitSet allowedOwnersTypes, BitSet allowedResultTypes)
		{
			BuilderContext declarationContext = new BuilderContext
			{
				SearchParameters = context.SearchParameters,
				LocalOwners = context.LocalOwners,
				BuildForMembers = context.BuildForMembers,
				InputName = searchNameParts,
				TypesTree = context.TypesTree,
				AllowedOwnersTypes = DbObjectType.FromBits(allowedOwnersTypes),
				AllowedResultTypes = DbObjectType.FromBits(allowedResultTypes),
			};

			return this.BuildSearchSubTree(declarationContext, parentSearchNode, declarationContext.TypesTree.Root, 0);
		}

		private bool BuildSearchSubTree(BuilderContext context, SearchTreeNode searchNode, TypesTreeNode childTypeNode, int nameIndex)
		{
			var result = false;
			var inputName = context.InputName;
			// While name parts remain, each child type accepted by the current part may carry that
			// name. Once all parts are consumed, the level succeeds through default folders when
			// no input was entered, or through VerifyInputName otherwise.
			if (nameIndex < inputName.Count)
			{
				var namePart = inputName[nameIndex];
				var defaultOwners = context.SearchParameters.DefaultOwners;
				foreach (var typesChild in childTypeNode.Where(child => (child.Type & namePart.AllowedTypes) != DbObjectType.Unknown))
				{
					// An empty part takes the current default owner of that child type; if there
					// is none, the child is skipped for this part.
					var existsOwnerName = string.IsNullOrEmpty(namePart.Text) ? defaultOwners.GetCurrentOwner(typesChild.Type) : namePart.Text;
					var isNameExists = !string.IsNullOrEmpty(existsOwnerName);
					if (!namePart.IsFunction && isNameExists)
					{
						// Member result types are attached only when the part asks for members.
						// Parts built from plain input do ask, because LocalOwnerAccess defaults
						// to Members.
						var childResultTypes = namePart.NeedMembers ? typesChild.ChildrenMask & context.AllowedResultTypes : DbObjectType.Unknown;
						var childSearchNode = this.CreateSearchNode(isNameExists ? existsOwnerName : namePart.Text, typesChild.Type, namePart.IsFunction, false, namePart.PerformAction, namePart.IsLocalOwner, childResultTypes);
						childSearchNode.ScopeTypeFilter = namePart.MemberModifier.HasFlag(MemberModifier.Static) ? ScriptScopeType.Static : ScriptScopeType.Instance;
						result |= this.BuildSearchSubTree(context, searchNode, childSearchNode, typesChild, nameIndex + 1);
					}
					// Typed objects are also expanded through every data type node, which is
					// flagged as type members. This happens even for function parts.
					if (isNameExists && this.IsTypedObject(typesChild.Type))
						foreach (var dataTypeNode in context.TypesTree.DataTypes)
						{
							var childResultTypes = namePart.NeedMembers ? dataTypeNode.ChildrenMask & context.AllowedResultTypes : DbObjectType.Unknown;
							var childSearchNode = this.CreateSearchNode(isNameExists ? existsOwnerName : namePart.Text, typesChild.Type, namePart.IsFunction, true, namePart.PerformAction, namePart.IsLocalOwner, childResultTypes);
							childSearchNode.ScopeTypeFilter = namePart.MemberModifier.HasFlag(MemberModifier.Static) ? ScriptScopeType.Static : ScriptScopeType.Instance;
							result |= this.BuildSearchSubTree(context, searchNode, childSearchNode, dataTypeNode, nameIndex + 1);
						}
				}

				// Default owner folders are added next to the matched names; CreateDefaultFolders
				// adds them only at the first name index.
				result |= this.CreateDefaultFolders(context, searchNode, childTypeNode, nameIndex);
			}
			else
				result = inputName.Count == 0 ? this.CreateDefaultFolders(context, searchNode, childTypeNode, nameIndex) : this.VerifyInputName(context, searchNode, childTypeNode, nameIndex);

			return result;
		}

		protected virtual SearchTreeNode CreateSearchNode(string name, DbObjectType types, bool isFunction, bool isTypeMembers, bool performAction, bool isLocalOwner, DbObjectType memberTypes, bool isAnyObjectOfType = false)
		{
			return new SearchTreeNode(name, types, isFunction, isTypeMembers, performAction, isLocalOwner, memberTypes, isAnyObjectOfType);
		}

		private bool CreateDefaultFolders(BuilderContext context, SearchTreeNode parentSearchNode, TypesTreeNode childTypeNode, int nameIndex)
		{
			bool result = false;
			if (nameIndex == 0)
			{
				var defaultNameMap = context.SearchParameters.DefaultOwners;
				// At the first level, each allowed owner type with a current default owner becomes
				// an implicit folder. The input is then walked again beneath it, starting from the
				// same index.
				foreach (var child in childTypeNode.Where(child => (child.Type & context.AllowedOwnersTypes) != DbObjectType.Unknown))
				{
					var existsOwnerName = defaultNameMap.GetCurrentOwner(child.Type);
					if (existsOwnerName != null)
						result |= this.BuildDefaultOwnerSearchSubTree(existsOwnerName, context, parentSearchNode, child, nameIndex);
				}
			}

			// A node that is itself an action point counts as a result even without children, so
			// it is kept.
			return result || parentSearchNode.PerformAction;
		}

		protected virtual bool VerifyInputName(BuilderContext context, SearchTreeNode parentSearchNode, TypesTreeNode typesNode, int nameIndex)
		{
			return nameIndex == context.InputName.Count;
		}

		protected virtual bool BuildDefaultOwnerSearchSubTree(string defaultOwnerName, BuilderContext context, SearchTreeNode parentSearchNode, TypesTreeNode defaultOwnerNode, int nameIndex)
		{
			var childResultTypes = defaultOwnerNode.ChildrenMask & context.AllowedResultTypes;
			// The folder is an action point only when nothing was typed and it has children of an
			// allowed result type.
			bool isNameEmpty = context.InputName.Count == 0 && childResultTypes != DbObjectType.Unknown;
			var childSearchNode = this.CreateSearchNode(defaultOwnerName, defaultOwnerNode.Type, false, false, isNameEmpty, false, childResultTypes);
			// The name index is passed on unchanged, because an implicit owner consumes no entered
			// part.
			return this.BuildSearchSubTree(context, parentSearchNode, childSearchNode, defaultOwnerNode, nameIndex);
		}
		/// <summary>
		/// Builds the child's subtree first and attaches the child only when that subtree reports a
		/// result, which prunes dead branches.
		/// </summary>
		protected bool BuildSearchSubTree(BuilderContext context, SearchTreeNode parentSearchNode, SearchTreeNode childSearchNode, TypesTreeNode childTypesNode, int nameIndex)
		{
			bool result = this.BuildSearchSubTree(context, childSearchNode, childTypesNode, nameIndex);
			if (result)
				parentSearchNode.Add(childSearchNode);
			return result;
		}
		/// <summary>
		/// One segment of a name, either entered or derived from a declaration, together with the
		/// type filter and action flags used while walking the types tree.
		/// </summary>
		protected class NamePart
		{
			public string Text
			{
				get { return this.text; }
				set { this.text = value; }
			}
			private string text;

			public bool IsFunction
			{
				get { return this.isFunction; }
				set { this.isFunction = value; }
			}
			private bool isFunction;

			public bool IsDefaultOwner
			{
				get { return this.isDefaultOwner; }
				set { this.isDefaultOwner = value; }
			}
			private bool isDefaultOwner;

			public MemberModifier MemberModifier
			{
				get { return this.memberModifier; }
				set { this.memberModifier = value; }
			}
			MemberModifier memberModifier;

			public OwnerAccessKind LocalOwnerAccess
			{
				get { return this.localOwnerAccess; }
				set { this.localOwnerAccess = value; }
			}
			private OwnerAccessKind localOwnerAccess;

			public bool PerformAction
			{
				get { return this.performAction; }
				set { this.performAction = value; }
			}
			private bool performAction;

			public DbObjectType AllowedTypes
			{
				get { return this.allowedTypes; }
				set { this.allowedTypes = value; }
			}
			private DbObjectType allowedTypes;

			public bool IsLocalOwner
			{
				// Both flags derive from LocalOwnerAccess; Both sets both of them, and the default
				// Members sets only NeedMembers.
				get { return this.LocalOwnerAccess == OwnerAccessKind.Object || this.LocalOwnerAccess == OwnerAccessKind.Both; } 
			}

			public bool NeedMembers
			{
				get { return this.LocalOwnerAccess == OwnerAccessKind.Members || this.LocalOwnerAccess == OwnerAccessKind.Both; } 
			}
		}

		protected enum OwnerAccessKind
		{
			Members,
			Object,
			Both,
		}
		/// <summary>
		/// Per-walk state; a new instance is created for the main walk and for each expanded
		/// declaration name.
		/// </summary>
		protected class BuilderContext
		{
			public SearchStrategyParameters SearchParameters
			{
				get { return this.searchParameters; }
				set { this.searchParameters = value; }
			}
			private SearchStrategyParameters searchParameters;

			public System.Collections.Generic.IList<IDeclaration> LocalOwners
			{
				get { return this.localOwners; }
				set { this.localOwners = value; }
			}
			private System.Collections.Generic.IList<IDeclaration> localOwners;

			public bool BuildForMembers
			{
				get { return this.buildForMembers; }
				set { this.buildForMembers = value; }
			}
			private bool buildForMembers;

			public System.Collections.Generic.List<NamePart> InputName
			{
				get { return this.inputName; }
				set { this.inputName = value; }
			}
			private System.Collections.Generic.List<NamePart> inputName;

			public Devart.SytaTor.ZalbeLia.IServerTypesTree TypesTree
			{
				get { return this.typesTree; }
				set { this.typesTree = value; }
			}
			private Devart.SytaTor.ZalbeLia.IServerTypesTree typesTree;

			public DbObjectType AllowedResultTypes
			{
				get { return this.allowedResultTypes; }
				set { this.allowedResultTypes = value; }
			}
			private DbObjectType allowedResultTypes;

			public DbObjectType AllowedOwnersTypes
			{
				get { return this.allowedOwnersTypes; }
				set { this.allowedOwnersTypes = value; }
			}
			private DbObjectType allowedOwnersTypes;
		}
		#endregion Methods
	}
}
