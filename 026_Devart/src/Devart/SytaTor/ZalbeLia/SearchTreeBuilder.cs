using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;

#pragma warning disable 649

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Provides functionality for filling <see cref="SearchTreeNode"/> structure.
	/// </summary>
	public abstract class SearchTreeBuilder {
		#region internal types

		/// <summary>
		/// Represents what local owners of type TableSource should be considered for member lookup.
		/// </summary>
		protected enum OwnerAccessKind {
			/// <summary>
			/// Means what only members of the owner (such as columns of a table) should be considered for name resolution.
			/// </summary>
			Members,
			/// <summary>
			/// Means what only the object should be considered for name resolution.
			/// </summary>
			Object,
			/// <summary>
			/// Means that both object and its members should be considered for name resolution.
			/// </summary>
			Both
		}

		/// <summary>
		/// Represents a single part of user entered name - prefix, suffix or name prompted by intellisense.
		/// </summary>
		protected class NamePart {
			/// <summary>
			/// Part of a name entered by user.
			/// </summary>
			public string Text;

			/// <summary>
			/// True if this part is followed by a parenthesis.
			/// </summary>
			public bool IsFunction;

			/// <summary>
			/// True if this part corresponds to a default owner for the entity type that the part itself determines (e.g. 'sys' sequence of 'sys.tables').
			/// </summary>
			public bool IsDefaultOwner;

			/// <summary>
			/// Entities are searched for the object modifined by this modifier with respect to this part of the name.
			/// </summary>
			public MemberModifier MemberModifier;

			/// <summary>
			/// Determines what local owners should be considered for search (e.g. only members of a table or local owner itself).
			/// </summary>
			public OwnerAccessKind LocalOwnerAccess;

			/// <summary>
			/// True if a command should be executed if user accepts this part of name (must be true only for last item of input name).
			/// </summary>
			public bool PerformAction;

			/// <summary>
			/// Flags of types of the object determined by the name.
			/// </summary>
			public DbObjectType AllowedTypes;

			/// <summary>
			/// True if the object determined by this part of a name is local (determined by ObjectAccessKind).
			/// </summary>
			public bool IsLocalOwner {
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return LocalOwnerAccess == OwnerAccessKind.Object || LocalOwnerAccess == OwnerAccessKind.Both; }
			}

			/// <summary>
			/// True if this part of a name should be expanded as a named container (table, view etc.).
			/// </summary>
			public bool NeedMembers {
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return LocalOwnerAccess == OwnerAccessKind.Members || LocalOwnerAccess == OwnerAccessKind.Both; }
			}
		}

		/// <summary>
		/// Provides data for current recursive search iteration.
		/// </summary>
		protected class BuilderContext {
			/// <summary>
			/// Set of all input parameter used in current search iteration.
			/// </summary>
			public SearchStrategyParameters SearchParameters;
			
			/// <summary>
			/// List of parts of a user entered name.
			/// </summary>
			public List<NamePart> InputName;

			/// <summary>
			/// Set of types and virtual types known for the server.
			/// </summary>
			public IServerTypesTree TypesTree;

			/// <summary>
			/// Flags of types of objects that are considered for search.
			/// </summary>
			public DbObjectType AllowedResultTypes;

			/// <summary>
			/// Flags of types of owners that are considered for search.
			/// </summary>
			public DbObjectType AllowedOwnersTypes;

			/// <summary>
			/// List of local owners that local FLI member prefixes should be searched among.
			/// </summary>
			public IList<IDeclaration> LocalOwners;

			/// <summary>
			/// True if this is a search strategy to support intellisense that is shown when user types '.' after valid member prefix.
			/// </summary>
			public bool BuildForMembers;
		}
		#endregion internal types

		#region Client implementation

		/// <summary>
		/// Gets a structure representing types of objects and their hierarchy dependencies.
		/// </summary>
		/// <returns>Returns full types tree for the server.</returns>
		protected abstract IServerTypesTree GetTypesTree();

		/// <summary>
		/// Appends <see cref="NamePart"/> to a collection of name parts.
		/// </summary>
		/// <param name="list">List to which name part should be added.</param>
		/// <param name="part">CriteriaInfo structure that represents a single name part that should be added.</param>
		/// <param name="allowedOwnersTypes">Flags of types of owners that are considered for search.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void AppendNamePart(List<NamePart> list, CriteriaInfo part, DbObjectType allowedOwnersTypes) {
			// A function-call operator part does not become its own name part; it marks the
			// preceding part as a function instead.
			if (!FunctionCallOperatorToken.Equal(part.Text)) {
				// An empty text marks the part as a default owner, which later lookups fill in
				// from the default owners map for the matched type.
				list.Add(new NamePart { Text = part.Text, AllowedTypes = allowedOwnersTypes, IsDefaultOwner = string.IsNullOrEmpty(part.Text), MemberModifier = part.Access });
			} else {
				// With nothing entered before the parenthesis, a text-less part is created so the
				// call still has a part to belong to.
				if (list.Count == 0) {
					list.Add(new NamePart { IsFunction = true, AllowedTypes = allowedOwnersTypes, MemberModifier = part.Access });
				} else {
					list[list.Count - 1].IsFunction = true;
				}
			}
		}
		#endregion Client implementation

		#region Build methods

		/// <summary>
		/// Converts user-entered name to a list of <see cref="NamePart"/> structures.
		/// </summary>
		/// <param name="enteredName">List of parsed parts of the entered name.</param>
		/// <param name="allowedOwnersTypes">Flags of types of owners that are considered for search.</param>
		/// <param name="allowedResultTypes">Flags of types of objects that are considered for search.</param>
		/// <param name="buildForMembers">True if this is a search strategy to support intellisense that is shown when user types '.' after valid member prefix.</param>
		/// <returns>List of <see cref="NamePart"/> structures.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		List<NamePart> MakeNameParts(List<CriteriaInfo> enteredName, DbObjectType allowedOwnersTypes, DbObjectType allowedResultTypes, bool buildForMembers) {
			List<NamePart> result = new List<NamePart>(enteredName.Count);
			for (int i = 0; i < enteredName.Count; i++) {
				AppendNamePart(result, enteredName[i], allowedOwnersTypes);
			}

			// allow only query to perform the command
			if (result.Count > 0) {
				// Only the last part gets PerformAction and, unless building for members, the
				// result type mask; earlier parts keep the owner mask because they can only name
				// owners.
				NamePart namePart = result[result.Count - 1];
				namePart.PerformAction = true;
				if (!buildForMembers) {
					namePart.AllowedTypes = allowedResultTypes;
				}
			}
			return result;
		}

		/// <summary>
		/// Makes a list of local owner name parts starting from the first found default owner.
		/// </summary>
		/// <param name="localOwner">One of the local owners.</param>
		/// <param name="defaultOwners">Map between entity types and default owners for them.</param>
		/// <returns>List of name parts of productive local owner name.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		List<NamePart> MakeLocalFullName(IDeclaration localOwner, IDefaultNameMap defaultOwners) {
			List<NamePart> result = new List<NamePart>();
			// The walk climbs parents and inserts at index 0, so the list runs from outermost
			// owner to the local owner itself; it stops at a null name or an FLI declaration.
			for (IDeclaration decl = localOwner; decl != null && decl.Name != null && !decl.IsFLI(); decl = decl.Parent) {
				// An unreal declaration contributes a part only when a default name is known for
				// its type; otherwise it is skipped and the name gets shorter.
				if (decl.IsUnreal()) {
					string defaultName;
					if (defaultOwners != null && defaultOwners.TryGetValue(decl.Type, out defaultName)) {
						result.Insert(0, new NamePart { Text = defaultName, AllowedTypes = (DbObjectType)(decl.Type) });
					}
				} else {
					string defaultName;
					// A real part is a default owner only when its name equals, ignoring case, the
					// default name for its type.
					bool isDefaultOwner = defaultOwners != null && defaultOwners.TryGetValue(decl.Type, out defaultName) && string.Equals(defaultName, decl.Name, StringComparison.OrdinalIgnoreCase);
					result.Insert(0, new NamePart {
						Text = decl.Name,
						AllowedTypes = (DbObjectType)(decl.Type),
						IsDefaultOwner = isDefaultOwner
					});
				}
			}
			return result;
		}

		/// <summary>
		/// Determines if the object is of record type, either real or virtual (used by scripts).
		/// </summary>
		/// <param name="type">An object type (or virtual type) to be checked.</param>
		/// <returns>True if the object has record type.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual bool IsTypedObject(DbObjectType type) {
			// Any overlap with the TypedItems flags counts, so a combined mask with one typed flag
			// returns true.
			return (type & DbObjectType.TypedItems) != DbObjectType.Unknown;
		}

		/// <summary>
		/// Gets a mask of object types that should be filtered away when searching among local owners.
		/// </summary>
		/// <param name="codeContext">Context of the code of script.</param>
		/// <param name="localMemberOwners">List of local owners.</param>
		/// <returns>Types of owners that should be filtered.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual DbObjectType GetOwnersFilter(ICodeContext codeContext, IList<IDeclaration> localMemberOwners) {
			DbObjectType localOwnersFilter = codeContext != null ? (DbObjectType)codeContext.LocalOwnersFilter : DbObjectType.Unknown;

			// The filter is widened only when the code context already filters table sources;
			// otherwise it is returned as given, Unknown when there is no context.
			if (localOwnersFilter != DbObjectType.Unknown && (localOwnersFilter & DbObjectType.TableSource) != DbObjectType.Unknown) {
				foreach (IDeclaration localOwner in localMemberOwners) {
					DbObjectType type = (DbObjectType)localOwner.Type;
					if ((type & DbObjectType.TableSourceReferences) != DbObjectType.Unknown) {
						// Each local owner whose type is a table source reference is added to the
						// filter so it is not offered again as a result or owner.
						localOwnersFilter |= type;
					}
				}

				// Allow to show your own alias.
				localOwnersFilter &= ~DbObjectType.Synonym;
				// Parameters and variables are taken back out of the filter so they remain
				// searchable alongside table sources.
				localOwnersFilter &= ~(DbObjectType.Parameter | DbObjectType.Variable);
			}
			return localOwnersFilter;
		}

		/// <summary>
		/// Builds the root of search strategy.
		/// </summary>
		/// <param name="context">Context of current iteration of search strategy.</param>
		/// <returns>Root node of search strategy.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		SearchTreeNode BuildSearchRoot(BuilderContext context) {
			DbObjectType availableChildrenMask = context.TypesTree.Root.ChildrenMask & context.AllowedResultTypes;
			// The root performs an action only for an empty name with at least one allowed child
			// type.
			bool performAction = context.InputName.Count == 0 && availableChildrenMask != DbObjectType.Unknown;	// when suggestion is build for command text, address bar of file owner should perform action (display file content)
			return new SearchTreeNode(null, context.TypesTree.Root.Type, false, false, performAction, false, availableChildrenMask);
		}

		/// <summary>
		/// Builds search tree of type <see cref="SearchTreeNode"/> based on specified list of input parameters and local owners.
		/// </summary>
		/// <param name="parameters">Set of all input parameter used for building a search tree.</param>
		/// <param name="localMemberOwners"></param>
		/// <param name="buildForMembers">True if this is a search strategy to support intellisense that is shown when user types '.' after valid member prefix.</param>
		/// <returns>Tree of type <see cref="SearchTreeNode" /></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SearchTreeNode BuildSearchTree(SearchStrategyParameters parameters, IList<IDeclaration> localMemberOwners, bool buildForMembers) {
			BuilderContext context = new BuilderContext();
			context.SearchParameters = parameters;
			context.LocalOwners = localMemberOwners;
			context.BuildForMembers = buildForMembers;

			context.TypesTree = GetTypesTree();
			context.AllowedOwnersTypes = (DbObjectType)parameters.AllowedOwnersTypes;
			context.AllowedResultTypes = (DbObjectType)parameters.AllowedResultTypes;

			// Local owners filter the masks before the name parts are made, so the parts receive
			// the filtered masks.
			bool typedOwner = localMemberOwners != null && localMemberOwners.Count > 0;
			if (typedOwner) {
				DbObjectType localOwnerfilter = GetOwnersFilter(parameters.CodeContext, localMemberOwners);
				if (localOwnerfilter != DbObjectType.Unknown) {
					// types to be filtered out should be 0 at corresponding positions
					context.AllowedResultTypes &= ~localOwnerfilter;
					context.AllowedOwnersTypes &= ~localOwnerfilter;
				}
			}
			context.InputName = MakeNameParts(parameters.EnteredName, context.AllowedOwnersTypes, context.AllowedResultTypes, buildForMembers);
			
			SearchTreeNode result = BuildSearchRoot(context);
			// The main tree is built from the types root first; member trees for each local owner
			// are then added under the same root.
			BuildSearchSubTree(context, result, context.TypesTree.Root, 0);

			if (typedOwner) {	// build member searching trees for local owners
				foreach (IDeclaration localOwner in localMemberOwners) {
					foreach (List<NamePart> localFullName in MakeLocalParts(localOwner, context.InputName, parameters.DefaultOwners)) {
						// Member trees use the unfiltered masks from the parameters, not the
						// filtered context masks, so filtered local owner types still resolve
						// their members.
						BuildMembers(context, result, localFullName, parameters.AllowedOwnersTypes, parameters.AllowedResultTypes);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Searches the subsequence of local owner's name ending with terminal name part that should be query command and starting with default owner, matching a corresponding part of input name.
		/// </summary>
		/// <param name="localOwnerName">Local owner name.</param>
		/// <param name="startIndex">Initial local owner name part to search from (either a default owner or last input name part).</param>
		/// <param name="inputName">Input name parts.</param>
		/// <param name="defaultOwners">Default name parts.</param>
		/// <returns>Local name subsequence start/length</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		Tuple<int, int> MatchLocalName(List<NamePart> localOwnerName, int startIndex, List<NamePart> inputName, IDefaultNameMap defaultOwners) {
			int locOwnerIndex = startIndex;
			int inputIndex = 0;
			// Matching stops at the first mismatch or when either name runs out; the returned pair
			// is the next index in each list, so a full match returns (localOwnerName.Count,
			// matched input count).
			for (; locOwnerIndex < localOwnerName.Count && inputIndex < inputName.Count; locOwnerIndex++, inputIndex++) {
				NamePart locPart = localOwnerName[locOwnerIndex];
				string inputText = inputName[inputIndex].Text;
				if (string.IsNullOrEmpty(inputText)) {
					// An empty input part stands for the default owner of the local part's type,
					// so it matches when that default name equals the local part's text.
					defaultOwners.TryGetValue(locPart.AllowedTypes, out inputText);
				}
                // Comparison ignores case; for example local "dbo.Orders" matches input
                // "DBO.orders".
                if (!string.Equals(locPart.Text, inputText, StringComparison.OrdinalIgnoreCase)) {
					break;
				}
			}
			return new Tuple<int, int>(locOwnerIndex, inputIndex);
		}

		/// <summary>
		/// Product new local owner name by concatenating extracted subsequence and remainder of terminal input name part.
		/// </summary>
		/// <param name="localOwnerName">Local owner name.</param>
		/// <param name="inputName">Input name parts.</param>
		/// <param name="inputIndex">Index of input name part to produce the remainder.</param>
		/// <param name="memerAccess">Ownership mode.</param>
		/// <returns>New local owner name.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		List<NamePart> PopulateLocalFullName(List<NamePart> localOwnerName, List<NamePart> inputName, int inputIndex, OwnerAccessKind memerAccess) {
			List<NamePart> localFullName = new List<NamePart>(localOwnerName);
			// When input parts remain, they are appended after the whole local owner name to
			// search among its members; otherwise the last local part is replaced by a copy marked
			// to perform the action with the given access kind.
			if (inputIndex >= 0 && inputIndex < inputName.Count) {
				localFullName.AddRange(inputName.GetRange(inputIndex, inputName.Count - inputIndex));
			} else {
				int localLastItemIndex = localFullName.Count - 1;
				NamePart last = localFullName[localLastItemIndex];
				// A new instance is made instead of setting flags on the existing part, because
				// the list copy shares part instances with the local owner name used for other
				// variants.
				localFullName[localLastItemIndex] = new NamePart {
					AllowedTypes = last.AllowedTypes,
					IsFunction = last.IsFunction,
					Text = last.Text,
					PerformAction = true,
					LocalOwnerAccess = memerAccess
				};
			}
			return localFullName;
		}

		/// <summary>
		/// Calculates all variations of local owner name.
		/// </summary>
		/// <param name="localOwner">Declaration of the local owner.</param>
		/// <param name="inputName">Input name parts.</param>
		/// <param name="defaultOwners">Collection of default owners/schemas for every validated type.</param>
		/// <returns>List of local owner parts.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		List<List<NamePart>> MakeLocalParts(IDeclaration localOwner, List<NamePart> inputName, IDefaultNameMap defaultOwners) {
			List<List<NamePart>> localFullNameList = new List<List<NamePart>>();
			List<NamePart> localOwnerName = MakeLocalFullName(localOwner, defaultOwners);
			// Matching may start at each leading default owner in turn, so "dbo.T" matches both
			// "dbo.T" and "T"; the loop ends after the first part that is not a default owner.
			for (int localIdx = 0; localIdx < localOwnerName.Count; localIdx++) {
				// match local owner name (or its part) with entered part of name
				Tuple<int, int> result = MatchLocalName(localOwnerName, localIdx, inputName, defaultOwners);
				int locOwnerIndex = result.Item1;
				int inputIndex = result.Item2;
				// Whole local name matched: remaining input, if any, names members of the owner.
				if (locOwnerIndex == localOwnerName.Count) {
					localFullNameList.Add(PopulateLocalFullName(localOwnerName, inputName, inputIndex, OwnerAccessKind.Members));
				} else if (locOwnerIndex == localOwnerName.Count - 1 && inputIndex == inputName.Count) {
					localFullNameList.Add(PopulateLocalFullName(localOwnerName, inputName, inputIndex, inputName.Count == 0 ? OwnerAccessKind.Both : OwnerAccessKind.Object));
				}
				if (!localOwnerName[localIdx].IsDefaultOwner) {
					break;
				}
			}
			// With input that has no default-owner part, the input is also tried as members of the
			// local owner referred to without qualification, such as a column under an alias.
			if (inputName.Count > 0) {
				if (!inputName.Exists(part => part.IsDefaultOwner)) {
					localFullNameList.Add(PopulateLocalFullName(localOwnerName, inputName, 0, OwnerAccessKind.Members));
				}
			} else {
				// With empty input and no variant found, the owner is still offered with both
				// object and members.
				if (localFullNameList.Count == 0 && localOwnerName.Count > 0) {
					localFullNameList.Add(PopulateLocalFullName(localOwnerName, inputName, 0, OwnerAccessKind.Both));
				}
			}
			return localFullNameList;
		}

		/// <summary>
		/// Recursively builds search subtrees of the tree to search among for members after . sign.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool BuildMembers(BuilderContext context, SearchTreeNode parentNode, List<NamePart> localFullName, BitSet allowedOwnersTypes, BitSet allowedResultTypes) {
			// A separate context gives the member search its own input name and masks while
			// sharing the parameters, local owners and types tree.
			BuilderContext childContext = new BuilderContext() {
				SearchParameters = context.SearchParameters,
				LocalOwners = context.LocalOwners,
				BuildForMembers = context.BuildForMembers,

				InputName = localFullName,
				TypesTree = context.TypesTree,
				AllowedOwnersTypes = (DbObjectType)allowedOwnersTypes,
				AllowedResultTypes = (DbObjectType)allowedResultTypes
			};
			return BuildSearchSubTree(childContext, parentNode, childContext.TypesTree.Root, 0);
		}

		/// <summary>
		/// Builds subordinate nodes of a specified node in the search tree recursively.
		/// </summary>
		/// <param name="context">Root of the search tree.</param>
		/// <param name="parentSearchNode">Search tree node to build the subtree for.</param>
		/// <param name="typesNode">Types tree node to build the subtree for.</param>
		/// <param name="nameIndex">Current index inside the input name.</param>
		/// <returns>True if the subtree build succeded.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool BuildSearchSubTree(BuilderContext context, SearchTreeNode parentSearchNode, TypesTreeNode typesNode, int nameIndex) {
			bool subtreeBuilt = false;
			List<NamePart> inputName = context.InputName;
			if (nameIndex < inputName.Count) {
				NamePart part = inputName[nameIndex];
				IDefaultNameMap defaultOwners = context.SearchParameters.DefaultOwners;
				foreach (TypesTreeNode child in GetChildrenOfTypes(typesNode, part.AllowedTypes)) {
					bool namePartExists = !string.IsNullOrEmpty(part.Text);
					if (!part.IsFunction) {
						string defaultName = part.Text;
						// A part with no text goes on only when a default name exists for the
						// child type; defaultName then carries that name into the node.
						if (namePartExists || defaultOwners.TryGetValue(child.Type, out defaultName)) {
							// Child types are offered only when this part needs members; otherwise
							// the mask is Unknown.
							DbObjectType availableChildren = part.NeedMembers ? child.ChildrenMask & context.AllowedResultTypes : DbObjectType.Unknown;
							SearchTreeNode childNode =
								new SearchTreeNode(defaultName, child.Type, part.IsFunction, false, part.PerformAction, part.IsLocalOwner, availableChildren) {
									ScopeTypeFilter = part.MemberModifier.HasFlag(MemberModifier.TempObject) ? ScriptScopeType.Temporary : ScriptScopeType.Regular
								};
							// do not combine this with the check as this call has to preceed others
							subtreeBuilt |= BuildSearchSubTree(context, parentSearchNode, childNode, child, nameIndex + 1);
						}
					}
					// Typed objects also expand through every data type, since their members
					// depend on the record type rather than the object type.
					if (namePartExists && IsTypedObject(child.Type)) {
						// variables, row source alias, parameters can have a few virtual children, e.g. their record's member
						// this must be done only when a name part exists, otherwise in function call case holds the following recursion issue: 
						// we always produce great amount of the same trees, but with different record type at last step and then move to next result and calculate one more time
						foreach (TypesTreeNode childType in context.TypesTree.DataTypes) {
							DbObjectType availableChildren = part.NeedMembers ? childType.ChildrenMask & context.AllowedResultTypes : DbObjectType.Unknown;
							SearchTreeNode childNode =
								new SearchTreeNode(part.Text, child.Type, part.IsFunction, true, part.PerformAction, part.IsLocalOwner, availableChildren) {
									ScopeTypeFilter = part.MemberModifier.HasFlag(MemberModifier.TempObject) ? ScriptScopeType.Temporary : ScriptScopeType.Regular
								};
							// do not combine this with the check as this call has to preceed others
							subtreeBuilt |= BuildSearchSubTree(context, parentSearchNode, childNode, childType, nameIndex + 1);
						}
					}
				} // for (TypesTreeNode child ...
				// At index 0 default owners are tried as an implicit first part, so "Orders" also
				// matches under "dbo".
				subtreeBuilt |= BuildDefaultOwnersBranch(context, parentSearchNode, typesNode, nameIndex);
			} else if (inputName.Count == 0) {
				subtreeBuilt = BuildDefaultOwnersBranch(context, parentSearchNode, typesNode, nameIndex);
			} else {
				// Past the last part, the branch holds only if the whole name was consumed;
				// overrides may add further checks.
				subtreeBuilt = VerifyInputName(context, parentSearchNode, typesNode, nameIndex);
			}
			return subtreeBuilt;
		}

		/// <summary>
		/// Builds default owners of child node if any. E.g. Northwind -> Northwind.dbo, Northwind.sys, Northwind.information_schema, etc.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool BuildDefaultOwnersBranch(BuilderContext context, SearchTreeNode parentSearchNode, TypesTreeNode typesNode, int nameIndex) {
			bool successful = false;
			if (nameIndex == 0) {
				IDefaultNameMap defaultOwners = context.SearchParameters.DefaultOwners;
				foreach (TypesTreeNode child in GetChildrenOfTypes(typesNode, context.AllowedOwnersTypes)) {
					if (defaultOwners.Contains(child.Type)) {
						successful |= BuildDefaultOwnerSearchSubTree(context, parentSearchNode, child, nameIndex);
					}
				}
			}
			// A parent that performs an action counts as built even without default-owner
			// children, so it is kept.
			return successful || parentSearchNode.PerformAction;
		}

		/// <summary>
		/// Verifies a specified search node branch against the input name.
		/// </summary>
		/// <returns>True if successful verification.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual bool VerifyInputName(BuilderContext context, SearchTreeNode parentSearchNode, TypesTreeNode typesNode, int nameIndex) {
			return nameIndex == context.InputName.Count;
		}

		/// <summary>
		/// Builds child nodes branches for a default owner defined by a specified node.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual bool BuildDefaultOwnerSearchSubTree(BuilderContext context, SearchTreeNode parentSearchNode, TypesTreeNode defaultOwnerNode, int nameIndex) {
			// Callers pass only node types that the default owners map contains, so this lookup
			// has a key.
			string defaultOwnerName = context.SearchParameters.DefaultOwners[defaultOwnerNode.Type];
			DbObjectType availableChildren = defaultOwnerNode.ChildrenMask & context.AllowedResultTypes;
			bool performAction = context.InputName.Count == 0 && availableChildren != DbObjectType.Unknown;	// when suggestion is build for command text, address bar for schema/database should perform action (display object list)
			SearchTreeNode searchNode = new SearchTreeNode(defaultOwnerName, defaultOwnerNode.Type, false, false, performAction, false, availableChildren);
			return BuildSearchSubTree(context, parentSearchNode, searchNode, defaultOwnerNode, nameIndex);
		}

		/// <summary>
		/// Builds a subtree for a child search node of specified parent's subtree.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected bool BuildSearchSubTree(BuilderContext context, SearchTreeNode parentSearchNode, SearchTreeNode childSearchNode, TypesTreeNode childTypesNode, int nameIndex) {
			// The child is attached only after its subtree is built and only if that succeeded, so
			// branches that match nothing are left out.
			bool subtreeBuilt = BuildSearchSubTree(context, childSearchNode, childTypesNode, nameIndex);
			// very strange! if serach node is added before call it does not allow to build its subtree?
			if (subtreeBuilt) {
				parentSearchNode.Add(childSearchNode);
			}
			return subtreeBuilt;
		}

		/// <summary>
		/// Gets child nodes of a types tree node whose types match a specified mask.
		/// </summary>
		/// <param name="typesNode">Types tree node whose children are filtered.</param>
		/// <param name="searchMask">Flags of types the children should match.</param>
		/// <returns>Matching child nodes.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		IEnumerable<TypesTreeNode> GetChildrenOfTypes(TypesTreeNode typesNode, DbObjectType searchMask) {
			// Any shared flag counts as a match, so a child whose type combines flags is returned
			// when one of them is in the mask.
			return typesNode.Where(child => (child.Type & searchMask) != DbObjectType.Unknown);
		}
		#endregion "Build" methods
	}
}
